/*
 * Collects an annuity payment for a member card and switches the card to an annuity card type.
 * OnInitialize loads the current organization's annuity settings (card type, price, date type)
 * from a system parameter entity. Those settings then limit the card-type lookup and fill the
 * receipt amount when a type is picked. Saving requires a valid user password. After a successful
 * save, the card's row in T_CRM_GUESTCARD is rewritten with the old and new card types and the
 * annuity period, and then a Wechat template message for the member is queued.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Core.Wechat;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;


namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("年金收款插件")]
    public class CRMAnnuityCollect : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Raw parameter rows for the current organization; null when no parameter is stored.
        /// </summary>
        DynamicObjectCollection cardTypeEntitys;
        /// <summary>
        /// Filled once in OnInitialize; DataChanged looks up a price here by card type id.
        /// </summary>
        List<AnnuitySetting> annuityLst; //年金设置
        /// <summary>
        /// Card type ids in the same order as annuityLst; BeforeF7Select joins them into a SQL IN
        /// list.
        /// </summary>
        List<string> cardTypeIdLst;
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Loaded once per form instance, so both lists reflect the organization that was
            // current at initialization.
            cardTypeEntitys = GetSingleParams(Context.CurrentOrganizationInfo.ID);
            annuityLst = new List<AnnuitySetting>();
            cardTypeIdLst = new List<string>();

            if (cardTypeEntitys != null && cardTypeEntitys.Count > 0)
            {
                foreach (DynamicObject dy in cardTypeEntitys)
                {
                    AnnuitySetting anSetting = new AnnuitySetting();
                    // Each field is read as a string through GetDataByKey, and the price is then
                    // converted to decimal.
                    anSetting.CardTypeId = GetDataByKey(dy, "FCARDTYPE_Id");
                    anSetting.CardPrice = Convert.ToDecimal(GetDataByKey(dy, "FPRICE"));
                    anSetting.DateType = GetDataByKey(dy, "FDATETYPE");
                    cardTypeIdLst.Add(anSetting.CardTypeId);
                    annuityLst.Add(anSetting);
                }
            }

        }
        private class AnnuitySetting
        {
            public string CardTypeId { get; set; }
            public decimal CardPrice { get; set; }
            public string DateType { get; set; }
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only a new bill gets a default end time, one year after the start time read from the
            // model; an empty start converts to DateTime.MinValue, which gives an end one year
            // after that.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)//新增按钮时默认开始时间，结束时间
            {
                DateTime v_Date = Convert.ToDateTime(View.Model.GetValue("FAnnUityStartTime"));
                this.Model.SetValue("FAnnuityEndTime", v_Date.AddYears(1));
            }
        }

        /// <summary>
        /// 设置F7查询的过滤规则
        /// </summary>       
        /// <param name="e">返回过滤规则结果</param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string strTypeId = string.Empty;
            // Only the annuity card type field is filtered; other lookups keep their default
            // filter.
            switch (e.FieldKey.ToUpper())
            {
                case "FANNUITYCARDTYPE":  //年金新卡类别
                    if (cardTypeIdLst.Count > 0)
                    {
                        // Builds a quoted SQL list: ids 101 and 102 join to "101,102", the comma
                        // replace gives "101','102", and the outer quotes give "'101','102'".
                        strTypeId = string.Join(",", cardTypeIdLst);
                        strTypeId = strTypeId.Replace(",", "','");
                        strTypeId = "'" + strTypeId + "'";
                    }
                    // With no configured types the lookup is cancelled instead of opening
                    // unfiltered.
                    if (string.IsNullOrEmpty(strTypeId))
                    {
                        View.ShowErrMessage(string.Format("当前组织未设置卡类别年金！"));
                        e.Cancel = true;
                        return;
                    }
                    // The lookup list is limited to rows whose FENTRYID is one of the configured
                    // card type ids.
                    e.ListFilterParameter.Filter = string.Format(" FENTRYID IN ({0}) ", strTypeId);
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FANNUITYCARDTYPE":  //年金新卡类别
                    // Fills the receipt amount with the configured price of the chosen card type;
                    // if the type is cleared or has no setting, the amount is left as it was.
                    if (annuityLst != null && annuityLst.Count > 0)
                    {


                        string strId = "";


                        DynamicObject annuityCarType = this.Model.GetValue("FAnnuityCardtype") as DynamicObject;
                        if (annuityCarType == null)
                        {
                            break;
                        }
                        strId = annuityCarType["Id"].ToString();
                        if (annuityLst.Exists(m => m.CardTypeId == strId))
                        {
                            this.Model.SetValue("FReceiptAmount", annuityLst.Find(m => m.CardTypeId == strId).CardPrice);

                        }
                    }

                    break;
                case "FGUESTCARDID":  //卡号
                    DynamicObject olddy = this.Model.GetValue("FGuestCardId") as DynamicObject;
                    if (olddy == null)
                    {
                        break;
                    }
                    // Copies the name of the card's current card type into FCardTypeName.
                    DynamicObject olddy2 = olddy["CardTypeID"] as DynamicObject;
                    string olddy3 = olddy2["Name"].ToString();

                    this.Model.SetValue("FCardTypeName", olddy3);
                    break;
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // A missing user converts to id 0 and a missing password to an empty string before
            // both go to CheckPassword from the base class.
            long userId = Convert.ToInt64((View.Model.GetValue("FUserId", 0) as DynamicObject)?["Id"]);
            bool isError = !this.CheckPassword(userId, View.Model.GetValue("FPassWord")?.ToString() ?? string.Empty, "密码输入错误，请重新输入！");
            if (isError)
            {
                // When the check fails the save is cancelled, so the card update in AfterSave is
                // not reached.
                View.ShowErrMessage(string.Format($"密码错误,请重新输入！"));
                e.Cancel = true;
                return;
            }
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            if (e.OperationResult.IsSuccess)
            {

                // The card and both card types are read from the view model, not from the saved
                // row.
                int cardID = Convert.ToInt32((View.Model.GetValue("FGuestCardId") as DynamicObject)["Id"]);//会员id
                string oldCardTypeId = (View.Model.GetValue("FGuestCardId") as DynamicObject)["CardTypeID_Id"].ToString();//旧卡类型
                string newCardTypeId = (View.Model.GetValue("FAnnuityCardtype") as DynamicObject)["Id"].ToString();//新卡类型
                DateTime startTime = Convert.ToDateTime(View.Model.GetValue("FAnnUityStartTime"));//年金开始时间
                DateTime endTime = Convert.ToDateTime(View.Model.GetValue("FAnnUityEndTime"));//年金结束时间
                //更新卡户充值记录，表体
                string GetGuestCardLstId = string.Format(@"/*dialect*/select t.FSTARTTIME,t.FENDTIME  from T_CRM_GUESTCARD t where  t.FID='{0}'", cardID);
                DynamicObjectCollection dyLstId = DBUtils.ExecuteDynamicObject(Context, GetGuestCardLstId);
                // Only the first row is read, since the query selects by a single FID.
                DateTime GuestCardEndtimeId = Convert.ToDateTime(dyLstId[0]["FENDTIME"]); //卡户到期时间
                string sqlUpdateGuestCard = string.Empty;//卡户分录到期时间是否小于年金到期时间
                // If the card already runs at least as long as the annuity, only the annuity
                // fields change; otherwise FENDTIME is also moved to the annuity end. Example: a
                // card expiring in six months with a one-year annuity gets its expiry pushed to
                // the annuity end.
                if (DateTime.Compare(GuestCardEndtimeId, endTime) >= 0)
                {
                    sqlUpdateGuestCard = string.Format(@"/*dialect*/update T_CRM_GUESTCARD set FOLDCARDTYPEID='{0}',FCARDTYPEID='{1}',FISANNUITY='1',FANNUITYSTARTTIME='{2}',FANNUITYENDTIME='{3}' where FID={4}", oldCardTypeId, newCardTypeId, startTime, endTime, cardID);
                }
                else
                {
                    sqlUpdateGuestCard = string.Format(@"/*dialect*/update T_CRM_GUESTCARD set  FOLDCARDTYPEID='{0}',FCARDTYPEID='{1}',FISANNUITY='1',FANNUITYSTARTTIME='{2}',FANNUITYENDTIME='{3}',FENDTIME='{4}'  where FID={5}", oldCardTypeId, newCardTypeId, startTime, endTime, endTime, cardID);
                }

                // Both update variants set FOLDCARDTYPEID, FCARDTYPEID, FISANNUITY and the annuity
                // period; they differ only in whether FENDTIME is written.
                DBUtils.Execute(Context, sqlUpdateGuestCard);

                if (e.OperationResult.IsSuccess && e.OperationResult.Rows.Count() > 0)
                {
                    try
                    {
                        #region 推送消息
                        // The message is built from the first saved row plus values still held in
                        // the view.
                        var detailDy = e.OperationResult.Rows.ElementAt(0).DataEntity;
                        //获取会员第三方标识
                        string guestmobphone = @"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FNUMBER = @FNumber and FTHIRDPARTYTYPE='1' ;";
                        WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                        wechatMsg.ntype = 1;
                        // The recipient id is the card's third-party id, found by card number
                        // among rows with FTHIRDPARTYTYPE '1'.
                        wechatMsg.incode = DBUtils.ExecuteScalar<string>(Context, guestmobphone, "", new SqlParam("@FNumber", KDDbType.String, detailDy["FCardNumber"].ToString()));
                        wechatMsg.itype = 19;
                        // shopname is set here from the view and set again below from the saved
                        // row, so the second value is the one sent.
                        wechatMsg.shopname = (View.Model.GetValue("FANNUITYCARDTYPE") as DynamicObject)["FDataValue"].ToString();
                        // fposflowid carries the annuity end time as text.
                        wechatMsg.fposflowid = Convert.ToString(View.Model.GetValue("FAnnUityEndTime"));

                        var CardPayOrg = detailDy["FPAYORGID"] as DynamicObject;
                        wechatMsg.shopid = Convert.ToInt32(CardPayOrg["Id"]);
                        wechatMsg.shopname = (detailDy["FAnnuityCardtype"] as DynamicObject)["FDataValue"].ToString();
                        // Only the delegate is queued here; PostMessage runs when the queue
                        // invokes it, using the Context and message captured now.
                        WechatMessageQueue.Instance.EnqueueItem(() =>
                        {
                            WechatManager.Instance.PostMessage(this.Context, wechatMsg);
                        });
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Failures while building or queuing the message are only logged, and the
                        // card update above has already been executed.
                        Logger.Error("CY_StoreCard", "会员年金收款推送微信消息失败。", ex);
                    }
                }
            }
        }

        /// <summary>
        /// 获取系统参数单据体
        /// </summary>
        /// <param name="stockOrgId"></param>
        /// <returns></returns>
        protected DynamicObjectCollection GetSingleParams(long stockOrgId)
        {
            // Reads the entity JALMEREN_Entity1 of the parameter form JALMEREN_CRM_SystemParameter
            // for the given organization.
            object scanner = SystemParameterServiceHelper.GetParamter(Context, stockOrgId, 0, "JALMEREN_CRM_SystemParameter", "JALMEREN_Entity1");
            if (scanner == null)
            {
                return null;
            }
            // A non-null parameter is assumed to be an entity collection; the hard cast throws for
            // any other type.
            DynamicObjectCollection dtL = (DynamicObjectCollection)scanner;
            return dtL;
        }

        /// <summary>
        /// 获取动态对象指定字段key的值，没有则返回Strins.Empty（字符串类型）
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                // The empty string is returned for a null object, a null value, a whitespace-only
                // value, or any exception while reading the key.
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
    }
}
