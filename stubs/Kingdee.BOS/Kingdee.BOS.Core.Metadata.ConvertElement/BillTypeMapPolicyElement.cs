// Stand-in for the host platform: a conversion rule's bill type map policy (element type 7009): the
// target bill type of each source bill type.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    [Serializable]
    public class BillTypeMapPolicyElement : ConvertPolicyElement
    {
        public override int ElementType { get { return 7009; } }
        public List<BillTypeMapElement> BillTypeMaps { get; set; } = new List<BillTypeMapElement>();
    }
}
