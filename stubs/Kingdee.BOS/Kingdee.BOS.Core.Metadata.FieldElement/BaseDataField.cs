// Stand-in for the host platform: a field that refers to a base data object.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class BaseDataField : Field, ILookUpField
    {
        public string LookUpObjectId { get; set; }
        /// <summary>The condition the lookup's rows meet (empty: all).</summary>
        public string Filter { get; set; }
        /// <summary>The same id under the name the web API's callers read.</summary>
        public string LookUpObjectID { get { return LookUpObjectId; } }
        /// <summary>The kind of object looked up (a BOSEnums.Enu_FieldBusinType value; the form description's "LookUpType").</summary>
        public int LookUpType { get; set; }
        public LookUpObject LookUpObject { get; set; } = new LookUpObject();
        /// <summary>The referred form's data type: the one set, else the described form's (null when not described).</summary>
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType RefFormDynamicObjectType
        {
            get
            {
                var meta = refType == null ? Kingdee.BOS.Host.FormMetadataStore.Find(LookUpObjectId) : null;
                return refType ?? (meta == null ? null : meta.BusinessInfo.GetDynamicObjectType());
            }
            set { refType = value; }
        }
        private Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType refType;

        /// <summary>The referred form's number and name columns (FNUMBER, FNAME), as its loaded rows name them.</summary>
        public Field NumberProperty { get { return new Field { Key = LookUpObject.NumberFieldName, PropertyName = LookUpObject.NumberFieldName, FieldName = LookUpObject.NumberFieldName }; } }
        public Field NameProperty { get { return new Field { Key = LookUpObject.NameFieldName, PropertyName = LookUpObject.NameFieldName, FieldName = LookUpObject.NameFieldName }; } }
        /// <summary>The properties of the looked-up object the field carries (the form descriptions name none).</summary>
        public System.Collections.Generic.List<RefProperty> RefProperties { get; set; } = new System.Collections.Generic.List<RefProperty>();

        /// <summary>The query of the looked-up form's rows (its table), without a filter yet.</summary>
        public Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter BuildQueryParemeter(Kingdee.BOS.Core.DynamicForm.IDynamicFormModel model, Kingdee.BOS.Orm.DataEntity.DynamicObject rowData)
        {
            return new Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter { FormId = LookUpObjectId, TableName = LookUpObject.TableName };
        }

        /// <summary>Builds the field's lookup filters.</summary>
        public Kingdee.BOS.Core.BasedataController.BaseDataController Controller
        {
            get { return new Kingdee.BOS.Core.BasedataController.BaseDataController(); }
        }

        /// <summary>The property holding the referred object.</summary>
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty DynamicProperty { get { return Entity == null ? null : Entity.DynamicObjectType.Properties[PropertyName]; } }
        /// <summary>The property holding the referred object's id (PROPERTY_Id).</summary>
        public Kingdee.BOS.Orm.Metadata.DataEntity.DynamicProperty RefIDDynamicProperty { get { return Entity == null ? null : Entity.DynamicObjectType.Properties[PropertyName + "_Id"]; } }
    }
}
