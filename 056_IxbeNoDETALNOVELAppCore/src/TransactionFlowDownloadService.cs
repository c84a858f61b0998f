/*
 * Downloads WeChat and Alipay bill statements from an O2O service for each collection account and
 * bill date, saves them, and builds a status entry for each handled entry. DownloadBillData picks
 * the bill kind from the settlement type name. LoadDataMethod finds the account's service address
 * and fetches the bill page by page. SeparateByOrgid then splits the rows among the account's
 * organizations, skipping those that IsExist reports as already downloaded. The resulting lists
 * are saved through WeChatOriginalBillServiceHelper, and the stored row count is reported.
 * Outcomes are appended through SetAccountTransInfoList to one result list, shared by reference
 * with the helpers, which DownloadBillData returns to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Core;
using Kingdee.BOS.KDHttpUtility;
using System.Security.Cryptography;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 交易流水下载服务
    /// </summary>
    public class TransactionFlowDownloadService : ITransactionFlowDownloadService
    {
        /// <summary>
        /// 下载交易流水账单数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="accountTransDateList">交易流水（收款账户）</param>
        public List<AccountTransInfo> DownloadBillData(Context ctx, List<AccountTransInfo> accountTransDateList)
        {
            // Shared result list; LoadDataMethod and SeparateByOrgid add their own failure entries
            // to it through the ref parameter.
            List<AccountTransInfo> returnAccountTransInfoList = new List<AccountTransInfo>();
            foreach (var item in accountTransDateList)
            {
                // Account ID used to filter the stored-row count queries after a successful save.
                int paymetAccountId = item.FAccountID;

                string jsfslb = string.Empty;

                // Short-date text in the same form IsExist uses, compared with FDATE in the count
                // queries below.
                var billDate = item.FDate.ToShortDateString();
                // The bill kind comes only from the settlement type name containing the Chinese
                // name of WeChat or Alipay; any other type gets a failure entry and no download.
                if (item.FSETTLETYPENAME.Contains("微信"))
                {
                    jsfslb = "WeixinBill";
                }
                else if (item.FSETTLETYPENAME.Contains("支付宝"))
                {
                    jsfslb = "AliBill";
                }
                else
                {
                    this.SetAccountTransInfoList(item, "收款账户的结算方式不是微信、支付宝，请核对！", false, ref returnAccountTransInfoList);
                    continue;
                }

                // A null or empty result means the date was already handled inside LoadDataMethod
                // or SeparateByOrgid, in most cases with a failure entry, so nothing more is done
                // here.
                var tempList = LoadDataMethod(ctx, jsfslb, item, ref  returnAccountTransInfoList);
                if (tempList != null && tempList.Count > 0)
                {
                    var responseInfo = new ResponseInfo() { Result = true };
                    // Every list in tempList carries the reqType stamped in LoadDataMethod, so the
                    // first list decides the save path.
                    switch (tempList[0].reqType.ToUpper())
                    {
                        case "WEIXINBILL":
                            try
                            {
                                responseInfo = WeChatOriginalBillServiceHelper.AddWeixinBill(ctx, tempList);
                            }
                            catch (Exception)
                            {
                                // Any exception from the save is recorded as the data already
                                // existing, and the loop moves on to the next entry.
                                this.SetAccountTransInfoList(item, "数据已存在!", false, ref returnAccountTransInfoList);
                                continue;
                            }
                            if (responseInfo.Result)
                            {
                                // The count covers every stored detail row for this account and
                                // bill date across all organizations, including rows saved by
                                // earlier runs, not just this download.
                                var sql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_WeChatOriginalList  a\r\ninner join T_TALNOVEL_WeChatOriginalListEntity  b on a.fid= b.fid WHERE FPAYMENTACCOUNT={0} AND FDATE='{1}' ", paymetAccountId, billDate);
                                var tempInt = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                                this.SetAccountTransInfoList(item, string.Format("下载微信{0}条！", tempInt), true, ref returnAccountTransInfoList);
                            }
                            else
                            {
                                // On a failed save, the service's ReturnValue text becomes the
                                // failure remark.
                                this.SetAccountTransInfoList(item, responseInfo.ReturnValue.ToString(), false, ref returnAccountTransInfoList);
                            }
                            break;
                        case "ALIBILL":
                            try
                            {
                                responseInfo = WeChatOriginalBillServiceHelper.AddAliBill(ctx, tempList);
                            }
                            catch (Exception)
                            {
                                this.SetAccountTransInfoList(item, "数据已存在!", false, ref returnAccountTransInfoList);
                                continue;
                            }
                            if (responseInfo.Result)
                            {
                                // Same count as the WeChat branch, taken over the Alipay header
                                // and entry tables.
                                var sql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_AlipayOriginalList a\r\ninner join T_TALNOVEL_AlipayOriginalListEntity b on a.fid=b.fid WHERE FPAYMENTACCOUNT={0} AND FDATE='{1}' ", paymetAccountId, billDate);
                                var tempInt = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                                this.SetAccountTransInfoList(item, string.Format("下载支付宝{0}条！", tempInt), true, ref returnAccountTransInfoList);
                            }
                            else
                            {
                                this.SetAccountTransInfoList(item, responseInfo.ReturnValue.ToString(), false, ref returnAccountTransInfoList);
                            }
                            break;
                    }

                }
            }

            return returnAccountTransInfoList;
        }

        /// <summary>
        /// 设置交易流水下载状态
        /// </summary>
        /// <param name="item">交易流水信息（收款账户）</param>
        /// <param name="fremark">备注</param>
        /// <param name="successStatus">成功状态</param>
        private void SetAccountTransInfoList(AccountTransInfo item, string fremark, bool successStatus, ref List<AccountTransInfo> returnAccountTransInfoList)
        {
            // Copies the identifying fields of the input entry and adds the new status and remark;
            // the settlement type name is not carried over.
            AccountTransInfo accountTransInfo = new AccountTransInfo()
            {
                FAccountID = item.FAccountID,
                FACCOUNTIDENTIFICATION = item.FACCOUNTIDENTIFICATION,
                FACCOUNTKEY = item.FACCOUNTKEY,
                FACCOUNTNAME = item.FACCOUNTNAME,
                FDate = item.FDate,
                FExecuteTime = item.FExecuteTime,
                FSETTLETYPEID = item.FSETTLETYPEID,
                SuccessStatus = successStatus,
                FRemark = fremark
            };
            returnAccountTransInfoList.Add(accountTransInfo);
        }

        /// <summary>
        /// 调用O2O接口获取支付单据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="jsfslb">结算方式类别</param>
        /// <param name="accountTransInfo">交易流水信息（收款账户）</param>
        /// <returns></returns>
        private List<PayWaterEntity> LoadDataMethod(Context ctx, string jsfslb, AccountTransInfo accountTransInfo, ref List<AccountTransInfo> returnAccountTransInfoList)
        {
            string reqType = jsfslb;
            string deviceInfo = accountTransInfo.FACCOUNTIDENTIFICATION;
            // A fresh GUID nonce for each call, reused for every page of this bill date.
            string nonceString = Guid.NewGuid().ToString();
            string shopDay = accountTransInfo.FDate.ToString("yyyy-MM-dd");
            int pageno = 1;
            // Fixed product ID sent in the URL and also included in the signature.
            string productId = "2002";
            string queryId = accountTransInfo.FACCOUNTKEY;
            // The signature is the uppercase hex MD5 of these fields joined in this order, with
            // device info and nonce appearing twice; the account key queryId goes only into the
            // hash, never into the URL.
            string MD5Code = this.MD5(deviceInfo + nonceString + shopDay + deviceInfo + nonceString + pageno + productId + reqType + queryId);
            string combinationUrl = string.Empty;
            try
            {
                // Asks the address service for the billing host by shop tag, which is the account
                // identification; failures are only logged, so a stored address can still be used
                // below.
                string strSerUrl = string.Format("http://o2o-service.example/OpenApi/public/getServiceUrl.action?nonce_str={0}&shopTag={1}&serviceType=account", DateTime.Now.ToString("yyyyMMddHHmmss"), deviceInfo);
                ApiPublicSerUrl apiPublicSerUrl = Get.GetJson<ApiPublicSerUrl>(strSerUrl);
                if (apiPublicSerUrl.code == 1)
                {
                    combinationUrl = apiPublicSerUrl.serviceUrl;
                }
                else
                {
                    Logger.Error("访问O2O餐饮业务子系统服务域名接口", apiPublicSerUrl.message);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("访问O2O餐饮业务子系统服务域名接口", ex.Message);
            }
            //保存账户中配置的服务地址
            if (!string.IsNullOrEmpty(combinationUrl))
            {
                // A newly found address is saved on the account, so later runs can fall back on it
                // when the lookup fails.
                string strsql = string.Format("UPDATE T_TALNOVEL_CollectionAccount SET FBILLSERVICEURL='{0}' WHERE FID={1}", combinationUrl.Replace("'", "''"), accountTransInfo.FAccountID);
                DBUtils.Execute(ctx, strsql);
            }

            // The address is always read back from the account row, giving the fresh one after a
            // successful lookup and the last saved one otherwise.
            string urlSql = string.Format("SELECT FBILLSERVICEURL FROM T_TALNOVEL_CollectionAccount WHERE FID={0}", accountTransInfo.FAccountID);
            var urlResult = DBUtils.ExecuteDynamicObject(ctx, urlSql);
            if (urlResult.Count() > 0)
            {
                combinationUrl = urlResult[0]["FBILLSERVICEURL"] == null ? string.Empty : urlResult[0]["FBILLSERVICEURL"].ToString();
            }
            // Without any address the date fails with a message asking the user to contact the
            // administrator.
            if (string.IsNullOrEmpty(combinationUrl))
            {
                this.SetAccountTransInfoList(accountTransInfo, "O2O维护的服务器拉账地址有误,请联系管理员！", false, ref returnAccountTransInfoList);
                return null;
            }

            string url = string.Empty;
            // The two forms differ only in the path separator, so a stored address that ends with
            // '/' does not produce a double slash.
            if (combinationUrl.EndsWith("/"))
            {
                //格式+参数
                url = string.Format("{7}down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}",
                        reqType, deviceInfo, nonceString, shopDay, pageno, productId, MD5Code, combinationUrl);
            }
            else
            {
                //格式+参数
                url = string.Format("{7}/down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}",
                        reqType, deviceInfo, nonceString, shopDay, pageno, productId, MD5Code, combinationUrl);
            }
            try
            {
                //调用服务端方法完成服务调用
                var list = Get.GetJson<PayWaterEntity>(url);
                // Stamps the response with the bill kind, settlement type, account and date, which
                // SeparateByOrgid, IsExist and the save helpers read later.
                list.reqType = jsfslb;
                list.jsfsid = accountTransInfo.FSETTLETYPEID;
                list.aymentAccountId = accountTransInfo.FAccountID;
                list.billdate = shopDay;
                int dataSumCount = list.dataSumCount;
                // The response code is compared as the string "1"; any other code records the
                // service message as the failure remark.
                if (list.code == "1")
                {
                    int dataCount = list.datacount;
                    // Pages are fetched until the summed datacount reaches dataSumCount; e.g. 250
                    // rows at 100 per page takes pages 2 and 3 (100+100+50). A page that reports
                    // datacount 0 while still short of the total ends the paging.
                    while (dataCount < dataSumCount)
                    {
                        pageno++;
                        // The signature is recomputed for each page because pageno is part of the
                        // hashed text.
                        MD5Code = this.MD5(deviceInfo + nonceString + shopDay + deviceInfo + nonceString + pageno + productId + reqType + queryId);
                        url = string.Format("{7}/down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}", reqType, deviceInfo, nonceString, shopDay, pageno, productId, MD5Code, combinationUrl);
                        var nextPage = Get.GetJson<PayWaterEntity>(url);
                        if (nextPage.code == "1")
                        {
                            if (nextPage.datacount <= 0)
                            {
                                break;
                            }
                            dataCount = dataCount + nextPage.datacount;
                            list.payDataList.AddRange(nextPage.payDataList);
                        }
                        else
                        {
                            // A failing page aborts the whole date, and the rows of pages already
                            // merged are dropped.
                            this.SetAccountTransInfoList(accountTransInfo, nextPage.message, false, ref returnAccountTransInfoList);
                            return null;
                        }
                    }
                    // After paging, an empty detail list means there is nothing to save, and the
                    // date fails with a request to check the account and date.
                    if (list.payDataList == null || list.payDataList.Count == 0)
                    {
                        this.SetAccountTransInfoList(accountTransInfo, "账单明细为空，请核对账户、日期！", false, ref returnAccountTransInfoList);
                        return null;
                    }
                    // Splitting by organization may itself add a failure entry and return null,
                    // which is passed straight up.
                    List<PayWaterEntity> payWaterEntityList = SeparateByOrgid(ctx, list, jsfslb, accountTransInfo, ref returnAccountTransInfoList);
                    if (payWaterEntityList == null)
                    {
                        return null;
                    }
                    return payWaterEntityList;
                }
                else
                {
                    this.SetAccountTransInfoList(accountTransInfo, list.message, false, ref returnAccountTransInfoList);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the requests or from parsing are logged, and their message
                // becomes the failure remark.
                Logger.Error("访问O2O支付对账接口", ex.Message);
                this.SetAccountTransInfoList(accountTransInfo, ex.Message, false, ref returnAccountTransInfoList);
            }
            return null;
        }

        /// <summary>
        /// 根据区分门店的条件设置分组
        /// </summary>
        /// <param name="payWaterEntityResult">账单数据</param>
        /// <param name="jsfslb">结算方式类别</param>
        /// <param name="accountTransInfo">交易流水信息（收款账户）</param>
        /// <returns></returns>
        private List<PayWaterEntity> SeparateByOrgid(Context ctx, PayWaterEntity payWaterEntityResult, string jsfslb, AccountTransInfo accountTransInfo, ref List<AccountTransInfo> returnAccountTransInfoList)
        {
            List<PayWaterEntity> returnlist = new List<PayWaterEntity>();
            // Reads the account's entry rows, keeping one row per organization through ROW_NUMBER
            // partitioned by FORGID, and only for an account with document status 'C' and forbid
            // status 'A'; missing match settings come back as empty strings through ISNULL.
            string sql = $@"/*dialect*/ SELECT * FROM (SELECT ROW_NUMBER() OVER (PARTITION BY b.FORGID ORDER BY FORGID DESC) NewIndex,b.FORGID,a.FID,ISNULL(b.FOriginalBillFiled,'') FFIELDID,ISNULL(b.FDISTINGUISH,'') FDISTINGUISH,ISNULL(b.FDISTINGUISHCONDITION,'') FDISTINGUISHCONDITION FROM T_TALNOVEL_CollectionAccount a
                   LEFT JOIN T_TALNOVEL_CollectionAccountEntry b ON a.FID=b.FID WHERE a.fdocumentstatus='C' AND a.fforbidstatus='A' and a.fid = {accountTransInfo.FAccountID}) T WHERE T.NewIndex=1;";
            var dynamicResult = DBUtils.ExecuteDynamicObject(ctx, sql);
            bool exitstNodeDown = false;
            if (dynamicResult.Count() > 0)
            {
                // With a single organization no filtering is done, and the whole bill goes to that
                // organization unless IsExist finds it already downloaded for this date.
                if (dynamicResult.Count() == 1)
                {
                    int orgId = Convert.ToInt32(dynamicResult[0]["FORGID"].ToString());
                    if (IsExist(ctx, orgId, Convert.ToDateTime(payWaterEntityResult.billdate), jsfslb, payWaterEntityResult.aymentAccountId))
                    {
                        this.SetAccountTransInfoList(accountTransInfo, "重复下载，请核对数据！", false, ref returnAccountTransInfoList);
                        return null;
                    }
                    // The bill's own PayWaterEntity is reused and tagged with the organization
                    // instead of being copied.
                    payWaterEntityResult.forgid = orgId;
                    returnlist.Add(payWaterEntityResult);
                }
                else
                {
                    // jsfslbInt only selects which field-mapping switch below applies.
                    int jsfslbInt = 0;
                    switch (jsfslb.ToUpper())
                    {
                        case "WEIXINBILL":
                            jsfslbInt = 1;
                            break;
                        case "ALIBILL":
                            jsfslbInt = 5;
                            break;
                        default:
                            this.SetAccountTransInfoList(accountTransInfo, "收款信息结算方式类别出错，请核对！", false, ref returnAccountTransInfoList);
                            return null;
                    }

                    // Each organization filters the full downloaded row list independently.
                    foreach (var row in dynamicResult)
                    {
                        int orgId = Convert.ToInt32(row["FORGID"].ToString());
                        //判断当前门店是否下载过
                        if (IsExist(ctx, orgId, Convert.ToDateTime(payWaterEntityResult.billdate), jsfslb, payWaterEntityResult.aymentAccountId))
                        {
                            exitstNodeDown = true;
                            continue;
                        }
                        // One organization without a configured field fails the whole account and
                        // date, even if other organizations matched.
                        if (row["FFIELDID"] != null && !string.IsNullOrEmpty(row["FFIELDID"].ToString()))
                        {
                            // Each organization gets a new PayWaterEntity that carries the
                            // parent's header values and only the rows that match it.
                            var temppayWaterEntityResult = new PayWaterEntity();
                            List<PayWaterEntityItem> payDtatItems = new List<PayWaterEntityItem>();
                            temppayWaterEntityResult.reqType = payWaterEntityResult.reqType;
                            temppayWaterEntityResult.billdate = payWaterEntityResult.billdate;
                            temppayWaterEntityResult.aymentAccountId = payWaterEntityResult.aymentAccountId;
                            temppayWaterEntityResult.jsfsid = payWaterEntityResult.jsfsid;
                            temppayWaterEntityResult.forgid = orgId;

                            List<PayWaterDztj> payListTemp = new List<PayWaterDztj>();
                            string propertiesValues = string.Empty;
                            //微信支付账单
                            if (jsfslbInt == 1)
                            {
                                // Maps the configured bill field to the PayWaterEntityItem
                                // property read by reflection below; an unknown field fails the
                                // account and date.
                                switch (row["FFIELDID"].ToString().ToUpper())
                                {
                                    case "FMERCHANTORDERNO":
                                        propertiesValues = "FOut_trade_no";
                                        break;
                                    case "FGOODSNAME":
                                        propertiesValues = "FFoodName";
                                        break;
                                    case "FDEVICENUMBER":
                                        propertiesValues = "FDeviceID";
                                        break;
                                    case "FUSERLOGO":
                                        propertiesValues = "FOperator";
                                        break;
                                    case "FWECHATORDERNUMBER":
                                        propertiesValues = "FTrade_no";
                                        break;
                                    case "FMERCHANTREFUNDNO":
                                        propertiesValues = "FReOut_trade_no";
                                        break;
                                    case "FWECHATREFUNDNO":
                                        propertiesValues = "FReTrade_no";
                                        break;
                                    default:
                                        this.SetAccountTransInfoList(accountTransInfo, "未找到区分门店条件设置的字段，请检查！", false, ref returnAccountTransInfoList);
                                        return null;
                                }
                            }
                            //支付宝账单
                            if (jsfslbInt == 5)
                            {
                                // The Alipay mapping differs from WeChat's; e.g. FSTORECODE reads
                                // FDeviceID and FREQUESTNO reads FReTrade_no.
                                switch (row["FFIELDID"].ToString().ToUpper())
                                {
                                    case "FMERCHANTORDERNO":
                                        propertiesValues = "FOut_trade_no";
                                        break;
                                    case "FGOODSNAME":
                                        propertiesValues = "FFoodName";
                                        break;
                                    case "FALIORDERNUMBER":
                                        propertiesValues = "FTrade_no";
                                        break;
                                    case "FSTORECODE":
                                        propertiesValues = "FDeviceID";
                                        break;
                                    case "FOPERATOR":
                                        propertiesValues = "FOperator";
                                        break;
                                    case "FREQUESTNO":
                                        propertiesValues = "FReTrade_no";
                                        break;
                                    default:
                                        this.SetAccountTransInfoList(accountTransInfo, "未找到区分门店条件设置的字段，请检查！", false, ref returnAccountTransInfoList);
                                        return null;
                                }
                            }
                            //微信、支付宝的区分门店条件只能为字符字段
                            string filed = propertiesValues;
                            // dzfs holds the match mode, dzzd the property name and dztj the text
                            // to compare against.
                            PayWaterDztj payWaterDztj = new PayWaterDztj()
                            {
                                dzfs = row["FDISTINGUISH"].ToString(),
                                dzzd = filed,
                                dztj = row["FDISTINGUISHCONDITION"].ToString()
                            };
                            payListTemp.Add(payWaterDztj);
                            if (payListTemp.Count == 0)
                            {
                                this.SetAccountTransInfoList(accountTransInfo, "未配置区分门店条件上设置，请核对！", false, ref returnAccountTransInfoList);
                                return null;
                            }
                            //筛选门店数据
                            foreach (var bRow in payWaterEntityResult.payDataList)
                            {
                                // v counts failed conditions for this row.
                                var v = 0;
                                foreach (var sRow in payListTemp)
                                {
                                    // A null property value counts as a failure and ends the
                                    // checks for this row.
                                    if (bRow.GetType().GetProperty(sRow.dzzd).GetValue(bRow, null) == null)
                                    {
                                        v++;
                                        break;
                                    }
                                    switch (sRow.dzfs)
                                    {
                                        case "1"://以等于条件开头
                                            // The comparisons use the default string methods, so
                                            // they are case-sensitive; e.g. mode 1 with condition
                                            // "A01" keeps a row whose value is "A01-778" and drops
                                            // "a01-778".
                                            if (bRow.GetType().GetProperty(sRow.dzzd).GetValue(bRow, null).ToString().StartsWith(sRow.dztj) == false)
                                            {
                                                v++;
                                            }
                                            break;
                                        case "2"://以等于条件结尾
                                            if (bRow.GetType().GetProperty(sRow.dzzd).GetValue(bRow, null).ToString().EndsWith(sRow.dztj) == false)
                                            {
                                                v++;
                                            }
                                            break;
                                        case "3"://包含
                                            if (bRow.GetType().GetProperty(sRow.dzzd).GetValue(bRow, null).ToString().Contains(sRow.dztj) == false)
                                            {
                                                v++;
                                            }
                                            break;
                                        case "4"://等于
                                            // Mode 4 needs the whole text to be identical, so
                                            // "A01" does not match "A01-778".
                                            if (bRow.GetType().GetProperty(sRow.dzzd).GetValue(bRow, null).ToString() != sRow.dztj)
                                            {
                                                v++;
                                            }
                                            break;
                                        default:
                                            return null;
                                    }
                                }
                                // Only rows that pass every condition are kept, and a row that
                                // matches several organizations' conditions is added to each of
                                // them.
                                if (v == 0)
                                {
                                    payDtatItems.Add(bRow);
                                    continue;
                                }
                            }

                            // An organization with no matching rows adds no list.
                            if (payDtatItems.Count > 0)
                            {
                                temppayWaterEntityResult.payDataList = payDtatItems;
                                returnlist.Add(temppayWaterEntityResult);
                            }

                        }
                        else
                        {
                            this.SetAccountTransInfoList(accountTransInfo, "收款账户中的收款组织未配置区分门店的条件，请在区分门店条件设置中设置！", false, ref returnAccountTransInfoList);
                            return null;
                        }
                    }

                    // Nothing kept and nothing skipped means no organization's condition matched
                    // any row.
                    if (returnlist.Count == 0 && exitstNodeDown == false)
                    {
                        this.SetAccountTransInfoList(accountTransInfo, "区分门店条件设置不匹配，请核对！", false, ref returnAccountTransInfoList);
                        return null;
                    }

                    // Nothing kept but some organizations skipped as already downloaded is
                    // reported as a repeat download.
                    if (returnlist.Count == 0)
                    {
                        this.SetAccountTransInfoList(accountTransInfo, "重复下载，请核对数据！", false, ref returnAccountTransInfoList);
                        return null;
                    }
                }

                // With several organizations, the list can hold fewer entries than there are
                // organizations, leaving out those that were skipped or had no matching rows.
                return returnlist;
            }
            else
            {
                // No row at all means the account does not have document status 'C' with forbid
                // status 'A'.
                this.SetAccountTransInfoList(accountTransInfo, "收款账户的组织为空，请核对！", false, ref returnAccountTransInfoList);
                return null;
            }

        }

        /// <summary>
        /// 下载之前核对此收款账户和日期是否已经下载
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="shopDay"></param>
        /// <param name="jsfslb"></param>
        /// <param name="aymentAccountId"></param>
        /// <returns></returns>
        private bool IsExist(Context ctx, int orgId, DateTime shopDay, string jsfslb, int aymentAccountId)
        {
            bool exists = false;
            // Any bill kind other than WEIXINBILL is checked against the Alipay header table.
            if (jsfslb.ToUpper() == "WEIXINBILL")
            {
                // Looks for a header row with the same account, date and organization; one or more
                // rows count as already downloaded.
                string sql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_WeChatOriginalList  WHERE FPAYMENTACCOUNT={0} AND FDATE='{1}' and FORGID = {2};", aymentAccountId, shopDay.ToShortDateString(), orgId);
                var result = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                if (result > 0)
                {
                    exists = true;
                }
            }
            else
            {
                string sql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_AlipayOriginalList  WHERE FPAYMENTACCOUNT={0} AND FDATE='{1}' and FORGID = {2};", aymentAccountId, shopDay.ToShortDateString(), orgId);
                var result = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                if (result > 0)
                {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// MD5计算方法
        /// </summary>
        /// <param name="s">要转换的字符串</param>
        /// <returns></returns>
        private string MD5(string s)
        {
            char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            MD5 md5 = new MD5CryptoServiceProvider();
            // Encoding.ASCII turns characters outside ASCII into '?', so such characters are
            // hashed as '?'.
            byte[] btInput = Encoding.ASCII.GetBytes(s);
            byte[] md = md5.ComputeHash(btInput);
            int j = md.Length;
            char[] str = new char[j * 2];
            int k = 0;
            for (int i = 0; i < j; i++)
            {
                byte b = md[i];
                // Each byte becomes two uppercase hex characters, high nibble first; e.g. byte
                // 0x3C gives "3C", and the 16-byte hash gives 32 characters.
                str[k++] = hexDigits[b >> 4 & 0xf];
                str[k++] = hexDigits[b & 0xf];
            }
            return new string(str);
        }
    }
}
