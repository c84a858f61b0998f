/*
 * Registers two validators for the stock bill template save operation: one for bill dates and one
 * for owner and keeper. OnPreparePropertys first makes sure every field key each validator needs
 * is loaded. OnAddValidators then resolves those keys against the bill's metadata through
 * GetBillCheckFields. It gives each validator the resolved fields and the entity that holds its
 * key field. If a needed field is missing from the bill, saving stops with that validator's own
 * missing-field text.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StockBillTemplateService
{
    [Description("库存单据模板保存操作服务插件——Save")]
    public class Save : AbstractOperationServicePlugIn
    {

        /// <summary>
        /// 将依赖的字段注入，保证依赖的字段也被取出来，放在ExtendDataEntity的DataEntity里
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // A validator key is added only if no key already present matches it ignoring case, so
            // a key is never added twice. The second loop adds the keys of the owner/keeper
            // validator.
            foreach (var field in StockBillDateValidator.NeedfieldKeys)
            {
                if (StringUtils.IsEmpty(e.FieldKeys.FirstOrDefault(p => StringUtils.EqualsIgnoreCase(p, field))))
                {
                    e.FieldKeys.Add(field);
                }
            }
            foreach (var field in StockBillOwnerKeeperValidator.NeedfieldKeys)
            {
                if (StringUtils.IsEmpty(e.FieldKeys.FirstOrDefault(p => StringUtils.EqualsIgnoreCase(p, field))))
                {
                    e.FieldKeys.Add(field);
                }
            }
        }

        /// <summary>
        /// 附加单据独立校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            string errMsg = "";
            IEnumerable<string> needFieldKeys = null;
          
                // errMsg is preloaded with the validator's missing-field text, and
                // GetBillCheckFields clears it only when every needed key resolves. A non-empty
                // errMsg afterwards therefore means a field was not found.
                errMsg = StockBillDateValidator.NoFetchFieldErrInfo;
                needFieldKeys = StockBillDateValidator.NeedfieldKeys;
         
     
            string entityKey = "";
            Dictionary<string, Field> fieldKeyToField = new Dictionary<string, Field>();
            // Example: if the date validator needs three keys and the second is not on the bill,
            // the loop stops there. errMsg keeps the missing-field text and the exception below is
            // thrown before any validator is added.
            GetBillCheckFields(needFieldKeys, StockBillDateValidator.KeyFieldKey, ref errMsg, ref fieldKeyToField, ref entityKey);
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new KDException("", errMsg);
            }
            StockBillDateValidator stockBillDateValidator = new StockBillDateValidator();
            stockBillDateValidator.AlwaysValidate = true;
            stockBillDateValidator.EntityKey = entityKey;
            stockBillDateValidator.NeedFields = fieldKeyToField;
            e.Validators.Add(stockBillDateValidator);
            // The error text, entity key and field map are reset so that nothing from the date
            // validator carries over into the owner/keeper setup.
            errMsg = string.Empty;
            entityKey = "";
            fieldKeyToField = new Dictionary<string, Field>();
            errMsg = StockBillOwnerKeeperValidator.NoFetchFieldErrInfo;
            needFieldKeys = StockBillOwnerKeeperValidator.NeedfieldKeys;
            // The owner/keeper validator is resolved the same way. A missing field here throws
            // after the date validator has already been added to e.Validators.
            GetBillCheckFields(needFieldKeys, StockBillOwnerKeeperValidator.KeyFieldKey, ref errMsg, ref fieldKeyToField, ref entityKey);
            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                throw new KDException("", errMsg);
            }
            var ownerKeeperValidator = new StockBillOwnerKeeperValidator();
            ownerKeeperValidator.AlwaysValidate = true;
            ownerKeeperValidator.EntityKey = entityKey;
            ownerKeeperValidator.NeedFields = fieldKeyToField;
            e.Validators.Add(ownerKeeperValidator);
        }

        /// <summary>
        /// 获取对账单检查时所需要用到的字段类型及错误消息定义
        /// </summary>
        /// <param name="needCommonKeys"></param>
        /// <param name="keyFieldKey"></param>
        /// <param name="errMsg"></param>
        /// <param name="fieldKeyName"></param>
        /// <param name="entityKey"></param>
        /// <returns></returns>
        private List<string> GetBillCheckFields(IEnumerable<string> needCommonKeys, string keyFieldKey, ref string errMsg, ref Dictionary<string, Field> fieldKeyName, ref string entityKey)
        {
            List<Field> AllFields = base.BusinessInfo.GetFieldList();
            List<string> fieldKeys = new List<string>();
            // The caller's dictionary is replaced through ref, so it always ends up as this new
            // map. The map is keyed by the requested key spelling rather than the field's own Key.
            fieldKeyName = new Dictionary<string, Field>();
            bool result = true;
            foreach (var fieldKey in needCommonKeys)
            {
                // SingleOrDefault throws if two fields on the bill have keys that differ only by
                // case.
                var field = AllFields.SingleOrDefault(p => StringUtils.EqualsIgnoreCase(p.Key, fieldKey));
                if (field != null)
                {
                    fieldKeyName[fieldKey] = field;
                    fieldKeys.Add(field.Key);
                    // entityKey is set only when the key field is among the needed keys and is
                    // found. Otherwise the caller's value is left as it was, which is "" in
                    // OnAddValidators.
                    if (StringUtils.EqualsIgnoreCase(fieldKey, keyFieldKey))
                    {
                        entityKey = field.EntityKey;
                    }
                }
                else
                {
                    // The first key that cannot be found stops the loop. Fields resolved before it
                    // stay in the map, but errMsg keeps the caller's text.
                    result = false;
                    break;
                }
            }
            if (result)
            {
                errMsg = "";
            }
            // The returned list holds each field's own Key spelling, in the order the needed keys
            // were given.
            return fieldKeys;
        }
    }
}
