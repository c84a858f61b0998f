/*
 * Guards and syncs a single license user bill against the order's license limits. On bind, it
 * pushes local license users to the cloud. Before Enable and before Save, IsOrderLincenseCan
 * checks the order's expiry and group counts; a true result cancels the action. BeforeSave also
 * records a previous device in oldDeviceDataInfo. After Save, Enable or Forbid succeeds,
 * AfterBarItemClick sends the bill's devices, plus that recorded device when its machineID is set,
 * to the cloud.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 移动订货许可用户表单插件
    /// </summary>
    [Description("移动订货许可用户表单插件")]
    public class YddhLincenseUserEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// This field is shared between calls. BeforeSave replaces it on every save, and
        /// AfterBarItemClick reads it. Its initial empty machineID means no extra device is sent.
        /// </summary>
        DeviceDataInfo oldDeviceDataInfo = new DeviceDataInfo();

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            try
            {
                //先同步编辑页面的许可信息到云端
                UpdateYddhOrderInformation dingdan = new UpdateYddhOrderInformation();
                // A null order is passed here, whereas the import form passes the order it has
                // just fetched.
                dingdan.YddhLincenseUserTongBu(this.Context, null);
            }
            catch (Exception ex)
            {
                // A sync failure only shows an error; the bill still opens.
                this.View.ShowErrMessage("同步云端移动订货许可用户信息失败，详细信息:" + ex.Message, "", MessageBoxType.Notice);
            }


        }

        /// <summary>
        /// 工具栏按钮点击之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            try
            {
                //获取许可信息
                switch (e.BarItemKey)
                {
                    case "tbSplitSave":
                    case "tbSave":
                    case "tbEnable":
                    case "tbForbid":
                        //同步云端数据
                        GetYddhOrderInformation dingdan = new GetYddhOrderInformation();
                        // The order is fetched again on every click. Devices are pushed only when
                        // VersionIdentification is 1.
                        OrderInfo orderinfo = dingdan.GetYddhOrderInfo(this.Context);
                        if (orderinfo.VersionIdentification == 1)
                        {
                            //获取当前单据的设备
                            UpdateYddhOrderInformation yongjin = new UpdateYddhOrderInformation();
                            // Devices are looked up by this bill's Id. With none found, the method
                            // returns at once, which also skips the base call at the end.
                            DynamicObjectCollection deviceobj = yongjin.GetDevices(this.Context, this.Model.DataObject["Id"].ToString());
                            if (deviceobj == null || deviceobj.Count == 0)
                            {
                                return;
                            }
                            // When BeforeSave recorded an old device, it is sent with its status
                            // "1" in the same list as the current devices.
                            if (oldDeviceDataInfo != null && !string.IsNullOrEmpty(oldDeviceDataInfo.machineID))
                            {
                                var listDevice = yongjin.setDeviceList(deviceobj);
                                listDevice.Add(oldDeviceDataInfo);
                                yongjin.SetShopMachinesData(this.Context, listDevice);//更新拒绝的设备到云端
                            }
                            else
                            {
                                yongjin.SetShopMachinesData(this.Context, yongjin.setDeviceList(deviceobj));//更新设备到云端
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // After an error, the method returns before the base call, just as with the
                // empty-device return.
                this.View.ShowErrMessage("同步O2O云端移动订货许可信息失败：信息信息：" + ex.Message, "", MessageBoxType.Notice);
                return;
            }

            base.AfterBarItemClick(e);

        }
        /// <summary>
        /// 工具栏的启用保存前判断下许可,一定要是下载BarItemClick方法中，才可以取消事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {

            switch (e.BarItemKey)
            {
                case "tbEnable":
                    //许可判断
                    e.Cancel = IsOrderLincenseCan("Enable");
                    break;
                default:
                    break;
            }
            base.BarItemClick(e);
        }
        /// <summary>
        /// 保存前事件判断
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // The user id is converted to int before formatting. A null converts to 0, which finds
            // no user, so the save is cancelled below without a message.
            string strSql = string.Format(@"SELECT  u.FPHONE,u.FNAME,u.FUSERID FROM T_SEC_user u 
                                                    WHERE u.FUSERID = {0}", Convert.ToInt32(this.Model.DataObject["FUserId_id"]));
            DynamicObjectCollection userinfo = DBUtils.ExecuteDynamicObject(this.Context, strSql);
            if (userinfo == null || userinfo.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            // A phone number is required because it becomes part of the machineID built below.
            if (userinfo[0]["FPHONE"] == null || string.IsNullOrWhiteSpace(userinfo[0]["FPHONE"].ToString()))
            {
                this.View.ShowErrMessage("用户的移动电话不能为空，请前往用户列表信息中维护好移动电话！", "", MessageBoxType.Notice);
                e.Cancel = true;
                return;
            }
            // The field is reset on each save, so a device recorded by an earlier save is not sent
            // again.
            oldDeviceDataInfo = new DeviceDataInfo();
            if (this.View.OpenParameter.Status == OperationStatus.EDIT)
            {
                int userId = Convert.ToInt32(userinfo[0]["FUSERID"]);
                if (userId != Convert.ToInt32(this.Model.DataObject["FUserId_Id"]))
                {
                    oldDeviceDataInfo.machineName = userinfo[0]["FNAME"] == null ? "" : userinfo[0]["FNAME"].ToString(); ;//设备名称，店长昵称
                    oldDeviceDataInfo.machineType = this.Model.DataObject["FLicenseGroup"] == null ? "" : this.Model.DataObject["FLicenseGroup"].ToString();//类型
                    // machineID is the license group text followed by the phone; group "G1" with
                    // phone "138" gives "G1138".
                    oldDeviceDataInfo.machineID = string.Format("{0}{1}", this.Model.DataObject["FLicenseGroup"].ToString(), userinfo[0]["FPHONE"].ToString());
                    oldDeviceDataInfo.status = "1";
                }
            }


            // The license check runs only after the user and phone checks pass, and its result
            // decides whether the save is cancelled.
            e.Cancel = IsOrderLincenseCan("Save");//保存才需要判断许可

        }
        /// <summary>
        /// 判断许可外加更新单据值
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        private bool IsOrderLincenseCan(string option)
        {
            //当前单据的许可分组
            string FLicenseGroup = this.Model.DataObject["FLicenseGroup"] == null ? "" : this.Model.DataObject["FLicenseGroup"].ToString();
            // A true result means block the action, and false means allow it. Every blocking path
            // shows an error first. The bill's group is read as an empty string when it is null.
            GetYddhOrderInformation dingdan = new GetYddhOrderInformation();
            OrderInfo orderinfo = dingdan.GetYddhOrderInfo(this.Context);
            if (orderinfo.VersionIdentification == 1)
            {
                //判断订单是否过期
                if (string.IsNullOrEmpty(orderinfo.end_time))
                {
                    this.View.ShowErrMessage("取订单数报错，" + orderinfo.description, "", MessageBoxType.Notice);
                    return true;
                }
                // end_time is parsed with Convert.ToDateTime and compared with the user's current
                // time; an end time earlier than now blocks.
                DateTime timenow = TimeServiceHelper.GetUserDateTime(this.Context);
                DateTime timend = System.Convert.ToDateTime(orderinfo.end_time);
                if (timend < timenow)
                {
                    this.View.ShowErrMessage("订单已过期，请联系管理员！", "", MessageBoxType.Notice);
                    return true;
                }

                //获取通过和点击的数值————1需要加载更新一下云端的用过数，以及点击+1判断数一会是否超过许可限制

                UpdateYddhOrderInformation updUserGroup = new UpdateYddhOrderInformation();
                // Whatever O2OGROUPNUM the order carried is discarded and recounted from the cloud
                // machine list. For example, two type A machines with status "0" and one with
                // status "1" give group A a count of 2.
                ShopMachineInfo deviceUseTotal = updUserGroup.GetShopMachinesData(this.Context);
                foreach (OrderInfoDetail item in orderinfo.OrderInfoDetailList)
                {
                    item.O2OGROUPNUM = 0;
                    //获取云端deviceUseTotal设备状态本门店和许可类型一样且为启用状态=0的，则O2OGROUPNUM+1
                    foreach (var item2 in deviceUseTotal.shopMachineList)
                    {
                        //startStatus启用状态 0是启用,1是禁用
                        if (item2.status == "0" && item.FAPPLICATIONTYPE == item2.machineType)
                        {
                            item.O2OGROUPNUM += 1;
                        }
                    }
                }
                //同步+1和-1数值还要注意T_SCM_YddhLincenseUser（自己工厂的使用数数量加减）
                OrderInfoDetail orderinfoTrue = orderinfo.OrderInfoDetailList.Where(a => a.FAPPLICATIONTYPE == FLicenseGroup).FirstOrDefault();
                if (orderinfoTrue == null)
                {
                    this.View.ShowErrMessage("没有许可,请在'移动订货许可引入'页面确认许可情况！", "", MessageBoxType.Notice);
                    return true;
                }
                else
                {
                    string msgstr = "";
                    // The message prefix is set only for the two known module ids and stays empty
                    // otherwise.
                    switch (orderinfoTrue.MODULEID)
                    {
                        case "CY_DHJC":
                            msgstr = "许可分组为餐饮订货集成的";
                            break;
                        case "CY_DHJC_Plus":
                            msgstr = "许可分组为餐饮订货集成Plus的";
                            break;
                        default:
                            break;
                    }
                    if (orderinfoTrue.GROUPNUM == 0)
                    {
                        this.View.ShowErrMessage(msgstr + "注册站点数为0", "", MessageBoxType.Notice);
                        return true;
                    }

                    #region 站点数判断
                    string endmesg = msgstr + "注册站点数已满,请在门店许可引入页面查看许可信息使用情况！订单许可数:" + orderinfoTrue.GROUPNUM.ToString() + "，云端已注册数：" + orderinfoTrue.O2OGROUPNUM.ToString();

                    // A cloud count above the order count blocks every option.
                    if (orderinfoTrue.O2OGROUPNUM > orderinfoTrue.GROUPNUM)
                    {
                        this.View.ShowErrMessage(endmesg, "", MessageBoxType.Notice);
                        return true;
                    }
                    ///云端已注册数等于订单数
                    if (orderinfoTrue.O2OGROUPNUM == orderinfoTrue.GROUPNUM)
                    {
                        if (option == "Save" && this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                        {
                            //没到过期时间最大门店数,已禁用的点启用后门店数==最大门店数后+1个门店数了
                            this.View.ShowErrMessage(endmesg, "", MessageBoxType.Notice);
                            return true;
                        }
                        if (option == "Save" && this.View.OpenParameter.Status == OperationStatus.EDIT)
                        {
                            //取出修改前的许可类型和修改后的许可类型一样不。一样不需要报错提示，不一样再判断许可是否不够
                            string SqlSel = string.Format("SELECT FLICENSEGROUP FROM T_SCM_YddhLincenseUser  WHERE FID = {0};", Convert.ToInt32(this.Model.DataObject["Id"]));
                            DynamicObjectCollection objectCollectionsel = DBUtils.ExecuteDynamicObject(this.Context, SqlSel);
                            string machineType = objectCollectionsel[0]["FLICENSEGROUP"].ToString();
                            if (machineType != FLicenseGroup)
                            {
                                this.View.ShowErrMessage(endmesg, "", MessageBoxType.Notice);
                                return true;
                            }
                        }
                        if (option == "Enable")
                        {
                            this.View.ShowErrMessage(endmesg, "", MessageBoxType.Notice);
                            return true;
                        }


                    }
                    #endregion
                }
            }
            else
            {
                this.View.ShowErrMessage("没有许可,请在'移动订货许可引入'页面确认许可情况！", "", MessageBoxType.Notice);
                return true;
            }
            // This is reached when the count is below the limit, or at the limit for an edit that
            // keeps its group.
            return false;
        }
    }
}
