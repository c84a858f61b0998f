/*
 * Drives the store reservation order form. AfterBindData recalculates banquet dish totals for
 * orders of type "B". When the form was opened by a parent page, it first closes its own child
 * pages, then looks up a guest by the order's phone number and opens that guest's CRM_GUEST form
 * in the FCustInfoPanel panel. The AddRules map, filled in the constructor, holds the action that
 * opens that guest form. The two web API hooks write the request and response of Save calls to the
 * log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Core.Bill.PlugIn;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店预订单表单插件"), HotUpdate]
    public class ReservationOrderEdit : IxbeNo.DE.Core.PlugIn.AbstractMDIBillPlugIn
    {
        private const string CUST_FORMID = "CRM_GUEST";

        /// <summary>
        /// Maps a form id to an action that takes a guest id; only the CRM_GUEST entry is added, in
        /// the constructor.
        /// </summary>
        private Dictionary<string, Action<long>> AddRules;

        public ReservationOrderEdit()
        {
            AddRules = new Dictionary<string, Action<long>>();
            // Calls the inherited AddBillForm to open the guest record in FCustInfoPanel with
            // status ADDNEW, passing ShowMenu=0 and OnlyShowVipTab=1 as custom parameters.
            AddRules.Add(CUST_FORMID, custFid => { AddBillForm(CUST_FORMID, "FCustInfoPanel", custFid.ToString(), OperationStatus.ADDNEW, new Dictionary<string, string>()
            {
                {"ShowMenu","0"},
                {"OnlyShowVipTab","1" }
            }); });
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            //新增菜品组菜品时算出的金额不存数据库，需传原始菜品数量、单价，宴席份数和订餐客数计算得到带出金额
            if (this.View.Model.GetValue("FOrderType").ToString() == "B")
            {
                // FOrderType must have a value, because a null value would throw on ToString
                // above.
                CalculateQtyAndAmount();
            }

            if (this.View.OpenParameter.ParentPageId != null)
            {
                // 查找当前加载的所有的Page
                foreach (var item in this.View.GetChildenPageIds())
                {
                    // Each child view is closed and the close is sent to the client, so guest
                    // panels from an earlier binding are gone before a new one opens.
                    var childView = this.View.GetView(item);
                    if (childView != null)
                    {
                        childView.Close();
                        this.View.SendDynamicFormAction(childView);
                    }
                }
                // A missing phone number becomes "", which skips the guest lookup.
                var phoneNo = this.View.Model.GetValue("FPhoneNo") == null ? "" : this.View.Model.GetValue("FPhoneNo").ToString();
                if (phoneNo != "")
                {
                    var custFid = ReservationOrderServiceHelper.GetGuestFidByPhone(this.Context, phoneNo);
                    // An id of 0 means no guest matched the phone, so no panel is opened.
                    if (custFid != 0)
                    {
                        AddRules[CUST_FORMID](custFid);
                    }
                }
            }
        }

        /// <summary>
        /// 计算属性菜品明细中的宴席菜品数量、金额
        /// </summary>
        private void CalculateQtyAndAmount()
        {
            int FReserveDeskCount = Convert.ToInt32(this.View.Model.GetValue("FReserveDeskCount"));
            // A null FPreDeskCount counts as 0, while FReserveDeskCount is converted as it stands.
            int FPreDeskCount = this.View.Model.GetValue("FPreDeskCount") == null ? 0 : Convert.ToInt32(this.View.Model.GetValue("FPreDeskCount"));
            int DeskCount = FReserveDeskCount + FPreDeskCount;
            //菜品分录
            DynamicObjectCollection FeastFoodEntityItems = this.GetEntryItems("FFeastFoodEntity");
            int index = 0;
            foreach (var feastFoodItem in FeastFoodEntityItems)
            {
                // Each row's count is the per-table quantity times all tables; for example,
                // quantity 2 with 3 reserved and 1 extra table gives 2 × 4 = 8. The amount is
                // scaled the same way.
                this.View.Model.SetValue("FFoodQtyCount", Convert.ToDouble(feastFoodItem["FFoodQty"]) * DeskCount, index);
                this.View.Model.SetValue("FFoodTotalAmt", Convert.ToDouble(feastFoodItem["FFoodAmt"]) * DeskCount, index);
                index++;
            }
            // UpdateView，界面显示数量及金额
            this.View.UpdateView("FFeastFoodEntity");
        }

        /// <summary>
        /// 新增/保存上下文,API调用影响表单操作方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnBeforeWebApiOperation(AfterWebApiOperationArgs e)
        {
            base.OnBeforeWebApiOperation(e);
            // Only Save calls are logged, and only after the base hook has run.
            if (e.WebContext.FormOperation.Operation.Equals("Save", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Logging errors are caught and written to the error log, so they never break
                    // the API operation.
                    Kingdee.BOS.Log.Logger.Info("ReserveEdit(req)", e.WebContext.RequestDTO.ToString());
                }
                catch (Exception ex)
                {
                    Kingdee.BOS.Log.Logger.Error("ReserveEdit(req)", "异常", ex);
                }
            }
        }

        public override void OnAfterWebApiOperation(AfterWebApiOperationArgs e)
        {
            base.OnAfterWebApiOperation(e);
            if (e.WebContext.FormOperation.Operation.Equals("Save", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // The response is serialized with Json.NET for the log; a serialization error
                    // is caught and logged.
                    Kingdee.BOS.Log.Logger.Info("ReserveEdit(resp)", Newtonsoft.Json.JsonConvert.SerializeObject(e.WebContext.ResponseDTO));

                }
                catch (Exception ex)
                {
                    Kingdee.BOS.Log.Logger.Error("ReserveEdit(resp)", "异常", ex);
                }
            }
        }
    }
}
