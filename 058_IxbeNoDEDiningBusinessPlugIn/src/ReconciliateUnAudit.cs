/*
 * Blocks unaudit of original reconciliation bills that have already been reconciled. The operation
 * plugin attaches reconciliateUnAuditValidator to the header. For each bill, the validator picks a
 * COUNT query based on the bill's FFormId: WeChat and Alipay lists are checked against
 * T_TALNOVEL_ThirdRetRecord, takeaway orders against T_TALNOVEL_TakeOrderRecRecord, and takeaway
 * bills against t_TALNOVEL_TakeOutRetRecord. A count above zero adds a warning for that bill.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.FieldElement;
using System.ComponentModel;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 对账平台原始单据反审核插件
    /// </summary>
    /// 
    [Description("对账平台原始单据反审核插件")]
    public class ReconciliateUnAudit : AbstractOperationServicePlugIn
    {

        /// <summary>
        /// 添加校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {

            // AlwaysValidate with the header entity makes the check run once for each bill in the
            // operation.
            reconciliateUnAuditValidator validator = new reconciliateUnAuditValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);

            base.OnAddValidators(e);
        }
    }

    public class reconciliateUnAuditValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //指定单据编号字段
            Field billNoField = validateContext.BusinessInfo.GetBillNoField();
            DynamicObject bill = null;

            ValidationErrorInfo errorInfo = null;

            for (int i = 0; i < dataEntities.Length; i++)

            {
                //取一笔单据
                bill = dataEntities[i].DataEntity;
                // FFormId must be present on each bill, because a null value would throw here.
                string FormId = bill["FFormId"].ToString();
                Int64 aId = Convert.ToInt64(bill["Id"]);
                bool isCheck = false;
                string sql = "";
                //查询对账记录单是否存在，如果已做对账，则不允许反审核
                switch (FormId)
                {
                    // For WeChat and Alipay lists, a bill counts as reconciled when a record
                    // exists with the same organization, with FSHOPDATE equal to the bill date,
                    // and with FSETTLETYPE equal to its payment method.
                    case "JALMEREN_TALNOVEL_WeChatOriginalList":
                        sql = string.Format(@"/*dialect*/ SELECT COUNT(*) FROM T_TALNOVEL_WeChatOriginalList a INNER JOIN T_TALNOVEL_ThirdRetRecord b ON a.FORGID = b.FORGID AND a.FDATE = b.FSHOPDATE AND a.FPAYMENTMETHOD = b.FSETTLETYPE
WHERE   a.FID = {0} ", aId);
                        break;
                    case "JALMEREN_TALNOVEL_AlipayOriginalList":
                        sql = string.Format(@"/*dialect*/ SELECT COUNT(*) FROM T_TALNOVEL_AlipayOriginalList a INNER JOIN T_TALNOVEL_ThirdRetRecord b ON a.FORGID = b.FORGID AND a.FDATE = b.FSHOPDATE AND a.FPAYMENTMETHOD = b.FSETTLETYPE
WHERE   a.FID = {0} ", aId);
                        break;
                    // Order time is cast to a date so that orders at any hour of a day match that
                    // day's FSHOPDATE; the channel must match too.
                    case "JALMEREN_ELMTakeAwayOrder":
                        sql = string.Format(@"/*dialect*/ SELECT COUNT(*) FROM T_TALNOVEL_ELMTakeAwayOrder a INNER JOIN T_TALNOVEL_TakeOrderRecRecord b ON a.FORGID = b.FORGID AND cast(a.FORDERTIME as date ) = b.FSHOPDATE AND a.FTAKEOUTCHANNEL = b.FTAKEOUTCHANNEL
WHERE   a.FID = {0} ", aId);
                        break;
                    // Takeaway bills match on FSHOPDAY directly, along with the organization and
                    // the takeaway channel.
                    case "JALMEREN_ELMTakeAwayBill":
                        sql = string.Format(@"/*dialect*/ SELECT COUNT(*) FROM T_TALNOVEL_ELMTakeAway a INNER JOIN t_TALNOVEL_TakeOutRetRecord b ON a.FORGID = b.FORGID AND a.FSHOPDAY = b.FSHOPDATE AND a.FTAKEOUTCHANNEL = b.FTAKEOUTCHANNEL
WHERE   a.FID = {0} ", aId);
                        break;
                    case "JALMEREN_MTTakeAwayOrder":
                        sql = string.Format(@"/*dialect*/ SELECT COUNT(*) FROM T_TALNOVEL_MTTakeAwayOrder a INNER JOIN T_TALNOVEL_TakeOrderRecRecord b ON a.FORGID = b.FORGID AND cast(a.FORDERTIME as date ) = b.FSHOPDATE AND a.FTAKEOUTCHANNEL = b.FTAKEOUTCHANNEL
WHERE   a.FID = {0} ", aId);
                        break;
                    case "JALMEREN_MTTakeAwayBill":
                        sql = string.Format(@"/*dialect*/ SELECT COUNT(*) FROM T_TALNOVEL_MTTakeAway a INNER JOIN t_TALNOVEL_TakeOutRetRecord b ON a.FORGID = b.FORGID AND a.FSHOPDAY = b.FSHOPDATE AND a.FTAKEOUTCHANNEL = b.FTAKEOUTCHANNEL
WHERE   a.FID = {0} ", aId);
                        break;
                    default:
                        break;
                }

                // Only the count matters; for example, a count of 1 or more means a record exists
                // and the bill is reported.
                int dataCol = DBUtils.ExecuteScalar<int>(base.Context, sql, 0);
                if (dataCol > 0)
                {
                    isCheck = true;
                }
                //已经对账的，不允许反审核
                if (isCheck)
                {
                    // The bill number serves as both the title and the last text argument, and the
                    // bill id serves as the key; the level is SimpleWarning.
                    errorInfo = new ValidationErrorInfo(
                           bill[billNoField.PropertyName].ToString(),
                           aId.ToString(), dataEntities[i].DataEntityIndex, dataEntities[i].RowIndex,
                           aId.ToString(), "单据已对账并生成对账记录单,不允许反审核!", bill[billNoField.PropertyName].ToString(),
                           Kingdee.BOS.Core.Validation.ErrorLevel.SimpleWarning);
                    validateContext.AddError(bill, errorInfo);
                }

            }
        }
    }
}
