/*
 * Handles an incoming action request and checks whether a device may register. Process takes the
 * second '/'-separated segment of the action name, sends "add" to CreateBills, and turns any
 * exception into a failed ResponseInfo. CreateView and CreateOpenParameter build an import bill
 * view in add-new state, and each form plug-in sees the open parameters before the view is
 * initialized. getorderinformation rejects a missing or expired license. It then either counts
 * registered machines against each order line's licensed number, or caps each license group at
 * five, using GetWorkstationInformationCount to query the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;

using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System.Data;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.Metadata.EntityElement;
using IxbeNo.BD.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Validation;

namespace IxbeNo.DE.App.Core
{
    public partial class RegisterWorkstationService : IRegisterWorkstationService
    {


        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            ResponseInfo result = new ResponseInfo
            {

                Result = false
            };
            try
            {
                // ElementAt(1) takes the text after the first '/', so "api/Add" gives "Add". A
                // name with no '/' throws, and the general catch below handles it.
                string actname = contact.ActionName.Split('/').ElementAt(1);
                // ToLower makes matching case-insensitive, so "ADD" also reaches CreateBills.
                switch (actname.ToLower())
                {

                    case "add":
                        result = CreateBills(ctx, contact);
                        break;
                    default:
                        // Result is still false from the initializer, so an unknown action is
                        // reported as a failure.
                        result.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (CustomerException cex)
            {
                // CustomerException is caught first so that its error code becomes a message.
                // Every other exception, including one thrown inside CreateBills, falls to the
                // general handler.
                result.Result = false;
                result.ReturnValue = MessageHelper.BuildMessage(cex.errorCode, "");
            }
            catch (Exception e)
            {
                result.Result = false;
                result.ReturnValue = MessageHelper.BuildExceptionMessage(e.Message);
            }

            return result;
        }


        private IBillView CreateView(Context cxt, string formid)
        {
            FormMetadata meta = MetaDataServiceHelper.Load(cxt, formid, true) as FormMetadata;
            Kingdee.BOS.Core.Metadata.FormElement.Form form = meta.BusinessInfo.GetForm();

            // The view type is resolved by name at runtime. If it cannot be found, Type.GetType
            // returns null and CreateInstance throws.
            Type type = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService bview = (IDynamicFormViewService)Activator.CreateInstance(type);

            BillOpenParameter openParam = CreateOpenParameter(cxt, meta);

            IResourceServiceProvider provider = form.GetFormServiceProvider(false);

            // Initialize receives open parameters that the plug-ins have already adjusted,
            // together with the form's service provider.
            bview.Initialize(openParam, provider);

            // The as-cast yields null if the created view is not an IBillView.
            return bview as IBillView;
        }

        /// <summary>
        /// 创建打开单据的参数
        /// </summary>
        private BillOpenParameter CreateOpenParameter(Context cxt, FormMetadata meta)
        {
            Kingdee.BOS.Core.Metadata.FormElement.Form form = meta.BusinessInfo.GetForm();

            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = cxt;
            openParam.ServiceName = form.FormServiceName;
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            // ADDNEW with a null PkValue opens a blank new bill instead of loading an existing
            // one.
            openParam.Status = OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            //默认的业务流程处理
            openParam.DefaultBusinessFlowId = "";
            //是否隐藏确认对话框
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);

            // The plug-in list is stored in the parameters, and each plug-in gets PreOpenForm with
            // the same args, so it can change openParam before it is returned to CreateView.
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            openParam.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(cxt, openParam);
            foreach (var plug in plugs)
            {
                plug.PreOpenForm(args);
            }
            return openParam;
        }


        private ResponseInfo getorderinformation(Context ctx, string applicationType, OrderInfo orderInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo();
            responseInfo.Result = false;
            // This is checked before parsing, because an empty end_time means there is no license
            // and could not be converted to a date.
            if (string.IsNullOrEmpty(orderInfo.end_time))
            {
                responseInfo.ReturnValue = "无设备许可！";
                return responseInfo;
            }
            DateTime systemtime = TimeServiceHelper.GetUserDateTime(ctx);
            DateTime ordertime = Convert.ToDateTime(orderInfo.end_time);
            // An end time earlier than the user's current time rejects the request. An end time
            // later than now passes on to the count checks.
            if (ordertime < systemtime)
            {
                responseInfo.ReturnValue = "许可已过期！";
                return responseInfo;
            }
            if (orderInfo.VersionIdentification == 1)
            {
                //判断注册设备数量是否等于订单数量
                UpdateOrderInformation orderInformation = new UpdateOrderInformation();
                //获取已注册的站点
                ShopMachineInfo shopMachines = orderInformation.GetShopMachinesData("", ctx);
                //获取订单注册站点数
                foreach (var orderInfoList in orderInfo.OrderInfoDetailList)
                {
                    // The count is reset per order line so it reflects only the machine data just
                    // fetched.
                    orderInfoList.O2OGROUPNUM = 0;
                    foreach (var machineInfo in shopMachines.shopMachineList)
                    {
                        // A machine counts only with status "0", and toward every line whose
                        // FAPPLICATIONTYPESTR contains its machineType. Because this is a
                        // substring test, one machine can count toward several lines.
                        if (machineInfo.status == "0" && orderInfoList.FAPPLICATIONTYPESTR.Contains(machineInfo.machineType))
                        {
                            orderInfoList.O2OGROUPNUM += 1;
                        }
                    }
                }
                //获取当前订单信息
                var orderInfoDetails = orderInfo.OrderInfoDetailList.Where(a => a.FAPPLICATIONTYPESTR.Contains(applicationType)).FirstOrDefault();
                // The first line whose type string contains applicationType is used. If no line
                // matches, registration is refused.
                if (orderInfoDetails == null)
                {
                    responseInfo.ReturnValue = "没有许可,请核实订单信息！";
                    return responseInfo;
                }
                // The limit is reached when the registered count meets the licensed count. With
                // GROUPNUM 3, an O2OGROUPNUM of 3 rejects the request and 2 passes.
                if (orderInfoDetails.O2OGROUPNUM >= orderInfoDetails.GROUPNUM)
                {
                    responseInfo.ReturnValue = $"{orderInfoDetails.MODULEID}注册站点数已满,请在门店许可引入页面查看许可信息使用情况！云端数：{orderInfoDetails.O2OGROUPNUM}" +
                        $"订单许可数:{orderInfoDetails.GROUPNUM}";
                    return responseInfo;
                }
            }
            else
            {
                int n = 0;
                // This is a substring test on the literal, so "1" to "9" match, and so does a
                // fragment such as "1,2".
                if ("1,2,3,4,5,6,7,8,9".Contains(applicationType))
                {

                    n = GetWorkstationInformationCount(ctx, "1");
                    // A group allows up to five stations. With four registered, 5 <= 4 is false
                    // and the request continues; with five, it stops.
                    if (5 <= n)
                    {
                        responseInfo.ReturnValue = "POS注册站点数已满,请在门店许可引入页面查看许可信息使用情况！";
                        return responseInfo;
                    }

                }
                else if (applicationType == "11")
                {

                    n = GetWorkstationInformationCount(ctx, "3");
                    if (5 <= n)
                    {
                        responseInfo.ReturnValue = "云店通注册站点数已满,请在门店许可引入页面查看许可信息使用情况！";
                        return responseInfo;
                    }
                }
                else if (applicationType == "12")
                {

                    n = GetWorkstationInformationCount(ctx, "4");
                    if (5 <= n)
                    {
                        responseInfo.ReturnValue = "工位屏注册站点数已满,请在门店许可引入页面查看许可信息使用情况！";
                        return responseInfo;
                    }
                }
                else
                {
                    // Any type not covered by the three groups is refused here.
                    responseInfo.ReturnValue = "没有许可,请在门店许可引入页面确认许可情况！";
                    return responseInfo;
                }
            }
            // Reaching this point means every check on the chosen path passed.
            responseInfo.Result = true;
            responseInfo.ReturnValue = "设备允许注册！";
            return responseInfo;
        }

        /// <summary>
        /// 统计注册站点数量
        /// </summary>
        private int GetWorkstationInformationCount(Context ctx, string flicensegroup)
        {
            StringBuilder strSql = new StringBuilder();
            // Only rows with document status 'C' and forbid status 'A' in the given license group
            // are counted.
            strSql.Append(
                string.Format(
                    "/*dialect*/ SELECT count(*) FROM POS_StationMacIP where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND flicensegroup ='{0}';",
                            flicensegroup));
            // default(int) is passed as the fallback, so the count is 0 when the query yields no
            // value.
            int count = DBUtils.ExecuteScalar<int>(ctx, strSql.ToString(), default(int));

            return count;
        }
    }
}
