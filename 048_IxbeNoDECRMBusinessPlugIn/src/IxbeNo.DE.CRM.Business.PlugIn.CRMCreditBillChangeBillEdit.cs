/*
 * Validates a change to a credit (on-account) bill before it is saved. BeforeSave runs its checks
 * in a fixed order: the password of the FUserId user, available credit for the new customer and
 * new agreement, whether the source bill already has a change bill, and whether either agreement
 * has a balance carry-forward on or after the bill date. The first failing check shows its message
 * and cancels the save. Each helper returns an empty dictionary when the check passes and a single
 * "Msg" entry when it fails. BeforeF7Select limits the new customer lookup to customers of the
 * chosen new agreement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 挂账账单变更单据插件
    /// </summary>
    [Description("挂账账单变更单据插件")]
    public class CRMCreditBillChangeBillEdit : AbstractCYBillPlugIn
    {
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            //获取客户ID，取对应的客户密码进行验证
            long operatorId = Convert.ToInt64(((base.View.Model as IDynamicFormModel).GetValue("FUserId", 0) as DynamicObject)?["Id"]);
            object passwordData = (base.View.Model as IDynamicFormModel).GetValue("FPassWord");
            bool isPasswordWrong = !this.CheckPassword(
                operatorId,
                passwordData == null ? string.Empty : passwordData.ToString(),
                "密码输入错误，请重新输入！");

            if (isPasswordWrong)
            {
                base.View.ShowErrMessage("密码输入错误，请重新输入！");
                e.Cancel = true;
                return;
            }

            //判断挂账账单变更单新客户、协议的可用额度是否足够
            Dictionary<string, string> dicIfHaveAmount = CheckIfHaveAmount(
                (base.View.Model as IDynamicFormModel).GetValue("FNEWGUESTID") as DynamicObject,
                (base.View.Model as IDynamicFormModel).GetValue("FNEWAGREEMENTID") as DynamicObject);

            // A count of one means failure, because the helper only ever adds the Msg key.
            if (dicIfHaveAmount.Count == 1)
            {
                base.View.ShowErrMessage(dicIfHaveAmount["Msg"]);
                e.Cancel = true;
                return;
            }

            //判断挂账账单是否生成了变更单
            Dictionary<string, string> dicIfHaveSCRBillNO = CheckIfHaveSCRBillNO();
            if (dicIfHaveSCRBillNO.Count == 1)
            {
                base.View.ShowErrMessage(dicIfHaveSCRBillNO["Msg"]);
                e.Cancel = true;
                return;
            }

            //验证原签单协议、新签单协议是否已结转

            DynamicObject newAgreement = (base.View.Model as IDynamicFormModel).GetValue("FNEWAGREEMENTID") as DynamicObject;
            DynamicObject oldAgreement = (base.View.Model as IDynamicFormModel).GetValue("FOLDAGREEMENTID") as DynamicObject;
            // CheckIfHaveAmount has already rejected an empty new agreement, so this branch is
            // reached mainly when the old agreement is empty, and it cancels the save without a
            // message.
            if (newAgreement == null || oldAgreement == null)
            {
                e.Cancel = true;
                return;
            }
            // Only the date part is used below, so the time of day of FDATE does not affect the
            // carry-forward check.
            DateTime date = Convert.ToDateTime((base.View.Model as IDynamicFormModel).GetValue("FDATE"));// ,查新签单协议、旧签单协议、日期是在这个日期之前或等于这个日期的协议结转处理


            // The agreement number is passed here, and the query compares it with FNUMBER.
            Dictionary<string, string> dicIfCarriedConBalance = CheckAgreementIsCarried(newAgreement["Number"].ToString(), date.Date);

            if (dicIfCarriedConBalance.Count == 1)
            {
                base.View.ShowErrMessage(dicIfCarriedConBalance["Msg"]);
                e.Cancel = true;
                return;
            }

            Dictionary<string, string> dicOldConBlance = CheckAgreementIsCarried(oldAgreement["Number"].ToString(), date.Date);

            if (dicOldConBlance.Count == 1)
            {
                base.View.ShowErrMessage(dicOldConBlance["Msg"]);
                e.Cancel = true;
            }

        }

        /// <summary>
        /// 验证申请日期之前是否做过余额结转处理
        /// </summary>
        /// <param name="agreementId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public Dictionary<string, string> CheckAgreementIsCarried(string agreementId, DateTime date)
        {
            // Joins agreements to their carry-forward records. Any row whose FCARRYDATE is on or
            // after the given date means a carry-forward exists, and the save is blocked.
            Dictionary<string, string> result = new Dictionary<string, string>();
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" SELECT 1 FROM T_CRM_AGREEMANAGE TCA");
            sbSql.AppendLine(" INNER JOIN T_CRM_AGREEMENTCARRY TCAC ON TCA.FID=TCAC.FAGREEMENTID");
            // Single quotes in the number are doubled so the value stays one SQL string literal.
            sbSql.AppendFormat(" WHERE TCA.FNUMBER='{0}' AND TCAC.FCARRYDATE>='{1}'", (agreementId ?? string.Empty).Replace("'", "''"), date);

            DataTable dt = DBServiceHelper.ExecuteDataSet(Context, sbSql.ToString()).Tables[0];
            // Only the presence of a row matters; nothing else from the result is read.
            if (dt.Rows.Count > 0)
            {
                result.Add("Msg", string.Format("签单协议{0}在日期{1}后已经做过余额结转处理，不能再做挂账账单变更单！如需做变更单处理，请先对协议{0}做余额反结转处理！", agreementId, date));
            }

            return result;
        }

        /// <summary>
        /// 在F7时显示当前新协议对应的客户
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Field keys are upper-cased, so the match does not depend on key casing.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FNEWGUESTID":
                    DynamicObject agreement = (base.View.Model as IDynamicFormModel).GetValue("FNewAgreementID") as DynamicObject;
                    if (agreement == null)
                    {
                        // Picking a new customer requires a new agreement first; without one the
                        // lookup is cancelled.
                        e.Cancel = true;
                        this.View.ShowErrMessage("新协议编码不能为空！");
                        return;
                    }
                    // Restricts the lookup list to rows whose FAGREEMANAGENUMBER equals the
                    // selected agreement's number, with quotes doubled.
                    e.ListFilterParameter.Filter = string.Format("FAGREEMANAGENUMBER IN ('{0}')", agreement["Number"].ToString().Replace("'", "''"));
                    break;

            }
        }
        /// <summary>
        /// 判断申请业务金额新客户、新协议的可用额度是否足够
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> CheckIfHaveAmount(DynamicObject NewGuest, DynamicObject NewAgreement)

        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Compares FNewCreditAmount first with the customer's available amount, then with the
            // agreement's; only a strictly larger amount fails. For example, an amount of 500
            // against a customer limit of 400 returns the 400 message and never reaches the
            // agreement check.
            double newCreditAmount = Convert.ToDouble(((base.View.Model as IDynamicFormModel).GetValue("FNewCreditAmount")));


            DynamicObject newGuest = (base.View.Model as IDynamicFormModel).GetValue("FNEWGUESTID") as DynamicObject;

            if (newGuest == null)
            {
                result.Add("Msg", "请选择新客户编码！");
                return result;
            }

            double custEnableAmount = Convert.ToDouble(newGuest["FAGREECREDIBILITYAMOUNT"]);
            if (newCreditAmount > custEnableAmount)
            {
                result.Add("Msg", string.Format("客户的挂账可用额度不够，当前可用额度为{0}！", custEnableAmount));
                return result;
            }

            DynamicObject newAgreement = (base.View.Model as IDynamicFormModel).GetValue("FNewAgreementID") as DynamicObject;
            if (newAgreement == null)
            {
                result.Add("Msg", "请选择新协议编码！");
                return result;
            }

            double agreementEnableAmount = Convert.ToDouble(newAgreement["FCredibilityAmount"]);
            if (newCreditAmount > agreementEnableAmount)
            {
                result.Add("Msg", string.Format("协议的挂账可用额度不够，当前可用额度为{0}！", agreementEnableAmount));
                return result;
            }

            return result;
        }
        /// <summary>
        /// 判断是否已经修改过
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> CheckIfHaveSCRBillNO()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // FSRCBILLID must hold a value, because ToString is called on it directly.
            string srcBillId = (base.View.Model as IDynamicFormModel).GetValue("FSRCBILLID").ToString();
            ICreditBillChangeBill service = ServiceFactory.GetService<ICreditBillChangeBill>(base.Context);
            DataTable dt = service.IfHaveSRCBillNO(base.Context, srcBillId);
            // Any row returned means an existing change bill for this source; the first row's
            // FBillNO is named in the message.
            if (dt.Rows.Count > 0)
            {
                result.Add("Msg", string.Format("该源单编号为:{0}的挂账账单单据已经被(挂账账单变更单：{1})修改，不能重复修改！", srcBillId, dt.Rows[0]["FBillNO"].ToString()));
                return result;
            }
            return result;
        }





    }
}
