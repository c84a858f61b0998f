// Stand-in for the host platform: what a conversion hands its push business services: the bills
// it made, under their entities' keys; or one business service about to run on one target entity
// (a bill or a row of it).
using System;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core
{
    public class PushBusinessServiceArgs : EventArgs
    {
        public ExtendedDataEntitySet DataEntitySet { get; set; }
        public FormBusinessService FormBusinessService { get; set; }
        public BusinessInfo BusinessInfo { get; set; }
        public ExtendedDataEntity DataEntity { get; set; }
    }
}
