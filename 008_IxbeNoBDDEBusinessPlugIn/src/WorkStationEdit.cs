/*
 * Drives the workstation maintenance bill. It checks entry formats, enforces licence counts before
 * Save and Enable, and keeps the cloud device list in step with the bill. On load it hides the
 * device fields for application type 3 and syncs cloud licence devices, and DataChanged keeps
 * FLicenseGroup matched to the application type. Save runs the field checks in DoBeforeSave and
 * then getorderinformation, which returns true to block; Enable runs the same licence check with a
 * different option. When the device id was changed, BeforeSave records the previously stored
 * device in the deviceDataInfo field, and AfterBarItemClick later pushes the bill's devices plus
 * that record to the cloud.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.VerificationHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    ///单据插件；
    /// </summary>
    [Description("工作站信息维护单据插件")]
    public class WorkStationEdit : AbstractBillPlugIn
    {

        /// <summary>
        /// Holds the previously stored device of this bill, with status "1", when BeforeSave finds
        /// its device id changed. Otherwise it is an empty object whose machineID is not set. It is
        /// replaced at every BeforeSave and read by AfterBarItemClick.
        /// </summary>
        DeviceDataInfo deviceDataInfo = new DeviceDataInfo();

        private bool bIsGoOn;

        /// <summary>
        /// Runs each time data is bound to the form. The field visibility set here must match the
        /// "3" rule in DataChanged so loaded and edited bills look the same.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // GetValue is read twice, once for the null test and once for the text, so a missing
            // value becomes "" rather than throwing.
            string str = this.View.Model.GetValue("FapplicationType") == null ? "" : this.View.Model.GetValue("FapplicationType").ToString();
            if (str == "3")
            {
                this.View.GetControl("FDeviceId").Enabled = false;
                this.View.GetControl("FDeviceId").Visible = false;
                this.View.GetControl("FHostMacIP").Enabled = false;
                this.View.GetControl("FHostMacIP").Visible = false;
            }

            // The cloud sync runs on every bind. A failure only shows a message, so the form still
            // opens.
            try
            {
                UpdateOrderInformation updateOrderInformation = new UpdateOrderInformation();
                updateOrderInformation.WorkStationTongBu(this.Context, null);
            }
            catch (System.Exception ex)
            {
                this.View.ShowErrMessage("同步云端许可设备信息失败，详细信息:" + ex.Message);
            }
            
        }

        
        /// <summary>
        /// Save and Submit both run the field checks of DoBeforeSave. Any failure cancels the
        /// operation before the platform executes it.
        /// </summary>
        public override void BeforeDoOperation(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeDoOperationEventArgs e)
        {
             //保存拦截规则
            if (e.Operation.FormOperation.Operation.ToUpper() == "SAVE")
            {
                if (this.DoBeforeSave() == false){
                    e.Cancel = true;
                    
                }
                    
            }

            // 提交拦截规则
            if (e.Operation.FormOperation.Operation.ToUpper() == "SUBMIT")
            {
                if (this.DoBeforeSave() == false){
                    e.Cancel = true;
                    
                }
                    
            }

            // The base handler runs even after e.Cancel has been set above.
            base.BeforeDoOperation(e);
        }



        /// <summary>
        /// Returns true when the operation must be blocked and false when the licences allow it.
        /// Every path that returns true has already shown an error. option is "Save" or "Enable"
        /// and only changes how a full count (used equal to allowed) is handled.
        /// </summary>
        private bool getorderinformation(string option)
        {
            string fapplicationType = this.Model.DataObject["FAPPLICATIONTYPE"] == null ? "" : this.Model.DataObject["FAPPLICATIONTYPE"].ToString();
            string fLicenseGroup = this.Model.DataObject["LicenseGroup"] == null ? "" : this.Model.DataObject["LicenseGroup"].ToString();
            GetOrderInformation getOrderInformation = new GetOrderInformation();
            OrderInfo orderInfo = getOrderInformation.getOrderInformation(base.Context);
            // An empty end_time is treated as a failed order lookup, and the lookup's description
            // is shown.
            if (string.IsNullOrEmpty(orderInfo.end_time))
            {
                this.View.ShowErrMessage("取订单数报错，" + orderInfo.description);
                return true;
            }
            DateTime userDateTime = TimeServiceHelper.GetUserDateTime(base.Context);
            // Convert.ToDateTime throws on text it cannot parse. That exception is not caught here
            // and reaches the caller.
            DateTime d = Convert.ToDateTime(orderInfo.end_time);
            // Compared with the user's local time, so an order ending earlier today counts as
            // expired.
            if (d < userDateTime)
            {
                this.View.ShowErrMessage("订单已过期，请联系管理员！");
                return true;
            }

            // The version-1 branch counts machines registered in the cloud. The other branch
            // counts audited stations in the local table.
            if (orderInfo.VersionIdentification == 1)    //0 就是标准版  1就是企业版
            {
                UpdateOrderInformation IUpdateOrderInformation = new UpdateOrderInformation();
                ShopMachineInfo ShopMachineInfos = IUpdateOrderInformation.GetShopMachinesData("", base.Context);

                // O2OGROUPNUM is reset and recounted per order detail: each cloud machine with
                // status "0" whose machineType appears as a substring of the detail's
                // FAPPLICATIONTYPESTR adds one. Example: a detail "10,11" with status-0 machines
                // of types 10, 11 and 12 gets 2.
                orderInfo.OrderInfoDetailList.ForEach(p =>
                {
                    p.O2OGROUPNUM = 0;
                    ShopMachineInfos.shopMachineList.ForEach(o =>
                    {
                        if (o.status == "0" && p.FAPPLICATIONTYPESTR.Contains(o.machineType))
                        {
                            p.O2OGROUPNUM = p.O2OGROUPNUM + 1;
                        }
                    });
                });
                // Substring match on the type string; since every string contains "", an empty
                // application type picks the first detail.
                OrderInfoDetail orderInfoDetail = orderInfo.OrderInfoDetailList.Where(a => a.FAPPLICATIONTYPESTR.Contains(fapplicationType)).FirstOrDefault();
                if (orderInfoDetail == null)
                {
                    this.View.ShowErrMessage("没有许可,请核实订单信息！");
                    return true;
                }
                else
                {
                    string ss = "";
                    // ss only prefixes the messages; an unlisted MODULEID leaves it empty.
                    switch (orderInfoDetail.MODULEID)
                    {
                        case "POS":
                            {
                            ss = "许可分组为POS的";
                            break;
                        }
                            
                        case "DZC":
                            {
                            ss = "许可分组为电子秤的";
                            break;
                        }
                            
                        case "GWP":
                            {
                            ss = "许可分组为工位屏的";
                            break;
                        }
                            
                        case "YDT":
                            {
                            ss = "许可分组为云店通的";
                            break;
                        }
                    };

                    // A group with zero allowed stations blocks every operation, whatever the
                    // counts.
                    if (orderInfoDetail.GROUPNUM == 0)
                    {
                        this.View.ShowErrMessage(ss + "注册站点数为0");
                        return true;
                    }
                    string msg = ss + "注册站点数已满,请在门店许可引入页面查看许可信息使用情况！订单许可数:" + orderInfoDetail.GROUPNUM.ToString() + "，云端已注册数：" + orderInfoDetail.O2OGROUPNUM.ToString();

                    // Example: GROUPNUM 5 and O2OGROUPNUM 6 blocks. 5 and 5 falls to the rules
                    // below. 5 and 4 passes.
                    if (orderInfoDetail.O2OGROUPNUM > orderInfoDetail.GROUPNUM)
                    {
                        this.View.ShowErrMessage(msg);
                        return true;
                    }
                    else if (orderInfoDetail.O2OGROUPNUM == orderInfoDetail.GROUPNUM)
                    {
                        if (option == "Save")
                        {
                            // At a full count a new bill, or one still in status "Z", would add a
                            // station, so it is blocked on Save.
                            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW || this.Model.DataObject["DocumentStatus"].ToString() == "Z")
                            {
                                this.View.ShowErrMessage(msg);
                                return true;
                            }
                        }
                        // Editing an existing bill at a full count is allowed only if its stored
                        // licence group equals the current one, so moving a station into a full
                        // group is blocked. Data[0] assumes the bill's row exists in
                        // POS_StationMacIP.
                        if (option == "Save" && this.View.OpenParameter.Status == OperationStatus.EDIT)
                        {
                            string strSql = string.Format("SELECT FLICENSEGROUP FROM POS_StationMacIP  WHERE FID = {0};", Convert.ToInt32(this.Model.DataObject["Id"]));
                            DynamicObjectCollection Data = DBUtils.ExecuteDynamicObject(base.Context, strSql);
                            string FLICENSEGROUP = Data[0]["FLICENSEGROUP"].ToString();

                            if (FLICENSEGROUP != fLicenseGroup)
                            {
                                this.View.ShowErrMessage(msg);
                                return true;
                            }
                        }

                        // Enabling at a full count always blocks, because the enabled station
                        // would exceed the limit.
                        if (option == "Enable")
                        {
                            this.View.ShowErrMessage(msg);
                            return true;
                        }
                    }
                    
                }

            }
            else
            {
                // Counts audited ('C'), not forbidden ('A') stations of this licence group. A bill
                // already audited is included in its own count.
                int GetWorkstationInformations= GetWorkstationInformation(base.Context, fLicenseGroup);
                string btntext = "";
                // The codes match those set in DataChanged: 1 POS, 2 electronic scale, 3 and 4 the
                // other two groups named in the messages.
                switch (fLicenseGroup)
                {
                    case "1":
                        {
                            btntext = "POS注册站点数已满5个,请在门店许可引入页面确认许可情况！";
                            break;
                        }

                    case "2":
                        {
                            btntext = "电子秤没有许可,请在门店许可引入页面确认许可情况！";
                            break;
                        }

                    case "3":
                        {
                            btntext = "云店通注册站点数已满5个,请在门店许可引入页面确认许可情况！";
                            break;
                        }

                    case "4":
                        {
                            btntext = "工位屏注册站点数已满5个,请在门店许可引入页面确认许可情况！";
                            break;
                        }
                };

                // Groups 1, 3 and 4 are capped at five. Example: with five counted, saving a new
                // bill is blocked, saving an edited audited bill passes, and Enable is blocked.
                if (fLicenseGroup == "1" || fLicenseGroup == "3" || fLicenseGroup == "4")
                {
                    if (GetWorkstationInformations > 5)
                    {
                        this.View.ShowErrMessage(btntext);
                        return true;
                    }
                    else if (GetWorkstationInformations == 5)
                    {
                        if (option == "Save")
                        {
                            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW || this.Model.DataObject["DocumentStatus"].ToString() == "Z")
                            {
                                this.View.ShowErrMessage(btntext);
                                return true;
                            }
                        }
                        if (option == "Enable")
                        {
                            this.View.ShowErrMessage(btntext);
                            return true;
                        }
                    }
                }
                else
                {
                    // Any other group, including 2, is always blocked on this branch; for codes
                    // outside 1 to 4 the message text is empty.
                    this.View.ShowErrMessage(btntext);
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Returns the count of audited, not forbidden stations in the given licence group. The
        /// group is passed as a parameter rather than written into the SQL text.
        /// </summary>
        private int GetWorkstationInformation(Context ctx, string flicensegroup)
        {
            StringBuilder strSql = new StringBuilder();
            DynamicObject dataObject = (this.View.Model as IDynamicFormModel).DataObject;
            strSql.Append("/*dialect*/ SELECT count(*) FROM POS_StationMacIP where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND flicensegroup =@LicenseGroup;");
            return DBUtils.ExecuteScalar<int>(ctx, strSql.ToString(), 0, new SqlParam("@LicenseGroup", KDDbType.String, flicensegroup));
        }

        /// <summary>
        /// Runs after the button's operation has finished. On version 1 it pushes this bill's
        /// devices to the cloud device list.
        /// </summary>
        public override void AfterBarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.AfterBarItemClickEventArgs e)
        {
            try
            {
                switch (e.BarItemKey)
                {
                    case "tbSplitSave":
                    case "tbSave":
                    case "tbEnable":
                    case "tbForbid":
                        {
                            GetOrderInformation getOrderInformation = new GetOrderInformation();
                            OrderInfo orderInfo = getOrderInformation.getOrderInformation(base.Context);
                            // The order is fetched again here. On other versions nothing is
                            // pushed, and the base handler still runs.
                            if (orderInfo.VersionIdentification == 1)    //0 就是标准版  1就是企业版
                            {
                                UpdateOrderInformation updateOrderInformation = new UpdateOrderInformation();
                                DynamicObjectCollection devices = updateOrderInformation.GetDevices(base.Context, this.Model.DataObject["Id"].ToString());

                                // Returning here skips base.AfterBarItemClick when the bill has no
                                // device rows.
                                if (devices == null || devices.Count == 0)
                                {
                                    return;
                                }
                                // A machineID is present only when BeforeSave saw the device id
                                // change. The old device is then sent with status "1" alongside
                                // the current devices. The field keeps that value until the next
                                // BeforeSave.
                                if (deviceDataInfo != null && !string.IsNullOrEmpty(deviceDataInfo.machineID))
                                {
                                    List<DeviceDataInfo> DeviceList = updateOrderInformation.setDeviceList(devices);
                                    DeviceList.Add(deviceDataInfo);
                                    updateOrderInformation.SetShopMachinesData("", base.Context, DeviceList);
                                }
                                else
                                {
                                    updateOrderInformation.SetShopMachinesData("", base.Context, updateOrderInformation.setDeviceList(devices));
                                }
                            }
                        }
                        break;
                }

            }
            catch (System.Exception e1)
            {
                // On failure the error is shown and the base handler is skipped.
                this.View.ShowErrMessage("同步O2O云端信息失败：信息信息：" + e1.Message);
                return;
            }
            base.AfterBarItemClick(e);
        }

        /// <summary>
        /// Runs before the button's operation, so returning true from getorderinformation cancels
        /// Enable before it executes.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {

            string barItemKey = e.BarItemKey;
            if (barItemKey != null)
            {
                if (barItemKey == "tbEnable")
                {
                    e.Cancel = this.getorderinformation("Enable");
                }
            }
            base.BarItemClick(e);
        }

        /// <summary>
        /// Returns prodInstCode of the first row read, or "" when the table has no row with a
        /// non-null fid.
        /// </summary>
        private string GetProinstcode(Context ctx)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from  t_talnovel_prodInstCode where fid IS NOT null;");
            string productcode = string.Empty;
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            if (res.Count() > 0)
            {
                productcode = Convert.ToString(res[0]["prodInstCode"]);
            }
            return productcode;
        }

        /// <summary>
        /// 获取产品实例ID
        /// </summary>
        /// <returns></returns>
        private string getProductionID()
        {
            // Resolution order: the platform product instance id, then the registered-user licence
            // file, then the value stored in t_talnovel_prodInstCode. On public cloud an empty id is an
            // error, with no fallback.
            ProductModelContainer kdProduct = ProductModelContainerFactory.TryGetCurrent(this.View.Context);
            kdProduct.SyncKDProduct(this.View.Context);
            if (string.IsNullOrEmpty(kdProduct.KDProduct.K3CloudProductInstanceID))
            {
                string Msg = string.Empty;
                // On public cloud an empty instance id ends here with an error and "".
                if (kdProduct.KDProduct.IsPublicCloud)
                {
                    // 公有云出此提示
                    Msg = ResManager.LoadKDString("产品实例ID为空，请联系系统管理员！", "002014030030661", SubSystemType.BASE, new object[0]);
                    this.View.ShowErrMessage(Msg);
                    return "";
                }

                // 本地产品获取本地许可文件注册用户信息
                kdProduct = ProductModelContainerFactory.TryGetCurrent(this.View.Context);
                // With no registered users, the value stored in t_talnovel_prodInstCode is used.
                // The table is queried twice, once for the test and once for the result.
                if (kdProduct.KDProduct == null
                    || kdProduct.KDProduct.RegUsers == null
                    || kdProduct.KDProduct.RegUsers.Count() == 0)
                {
                    if(!string.IsNullOrEmpty(GetProinstcode(this.Context)))
                    {
                      return GetProinstcode(this.Context);
                    }
                    else
                    {
                        Msg = ResManager.LoadKDString("未找到注册用户许可文件，请先到管理中心导入注册用户许可文件！", "002014030028746", SubSystemType.BASE, new object[0]);
                        this.View.ShowErrMessage(Msg);
                        return "";
                    }
                }
            }
            // Reached when the platform instance id is set or registered users exist. Returns the
            // first registered user's ProductInstanceID, and needs RegUsers to be non-empty.
            return kdProduct.KDProduct.RegUsers[0].ProductInstanceID;
        }

        /// <summary>
        /// Returns SN of the first row read, or "" when the table has no row with a non-null fid.
        /// </summary>
        private string GetSn(Context ctx)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from  t_talnovel_Storesn where fid IS NOT null;");
            string productcode = string.Empty;
            //通过DBUtils获得DynamicObjectCollection集合
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            if (res.Count() > 0)
            {
                productcode = Convert.ToString(res[0]["SN"]);
            }
            return productcode;
        }



        /// <summary>
        ///数据实时化修改；
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key;
            var valueResult=System.Tuple.Create(true,string.Empty);
            key = e.Field.Key;
            switch (key)
            {
                case "FNumber":
                    var userName = this.View.Model.GetValue("FNumber") == null
            ? string.Empty
            : this.View.Model.GetValue("FNumber").ToString();
                    // IsIDValid has no rule for StationNo, so it returns either true or false with
                    // an empty message. This check therefore shows nothing, and an empty number is
                    // not reported here.
                    valueResult = IsIDValid(userName, "StationNo");
                    if (!valueResult.Item1 && !string.IsNullOrWhiteSpace(valueResult.Item2))
                    {
                        this.View.ShowErrMessage(valueResult.Item2);
                        return;
                    }
                    break;
                case "FHostMacIP":

                    var hostMacIp = this.View.Model.GetValue("FHostMacIP") == null
? string.Empty
: this.View.Model.GetValue("FHostMacIP").ToString();
                    // HostMacIP matches no case in IsIDValid, so as above no message is produced.
                    valueResult = IsIDValid(hostMacIp, "HostMacIP");
                    if (!valueResult.Item1 && !string.IsNullOrWhiteSpace(valueResult.Item2))
                    {
                        this.View.ShowErrMessage(valueResult.Item2);
                        return;
                    }
             
                    break;
                case "FapplicationType":
                    var fapplicationType = this.View.Model.GetValue("FapplicationType") == null ? "" : this.View.Model.GetValue("FapplicationType").ToString();
                    // Type "3" gets generated device values in BeforeSave, so the two fields are
                    // hidden and locked; any other type shows them again.
                    if (fapplicationType == "3")
                    {
                        this.View.GetControl("FDeviceId").Enabled = false;
                        this.View.GetControl("FDeviceId").Visible = false;
                        this.View.GetControl("FHostMacIP").Enabled = false;
                        this.View.GetControl("FHostMacIP").Visible = false;
                    }
                    else
                    {
                        this.View.GetControl("FDeviceId").Enabled = true;
                        this.View.GetControl("FDeviceId").Visible = true;
                        this.View.GetControl("FHostMacIP").Enabled = true;
                        this.View.GetControl("FHostMacIP").Visible = true;
                    }

                    // Keeps FLicenseGroup tied to the type: 10 gives 2, 11 gives 3, 12 gives 4,
                    // and anything else, including "3" and "", gives 1. getorderinformation reads
                    // this group.
                    if (fapplicationType== "10")
                    {
                        this.View.Model.SetValue("FLicenseGroup", "2");
                    }
                    else if (fapplicationType == "11")
                    {
                        this.View.Model.SetValue("FLicenseGroup", "3");
                    }
                    else if (fapplicationType == "12")
                    {
                        this.View.Model.SetValue("FLicenseGroup", "4");
                    }
                    else
                    {
                        this.View.Model.SetValue("FLicenseGroup", "1");
                    }

                    break;
            }
        }

        /// <summary>
        /// 判断参数是否符合系统填写验证
        /// </summary>
        /// <param name="ID">参数ID</param>
        /// <param name="FieldName">验证字段</param>
        /// <returns>符合系统规则</returns>
        protected Tuple<bool, string> IsIDValid(string ID, string FieldName)
        {
            Tuple<bool, string> tuple = Tuple.Create<bool, string>(false, string.Empty);
            if (string.IsNullOrWhiteSpace(ID))
            {
                return tuple;
            }
            string regexString = "";
            // FieldName is upper-cased, so "ParaValue" matches "PARAVALUE". Only that field has a
            // pattern: "v1.5" passes and "a-b" fails.
            switch (FieldName.ToUpper())
            {
                case "STATIONNO":
                    break;
                case "PARAVALUE":
                    regexString = "^[A-Za-z0-9.]+$";
                    if (!Regex.IsMatch(ID, regexString, RegexOptions.None))
                    {
                        return Tuple.Create<bool, string>(false, string.Format(ResManager.LoadKDString("参数值[{0}]格式错误，只能输入英文或数值！", "016103000000771", SubSystemType.TALNOVEL, new object[0]), ID));
                    }
                    break;
            }

            return Tuple.Create<bool, string>(true, string.Empty);
        }


        /// <summary>
        /// 单据F7过滤事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string filter;
            switch (e.FieldKey.ToUpper())
            {
                case "FPARACODE":
                    Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FPOS_StationPara");
                    DynamicObjectCollection entityDataObject = this.View.Model.GetEntityDataObject(entity);
                    int count = this.View.Model.GetEntryRowCount("FPOS_StationPara");
                    string textstr = "";
                    // Collects the parameter code ids of every other row, skipping the row being
                    // edited. Empty rows contribute 0. Example: rows holding 101, the edited row,
                    // and an empty row give "101,0,".
                    for (int i = 0; i < count; i++)
                    {
                        if (i != e.Row)
                        {
                            DynamicObject fParaCode = entityDataObject[i]["FParaCode"] as DynamicObject;
                            long id = fParaCode == null ? 0 : Convert.ToInt64(fParaCode["Id"]);
                            textstr += $"{id},";
                        }
                        else
                        { continue; }
                    }
                    // The trailing comma is removed, giving "FID NOT IN (101,0)". This hides codes
                    // already used in other rows. With one row there is nothing to exclude, and no
                    // filter is added.
                    if (textstr.Length > 0)
                    {
                        textstr = textstr.Substring(0, textstr.Length - 1);
                        filter = string.Format("  FID NOT IN ({0}) ", textstr);
                        // An existing filter is kept and the new condition is joined with AND.
                        if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter += filter;
                        }
                        else
                        {
                            e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + filter;
                        }
                    }
                    break;
                // The food kind lookup is narrowed by the filter that GetSubEntityFilter builds
                // for the FFOODKITCHEN entry and the current row, joined with AND to any existing
                // filter.
                case "FFOODKINDID":
                    NestedEntryEventArgs nestedEntity = new NestedEntryEventArgs
                    {
                        Name = "FFOODKITCHEN",
                        PrimaryKey = "FID",
                        MapObjKey = "FOODKINDID",
                        HostEntry = "FFOODKITCHEN"
                    };
                    string SubEntityFilter = this.GetSubEntityFilter(nestedEntity, e.Row);
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += SubEntityFilter;
                    }
                    else
                    {
                        e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + SubEntityFilter;
                    }
                    break;
            }


        }

        /// <summary>
        /// For the parameter code field, the value change is cancelled when Common.SetNoUniqe
        /// returns true, with the FPOS_StationPara entry passed to it.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            if(e.Key.ToUpper()== "FPARACODE")
            {
                Common common = new Common();
                e.Cancel = common.SetNoUniqe(this.View, e, null, "FPOS_StationPara", "");
            }

        }
        /// <summary>
        /// Order matters: format checks first, then generated device values for type 3, then
        /// capture of the old device, and last the licence check, whose result becomes e.Cancel.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            var userName = this.View.Model.GetValue("FNumber") == null
                ? string.Empty
                : this.View.Model.GetValue("FNumber").ToString();
            // This repeats the FNumber check of DoBeforeSave and, as noted in DataChanged, shows
            // no message for any number.
            var valueResult = IsIDValid(userName, "StationNo");
            if (!valueResult.Item1 && !string.IsNullOrWhiteSpace(valueResult.Item2))
            {
                this.View.ShowErrMessage(valueResult.Item2);
                e.Cancel = true;
                return;
            }
           
            if (this.DoBeforeSave() == false)
            {
                e.Cancel = true;
                return;
            }
            var fapplicationType = this.View.Model.GetValue("FapplicationType") == null ? "" : this.View.Model.GetValue("FapplicationType").ToString();

            if (fapplicationType == "3")
            {
                // The "N" format gives 32 hex characters without dashes. FHostMacIP takes the last
                // 12 (Substring(20, 12)), the length of a MAC address without separators.
                var uuid = Guid.NewGuid().ToString("N");
                this.View.Model.SetValue("FDeviceId", uuid);
                this.View.Model.SetValue("FHostMacIP", uuid.Substring(uuid.Length - 12, 12));
            }

            // Reset on every save, so a device captured by an earlier save is not pushed again.
            deviceDataInfo = new DeviceDataInfo();

            // Only bills already stored and not in status "Z" have a prior device to compare with.
            // devices[0] assumes the stored row is found.
            if (this.View.OpenParameter.Status == OperationStatus.EDIT && this.Model.DataObject["DocumentStatus"].ToString() != "Z")
            {
                
                string sql = $@"SELECT a.FID,FUSEORGID,FDEVICEID,FDEVICENAME,FAPPLICATIONTYPE,FDEVICTYPE,FNUMBER,b.FNAME,HOSTMACIP,FFORBIDSTATUS FROM POS_StationMacIP a 
inner join POS_StationMacIP_L b on a.fid=b.fid AND b.FLOCALEID={this.Context.UserLocale.LCID}
WHERE a.FID in ({Convert.ToInt32(this.Model.DataObject["Id"])}) ORDER BY a.FID DESC";
                DynamicObjectCollection devices = DBUtils.ExecuteDynamicObject(this.Context, sql);
                var wanglai = devices[0]["FDEVICEID"].ToString();
                // When the device id changed, the stored (old) device is copied with status "1" so
                // AfterBarItemClick sends it to the cloud with the new one.
                if (wanglai!= this.Model.DataObject["FDeviceId"].ToString())
                {
                    deviceDataInfo.shopID = Convert.ToInt32(devices[0]["FUSEORGID"]);
                    deviceDataInfo.machineID = devices[0]["FDEVICEID"]  == null ? "" : devices[0]["FDEVICEID"].ToString();
                    deviceDataInfo.machineName = devices[0]["FDEVICENAME"] == null ? "" : devices[0]["FDEVICENAME"].ToString();
                    deviceDataInfo.machineType = devices[0]["FAPPLICATIONTYPE"] == null ? "" : devices[0]["FAPPLICATIONTYPE"].ToString();
                    deviceDataInfo.workStationNO = devices[0]["FNUMBER"] == null ? "" : devices[0]["FNUMBER"].ToString();
                    deviceDataInfo.workStationName = devices[0]["FNAME"] == null ? "" : devices[0]["FNAME"].ToString();
                    deviceDataInfo.macAddr = devices[0]["HOSTMACIP"] == null ? "" : devices[0]["HOSTMACIP"].ToString();
                    deviceDataInfo.status = "1";
                }
      
            }

            // Assigned rather than OR-ed because every earlier failure has already returned.
            e.Cancel = this.getorderinformation("Save");

        }

        /// <summary>
        /// 执行保存前方法，主要目的是校验录入格式；
        /// </summary>
        /// <returns>返回是否成功；</returns>
        private bool DoBeforeSave()
        {
            if (!(this.View.OpenParameter.Status == OperationStatus.ADDNEW
                || this.View.OpenParameter.Status == OperationStatus.EDIT))
            {
                return true;
            }
            return this.CheckStationNo()
                && this.CheckStationNo()
                && CheckPara()
                && CheckPrintTemplate();  // 检查是否存在重复的打印模板类型
        }

        /// <summary>
        /// Returns false only when IsIDValid returns a non-empty message for FNumber. With no
        /// StationNo rule it returns true.
        /// </summary>
        private bool CheckStationNo()
        {
            var userName = this.View.Model.GetValue("FNumber") == null
                ? string.Empty
                : this.View.Model.GetValue("FNumber").ToString();
            var valueResult = IsIDValid(userName, "StationNo");
            if (!valueResult.Item1 && !string.IsNullOrWhiteSpace(valueResult.Item2))
            {
                this.View.ShowErrMessage(valueResult.Item2);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as CheckStationNo for FHostMacIP. IsIDValid has no HostMacIP case, so it returns
        /// true.
        /// </summary>
        private bool CheckHostMacIP()
        {
            var userName = this.View.Model.GetValue("FHostMacIP") == null
                ? string.Empty
                : this.View.Model.GetValue("FHostMacIP").ToString();
            var valueResult = IsIDValid(userName, "HostMacIP");
            if (!valueResult.Item1 && !string.IsNullOrWhiteSpace(valueResult.Item2))
            {
                this.View.ShowErrMessage(valueResult.Item2);
                return false;
            }
            return true;
        }

        /// <summary>
        /// For each parameter row, the value must pass the ParaValue pattern and the code must not
        /// repeat in a later row. The first problem found shows one error and returns false.
        /// </summary>
        private bool CheckPara()
        {
            Tuple<bool, string> valueResult;
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FPOS_StationPara");
            DynamicObjectCollection entityDataObject = this.View.Model.GetEntityDataObject(entity);
            int count = this.View.Model.GetEntryRowCount("FPOS_StationPara");
            for (int i = 0; i < count; i++)
            {
                // Convert.ToString turns a null value into "", which IsIDValid treats as blank and
                // accepts.
                string test = Convert.ToString(entityDataObject[i]["FParaValue"]);

                valueResult = IsIDValid(test, "ParaValue");
                if (!valueResult.Item1 && !string.IsNullOrWhiteSpace(valueResult.Item2))
                {
                    this.View.ShowErrMessage(valueResult.Item2);
                    return false;
                }

                DynamicObject fParaCode = entityDataObject[i]["FParaCode"] as DynamicObject;
                long id = fParaCode == null ? 0 : Convert.ToInt64(fParaCode["Id"]);
                // Rows without a code (id 0) are never compared, so several empty rows do not
                // count as duplicates.
                if (id != 0)
                {
                    //第二层循环
                    for (int j = i + 1; j < count; j++)
                    {
                        DynamicObject otherParaCode = entityDataObject[j]["FParaCode"] as DynamicObject;
                        long otherId = otherParaCode == null ? 0 : Convert.ToInt64(otherParaCode["Id"]);

                        if (otherId != 0)
                        {
                            //若与其他分录行代号相同，提醒且拦截
                            if (otherId == id)
                            {
                                // Row numbers are 1-based in the message. Example: the same code
                                // in the second and fourth rows reports rows 2 and 4.
                                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("单据体'参数'分录第{0}行与第{1}行的参数代号不能重复", " ", SubSystemType.SCM, new object[0]), (i + 1).ToString(), (j + 1).ToString()));
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查是否存在重复的打印模板类型
        /// </summary>
        /// <returns></returns>
        private bool CheckPrintTemplate()
        {
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FPTEntity");
            DynamicObjectCollection entityDataObject = this.View.Model.GetEntityDataObject(entity);
            var lineTipStr = string.Empty;
            for (int i = 0; i < entityDataObject.Count; i++)
            {

                DynamicObject printTmpl = entityDataObject[i]["PrintTmplID"] as DynamicObject;

                if (printTmpl != null)
                {

                    //第二层循环                    
                    for (int j = i + 1; j < entityDataObject.Count; j++)
                    {
                        DynamicObject otherPrintTmpl = entityDataObject[j]["PrintTmplID"] as DynamicObject;
                        if (otherPrintTmpl != null)
                        {
                            // Templates are compared by their TemplateType, not their id, so two
                            // different templates of the same type also conflict.
                            if (printTmpl["TemplateType"].ToString() == otherPrintTmpl["TemplateType"].ToString())
                            {
                                lineTipStr += $"第【{i + 1}】行与第【{j + 1}】行的打印模板类型重复";
                            }

                        }
                    }

                }
            }
            if (!string.IsNullOrEmpty(lineTipStr))
            {
                this.View.ShowErrMessage(lineTipStr, "打印模板类型重复！");
                return false;
            }
            return true;
        }
    }
}
