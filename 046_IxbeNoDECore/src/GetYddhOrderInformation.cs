/*
 * Builds the mobile-ordering license result for the current context. It reads the serial and CDKEY
 * from the local table and returns a trial result when either is blank; otherwise it asks
 * GetOrderInformation for the cloud order and, on success, rewrites the local license cache and
 * the per-group counts. When the reply carries errcode -1, it uses the cached row instead, as long
 * as the cache end date has not passed. Every path then goes through one step that merges detail
 * rows by MODULEID. Dates, versions and counts pass through EncryptHelper.TcpEncode on write and
 * TcpDecode on read, so the two must stay paired.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.KDHttpUtility;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Core
{
    [Description("取平台（金蝶云、云平台）移动订货订单信息")]
    public class GetYddhOrderInformation
    {
        /// <summary>
        /// 取平台订单信息
        /// </summary>
        /// <param name="context">当前登录上下文</param>
        /// <returns></returns>
        public OrderInfo GetYddhOrderInfo(Context context)
        {
            // This object is kept only on the trial path; the else branch replaces it with the one
            // returned from the cloud call, so values set here don't carry over there.
            OrderInfo oderInfo = new OrderInfo();
            oderInfo.VersionIdentification = 0;
            var snCdkey = GetSnCdkey(context);
            // A blank serial or a blank CDKEY is enough to give the trial result; GetSnCdkey
            // returns empty strings when no row exists, so a fresh install lands here.
            if (string.IsNullOrEmpty(snCdkey.sn) || string.IsNullOrEmpty(snCdkey.cdkey))
            {
                TrialLincenseSetData(context, oderInfo, "当前版本为试用版！");
                
            }
            else
            {
                GetOrderInformation gy = new GetOrderInformation();
                // The result's errcode picks the branch below: 0 means a usable cloud reply, -1
                // means the cache may be used, and any other code, such as 11020, clears the dates
                // and details.
                oderInfo = gy.getCloudPlatformOrder(context, snCdkey.sn, snCdkey.cdkey, true);
                if (oderInfo.errcode == 0)
                {
                    // Set only on this branch and the valid-cache branch; on the other paths it
                    // stays whatever the returned object holds.
                    oderInfo.VersionIdentification = 1;
                    //更新本地订单信息
                    StringBuilder stb = new StringBuilder();
                    // All rows are deleted before the insert, so the table keeps a single row and
                    // the cache branch can read it as sqlDt[0].
                    stb.Append("delete  from  t_SCM_YddhLisence;");
                    // CACHEENDTIME is the user's current date plus seven days; for example a reply
                    // on the 3rd stores the 10th, which the cache branch accepts through the 10th
                    // and rejects from the 11th.
                    stb.Append(
                        @"INSERT  INTO t_SCM_YddhLisence (Fid,SN,FMODIFYDATE,CDKEY,ENDTIME,CACHEENDTIME,FVERSION,FVERSIONCODE) VALUES(NEWID(),@SN,
                GETDATE(),@CDKEY,@ENDTIME,@CACHEENDTIME,@FVERSION,@FVERSIONCODE);");
                    List<SqlParam> sqlParam = new List<SqlParam>
                    {
                        new SqlParam("@SN", KDDbType.String, snCdkey.sn),
                        new SqlParam("@CDKEY", KDDbType.String, snCdkey.cdkey),
                        new SqlParam("@ENDTIME", KDDbType.String, EncryptHelper.TcpEncode(oderInfo.end_time)),
                        new SqlParam("@FVERSIONCODE", KDDbType.String, EncryptHelper.TcpEncode(oderInfo.fversioncode)),
                        new SqlParam("@FVERSION", KDDbType.String, EncryptHelper.TcpEncode(oderInfo.fversion)),
                        new SqlParam("@CACHEENDTIME", KDDbType.String,
                            EncryptHelper.TcpEncode(TimeServiceHelper.GetUserDateTime(context).AddDays(7).ToShortDateString()))
                    };
                    // The index gives each update its own parameter names, @GROUPNUM0/@GROUPCODE0,
                    // @GROUPNUM1/@GROUPCODE1 and so on, so all statements can share one parameter
                    // list in a single batch.
                    int index = 0;
                    foreach (var item in oderInfo.OrderInfoDetailList)
                    {
                        // Only existing map rows are updated; a GROUPCODE with no row in
                        // t_SCM_YddhMapLisence changes nothing, and no row is added for it.
                        stb.Append(string.Format(
                            "update  t_SCM_YddhMapLisence  set  GROUPNUM=@GROUPNUM{0} where GROUPCODE=@GROUPCODE{0};", index));
                        sqlParam.Add(new SqlParam("@GROUPNUM" + index, KDDbType.String, EncryptHelper.TcpEncode(item.GROUPNUM.ToString())));
                        sqlParam.Add(new SqlParam("@GROUPCODE" + index, KDDbType.String, item.GROUPCODE));
                        index++;
                    }

                    // The delete, the insert and every update go to the database in this one call,
                    // in the order they were appended.
                    DBUtils.Execute(context, stb.ToString(), sqlParam);
                }
                else if (oderInfo.errcode == -1)
                {
                    string sql = "select * from t_SCM_YddhLisence";
                    DynamicObjectCollection sqlDt =
                        DBUtils.ExecuteDynamicObject(context, sql);
                    // Both dates are reduced to short-date text before comparison, so only the
                    // calendar day counts and the cache stays valid for the whole of its end day.
                    if (sqlDt != null && sqlDt.Count() > 0
                        && Convert.ToDateTime(EncryptHelper.TcpDecode(sqlDt[0]["CACHEENDTIME"].ToString()))
                        >= Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(context).ToShortDateString()))
                    {
                        // The cached row makes the result count as licensed even though the cloud
                        // call failed.
                        oderInfo.VersionIdentification = 1;
                        //读取本地订单信息
                        oderInfo.end_time = EncryptHelper.TcpDecode(sqlDt[0]["ENDTIME"].ToString());
                        oderInfo.fversion = EncryptHelper.TcpDecode(sqlDt[0]["FVERSION"].ToString());
                        oderInfo.fversioncode = EncryptHelper.TcpDecode(sqlDt[0]["FVERSIONCODE"].ToString());
                        // GROUPNUM values come from the map table as last written on a successful
                        // reply, decoded by GetOrderInfoDetailList.
                        List<OrderInfoDetail> orderInfoDetailList = GetOrderInfoDetailList(context);
                        oderInfo.OrderInfoDetailList = orderInfoDetailList;
                        // Reset to 0 so callers see the cached result exactly like a live one.
                        oderInfo.errcode = 0;
                    }
                    else
                    {
                        // An expired or missing cache leaves errcode at -1 with a blank end date
                        // and no detail rows.
                        oderInfo.end_time = "";
                        oderInfo.OrderInfoDetailList = new List<OrderInfoDetail>();
                    }
                }
                else
                {
                    oderInfo.end_time = "";
                    oderInfo.OrderInfoDetailList = new List<OrderInfoDetail>();
                }
                
            }

            //机构汇总，取最大授权数；单据类型拼接
            List<OrderInfoDetail> newOrderInfoDetailList = new List<OrderInfoDetail>();
            // Skipped when the list is null or empty, so the result keeps whatever list it already
            // had.
            if (oderInfo.OrderInfoDetailList != null && oderInfo.OrderInfoDetailList.Count() > 0)
            {
                // Rows with the same MODULEID merge into one; for example module M with GROUPNUM 3
                // and 5 gives a single M row with 8.
                var query = from p in oderInfo.OrderInfoDetailList
                            group p by new
                            {
                                MODULEID = p.MODULEID
                            }
                    into g
                            select new
                            {
                                MODULEID = g.Key.MODULEID,
                                FAPPLICATIONTYPE = g.Select(c => c.FAPPLICATIONTYPE).First(),
                                GROUPNUM = g.Sum(c => c.GROUPNUM)
                            };
                foreach (var item in query)
                {
                    var orderInfoDetailList = new OrderInfoDetail();
                    orderInfoDetailList.MODULEID = item.MODULEID;
                    orderInfoDetailList.FAPPLICATIONTYPE = item.FAPPLICATIONTYPE;
                    orderInfoDetailList.GROUPNUM = item.GROUPNUM;
                    newOrderInfoDetailList.Add(orderInfoDetailList);
                }

                // The merged rows carry no GROUPCODE, so callers of this method can't match a row
                // back to a group.
                oderInfo.OrderInfoDetailList = newOrderInfoDetailList;
            }

            return oderInfo;
        }

        /// <summary>
        /// Marks the result as a trial: errcode 1, version flag 0, a fixed end time and every
        /// mapped module with a count of 0.
        /// </summary>
        private void TrialLincenseSetData(Context context, OrderInfo oderInfo, string msg)
        {
            oderInfo.errcode = 1;
            oderInfo.VersionIdentification = 0;
            oderInfo.end_time = "1970-01-01 00:00:00";
            List<OrderInfoDetail> orderInfoDetailList =
                GetOrderInfoDetailList(context, true);
            oderInfo.description = msg;
            oderInfo.OrderInfoDetailList = orderInfoDetailList;
        }

        /// <summary>
        /// 得到订单机构信息
        /// </summary>
        /// <returns></returns>
        private List<OrderInfoDetail> GetOrderInfoDetailList(Context ctx, bool groupnumzero=false)
        {
            // Turns every row of t_SCM_YddhMapLisence into a detail; with groupnumzero true each
            // count is 0, otherwise the stored value is decoded.
            List<OrderInfoDetail> orderInfoDetailList = new List<OrderInfoDetail>();
            string sql = "SELECT MODULEID,GROUPCODE,FAPPLICATIONTYPE,GROUPNUM FROM t_SCM_YddhMapLisence;";
            DynamicObjectCollection groupDyj = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (var g in groupDyj)
            {
                var orderInfoDetail = new OrderInfoDetail();
                orderInfoDetail.MODULEID = g["MODULEID"].ToString();
                orderInfoDetail.GROUPCODE = g["GROUPCODE"].ToString();
                // A null application type becomes an empty string, so the grouping step never sees
                // null there.
                orderInfoDetail.FAPPLICATIONTYPE = g["FAPPLICATIONTYPE"] == null ? "" : g["FAPPLICATIONTYPE"].ToString();
                if (!groupnumzero)
                {
                    // A stored literal "0" means zero and is not decoded; any other value must
                    // decode to integer text, or Convert.ToInt32 throws a FormatException.
                    orderInfoDetail.GROUPNUM = g["GROUPNUM"].ToString() == "0" ? 0 : Convert.ToInt32(EncryptHelper.TcpDecode(g["GROUPNUM"].ToString()));
                }
                else
                {
                    orderInfoDetail.GROUPNUM = 0;
                }
                orderInfoDetailList.Add(orderInfoDetail);
            }
            return orderInfoDetailList;
        }

        /// <summary>
        /// 云平台请求订单信息
        /// </summary>
        /// <param name="ctx">当前登录上下文</param>
        /// <param name="snCdkey">序列号和cdkey</param>
        /// <returns></returns>
        private OrderInfo getCloudPlatformOrder(Context ctx, YddhSnCdkey snCdkey)
        {
            // The defaults describe a failed call, errcode -1, so every early return and the catch
            // block report failure unless the success branch overwrites them.
            OrderInfo oderInfo = new OrderInfo();
            oderInfo.VersionIdentification = 0;
            oderInfo.errcode = -1;
            oderInfo.description = "云平台接口返回异常";
            try
            {
                String client_id = "YOUR_CLIENT_ID";
                String client_secret = "YOUR_CLIENT_SECRET";
                // Builds the request from the configured open API base address with the client
                // credentials, serial and CDKEY as query parameters, inserted without URL
                // encoding.
                String url = string.Format(@"{0}kdproduct/eat/info?client_id={1}&client_secret={2}&sn={3}&cd_key={4}",
                    KDConfiguration.Current.MCloudOpenAPI, client_id, client_secret, snCdkey.sn,
                    snCdkey.cdkey);
                // The client secret is masked in the logged URL.
                Logger.Error("访问云平台许可接口url", url.Replace(client_secret, "******"));

                Apiresult api = Kingdee.BOS.KDHttpUtility.Get.GetJson<Apiresult>(url);
                // 11020 gets its own code and message, so GetYddhOrderInfo does not take it as a
                // cue to use the cache.
                if (api.errcode == 11020)
                {
                    oderInfo.errcode = 11020;
                    oderInfo.description = "产品已注销或已删除";
                    return oderInfo;
                }
                else if (api.errcode != 0 || api.data == null)
                {
                    // Any other nonzero code, a null errcode or a missing data block returns the
                    // -1 defaults.
                    return oderInfo;
                }
                else
                {
                    oderInfo.end_time = api.data.end_time;
                    oderInfo.fversioncode = api.data.product_sales_code;
                    // The match is case-sensitive, so "CY" does not take this branch.
                    if (api.data.flicensename.Contains("cy"))
                    {
                        oderInfo.fversion = api.data.flicensename;
                    }
                    else
                    {
                        oderInfo.fversion = api.data.fversion;
                    }
                    // With no group data the method falls through to the final return with errcode
                    // still -1, even though the end time and versions were already copied.
                    if (api.data.group_data != null && api.data.group_data.Count() > 0)
                    {
                        //得到云平台订单信息
                        List<OrderInfoDetail> orderInfoDetailList = GetOrderInfoDetailList(ctx, true);
                        // Map rows start at 0 and are set only when a remote icm_gnum equals their
                        // GROUPCODE; unmatched local rows stay 0 and unmatched remote entries are
                        // ignored.
                        foreach (var item in api.data.group_data)
                        {
                            foreach (var detai in orderInfoDetailList)
                            {
                                if (detai.GROUPCODE == item.icm_gnum)
                                {
                                    // The break stops at the first matching row, so a duplicate
                                    // GROUPCODE in the map table keeps 0 on its later rows.
                                    detai.GROUPNUM = int.Parse(item.group_num);
                                    break;
                                }
                            }
                        }

                        oderInfo.OrderInfoDetailList = orderInfoDetailList;
                        oderInfo.errcode = 0;
                        oderInfo.description = "成功";
                        return oderInfo;
                    }
                }
            }
            catch (Exception e)
            {
                // Network, JSON, null-field and int.Parse errors all end here; errcode stays -1
                // and only the message changes.
                oderInfo.description = "获取许可失败，请在‘移动订货许可引入’页面核对序列号、CDKEY信息！";
                Logger.Error("访问云平台许可接口", e.Message);
            }

            return oderInfo;
        }

        /// <summary>
        /// 取序列号和CDKEY
        /// </summary>
        /// <returns></returns>
        public YddhSnCdkey GetSnCdkey(Context ctx)
        {
            // Only the first row is used, and values are trimmed so stray spaces don't count as
            // content for the blank check in GetYddhOrderInfo.
            var snCdkey = new YddhSnCdkey();
            StringBuilder stb = new System.Text.StringBuilder();
            stb.Append(@"select SN,cdkey from  T_SCM_YddhSnCdkey where fid IS NOT null;");
            DynamicObjectCollection shebeiDyj = DBUtils.ExecuteDynamicObject(ctx, stb.ToString());
            // An empty result gives empty strings rather than null, so callers can test both
            // fields with string.IsNullOrEmpty.
            if (shebeiDyj.Count() > 0)
            {
                snCdkey.sn = Convert.ToString(shebeiDyj[0]["SN"]).Trim();
                snCdkey.cdkey = Convert.ToString(shebeiDyj[0]["cdkey"]).Trim();
            }
            else
            {
                snCdkey.sn = "";
                snCdkey.cdkey = "";
            }

            return snCdkey;
        }
    }
}
