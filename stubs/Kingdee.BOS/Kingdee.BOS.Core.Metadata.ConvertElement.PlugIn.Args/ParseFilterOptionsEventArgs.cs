// Stand-in for the host platform: raised so a conversion plug-in adds a SQL condition to the
// filter the source rows are read with.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class ParseFilterOptionsEventArgs : EventArgs
    {
        public string FilterOptionsSQL { get; set; }
        /// <summary>The target bill a draw fills (none in a push).</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObject TargetData { get; set; }
        public Kingdee.BOS.Core.Metadata.BusinessInfo SourceBusinessInfo { get; set; }
    }
}
