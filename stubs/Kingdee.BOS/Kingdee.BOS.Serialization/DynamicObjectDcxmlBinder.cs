// Stand-in for the host platform: binds the XML data format to a form's header entity type.
using System;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Serialization
{
    public class DynamicObjectDcxmlBinder : DcxmlBinder
    {
        private readonly BusinessInfo info;

        public DynamicObjectDcxmlBinder(BusinessInfo info)
        {
            this.info = info;
        }

        public override DynamicObjectType RootType { get { return info.GetDynamicObjectType(); } }
    }
}
