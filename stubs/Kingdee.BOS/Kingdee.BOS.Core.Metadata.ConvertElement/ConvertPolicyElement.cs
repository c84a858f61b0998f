// Stand-in for the host platform: a policy of a bill conversion rule, known by its element type.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    [Serializable]
    public class ConvertPolicyElement
    {
        public virtual int ElementType { get { return 0; } }
    }
}
