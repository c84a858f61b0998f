/*
 * Writes the result of a saved member-card business document back onto its card row in
 * T_CRM_GUESTCARD, but only for documents whose status is "C". For each such document,
 * EndOperationTransaction builds one UPDATE that copies the document's balances and scores. It
 * then adds increments chosen by which properties the document type defines and by the form id,
 * which lets one plug-in serve several document types. When the document's receipt is settled by
 * coupon, the same call also marks that coupon as used. Afterwards, the card's network-control
 * entry under netCtrlCode is deleted.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 会员卡业务单据保存时
    /// 1:优惠券
    /// 2: 储值卡、会员卡充值
    /// 3：储值卡、会员卡模拟充值时
    /// </summary>
    [System.ComponentModel.Description("会员卡业务单据保存时操作插件")]
    public class TemplateSave : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Network-control object identifier, passed to DeleteNetworkCtrl together with the card id
        /// after each card update.
        /// </summary>
        private string netCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // Documents are handled one at a time, each with its own database call, rather than in
            // a batch.
            for (int i = 0; i < e.DataEntitys.Length; i++)
            {
                int ycardId = Convert.ToInt32(e.DataEntitys[i]["GuestCardId_Id"]);      //会员档案
               
                    // Documents with any other status are skipped entirely: no card update, no
                    // coupon change and no network-control deletion.
                    if (e.DataEntitys[i]["DocumentStatus"].ToString().Trim() == "C")
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(" UPDATE T_CRM_GUESTCARD SET ");
                        // These six columns are overwritten with the values on the document rather
                        // than adjusted, so the document's own balance and score fields decide the
                        // card's new state.
                        sb.AppendLine(string.Format(" FCURRENTBALANCE={0}", Convert.ToDecimal(e.DataEntitys[i]["CurrentBalance"])));
                        sb.AppendLine(string.Format(" ,FPRINCIPALBALANCE={0}", Convert.ToDecimal(e.DataEntitys[i]["PrincipalBalance"])));
                        sb.AppendLine(string.Format(" ,FPRESENTBALANCE={0}", Convert.ToDecimal(e.DataEntitys[i]["PresentBalance"])));
                        sb.AppendLine(string.Format(" ,FTOTALSCORE={0}", Convert.ToDecimal(e.DataEntitys[i]["TotalScore"])));
                        sb.AppendLine(string.Format(" ,FACCUMULATIVETOTALSCORE={0}", Convert.ToDecimal(e.DataEntitys[i]["AccumulativeTotalScore"])));
                        sb.AppendLine(string.Format(" ,FUSABLETOTALSCORE={0}", Convert.ToDecimal(e.DataEntitys[i]["UsableTotalScore"])));

                        #region 先加值
                        // From here, each clause is an increment on the card's running totals. For
                        // example, StoreAmount 500 and RealFillingAmount 450 add 500 to
                        // FACCUMULATIVEPREPAY and 450 to FAccumulativePrincipalAmount.
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("StoreAmount"))
                        {
                            //	累积充值金额
                            sb.AppendLine(string.Format(" ,FACCUMULATIVEPREPAY=FACCUMULATIVEPREPAY+{0}",
                                   Convert.ToDecimal(e.DataEntitys[i]["StoreAmount"])));
                            //累积实缴金额
                            sb.AppendLine(string.Format(" ,FAccumulativePrincipalAmount=FAccumulativePrincipalAmount+{0}",
                                    Convert.ToDecimal(e.DataEntitys[i]["RealFillingAmount"])));
                        }
                        // Only the stored-card form takes this branch; its freeze values are added
                        // to the card's frozen real and frozen gift amounts.
                        if (this.BusinessInfo.GetForm().Id.Equals("CRM_StoredCard", StringComparison.CurrentCultureIgnoreCase))
                        {
                            decimal FreezeReal = Convert.ToDecimal(e.DataEntitys[i]["FreezeReal"]);//冻结的实值
                            decimal FreezePresent = Convert.ToDecimal(e.DataEntitys[i]["FreezePresent"]);//冻结的赠送值
                            sb.AppendLine(string.Format(" ,FFREEZEREAL=FFREEZEREAL+{0}", FreezeReal));
                            sb.AppendLine(string.Format(" ,FFREEZEPRESENT=FFREEZEPRESENT+{0}", FreezePresent));
                        }

                        //加值调整单加值金额 赠送金额
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("FModuPrincipalAmt"))
                        {
                            // Adjustment documents add principal and gift together to accumulated
                            // top-up. Principal 100 and gift 30 add 130 there, 100 to the
                            // accumulated principal and 30 to the accumulated gift.
                            sb.AppendLine(string.Format(" ,FACCUMULATIVEPREPAY=FACCUMULATIVEPREPAY+{0}+{1}",
                                Convert.ToDecimal(e.DataEntitys[i]["FModuPrincipalAmt"])
                                , Convert.ToDecimal(e.DataEntitys[i]["FModuPresentAmt"])));
                            //累积实缴金额
                            sb.AppendLine(string.Format(" ,FAccumulativePrincipalAmount=FAccumulativePrincipalAmount+{0}",
                                   Convert.ToDecimal(e.DataEntitys[i]["FModuPrincipalAmt"])));
                            //累积赠送金额
                            sb.AppendLine(string.Format(" ,FACCUMULATIVEPRESENT=FACCUMULATIVEPRESENT+{0}",
                                Convert.ToDecimal(e.DataEntitys[i]["FModuPresentAmt"])));
                        }
                        //重计会员卡充值即加值单
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("PresentAmount"))
                        {
                            // Any document type with a gift amount adds it to the card's
                            // accumulated gift total.
                            sb.AppendLine(string.Format(" ,FACCUMULATIVEPRESENT=FACCUMULATIVEPRESENT+{0}",
                                Convert.ToDecimal(e.DataEntitys[i]["PresentAmount"])));

                        }

                        //累积消费金额，实值+赠送
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("RelConsumeAmount"))
                        {
                            // Consumption is counted as real plus gift: RelConsumeAmount 80 and
                            // PresentConsumeAmount 20 raise FACCUMULATIVECONSUME by 100.
                            sb.AppendLine(string.Format(" ,FACCUMULATIVECONSUME=FACCUMULATIVECONSUME + {0} + {1}", Convert.ToDecimal(e.DataEntitys[i]["RelConsumeAmount"]),
                                Convert.ToDecimal(e.DataEntitys[i]["PresentConsumeAmount"])));//累积消费金额,加上实际消费
                        }
                        // The card's status column is replaced only when the document has a
                        // non-empty card status. Single quotes are doubled because the value is
                        // placed inside a quoted SQL literal.
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("CardStatus")
                            && e.DataEntitys[i]["CardStatus"].ToString() != "")
                        {
                            sb.AppendLine(string.Format(" ,FDOCUMENTSTATUS='{0}'",
                                e.DataEntitys[i]["CardStatus"].ToString().Replace("'", "''")));
                        }
                        //增加累计开发票金额 8.21
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("RealFillingAmount"))
                        {
                            // Every document type with RealFillingAmount raises the card's
                            // invoice-related amount by that paid principal.
                            sb.AppendLine(string.Format(" ,FUNINVOICEDAMOUNT=FUNINVOICEDAMOUNT+{0}",
                                Convert.ToDecimal(e.DataEntitys[i]["RealFillingAmount"])));
                        }
                        //重计账面金额改版为开发票金额
                        if (this.BusinessInfo.GetForm().Id.Equals("DE_CRM_CardModulate", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // For the card adjustment form, the invoice-related amount is set to
                            // the document's value rather than incremented.
                            if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("FUnInvoicedAmount"))
                            {
                                sb.AppendLine(string.Format(" ,FUNINVOICEDAMOUNT={0}",
                                Convert.ToDecimal(e.DataEntitys[i]["FUnInvoicedAmount"])));
                            }
                        }
                        

                        
                        #endregion

                        // The trailing semicolon ends the card update, so the coupon update can be
                        // appended to the same command text.
                        sb.AppendLine(string.Format(" WHERE FID={0};", ycardId));

                        //继续影响头部信息
                        if (e.DataEntitys[i].DynamicObjectType.Properties.Contains("ReceiptId"))
                        {
                            // Only document types with a ReceiptId property take this path.
                            // paramList stays empty unless the receipt's settlement category is
                            // 201, in which case the coupon parameters are filled.
                            DynamicObject Receipt = e.DataEntitys[i]["ReceiptId"] as DynamicObject;
                            List<SqlParam> paramList = new List<SqlParam>();
                            if (Receipt != null &&
                                Receipt.DynamicObjectType.Properties.Contains("SETTLECATEGORY") &&
                                Convert.ToInt32(Receipt["SETTLECATEGORY"]) == 201)//优惠券结算
                            {
                                DynamicObject ticket = e.DataEntitys[i]["FRechargeTicketNum"] as DynamicObject;

                                // The coupon is found by the number of the document's recharge
                                // ticket. It is stamped with status 'B', the operator's current
                                // organization, the user id and the current time.
                                sb.AppendLine(" UPDATE T_CRM_Coupon SET FUseStatus ='B', FUseOrgID = @FUseOrgID, FUserID = @FUserID,FUSETIME=@FUSETIME WHERE FNUMBER = @FNUMBER ;");
                                //优惠券核销使用的管理组织取的是操作人的组织，这个值不参与打印
                                paramList.Add(new SqlParam("@FUseOrgID", KDDbType.Int64, this.Context.CurrentOrganizationInfo.ID));
                                paramList.Add(new SqlParam("@FUserID", KDDbType.Int64, this.Context.UserId));
                                paramList.Add(new SqlParam("@FNUMBER", KDDbType.String, ticket["Number"]));//优惠券编号
                                //核销时间
                                paramList.Add(new SqlParam("@FUSETIME", KDDbType.DateTime, DateTime.Now));
                            }
                            // The card update and any coupon update run together in one call; the
                            // parameters are bound only by the coupon statement.
                            DBUtils.Execute(this.Context, sb.ToString(), paramList);
                        }
                        else
                        {
                            DBUtils.Execute(this.Context, sb.ToString());
                        }

                        List<string> list = new List<string>();
                        list.Add(ycardId.ToString());
                        // A failed deletion is only logged, and no exception is raised here.
                        if (!NetWorkCtrlServiceHelper.DeleteNetworkCtrl(this.Context, list, netCtrlCode))
                        {
                            Logger.Info("StoreCardCouponError", "会员卡解锁失败");
                        }
                    }
               



            }
        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The requested fields are loaded onto the documents, while the Properties.Contains
            // checks in EndOperationTransaction still decide which ones each document type uses.
            e.FieldKeys.Add("FGuestCardId_Id");//会员档案
            e.FieldKeys.Add("FGuestCardId");//会员档案
            e.FieldKeys.Add("FCurrentBalance");//会员档案
            e.FieldKeys.Add("FPrincipalBalance");//会员档案
            e.FieldKeys.Add("FPresentBalance");//会员档案
            e.FieldKeys.Add("FTotalScore");//会员档案
            e.FieldKeys.Add("FAccumulativeTotalScore");//会员档案
            e.FieldKeys.Add("FUsableTotalScore");//会员档案
            e.FieldKeys.Add("FStoreAmount");//储值卡充值、会员卡充值,储值活动单有获取到这个值
            e.FieldKeys.Add("FPresentAmount");//赠送金额
            e.FieldKeys.Add("FRelConsumeAmount");//实值消费金额
        }
    }
}
