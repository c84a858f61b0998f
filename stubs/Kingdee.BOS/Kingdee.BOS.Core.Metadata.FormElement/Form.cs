// Stand-in for the host platform: the form element of a form's metadata.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class Form
    {
        public string Id { get; set; }
        /// <summary>The form's help topic (empty: its id).</summary>
        public string HelpContextId { get; set; }
        public LocaleValue Name { get; set; }
        /// <summary>The form's element kind (the description's "ElementType"; 900: a report form).</summary>
        public int ElementType { get; set; }
        /// <summary>The form's key: its id.</summary>
        public string Key { get { return Id; } }
    public int SupportPermissionControl { get; set; }
    public string SubsysId { get; set; }
    public LinkSet LinkSet { get; set; } = new LinkSet();
    public int IsCanIssue { get; set; }
    public string FormServiceName { get; set; }
    /// <summary>The form holding the form's user parameters (the description's "ParameterObjectId").</summary>
    public string ParameterObjectId { get; set; }
    /// <summary>The property holding the form id on the form's data; none on a form described to the stand-in.</summary>
    public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty FormIdDynamicProperty { get; set; }
    /// <summary>The form's base data control strategy (1: allocated).</summary>
    public int StrategyType { get; set; }

    public Kingdee.BOS.Core.IResourceServiceProvider GetFormServiceProvider(bool isWebService = false)
    {
        return null;
    }

        /// <summary>The form's plug-ins: none registered on a form described to the stand-in.</summary>
        public System.Collections.Generic.List<Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn> CreateFormPlugIns()
        {
            return new System.Collections.Generic.List<Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractDynamicFormPlugIn>();
        }
        /// <summary>The groups of the form's rows (a described group field each); none: a plain list.</summary>
        public List<FormGroup> FormGroups { get; set; } = new List<FormGroup>();

        /// <summary>The group of the id; null when the form has none such.</summary>
        public FormGroup GetFormGroup(string id)
        {
            return FormGroups == null ? null : FormGroups.Find(g => g.Id == id);
        }
        public string PkFieldName { get; set; } = "FID";
        public string NumberFieldKey { get; set; } = "FNumber";
        public string NameFieldKey { get; set; } = "FName";

        /// <summary>The form's operations.</summary>
        public List<FormOperation> FormOperations { get; set; } = new List<FormOperation>();

        /// <summary>The operation by its key (Save, Audit, ...); null when the form has none such.</summary>
        public FormOperation GetOperation(string operation)
        {
            return FormOperations.Find(o => string.Equals(o.Operation, operation, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>The form's filter form (empty: the platform's common filter).</summary>
        public string FilterObject { get; set; }
    }
}
