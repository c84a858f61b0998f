/*
 * Keeps the local mobile-ordering license users in step with a remote O2O shop-machine service and
 * decides whether one user may hold a module license. Every remote call goes through
 * CommonGetData: it resolves the base URL with GetServiceOpenUrl, then posts a signed form with
 * reqType getShopMachine to read the device list or optShopMachine to push devices.
 * GetShopMachinesData and SetShopMachinesData throw unless the reply code is "1". Both entry
 * points load the local license order, reject expired licenses, read or upload devices, and call
 * CompareLincenseNumber. That method forbids surplus local users in T_SCM_YddhLincenseUser and
 * pushes them back to the service.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Kingdee.BOS.KDHttpUtility;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Web;
using Kingdee.BOS.App.Data;

using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core;


using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RestSharp;

namespace IxbeNo.DE.Core
{
    public partial class UpdateYddhOrderInformation
    {
        /// <summary>
        /// 获取【食神O2O服务】域名
        /// 注：一定是关账后定时调用，目的确保一定会先同步O2O服务
        /// </summary>
        public string GetServiceOpenUrl()
        {
            // An empty string is the failure result; CommonGetData treats it as a configuration
            // error and throws.
            string _serviceOpenUrl = string.Empty;

            // 填充参数
            try
            {
                // Fixed lookup endpoint; the serviceUrl it returns, not this address, becomes the
                // base for every later shop-machine call.
                string url = "https://o2o-service.example/OpenApi/public/getServiceUrl.action";//先写死默认值，以免初始化报错

                var reqDicLst = new Dictionary<string, string>();
                // The nonce is the local time to the second, so two calls in the same second send
                // the same value.
                reqDicLst.Add("nonce_str", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                reqDicLst.Add("shopTag", "shopMachine");
                reqDicLst.Add("serviceType", "shopMachine");

                // Posts the dictionary as form fields and reads the JSON reply into
                // ApiPublicSerUrl, whose code is compared as a number here, unlike
                // ShopMachineInfo.code, which is compared as the string "1".
                var postResult = Kingdee.BOS.KDHttpUtility.Post.PostGetJson<ApiPublicSerUrl>(url, reqDicLst);

                // Only code 1 is success; any other code logs the service message and keeps the
                // empty result.
                if (postResult.code == 1)
                {
                    _serviceOpenUrl = postResult.serviceUrl;
                }
                else
                {
                    Logger.Error("访问O2O餐饮业务子系统服务域名接口-移动订货", postResult.message);
                }
            }
            catch (Exception ex)
            {
                // Network and parse exceptions are logged and swallowed, so callers only ever see
                // an empty string.
                Logger.Error("访问O2O餐饮业务子系统服务域名接口-移动订货", ex.Message);
            }

            return _serviceOpenUrl;
        }

        /// <summary>
        /// 解析O2O平台许可并实现与O2O平台注册用户的同步
        /// </summary>
        public ShopMachineInfo YddhLincenseUserTongBu(Context ctx, OrderInfo yddOrderInfo = null)
        {
            // With no order passed in, the order is read from the database through
            // GetYddhOrderInfo.
            if (yddOrderInfo == null)
            {
                GetYddhOrderInformation getYddhOrderInformation = new GetYddhOrderInformation();
                yddOrderInfo = getYddhOrderInformation.GetYddhOrderInfo(ctx);
            }

            //如果未引入订单则不调用
            if (yddOrderInfo.VersionIdentification == 0)
                return new ShopMachineInfo();

            //如果许可过期则返回
            if (Convert.ToDateTime(yddOrderInfo.end_time) < Convert.ToDateTime(DateTime.Today.ToShortDateString()))
                throw new Exception("许可有效期已过期,请在移动订货许可引入页面核对许可信息！");


            // Pushes all approved local users, or only reads the remote list when there are none,
            // then reconciles seat counts. A non-"1" reply throws out of UploadAllYddhUserInfo and
            // reaches the caller.
            ShopMachineInfo shopMachineInfo = UploadAllYddhUserInfo(ctx);
            if (shopMachineInfo == null)
                return new ShopMachineInfo();
            else
                return CompareLincenseNumber(ctx, shopMachineInfo, yddOrderInfo);
        }

        /// <summary>
        /// 推送单个用户许可并获取结果
        /// </summary>
        public Apiresult GetYddhlicenseData(Context ctx, string moduleid, int userid)
        {
            // Thin wrapper; the result is exactly that of GetYddhlicense.
            Apiresult model = GetYddhlicense(ctx, moduleid, userid);
            return model;
        }

        /// <summary>
        /// Result codes: 200 licensed, 1001 no license imported, 1002 module licensed with zero
        /// seats, -1 other failures. When a seat is free, the result of CreateYddhUser is returned
        /// as is.
        /// </summary>
        public Apiresult GetYddhlicense(Context ctx, string moduleid, int userid)
        {
            var model = new Apiresult();
            var shopMachineInfo = new ShopMachineInfo();

            //根据userid查询用户名及电话号码
            string sql = string.Format($@"SELECT  u.FPHONE,u.FNAME,u.FUSERID FROM T_SEC_user u 
                                                    WHERE u.FUSERID = {userid}");
            // userid is an int, so only a number is placed into the WHERE clause.
            DynamicObjectCollection ss = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (ss == null || ss.Count == 0)
            {
                model.errcode = -1;
                model.description = "用户不存在！";
                return model;
            }
            // A phone is required because the remote device ID is built from the module id
            // followed by the phone.
            if (ss[0]["FPHONE"] == null || string.IsNullOrWhiteSpace(ss[0]["FPHONE"].ToString()))
            {
                model.errcode = -1;
                model.description = "用户的移动电话不能为空！";
                return model;
            }

            var fphone = ss[0]["FPHONE"].ToString();
            var username = ss[0]["FNAME"].ToString();

            GetYddhOrderInformation getYddhOrderInformation = new GetYddhOrderInformation();
            var yddhOrderInfo = getYddhOrderInformation.GetYddhOrderInfo(ctx);   
 
            // Here only VersionIdentification 1 counts as imported, while YddhLincenseUserTongBu
            // returns early only on 0.
            if (yddhOrderInfo.VersionIdentification != 1)
            {
                model.errcode = 1001;
                model.description = "未引入许可！";
                return model;
            }

            // Compares dates only, against midnight of the user's current date, so a license whose
            // end_time is today still passes.
            if (Convert.ToDateTime(yddhOrderInfo.end_time) < Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString()))
            {
                model.errcode = -1;
                model.description = "许可有效期已过期！";
                return model;
            }
            //获取O2O上指定机构的许可列表
            try
            {
                //获取O2O设备列表，若为空，则推送K3注册账号作为[设备]
                shopMachineInfo = GetShopMachinesData(ctx);
                // If the service has no machines or no registrations, all local users are pushed
                // first so counts are compared against a populated list.
                if (shopMachineInfo.machineCount == 0 || shopMachineInfo.regCount == 0)//新增时的处理
                {
                    ShopMachineInfo k3ShopMachineInfo = UploadAllYddhUserInfo(ctx);
                    shopMachineInfo = CompareLincenseNumber(ctx, k3ShopMachineInfo, yddhOrderInfo);
                }
                else 
                    shopMachineInfo = CompareLincenseNumber(ctx, shopMachineInfo, yddhOrderInfo);
                shopMachineInfo.end_time = yddhOrderInfo.end_time;
                shopMachineInfo.fversion = yddhOrderInfo.fversion;
            }
            catch (Exception e)
            {
                model.errcode = -1;
                // If GetShopMachinesData threw, the logged code is that of the empty object
                // created at the start of the method.
                Logger.Error("移动订货许可接口返回", string.Format("返回code：{0}", shopMachineInfo.code));
                model.description = "食神020异常：" + e.Message;
                return model;
            }
            // CompareLincenseNumber can return an empty ShopMachineInfo when forbidden users
            // cannot be reloaded; that result stops here unless it carries code "1".
            if (shopMachineInfo.code != "1")
            {
                model.errcode = -1;
                model.description = shopMachineInfo.message;
                return model;
            }

            //检查许可情况
            if (shopMachineInfo.shopMachineList != null && shopMachineInfo.shopMachineList.Count > 0)
            {
                // A device matches when its type equals moduleid and its ID is moduleid followed
                // by the phone. For example, module "M" with phone "123" looks for machineID
                // "M123". Status "0" is enabled and "1" forbidden, the mapping setDeviceList uses.
                if (shopMachineInfo.shopMachineList.Where(a => a.status == "0" && moduleid == a.machineType && moduleid + fphone == a.machineID).ToList().Count > 0)
                {
                    model.errcode = 200;
                    model.description = "许可通过";
                }
                else if (shopMachineInfo.shopMachineList.Where(a => a.status == "1" && moduleid == a.machineType && moduleid + fphone == a.machineID).ToList().Count > 0)
                {
                    model.errcode = -1;
                    model.description = "该用户已被禁用，请检查移动订货许可用户列表！";
                }
                else
                {
                    // With no device for this user, registration goes ahead only if
                    // checkAddLincense reports a free seat (errcode 0).
                    model = checkAddLincense(yddhOrderInfo, shopMachineInfo, moduleid);
                    if (model.errcode == 0)
                    {
                        model = CreateYddhUser(ctx, userid, moduleid);
                    }
                }
            }
            else
            {
                // Same seat check as above, for a remote list that came back empty.
                model = checkAddLincense(yddhOrderInfo, shopMachineInfo, moduleid);
                if (model.errcode == 0)
                {
                    model = CreateYddhUser(ctx, userid, moduleid);
                }
            }

            return model;
        }

        /// <summary>
        /// Recounts enabled remote devices per module into O2OGROUPNUM on every order detail, then
        /// judges the requested module. No detail gives -1, zero seats gives 1002, used seats at or
        /// above licensed seats give -1, and otherwise errcode stays 0. Example: GROUPNUM 5 with 5
        /// enabled devices is full; with 4 it returns 0.
        /// </summary>
        private Apiresult checkAddLincense(OrderInfo yddhOrderInfo, ShopMachineInfo shopMachineInfo, string moduleid)
        {
            Apiresult model = new Apiresult { errcode = 0 };

            foreach (var yddhlicense in yddhOrderInfo.OrderInfoDetailList)
            {
                //本系统实际上已注册的模块站点数量,逐一对比子模块站点是否已经超注册

                yddhlicense.O2OGROUPNUM = 0;    //和O2O服务器上的注册站点数比较后,记录有效站点数量
                // Replaces the zero set on the line above with the count of enabled devices of
                // this detail's type.
                yddhlicense.O2OGROUPNUM = shopMachineInfo.shopMachineList.Where(a => a.status == "0" && a.machineType == yddhlicense.FAPPLICATIONTYPE).Count();
            }

            // Only the first detail with the requested type is used.
            OrderInfoDetail yddhlicense1 = yddhOrderInfo.OrderInfoDetailList.Where(a => a.FAPPLICATIONTYPE == moduleid).FirstOrDefault();
            if (yddhlicense1 == null)
            {
                model.errcode = -1;
                model.description = "没有许可,请在移动订货许可引入页面核查许可信息！";
                return model;
            }
            if (yddhlicense1.GROUPNUM == 0)
            {
                model.errcode = 1002;
                model.description = "没有许可,请在移动订货许可引入页面核查许可信息！";
                return model;
            }
            if (yddhlicense1.O2OGROUPNUM >= yddhlicense1.GROUPNUM)
            {
                model.errcode = -1;
                model.description = "注册站点数已满,请在移动订货许可引入页面查看！";
                return model;
            }

            return model;
        }

        /// <summary>
        /// 比较许可的数量，
        /// 注：各模块有效注册站点数超出许可数量时,禁用多余的用户并将其下发给O2O服务
        /// </summary>
        private ShopMachineInfo CompareLincenseNumber(Context ctx, ShopMachineInfo setShopMachineInfo, OrderInfo orderInfo)
        {
            // Returns the input list unchanged when no module is over its seats. Otherwise it
            // returns the service's reply after pushing the newly forbidden users, or an empty
            // object when those users cannot be reloaded.
            ShopMachineInfo model = new ShopMachineInfo();
            // Groups only enabled devices (status "0") by machineType, giving one count per module
            // type.
            var v1 = from p in setShopMachineInfo.shopMachineList
                     where p.status == "0"
                     group p by new
                     {
                         p.machineType,
                     } into g
                     select new
                     {
                         g.Key.machineType,
                         Qty = g.Count()
                     };

            // Details with no enabled device keep 0; the inner loop copies the count of the
            // matching type.
            foreach (OrderInfoDetail item in orderInfo.OrderInfoDetailList)
            {
                item.O2OGROUPNUM = 0;
                foreach (var item1 in v1)
                {
                    if (item.FAPPLICATIONTYPE == item1.machineType)
                        item.O2OGROUPNUM = item1.Qty;
                }
            }

            List<int> fidList = new List<int>();
            foreach (OrderInfoDetail item in orderInfo.OrderInfoDetailList)
            {
                // The test is strictly greater, so a module using exactly its seats is untouched.
                // Example: GROUPNUM 3 with 5 enabled devices forbids 2 users.
                if (item.O2OGROUPNUM > item.GROUPNUM)//有超出许可模块下注册用户,需禁用
                {
                    Logger.Error("移动订货模块站点数超出", KDObjectConverter.SerializeObject(item));
                    ForbidShopMachineInfo(ctx, item, ref fidList);
                }
            }

            if(fidList == null || fidList.Count == 0)
            {
                //没有失效站点需要更新
                model = setShopMachineInfo;
            }
            else
            {
                //超注时，下发已失效账号
                var dynObj = GetDevices(ctx, string.Join(",", fidList));
                // The FIDs were just updated, so an empty reload ends with an empty result instead
                // of a push.
                if (dynObj == null || dynObj.Count == 0)
                {
                    return model;
                }
                else
                    model = SetShopMachinesData(ctx, setDeviceList(dynObj));
            }

            return model;
        }

        /// <summary>
        /// 获取O2O中许可的设备列表
        /// </summary>
        public ShopMachineInfo GetShopMachinesData(Context ctx)
        {
            // Read-only request: no device list is sent.
            ShopMachineInfo model = new ShopMachineInfo();
            model = CommonGetData(ctx, null, "getShopMachine");

            // Code "3" is reported as a signature error; any other code besides "1" throws with
            // the service's own message.
            if (model.code == "1")
                return model;
            else if (model.code == "3")
                throw new Exception("API签名错误！");
            else
                throw new Exception(model.message);
        }

        /// <summary>
        /// 将所有审核的业务员账号通过api下发给O2O预订服务
        /// </summary>
        private ShopMachineInfo UploadAllYddhUserInfo(Context ctx)
        {
            // An empty filter selects every approved user (FDOCUMENTSTATUS 'C'), forbidden ones
            // included, so their status is sent too.
            DynamicObjectCollection dyObj = GetDevices(ctx, "");
            // With nothing to push, the current remote list is read instead.
            if (dyObj == null || dyObj.Count == 0)
                return GetShopMachinesData(ctx);

            return SetShopMachinesData(ctx, setDeviceList(dyObj));
        }

        /// <summary>
        /// Builds one device per row: machineID is license group plus phone, and status is "0" for
        /// FFORBIDSTATUS A and "1" otherwise. Rows without a phone are logged and skipped.
        /// </summary>
        public List<DeviceDataInfo> setDeviceList(DynamicObjectCollection objCol)
        {
            List<DeviceDataInfo> modelLst = new List<DeviceDataInfo>();
            if (objCol != null && objCol.Count > 0)
            {
                foreach (DynamicObject item in objCol)
                {
                    var model = new DeviceDataInfo();
                    string userMobile = item["FPHONE"] == null ? "" : item["FPHONE"].ToString();
                    if (string.IsNullOrEmpty(userMobile))
                    {
                        Logger.Error("移动订货加密-组装数据", "用户电话为空！");
                        continue;
                    }
                    model.machineName = item["FNAME"] == null ? "" : item["FNAME"].ToString();
                    model.machineType = item["FLicenseGroup"] == null ? "" : item["FLicenseGroup"].ToString();
                    model.machineID = string.Format("{0}{1}", (item["FLicenseGroup"]).ToString(), userMobile);
                    model.status = item["FFORBIDSTATUS"].ToString() == "A" ? "0" : "1";
                    modelLst.Add(model);
                }
            }
            return modelLst;
        }

        /// <summary>
        /// An empty argument lists all approved users; otherwise a comma-separated FID list narrows
        /// the query. Rows come newest FID first.
        /// </summary>
        public DynamicObjectCollection GetDevices(Context ctx, string forBidfidStr)
        {
            //从T_SCM_YddhLincenseUser表查询用户信息，将所有的用户名&电话&许可类型从本地k3到食神
            //注：食神需要判断电话是否唯一
            string sql = "";
            if (string.IsNullOrEmpty(forBidfidStr))
            {
                sql = @"SELECT  a.FID,u.FPHONE,u.FNAME,a.FLicenseGroup,a.FFORBIDSTATUS FROM T_SCM_YddhLincenseUser a
                                INNER JOIN T_SEC_user u ON a.FUSERID=u.FUSERID
                                WHERE a.FDOCUMENTSTATUS = 'C' ORDER BY a.FID DESC";
            }
            else
            {
                // Keeps only tokens that parse as integers, so "12, x,7" becomes "12,7" before it
                // goes into the IN clause.
                string safeFidStr = string.Join(",", forBidfidStr.Split(',')
                    .Select(s => s.Trim())
                    .Where(s => { int fid; return int.TryParse(s, out fid); }));
                sql = string.Format(@"SELECT  a.FID,u.FPHONE,u.FNAME,a.FLicenseGroup,a.FFORBIDSTATUS FROM T_SCM_YddhLincenseUser a
                                              INNER JOIN T_SEC_user u ON a.FUSERID=u.FUSERID
                                              WHERE a.FDOCUMENTSTATUS = 'C'  AND a.FID in ({0}) ORDER BY a.FID DESC",safeFidStr);
            }
            DynamicObjectCollection dyObj = DBUtils.ExecuteDynamicObject(ctx, sql);
            return dyObj;
        }

        /// <summary>
        /// 禁用模块许可所属的设备
        /// </summary>
        private void ForbidShopMachineInfo(Context ctx, OrderInfoDetail orderInfoDetail, ref List<int> fidList)
        {
            // Enabled, approved users of this module, newest FID first, so the most recently added
            // users are the first to be forbidden.
            string sql = @"SELECT FID FROM T_SCM_YddhLincenseUser WHERE FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS = 'A' AND FLicenseGroup=@FLicenseGroup ORDER BY FID DESC";
            DynamicObjectCollection dyObj = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@FLicenseGroup", KDDbType.String, orderInfoDetail.FAPPLICATIONTYPE ?? ""));
            
            // Number of surplus registrations still to forbid.
            var y = (orderInfoDetail.O2OGROUPNUM) - orderInfoDetail.GROUPNUM;
            if (y > 0)
            {
                string sql1 = "";
                foreach (DynamicObject v in (DynamicObjectCollection)dyObj)
                {
                    if (y <= 0)
                        break;
                    y--;
                    // Each surplus user adds one UPDATE to a single batch, which runs in one call
                    // after the loop.
                    sql1 = sql1 + " " + string.Format("UPDATE T_SCM_YddhLincenseUser SET FFORBIDSTATUS = 'B' WHERE FID = {0:G}", v["FID"].ToString());
                    // The collected FIDs let CompareLincenseNumber reload just these users and
                    // push their forbidden status.
                    fidList.Add(Convert.ToInt32(v["FID"]));
                }
                if (sql1 != "")
                {
                    DBUtils.Execute(ctx, sql1);
                }
            }
        }

        /// <summary>
        /// 下发设备账号并获取相应的许可
        /// </summary>
        public ShopMachineInfo SetShopMachinesData(Context ctx, List<DeviceDataInfo> shopMachineList)
        {
            ShopMachineInfo model = new ShopMachineInfo();
            // Push request; the device list is sent in the shopMachineList field.
            model = CommonGetData(ctx, shopMachineList, "optShopMachine");

            if (model.code == "1")
                return model;
            else if (model.code == "3")
                throw new Exception("API签名错误！");
            else
                throw new Exception(model.message);
        }

        /// <summary>
        /// 调用远程接口方法
        /// 注：统一接口，reqType参数值需单独不同，入参设备list非必需
        /// </summary>
        /// <param name="shopMachineList">设备微应用账号清单</param>
        /// <param name="mothod">getShopMachine(获取授权模块的账号);optShopMachine("授权账号")</param>
        private ShopMachineInfo CommonGetData(Context ctx, List<DeviceDataInfo> shopMachineList, string mothod)
        {
            // The base URL is resolved again on every call, so each remote operation makes two
            // HTTP requests.
            string baseUrl = GetServiceOpenUrl();
            if (string.IsNullOrEmpty(baseUrl))
                throw new Exception("访问O2O餐饮业务子系统服务域名接口出错，请检查O2O平台服务地址配置！");

            string url = "";
            // Prevents a doubled slash when the service URL already ends with one.
            if (baseUrl.EndsWith("/"))
            {
                url = string.Format("{0}shopMachine/machine.action", baseUrl);
            }
            else
            {
                url = string.Format("{0}/shopMachine/machine.action", baseUrl);
            }

            Dictionary<string, string> reqDicLst = new Dictionary<string, string>();
            reqDicLst.Add("reqType", mothod);
            string noncestr = Guid.NewGuid().ToString();
            reqDicLst.Add("nonce_str", noncestr);
            reqDicLst.Add("clientID", "YOUR_CLIENT_ID");
            reqDicLst.Add("clientSecret", "YOUR_CLIENT_SECRET");

            GetYddhOrderInformation getYddhOrderInformation = new GetYddhOrderInformation();
            var snCdkey = getYddhOrderInformation.GetSnCdkey(ctx);
            reqDicLst.Add("authType", "YDDH");
            reqDicLst.Add("clientSN", snCdkey.sn);
            reqDicLst.Add("clientCDKEY", snCdkey.cdkey);

            //循环排序后生成md5
            var oderDic = reqDicLst.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);

            var valueStr = ""; //值拼接
            foreach (var item in oderDic.Values)
                valueStr = valueStr + item;

            // The signed string is client id, SN, nonce, the joined sorted values, secret, then
            // CDKEY, in that order, because the format places index 5 third.
            string md5Str = MD5(string.Format("{0}{1}{2}{5}{3}{4}", "YOUR_CLIENT_ID", snCdkey.sn, noncestr, "YOUR_CLIENT_SECRET", snCdkey.cdkey, valueStr));

            reqDicLst.Add("sign", md5Str);
            if (shopMachineList != null)
                reqDicLst.Add("shopMachineList", JsonConvert.SerializeObject(shopMachineList));

            // The reply is returned unchecked; GetShopMachinesData and SetShopMachinesData inspect
            // its code.
            var postResult = Kingdee.BOS.KDHttpUtility.Post.PostGetJson<ShopMachineInfo>(url, reqDicLst);

            return postResult;
        }

        #region 私有方法

        /// <summary>
        /// Returns uppercase hex of the MD5 of the ASCII bytes of s; characters outside ASCII are
        /// encoded as '?' before hashing.
        /// </summary>
        private string MD5(string s)
        {
            char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                             'A', 'B', 'C', 'D', 'E', 'F'};

            System.Security.Cryptography.MD5 md = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] btInput = System.Text.Encoding.ASCII.GetBytes(s);
            byte[] md5Data = md.ComputeHash(btInput);

            // 把密文转换成十六进制的字符串形式
            int k = md5Data.Length;
            char[] str = new char[k * 2];
            int q = 0;
            for (int i = 0; i < k; i++)
            {
                byte b = md5Data[i];
                // High nibble first, then low, so byte 0x3C becomes "3C".
                str[q++] = hexDigits[(int)(b >> 4 & 0xf)];
                str[q++] = hexDigits[(int)(b & 0xf)];
            }
            return new string(str);
        }

        /// <summary>
        /// Loads form metadata, creates an import bill view by type name at runtime, and
        /// initializes it with an ADDNEW open parameter.
        /// </summary>
        private IBillView CreateView(Context cxt, string formid)
        {
            FormMetadata meta = MetaDataServiceHelper.Load(cxt, formid, true) as FormMetadata;
            Form form = meta.BusinessInfo.GetForm();
            Type t = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService view = (IDynamicFormViewService)Activator.CreateInstance(t);
            BillOpenParameter openParam = CreateOpenParameter(cxt, meta);
            var formViewService = form.GetFormServiceProvider(false);
            view.Initialize(openParam, formViewService);
            return view as IBillView;
        }

        /// <summary>
        /// 构建单据打开参数
        /// </summary>
        private BillOpenParameter CreateOpenParameter(Context cxt, FormMetadata meta)
        {
            Form form = meta.BusinessInfo.GetForm();
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = cxt;
            openParam.ServiceName = form.FormServiceName;
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            openParam.Status = OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";

            // Plug-ins are created once, stored on the parameter, and each receives PreOpenForm
            // before the view is initialized with this parameter.
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            openParam.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(cxt, openParam);
            foreach (var plug in plugs)
            {
                plug.PreOpenForm(args);
            }

            return openParam;
        }
        #endregion
    }
}
