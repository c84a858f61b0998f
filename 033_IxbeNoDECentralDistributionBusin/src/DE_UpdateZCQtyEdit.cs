/*
 * Sets each entry's permitted error from its material when a bill with status A is bound. It also
 * lets the book quantity be refreshed, either through entry toolbar buttons or before an audit.
 * Two fields carry state between events. isGet records the fetch button click so SetBarItem keeps
 * its button swap. succese carries the pre-audit result from BeforeDoOperation to
 * AfterDoOperation, which then refreshes. FSource chooses the call:
 * StockServiceHelper.GetBackUpQty for a cycle count plan, GetDateBackInputUpQty otherwise.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Contracts;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class DE_UpdateZCQtyEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// isGet is never reset here, so once set it holds for the life of the form.
        /// </summary>
        bool isGet = false;
        /// <summary>
        /// succese is reset only when the matched operation runs with the parameter on, so until
        /// then AfterDoOperation keeps refreshing after any operation that follows a successful
        /// update.
        /// </summary>
        bool succese = false;

        /// <summary>
        /// 绑定完成时触发
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only status A rewrites permitted errors; the toolbar is set for every status.
            var FDocumentStatus = View.Model.GetValue("FDocumentStatus").ToString();
            if (FDocumentStatus == "A")
            {
                SetDefaultPermitError();
            }
            SetBarItem();
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbGetBackUpQty":
                    // The flag is set for any source, but buttons are swapped only for a cycle
                    // count plan; this handler does not fetch quantities itself.
                    isGet = true;
                    if (View.Model.GetValue("FSource").ToString() == CountSource.CYCLECOUNTPLAN)
                    {
                        var getBackUpItem = View.GetBarItem("FBillEntry", "tbGetBackUpQty");
                        getBackUpItem.Enabled = false;
                        var updateBackUpItem = View.GetBarItem("FBillEntry", "tbUpdateBackUpQty");
                        updateBackUpItem.Enabled = true;
                    }
                    break;
                case "tbUpdateBackUpQty":
                    {
                        View.Model.GetPKValue();
                        var success = false;
                        var FSource = View.Model.GetValue("FSource").ToString();
                        // Both helpers take the bill Id and stock org id as long values and return
                        // success as a bool.
                        if (FSource == CountSource.CYCLECOUNTPLAN)
                        {
                            success = StockServiceHelper.GetBackUpQty(this.View.Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(Model.DataObject["StockOrgId_Id"]));
                        }
                        else
                        {
                            success = StockServiceHelper.GetDateBackInputUpQty(this.View.Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(Model.DataObject["StockOrgId_Id"]));
                        }

                        // The view is refreshed only on success, and the message type follows the
                        // result: Notice on success, Error on failure.
                        if (success)
                        {
                            View.Refresh();
                        }
                        View.ShowMessage(success ? "账存数更新成功" : "账存数更新失败", success ? MessageBoxType.Notice : MessageBoxType.Error);
                    }
                    break;
            }
        }

        /// <summary>
        /// 在执行UpdateView方法后触发 
        /// </summary>
        /// <param name="e"></param>
        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            // Re-applying the toolbar after each view update keeps the enablement chosen by
            // SetBarItem.
            SetBarItem();
        }

        /// <summary>
        /// 在执行操作前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            ICommonService service = ServiceFactory.GetLocalService<ICommonService>();
            // FIsAuditUpdateStkCount is read from the stock parameters of the bill's stock org,
            // defaulting to false. It is compared case-insensitively with true, and any other
            // value skips the update.
            var isAudit = (service.GetSystemProfile(this.Context, Convert.ToInt64(Model.DataObject["StockOrgId_Id"]), "JALMEREN_StockParameter", "FIsAuditUpdateStkCount", false)).ToString();
            if (StringUtils.EqualsIgnoreCase(isAudit, "true"))
            {
                // 审核操作
                if (e.Operation.FormOperation.Id == "ad221364-f04e-4b31-8a69-debd8f5066bc")
                {
                    // Reset first, so a failed update never carries an earlier success into
                    // AfterDoOperation.
                    succese = false;
                    var FSource = View.Model.GetValue("FSource").ToString();
                    if (FSource == CountSource.CYCLECOUNTPLAN)
                    {
                        succese = StockServiceHelper.GetBackUpQty(this.View.Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(Model.DataObject["StockOrgId_Id"]));
                    }
                    else
                    {
                        succese = StockServiceHelper.GetDateBackInputUpQty(this.View.Context, Convert.ToInt64(Model.DataObject["Id"]), Convert.ToInt64(Model.DataObject["StockOrgId_Id"]));
                    }
                }
            }

        }

        /// <summary>
        /// 在执行操作结束后触发
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (succese)
            {
                View.Refresh();
            }
        }

        /// <summary>
        /// 更改默认误差允许范围
        /// </summary>
        private void SetDefaultPermitError()
        {
            // index follows the row position, so SetValue writes FPermitError to the row being
            // read.
            DynamicObjectCollection entrys = this.Model.DataObject["StkCountInputEntry"] as DynamicObjectCollection;
            var index = 0;
            try
            {
                foreach (DynamicObject entry in entrys)
                {
                    DynamicObject MaterialId = entry["MaterialId"] as DynamicObject;
                    // A material with no DEBD_MaterialDining row stops binding with an exception.
                    // Only the first row's CheckDeviationRate is used, and a null rate leaves that
                    // entry unchanged.
                    if (!(MaterialId["DEBD_MaterialDining"] is DynamicObjectCollection) || (MaterialId["DEBD_MaterialDining"] as DynamicObjectCollection).Count == 0)
                    {
                        throw new ArgumentOutOfRangeException("明细中物料的餐饮属性没有设置好，请设置好并重新生成该单据！");
                    }
                    var Percent = (MaterialId["DEBD_MaterialDining"] as DynamicObjectCollection)[0]["CheckDeviationRate"];
                    if (Percent != null)
                    {
                        View.Model.SetValue("FPermitError", Convert.ToDecimal(Percent), index);
                    }
                    index++;
                }
            }
            catch (Exception err)
            {
                // Any exception, including the one above, is rethrown as a plain Exception
                // carrying only its message.
                throw new Exception(err.Message);
            }
        }

        /// <summary>
        /// 获取盘点方案的账存备份方式
        /// </summary>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        private string GetBackDate(Int64 schemeId)
        {
            string result = string.Empty;
            string sql = string.Format("select FBackupType from T_STK_STKCOUNTSCHEME where FID={0}", schemeId);
            result = DBUtils.ExecuteScalar<string>(this.View.Context, sql, string.Empty);
            return result;
        }

        /// <summary>
        /// 设置工具条
        /// </summary>
        private void SetBarItem()
        {
            // Before the fetch click, update is disabled for a count scheme whose backup type is
            // Inventory and for any cycle count plan. After the click, a cycle count plan gets
            // fetch disabled and update enabled, and other cases are left as they are. For
            // example, a cycle count plan binds with update off, then the fetch click keeps fetch
            // off and update on through later view updates.
            if (!isGet)
            {
                var FSource = View.Model.GetValue("FSource").ToString();
                if (FSource == CountSource.COUNTSCHEME)
                {
                    var FSchemeId = Convert.ToInt64(View.Model.GetValue("FSchemeId"));
                    var backType = GetBackDate(FSchemeId);
                    if (backType == "Inventory")
                    {
                        var updateBackUpItem = View.GetBarItem("FBillEntry", "tbUpdateBackUpQty");
                        updateBackUpItem.Enabled = false;
                    }
                }
                else if (FSource == CountSource.CYCLECOUNTPLAN)
                {
                    var updateBackUpItem = View.GetBarItem("FBillEntry", "tbUpdateBackUpQty");
                    updateBackUpItem.Enabled = false;
                }
            }
            else
            {
                var FSource = View.Model.GetValue("FSource").ToString();
                if (FSource == CountSource.CYCLECOUNTPLAN)
                {
                    var getBackUpItem = View.GetBarItem("FBillEntry", "tbGetBackUpQty");
                    getBackUpItem.Enabled = false;
                    var updateBackUpItem = View.GetBarItem("FBillEntry", "tbUpdateBackUpQty");
                    updateBackUpItem.Enabled = true;
                }
            }
        }
    }
}
