/*
 * Runs as a scheduled job that downloads daily takeaway bills for two platforms, coded MT and ELM.
 * It saves the bills and writes a log row for each outcome. For each platform it reads the
 * collection account, fetches that account's shop list, and works out the bill dates from the
 * schedule interval and the account's delay in days. It then downloads and inserts one bill per
 * shop per date, skipping shop/date pairs that already have data. Every outcome becomes a
 * TakeAwayResponseInfo, and Run gathers these from both platforms and writes them in one batch at
 * the end.
 */
using Newtonsoft.Json;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 外卖账单计划任务
    /// </summary>
    public class TakeAwayBillDownloadService : IScheduleService
    {
        /// <summary>
        /// 下载外卖账单执行方法
        /// </summary>
        public void Run(Context ctx, Schedule schedule)
        {
            // GetDate treats ExecuteInterval as a number of days, so any other unit would give a
            // meaningless date range.
            if(schedule.ExecuteIntervalUnit != ExecuteIntervalUnit.Day)
            {
                throw new Exception("计划任务执行间隔单位必须为‘天’，请检查！");
            }
            List<TakeAwayResponseInfo> logList = new List<TakeAwayResponseInfo>();
            // MT runs before ELM. An exception from DownloadMTBill is rethrown, so in that case
            // ELM is not downloaded and no log is saved.
            List<TakeAwayResponseInfo> responseInfoList = DownloadMTBill(ctx, schedule);
            if(responseInfoList != null && responseInfoList.Count > 0)
            {
                logList.AddRange(responseInfoList);
            }
            responseInfoList = DownloadELMBill(ctx, schedule);
            if (responseInfoList != null && responseInfoList.Count > 0)
            {
                logList.AddRange(responseInfoList);
            }
            // Logs are written only here, once, after both platforms finish.
            if (logList != null && logList.Count > 0)
            {
                SaveLog(ctx, logList);
            }
            return;
        }

        /// <summary>
        /// 下载美团账单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schedule"></param>
        /// <returns></returns>
        private List<TakeAwayResponseInfo> DownloadMTBill(Context ctx, Schedule schedule)
        {
            List<TakeAwayResponseInfo> retList = new List<TakeAwayResponseInfo>();
            try
            {
                //获取美团账单设置的收款账号信息
                TakeAwayAccountInfo MTAccInfo = GetTakeAwayAccountInfo(ctx, 80005);
                // Settle type 80005 selects the MT account; with no qualifying account this
                // platform yields a single failure entry.
                if (MTAccInfo == null)
                {
                    // The entry uses org 0 and the current system time as its date, since no shop
                    // or bill date applies.
                    retList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx), "没有设置美团收款账户！", false));                    
                    return retList;
                }

                //获取门店信息
                List<ShopIdRelationEntity> shopInfoList = null;
                // ReturnValue holds error text on failure and the shop list on success, so the
                // cast is only valid in the else branch.
                ResponseInfo shopInfoResult = TakeAwayDownloadServiceHelper.GetShopInfo(ctx, MTAccInfo.FAccountId, BillType.MTBill);
                if (!shopInfoResult.Result)
                {
                    retList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx), "美团获取组织信息错误：" + shopInfoResult.ReturnValue + "！", false));
                    return retList;
                }
                else
                {
                    shopInfoList = (List<ShopIdRelationEntity>)shopInfoResult.ReturnValue;
                }
                //获取日期
                List<DateTime> dateList = GetDate(ctx, schedule, MTAccInfo.FAccIntervalDays);
                foreach (DateTime date in dateList)
                {
                    List<TakeAwayResponseInfo> responseInfo = DownloadMTBillData(ctx, date, MTAccInfo, shopInfoList);
                    if(responseInfo != null && responseInfo.Count > 0)
                    {
                        retList.AddRange(responseInfo);
                    }
                }
                return retList;
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error("TakeAwayBillDownloadService.DownloadMTBill", "美团外卖账单下载", ex);
                // Rethrown after logging, so entries already gathered for this platform are
                // dropped along with the run.
                throw;
            }
        }

        private List<TakeAwayResponseInfo> DownloadMTBillData(Context ctx, DateTime date, TakeAwayAccountInfo accInfo, List<ShopIdRelationEntity> shopInfoList)
        {
            List<TakeAwayResponseInfo> retList = new List<TakeAwayResponseInfo>();
            List<MTBill> MTBillList = new List<MTBill>();
            //美团账单校验
            ResponseInfo ret = null;
            //美团账单下载
            foreach (ShopIdRelationEntity shopInfo in shopInfoList)
            {
                // Clearing keeps AddMTTakeAwayBill from receiving earlier shops' bills again; each
                // call gets only this shop's single bill.
                MTBillList.Clear();//每个门店账单下载前，清空账单列表MTBillList
                // When data already exists for this shop and date, the helper's message is logged
                // with status false and nothing is downloaded. This keeps reruns from inserting
                // the same day twice.
                ret = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(ctx, BillType.MTBill, shopInfo, date.ToString("yyyy-MM-dd"));
                if (ret.Result)
                {
                    retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, (string)ret.ReturnValue, false));
                    continue;
                }
                else
                {
                    // On failure ReturnValue is a message string. On success it is a
                    // List<MTBillEntity>, which the else branch casts.
                    ret = TakeAwayDownloadServiceHelper.DownloadMTTakeAwayBill(ctx, accInfo, shopInfo, date.ToString("yyyy-MM-dd"));
                    if (!ret.Result)
                    {
                        retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, (string)ret.ReturnValue, false));
                        continue;
                    }
                    else
                    {
                        MTBill tmpBill = new MTBill();
                        tmpBill.FOrgID = shopInfo.FOrgId;
                        tmpBill.FDate = Convert.ToDateTime(date);
                        tmpBill.FEntityList = (List<MTBillEntity>)ret.ReturnValue;
                        MTBillList.Add(tmpBill);

                        // The success log reports how many entity rows were downloaded; the
                        // failure log embeds the helper's reason.
                        ret = TakeAwayBillServiceHelper.AddMTTakeAwayBill(ctx, MTBillList);
                        if (ret.Result)
                        {
                            string logMsg = string.Format("美团账单：组织【{0}】日期【{1}】账单下载完成,账单数：{2}！", shopInfo.FOrgName, date.ToString("yyyy-MM-dd"), tmpBill.FEntityList.Count);
                            retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, logMsg, true));
                            continue;
                        }
                        else
                        {
                            string logMsg = string.Format("美团账单：组织【{0}】日期【{1}】账单插入失败！失败原因：{2}", shopInfo.FOrgName, date.ToString("yyyy-MM-dd"), ret.ReturnValue);
                            retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, logMsg, false));
                            continue;
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// 下载饿了么账单数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schedule"></param>
        /// <returns></returns>
        private List<TakeAwayResponseInfo> DownloadELMBill(Context ctx, Schedule schedule)
        {
            List<TakeAwayResponseInfo> retList = new List<TakeAwayResponseInfo>();
            try
            {
                //获取饿了么账单设置的收款账号信息
                TakeAwayAccountInfo ELMAccInfo = GetTakeAwayAccountInfo(ctx, 80006);
                // Settle type 80006 selects the ELM account; the flow then mirrors DownloadMTBill.
                if (ELMAccInfo == null)
                {
                    retList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx), "没有设置饿了么收款账户！", false));
                    return retList;
                }

                //获取门店信息
                List<ShopIdRelationEntity> shopInfoList = null;
                ResponseInfo shopInfoResult = TakeAwayDownloadServiceHelper.GetShopInfo(ctx, ELMAccInfo.FAccountId, BillType.ELMBill);
                if (!shopInfoResult.Result)
                {
                    retList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx), "饿了么获取组织信息错误：" + shopInfoResult.ReturnValue + "！",false));
                    return retList;
                }
                else
                {
                    shopInfoList = (List<ShopIdRelationEntity>)shopInfoResult.ReturnValue;
                }
                //获取日期
                List<DateTime> dateList = GetDate(ctx, schedule, ELMAccInfo.FAccIntervalDays);
                foreach (DateTime date in dateList)
                {
                    List<TakeAwayResponseInfo> responseInfo = DownloadELMBillData(ctx, date, ELMAccInfo, shopInfoList);
                    if (responseInfo != null && responseInfo.Count > 0)
                    {
                        retList.AddRange(responseInfo);
                    }
                }
                return retList;
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error("TakeAwayBillDownloadService.DownloadELMBill", "饿了么外卖账单下载", ex);
                // As with MT, entries already gathered are dropped when the exception is rethrown.
                throw;
            }
        }

        private List<TakeAwayResponseInfo> DownloadELMBillData(Context ctx, DateTime date, TakeAwayAccountInfo accInfo, List<ShopIdRelationEntity> shopInfoList)
        {
            List<TakeAwayResponseInfo> retList = new List<TakeAwayResponseInfo>();
            List<ELMBill> ELMBillList = new List<ELMBill>();
            //饿了么账单校验
            ResponseInfo ret = null;
            //饿了么账单下载
            foreach (ShopIdRelationEntity shopInfo in shopInfoList)
            {
                // Cleared for the same reason as in the MT loop: each insert call must carry only
                // this shop's bill.
                ELMBillList.Clear();//每个门店账单下载前，清空账单列表ELMBillList
                // An existing shop/date is logged as a false entry and skipped.
                ret = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(ctx, BillType.ELMBill, shopInfo, date.ToString("yyyy-MM-dd"));
                if (ret.Result)
                {
                    retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, (string)ret.ReturnValue, false));
                    continue;
                }
                else
                {
                    // On success ReturnValue is a List<ELMBillEntity>; on failure it is the error
                    // text.
                    ret = TakeAwayDownloadServiceHelper.DownloadELMTakeAwayBill(ctx, accInfo, shopInfo, date.ToString("yyyy-MM-dd"));
                    if (!ret.Result)
                    {
                        retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, (string)ret.ReturnValue, false));
                        continue;
                    }
                    else
                    {
                        ELMBill tmpBill = new ELMBill();
                        tmpBill.FOrgID = shopInfo.FOrgId;
                        tmpBill.FDate = Convert.ToDateTime(date);                        
                        tmpBill.FEntityList = (List<ELMBillEntity>)ret.ReturnValue;
                        ELMBillList.Add(tmpBill);

                        // The inserted entity count goes into the success message.
                        ret = TakeAwayBillServiceHelper.AddELMTakeAwayBill(ctx, ELMBillList);
                        if (ret.Result)
                        {
                            string logMsg = string.Format("饿了么账单：组织【{0}】日期【{1}】账单下载完成,账单数：{2}！", shopInfo.FOrgName, date.ToString("yyyy-MM-dd"), tmpBill.FEntityList.Count);
                            retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, logMsg, true));
                            continue;
                        }
                        else
                        {
                            string logMsg = string.Format("饿了么账单：组织【{0}】日期【{1}】账单插入失败！失败原因：{2}", shopInfo.FOrgName, date.ToString("yyyy-MM-dd"), ret.ReturnValue);
                            retList.Add(NewTakeAwayResponseInfo(ctx, shopInfo.FOrgId, date, logMsg, false));
                            continue;
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// 获取设置的收款账户信息
        /// </summary>
        /// <returns></returns>
        private TakeAwayAccountInfo GetTakeAwayAccountInfo(Context ctx, int settleType)
        {
            //加上饿了么根据登录门店账户信息下载账单的需求，账单下载类型中通过BOS用户（FTYPEID=1）登录下载的账单不是由计划任务导入
            string sql =
                string.Format(@"select FID,FACCOUNTIDENTIFICATION,FACCOUNTKEY,FServerUrl,FMCode,FTakeawayUrl,FAccIntervalDays 
            from T_TALNOVEL_CollectionAccount where FDocumentStatus='C' and FForbidStatus='A' and FENABLESCHEDULE = '1' and FSETTLETYPE ={0}
            and (FThirdPlat = '' or FThirdPlat = '1') ", settleType);
            // Only audited, non-forbidden, schedule-enabled accounts of the given settle type
            // count, and FThirdPlat must be empty or '1'.
            var cons = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (cons != null && cons.Count > 0)
            {
                // Only the first matching row is used. FAccIntervalDays must hold an integer, or
                // Convert.ToInt32 throws.
                return new TakeAwayAccountInfo()
                {
                    FAccountId = Convert.ToInt64(cons[0]["FID"].ToString()),
                    FAppID = cons[0]["FACCOUNTIDENTIFICATION"].ToString(),
                    FMD5Key = cons[0]["FACCOUNTKEY"].ToString(),
                    FServerUrl = cons[0]["FServerUrl"].ToString(),
                    FMCode = cons[0]["FMCode"].ToString(),
                    FTakeawayUrl = cons[0]["FTakeawayUrl"].ToString(),
                    FAccIntervalDays = Convert.ToInt32(cons[0]["FAccIntervalDays"].ToString())
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 生成一条外卖账单回调日志
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <param name="message"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private TakeAwayResponseInfo NewTakeAwayResponseInfo(Context ctx, long orgId, DateTime date
            , string message, bool status)
        {
            // FExecuteTime is when the entry was made. FDate is the bill date it concerns, or the
            // current time for account and shop errors.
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
        /// <param name="ctx"></param>
        /// <param name="schedule"></param>
        /// <param name="accInterval">账单下载间隔天数</param>
        /// <returns></returns>
        private List<DateTime> GetDate(Context ctx, Schedule schedule, int accInterval)
        {
            //日期列表
            List<DateTime> dateList = new List<DateTime>();
            //获取任务执行间隔。
            int execInterval = schedule.ExecuteInterval;
            //当前系统日期
            DateTime sysDate = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
            DateTime beginDate, endDate;
            // Range is [now + 1 - acc - exec, now - acc]. With acc = 1 and exec = 3 it runs from 3
            // days back to 1 day back, giving 3 dates; with acc = 2 and exec = 1 it is the single
            // day 2 days back.
            DateTime tmpBeginDate = sysDate.AddDays(1 - accInterval - execInterval);
            // Round-tripping through the short date string drops the time of day, so the dates
            // compare and step as whole days.
            beginDate = Convert.ToDateTime(tmpBeginDate.ToShortDateString());
            DateTime tmpEndDate = sysDate.AddDays(0 - accInterval);
            endDate = Convert.ToDateTime(tmpEndDate.ToShortDateString());
            //计算两个日期之间的天数,开始时间与结束时间都获取数据，所以需要+1。
            int days = (endDate - beginDate).Days;
            //计算的实际天数用于计算时间，在循环中小于计算的的实际天数，所以用<=
            for (int i = 0; i <= days; i++)
            {
                // Each date is midnight of one day from beginDate through endDate inclusive; if
                // endDate were before beginDate the list would be empty.
                dateList.Add(beginDate.AddDays(i));
            }
            return dateList;
        }

        /// <summary>
        /// 保存执行日志
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="logList"></param>
        private void SaveLog(Context ctx, List<TakeAwayResponseInfo> logList)
        {
            IDBService dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
            //获取FIDS
            var fids = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_WMBillDownloadLog", logList.Count).ToList();
            List<string> sqlList = new List<string>();
            for(int i = 0; i < fids.Count; i++)
            {
                // Single quotes are removed because the text goes inside a quoted SQL literal, and
                // the result is capped at 2000 characters.
                string FMessage = (logList[i].FMessage.Replace("'", "").Length >= 2000) ?
                                    logList[i].FMessage.Replace("'", "").Substring(0, 2000) :
                                    logList[i].FMessage.Replace("'", "");
                // The dates are written as quoted literals using their default string form, and
                // the status as 1 or 0.
                string sql = string.Format(
                    " insert into T_TALNOVEL_WMBillDownloadLog(FID, FOrgID, FExecuteTime, FDate, FStatus, FDESCRIPTION) " + 
                    "values ({0}, {1}, '{2}', '{3}', '{4}', '{5}') ", fids[i],logList[i].FOrgID, logList[i].FExecuteTime, 
                    logList[i].FDate, logList[i].FStatus? 1:0, FMessage);
                sqlList.Add(sql);
            }
            // All inserts run together in a single batch call.
            DBUtils.ExecuteBatchWithTime(ctx, sqlList, sqlList.Count, 1800);
            return;
        }

    }
}
