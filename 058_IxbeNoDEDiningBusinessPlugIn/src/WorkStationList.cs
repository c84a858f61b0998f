/*
 * Keeps a list of POS workstations in step with a cloud licence and stops stations being enabled
 * beyond it. After the list binds and again after either enable button runs,
 * UpdateOrderInformation.WorkStationTongBu syncs the enabled and disabled status. Before an enable
 * runs, getorderinformation fetches the order licence, counts the stations already registered and
 * the selected ones about to be enabled, and cancels the click when any licence group would be
 * exceeded. The batch-apply button opens a separate form and shows the results it returns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("工作站信息维护列表插件")]
    public class WorkStationList : AbstractListPlugIn
    {
        /// <summary>
        /// Runs after each bind. If the sync throws, the list still shows and the user sees the
        /// exception text in an error message.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            try
            {
                UpdateOrderInformation updateOrderInformation = new UpdateOrderInformation();
                updateOrderInformation.WorkStationTongBu(this.Context, null);//更新已禁用和已启用的状态
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("同步云端许可设备信息失败，详细信息:" + ex.Message);
                return;
            }
        }

        /// <summary>
        /// 取出SN
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private string GetSn(Context ctx)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            // Reads the SN column of the first returned row. The query has no ORDER BY, so which
            // row comes first is left to the database. An empty table gives an empty string.
            str.Append("select * from  t_talnovel_Storesn where fid IS NOT null;");
            string proinstcode = string.Empty;
            DynamicObjectCollection objls = DBUtils.ExecuteDynamicObject(ctx, str.ToString());
            if (objls.Count() > 0)
            {
                proinstcode = Convert.ToString(objls[0]["SN"]);
            }
            return proinstcode;
        }

        /// <summary>
        /// 取本地站点数，未禁用的
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private int GetWorkstationInformation(Context ctx)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            // Counts stations that are audited (status 'C') and not forbidden ('A'). count(*)
            // always returns exactly one row, so row 0 is read without a count check, and no such
            // stations gives 0.
            str.Append("/*dialect*/ SELECT count(*) FROM POS_StationMacIP where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A';");
            int proinstcode = 0;
            DynamicObjectCollection objls = DBUtils.ExecuteDynamicObject(ctx, str.ToString());
            proinstcode = Convert.ToInt32(objls[0][0]);
            return proinstcode;
        }

        /// <summary>
        /// 取正式产品ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private string GetProinstcode(Context ctx)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            // Follows the same pattern as GetSn against the prodInstCode table: the first row's
            // value, or an empty string when the table is empty.
            str.Append("select * from  t_talnovel_prodInstCode where fid IS NOT null;");
            string proinstcode = string.Empty;
            DynamicObjectCollection objls = DBUtils.ExecuteDynamicObject(ctx, str.ToString());
            if (objls.Count() > 0)
            {
                proinstcode = Convert.ToString(objls[0]["prodInstCode"]);
            }
            return proinstcode;
        }

        /// <summary>
        /// Resolves the product instance ID. It first uses the synced product model, then the
        /// registered-user licence, then the code stored in t_talnovel_prodInstCode. An empty string
        /// means an error message has already been shown.
        /// </summary>
        private string getProductionID()
        {
            // The container is synced before KDProduct is read, so the instance ID and registered
            // users reflect the current product.
            ProductModelContainer t = ProductModelContainerFactory.TryGetCurrent(this.View.Context);
            t.SyncKDProduct(this.View.Context);
            if (string.IsNullOrEmpty(t.KDProduct.K3CloudProductInstanceID))
            {
                string msg = string.Empty;
                if (t.KDProduct.IsPublicCloud)
                {
                    msg = ResManager.LoadKDString("产品实例ID为空，请联系系统管理员！", "002014030030661", SubSystemType.BOS, new object[0]);
                    this.View.ShowErrMessage(msg);
                    return "";
                }
                // Fetches the container again before checking the registered users.
                t = ProductModelContainerFactory.TryGetCurrent(this.View.Context);
                if (t.KDProduct == null || t.KDProduct.RegUsers == null || t.KDProduct.RegUsers.Count() == 0)
                {
                    if (!string.IsNullOrEmpty(GetProinstcode(this.Context)))
                    {
                        // The table is queried a second time here to get the value that was just
                        // tested.
                        return GetProinstcode(this.Context);
                    }
                    msg = ResManager.LoadKDString("未找到注册用户许可文件，请先到管理中心导入注册用户许可文件！", "002014030028746", SubSystemType.BOS, new object[0]);
                    this.View.ShowErrMessage(msg);
                    return "";
                }
            }
            // Both paths that reach this line return the first registered user's
            // ProductInstanceID, not K3CloudProductInstanceID itself.
            return t.KDProduct.RegUsers[0].ProductInstanceID;
        }

        /// <summary>
        /// 引入订单
        /// </summary>
        /// <returns></returns>
        private bool getorderinformation()
        {
            // The result is used as the click's Cancel flag: true blocks the enable, false lets it
            // run. When nothing is selected it returns false, so the enable proceeds without a
            // licence check.
            ListSelectedRowCollection indexs = this.ListView.SelectedRowsInfo;
            int len = indexs.Count;
            if (len == 0)
            {
                return false;//没选择行
            }
            GetOrderInformation getOrderInformation = new GetOrderInformation();
            OrderInfo orderInfo = getOrderInformation.getOrderInformation(this.Context);
            // An empty end_time is treated as a failed licence fetch, and the service's
            // description is shown to the user.
            if (string.IsNullOrEmpty(orderInfo.end_time))
            {
                this.View.ShowErrMessage("取订单数报错，" + orderInfo.description);
                return true;
            }
            DateTime dateTime = TimeServiceHelper.GetUserDateTime(this.Context);
            DateTime endTime = Convert.ToDateTime(orderInfo.end_time);
            // The licence end time is compared with the user's current time, so an end_time
            // earlier than now blocks the enable.
            if (endTime < dateTime)
            {
                this.View.ShowErrMessage("订单许可已过期,请联系管理员！");
                return true;
            }
            string[] pkIds = indexs.GetPrimaryKeyValues();
            // Only selected rows that are audited and currently forbidden ('B') are read, since
            // these are the ones the enable would turn back on. An empty or null application type
            // counts as '2'. Each key is quoted with its single quotes doubled, and a null key
            // becomes an empty string.
            string sqlstr = string.Format(@"/*dialect*/ SELECT  fid,CASE ISNULL(FAPPLICATIONTYPE,'') WHEN '' THEN '2' ELSE FAPPLICATIONTYPE END AS FAPPLICATIONTYPE FROM POS_StationMacIP 
            WHERE FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='B' and fid in ({0})", string.Join(",", pkIds.Select(id => "'" + (id ?? string.Empty).Replace("'", "''") + "'").ToList()));
            DynamicObjectCollection stationMacIPs = DBUtils.ExecuteDynamicObject(this.Context, sqlstr);
            if (stationMacIPs == null || stationMacIPs.Count == 0)
            {
                // None of the selected rows would change state, so nothing counts against the
                // licence.
                return false;//这里已经检查过是否有工作站了
            }


            // A VersionIdentification of 1 counts already-registered stations from the cloud
            // machine list. Any other value counts them from the local table with a per-group
            // query.
            if (orderInfo.VersionIdentification == 1)
            {
                //云端站点
                UpdateOrderInformation updateOrderInformation = new UpdateOrderInformation();
                ShopMachineInfo shopMachines = updateOrderInformation.GetShopMachinesData("", this.Context);
                foreach (var ityem in orderInfo.OrderInfoDetailList)
                {
                    // Both counters are reset for each licence detail, so totals never carry over
                    // from an earlier check.
                    ityem.O2OGROUPNUM = 0;
                    ityem.NEDDADDGROUPNUM = 0;
                    //拿出启用的站点
                    foreach (var item2 in shopMachines.shopMachineList)
                    {
                        // A cloud machine counts only when its status is "0" and its machineType
                        // is contained in this detail's application types.
                        if (item2.status == "0" && ityem.FAPPLICATIONTYPESTR.Contains(item2.machineType))
                        {
                            ityem.O2OGROUPNUM += 1;
                        }
                    }
                    //看本次是否超过
                    foreach (var item2 in stationMacIPs)
                    {
                        // Each selected station whose application type belongs to this detail adds
                        // one to the number that needs enabling.
                        if (ityem.FAPPLICATIONTYPESTR.Contains(item2["FAPPLICATIONTYPE"].ToString()))//这里不是已经禁用的
                        {
                            ityem.NEDDADDGROUPNUM += 1;
                        }
                    }
                    var stationtipo = string.Empty;
                    switch (ityem.MODULEID)
                    {
                        case "POS":
                            stationtipo = "许可分组为POS的";
                            break;
                        case "DZC":
                            stationtipo = "许可分组为电子秤的";
                            break;
                        case "GWP":
                            stationtipo = "许可分组为工位屏的";
                            break;
                        case "YDT":
                            stationtipo = "许可分组为云店通的";
                            break;
                    }
                    // Example: GROUPNUM 5 with 4 registered and 2 to enable gives 6 > 5, so the
                    // enable is blocked; with 1 to enable it totals 5 and is allowed. Only the
                    // first group that exceeds is reported.
                    if (ityem.O2OGROUPNUM + ityem.NEDDADDGROUPNUM > ityem.GROUPNUM)
                    {
                        this.View.ShowErrMessage(stationtipo + "注册站点数超过,请在门店许可引入页面查看许可信息使用情况！订单许可数:" + ityem.GROUPNUM.ToString()
                            + "，云端已注册数：" + ityem.O2OGROUPNUM.ToString() + "，需反禁用数:" + ityem.NEDDADDGROUPNUM.ToString());
                        return true;
                    }
                }
            }
            else
            {
                //非云端站点
                var Onum = @"/*dialect*/ SELECT count(*) FROM POS_StationMacIP where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND flicensegroup ='{0}'";
                foreach (var ityem in orderInfo.OrderInfoDetailList)
                {
                    // Only O2OGROUPNUM is reset here; NEDDADDGROUPNUM adds to whatever value the
                    // detail already holds.
                    ityem.O2OGROUPNUM = 0;
                    //看本次是否超过
                    foreach (var item2 in stationMacIPs)
                    {
                        if (ityem.FAPPLICATIONTYPESTR.Contains(item2["FAPPLICATIONTYPE"].ToString()))//这里不是已经禁用的
                        {
                            ityem.NEDDADDGROUPNUM += 1;
                        }
                    }
                    var stationtipo = string.Empty;
                    switch (ityem.MODULEID)
                    {
                        case "POS":
                            stationtipo = "许可分组为POS的";
                            // POS counts local stations in licence group '1' and YDT counts group
                            // '3'. DZC and GWP leave O2OGROUPNUM at 0, so only the stations to
                            // enable count against them.
                            ityem.O2OGROUPNUM = DBUtils.ExecuteScalar<int>(this.Context, string.Format(Onum, "1"), 0);//POS
                            break;
                        case "DZC":
                            stationtipo = "许可分组为电子秤的";
                            break;
                        case "GWP":
                            stationtipo = "许可分组为工位屏的";
                            break;
                        case "YDT":
                            stationtipo = "许可分组为云店通的";
                            ityem.O2OGROUPNUM = DBUtils.ExecuteScalar<int>(this.Context, string.Format(Onum, "3"), 0);//云店通
                            break;
                    }
                    if (ityem.O2OGROUPNUM + ityem.NEDDADDGROUPNUM > ityem.GROUPNUM)
                    {
                        this.View.ShowErrMessage(stationtipo + "试用版注册站点数超出,请在门店许可引入页面查看许可信息使用情况！允许注册数:" + ityem.GROUPNUM
                            + "，本地已注册数：" + ityem.O2OGROUPNUM.ToString() + "，需反禁用数:" + ityem.NEDDADDGROUPNUM.ToString());
                        return true;
                    }
                }
            }
            return false;
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Both enable buttons run the licence check before the action; setting Cancel to true
            // stops the enable.
            switch (e.BarItemKey)
            {
                case "tbEnabe":
                case "tbEnabeOne":
                    e.Cancel = getorderinformation();
                    break;
            }
            base.BarItemClick(e);
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbWSApply":
                    BatchApply();
                    break;
                // After an enable, the sync runs again so the status matches the cloud.
                case "tbEnabe":
                case "tbEnabeOne":
                    UpdateOrderInformation updateOrderInformation = new UpdateOrderInformation();
                    updateOrderInformation.WorkStationTongBu(this.Context, null);//更新已禁用和已启用的状态
                    break;
            }
            base.AfterBarItemClick(e);
        }
        /// <summary>
        /// 批量通知门店
        /// </summary>
        private void BatchApply()
        {
            // Acts only when the view is a list, and warns and stops when no rows are selected.
            if (this.View is IListView)
            {
                if (this.ListView.SelectedRowsInfo.Count == 0)
                {
                    this.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "016035000000027", SubSystemType.GM, new object[0]), "", MessageBoxOptions.OK, null, MessageBoxType.MsgBox);
                    return;
                }
                BillShowParameter Paramter = new BillShowParameter();
                Paramter.FormId = "DE_TALNOVEL_DWorkStation";
                // When the opened form closes with data, that data is shown as an operation-result
                // collection. Data of any other type becomes null through the as cast.
                this.View.ShowForm(Paramter, delegate (FormResult res)
                {
                    if (res.ReturnData != null)
                    {
                        this.View.ShowOperateResult(res.ReturnData as OperateResultCollection, "BOS_BatchTips");
                    }
                });
            }
        }
    }
}
