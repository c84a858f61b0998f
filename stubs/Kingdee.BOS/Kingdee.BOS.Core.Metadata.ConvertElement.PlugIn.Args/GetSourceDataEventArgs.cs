// Stand-in for the host platform: raised when a conversion has read the source rows it converts.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class GetSourceDataEventArgs : EventArgs
    {
        public GetSourceDataEventArgs(DynamicObjectCollection sourceData)
        {
            SourceData = sourceData;
        }

        /// <summary>The source rows, each with the source bill's columns (FId, ...).</summary>
        public DynamicObjectCollection SourceData { get; private set; }
    }
}
