// Stand-in for the host platform: the base of bill conversion plug-ins (push one bill into another);
// the host raises these events while it converts (see Kingdee.BOS.Host.HostConvertService). Each does
// nothing here.
using System;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn
{
    public abstract class AbstractConvertPlugIn
    {
        public Context Context { get; set; }
        public OperateOption Option { get; set; }

        public virtual void OnInitVariable(InitVariableEventArgs e) { }
        public virtual void OnInSelectedRow(InSelectedRowEventArgs e) { }
        public virtual void OnParseFilterOptions(ParseFilterOptionsEventArgs e) { }
        public virtual void OnQueryBuilderParemeter(QueryBuilderParemeterEventArgs e) { }
        public virtual void OnBeforeGetSourceData(BeforeGetSourceDataEventArgs e) { }
        public virtual void OnBeforeGroupBy(BeforeGroupByEventArgs e) { }
        public virtual void OnGetSourceData(GetSourceDataEventArgs e) { }
        public virtual void OnGetDrawSourceData(GetDrawSourceDataEventArgs e) { }
        public virtual void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e) { }
        public virtual void OnFieldMapping(FieldMappingEventArgs e) { }
        public virtual void OnAfterFieldMapping(AfterFieldMappingEventArgs e) { }
        public virtual void OnAfterCreateLink(CreateLinkEventArgs e) { }
        public virtual void AfterConvert(AfterConvertEventArgs e) { }
    }
}
