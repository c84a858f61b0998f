/*
 * Fills in stored-value bills produced by pushing down from member cards, but only when the caller
 * has set the option variable IsBatchStore to true. Filling amount, password, receipt and
 * workspace are read once from the conversion options and copied onto every generated head, so all
 * bills in one batch share them. Each head then gets its own promotion lookup by card type. The
 * resulting present amount, points and coupon are added onto the card's previous balances to give
 * the new ones.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestCard
{
    /// <summary>
    ///  会员卡下推储值单转换插件
    /// </summary>
    [Description("会员卡下推储值单转换插件")]
    public class GuestCardToStoreCardConvert : AbstractConvertPlugIn
    {
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            bool IsBatchStore = false;
            // A missing IsBatchStore variable and a false one both leave the converted bills
            // untouched.
            if (this.Option.TryGetVariableValue<bool>("IsBatchStore", out IsBatchStore))
            {
                if (!IsBatchStore)
                {
                    return;
                }
                ExtendedDataEntity[] dyHeads = e.Result.FindByEntityKey("FBillHead");
                if (dyHeads == null)
                {
                    return;
                }
                decimal realAmount = this.Option.GetVariableValue<decimal>("FRealFillingAmount");
                string pwd = this.Option.GetVariableValue<string>("FPassword");
                DynamicObject receipt = this.Option.GetVariableValue<DynamicObject>("FReceiptId");
                DynamicObject workSpace = this.Option.GetVariableValue<DynamicObject>("FWorkSpaceId");
                foreach (ExtendedDataEntity head in dyHeads)
                {
                    head.DataEntity["RealFillingAmount"] = realAmount;
                    head.DataEntity["PassWord"] = pwd;
                    head.DataEntity["ReceiptId_Id"] = receipt["Id"];
                    head.DataEntity["ReceiptId"] = receipt;
                    head.DataEntity["WorkSpaceId_Id"] = workSpace["Id"];
                    head.DataEntity["WorkSpaceId"] = workSpace;
                    head.DataEntity["GuestCardId_Id"] = head.DataEntity["FGuestCardInterID"];
                    // The card type id comes from the linked guest card object. It keys the
                    // promotion lookup together with the filling amount, today's date and the
                    // current organisation.
                    string id = ((head.DataEntity["GuestCardId"] as DynamicObject)["CardTypeID_Id"]).ToString();
                    DynamicObjectCollection PromotionResult = CommonServiceHelper.GetPresentAmount(this.Context, id, realAmount, DateTime.Now.Date, this.Context.CurrentOrganizationInfo.ID);
                    decimal presentamount = 0;  //存储赠送金额
                    decimal presentrate = 0;
                    decimal presentscore = 0; //存储赠送积分
                    decimal scorerate = 0;
                    // Each row's kind in FPREFKIND picks what it feeds, and its value is read from
                    // column 1; if several rows share a kind, the last one wins.
                    for (int i = 0; i < PromotionResult.Count; i++)
                    {
                        string promotion = PromotionResult[i]["FPREFKIND"].ToString();
                        if (promotion == "1") //赠送金额
                        {
                            presentamount = Convert.ToDecimal(PromotionResult[i][1]);
                            // The rate is a percentage of the real filling amount, e.g. a present
                            // of 50 on 500 gives 50*100/500 = 10.
                            presentrate = presentamount * 100 / realAmount;
                        }
                        else if (promotion == "2")//赠送积分
                        {
                            presentscore = Convert.ToDecimal(PromotionResult[i][1]);
                            scorerate = presentscore * 100 / realAmount;
                        }
                        else if (promotion == "3")//赠送优惠券
                        {
                            head.DataEntity["FCouponId_Id"] = PromotionResult[i]["FCOUPONID"];
                            head.DataEntity["FCouponQty"] = PromotionResult[i]["FCOUPONQTY"];
                        }
                    }
                    head.DataEntity["PresentAmount"] = presentamount;
                    head.DataEntity["PresentRate"] = presentrate;
                    head.DataEntity["PointDecimal"] = presentscore;
                    head.DataEntity["PointRate"] = scorerate;
                    // New balances are the card's previous ones plus this filling: with
                    // LastCurrentBalance 200, real amount 500 and present 50, CurrentBalance
                    // becomes 750, while the principal balance grows by 500 and the present
                    // balance by 50.
                    head.DataEntity["StoreAmount"] = realAmount + presentamount;    //存储成功增加的总金额
                    head.DataEntity["PrincipalBalance"] = Convert.ToDecimal(head.DataEntity["LastPrincipalBalance"]) + realAmount;
                    head.DataEntity["PresentBalance"] = Convert.ToDecimal(head.DataEntity["LastPresentBalance"]) + presentamount;
                    head.DataEntity["UsableTotalScore"] = Convert.ToDecimal(head.DataEntity["LastUsableTotalScore"]) + presentscore;
                    head.DataEntity["CurrentBalance"] = Convert.ToDecimal(head.DataEntity["LastCurrentBalance"]) + realAmount + presentamount;
                }
            }
        }
    }
}
