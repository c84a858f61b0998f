/*
 * Runs the card stored-value bill form: it fills new bills from opener parameters, keeps the
 * amount, bonus and freeze fields in step as the user edits, checks the bill before save and runs
 * follow-up work after save. Edits flow through DataChanged, which fills present amount and points
 * from rules, derives the stored amount as real plus present, and recomputes the frozen amounts.
 * SetCardProps copies the card's balances into the FLast fields, and BeforeSave compares them with
 * the database to block a save against a card that changed in the meantime. After a successful
 * save, direction "1" bills create a freeze bill, queue a WeChat message and hand out gift
 * coupons, while direction "2" bills release freezes, retire coupons and may ask the CRM for a
 * refund.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.CRM.App.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// Form plug-in for the stored-value bill; it builds on AbstractCYBillPlugIn, whose
    /// CheckPassword BeforeSave calls.
    /// </summary>
    [Description("卡储值表单插件")]
    public class CRMStoredCardEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Raw "pkIdStr" custom parameter from the opener, read in OnInitialize; AfterCreateNewData
        /// splits it on commas into card ids for the entry rows, and skips it when it is null.
        /// </summary>
        private object pkIdStr = string.Empty;
        /// <summary>
        /// Freeze total of the last freeze bill built in AfterSave, copied into the top-up WeChat
        /// message as freezeamt.
        /// </summary>
        private decimal freezeAmt = 0;
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Read here, before any data is created, so AfterCreateNewData can already use it to
            // pre-fill entry rows.
            pkIdStr = this.View.OpenParameter.GetCustomParameter("pkIdStr");
        }

        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterBindData(e);
            // Currency, exchange type and organisation defaults are applied only to bills created
            // the default way, so copied or pushed bills keep their own values.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                //设置默认的币别和汇率类型
                this.SetDefLocalCurrencyAndExchangeType();
                // 默认设置组织信息
                this.SetOrgIds();
            }
            // One FEntity row is created per id; for example "101,102" gives row 0 with card 101
            // and row 1 with card 102, each run through the field update service so dependent
            // fields fill in.
            if (pkIdStr != null)
            {
                Entity entity = View.Model.BillBusinessInfo.GetEntryEntity("FEntity");
                string[] strIds = pkIdStr.ToString().Split(',');
                for (int i = 0; i < strIds.Count(); i++)
                {
                    this.Model.CreateNewEntryRow(entity, i);
                    this.View.Model.SetValue("FGUESTCARDNOID", strIds[i], i);
                    this.View.InvokeFieldUpdateService("FGUESTCARDNOID", i);
                }
            }
            var parentFormView = this.View.ParentFormView;
            // When opened from the CRM_GUEST form (and not by copy), the card comes from the
            // parent's FGUESTCARDID parameter, and the update service runs so card-dependent
            // fields follow.
            if (parentFormView != null && parentFormView.UserParameterKey == "CRM_GUEST" && this.View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                this.View.Model.SetValue("FGuestCardId", this.View.ParentFormView.OpenParameter.GetCustomParameter("FGUESTCARDID"));
                this.View.InvokeFieldUpdateService("FGuestCardId", 0);
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            // Sets the visibility of the credit-store fields first, so it matches the receipt type
            // of the loaded bill.
            TorreBexCustomFunc();
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                if (this.View.Model.DataObject["GuestCardId_Id"] != null)
                {
                    // The balance snapshot is refreshed only for new bills opened from the
                    // stored-card list or form that already carry a card; BeforeSave later checks
                    // these FLast values against the database.
                    if (this.View.ParentFormView != null && (this.View.ParentFormView.UserParameterKey == "CRM_StoredCard_list"
                        || this.View.ParentFormView.UserParameterKey == "CRM_StoredCard"))
                    {
                        SetCardProps(Convert.ToInt64(this.View.Model.DataObject["GuestCardId_Id"]));
                    }
                }
            }
            ShowField();
            base.AfterBindData(e);
        }

        private void ShowField()
        {
            // In view mode the refund flag and the card journal number are hidden.
            if (this.View.OpenParameter.Status == OperationStatus.VIEW)
            {
                this.View.GetControl("FCanRefund").Visible = false;
                this.View.GetControl("FCardJournalNo").Visible = false;
            }
        }
        private void ShowField1()
        {
            if (this.View.OpenParameter.Status == OperationStatus.VIEW)
            {
                this.View.GetControl("FIsCanceled").Visible = false;
                this.View.GetControl("FCanRefund").Visible = false;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string fieldKey;
            // The lookup filter is replaced only for the recharge ticket field; every other F7
            // field keeps its default filter.
            if ((fieldKey = e.FieldKey.ToLower()) != null)
            {
                if (fieldKey == "frechargeticketnum")
                {
                    // A recharge ticket can be picked only when it matches the coupon medium and
                    // type shown, has the listed document, forbid, fetch, distribute and use
                    // statuses, and is valid now: enable type 1 between publish date and end time,
                    // enable type 2 within FDays of the publish date.
                    e.ListFilterParameter.Filter = "" +
                        "FCouponMedium=1 and FCouponType=5 and FDOCUMENTSTATUS ='C' and FFORBIDSTATUS='A' and FFetchStatus = 'B'  " +
                        "and FDistributeStatus='B' and  FUseStatus='A' " +
                        "and	((FEnableType = 1 and FPublishDate <= GETDATE() and FEndTime>=GETDATE()) or " +
                        "	(FEnableType = 2 and FPublishDate <= GETDATE() and dateadd(day,FDays,FPublishDate) >=GETDATE()))";
                }
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // 保存按钮事件和分单保存按钮事件
            base.BarItemClick(e);
            string barItemKey;
            // Only the save and split-save buttons trigger the recharge ticket check; cancelling
            // here stops the save before BeforeSave runs.
            if ((barItemKey = e.BarItemKey.ToUpper()) != null && (barItemKey == "TBSPLITSAVE" || barItemKey == "TBSAVE"))
            {
                // 判断单据类型
                var receiptId = this.View.Model.GetValue("FReceiptId") as DynamicObject;
                // The ticket check applies only to receipt types whose settlement category is 201.
                if(receiptId != null && Convert.ToInt32(receiptId["SETTLECATEGORY"]) == 201)
                {
                    // 充值券处理
                    var rechargeTicketNum = this.View.Model.GetValue("FRechargeTicketNum", 0) as DynamicObject;
                    if(rechargeTicketNum != null)
                    {
                        StringBuilder msg = new StringBuilder();
                        //校验卷是否已经失效
                        int guoqi = 1;
                        if (rechargeTicketNum["FENABLETYPE"].ToString() == "1")
                        {
                            var now = DateTime.Now;
                            // Enable type 1 is valid through the whole end date: dates are
                            // compared without time, so a ticket ending today still passes.
                            if (now.Date <= Convert.ToDateTime(rechargeTicketNum["FENDTIME"]).Date)
                            {
                                guoqi = 0;
                            }
                        }
                        else if (rechargeTicketNum["FENABLETYPE"].ToString() == "2")
                        {
                            var now = DateTime.Now;
                            // Enable type 2 counts FDays from the distribute date, or from today
                            // when that date is empty; distributed on the 1st with FDays 30, it
                            // passes through the 31st.
                            if (now.Date <= Convert.ToDateTime(rechargeTicketNum["FDISTRIBUTETIME"] == null ? DateTime.Now : rechargeTicketNum["FDISTRIBUTETIME"]).Date.AddDays(Convert.ToInt32(rechargeTicketNum["FDAYS"])))
                            {
                                guoqi = 0;
                            }
                        }
                        if (1 == guoqi)
                        {
                            msg.AppendLine(string.Format("充值券{0}券已过期", rechargeTicketNum["Number"]));
                        }
                        //校验卷是否是已发放和可用
                        if ("B" != rechargeTicketNum["FDistributeStatus"].ToString())
                        {
                            msg.AppendLine(string.Format("充值券{0}必须是已发放状态", rechargeTicketNum["Number"]));
                        }
                        if ("B" == rechargeTicketNum["FUseStatus"].ToString())
                        {
                            msg.AppendLine(string.Format("充值券{0}已被使用，无法重复使用", rechargeTicketNum["Number"]));
                        }
                        // All failed checks are collected and shown together in one message before
                        // the save is cancelled.
                        if (msg.Length > 0)
                        {
                            View.ShowErrMessage(msg.ToString());
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the form is hosted by the batch or push conversion result form. A form
        /// without a parent view is treated as not hosted.
        /// </summary>
        private bool CardMultiPush
        {
            get
            {
                return this.View.ParentFormView != null && this.View.ParentFormView.UserParameterKey == "BOS_ConvertResultForm";//批量下推或下推界面
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // A missing workstation only shows a message here; the checks below still run.
            DynamicObject posCenter = this.View.Model.GetValue("FWorkSpaceId") as DynamicObject;
            if (posCenter == null)
            {
                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("工作站信息未设置，请先设置工作站", "016028000000592", SubSystemType.ST), new object[0]));
            }
            //密码校验
            long userId = long.Parse((this.View.Model.GetValue("FUserId", 0) as DynamicObject)["Id"].ToString());
            object pwd = this.View.Model.GetValue("FPassWord");
            bool b = !this.CheckPassword(userId, pwd != null ? pwd.ToString() : string.Empty, "密码输入错误，请重新输入！");
            if (b)
            {
                if (CardMultiPush)
                {
                    this.View.ParentFormView.ShowErrMessage(ResManager.LoadKDString("密码输入错误，请重新输入！", "016028000000593", SubSystemType.ST));
                }
                e.Cancel = true;
            }
            decimal FREALFILLINGAMOUNT = Convert.ToDecimal(this.View.Model.GetValue("FREALFILLINGAMOUNT"));
            decimal FPRESENTAMOUNT = Convert.ToDecimal(this.View.Model.GetValue("FPRESENTAMOUNT"));
            decimal FSTOREAMOUNT = Convert.ToDecimal(this.View.Model.GetValue("FSTOREAMOUNT"));
            // Direction "1" bills must not have a negative real amount; the other directions skip
            // this check.
            string direction = this.View.Model.GetValue("FDirectionId").ToString();
            //校验实充金额
            if (direction == "1")
            {
                if (FREALFILLINGAMOUNT < 0)
                {
                    this.View.ShowErrMessage("实充金额为负数，不允许保存!");
                    e.Cancel = true;
                }
            }
            // The stored amount must be exactly real plus present, e.g. 200 real plus 20 present
            // needs 220; DataChanged keeps this true while fields are edited.
            if (FSTOREAMOUNT != FREALFILLINGAMOUNT + FPRESENTAMOUNT)
            {
                this.View.ShowErrMessage("储值金额不等于实充金额+赠送金额，不允许保存!");
                e.Cancel = true;
            }
            // The card's current balances are read fresh from T_CRM_GUESTCARD and compared with
            // the FLast values copied by SetCardProps; any difference means the card changed after
            // it was picked, so the user must pick the card again.
            if (this.View.Model.DataObject["GuestCardId_Id"] != null)
            {
                string sql = string.Format("/*dailect*/select FCurrentBalance, FPrincipalBalance,FPresentBalance, FUsableTotalScore,FAccumulativeTotalScore from T_CRM_GUESTCARD where FID={0};", Convert.ToInt64(this.View.Model.DataObject["GuestCardId_Id"]));
                DynamicObjectCollection guestCardInfo = DBUtils.ExecuteDynamicObject(this.Context, sql);
                // A card id with no row in the card table is treated as no card and cancels the
                // save.
                if (guestCardInfo.Count > 0)
                {
                    DynamicObject curGuestCard  = guestCardInfo[0];
                    if (Convert.ToDecimal(this.View.Model.GetValue("FLastCurrentBalance")) != Convert.ToDecimal(curGuestCard["FCurrentBalance"]) ||
                    Convert.ToDecimal(this.View.Model.GetValue("FLastPrincipalBalance1")) != Convert.ToDecimal(curGuestCard["FPrincipalBalance"]) ||
                    Convert.ToDecimal(this.View.Model.GetValue("FLastPresentBalance1")) != Convert.ToDecimal(curGuestCard["FPresentBalance"]))
                    {
                        this.View.ShowErrMessage("当前会员卡余额信息与单据储值页签信息不符，请重新选择会员卡后再试！");
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    this.View.ShowErrMessage("必须填入会员卡信息！");
                    e.Cancel = true;
                    return;
                }
            }
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // Opened from the stored-card list or form with a source journal set, that source
            // journal row is flagged cancelled; this runs before the save result is checked.
            if (this.View.Model.GetValue("FCardJournalId") !=  null && this.View.ParentFormView != null)
            {
                if (this.View.ParentFormView.UserParameterKey == "CRM_StoredCard_list" || this.View.ParentFormView.UserParameterKey == "CRM_StoredCard")
                {
                    string sql = string.Format("/*dailect*/update T_CRM_CARDJOURNALACCOUNT set FISCANCELED=1 where FID={0};", this.View.Model.GetValue("FCardJournalId"));
                    DBUtils.Execute(this.Context, sql);
                }
            }
            // With no saved rows there is no entity to read card, bill and amount values from, so
            // nothing else runs.
            if (e.OperationResult.Rows.Count() == 0)
            {
                return;
            }
            DynamicObject dyncObj = e.OperationResult.Rows.ElementAt(0).DataEntity;
            //获取会员卡中的第三方id
            string sql1 = $"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FID = {dyncObj["GuestCardId_Id"].ToString()} and FTHIRDPARTYTYPE='1' ;";
            string FTHIRDPARTYID = DBUtils.ExecuteScalar<string>(this.Context, sql1, "", new SqlParam[0]);
            if (e.OperationResult.IsSuccess)
            {
                // Direction "1": create a freeze bill, send the WeChat message, then hand out gift
                // coupons, each step apart from the others.
                if (this.View.Model.GetValue("FDirectionId").ToString() == "1")
                {
                    //创建冻结单
                    decimal freezeReal = Convert.ToDecimal(this.View.Model.GetValue("FFreezeReal"));
                    decimal freezePresent = Convert.ToDecimal(this.View.Model.GetValue("FFreezePresent"));
                    // A freeze bill is written only when some real or present amount is frozen;
                    // SetFrerzeValue computed both amounts earlier.
                    if (freezeReal + freezePresent > 0)
                    {
                        StoreFreezeEntity sfe = new StoreFreezeEntity();
                        sfe.FGUESTCARDID = dyncObj["GuestCardId_Id"].ToString();
                        sfe.FSTOREBILLID = dyncObj["Id"].ToString();
                        sfe.FSTOREBILLNO = dyncObj["BillNo"].ToString();
                        sfe.FFREEZESTATE = "1";
                        sfe.FUNFREEZECONDITION = "1";
                        sfe.FFREEZEREAL = freezeReal;
                        sfe.FFREEZEPRESENT = freezePresent;
                        sfe.FFREEZEDATETIME = DateTime.Now;
                        freezeAmt = sfe.FFREEZEAMT;
                        Logger.Info("CY_CRM_Freeze", sfe.ToString());
                        // The freeze bill is written on a background task, so its errors do not
                        // reach this save.
                        Task.Factory.StartNew(() =>
                        {
                            CardCommon.AddFreezeBill(this.Context, sfe);
                        });
                    }

                    //发送微信消息
                    if (e.OperationResult.IsSuccess && e.OperationResult.Rows.Count() > 0)
                    {
                        try
                        {
                            // The WeChat message reads amounts from the saved entity, rounded to
                            // two decimals, and is sent through the message queue; any error
                            // building it is only logged.
                            WechatTemplateMessage wechatMsg = new WechatTemplateMessage()
                            {
                                ntype = 1,//充值类型
                                incode = FTHIRDPARTYID,
                                itype = 2,//账户充值
                                value = decimal.Round(Convert.ToDecimal(dyncObj["RealFillingAmount"]), 2),
                                curvalue = decimal.Round(Convert.ToDecimal(dyncObj["CurrentBalance"]), 2),
                                score = decimal.Round(Convert.ToDecimal(dyncObj["PointDecimal"]), 2),
                                curscore = decimal.Round(Convert.ToDecimal(dyncObj["UsableTotalScore"]), 2),
                                presentvalue = decimal.Round(Convert.ToDecimal(dyncObj["PresentAmount"]), 2),
                                beforevalue = decimal.Round(Convert.ToDecimal(dyncObj["LastCurrentBalance"]), 2),
                            };
                            DynamicObject dObj = dyncObj["OrgId"] as DynamicObject;
                            wechatMsg.shopid = Convert.ToInt32(dObj["Id"]);
                            wechatMsg.shopname = dObj["Name"].ToString();
                            wechatMsg.freezeamt = freezeAmt;
                            WechatMessageQueue.Instance.EnqueueItem(() =>
                            {
                                WechatManager.Instance.PostMessage(this.Context, wechatMsg);
                            });
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("CY_StoreCard", "Could储值推送微信消息失败。", ex);
                        }
                    }

                    //赠送优惠券
                    if (this.View.Model.GetValue("FCouponId") != null && this.View.Model.GetValue("FCouponQty") != null)
                    {
                        try
                        {
                            Int32 couponQty = Convert.ToInt32(this.View.Model.GetValue("FCouponQty"));
                            DynamicObject objCoupon = this.View.Model.GetValue("FCouponId") as DynamicObject;
                            Int32 couponId = Convert.ToInt32(objCoupon["Id"]);
                            DynamicObject objGuest = this.View.Model.GetValue("FGuestCardId") as DynamicObject;
                            if (objGuest != null)
                            {
                                CouponService couponSvc = new CouponService();
                                // DistributeCouponToGuest may return fewer coupons than asked for;
                                // the numbers it did issue are joined with commas and written with
                                // their count onto the card journal row that has this bill number.
                                List<DynamicObject> listCoupon = couponSvc.DistributeCouponToGuest(this.Context, couponId, couponQty,
                                    objGuest["Number"].ToString(), 0, "", "");
                                if (listCoupon.Count > 0)
                                {
                                    string updSql = string.Format("/*dailect*/update T_CRM_CARDJOURNALACCOUNT set FCouponNumber=@FCouponNumber,FCouponQty={0} where FBILLNO=@FBillNo;",
                                        listCoupon.Count());
                                    DBUtils.Execute(this.Context, updSql, new List<SqlParam>
                                    {
                                        new SqlParam("@FCouponNumber", KDDbType.String, string.Join(",", listCoupon.Select(s => s["FCouponNo"]).ToList())),
                                        new SqlParam("@FBillNo", KDDbType.String, this.View.Model.GetValue("FBILLNO").ToString())
                                    });
                                    // A shortfall is reported, e.g. 5 asked and 3 issued shows 3
                                    // sent and 2 failed; when none are issued nothing is written
                                    // or shown.
                                    if (listCoupon.Count < couponQty)
                                    {
                                        this.View.ShowNotificationMessage(string.Format("赠送成功{0}张券!赠送失败{1}张券!", listCoupon.Count,
                                            (couponQty - listCoupon.Count)));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            this.View.ShowErrMessage(ex.Message);
                            Logger.Error("StoreCardCouponError", "Cloud卡储值赠送优惠券信息失败", ex);
                        }
                    }
                }
                else if (this.View.Model.GetValue("FDirectionId").ToString() == "2")//扣款,冲销	
                {
                    //标记冻结单
                    CardCommon.WriteOffFreeze(this.Context, Convert.ToInt64(dyncObj["GuestCardId_Id"]), Convert.ToInt64(dyncObj["FCardJournalId"]));

                    //处理优惠券
                    if (this.View.Model.GetValue("FCouponNumber") != null)
                    {
                        try
                        {
                            string couponNumbers = this.View.Model.GetValue("FCouponNumber").ToString();
                            List<string> listNumbers = couponNumbers.Split(',').ToList();
                            // Each comma-separated coupon number is retired only if it is still in
                            // use status 'A': its guest link is cleared and its status set to 'B';
                            // numbers not found or already used are skipped.
                            foreach (string number in listNumbers)
                            {
                                string sCouponSql = "/*dailect*/select * from T_CRM_Coupon  where FNUMBER=@FNumber and FUSESTATUS='A';";
                                DynamicObjectCollection sCoupon = DBUtils.ExecuteDynamicObject(this.Context, sCouponSql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, number));
                                if (sCoupon.Count > 0)
                                {
                                    string upateCouponSql = "/*dailect*/update T_CRM_Coupon set FGuestID='',FUSESTATUS='B' where FNUMBER=@FNumber;";
                                    DBUtils.ExecuteDynamicObject(Context, upateCouponSql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, number));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            this.View.ShowErrMessage(ex.Message);
                            Logger.Error("StoreCardCouponError", "Cloud卡储值赠送优惠券信息失败", ex);
                        }
                    }


                    //云端冲销,需要从CRM退款
                    if (Convert.ToBoolean(View.Model.GetValue("FCanRefund")))
                    {
                        // The refund needs the original POS flow id; without it the write-off
                        // still stands and only a message is shown.
                        if (View.Model.GetValue("FPosFlowId") != null)
                        {
                            string salFlow = (View.Model.GetValue("FPosFlowId")).ToString();//原卡交易流水号
                            WechatRefoundContract refund = WechatManager.Instance.Refund(this.Context, salFlow, FTHIRDPARTYID);
                            // errcode "0" counts as success: the refund id is stored as the bill's
                            // third-party flow id in the database and on the form.
                            if (refund.errcode == "0")
                            {
                                //更新卡储值单的流水号
                                string updSql = "/*dailect*/update T_CRM_CARDJOURNALACCOUNT set FTHIRDFLOWID=@FThirdFlowId where FID=@FID";
                                DBUtils.Execute(Context, updSql, new List<SqlParam>
                                {
                                    new SqlParam("@FThirdFlowId", KDDbType.String, Convert.ToString((object)refund.refundId)),
                                    new SqlParam("@FID", KDDbType.String, View.Model.DataObject["Id"].ToString())
                                });
                                View.ShowMessage("Cloud冲销成功,CRM退款成功!");
                                View.Model.SetValue("FThirdFlowId", refund.refundId);
                                return;
                            }
                            else
                            {
                                View.ShowWarnningMessage($"从CRM退款失败!'{refund.errmsg }'");
                                return;
                            }
                        }
                        else
                        {
                            this.View.ShowMessage("Cloud已冲销,但FPosFlowId为空,无法从CRM退款!");
                            return;
                        }
                    }

                    //发送微信消息
                    if (((this.View.Model.GetValue("FDirectionId").ToString() == "2") && e.OperationResult.IsSuccess && e.OperationResult.Rows.Count() > 0))
                    {
                        try
                        {
                            // The write-off message uses type 12 and absolute values, so negative
                            // write-off amounts show as positive.
                            WechatTemplateMessage wechatMsg = new WechatTemplateMessage()
                            {
                                ntype = 1,//充值类型
                                incode = FTHIRDPARTYID,
                                itype = 12,//备注冲销pos的储值单信息
                                value = Math.Abs(decimal.Round(Convert.ToDecimal(dyncObj["RealFillingAmount"]), 2)),
                                curvalue = decimal.Round(Convert.ToDecimal(dyncObj["CurrentBalance"]), 2),
                                score = Math.Abs(decimal.Round(Convert.ToDecimal(dyncObj["PointDecimal"]), 2)),
                                curscore = decimal.Round(Convert.ToDecimal(dyncObj["UsableTotalScore"]), 2),
                            };
                            DynamicObject dObj = dyncObj["OrgId"] as DynamicObject;
                            wechatMsg.shopid = Convert.ToInt32(dObj["Id"]);
                            wechatMsg.shopname = dObj["Name"].ToString();
                            WechatMessageQueue.Instance.EnqueueItem(() =>
                            {
                                WechatManager.Instance.PostMessage(this.Context, wechatMsg);
                            });
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("CY_StoreCard", "Could储值冲销(pos的储值单)推送微信消息失败。", ex);
                        }
                    }

                }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are upper-cased, so one case matches the key in any letter case.
            switch (e.Field.Key.ToUpper())
            {
                case "FDATE":
                case "FREALFILLINGAMOUNT":
                    // Changing the date or real amount clears every rule-derived value first, so
                    // nothing from an earlier rule match is kept.
                    this.View.Model.SetValue("FCouponId", 0);
                    this.View.Model.SetValue("FCouponQty", 0);
                    this.View.Model.SetValue("FPresentAmount", 0);
                    this.View.Model.SetValue("FPresentRate", 0);
                    this.View.Model.SetValue("FPointDecimal", 0);
                    this.View.Model.SetValue("FPointRate", 0);
                    // Rules are looked up for the current time, not the value of FDATE.
                    DateTime dt = DateTime.Now;
                    DynamicObject orgObj = this.View.Model.GetValue("FORGID") as DynamicObject;
                    long orgId = Convert.ToInt64(orgObj["Id"]);
                    decimal FPRESENTBALANCE = Convert.ToDecimal(this.View.Model.GetValue("FPRESENTBALANCE"));
                    DynamicObject guestCardObj = this.View.Model.GetValue("FGUESTCARDID", 0) as DynamicObject;

                    // Without a card there is no card type for the rule lookup, so the cleared
                    // values stay cleared.
                    if (guestCardObj == null)
                    {
                        this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("会员卡号未录入，请先录入会员卡号", "016028000000595", SubSystemType.ST), new object[0]));
                        return;
                    }
                    var receiptid = this.View.Model.GetValue("FReceiptId") as DynamicObject;
                    // For settlement category 201 no rules apply: the stored amount is just the
                    // real amount, which matches BeforeSave because present was reset to 0 above.
                    if (receiptid != null && Convert.ToInt32(receiptid["SETTLECATEGORY"]) == 201)
                    {
                        this.View.Model.SetValue("FStoreAmount", Convert.ToDecimal(this.View.Model.GetValue("FREALFILLINGAMOUNT")));
                        return;
                    }
                    string cardTypeId = guestCardObj["CardTypeID_Id"].ToString();
                    decimal FREALFILLINGAMOUNT = Convert.ToDecimal(this.View.Model.GetValue("FREALFILLINGAMOUNT"));
                    DynamicObjectCollection dyList = Common.GetPresentAmount(this.Context, cardTypeId, FREALFILLINGAMOUNT, dt, orgId);
                    decimal FPresentAmount = new decimal(0.0);
                    decimal FPresentRate = new decimal(0.0);
                    decimal FPointDecimal = new decimal(0.0);
                    decimal FPointRate = new decimal(0.0);
                    // Rule kind 1 gives the present amount and kind 2 gives points, each read from
                    // column 1 and turned into a percent of the real amount, e.g. 20 on 200 gives
                    // 10; kind 3 sets coupon and quantity. A later row of the same kind overwrites
                    // an earlier one.
                    for (int i = 0; i < dyList.Count; i++)
                    {
                        string ruleKind = dyList[i]["FPREFKIND"].ToString();
                        if (ruleKind == "1")
                        {
                            FPresentAmount = Convert.ToDecimal(dyList[i][1]);
                            FPresentRate = FPresentAmount * Convert.ToDecimal(100.0) / FREALFILLINGAMOUNT;
                        }
                        else if (ruleKind == "2")
                        {
                            FPointDecimal = Convert.ToDecimal(dyList[i][1]);
                            FPointRate = FPointDecimal * Convert.ToDecimal(100.0) / FREALFILLINGAMOUNT;
                        }
                        else if (ruleKind == "3")
                        {
                            this.View.Model.SetValue("FCouponId", dyList[i]["FCOUPONID"]);
                            this.View.Model.SetValue("FCouponQty", dyList[i]["FCOUPONQTY"]);
                        }
                    }
                    // Setting FPresentAmount goes on to the FPRESENTAMOUNT case, which sets the
                    // stored amount and then the freeze amounts.
                    this.View.Model.SetValue("FPresentAmount", FPresentAmount);
                    this.View.Model.SetValue("FPresentRate", FPresentRate);
                    this.View.Model.SetValue("FPointDecimal", FPointDecimal);
                    this.View.Model.SetValue("FPointRate", FPointRate);
                    break;
                case "FGUESTCARDID":
                    DynamicObject objGuest = this.View.Model.GetValue("FGUESTCARDID") as DynamicObject;
                    long FGUESTCARDINTERID = 0;
                    if (objGuest != null)
                    {
                        // The card id is copied into FGUESTCARDINTERID and the card's balances are
                        // copied into the FLast fields.
                        FGUESTCARDINTERID = Convert.ToInt64(objGuest["Id"]);
                        this.View.Model.SetValue("FGUESTCARDINTERID", FGUESTCARDINTERID);
                        SetCardProps(FGUESTCARDINTERID);
                    }
                    break;
                case "FORGID":
                    SetDefLocalCurrencyAndExchangeType();
                    break;
                // A new receipt type can change both the freeze rule (category 201) and which
                // credit-store fields are shown.
                case "FRECEIPTID":
                    SetFrerzeValue();
                    TorreBexCustomFunc();
                    break;
                case "FPRESENTAMOUNT":
                    decimal realFillingAmount = Convert.ToDecimal(this.View.Model.GetValue("FREALFILLINGAMOUNT"));
                    decimal FPRESENTAMOUNT = Convert.ToDecimal(this.View.Model.GetValue("FPRESENTAMOUNT"));
                    // Stored amount is always re-derived as real plus present, keeping the rule
                    // that BeforeSave enforces.
                    decimal FSTOREAMOUNT = realFillingAmount + FPRESENTAMOUNT;
                    this.View.Model.SetValue("FSTOREAMOUNT", FSTOREAMOUNT);
                    break;
                case "FSTOREAMOUNT":
                    SetFrerzeValue();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Freeze amounts are computed only for receipt types with settlement category other than
        /// 201; with no receipt type or with category 201 both are zero.
        /// </summary>
        private void SetFrerzeValue()
        {
            // 判断单据
            var receiptId = this.View.Model.GetValue("FReceiptId") as DynamicObject;
            if (receiptId != null && Convert.ToInt32(receiptId["SETTLECATEGORY"]) != 201)
            {
                DynamicObject orgObj = this.View.Model.GetValue("FORGID") as DynamicObject;
                long orgId = Convert.ToInt64(orgObj["Id"]);
                CardStoreFreezePara para = CardCommon.GetFreezeSettings(this.Context, orgId);
                // Freezing needs the organisation's setting on with a rate and count above zero;
                // otherwise the current freeze fields are left unchanged.
                if (para.FIsFreeze && para.StoreFreezeRate > 0 && para.StoreFreezeNum > 0)
                {
                    //判断是否超过次数
                    DynamicObject objGuest = this.View.Model.GetValue("FGUESTCARDID") as DynamicObject;
                    long FGUESTCARDINTERID = 0;
                    if (objGuest != null)
                    {
                        FGUESTCARDINTERID = Convert.ToInt64(objGuest["Id"]);
                    }
                    // IsFreeezeStation decides, from the card (0 when none) and the configured
                    // count, whether this top-up is frozen; if so, each amount times the rate
                    // percent is frozen, e.g. rate 30 on 200 real and 20 present gives 60 and 6.
                    if (CardCommon.IsFreeezeStation(this.Context, FGUESTCARDINTERID, para.StoreFreezeNum))
                    {
                        decimal freezeReal = Convert.ToDecimal(this.View.Model.GetValue("FRealFillingAmount"));
                        decimal freezePresent = Convert.ToDecimal(this.View.Model.GetValue("FPresentAmount"));
                        this.View.Model.SetValue("FFreezeReal", freezeReal * para.StoreFreezeRate * Convert.ToDecimal(0.01));
                        this.View.Model.SetValue("FFreezePresent", freezePresent * para.StoreFreezeRate * Convert.ToDecimal(0.01));
                    }
                    else
                    {
                        this.View.Model.SetValue("FFreezeReal", 0);
                        this.View.Model.SetValue("FFreezePresent", 0);
                    }
                }
            }
            else
            {
                this.View.Model.SetValue("FFreezeReal", 0);
                this.View.Model.SetValue("FFreezePresent", 0);
            }
        }


        /// <summary>
        /// Returns the first T_CRM_LIMITSET row for the organisation and card type with the listed
        /// document and forbid statuses, or null if there is none; a null card type is sent as an
        /// empty string.
        /// </summary>
        public DynamicObject GetLimitSet(int orgId, string cardTypeId)
        {
            string sql = $"SELECT FID,FCARDTYPEID,FLIMITAMOUNT,FQUALITYDATE FROM T_CRM_LIMITSET WHERE FUSEORGID={orgId} AND FCARDTYPEID=@FCardTypeId AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A'";
            DynamicObjectCollection list = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@FCardTypeId", KDDbType.String, cardTypeId ?? string.Empty));
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        private void SetDefLocalCurrencyAndExchangeType()
        {
            object orgObj = this.View.Model.GetValue("FOrgId");
            // The shared helper fills exchange type and settle currency from the organisation in
            // FOrgId.
            IxbeNo.DE.Common.DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FExchangeTypeId", "FSettleCurrId", null, 0);
        }

        private void SetOrgIds()
        {
            // For FSettleOrgId and FPAYORGID, the organisation comes from the matching system
            // parameter for the current login organisation, or the login organisation itself when
            // the parameter is not set.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                // 当前登录的组织信息
                long currentOrgId = base.Context.CurrentOrganizationInfo.ID;

                string paramObjId = "JALMEREN_CRM_SystemParameter";
                // 遍历需要赋值的字段
                ("FSettleOrgId,FPAYORGID").Split(',').ToList().ForEach(fieldKey =>
                {
                    // 取默认组织参数的信息
                    DynamicObject paramOrgIfo = SystemParameterServiceHelper.GetParamter(this.Context, currentOrgId, 0, paramObjId, fieldKey) as DynamicObject;

                    // 设置值
                    long orgId = paramOrgIfo == null ? currentOrgId : Convert.ToInt64(paramOrgIfo["Id"]);
                    this.Model.SetValue(fieldKey, orgId);
                });
            }
        }

        private void SetCardProps(long guestCardId)
        {
            // Copies the card's current, principal and present balances and both score totals into
            // the FLast fields; if the card row is not found, the fields are left as they are.
            string sql = string.Format("/*dailect*/select FCurrentBalance, FPrincipalBalance,FPresentBalance, FUsableTotalScore,FAccumulativeTotalScore from T_CRM_GUESTCARD where FID={0};", guestCardId);
            DynamicObjectCollection guestCardInfo = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (guestCardInfo.Count > 0)
            {
                DynamicObject curGuestCard = guestCardInfo[0];
                this.View.Model.SetValue("FLastCurrentBalance", curGuestCard["FCurrentBalance"]);
                this.View.Model.SetValue("FLastPrincipalBalance1", curGuestCard["FPrincipalBalance"]);
                this.View.Model.SetValue("FLastPresentBalance1", curGuestCard["FPresentBalance"]);
                this.View.Model.SetValue("FLastUsableTotalScore1", curGuestCard["FUsableTotalScore"]);
                this.View.Model.SetValue("FLastAccumulativeTotalScore1", curGuestCard["FAccumulativeTotalScore"]);
            }
        }

        private void TorreBexCustomFunc()
        {
            var receiptid = this.View.Model.GetValue("FReceiptId") as DynamicObject;
            // The credit-store fields are shown only when the receipt type's name equals the fixed
            // credit-store name, and hidden for any other type or when none is chosen.
            if(receiptid != null && receiptid["Name"].ToString() == "储值挂账")
            {
                this.View.GetControl("FIsCreditStore").Visible = true;
                this.View.GetControl("FCreditGuest").Visible = true;
                this.View.GetControl("FAbstract").Visible = true;
            }
            else
            {
                this.View.GetControl("FIsCreditStore").Visible = false;
                this.View.GetControl("FCreditGuest").Visible = false;
                this.View.GetControl("FAbstract").Visible = false;
            }
        }

        /// <summary>
        /// 冲销冻结单
        /// </summary>
        private void WriteOffFreeze(long cardId, long storeBillId)
        {
            // Freeze rows in state '1' for this card and store bill are set to state '3' with the
            // current time as unfreeze time, and the card's frozen real amount is reduced by the
            // released amount, never below zero.
            string sql = string.Format(@"/*dialect*/if EXISTS(select 1 from T_CRM_CARDFREEZEFUNDS where FGUESTCARDID={0} and FFREEZESTATE='1' and  FSTOREBILLFID={1})
 declare  @freezeReal decimal;
 declare  @freezePresent decimal;
 select @freezeReal=FFREEZEREAL,@freezePresent=FFREEZEPRESENT from T_CRM_CARDFREEZEFUNDS where FGUESTCARDID={0} and FFREEZESTATE='1' and  FSTOREBILLFID={1};
 update T_CRM_CARDFREEZEFUNDS set FFREEZESTATE='3',FUNFREEZEDATETIME='{2}' where FGUESTCARDID={0} and FFREEZESTATE='1' and  FSTOREBILLFID={1};
 update T_CRM_GUESTCARD set  FFREEZEREAL= case when (FFREEZEREAL-@freezeReal)>0 then (FFREEZEREAL-@freezeReal) else 0 end ,
                          FFREEZEPRESENT= case when (FFREEZEPRESENT-@freezePresent)>0 then (FFREEZEREAL-@freezeReal) else 0 end where FID={0}"
                                    , cardId, storeBillId, DateTime.Now);
            DBUtils.Execute(this.Context, sql);
        }
    }



}
