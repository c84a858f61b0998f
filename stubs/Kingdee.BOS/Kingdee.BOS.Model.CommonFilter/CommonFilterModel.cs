// Stand-in for the host platform: a filter model of a form: the filter (its fields from a form's fields) and
// the entities it may cover.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Model.CommonFilter
{
    public class CommonFilterModel : FilterModel
    {
        public EntityObject EntityObject { get; private set; } = new EntityObject();

        /// <summary>The filter fields are the form's fields (base data ones as lookups, dates as datetime).</summary>
        public override void InitFieldList(FormMetadata metadata, FormMetadata listMetadata)
        {
            base.InitFieldList(metadata, listMetadata);
            EntityObject.Entities = metadata.BusinessInfo.Entrys.Select(e => new FilterEntity { Key = e.Key }).ToList();
            FilterObject.AllFilterFieldList = metadata.BusinessInfo.GetFieldList().Select(f =>
            {
                FilterField ff = f is BaseDataField ? new FilterLookUpField { LookUpField = (BaseDataField)f } : new FilterField();
                ff.Key = f.Key;
                ff.FieldName = f.FieldName ?? f.Key;
                ff.FieldType = f is DateField || f is DateTimeField ? SqlStorageType.SqlDatetime : f is DecimalField ? SqlStorageType.SqlDecimal : SqlStorageType.Sqlnvarchar;
                return ff;
            }).ToList();
        }

        public FilterField GetFilterField(string key)
        {
            return (FilterObject.AllFilterFieldList ?? new List<FilterField>()).FirstOrDefault(f => f.Key == key);
        }
    }
}
