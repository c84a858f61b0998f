/*
 * Validates a card-change bill on save and fills its receipt method when the cost way changes. On
 * save or split save, BarItemClick first checks the entered password and requires a selected card.
 * It then reads that card's annuity flag and available principal from T_CRM_GUESTCARD, and asks
 * the service helper whether the new card number and the new serial number are already taken. Each
 * failed check cancels the click, but the checks after it keep running, except a missing card,
 * which stops them. DataChanged and GetDefCashReceiptId together default the receipt method to a
 * default cash settle type.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.CRM.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;


namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("换卡单据插件")]
    public class CRMChangeCardEdit : AbstractCYBillPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":
                    // 检查密码是否正确
                    long userId = Convert.ToInt64((this.Model.GetValue("FUserId", 0) as DynamicObject)?["Id"]);
                    string passWord = Convert.ToString(this.Model.GetValue("FPassWord", 0));
                    // A wrong password cancels the save but does not stop the checks that follow,
                    // so their messages can appear as well.
                    if (!this.CheckPassword(userId, passWord, "密码输入错误，请重新输入！"))
                    {
                        e.Cancel = true;
                    }

                    // 验证新会员卡号和卡身编号是否已被占用
                    string fNewSerialNO = this.Model.GetValue("FNewSerialNO", 0).ToString();

                    DynamicObject guestCard = this.Model.GetValue("FGuestCardId") as DynamicObject;
                    if (guestCard == null)
                    {
                        this.View.ShowErrMessage("请先选择会员卡！");
                        e.Cancel = true;
                        // Without a card the remaining checks have no card id to work with, so the
                        // switch is left here.
                        break;
                    }
                    int vipId = Convert.ToInt32(guestCard["Id"]);
                    string fNewGuestCardId = this.Model.GetValue("FNewGuestCardId", 0).ToString();
                    string fCostWay = this.Model.GetValue("FCostWay", 0).ToString();
                    decimal fAmount = Convert.ToDecimal(this.Model.GetValue("FAmount", 0));
                    // ISNULL turns a missing annuity flag into 0, so the string comparison below
                    // sees "0" rather than the empty text a database null would give.
                    string sql = string.Format("select ISNULL(FISANNUITY,0) as FISANNUITY,FAvaliPrincipal from T_CRM_GUESTCARD where FID={0}", vipId);
                    DynamicObjectCollection dyResultCollection = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    if (dyResultCollection != null && dyResultCollection.Count > 0)
                    {
                        string fisAnnuity = dyResultCollection[0]["FISANNUITY"].ToString();//年金类会员卡
                        decimal FAvaliPrincipal = Convert.ToDecimal(dyResultCollection[0]["FAvaliPrincipal"]);
                        if (fisAnnuity == "1")//年金类会员卡
                        {
                            this.View.ShowErrMessage("年金会员卡不能换卡!");
                            e.Cancel = true;
                        }
                        // With cost way "1" the amount is compared with the card's available
                        // principal: principal 50 with amount 80 cancels, while principal 80 with
                        // amount 80 passes.
                        if (fCostWay == "1")
                        {
                            if (FAvaliPrincipal < fAmount)
                            {
                                this.View.ShowErrMessage("该会员的当前储值可用余额不足!");
                                e.Cancel = true;
                            }
                        }
                    }

                    // The current card's id is passed along with the new number; on a clash the
                    // field is emptied so that another value has to be entered.
                    if (CommonServiceHelper.CheckCardNo(Context, fNewGuestCardId, vipId))
                    {
                        this.View.ShowErrMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("新会员卡号已被占用，请重新输入！", "016028000000546", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]));
                        this.Model.SetValue("FNewGuestCardId", "", 0);
                        e.Cancel = true;
                    }

                    if (CommonServiceHelper.CheckSerialNO(Context, fNewSerialNO, vipId))
                    {
                        this.View.ShowErrMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("新卡身编号已被占用，请重新输入！", "016028000000547", Kingdee.BOS.Resource.SubSystemType.CRM, new object[0]));
                        this.Model.SetValue("FNewSerialNO", "", 0);
                        e.Cancel = true;
                    }

                    break;
                case "TBSUBMIT":
                    // 赋值
                    this.Model.DataChanged = false;
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// 字段修改时
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            switch (e.Field.Key.ToUpper())
            {
                case "FCOSTWAY":
                    // Cost way "2" looks up the default cash settle type and fills FReceiptId by
                    // id; if the lookup gives 0 the field keeps its current value. Any other cost
                    // way empties the receipt field.
                    string value = this.Model.GetValue("FCostWay").ToString();
                    if (value == "2")
                    {
                        int receiptId = this.GetDefCashReceiptId(this.Context);
                        if (receiptId > 0)
                        {
                            this.Model.SetItemValueByID("FReceiptId", receiptId, 0);
                        }
                    }
                    else
                    {
                        this.Model.SetValue("FReceiptId", "");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 操作执行后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
        }

        /// <summary>
        /// 获取默认的现金收款方式
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <returns></returns>
        private int GetDefCashReceiptId(Context ctx)
        {
            // Picks one settle type flagged as default pay mode with document status C, forbid
            // status A and settle category 1; ISNULL maps a null id to 0, which the caller reads
            // as no default.
            return DBUtils.ExecuteScalar<int>(ctx, @"/*dialect*/ select top 1 ISNULL(FID,0) from T_BD_SETTLETYPE where FISDEFPAYMODE='1'  
AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FSETTLECATEGORY='1' ;", 0);
        }
    }
}
