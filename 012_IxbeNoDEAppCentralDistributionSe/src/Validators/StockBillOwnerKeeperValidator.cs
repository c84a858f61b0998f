/*
 * Checks stock bills so that, for each data entity, either the owner or the keeper is the stock
 * organization, and adds a warning when neither is. Validate reads field metadata from NeedFields,
 * which must hold an entry for every key it looks up; a missing key makes the dictionary lookup
 * throw. The static members expose the required keys, the owner key and a localized message naming
 * the required fields. Values come from the data entity itself, or from its parent when a field
 * sits on the head.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 库存单据均包含货主字段
    /// </summary>
    internal class StockBillOwnerKeeperValidator : AbstractValidator
    {
        /// <summary>
        /// 必备字段Key
        /// </summary>
        private const string needFieldKeys = "FStockOrgId,FDate,FOwnerIdHead,FOwnerTypeIdHead,FBillNo,FOwnerTypeId,FOwnerId,FKeeperTypeId,FKeeperId";

        /// <summary>
        /// 关键字段
        /// </summary>
        private const string keyFieldKey = "FOwnerId";

        /// <summary>
        /// Keys come from needFieldKeys; each value supplies the EntityKey and PropertyName used to
        /// read the field.
        /// </summary>
        private Dictionary<string, Field> needFields;

        /// <summary>
        /// 必填字段
        /// </summary>
        public Dictionary<string, Field> NeedFields
        {
            get
            {
                return needFields;
            }
            set
            {
                needFields = value;
            }
        }

        public static IEnumerable<string> NeedfieldKeys
        {
            get
            {
                // The constant is split again on every access, giving its nine keys in their
                // listed order.
                return needFieldKeys.Split(',');
            }
        }

        public static string NoFetchFieldErrInfo
        {
            get
            {
                return ResManager.LoadKDString("库存单据必须包含库存组织(FStockOrgId)、日期(FDate)、单据头货主(FOwnerIdHead)、单据编号(FBillNo)、货主(FOwnerId)、保管者(FKeeperId)等字段",
                            "016009000000921", SubSystemType.SCM);
            }
        }

        public static string KeyFieldKey
        {
            get
            {
                return keyFieldKey;
            }
        }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var extEntity in dataEntities)
            {
                long stockOrgID = 0;
                // When the stock organization field sits on the same entity as the owner field,
                // its id is read from the entity itself; otherwise it is read from the parent
                // object.
                if (StringUtils.EqualsIgnoreCase(needFields["FStockOrgId"].EntityKey, needFields[keyFieldKey].EntityKey))
                {
                    stockOrgID = Convert.ToInt64(extEntity.DataEntity[needFields["FStockOrgId"].PropertyName + "_Id"]);
                }
                else
                {
                    stockOrgID = Convert.ToInt64((extEntity.DataEntity.Parent as DynamicObject)[needFields["FStockOrgId"].PropertyName + "_Id"]);
                }
                // A missing bill number becomes "", so the warning message still formats.
                string billNo = (extEntity.DataEntity.Parent as DynamicObject)[needFields["FBillNo"].PropertyName] == null ? "" :
                    (extEntity.DataEntity.Parent as DynamicObject)[needFields["FBillNo"].PropertyName].ToString();

                object typeValue = extEntity.DataEntity[needFields["FOwnerTypeId"].PropertyName];
                string ownerType = "";
                if (typeValue != null)
                {
                    ownerType = typeValue.ToString();//业务往来对象类型
                }
                // Reference fields are read through PropertyName + "_Id", which holds the stored
                // id; Convert.ToInt64 turns a null into 0.
                long ownerID = Convert.ToInt64(extEntity.DataEntity[needFields[keyFieldKey].PropertyName + "_Id"]);//业务往来对象ID            

                typeValue = extEntity.DataEntity[needFields["FKeeperTypeId"].PropertyName];
                string keeperType = "";
                if (typeValue != null)
                {
                    keeperType = typeValue.ToString();//业务往来对象类型
                }
                long ksepperID = Convert.ToInt64(extEntity.DataEntity[needFields["FKeeperId"].PropertyName + "_Id"]);//业务往来对象ID

                // Example: with stock organization 100, owner type BD_OwnerOrg and owner 100, the
                // check passes. With any other owner type and keeper BD_KeeperOrg 200, the keeper
                // test also fails, so a warning is added.
                if (!ownerType.Equals("BD_OwnerOrg") || stockOrgID != ownerID)
                {
                    if (!keeperType.Equals("BD_KeeperOrg") || ksepperID != stockOrgID)
                    {
                        // The entity's Id serves as the error key, and
                        // ErrorLevel.SuccessWithWarning reports the mismatch as a warning rather
                        // than an error.
                        ValidationErrorInfo errorInfo = new ValidationErrorInfo(
                            "",
                            ((extEntity.DataEntity["Id"]).ToString()),
                            extEntity.DataEntityIndex,
                            extEntity.RowIndex,
                            "StockBillTemplate004",
                            string.Format(ResManager.LoadKDString("单据{0}货主和保管者必须至少有一项与库存组织一致", "016009000000922", SubSystemType.SCM),
                                billNo),
                            "",
                            ErrorLevel.SuccessWithWarning);

                        validateContext.AddError(extEntity.DataEntity, errorInfo);
                    }
                }
            }

        }
    }
}
