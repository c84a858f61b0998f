using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.Core
{
    public partial class RegisterWorkstationService
    {
        /// <summary>
        /// 注册工作站：the device the POS posts (046's DeviceDataInfo: its shop, device id and name, application type,
        /// station number and name, MAC address) becomes an audited, enabled workstation of the shop (DE_POS_StationMacIP)
        /// in the licence group of its type, when the device licence (getorderinformation) allows one more; the answer is
        /// its id. Under the enterprise licence the station then goes to the cloud, as the workstation form sends it.
        /// </summary>
        private ResponseInfo CreateBills(Context ctx, ContactInfo contact)
        {
            DeviceDataInfo device = KDObjectConverter.DeserializeObject<DeviceDataInfo>(contact.PostData.ToString());
            OrderInfo orderInfo = new GetOrderInformation().getOrderInformation(ctx);
            ResponseInfo result = getorderinformation(ctx, device.applicationType, orderInfo);
            if (!result.Result)
            {
                return result;
            }
            IBillView view = CreateView(ctx, FormIdConst.DE_POS_StationMacIP);
            view.Model.SetItemValueByID("FCreateOrgId", device.shopID, 0);
            view.Model.SetItemValueByID("FUseOrgId", device.shopID, 0);
            view.Model.SetValue("FNumber", device.workStationNO);
            view.Model.SetValue("FName", device.workStationName);
            view.Model.SetValue("FDeviceId", device.machineID);
            view.Model.SetValue("FDeviceName", device.machineName);
            view.Model.SetValue("FHostMacIP", device.macAddr);
            view.Model.SetValue("FapplicationType", device.applicationType);
            // 许可分组：电子秤10→2，云店通11→3，工位屏12→4，其余POS→1
            string type = device.applicationType;
            view.Model.SetValue("FLicenseGroup", type == "10" ? "2" : type == "11" ? "3" : type == "12" ? "4" : "1");
            IOperationResult save = BusinessDataServiceHelper.Save(ctx, view.BillBusinessInfo, view.Model.DataObject, OperateOption.Create(), "Save");
            if (!save.IsSuccess)
            {
                result.Result = false;
                result.ReturnValue = "工作站保存失败！" + string.Join(";", save.ValidationErrors.Select(e => e.Message));
                return result;
            }
            object[] ids = { view.Model.DataObject["Id"] };
            BusinessDataServiceHelper.Submit(ctx, view.BillBusinessInfo, ids, "Submit", OperateOption.Create());
            BusinessDataServiceHelper.Audit(ctx, view.BillBusinessInfo, ids, OperateOption.Create());
            if (orderInfo.VersionIdentification == 1)
            {
                UpdateOrderInformation update = new UpdateOrderInformation();
                update.SetShopMachinesData("", ctx, update.setDeviceList(update.GetDevices(ctx, ids[0].ToString())));
            }
            result.ReturnValue = ids[0];
            return result;
        }
    }
}
