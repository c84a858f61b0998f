/*
 * Keeps the locally registered station devices in step with a remote shop-machine service and
 * enforces the per-module license counts held in an OrderInfo. WorkStationTongBu and
 * ShopGetWorkStationData load the license data, stop on trial or expired licenses, and then either
 * read the remote machine list or upload the local one. CompareLincenseNumber counts enabled
 * devices per license module. When a module holds more devices than its GROUPNUM, it disables the
 * newest surplus rows in POS_StationMacIP and uploads those rows again. Each shop-machine request
 * goes through CommonGetData, which resolves the service base URL first and signs the parameters
 * with an MD5 over the sorted values plus the SN and CD key read from two tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.JSON;
using Kingdee.BOS.KDHttpUtility;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Newtonsoft.Json;
namespace IxbeNo.DE.Core
{
    /// <summary>
    /// The class declares no fields, so each call starts from fresh objects; the only state shared
    /// between calls is GetOrderInformation's static cache.
    /// </summary>
    [Description("同步金山云（唐工服务）订单信息")]
    public class UpdateOrderInformation
    {
        // 获取金山云（唐工服务）的服务域名
        public string GetServiceOpenUrl()
        {
            // Stays empty on any failure, whether an error code, an exception or a null response
            // that makes result.code throw; CommonGetData treats an empty result as fatal.
            string serverUrl = string.Empty;
            try
            {
                string url = "https://openapi.example/OpenApi/public/getServiceUrl.action";
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // 调用方时间戳： yyyyMMddHHmmss
                parameters.Add("nonce_str", $"{DateTime.Now.ToString("yyyyMMddHHmmss")}");
                // 安装门店外部的业务标识。
                parameters.Add("shopTag", "shopMachine");
                // 业务标识。下发-下发供应链信息。
                parameters.Add("serviceType", "shopMachine");
                var result = Post.PostGetJson<ApiPublicSerUrl>(url, parameters, null, null, 30000);
                // Code 1 means the service URL was resolved; any other code leaves serverUrl empty
                // and only logs the message.
                if (result.code == 1)
                {
                    serverUrl = result.serviceUrl;
                }
                else
                {
                    Logger.Error("访问O2O餐饮业务子系统服务域名接口", result.message);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("访问O2O餐饮业务子系统服务域名接口", ex.Message);
            }
            return serverUrl;
        }

        /// <summary>
        /// With no orderInfo passed, the license is loaded fresh and the cache is not used.
        /// </summary>
        public ShopMachineInfo WorkStationTongBu(Context ctx, OrderInfo orderInfo = null)
        {
            if (orderInfo == null)
            {
                var getOrderInfo = new GetOrderInformation();
                orderInfo = getOrderInfo.getOrderInformation(ctx);
            }
            // Only 0 skips the sync here, while ShopGetWorkStationData rejects every value other
            // than 1.
            if (orderInfo.VersionIdentification == 0)
                return new ShopMachineInfo();//不做任何操作

            // Both sides are compared as dates at midnight, so an end_time equal to today still
            // passes and only strictly earlier dates throw; this path uses the machine's local
            // date.
            if (Convert.ToDateTime(orderInfo.end_time) < Convert.ToDateTime(DateTime.Today.ToShortDateString()))
                throw new Exception("许可有效期已过期,请在门店许可引入页面核对许可信息！");
            // An empty shopId uploads every approved local device without naming a shop.
            var devicesSetShopMachinesDataRet = UploadAllShopMachines(ctx, "");
            if (devicesSetShopMachinesDataRet == null)
                return new ShopMachineInfo();
            return CompareLincenseNumber(ctx, devicesSetShopMachinesDataRet, orderInfo, "");
        }
        /// <summary>
        /// 初始化加载门店机器信息
        /// </summary>
        public ShopMachineInfo ShopGetWorkStationData(string shopId, Context ctx, string lx = "POSYDT")
        {
            var getWorkStationDataRet = new ShopMachineInfo();
            OrderInfo orderInfo = new OrderInfo();
            GetOrderInformation getOrderInfo = new GetOrderInformation();
            // The cached OrderInfo is reused for one day after CyOrderInfoCacheTime, measured
            // against server time: cached at 10:00 on one day, it is reused until 10:00 the next
            // day and reloaded after that.
            if (!string.IsNullOrEmpty(GetOrderInformation.CyOrderInfoCacheTime))
            {
                var serverDate = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
                if (serverDate < Convert.ToDateTime(GetOrderInformation.CyOrderInfoCacheTime).AddDays(1))
                {
                    orderInfo = GetOrderInformation.CyOrderInfoCache;
                }
                else
                {
                    orderInfo = getOrderInfo.getOrderInformation(ctx);
                }
            }
            else
            {
                orderInfo = getOrderInfo.getOrderInformation(ctx);
            }
            Logger.Error("POS调用许可接口返回", string.Format("返回VersionIdentification：{0}", orderInfo.ToString()));
            // Any value other than 1 is reported as trial with code 1001 before any remote call is
            // made.
            if (orderInfo.VersionIdentification != 1)
            {
                getWorkStationDataRet.code = "1001";
                getWorkStationDataRet.message = "当前许可信息为试用版！";
                return getWorkStationDataRet;
            }
            // This check uses the user's local date, unlike WorkStationTongBu, which uses
            // DateTime.Today.
            if (Convert.ToDateTime(orderInfo.end_time) < Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString()))
            {
                getWorkStationDataRet.code = "-1";
                getWorkStationDataRet.message = "许可有效期已过期！";
                return getWorkStationDataRet;
            }
            try
            {
                var devicesGetShopMachinesDataRet = GetShopMachinesData(shopId, ctx);
                // If the remote side reports zero machines or zero registrations, the local list
                // is uploaded and checked instead; otherwise the remote list is checked as it
                // stands.
                if (devicesGetShopMachinesDataRet.machineCount == 0 || devicesGetShopMachinesDataRet.regCount == 0)
                {
                    var devicesSetShopMachinesDataRet = UploadAllShopMachines(ctx, shopId);
                    if (devicesSetShopMachinesDataRet == null)
                        return getWorkStationDataRet;
                    getWorkStationDataRet = CompareLincenseNumber(ctx, devicesSetShopMachinesDataRet, orderInfo, shopId);
                }
                else
                {
                    getWorkStationDataRet = CompareLincenseNumber(ctx, devicesGetShopMachinesDataRet, orderInfo, shopId);
                }
                // These fields are copied only when no exception occurs, so the -2 result below
                // carries no end_time or fversion.
                getWorkStationDataRet.end_time = orderInfo.end_time;
                getWorkStationDataRet.fversion = orderInfo.fversion;
            }
            catch (Exception ex)
            {
                // Processing continues after this point, but the machine-list filtering below is
                // skipped because code is no longer "1".
                getWorkStationDataRet.code = "-2";
                Logger.Error("POS调用许可接口返回", string.Format("返回code：{0}", getWorkStationDataRet.code));
                getWorkStationDataRet.message = ex.Message;
            }
            // The default "POSYDT" merges the POS and YDT modules; any other value selects the
            // single module whose MODULEID equals lx.
            if (lx == "POSYDT")
            {
                // O2OGROUPNUM now holds the enabled-device count set by CompareLincenseNumber when
                // that ran on this orderInfo.
                OrderInfoDetail queryPosOrderInfoDetail = orderInfo.OrderInfoDetailList.Where(a => a.MODULEID == "POS")?.FirstOrDefault();
                if (queryPosOrderInfoDetail != null)
                {
                    getWorkStationDataRet.licensecount = queryPosOrderInfoDetail.GROUPNUM;
                    getWorkStationDataRet.usedcount = queryPosOrderInfoDetail.O2OGROUPNUM;
                }
                OrderInfoDetail queryYdtOrderInfoDetail = orderInfo.OrderInfoDetailList.Where(a => a.MODULEID == "YDT")?.FirstOrDefault();
                if (queryYdtOrderInfoDetail != null)
                {
                    getWorkStationDataRet.ydtlicensecount = queryYdtOrderInfoDetail.GROUPNUM;
                    getWorkStationDataRet.ydtusedcount = queryYdtOrderInfoDetail.O2OGROUPNUM;
                }
                // After success, only enabled machines (status "0") whose type matches either
                // module's FAPPLICATIONTYPESTR are kept; if neither module exists, the list is
                // cleared.
                if (getWorkStationDataRet.code == "1"
                    && getWorkStationDataRet.shopMachineList != null && getWorkStationDataRet.shopMachineList.Count > 0)
                {
                    if (queryPosOrderInfoDetail != null || queryYdtOrderInfoDetail != null)
                        getWorkStationDataRet.shopMachineList = getWorkStationDataRet.shopMachineList
                            .Where(a => a.status == "0"
                            && ((queryPosOrderInfoDetail != null && queryPosOrderInfoDetail.FAPPLICATIONTYPESTR.Contains(a.machineType))
                            || (queryYdtOrderInfoDetail != null && queryYdtOrderInfoDetail.FAPPLICATIONTYPESTR.Contains(a.machineType)))).ToList();
                    else
                        getWorkStationDataRet.shopMachineList = new List<DeviceDataInfo>();
                }
            }
            else
            {

                // A module with GROUPNUM 0 counts as trial and returns 1001. A missing module is
                // not treated as trial, but its machine list ends up empty.
                OrderInfoDetail queryOrderInfoDetail = orderInfo.OrderInfoDetailList.Where(a => a.MODULEID == lx)?.FirstOrDefault();
                if (queryOrderInfoDetail != null && queryOrderInfoDetail.GROUPNUM == 0)
                {
                    getWorkStationDataRet.code = "1001";
                    getWorkStationDataRet.message = "试用版！";
                    return getWorkStationDataRet;
                }
                // License and used counts are filled only when lx is "POS".
                if (queryOrderInfoDetail != null && lx == "POS")
                {
                    getWorkStationDataRet.licensecount = queryOrderInfoDetail.GROUPNUM;
                    getWorkStationDataRet.usedcount = queryOrderInfoDetail.O2OGROUPNUM;
                }
                if (getWorkStationDataRet.code == "1"
                    && getWorkStationDataRet.shopMachineList != null && getWorkStationDataRet.shopMachineList.Count > 0)
                {
                    if (queryOrderInfoDetail != null)
                        getWorkStationDataRet.shopMachineList = getWorkStationDataRet.shopMachineList
                            .Where(a => a.status == "0" && queryOrderInfoDetail.FAPPLICATIONTYPESTR.Contains(a.machineType)).ToList();
                    else
                        getWorkStationDataRet.shopMachineList = new List<DeviceDataInfo>();
                }
            }

            return getWorkStationDataRet;
        }
        /// <summary>
        /// 比较许可数量，如果模块授权数小于可用数，将最新数据上传到外部
        /// </summary>
        private ShopMachineInfo CompareLincenseNumber(Context ctx, ShopMachineInfo setShopMachineInfo,
            OrderInfo orderInfo, string shopId)
        {
            // Each module's O2OGROUPNUM is recounted from scratch as the number of enabled devices
            // whose machineType matches its FAPPLICATIONTYPESTR. One device can count toward
            // several modules. Example: GROUPNUM 2 with three enabled type-"2" devices gives
            // O2OGROUPNUM 3, so one device is disabled below.
            ShopMachineInfo getWorkStationDataRet = new ShopMachineInfo();
            foreach (var item in orderInfo.OrderInfoDetailList)
            {
                item.O2OGROUPNUM = 0;
                foreach (var device in setShopMachineInfo.shopMachineList)
                {
                    if (device.status == "0" && item.FAPPLICATIONTYPESTR.Contains(device.machineType))
                        item.O2OGROUPNUM += 1;
                }
            }
            List<int> fidList = new List<int>();
            foreach (var item in orderInfo.OrderInfoDetailList)
            {
                if (item.O2OGROUPNUM > item.GROUPNUM)
                {
                    Logger.Error("模块站点数超出", KDObjectConverter.SerializeObject(item));
                    // fidList is shared across modules and collects the FIDs disabled for every
                    // module that is over its limit.
                    this.ForbidShopMachineInfo(ctx, item, ref fidList);
                }
            }
            // With nothing disabled, the list passed in is returned as is.
            if (fidList == null || fidList.Count == 0)
            {
                getWorkStationDataRet = setShopMachineInfo;
            }
            else
            {
                // Only the rows just disabled are reloaded, now with status "1", and uploaded so
                // the remote side learns of them. The remote response to that upload becomes the
                // result.
                var devices = GetDevices(ctx, string.Join<int>(",", fidList));
                if (devices == null || devices.Count == 0)
                {
                    // Returns an empty ShopMachineInfo with no code set, which callers treat as
                    // not successful.
                    return getWorkStationDataRet;
                }
                getWorkStationDataRet = SetShopMachinesData(shopId, ctx, setDeviceList(devices));
            }
            return getWorkStationDataRet;
        }
        /// <summary>
        /// 获取门店机器信息
        /// </summary>
        public ShopMachineInfo GetShopMachinesData(string shopId, Context ctx)
        {
            // Sends reqType getShopMachine. Code "1" is success, code "3" throws a signature
            // error, and any other code throws the remote message.
            ShopMachineInfo getWorkStationDataRet = new ShopMachineInfo();
            getWorkStationDataRet = this.CommonGetData(shopId, ctx, null, "getShopMachine");
            if (getWorkStationDataRet.code == "1")
                return getWorkStationDataRet;
            else if (getWorkStationDataRet.code == "3")
                throw new Exception("API签名错误！");
            else
                throw new Exception(getWorkStationDataRet.message);
        }
        /// <summary>
        /// 当从外部获取不到机器信息时，需要将本地机器信息传到外部
        /// </summary>
        private ShopMachineInfo UploadAllShopMachines(Context ctx, string shopId)
        {

            // Reads approved devices across all organizations; shopId is passed only as a request
            // parameter. If no local devices exist, it falls back to reading the remote list.
            var devices = GetDevices(ctx, "");
            if (devices == null || devices.Count == 0)
            {
                return GetShopMachinesData(shopId, ctx);
            }
            return SetShopMachinesData(shopId, ctx, setDeviceList(devices));
        }
        /// <summary>
        /// Maps device rows to the upload shape. Null text columns become "", a null or empty
        /// application type defaults to "2", and forbid status "A" maps to status "0" (enabled)
        /// while any other value maps to "1".
        /// </summary>
        public List<DeviceDataInfo> setDeviceList(DynamicObjectCollection objCol)
        {
            List<DeviceDataInfo> rets = new List<DeviceDataInfo>();
            if (objCol != null && objCol.Count > 0)
            {
                foreach (var item in objCol)
                {
                    DeviceDataInfo deviceDataInfo = new DeviceDataInfo();
                    deviceDataInfo.shopID = Convert.ToInt32(item["FUSEORGID"]);
                    deviceDataInfo.machineID = item["FDEVICEID"] == null ? "" : item["FDEVICEID"].ToString();
                    deviceDataInfo.machineName = item["FDEVICENAME"] == null ? "" : item["FDEVICENAME"].ToString();
                    deviceDataInfo.machineType = item["FAPPLICATIONTYPE"] == null ? "2" : string.IsNullOrEmpty(item["FAPPLICATIONTYPE"].ToString()) ? "2" : item["FAPPLICATIONTYPE"].ToString();
                    deviceDataInfo.workStationNO = item["FNUMBER"] == null ? "" : item["FNUMBER"].ToString();
                    deviceDataInfo.workStationName = item["FNAME"] == null ? "" : item["FNAME"].ToString();
                    deviceDataInfo.macAddr = item["HOSTMACIP"] == null ? "" : item["HOSTMACIP"].ToString();
                    deviceDataInfo.status = item["FFORBIDSTATUS"].ToString() == "A" ? "0" : "1";
                    rets.Add(deviceDataInfo);
                }
            }
            return rets;
        }
        /// <summary>
        /// An empty argument selects every approved device (FDOCUMENTSTATUS 'C'). Otherwise only
        /// the listed FIDs are selected. The inner join keeps only devices that have a name row in
        /// the user's locale, and rows come newest FID first.
        /// </summary>
        public DynamicObjectCollection GetDevices(Context ctx, string forBidfidStr)
        {
            string sql = "";
            if (string.IsNullOrEmpty(forBidfidStr))
            {
                sql = $@"SELECT a.FID,FUSEORGID,FDEVICEID,FDEVICENAME,FDEVICTYPE,FAPPLICATIONTYPE,FNUMBER,b.FNAME,HOSTMACIP,FFORBIDSTATUS FROM POS_StationMacIP a 
inner join POS_StationMacIP_L b on a.fid=b.fid AND b.FLOCALEID={ctx.UserLocale.LCID}
WHERE FDOCUMENTSTATUS = 'C' ORDER BY a.FID DESC";
            }
            else
            {
                // Each comma-separated piece is trimmed and parsed as an integer; pieces that do
                // not parse are dropped before the IN list is built.
                var safeFidStr = string.Join(",", forBidfidStr.Split(',')
                    .Select(s => { int fid; return int.TryParse(s.Trim(), out fid) ? fid.ToString() : null; })
                    .Where(s => s != null));
                sql = $@"SELECT a.FID,FUSEORGID,FDEVICEID,FDEVICENAME,FDEVICTYPE,FAPPLICATIONTYPE,FNUMBER,b.FNAME,HOSTMACIP,FFORBIDSTATUS FROM POS_StationMacIP a 
inner join POS_StationMacIP_L b on a.fid=b.fid AND b.FLOCALEID={ctx.UserLocale.LCID}
WHERE FDOCUMENTSTATUS = 'C'  AND a.FID in ({safeFidStr}) ORDER BY a.FID DESC";
            }


            var result = DBUtils.ExecuteDynamicObject(ctx, sql);
            return result;
        }
        /// <summary>
        /// 许可证数量少于门店机器数量时，自动停用多出来的机器信息
        /// </summary>
        private void ForbidShopMachineInfo(Context ctx, OrderInfoDetail orderInfoDetail,
            ref List<int> fidList)
        {
            // Picks approved, enabled devices whose FAPPLICATIONTYPE is in the module's
            // FAPPLICATIONTYPE list, newest FID first, so the most recently added devices are the
            // ones disabled.
            string sql = string.Format(@"/*dialect*/ SELECT a.FID FROM POS_StationMacIP a 
                          WHERE FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS = 'A' AND FAPPLICATIONTYPE in ({0}) ORDER BY a.FID DESC", orderInfoDetail.FAPPLICATIONTYPE);
            DynamicObjectCollection devices = DBUtils.ExecuteDynamicObject(ctx, sql);
            // Example: O2OGROUPNUM 5 and GROUPNUM 3 give overCount 2, so the two highest matching
            // FIDs are set to 'B'.
            int overCount = orderInfoDetail.O2OGROUPNUM - orderInfoDetail.GROUPNUM;
            if (overCount > 0)
            {
                string end_time = "";
                foreach (DynamicObject dynamicObject in devices)
                {
                    if (overCount <= 0)
                        break;
                    --overCount;
                    // end_time collects the UPDATE statements, separated by spaces, so they run as
                    // one batch below.
                    end_time = end_time + " " + string.Format("UPDATE POS_StationMacIP SET FFORBIDSTATUS = 'B' WHERE FID = {0:G}", dynamicObject["FID"].ToString());
                    fidList.Add(Convert.ToInt32(dynamicObject["FID"]));
                }
                if (end_time != "")
                    DBUtils.Execute(ctx, end_time);
            }
        }
        /// <summary>
        /// 将客户所有门店机器信息传到外部
        /// </summary>
        public ShopMachineInfo SetShopMachinesData(string shopId, Context ctx, List<DeviceDataInfo> shopMachineList)
        {
            // Same result handling as GetShopMachinesData, but with reqType optShopMachine and the
            // device list attached.
            ShopMachineInfo getWorkStationDataRet = new ShopMachineInfo();
            getWorkStationDataRet = this.CommonGetData(shopId, ctx, shopMachineList, "optShopMachine");
            if (getWorkStationDataRet.code == "1")
                return getWorkStationDataRet;
            else if (getWorkStationDataRet.code == "3")
                throw new Exception("API签名错误！");
            else
                throw new Exception(getWorkStationDataRet.message);
        }
        /// <summary>
        /// 所有POST接口的公共类
        /// </summary>
        private ShopMachineInfo CommonGetData(string shopId, Context ctx, List<DeviceDataInfo> shopMachineList, string mothod)
        {
            // The base URL is resolved again on every request, so each call makes two HTTP round
            // trips.
            var url = GetServiceOpenUrl();
            if (string.IsNullOrEmpty(url))
                throw new Exception("访问O2O餐饮业务子系统服务域名接口出错，请检查O2O平台服务地址配置！");
            var getAddress = "";
            // Avoids a double slash whether or not the base URL ends with one.
            if (url.EndsWith("/"))
            {
                getAddress = string.Format("{0}shopMachine/machine.action", url);
            }
            else
            {
                getAddress = string.Format("{0}/shopMachine/machine.action", url);
            }
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("reqType", mothod);
            // A new GUID per request serves as nonce_str and is also part of the signed string.
            var uid = Guid.NewGuid();
            var nonce_str = uid.ToString();
            parameters.Add("nonce_str", nonce_str);
            //上市环境中写死
            parameters.Add("clientID", "YOUR_CLIENT_ID");
            parameters.Add("clientSecret", "YOUR_CLIENT_SECRET");
            // SN and CD key are both required before anything is sent; either one missing throws
            // with a message that points to the license import page.
            var sn = GetSn(ctx);
            if (string.IsNullOrEmpty(sn))
            {
                throw new Exception("产品序列号为空，请在《门店许可引入》页面维护产品序列号！");
            }
            var cdkey = GetCdkey(ctx);
            if (string.IsNullOrEmpty(cdkey))
            {
                throw new Exception("产品cd_key为空，请在《门店许可引入》页面维护产品cd_key！");
            }
            parameters.Add("clientSN", sn);
            parameters.Add("clientCDKEY", cdkey);
            parameters.Add("shopID", shopId);
            // 按照参数名进行ASCII码表排序
            var d = parameters.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);
            // 排序后拼接
            var values = "";
            foreach (var item in d.Values)
            {
                values += item;
            }
            // 拼接加密字符串 要求加密控制在30秒左右
            // 取值顺序：clientID+clientSN+nonce_str+sortParams+clientSecret+clientCDkey
            var mingwen = $"{"YOUR_CLIENT_ID"}{sn}{nonce_str}{values}{"YOUR_CLIENT_SECRET"}{cdkey}";
            // MD5加密
            var sign = MD5(mingwen);
            // sign and shopMachineList are added after signing, so neither is covered by the
            // signature.
            parameters.Add("sign", sign);
            if (shopMachineList != null)
            {
                // The device list travels as a single JSON-encoded form value.
                parameters.Add("shopMachineList", Newtonsoft.Json.JsonConvert.SerializeObject(shopMachineList));
            }
            var result = Kingdee.BOS.KDHttpUtility.Post.PostGetJson<ShopMachineInfo>(getAddress, parameters, null, null, 30000);
            return result;
        }
        private string MD5(string s)
        {
            char[] HEXES = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8',
                '9', 'A', 'B', 'C', 'D', 'E', 'F'
            };
            // Encoding.ASCII turns any non-ASCII character into '?' before hashing, so such
            // characters in the signed values change the signature.
            MD5 m = new MD5CryptoServiceProvider();
            byte[] inputBytes = Encoding.ASCII.GetBytes(s);
            byte[] hash = m.ComputeHash(inputBytes);
            int len = hash.Length;
            char[] hex = new char[len * 2];
            int j = 0;
            // Each of the 16 hash bytes becomes two uppercase hex digits, high nibble first,
            // giving 32 characters.
            for (int i = 0; i < len; i++)
            {
                byte b = hash[i];
                hex[j++] = HEXES[(b >> 4) & 0xf];
                hex[j++] = HEXES[b & 0xf];
            }
            return new string(hex);
        }
        /// <summary>
        /// 获取sn
        /// </summary>
        private string GetSn(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            // Takes the SN column of whichever row comes back first and trims it; an empty table
            // yields "".
            sb.Append("select * from  t_talnovel_Storesn where fid IS NOT null;");

            var dt = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (dt.Count() > 0)
            {
                return Convert.ToString(dt[0]["SN"]).Trim();
            }

            return "";
        }
        /// <summary>
        /// 获取cd-key
        /// </summary>
        private string GetCdkey(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            // Same lookup as GetSn, but reads the CDKEY column from the cd-key table.
            sb.Append("select * from  t_talnovel_cdkey where fid IS NOT null;");

            var dt = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (dt.Count() > 0)
            {
                return Convert.ToString(dt[0]["CDKEY"]).Trim();
            }

            return "";
        }
    }
}
