/*
 * A scheduled job that downloads takeaway orders for the Meituan and Eleme settle types, one store
 * and one day at a time, and inserts them as bills. For accounts of third-party type "2", it then
 * builds store takeaway income entries and food sales lists for each business date, and finally
 * writes every outcome to the download log table. Run drives the flow: DownloadOrder reads the
 * collection account and shop list for each platform, GetDate turns the account's order offset and
 * the schedule interval into dates, and DownloadOrderData checks, downloads and inserts per shop.
 * Business failures become TakeAwayResponseInfo entries rather than exceptions, so one shop or
 * date failing leaves the others running.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Implements the platform's scheduled-service contract; the scheduler calls Run and passes the
    /// schedule whose interval GetDate reads as a number of days.
    /// </summary>
    public class TakeAwayOrderDownloadService : IScheduleService
    {
        #region 计划任务执行
        public void Run(Context ctx, Kingdee.BOS.Core.Schedule schedule)
        {
            // GetDate treats ExecuteInterval as a day count, so any other unit would produce a
            // wrong date range; the run stops here instead.
            if (schedule.ExecuteIntervalUnit != ExecuteIntervalUnit.Day)
            {
                throw new Exception("计划任务执行间隔单位必须为‘天’，请检查");
            }
            List<TakeAwayResponseInfo> resultList = new List<TakeAwayResponseInfo>();

            // 80005 and 80006 are matched against FSETTLETYPE in the collection account table and
            // are paired with Meituan and Eleme here; the same two values are reused for the
            // income and sales-list step below.
            List<TakeAwayResponseInfo> meituanInfoList = DownloadOrder(ctx, schedule, BillType.Meituan, 80005);
            if (meituanInfoList != null && meituanInfoList.Count > 0)
            {
                resultList.AddRange(meituanInfoList);
            }

            List<TakeAwayResponseInfo> elemeInfoList = DownloadOrder(ctx, schedule, BillType.Eleme, 80006);
            if (elemeInfoList != null && elemeInfoList.Count > 0)
            {
                resultList.AddRange(elemeInfoList);
            }

            #region 生成销售清单、门店外卖入账
            // Income entries and food sales lists are built once per business date for all stores
            // and both platforms, after both platforms' orders are downloaded. Their outcomes are
            // logged with org id 0.
            List<DateTime> recordDateList = new List<DateTime>();
            // The accounts are queried again here, and only those of third-party type "2" add
            // dates; if both qualify, their date lists are concatenated and may overlap.
            foreach (int accSettleType in new int[] { 80005, 80006 })
            {
                TakeAwayAccountInfo accInfo = GetTakeAwayAccountInfo(ctx, accSettleType);
                if (accInfo != null && accInfo.FThirdPlat == "2")
                {
                    recordDateList.AddRange(GetDate(ctx, schedule, accInfo.FAccIntervalDays));
                }
            }
            // Grouping by calendar day keeps the first DateTime of each day, time of day included.
            // For example, offsets 1 and 2 with a schedule interval of 1 give yesterday and the
            // day before, while two accounts with the same offset collapse to one date.
            foreach (DateTime date in recordDateList.GroupBy(d => d.Date).Select(g => g.First()))
            {
                // 门店外卖入账
                ResponseInfo response = TakeoutOrderToTakeoutRecorded(ctx, date);
                // ReturnValue is cast to string. The helpers below replace it with a message on
                // success, and on failure it is assumed to already be a string.
                resultList.Add(NewTakeAwayResponseInfo(ctx, 0, date, (string)response.ReturnValue, response.Result));

                // 外卖生成订单
                response = TakeoutOrderToFoodSaleBill(ctx, date);
                resultList.Add(NewTakeAwayResponseInfo(ctx, 0, date, (string)response.ReturnValue, response.Result));
            }
            #endregion

            // resultList is never null; the count check only skips the database call when no shop,
            // date or account produced an entry.
            if (resultList != null && resultList.Count > 0)
            {
                SaveLog(ctx, resultList);
            }
        }
        #endregion

        #region 订单下载
        private List<TakeAwayResponseInfo> DownloadOrder(Context ctx, Kingdee.BOS.Core.Schedule schedule, BillType billType, int settleType)
        {
            List<TakeAwayResponseInfo> resultList = new List<TakeAwayResponseInfo>();
            // 单据类型名称
            string planName = billType == BillType.Meituan ? "美团" : "饿了么";

            // An unexpected exception is logged under the platform name and rethrown, which ends
            // Run before SaveLog, so entries already gathered in this run are not stored.
            try
            {
                #region 验证
                // 校验外卖是否有开通
                TakeAwayAccountInfo accInfo = GetTakeAwayAccountInfo(ctx, settleType);
                // With no audited, unforbidden, schedule-enabled account for the settle type, a
                // single failure entry with org 0 and the current time as its date is returned,
                // and nothing is downloaded.
                if (accInfo == null)
                {
                    resultList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx),
                        string.Format("没有设置{0}收款账户！", planName), false));
                    return resultList;
                }

                // 获取所有组织的外卖门店与美团/饿了么APP门店厂信息，以供后续任务调用
                List<ShopIdRelationEntity> shopInfoList = null;
                ResponseInfo respinse = null;
                // On success ReturnValue holds the list of store-to-platform shop mappings that is
                // cast below; on failure it is treated as the error text.
                respinse = TakeAwayDownloadServiceHelper.GetShopInfo(ctx, accInfo.FAccountId, billType);
                if (!respinse.Result)
                {
                    resultList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx),
                        string.Format("{0}获取组织信息错误：{1}！", planName, respinse.ReturnValue), false));
                    return resultList;
                }
                shopInfoList = (List<ShopIdRelationEntity>)respinse.ReturnValue;
                #endregion

                // Each date in the range is processed for every shop, and the per-day entries are
                // appended in date order.
                List<DateTime> dateList = GetDate(ctx, schedule, accInfo.FAccIntervalDays);
                foreach (var date in dateList)
                {
                    List<TakeAwayResponseInfo> dailyOrderInfoList = DownloadOrderData(ctx, date, billType, accInfo, shopInfoList);

                    if (dailyOrderInfoList != null && dailyOrderInfoList.Count > 0)
                    {
                        resultList.AddRange(dailyOrderInfoList);
                    }
                }

                return resultList;
            }
            catch (Exception ex)
            {
                Logger.Error("TakeAwayOrderDownloadService", string.Format("{0}外卖订单下载", planName), ex);
                throw;
            }
        }

        /// <summary>
        /// 订单下载逻辑（日/门店）
        /// </summary>
        private List<TakeAwayResponseInfo> DownloadOrderData(Context ctx, DateTime date, BillType billType,
            TakeAwayAccountInfo accInfo, List<ShopIdRelationEntity> shopInfoList)
        {
            List<TakeAwayResponseInfo> resultList = new List<TakeAwayResponseInfo>();
            ResponseInfo response = null;
            // 单据类型名称
            string category = billType == BillType.Meituan ? "美团订单" : "饿了么订单";

            // An empty shop list yields an empty result, so nothing is logged for this platform
            // apart from the account and shop checks above.
            foreach (ShopIdRelationEntity shopInfo in shopInfoList)
            {
                // 判断是否已经有订单下载
                response = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(ctx, billType, shopInfo, date.ToString("yyyy-MM-dd"));
                if (response.Result)
                {
                    // 有订单下载
                    string message = string.Format("{0}：{1}", category, response.ReturnValue);
                    resultList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, message));
                    continue;
                }

                // An empty or "1" type uses the platform download, which returns
                // List<TakeAwayOrder>; "2" uses the own-takeout download, which returns
                // List<TakeoutOrder>. For any other value neither call runs, so response still
                // holds the existence check's false result and that message is logged.
                if (string.IsNullOrWhiteSpace(accInfo.FThirdPlat) || accInfo.FThirdPlat == "1")
                {
                    #region 外卖平台订单下载
                    response = TakeAwayDownloadServiceHelper.DownloadTakeAwayOrder(ctx, billType, accInfo, shopInfo, date.ToString("yyyy-MM-dd"));
                    #endregion
                }
                else if (accInfo.FThirdPlat == "2")
                {
                    #region 自有外卖订单下载
                    response = TakeAwayDownloadServiceHelper.DownloadTakeoutOrder(ctx, billType, accInfo, shopInfo, date.ToString("yyyy-MM-dd"));
                    #endregion
                }

                if (!response.Result)
                {
                    // 获取订单失败
                    string message = string.Format("{0}：{1}", category, response.ReturnValue);
                    resultList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, message));
                    continue;
                }

                #region 写订单
                // 下载即插入
                int orderCount = 0;
                // These branches must mirror the download branches above, because the cast of
                // ReturnValue depends on which download call produced it.
                if (string.IsNullOrWhiteSpace(accInfo.FThirdPlat) || accInfo.FThirdPlat == "1")
                {
                    #region 外卖平台订单
                    List<TakeAwayOrder> takeAwayOrderList = (List<TakeAwayOrder>)response.ReturnValue;
                    if (billType == BillType.Meituan)
                    {
                        response = TakeAwayBillServiceHelper.AddMTTakeAwayOrderForCXJ(ctx, takeAwayOrderList);
                    }
                    else if (billType == BillType.Eleme)
                    {
                        response = TakeAwayBillServiceHelper.AddELMTakeAwayOrderForCXJ(ctx, takeAwayOrderList);
                    }
                    // orderCount is the number of downloaded orders and is only reported in the
                    // success message.
                    orderCount = takeAwayOrderList.Count;
                    #endregion
                }
                else if (accInfo.FThirdPlat == "2")
                {
                    #region 自有外卖订单
                    List<TakeoutOrder> takeoutOrderList = (List<TakeoutOrder>)response.ReturnValue;
                    if (billType == BillType.Meituan)
                    {
                        response = TakeAwayBillServiceHelper.AddMTTakeAwayOrderForZL(ctx, takeoutOrderList);
                    }
                    else if (billType == BillType.Eleme)
                    {
                        response = TakeAwayBillServiceHelper.AddELMTakeAwayOrderForZL(ctx, takeoutOrderList);
                    }
                    orderCount = takeoutOrderList.Count;
                    #endregion
                }

                // response now holds the insert result, not the download result.
                if (response.Result)
                {
                    #region 单据成功
                    string message = string.Format("{0}：组织【{1}】日期【{2}】订单下载完成,单数：{3}！",
                        category, shopInfo.FOrgName, date.ToString("yyyy-MM-dd"), orderCount);
                    resultList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, message, true));
                    #endregion
                }
                else
                {
                    #region 单据失败
                    string message = string.Format("{0}：组织【{1}】日期【{2}】外卖订单插入失败！失败原因：{3}",
                        category, shopInfo.FOrgName, date.ToString("yyyy-MM-dd"), response.ReturnValue);
                    resultList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, message));
                    #endregion
                }
                #endregion
            }

            return resultList;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 获取外卖账户
        /// </summary>
        private TakeAwayAccountInfo GetTakeAwayAccountInfo(Context ctx, int settleType)
        {
            // 获取外卖平台账户信息
            string strSql = $@"select FID,FACCOUNTIDENTIFICATION,FACCOUNTKEY,FServerUrl,FMCode,FTakeawayUrl,FOrderIntervalDays,FThirdPlat 
            from T_TALNOVEL_CollectionAccount where FDocumentStatus='C' and FForbidStatus='A' and FENABLESCHEDULE = '1' and FSETTLETYPE ={settleType}";
            // Only the first matching row is read if several accounts share the settle type.
            Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection objs = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, strSql);
            if (objs != null && objs.Count > 0)
            {
                // FOrderIntervalDays becomes FAccIntervalDays, the day offset GetDate subtracts
                // from now; FThirdPlat selects the download path and whether income entries are
                // built.
                return new TakeAwayAccountInfo()
                {
                    FAccountId = Convert.ToInt64(objs[0]["FID"].ToString()),
                    FAppID = objs[0]["FACCOUNTIDENTIFICATION"].ToString(),
                    FMD5Key = objs[0]["FACCOUNTKEY"].ToString(),
                    FServerUrl = objs[0]["FServerUrl"].ToString(),
                    FMCode = objs[0]["FMCode"].ToString(),
                    FTakeawayUrl = objs[0]["FTakeawayUrl"].ToString(),
                    FAccIntervalDays = Convert.ToInt32(objs[0]["FOrderIntervalDays"].ToString()), // 订单隔日获取
                    FThirdPlat = objs[0]["FThirdPlat"].ToString(), //第三方类型
                };
            }
            return null;
        }

        /// <summary>
        /// 新建外卖日志
        /// </summary>
        private TakeAwayResponseInfo NewTakeAwayResponseInfo(Context ctx, long orgId, DateTime date, string message, bool status = false)
        {
            // FExecuteTime is the server time when the entry is created; status defaults to false,
            // so entries built without it are counted as failures or skips.
            return new TakeAwayResponseInfo()
            {
                FOrgID = orgId,
                FExecuteTime = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx),
                FDate = date,
                FStatus = status,
                FMessage = message
            };
        }

        /// <summary>
        /// 获取日期
        /// </summary>
        private List<DateTime> GetDate(Context ctx, Kingdee.BOS.Core.Schedule schedule, int accInterval)
        {
            List<DateTime> dateList = new List<DateTime>();
            int scInterval = schedule.ExecuteInterval;
            DateTime now = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);

            // 1.隔日获取外卖平台账户信息（订单间隔天数：1表示昨天、2表示前天、3表示大前天、0表示今天）
            // 2.获取外卖计划任务间隔天数，重新采集可能遗漏的订单
            DateTime startDate = now.AddDays(1 - accInterval - scInterval);
            // Example: now is the 10th, offset 1, schedule interval 3, so start is the 7th, end is
            // the 9th, days is 2, and the 7th, 8th and 9th are returned. Each date keeps now's
            // time of day. A schedule interval of 0 puts start after end, days becomes -1, and the
            // list is empty.
            DateTime endDate = now.AddDays(-accInterval);
            int days = (endDate - startDate).Days;

            // 遍历日期
            for (int i = 0; i <= days; i++)
            {
                dateList.Add(startDate.AddDays(i));
            }

            return dateList;
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        private void SaveLog(Context ctx, List<TakeAwayResponseInfo> logList)
        {
            IDBService dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
            // One sequence id is reserved per entry, so ids and logList have the same length and
            // share an index.
            List<long> ids = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_WMOrderDownloadLog", logList.Count).ToList();
            List<string> sqlList = new List<string>();

            for (int j = 0; j < ids.Count; j++)
            {
                // Values are interpolated into SQL text, so single quotes are removed from the
                // message and it is cut to 2000 characters. The dates use DateTime.ToString under
                // the current culture, and the status is written as '1' or '0'.
                string message = logList[j].FMessage.Replace("'", "");
                if (message.Length > 2000)
                {
                    message = message.Substring(0, 2000);
                }
                string sql = 
                    $@" insert into T_TALNOVEL_WMOrderDownloadLog(FID, FOrgID, FExecuteTime, FDate, FStatus, FDESCRIPTION) values ({ids[j]}, {logList[j].FOrgID}, '{logList[j].FExecuteTime}', '{logList[j].FDate}', '{(logList[j].FStatus ? 1 : 0)}', '{message}') ";
                sqlList.Add(sql);
            }

            // 1800：指定批处理超时时间
            Kingdee.BOS.App.Data.DBUtils.ExecuteBatchWithTime(ctx, sqlList, sqlList.Count, 1800);
        }

        /// <summary>
        /// 外卖订单生成门店外卖入账信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="date" >查询外卖订单数据的营业日期，精度天</param>
        /// <returns></returns>
        private ResponseInfo TakeoutOrderToTakeoutRecorded(Context ctx, DateTime date)
        {
            ResponseInfo response;

            // 1、检查是否存在入账单据
            response = TakeAwayDownloadServiceHelper.IsExistTakeoutRecordedData(ctx, date.ToString("yyyy-MM-dd"));
            // A true Result means income entries already exist for that date; it is turned into a
            // failure carrying the helper's message, so entries are never generated twice for one
            // date.
            if (response.Result)
            {
                response.Result = false;
                response.ReturnValue = response.ReturnValue;
                return response;
            }

            // 2、提取外卖订单
            response = TakeAwayDownloadServiceHelper.GetTakeoutOrder(ctx, date);
            // On success ReturnValue is the DynamicObjectCollection of takeout orders for the
            // date, which is passed straight to the income-entry builder.
            if (!response.Result)
            {
                response.Result = false;
                response.ReturnValue = response.ReturnValue;
                return response;
            }

            // 3、生成入账单
            response = TakeAwayBillServiceHelper.AddTakeoutRecorded(ctx, (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)response.ReturnValue);
            if (response.Result)
            {
                response.Result = true;
                // Success replaces ReturnValue with a message string, which Run then casts to
                // string.
                response.ReturnValue = $"营业日期【{date.ToString("yyyy-MM-dd")}】的外卖订单生成门店外卖入账信息成功！";
                return response;
            }
            else
            {
                response.Result = false;
                // On failure the helper's ReturnValue is wrapped into the reason text, so Run
                // always receives a string from this branch.
                response.ReturnValue = $"营业日期【{date.ToString("yyyy-MM-dd")}】的外卖订单生成门店外卖入账信息失败！原因：{response.ReturnValue}！";
                return response;
            }
        }

        /// <summary>
        /// 外卖订单生成食品销售清单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="date">查询外卖订单数据的营业日期，精度天</param>
        /// <returns></returns>
        private ResponseInfo TakeoutOrderToFoodSaleBill(Context ctx, DateTime date)
        {
            // The helper receives the full DateTime from Run, including the time of day kept by
            // GetDate.
            ResponseInfo response = FoodSalesBillServiceHelper.CreateFoodSalesBillFromTakeoutOrder(ctx, date);

            if (response.Result)
            {
                response.Result = true;
                response.ReturnValue = $"营业日期【{date.ToString("yyyy-MM-dd")}】的外卖订单生成食品销售清单成功！";
            }
            else
            {
                response.Result = false;
                // On failure the helper's own ReturnValue is passed through unchanged, and Run
                // casts it to string for the log entry.
                response.ReturnValue = response.ReturnValue;
            }
            return response;
        }
        #endregion
    }
}
