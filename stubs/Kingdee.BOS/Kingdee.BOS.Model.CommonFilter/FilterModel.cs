// Stand-in for the host platform: the model a filter condition is edited in: its context, the business
// info filtered and the fields offered (the form's fields, then the filter form's).
using System.Collections.Generic;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Model.CommonFilter
{
    public abstract class FilterModel
    {
        public FilterObject FilterObject { get; } = new FilterObject();
        public Context Context { get; private set; }
        public BusinessInfo BusinessInfo { get; private set; }
        public List<Field> FieldList { get; } = new List<Field>();

        public void SetContext(Context ctx, BusinessInfo info, IResourceServiceProvider provider)
        {
            Context = ctx;
            BusinessInfo = info;
        }

        public virtual void InitFieldList(FormMetadata formMetadata, FormMetadata filterMetadata)
        {
            FieldList.Clear();
            FieldList.AddRange(formMetadata.BusinessInfo.GetFieldList());
            if (filterMetadata != null) FieldList.AddRange(filterMetadata.BusinessInfo.GetFieldList());
        }
    }
}
