// Stand-in for the host platform: the host asking how a list row is shown: the row's data; the
// plug-in adds format conditions (colours) for it.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class ListFormatConditionArgs : EventArgs
    {
        public ListFormatConditionArgs(DynamicObject dataRow)
        {
            DataRow = dataRow;
            FormatConditions = new List<FormatCondition>();
        }

        public DynamicObject DataRow { get; private set; }
        public List<FormatCondition> FormatConditions { get; private set; }
    }
}
