// Stand-in for the host platform: a drop-down field of several values, kept comma-separated.
using System;
using System.Linq;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class MulComboField : ComboField
    {
        public string GetMulEnumItemName(object value)
        {
            string v = value == null ? string.Empty : value.ToString();
            return string.Join(",", v.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => GetEnumItemName(x)));
        }
    }
}
