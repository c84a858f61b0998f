// Stand-in for the host platform: a form's links to other forms (bill conversion), each with its
// plug-ins.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class LinkSet
    {
        public List<LinkEntity> LinkEntitys { get; set; } = new List<LinkEntity>();
    }
}
