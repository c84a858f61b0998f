// Stand-in for the host platform: a business service of a conversion about to run on one target
// entity (a bill or a row of it).
using System;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core
{
    public class PushBusinessServiceArgs : EventArgs
    {
        public FormBusinessService FormBusinessService { get; set; }
        public BusinessInfo BusinessInfo { get; set; }
        public ExtendedDataEntity DataEntity { get; set; }
    }
}
