// Stand-in for the host platform: raised when a print template asks a form for the rows of one of
// its data sources; the plug-in fills DataObjects with rows of DynamicObjectType holding Fields.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class PreparePrintDataEventArgs : EventArgs
    {
        public PreparePrintDataEventArgs(string dataSourceId, DynamicObjectType dynamicObjectType, List<string> fields)
        {
            DataSourceId = dataSourceId;
            DynamicObjectType = dynamicObjectType;
            Fields = fields;
        }

        public string DataSourceId { get; private set; }
        public DynamicObjectType DynamicObjectType { get; private set; }
        public List<string> Fields { get; private set; }
        public DynamicObject[] DataObjects { get; set; }
    }
}
