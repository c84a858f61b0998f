/*
 * Answers device licence requests. Process takes the action from ContactInfo.ActionName and
 * dispatches "get" or "getcloudkdproduct", and it turns any exception into a failed ResponseInfo
 * with a message. For "get", GetLic first checks that the machine ID is in the workstation list
 * returned for the module. Only when that check fails are the catering whitelists for YDT, DZC or
 * GWP consulted, and a whitelist hit overrides the failure. GetLic puts its failures in an
 * ErrorCode/ErrorMessage dictionary in ReturnValue, while GetCloudKdProduct returns the licence's
 * purchase mode and demo flag as a lincenseProduct.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 设备-模块、工位模块 查询服务
    /// </summary>
    [Description("设备、模块许可分组查询服务")]
    public class DeviceLicenseService : IDeviceLicenseService
    {
        /// <summary>
        /// 处理入口
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contact">序列化数据对象</param>
        /// <returns></returns>
        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            ResponseInfo result = new ResponseInfo { Result = false };
            try
            {
                // The action is the second '/'-separated segment, matched case-insensitively, so
                // "DeviceLicense/Get" yields "get". A name without '/' makes ElementAt throw, and
                // the general catch turns that into an exception message.
                string actionName = contact.ActionName.Split('/').ElementAt(1);
                switch (actionName.ToLower())
                {
                    case "get":
                        result = GetLic(ctx, contact);
                        // A registered device returns at once. Otherwise PostData is parsed again
                        // for the whitelist fallback. If the body lacks moduleID or machineID,
                        // ToString throws, and the caller gets the general exception message
                        // instead of GetLic's error dictionary.
                        if (result.Result) { break; }
                        JSONObject jOb = KDObjectConverter.DeserializeObject<JSONObject>(contact.PostData.ToString());
                        string moduleID = jOb["moduleID"].ToString();
                        string fMachineID = jOb["machineID"].ToString();
                        // The three module checks are independent, but a moduleID matches at most
                        // one of them. A hit sets Result true and replaces GetLic's error
                        // dictionary with an empty string, while a miss leaves that dictionary as
                        // the reply.
                        if (moduleID == "YDT" && getCyWhiteList(ctx, fMachineID))
                        {
                            result.Result = true;
                            result.ReturnValue = "";
                        }
                        if (moduleID == "DZC" && getCyDzcWhiteList(ctx, fMachineID))
                        {
                            result.Result = true;
                            result.ReturnValue = "";
                        }
                        if (moduleID == "GWP" && getCyGwpWhiteList(ctx, fMachineID))
                        {
                            result.Result = true;
                            result.ReturnValue = "";
                        }
                        //餐饮白名单

                        break;
                    case "getcloudkdproduct":
                        result = GetCloudKdProduct(ctx, contact);
                        break;
                    default:
                        result.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (CustomerException exc)
            {
                result.Result = false;
                result.ReturnValue = MessageHelper.BuildMessage(exc.errorCode, "");
            }
            catch (Exception e)
            {
                result.Result = false;
                result.ReturnValue = MessageHelper.BuildExceptionMessage(e.Message);
            }
            return result;
        }



        /// <summary>
        /// Percent-encodes one character at a time and uppercases only the encoded pieces, so "a/b"
        /// becomes "a%2Fb". A character whose encoding is a single character is appended unchanged,
        /// so a space stays a space, because HttpUtility.UrlEncode turns it into "+".
        /// </summary>
        private string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char item in str)
            {
                if (HttpUtility.UrlEncode(item.ToString()).Length > 1)
                {
                    sb.Append(HttpUtility.UrlEncode(item.ToString()).ToUpper());
                }
                else
                {
                    sb.Append(item);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 查询CLOUD订单购买模式
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private ResponseInfo GetCloudKdProduct(Context ctx, ContactInfo contact)
        {
            ResponseInfo result = new ResponseInfo { Result = false };
            //公有云：1  订阅模式：2  标准版：3
            lincenseProduct lp = new lincenseProduct() { IsDemoVersion = true };
            ProductModelContainer container;
            try
            {
                //获取授权许可
                container = ProductModelContainerFactory.TryGetCurrent(ctx);
                KDProduct product = container.KDProduct;
                if (product == null)
                {
                    // Without an imported licence the reply is a plain message string with Result
                    // false, not a lincenseProduct.
                    result.ReturnValue = "未导入许可！";
                    return result;
                }
                lp.IsDemoVersion = product.BOS.IsDemoVersion;
                // The mode defaults to 3 and becomes 2 for a subscription licence. Public cloud is
                // checked last, so it wins: a licence flagged as both subscription and public
                // cloud reports 1.
                lp.code = 3;
                if (product.IsSubscriptionRegControlPolicy) { lp.code = 2; }
                if (product.IsPublicCloud) { lp.code = 1; }
                result.Result = true;
                result.ReturnValue = lp;
                return result;
            }
            catch (System.Exception ex)
            {
                result.Result = false;
                result.ReturnValue = "接口调用失败";
                // Any failure while reading the licence is logged and reported as the generic
                // "接口调用失败" string.
                Logger.Error("查询CLOUD订单购买模式：", ex.Message, null);
                return result;
            }
        }

        /// <summary>
        /// 获取分组许可checkbox
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private ResponseInfo GetLic(Context ctx, ContactInfo contact)
        {
            ResponseInfo result = new ResponseInfo { Result = false };
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                JSONObject jOb = KDObjectConverter.DeserializeObject<JSONObject>(contact.PostData.ToString());
                // The body is logged at error level only after it has been parsed, so a body that
                // fails to parse goes straight to the catch without being logged.
                Logger.Error("外接设备获取许可：", contact.PostData.ToString(), null);
                //固定2个入参，模块ID和机器ID
                if (jOb == null)
                {
                    // ErrorCode "0" marks bad input or an exception. Code "1" is used for a device
                    // that is not found, and other codes are passed through from the workstation
                    // query.
                    dic.Add("ErrorCode", "0");
                    dic.Add("ErrorMessage", "传入参数PostData为空");
                    result.ReturnValue = dic;
                    return result;
                }

                if (jOb["machineID"] == null || jOb["moduleID"] == null)
                {
                    dic.Add("ErrorCode", "0");
                    dic.Add("ErrorMessage", "传入参数错误:" + contact.PostData.ToString());
                    result.ReturnValue = dic;
                    return result;
                }

                string moduleID = jOb["moduleID"].ToString();
                string fMachineID = jOb["machineID"].ToString();
                UpdateOrderInformation UO = new UpdateOrderInformation();

                // The workstation data for the module is fetched with an empty first argument. A
                // trimmed code other than "1" means the query failed, and its code and message are
                // returned as the error.
                ShopMachineInfo shopMList = UO.ShopGetWorkStationData("", ctx, moduleID);
                if (shopMList.code.Trim()!="1")
                {
                    // For GWP, a 1001 result is refined from POS_StationMacIP by device ID: no row
                    // gives 10011, FFORBIDSTATUS "A" gives 10012, and anything else gives 10013.
                    // The message stays the one from the query.
                    if (shopMList.code == "1001" && moduleID == "GWP")
                    {
                        //禁用1001
                        string sql = @"SELECT FFORBIDSTATUS FROM POS_StationMacIP WHERE FDEVICEID=@FDEVICEID";
                        DynamicObjectCollection deviceColl = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                            new SqlParam[] { new SqlParam("@FDEVICEID", KDDbType.String, fMachineID) });
                        if (deviceColl == null || deviceColl.Count == 0)
                        {
                            shopMList.code = "10011"; //未注册，此处借用同一个字段做一个特殊处理（10011）
                        }
                        else if (deviceColl[0]["FFORBIDSTATUS"].ToString() == "A")
                        {
                            shopMList.code = "10012"; //禁用
                        }
                        else { shopMList.code = "10013"; } //启用
                    }
                    dic.Add("ErrorCode", shopMList.code);
                    dic.Add("ErrorMessage", shopMList.message);
                    result.ReturnValue = dic;
                    return result;
                }
                if (shopMList.shopMachineList != null && shopMList.shopMachineList.Count > 0)
                {
                    // A device counts as licensed only when its machineID exactly matches,
                    // case-sensitively, an entry in the returned list. A null or empty list falls
                    // through to error "1".
                    List<DeviceDataInfo> listMac = shopMList.shopMachineList.Where(a => a.machineID == fMachineID).ToList();
                    if (listMac != null && listMac.Count > 0)
                    {
                        result.Result = true;
                        result.ReturnValue="";
                        return result;
                    }
                }
                dic.Add("ErrorCode", "1");
                dic.Add("ErrorMessage", "设备未注册或禁用！");
                result.ReturnValue = dic;
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown but become ErrorCode "0" with the exception text.
                // Result stays false, so Process goes on to the whitelist check.
                dic.Add("ErrorCode", "0");
                dic.Add("ErrorMessage", ex.Message);
                result.ReturnValue = dic;
                return result;
            }
        }
        #region 云店通白名单

        /// <summary>
        /// 访问云店通（单据打印等接口校验）--是否在餐饮接口白名单内
        /// </summary>
        /// <param name="fMachineID">机器ID</param>
        /// <returns></returns>
        private bool getCyWhiteList(Context ctx, string fMachineID)
        {
            bool isPermitted = false;
            try
            {
                string msg = "";
                //此处固定接口名，不需要传入
                isPermitted = CyPermitListServiceHelper.isPermitted(ctx, "cloud_YDT", fMachineID, ref msg);
            }
            catch (Exception ex)
            {
                // A failed whitelist lookup is logged and treated as not permitted, so it never
                // aborts the "get" request.
                Logger.Error("访问餐饮白名单-云店通接口", ex.Message, null);
            }
            return isPermitted;
        }

        /// <summary>
        /// Whitelist check for the DZC module, identical to getCyWhiteList apart from the interface
        /// name and the log text.
        /// </summary>
        private bool getCyDzcWhiteList(Context ctx, string fMachineID)
        {
            bool isPermitted = false;
            try
            {
                string msg = "";
                //此处固定接口名，不需要传入
                isPermitted = CyPermitListServiceHelper.isPermitted(ctx, "cloud_DZC", fMachineID, ref msg);
            }
            catch (Exception ex)
            {
                Logger.Error("访问餐饮白名单-电子秤接口", ex.Message, null);
            }
            return isPermitted;
        }

        /// <summary>
        /// Whitelist check for the GWP module, identical to getCyWhiteList apart from the interface
        /// name and the log text.
        /// </summary>
        private bool getCyGwpWhiteList(Context ctx, string fMachineID)
        {
            bool isPermitted = false;
            try
            {
                string msg = "";
                //此处固定接口名，不需要传入
                isPermitted = CyPermitListServiceHelper.isPermitted(ctx, "cloud_GWP", fMachineID, ref msg);
            }
            catch (Exception ex)
            {
                Logger.Error("访问餐饮白名单-工位屏接口", ex.Message, null);
            }
            return isPermitted;
        }
        #endregion

    }

    /// <summary>
    /// 许可产品
    /// </summary>
    public class lincenseProduct
    {
        /// <summary>
        ///  是否演示版许可
        /// </summary>
        public bool IsDemoVersion { get; set; }

        /// <summary>
        /// 购买模式：公有云 1，订阅模式 2，标准版 3
        /// </summary>
        public int code { get; set; }
    }
}
