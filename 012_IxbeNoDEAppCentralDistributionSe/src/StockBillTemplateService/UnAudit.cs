/*
 * Registers the bill-date validator for the stock bill template unaudit operation.
 * OnPreparePropertys loads the fields that validator needs. OnAddValidators resolves them through
 * GetBillCheckFields and points the validator at the entity holding its key field. It adds the
 * validator, then hands on to the base implementation. If a needed field is absent from the bill,
 * the unaudit stops with the validator's missing-field text.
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
    [Description("库存单据模板保存操作服务插件——UnAudit")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 将依赖的字段注入，保证依赖的字段也被取出来，放在ExtendDataEntity的DataEntity里
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            foreach (var field in StockBillDateValidator.NeedfieldKeys)
            {
                // A key is added only when no loaded key equals it ignoring case, so no key is
                // added twice.
                if (StringUtils.IsEmpty(e.FieldKeys.FirstOrDefault(p => StringUtils.EqualsIgnoreCase(p, field))))
                {
                    e.FieldKeys.Add(field);
                }
            }
            foreach (var field in StockBillDateValidator.NeedfieldKeys)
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

            // Preloaded with the missing-field text. It stays non-empty, and the exception below
            // fires, unless every needed key resolves.
            errMsg = StockBillDateValidator.NoFetchFieldErrInfo;
            needFieldKeys = StockBillDateValidator.NeedfieldKeys;


            string entityKey = "";
            Dictionary<string, Field> fieldKeyToField = new Dictionary<string, Field>();
            // Example: with all needed keys present, errMsg is cleared, entityKey becomes the
            // entity of the key field, and fieldKeyToField holds one entry per key.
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
            // The base implementation runs only after the date validator has already been added to
            // e.Validators.
            base.OnAddValidators(e);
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
            // The caller's dictionary is replaced through ref, keyed by the requested key
            // spelling.
            fieldKeyName = new Dictionary<string, Field>();
            bool result = true;
            foreach (var fieldKey in needCommonKeys)
            {
                // SingleOrDefault throws if two fields' keys differ only by case.
                var field = AllFields.SingleOrDefault(p => StringUtils.EqualsIgnoreCase(p.Key, fieldKey));
                if (field != null)
                {
                    fieldKeyName[fieldKey] = field;
                    fieldKeys.Add(field.Key);
                    // Only the key field fixes entityKey. If it is not in needCommonKeys,
                    // entityKey keeps the caller's value.
                    if (StringUtils.EqualsIgnoreCase(fieldKey, keyFieldKey))
                    {
                        entityKey = field.EntityKey;
                    }
                }
                else
                {
                    // The first missing key ends the loop, and errMsg is left as the caller passed
                    // it.
                    result = false;
                    break;
                }
            }
            if (result)
            {
                errMsg = "";
            }
            return fieldKeys;
        }
    }
}
