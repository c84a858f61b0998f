/*
 * Controls the Enable button of the license user list and keeps the cloud in sync. After the list
 * binds, and after Enable runs, TongBuLincense pushes local license users to the cloud. Before
 * Enable runs, IsOrderLincenseCan counts the selected records that match the SQL filter per
 * license group. It adds each group's count to that group's enabled cloud machines and cancels
 * when any group would exceed its ordered number.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 移动订货许可用户列表插件
    /// </summary>
    [Description("移动订货许可用户列表插件")]
    public class YddhLincenseUserList : AbstractListPlugIn
    {

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            try
            {
                //先同步编辑页面的许可信息到云端
                TongBuLincense();

            }
            catch (Exception ex)
            {
                // A sync failure only shows an error; the list still loads.
                this.View.ShowErrMessage("同步云端移动订货许可用户信息失败，详细信息:" + ex.Message, "", MessageBoxType.Notice);
            }


        }

        /// <summary>
        /// 工具栏的启用保存前判断下许可
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbEnabe":
                    //许可判断,优先级高才有取消事件
                    e.Cancel = IsOrderLincenseCan();
                    break;
                default:
                    break;
            }
            base.BarItemClick(e);


        }
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {

            switch (e.BarItemKey)
            {
                case "tbEnabe":
                    //先同步编辑页面的许可信息到云端
                    TongBuLincense();
                    break;
                default:
                    break;
            }
            base.AfterBarItemClick(e);
        }


        public void TongBuLincense()
        {
            UpdateYddhOrderInformation dingdan = new UpdateYddhOrderInformation();
            // A null order is passed, as in the bill plugin's bind.
            dingdan.YddhLincenseUserTongBu(this.Context, null);

        }



        /// <summary>
        /// 判断许可外加更新单据值
        /// </summary>
        /// <returns></returns>
        private bool IsOrderLincenseCan()
        {
            ListSelectedRowCollection dataRows = this.ListView.SelectedRowsInfo;
            int count = dataRows.Count;
            if (count == 0)
            {
                // With nothing selected there is nothing to check, so the action is allowed
                // without fetching anything.
                return false;
            }

            GetYddhOrderInformation dingdan = new GetYddhOrderInformation();
            OrderInfo orderinfo = dingdan.GetYddhOrderInfo(this.Context);
            string[] pkIds = dataRows.GetPrimaryKeyValues();//列表选择的主键
            List<string> paramNames = new List<string>();
            List<SqlParam> sqlParams = new List<SqlParam>();
            // One parameter is created per selected key; three keys give "@FID0,@FID1,@FID2"
            // inside the IN list.
            for (int i = 0; i < pkIds.Length; i++)
            {
                string paramName = "@FID" + i;
                paramNames.Add(paramName);
                sqlParams.Add(new SqlParam(paramName, KDDbType.String, pkIds[i]));
            }
            // Only selected records with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'B' are counted.
            // The import form counts 'A' as in use.
            string sql = string.Format("SELECT  fid,FLICENSEGROUP FROM T_SCM_YddhLincenseUser WHERE FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='B' and fid in ({0})", string.Join(",", paramNames));
            DynamicObjectCollection yesTrueList = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, sqlParams.ToArray());
            if (yesTrueList == null || yesTrueList.Count == 0)
            {
                // If no selected record matches the filter, no license counts are checked and the
                // action is allowed.
                return false;
            }

            if (orderinfo.VersionIdentification == 1)
            {
                //判断订单是否过期
                if (string.IsNullOrEmpty(orderinfo.end_time))
                {
                    this.View.ShowErrMessage("取订单数报错，" + orderinfo.description, "", MessageBoxType.Notice);
                    return true;
                }
                DateTime timenow = TimeServiceHelper.GetUserDateTime(this.Context);
                DateTime timend = System.Convert.ToDateTime(orderinfo.end_time);
                if (timend < timenow)
                {
                    this.View.ShowErrMessage("移动订货许可引入页面引入的许可已过期，请核查！", "", MessageBoxType.Notice);
                    return true;
                }
                //获取通过和点击的数值————1需要加载更新一下云端的用过数，以及点击+1判断数一会是否超过许可限制

                UpdateYddhOrderInformation updUserGroup = new UpdateYddhOrderInformation();
                ShopMachineInfo deviceUseTotal = updUserGroup.GetShopMachinesData(this.Context);
                // Unlike the bill plugin, every license group in the order is checked, and the
                // first one over its limit blocks.
                foreach (OrderInfoDetail item in orderinfo.OrderInfoDetailList)
                {
                    item.O2OGROUPNUM = 0;//实际全部已占用许可数
                    item.NEDDADDGROUPNUM = 0;//反禁用需要加上的已占用许可数
                    //获取云端deviceUseTotal设备状态本门店和许可类型一样且为启用状态=0的，则O2OGROUPNUM+1
                    foreach (var item2 in deviceUseTotal.shopMachineList)
                    {
                        //startStatus启用状态 0是启用,1是禁用
                        if (item2.status == "0" && item.FAPPLICATIONTYPE == item2.machineType)
                        {
                            item.O2OGROUPNUM += 1;
                        }
                    }
                    // NEDDADDGROUPNUM counts the matched selected records whose group equals this
                    // detail's type.
                    foreach (DynamicObject item2 in yesTrueList)
                    {
                        if (item.FAPPLICATIONTYPE == item2["FLICENSEGROUP"].ToString())
                        {
                            item.NEDDADDGROUPNUM += 1;
                        }
                    }

                    string msgstr = "";
                    switch (item.MODULEID)
                    {
                        case "CY_DHJC":
                            msgstr = "许可分组为移动订货集成的";
                            break;
                        case "CY_DHJC_Plus":
                            msgstr = "许可分组为移动订货集成Plus的";
                            break;
                        default:
                            break;
                    }
                    // The cloud count plus the added count must not exceed GROUPNUM. With GROUPNUM
                    // 5 and 4 enabled, selecting 2 gives 6 and blocks, while selecting 1 gives 5
                    // and passes.
                    if ((item.O2OGROUPNUM + item.NEDDADDGROUPNUM) > item.GROUPNUM)
                    {
                        this.View.ShowErrMessage(msgstr + "注册站点数超过,请在移动订货许可引入页面查看许可信息使用情况！订单许可数:" + item.GROUPNUM.ToString() + "，云端已注册数：" + item.O2OGROUPNUM.ToString() + "，需反禁用数:" + item.NEDDADDGROUPNUM.ToString(), "", MessageBoxType.Notice);
                        return true;
                    }
                }

            }
            else
            {
                this.View.ShowErrMessage("当前移动订货许可未引入，请前往'移动订货许可引入'页面引入许可！", "", MessageBoxType.Notice);

            }
            // Returning false lets the action proceed.
            return false;
        }
    }
}
