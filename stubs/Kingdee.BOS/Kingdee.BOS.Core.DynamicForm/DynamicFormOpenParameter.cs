// Stand-in for the host platform: the parameters a form was opened with.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm
{
    [Serializable]
    public class DynamicFormOpenParameter
    {
        private readonly Dictionary<string, object> custom = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DynamicFormOpenParameter(string formId, string parentPageId)
        {
            FormId = formId;
            ParentPageId = parentPageId;
            PageId = Guid.NewGuid().ToString();
            Status = OperationStatus.ADDNEW;
        }

        public string FormId { get; set; }
        public string PageId { get; set; }
        public string ParentPageId { get; set; }
        public string SubSystemId { get; set; }
        /// <summary>The top class (menu) the form was opened under.</summary>
        public string TopClassId { get; set; }
        /// <summary>A list's kind (BOSEnums.Enu_ListType as a number).</summary>
        public int ListType { get; set; }
        public string Caption { get; set; }
        public OperationStatus Status { get; set; }
        public object PkValue { get; set; }
        public CreateFrom CreateFrom { get; set; }
        public Context Context { get; set; }
        public string ServiceName { get; set; }
        public string DefaultBillTypeId { get; set; }
        public string DefaultBusinessFlowId { get; set; }
        public Kingdee.BOS.Core.CommonFilter.FilterParameter FilterParameter { get; set; } = new Kingdee.BOS.Core.CommonFilter.FilterParameter();
        public FormMetadata FormMetaData { get; set; }
        public string LayoutId { get; set; }

        /// <summary>The custom parameter of the name, or null.</summary>
        public object GetCustomParameter(string key)
        {
            object v;
            return custom.TryGetValue(key, out v) ? v : null;
        }

        /// <summary>The custom parameter of the name, or null; with remove, it is taken out.</summary>
        public object GetCustomParameter(string key, bool remove)
        {
            object v = GetCustomParameter(key);
            if (remove) custom.Remove(key);
            return v;
        }

        public Dictionary<string, object> GetCustomParameters()
        {
            return custom;
        }

        /// <summary>The custom parameter of the key, or null.</summary>
        public void SetCustomParameter(string key, object value)
        {
            custom[key] = value;
        }
    }
}
