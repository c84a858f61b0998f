/*
 * Drives a store mobile-ordering parameter form, loading per-organization settings into two entry
 * grids and saving them back. A change to FORGID records the chosen organization ids in selOrgId,
 * then rebuilds both grids from OrderParamServiceHelper so that row i of each grid describes the
 * same organization. The Save toolbar button is intercepted. If the service reports that payment
 * is being switched on, the user must confirm before Save runs. Save validates each row against
 * payment-document and account lookups, persists both grids through the service helper, and then
 * disables the FPayOnline editor on every row where it is checked.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Mobile.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    /// <summary>
    /// 门店移动订货-参数设置
    /// </summary>
    [Description("门店移动订货参数设置插件")]
    public class OrderParam : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 设置参数value的存储
        /// </summary>
        private string selOrgId = string.Empty;
        /// <summary>
        /// Entity keys used both for grid row operations (delete, create, count) and for looking up
        /// entity metadata when saving.
        /// </summary>
        public static readonly string KEY_BaseEntity = "FEntityOrderParam";
        public static readonly string KEY_PayEntity = "F_JALMEREN_Paymentparameter";

        /// <summary>
        /// 数据改变事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Upper-casing the key makes the match independent of how the field key is cased.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                    if (e.NewValue != null)
                    {
                        // A multi-select organization field delivers an array, which is joined
                        // into a comma list, e.g. {"100","101"} becomes "100,101"; a single value
                        // is used as its string.
                        if (e.NewValue is Array)
                        {
                            selOrgId = string.Join(",", (string[])e.NewValue);
                        }
                        else
                        {
                            selOrgId = e.NewValue.ToString();
                        }
                        // An empty selection leaves selOrgId empty and the grids keep their
                        // previous rows.
                        if (selOrgId.Length > 0)
                        {
                            BindDataEntryOrderParam();
                        }
                    }
                    break;
            }
        }

        //设置单据体数据
        private void BindDataEntryOrderParam()
        {
            // The service returns one row per organization, and each row supplies the values for
            // both grids.
            DynamicObjectCollection vDynamicOmd = OrderParamServiceHelper.GetEntryData(this.Context, selOrgId);
            // The bulk rebuild runs between BeginIniti and EndIniti, and UpdateView refreshes the
            // screen only after every value is set.
            View.Model.BeginIniti();
            // Both grids are cleared and recreated with the same row count. This keeps row i
            // aligned across them, which Validate_New and Validate depend on when they index both
            // collections with the same i.
            View.Model.DeleteEntryData(KEY_BaseEntity);
            View.Model.DeleteEntryData(KEY_PayEntity);
            View.Model.BatchCreateNewEntryRow(KEY_BaseEntity, vDynamicOmd.Count);
            View.Model.BatchCreateNewEntryRow(KEY_PayEntity, vDynamicOmd.Count);
            for (int i = 0; i < vDynamicOmd.Count; i++)
            {
                this.View.Model.SetValue("FItemOrgId", vDynamicOmd[i]["FOrgId"], i);
                this.View.Model.SetValue("FItemOrgName", vDynamicOmd[i]["FOrgName"], i);
                this.View.Model.SetValue("FShowImage", vDynamicOmd[i]["FShowImage"], i);
                this.View.Model.SetValue("FShowPrice", vDynamicOmd[i]["FShowPrice"], i);
                this.View.Model.SetValue("FSellOut", vDynamicOmd[i]["FSellOut"], i);
                this.View.Model.SetValue("FShowEntryNote", vDynamicOmd[i]["FShowEntryNote"], i);
                this.View.Model.SetValue("FPriceChanged", vDynamicOmd[i]["FPriceChanged"], i);
                this.View.Model.SetValue("FAllowModifyUnit", vDynamicOmd[i]["FAllowModifyUnit"], i);
                this.View.Model.SetValue("FDisallowRemoveEntryRow", vDynamicOmd[i]["FDisallowRemoveEntryRow"], i);
                this.View.Model.SetValue("FAllowNoPicWhenReturn", vDynamicOmd[i]["FAllowNoPicWhenReturn"], i);
                this.View.Model.SetValue("FShowPriceBills", vDynamicOmd[i]["FShowPriceBills"], i);
                this.View.Model.SetValue("FAllowModifyUnitBills", vDynamicOmd[i]["FAllowModifyUnitBills"], i);

                // The pay grid shows the same organization name under its own field key; from here
                // on the values come from the same source row.
                this.View.Model.SetValue("FpayItemOrgName", vDynamicOmd[i]["FOrgName"], i);
                this.View.Model.SetValue("FPayOnline", vDynamicOmd[i]["FPayOnline"], i);
                this.View.Model.SetValue("FWxPayment", vDynamicOmd[i]["FWxPayment"], i);
                this.View.Model.SetValue("FAliPayment", vDynamicOmd[i]["FAliPayment"], i);
                this.View.Model.SetValue("FWXPublicId", vDynamicOmd[i]["FWXPublicId"], i);
                this.View.Model.SetValue("F_JALMEREN_Offlinetransfer", vDynamicOmd[i]["FOfflinetransfer"], i);
                this.View.Model.SetValue("FAccountDeductionOrgId", vDynamicOmd[i]["FAccountDeductionOrgId"], i);
            }
            this.View.Model.EndIniti();
            this.View.UpdateView();

            // Locking runs after the reload so rows whose payment is already enabled cannot be
            // unchecked on screen.
            LockPayOnlineStatus();
        }

        /// <summary>
        /// 菜单点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Only tbSave is handled here. Setting e.Cancel stops the platform's default save, so
            // the custom toSave path is the one that persists data; base.BarItemClick still runs
            // afterwards.
            switch (e.BarItemKey)
            {
                case "tbSave":
                    toSave();
                    e.Cancel = true;
                    break;
            }
            base.BarItemClick(e);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        private void toSave()
        {
            Entity baseEntity = View.Model.BillBusinessInfo.GetEntity(KEY_BaseEntity);
            Entity payEntity = View.Model.BillBusinessInfo.GetEntity(KEY_PayEntity);
            DynamicObjectCollection baseEntities = View.Model.GetEntityDataObject(baseEntity);
            DynamicObjectCollection payEntities = View.Model.GetEntityDataObject(payEntity);
            // With no rows there is nothing to persist, so success is reported without calling the
            // service.
            if (baseEntities.Count <= 0)
            {
                this.View.ShowMessage("保存成功！");
                return;
            }
            // The service compares the grids with the stored state for selOrgId. When it returns
            // true, the confirmation warns that enabling payment cannot be undone.
            bool checkPayOnline = OrderParamServiceHelper.HasCheckPayOnline(this.Context, this.selOrgId, baseEntities, payEntities);
            if (checkPayOnline)
            {
                View.ShowMessage("启用支付之后无法取消，请确认是否启用？",
                    MessageBoxOptions.YesNo, result =>
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            // Save runs only inside the callback on Yes. The return below prevents
                            // an unconfirmed save, and choosing No saves nothing.
                            Save(baseEntities, payEntities);
                        }
                    });
                return;
            }
            Save(baseEntities, payEntities);
        }

        private void Save(DynamicObjectCollection baseEntities,DynamicObjectCollection payEntities)
        {
            OperateResultCollection operateResults = new OperateResultCollection();
            // Validate_New fills operateResults with one entry per failed rule. On failure the
            // list is shown as batch tips and nothing is saved.
            if (Validate_New(operateResults, baseEntities, payEntities))
            {
                OrderParamServiceHelper.Save(Context, baseEntities, payEntities);
                this.View.ShowMessage("保存成功！");
                // Relocking after a successful save disables the payment checkbox on rows that
                // were just enabled.
                LockPayOnlineStatus();
            }
            else
                this.View.ShowOperateResult(operateResults, "BOS_BatchTips");
        }

        private bool Validate_New(OperateResultCollection operateResults, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities)
        {
            string baseEntityItem = string.Empty;
            // Organization ids come from FItemOrgId. The account lookup and both payment lookups
            // run once for all rows rather than once per row.
            List<long> orgIds = baseEntities.Select(item => Convert.ToInt64(item["FItemOrgId"])).ToList();
            var orgAccount = OrderParamServiceHelper.GetOrderAccount(this.Context, orgIds);
            var orgPaymentIds = GetStoreOrderPayment(this.Context, orgIds);
            // The second lookup passes 78000 as paymentId, so it keeps only organizations whose
            // applicable payment document has an entry with FPaymentID 78000.
            var orgStorePaymentIds = GetStoreOrderPayment(this.Context, orgIds, 78000);
            for (int i = 0; i < baseEntities.Count; i++)
            {
                bool isShowPrice = IsApplyGoolsEnableShowPrice(baseEntities[i]);
                // payEntities is indexed with the base grid's row number, so the two collections
                // must have the same count and order. Equals(true) treats only a boxed boolean
                // true as enabled.
                bool isPay = payEntities[i]["FPayOnline"].Equals(true);
                bool isOfflineTransfer = payEntities[i]["F_JALMEREN_Offlinetransfer"].Equals(true);
                string payItemOrgName = baseEntities[i]["FItemOrgName"].ToString();
                // The prefix uses a 1-based row number; index 0 gives 第1分录 followed by the
                // organization name.
                baseEntityItem = $"第{i + 1}分录【{payItemOrgName}】启用了支付";
                if (isPay)
                {
                    //如果启用了支付方式
                    if (!isShowPrice)
                    {
                        AddMessage(operateResults, "保存", $"{baseEntityItem}，需要在【显示价格】中勾选【订货】！", false);
                    }
                    // A negative IndexOf means the organization has no approved, non-forbidden
                    // payment document that applies to it.
                    if (orgPaymentIds.IndexOf(Convert.ToInt64(baseEntities[i]["FItemOrgId"])) < 0)
                    {
                        AddMessage(operateResults, "保存", $"{baseEntityItem}，检测到未设置适用的门店移动订货支付方式，请前往设置！", false);
                    }
                    if (isOfflineTransfer)
                    {
                        // Offline transfer also needs an order account row whose FOrgId matches
                        // this organization.
                        var account = orgAccount.FirstOrDefault(item => Convert.ToInt64(item["FOrgId"]) == Convert.ToInt64(baseEntities[i]["FItemOrgId"]));
                        if (account == null)
                            AddMessage(operateResults, "保存", $"{baseEntityItem}，且启用了允许线下转账，检测到未创建门店订货账户，请创建门店订货账户！", false);
                        if (orgStorePaymentIds.IndexOf(Convert.ToInt64(baseEntities[i]["FItemOrgId"])) < 0)
                        {
                            AddMessage(operateResults, "保存", $"{baseEntityItem}，且启用了允许线下转账，检测到未在门店移动订货支付方式中启用支付方式：账户_储值，请前往设置！", false);
                        }
                    }
                }
            }
            // Every row is checked before returning, so all problems are reported together, and
            // any single message blocks the save.
            return operateResults.Count == 0 ? true : false;
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="baseEntities"></param>
        /// <param name="payEntities"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        private bool Validate(DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities, ref string strError)
        {
            // Builds one grouped error text by rule, with the row labels for each rule joined by
            // 、. Unlike Validate_New, it checks the FShowPrice flag directly and requires at least
            // one of WeChat, Alipay or offline transfer. It also requires FWXPublicId to be set
            // when WeChat payment is on.
            bool canSave = true;

            StringBuilder strMsg = new StringBuilder();
            List<string> strshowPriceMsg = new List<string>();
            List<string> strWxAndAliMsg = new List<string>();
            List<string> strWxPublicMsg = new List<string>();
            List<string> strPaymentOfflineTransferMsg = new List<string>();
            var key = string.Empty;
            List<long> orgIds = baseEntities.Select(item => Convert.ToInt64(item["FItemOrgId"])).ToList();
            var orgAccount = OrderParamServiceHelper.GetOrderAccount(this.Context, orgIds);
            for (int i = 0; i < baseEntities.Count; i++)
            {
                // Each list collects row labels such as 第1分录. A row can appear in several lists,
                // and any entry sets canSave to false.
                bool isShowPrice = baseEntities[i]["FShowPrice"].Equals(true);
                bool isPay = payEntities[i]["FPayOnline"].Equals(true);
                bool isWxPayment = payEntities[i]["FWxPayment"].Equals(true);
                bool isAliPayment = payEntities[i]["FAliPayment"].Equals(true);
                bool isOflineTransfer = payEntities[i]["F_JALMEREN_Offlinetransfer"].Equals(true);
                key = string.Format("第{0}分录", i + 1);
                if (isPay)
                {
                    //如果启用了支付方式

                    if (!isShowPrice)
                    {
                        canSave = false;
                        strshowPriceMsg.Add(key);
                    }
                    //没有开启储值支付，这样保存没有意义
                    if (!isWxPayment && !isAliPayment && !isOflineTransfer)
                    {
                        canSave = false;
                        strWxAndAliMsg.Add(key);
                    }

                    // The WeChat public account is checked only for null, so any non-null value
                    // passes.
                    if (isWxPayment && payEntities[i]["FWXPublicId"] == null)
                    {
                        canSave = false;
                        strWxPublicMsg.Add(key);
                    }
                    if (isOflineTransfer)
                    {
                        var account = orgAccount.FirstOrDefault(item => Convert.ToInt64(item["FOrgId"]) == Convert.ToInt64(baseEntities[i]["FItemOrgId"]));
                        if (account == null)
                        {
                            canSave = false;
                            strPaymentOfflineTransferMsg.Add(key);
                        }
                    }
                }
            }

            // A section is written only when its list has entries, and a blank line separates
            // sections. When every row passes, strError becomes an empty string and the method
            // returns true.
            if (strshowPriceMsg.Count > 0)
            {
                strMsg.AppendLine("以下分录行启用了支付，需要启用显示价格：");
                strMsg.AppendLine(string.Join("、", strshowPriceMsg));
                strMsg.AppendLine();
            }
            if (strWxAndAliMsg.Count > 0)
            {
                strMsg.AppendLine("以下分录行启用了支付，需要启用线下转账或微信支付储值或支付宝储值：");
                strMsg.AppendLine(string.Join("、", strWxAndAliMsg));
                strMsg.AppendLine();
            }

            if (strWxPublicMsg.Count > 0)
            {
                strMsg.AppendLine("以下分录行启用了微信支付储值，需要选择微信公众号：");
                strMsg.AppendLine(string.Join("、", strWxPublicMsg));
                strMsg.AppendLine();
            }
            if (strPaymentOfflineTransferMsg.Count > 0)
            {
                strMsg.AppendLine("以下分录行启用了线下转账，需要先设置门店订货账户信息：");
                strMsg.AppendLine(string.Join("、", strPaymentOfflineTransferMsg));
                strMsg.AppendLine();
            }
            strError = strMsg.ToString();
            return canSave;
        }

        /// <summary>
        /// 对支付方式锁定
        /// </summary>
        private void LockPayOnlineStatus()
        {
            // Walks the pay grid and enables the FPayOnline editor only where the stored value is
            // not true, e.g. a checked row 2 gets a disabled editor.
            int rowcount = this.Model.GetEntryRowCount(KEY_PayEntity);
            bool tag;
            for (int row = 0; row < rowcount; row++)
            {
                tag = this.Model.GetValue("FPayOnline", row).Equals(true);
                ((Control)this.View.GetFieldEditor("FPayOnline", row)).Enabled = !tag;
            }
        }

        /// <summary>
        /// 获取组织支持的门店订货付款列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds">门店组织id</param>
        /// <param name="paymentId">付款方式类型</param>
        /// <returns></returns>
        private List<long> GetStoreOrderPayment(Context ctx, List<long> orgIds, long paymentId = 0)
        {
            // A paymentId of 0 adds no filter. Any other value is appended to both queries as an
            // FPaymentID condition.
            var filterPayment = paymentId == 0 ? "" : $" and a.FPaymentID = {paymentId}";
            var orgIdList = new List<long>();
            // Looks for the most recently approved payment document with status 'C', forbid status
            // 'A' and no scope rows. If that document has any entry matching the filter, every
            // requested organization is treated as covered.
            string sql = $@"select top 1 a.FID from T_SCMS_OrderPaymentEntry a 
                inner join (select top 1 a.FID from T_SCMS_OrderPayment a left join T_SCMS_OrderPaymentScope b on a.FID=b.FID 
                where a.FDOCUMENTSTATUS='C' and a.FFORBIDSTATUS='A' and b.FID is null order by a.FAPPROVEDATE desc) b on a.FID=b.FID where 1=1 {filterPayment}";
            DynamicObjectCollection obj = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (obj != null && obj.Count > 0)
            {
                // The result is a new list holding all the ids from orgIds.
                orgIdList.AddRange(orgIds);
                return orgIdList;
            }
            // Otherwise only organizations named in the scope rows of qualifying documents count.
            // Grouping returns each organization once, and an organization with no such row is
            // absent from the result.
            sql = $@"select c.FApplyOrgID from T_SCMS_OrderPaymentEntry a 
                inner join T_SCMS_OrderPayment b on a.FID=b.FID 
                inner join T_SCMS_OrderPaymentScope c on a.FID=c.FID 
                where b.FDocumentStatus = 'C' and b.FForbidStatus = 'A' and c.FApplyOrgID in ({string.Join(",",orgIds)}) {filterPayment}
                group by c.FApplyOrgID";
            obj = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (obj != null && obj.Count > 0)
            {
                orgIdList = obj.Select(p => Convert.ToInt64(p["FApplyOrgID"])).ToList();
            }
            return orgIdList;
        }

        /// <summary>
        /// Decides whether the 订货 option of 显示价格 is ticked by reading FShowPriceBills as text. The
        /// result is true when the text contains the character '1' anywhere, e.g. "1,2" gives true
        /// and "2,3" gives false. A null value converts to an empty string and gives false.
        /// </summary>
        private bool IsApplyGoolsEnableShowPrice(DynamicObject baseEntity)
        {
            if(baseEntity == null)
                return false;
            var showPriceApplys = Convert.ToString(baseEntity["FShowPriceBills"]);
            var isGoodsEnable = showPriceApplys.IndexOf('1') == -1 ? false : true;
            return isGoodsEnable;
        }

        /// <summary>
        /// Wraps one validation message in an OperateResult for the batch-tips display. PKValue
        /// defaults to the literal "OrgId", and every call in Validate_New passes false as the
        /// status.
        /// </summary>
        private void AddMessage(OperateResultCollection operateResults, string name, string message, bool SuccessStauts, string pkValue = "OrgId")
        {
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            operateResults.Add(operateResult);
        }
    }
}
