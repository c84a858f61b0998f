/*
 * Form plug-in for a bill that adjusts a card's balance and points. Picking a guest card in
 * FGUESTCARDID reads that card's balances, points, frozen amounts and uninvoiced amount from the
 * database. Those values fill the bill's current-value fields, reset the adjustment fields to zero
 * and set how much may be adjusted. A save goes ahead only when CheckPassword accepts the password
 * entered for the selected user. After a successful save, if FIsSendMsg is ticked, a template
 * message with the adjusted and resulting amounts is posted for the card's third-party ID.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Core.Wechat;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("卡余额积分调整表单插件"),HotUpdate]
    public class CRMCardModulate : AbstractCYBillPlugIn
    {
        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // Field keys are upper-cased before matching, so FGUESTCARDID reaches the card case in
            // any casing; every other field gets only the base handling.
            switch (e.Field.Key.ToUpper())
            {
                case "FGUESTCARDID":
                    DynamicObject dyCard = this.View.Model.GetValue("FGUESTCARDID", 0) as DynamicObject;
                    // When the card is cleared the value is null, and the values loaded for the
                    // previous card stay on the form.
                    if (dyCard != null)
                    {
                        SetCardProps(Convert.ToInt64(dyCard["Id"]));
                    }
                    break;
            }
        }
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // An empty user field reads as user 0, which fails the password check.
            long userID = Convert.ToInt64((this.View.Model.GetValue("FUserId", 0) as DynamicObject)?["Id"]);
            object passWord = this.View.Model.GetValue("FPassWord");
            // A null password is passed as an empty string; when CheckPassword returns false the
            // message is shown and e.Cancel stops the save.
            bool isError = !this.CheckPassword(userID, passWord != null ? passWord.ToString() : string.Empty, "密码输入错误，请重新输入！");
            if (isError)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("密码输入错误，请重新输入！", "016028000000593", SubSystemType.CRM, new object[0]));
                e.Cancel = true;
            }
        }
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // Runs only when the save succeeded and returned at least one row; the first returned
            // row is the saved bill read below.
            if (e.OperationResult.IsSuccess && e.OperationResult.Rows.Count() > 0)
            {
                try
                {
                    bool IsMs = Convert.ToBoolean(this.View.Model.GetValue("FIsSendMsg"));
                    if (IsMs)
                    {
                        DynamicObject dyBill = e.OperationResult.Rows.ElementAt(0).DataEntity;
                        string str = @"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FNUMBER = @FNumber and FTHIRDPARTYTYPE='1' ;";
                        SqlParam numberParam = new SqlParam("@FNumber", KDDbType.String, ((DynamicObject)dyBill["GuestCardId"])["Number"].ToString());

                        WechatTemplateMessage wtm = new WechatTemplateMessage();
                        wtm.ntype = 1;
                        wtm.incode = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<string>(this.Context, str, "", numberParam);
                        wtm.itype = 8;
                        decimal addValue = new decimal(0);
                        // Value is the principal adjustment plus the present adjustment, rounded
                        // to 2 decimals with decimal's default to-even rounding: 10.005 + 5 =
                        // 15.005 becomes 15.00.
                        addValue = decimal.Parse(dyBill["FModuPrincipalAmt"].ToString()) + decimal.Parse(dyBill["FModuPresentAmt"].ToString());
                        wtm.value = decimal.Round(addValue, 2);
                        // The resulting balance and points are read from CurrentBalance and
                        // UsableTotalScore, the property keys SetCardProps writes into the bill
                        // data when the card is picked.
                        wtm.curvalue =Math.Round( Convert.ToDecimal(dyBill["CurrentBalance"]),2);
                        wtm.score = Math.Round(Convert.ToDecimal(dyBill["FModuScore"]),2);
                        wtm.curscore = Math.Round(Convert.ToDecimal(dyBill["UsableTotalScore"]),2);
                        DynamicObject dynamicOrg = this.View.Model.GetValue("FOrgId") as DynamicObject;
                        wtm.shopid = Convert.ToInt32(dynamicOrg["Id"]);
                        wtm.shopname = dynamicOrg["Name"].ToString();
                        var resultMsg = WechatManager.Instance.PostMessage(this.Context, wtm);
                    }
                }
                catch (Exception ex)
                {
                    // The bill is already saved at this point, so a failed lookup or post is only
                    // logged and the user sees no error.
                    Kingdee.BOS.Log.Logger.Error("CY_ModulateCard", "卡金额积分调整推送微信消息失败。", ex);
                }
            }
        }
        void SetCardProps(long guestCardId)
        {
            // 查询卡的详细信息
            string sql = $@"/*dialect*/select FCurrentBalance, FPrincipalBalance,FPresentBalance, FUsableTotalScore,FAccumulativeTotalScore,FFreezereal,FFreezepresent,FUNINVOICEDAMOUNT from T_CRM_GUESTCARD where FID={guestCardId};";
            // Only the first row is used; when the card ID matches no row, the form is left
            // unchanged.
            DynamicObjectCollection dyRet = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sql);
            if (dyRet.Count > 0)
            {
                DynamicObject dyCardInfo = dyRet[0];
                // 赋值卡当前的信息
                this.View.Model.SetValue("FLastCurrentBalance", dyCardInfo["FCurrentBalance"]);
                this.View.Model.SetValue("FCurrentPrincipalAmt", dyCardInfo["FPrincipalBalance"]);
                this.View.Model.SetValue("FCurrentPresentAmt", dyCardInfo["FPresentBalance"]);
                this.View.Model.SetValue("FCurrentScore", dyCardInfo["FUsableTotalScore"]);
                this.View.Model.SetValue("FLastUnInvoicedAmount", dyCardInfo["FUNINVOICEDAMOUNT"]);
                //调整金额置为0
                this.View.Model.SetValue("FModuPrincipalAmt", 0);
                this.View.Model.SetValue("FModuPresentAmt", 0);
                this.View.Model.SetValue("FModuScore", 0);
                this.View.Model.SetValue("FModuUnInvoicedAmount", 0);

                // Besides the display fields set above, the same card values are written straight
                // into the bill's data object under its property names.
                this.View.Model.DataObject["CurrentBalance"] = dyCardInfo["FCurrentBalance"];
                this.View.Model.DataObject["PrincipalBalance"] = dyCardInfo["FPrincipalBalance"];
                this.View.Model.DataObject["PresentBalance"] = dyCardInfo["FPresentBalance"];
                this.View.Model.DataObject["UsableTotalScore"] = dyCardInfo["FUsableTotalScore"];
                this.View.Model.DataObject["FUnInvoicedAmount"] = dyCardInfo["FUNINVOICEDAMOUNT"];
                // The adjustable limit is balance minus frozen amount: a principal of 500 with 120
                // frozen allows 380. The present amount is worked out the same way from
                // FFreezepresent.
                this.View.Model.SetValue("FCanModuPrincipalAmt", Convert.ToDecimal(dyCardInfo["FPrincipalBalance"]) - Convert.ToDecimal(dyCardInfo["FFreezereal"]));
                this.View.Model.SetValue("FCanModuPresentAmt", Convert.ToDecimal(dyCardInfo["FPresentBalance"]) - Convert.ToDecimal(dyCardInfo["FFreezepresent"]));
                // Refreshes the view so that the values written into the data object and the new
                // field values are shown.
                this.View.UpdateView();
            }
        }
    }
}
