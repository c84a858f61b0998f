/*
 * Serves the contact-point requests. GetData and PostData uppercase ActionName and send each
 * request to a card, coupon, credit-bill, data-exchange or shop-setting handler, and every result
 * or error text comes back in a ResponseInfo. Many actions check whether CardCommon.GetVipPlatform
 * returns "1" and, if so, hand the request to VIPCardService instead of the local code. StoreCard
 * and ConsumeCard follow one pattern: reject a duplicate POS flow id, lock each card through the
 * network-control table, build every SQL object, run them in one transaction whose card updates
 * must all hit, then queue freezes, WeChat notices and coupon work outside it. Service helpers are
 * static fields, shared by every instance and every call.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.App.Core.RETAIL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.ExchangeData;
using IxbeNo.DE.ExchangeData.Model;
using IxbeNo.DE.ExchangeDataImpl;
using IxbeNo.DE.SCM.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Transactions;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 与接触点交互业务
    /// </summary>
    public class ContactService : IContactService
    {
        #region 字段
        /// <summary>
        /// Message templates for coupon checks, where {0} takes the coupon number. COUPONNOTFOUD is
        /// the exception: it is filled with the numeric coupon id, because no row was found to read
        /// a number from. These seven are loaded through the resource manager once per instance;
        /// the two below are fixed text.
        /// </summary>
        public string COUPONUSED = ResManager.LoadKDString("劵{0}已使用", "016002000000844", SubSystemType.CRM);
        public string COUPONNOTUSED = ResManager.LoadKDString("劵{0}未使用", "016002000000845", SubSystemType.CRM);
        public string COUPONDISTRIBUTE = ResManager.LoadKDString("劵{0}已发放", "016002000000846", SubSystemType.CRM);
        public string COUPONNOTDISTRIBUTE = ResManager.LoadKDString("劵{0}未发放", "016002000000847", SubSystemType.CRM);
        public string COUPONFETCHED = ResManager.LoadKDString("劵{0}已领用", "016002000000848", SubSystemType.CRM);
        public string COUPONNOTFETCHED = ResManager.LoadKDString("劵{0}未领用", "016002000000849", SubSystemType.CRM);
        public string COUPONNOTFOUD = ResManager.LoadKDString("劵{0}不存在", "016002000000850", SubSystemType.CRM);
        /// <summary>
        /// Raised only on the use branch of BuildCouponUsed, when a share-gated coupon has fewer
        /// shares than it needs.
        /// </summary>
        public string COUPONSHAREBYUSE = "券'{0}'未达分享次数";
        /// <summary>
        /// Raised when the operation time falls outside the coupon's window, which runs from its
        /// publish day to the end of its end day.
        /// </summary>
        public string COUPONEFFICEDAY = "券'{0}'不在使用的有效期!";

        #endregion

        #region 私有字段
        /// <summary>
        /// Key passed both to InsertNetworkCtrl in LockCard and to DeleteNetworkCtrl in UnlockCard,
        /// so the rows deleted are the ones this class inserts.
        /// </summary>
        private const string NetCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";
        /// <summary>
        /// These helpers are static, so every ContactService instance and every concurrent request
        /// uses the same helper objects.
        /// </summary>
        private static CommonService common = new CommonService();
        private static CardJournalService cardJournalService = new CardJournalService();
        private static ConvertIntegralService convertInteger = new ConvertIntegralService();
        private static AgreeManageService agreeManageService = new AgreeManageService();
        private static IxbeNo.DE.App.Core.CRM.MembershipService membershipService = new IxbeNo.DE.App.Core.CRM.MembershipService();
        private static CRMCommonService crmCommonService = new CRMCommonService();
        private static NetWorkCtrlService netWorkCtrl = new NetWorkCtrlService();
        private static DEConvertService deConvertService = new DEConvertService();
        private static IxbeNo.DE.App.Core.CRM.CRMCoupouService crmCoupouService = new IxbeNo.DE.App.Core.CRM.CRMCoupouService();
        /// <summary>
        /// Static lock object. ConsumeCard holds it only around the check for an existing consume
        /// journal with the same POS flow id.
        /// </summary>
        private static readonly object lockobj = new object();
        /// <summary>
        /// GetCashAmount returns this as CashAmount when no conversion rule row matches. The cash,
        /// conversion and cash-to-score fields are all zero. It is built once and the same object
        /// goes into every such response.
        /// </summary>
        private static JSONObject CONVERTNULLOBJ = null;

        #endregion

        /// <summary>
        /// A static constructor runs once per type, before first use. The null check therefore
        /// always sees the field's initial null, and the shared zero-valued object is filled
        /// exactly once.
        /// </summary>
        static ContactService()
        {

            if (CONVERTNULLOBJ == null)
            {

                CONVERTNULLOBJ = new JSONObject();
                CONVERTNULLOBJ.Add("fcashamount", 0);
                CONVERTNULLOBJ.Add("FConvertAmount", 0);
                CONVERTNULLOBJ.Add("FCashConvertIntegral", 0);
            }

        }

        #region 私有方法

        /// <summary>
        /// Handles the POST TRANS action. It reads the target type, row version and use org from
        /// the posted filter. For each listed file, the transfer service reads the stored object,
        /// and every data chunk is inserted through the exchange service with FileParam set to that
        /// file. An empty file list or a failed insert throws. The throw is caught at the end of
        /// this method, so the response carries Result false and the message rather than reaching
        /// PostData's catch.
        /// </summary>
        private ResponseInfo LoadTransXmlFiles(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    // Both services are created per call, unlike the static helpers above.
                    IExchangeDataService exchange = new CloudExchangeDataService();
                    ITransObjectService transService = new AWSTransObjectService();

                    ActionIn action = new ActionIn();
                    action.TargetType = filter.GetValue<string>("TargetType");
                    action.RowVersion = filter.GetValue<long>("RowVersion");
                    action.UseOrgID = filter.GetValue<int>("UseOrgID");

                    List<TransFileInfo> files = DeserializeTransFileInfo(filter, "Files");

                    // With no files there is nothing to merge, so the request fails instead of
                    // returning an empty success.
                    if (files.Count == 0)
                    {
                        throw new Exception("没有要导入的文件！");
                    }

                    foreach (TransFileInfo transFile in files)
                    {
                        // The callback receives data read for transFile.Value. FileParam is set
                        // inside the callback so InsertData sees the file currently being read.
                        // The first false from InsertData throws and skips the remaining files.
                        transService.ReadObject(transFile.Value,
                            data => { action.FileParam = transFile; if (!exchange.InsertData(ctx, action, data)) { throw new Exception("合并数据异常！"); } });
                    }
                    // On success the result repeats the target type and row version from the
                    // request as JSON. This import side computes no new version.
                    ResultInfo resultInfo = new ResultInfo();
                    resultInfo.TargetType = action.TargetType;
                    resultInfo.RowVersion = action.RowVersion;
                    res.ReturnValue = Newtonsoft.Json.JsonConvert.SerializeObject(resultInfo);

                    try
                    {
                        List<string> valueCollection = new List<string>();
                        foreach (var file in files)
                            valueCollection.Add(file.Value);

                    }
                    catch { }

                }
                catch (Exception ex)
                {
                    // Errors from any step above end up here, and the exception text becomes the
                    // return value.
                    res.Result = false;
                    res.ReturnValue = ex.Message;
                }
            });
            return res;
        }

        /// <summary>
        /// Export side of TRANS, called from GetData. It asks the exchange service for the current
        /// row version and the outbound task list for the target type, shop and local POS id. Each
        /// task's data is fetched and uploaded under that task's transfer file name. Param lists
        /// only the files actually uploaded. Nothing is caught here: exceptions reach GetData's
        /// catch and become a failed response.
        /// </summary>
        private string GetTransXmlList(Context ctx, int shopId, int localId, string targetType, long rowVersion)
        {
            IExchangeDataService exchange = new CloudExchangeDataService();
            ITransObjectService transService = new AWSTransObjectService();

            ActionOut action = new ActionOut();
            action.TargetType = targetType;
            action.UseOrgID = shopId;
            action.LocalId = localId;
            action.RowVersion = rowVersion;

            ResultInfo resultInfo = new ResultInfo();
            resultInfo.TargetType = action.TargetType;
            // The version in the result is read before any task data is fetched.
            resultInfo.RowVersion = exchange.GetRowVersion(ctx, action);

            TaskInfo[] tasks = exchange.GetOutDTSInfo(ctx, action);
            // A target type with no outbound configuration is an error, not an empty result.
            if (tasks.Length == 0)
            {
                throw new Exception("没有[" + action.TargetType + "]相应的配置信息！");
            }

            List<TransFileInfo> param = new List<TransFileInfo>();
            foreach (var task in tasks)
            {
                TransFileInfo transFile = exchange.GetTransFileInfo(task);
                try
                {
                    object objects = exchange.GetData(ctx, action, task);
                    // A task whose data comes back null is neither uploaded nor listed in Param.
                    if (objects != null)
                    {
                        transService.UploadObject(transFile.Value, objects);
                        param.Add(transFile);
                    }
                }
                catch (Exception ex)
                {
                    // A fetch or upload failure on any task stops the export. It is rethrown with
                    // a prefix and only the inner message text.
                    throw new Exception("数据上传至存储服务器异常！" + ex.Message);
                }
            }
            resultInfo.Param = param;

            return Newtonsoft.Json.JsonConvert.SerializeObject(resultInfo);
        }

        /// <summary>
        /// Sets the business day for a shop. Every POS_ShopDayTableCard row whose linked POS_SysSet
        /// record has the given use org is updated. Both values are bound as parameters. Errors are
        /// caught here and returned as Result false with the message.
        /// </summary>
        private ResponseInfo UpdateShopDay(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    int orgId = filter.GetValue<int>("UseOrgID");
                    DateTime shopDay = filter.GetValue<DateTime>("ShopDay");

                    List<SqlParam> sqlParam = new List<SqlParam>();
                    sqlParam.Add(new SqlParam("@UseOrgID", KDDbType.Int32, orgId));
                    sqlParam.Add(new SqlParam("@ShopDay", KDDbType.DateTime, shopDay));

                    // A dialect statement using UPDATE ... FROM with a join, so the org filter can
                    // come from POS_SysSet.
                    string sql = "/*dialect*/ update POS_ShopDayTableCard set shopday=@ShopDay from POS_ShopDayTableCard a inner join POS_SysSet b on a.fid=b.fid where b.FUseOrgID=@UseOrgID";

                    DBUtils.Execute(ctx, sql, sqlParam);
                    res.ReturnValue = "更新营业日期成功！";
                }
                catch (Exception ex)
                {
                    res.Result = false;
                    res.ReturnValue = ex.Message;
                }
            });

            return res;
        }

        /// <summary>
        /// Runs the SP_UpPOSGenerateBill stored procedure with the use org and the local POS id.
        /// Success returns a fixed message. A failure returns Result false with a prefixed message
        /// and the exception text.
        /// </summary>
        private ResponseInfo GeneratePosRevenue(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    int orgId = filter.GetValue<int>("UseOrgID");
                    int posId = filter.GetValue<int>("LocalId");


                    List<SqlParam> sqlParam = new List<SqlParam>();
                    sqlParam.Add(new SqlParam("@UseOrgID", KDDbType.Int32, orgId));
                    sqlParam.Add(new SqlParam("@LocalId", KDDbType.Int32, posId));

                    DBUtils.ExecuteStoreProcedure(ctx, "SP_UpPOSGenerateBill", sqlParam);
                    res.ReturnValue = "生成POS营收单处理成功！";
                }
                catch (Exception ex)
                {
                    res.Result = false;
                    res.ReturnValue = "生成POS营收单处理失败！" + ex.Message;
                }
            });

            return res;
        }

        /// <summary>
        /// Builds one TransFileInfo for each token that HandleToken passes for the given key,
        /// copying Key, Value, Seq, OperateType and Description. Value is the name the transfer
        /// service reads from and uploads to. If no token is passed, the list comes back empty;
        /// LoadTransXmlFiles rejects that.
        /// </summary>
        private List<TransFileInfo> DeserializeTransFileInfo(JToken filter, string keyName)
        {
            List<TransFileInfo> files = new List<TransFileInfo>();
            filter[keyName].HandleToken(p =>
            {
                files.Add(new TransFileInfo
                {
                    Key = p.GetValue<string>("Key"),
                    Value = p.GetValue<string>("Value"),
                    Seq = p.GetValue<int>("Seq"),
                    OperateType = p.GetValue<string>("OperateType"),
                    Description = p.GetValue<string>("Description"),
                });
            });
            return files;
        }


        #endregion

        #region

        /// <summary>
        /// Wraps card data and receipt data under the FCardInfo and FReceiveInfo keys.
        /// </summary>
        private static Kingdee.BOS.JSON.JSONObject BuildReceiveNoteReturnValue(object cardInfo, object receiveInfo)
        {
            Kingdee.BOS.JSON.JSONObject returnValue = new Kingdee.BOS.JSON.JSONObject();
            returnValue.Add("FCardInfo", cardInfo);
            returnValue.Add("FReceiveInfo", receiveInfo);
            return returnValue;
        }

        /// <summary>
        /// Wraps card data and credit data under the FCardInfo and FCreditInfo keys.
        /// </summary>
        private static Kingdee.BOS.JSON.JSONObject BuildConsumeReturnValue(object cardInfo, object creditInfo)
        {
            Kingdee.BOS.JSON.JSONObject returnValue = new Kingdee.BOS.JSON.JSONObject();
            returnValue.Add("FCardInfo", cardInfo);
            returnValue.Add("FCreditInfo", creditInfo);
            return returnValue;
        }

        /// <summary>
        /// Shapes the DISCAMOUNT result: the card id under FGuestCardID and the per-item discount
        /// list under FDiscInfo.
        /// </summary>
        private static JSONObject BuildDiscInfo(object cardId, object discCollection)
        {
            Kingdee.BOS.JSON.JSONObject returnValue = new JSONObject();
            returnValue.Add("FGuestCardID", cardId);
            returnValue.Add("FDiscInfo", discCollection);
            return returnValue;
        }
        #endregion

        #region 接口方法

        /// <summary>
        /// 取卡受益账户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestCardNo">会员卡号</param>
        /// <param name="orgId">机构Id</param>
        /// <param name="dateTime"></param>
        /// <returns>卡账户信息及现金价值信息</returns>
        private static object GetCashAmount(Context ctx, string guestCardNo, long orgId, DateTime dateTime)
        {
            // Looks up the card at orgId for the given date and checks its status. It then asks
            // the score conversion service what the card's usable score is worth in cash, under
            // the card's level and card type. The result is a wrapped JSON object with CardInfo
            // and CashAmount. If no conversion row matches, CashAmount is the shared zero object.
            // A missing card, or one without level or type, throws; GetData reports that as a
            // failure.
            DynamicObjectCollection cardinfo = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, dateTime);
            // Only the first matching card row is used.
            DynamicObject dyObj = cardinfo.Count > 0 ? cardinfo[0] : null;

            if (dyObj != null)
            {
                //防止高并发
                CardCommon.VerifyCardStatus(dyObj);

                JSONObject fvalue = new JSONObject();
                // CardInfo holds the whole card row as loaded.
                fvalue.Put("CardInfo", dyObj);

                if (dyObj["FGuestLevel"] != null && dyObj["FGuestCardType"] != null)
                {
                    string guestLevel = dyObj["FGuestLevel"].ToString();
                    string cardType = dyObj["FGuestCardType"].ToString();
                    // The usable score is converted to int before the conversion lookup.
                    int totalScore = Convert.ToInt32(dyObj["FUsableTotalScore"]);
                    DynamicObjectCollection cashinfo = convertInteger.GetCashAmount(ctx, orgId, totalScore, guestLevel, cardType, dateTime);

                    if (cashinfo.Count > 0)
                    {
                        // Only the first conversion row is returned.
                        fvalue.Put("CashAmount", cashinfo[0]);
                    }
                    else
                    {
                        fvalue.Put("CashAmount", CONVERTNULLOBJ);
                    }
                }
                else
                {
                    throw new Exception(string.Format("{0}{1}", "客户级别或会员卡类别错误：", guestCardNo));
                }

                return fvalue.Warp();
            }
            else
            {
                throw new Exception(string.Format("{0}{1}", "找不到会员卡", guestCardNo));
            }
        }


        /// <summary>
        /// 取账户折扣优惠信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter">指定会员卡号和机构Id</param>
        /// <returns>会员卡Id及各菜品折扣信息</returns>
        private object GetDiscAmount(Context ctx, JToken filter)
        {
            // Reads card number, org, business day, product id and room type id from the filter.
            // For each FOrderDetail token it asks the discount scheme service for that item's
            // discount, given the item's amount and food id under the card's level and type.
            // Product and room type come from the top level of the filter, so every item shares
            // them. Card lookup, status check and errors work as in GetCashAmount.
            string guestCardNo = filter.GetValue<string>("FGuestCardID");
            long orgId = filter.GetValue<long>("FOrgId");
            DateTime shopDay = filter.GetValue<DateTime>("FShopDay");
            int prdId = filter.GetValue<int>("FPrdId");
            int roomTypeId = filter.GetValue<int>("FRoomTypeId");
            DynamicObjectCollection cardinfo = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, shopDay);
            DynamicObject dyObj = cardinfo.Count > 0 ? cardinfo[0] : null;

            if (dyObj != null)
            {
                //防止高并发
                CardCommon.VerifyCardStatus(dyObj);

                if (dyObj["FGuestLevel"] != null && dyObj["FGuestCardType"] != null)
                {
                    // The card's internal id, not the number from the request, goes into the
                    // result.
                    long cardId = Convert.ToInt64(dyObj["FGuestCardId"]);
                    string guestLvl = dyObj["FGuestLevel"].ToString();
                    string cardType = dyObj["FGuestCardType"].ToString();
                    List<DynamicObject> discInfo = new List<DynamicObject>();
                    // One discount entry is added per order item, in request order.
                    filter["FOrderDetail"].HandleToken(orderItem =>
                    {
                        discInfo.Add(DiscPrefSchemeService.GetDiscInfo(ctx, orgId, shopDay, guestLvl, cardType, prdId, roomTypeId,
                            orderItem.GetValue<decimal>("FAmt"), orderItem.GetValue<int>("FFoodId")));
                    });
                    return BuildDiscInfo(cardId, discInfo);
                }
                else
                {
                    throw new Exception(string.Format("{0}{1}", "客户级别或会员卡类别错误：", guestCardNo));
                }
            }
            else
            {
                throw new Exception(string.Format("{0}{1}", "找不到会员卡", guestCardNo));
            }
        }

        /// <summary>
        /// 查询方法,处理传入的接触点动作和参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo GetData(Context ctx, ContactInfo contactInfo)
        {
            // Starts as success. Each case fills ReturnValue. An unknown action leaves ReturnValue
            // unset with Result still true. Exceptions from any handler, including the private
            // lookups, are caught once at the end and reported as Result false with the exception
            // message.
            ResponseInfo res = new ResponseInfo { Result = true };
            try
            {
                contactInfo.PostData.HandleToken(filter =>
                {
                    // Matching is case-insensitive because the name is uppercased. A null
                    // ActionName throws inside the try and comes back as a failed response.
                    string contactAct = contactInfo.ActionName.ToUpper();
                    switch (contactAct)
                    {
                        case "GUESTCARD":
                            // If the VIP platform setting is "1", the card query goes to
                            // VIPCardService; otherwise the local card journal service answers.
                            // The same check appears in the consume-journal, cash, discount,
                            // discount-rate, check-card and coupon actions.
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.QueryVIPCardInfoT(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<string>("FGuestCardID"), filter.GetValue<DateTime>("FDate"));
                            }
                            else
                            {
                                // The card row is read as of FDate at FOrgId.
                                res.ReturnValue = cardJournalService.GetCardInfo(ctx, filter.GetValue<string>("FGuestCardID"), filter.GetValue<long>("FOrgId"),
                                                                             filter.GetValue<DateTime>("FDate"));
                            }
                            break;
                        case "PRESENTAMOUNT":
                            res.ReturnValue = common.GetPresentAmount(ctx, filter.GetValue<string>("FGuestCardType"), filter.GetValue<decimal>("FAmt"),
                                                                      filter.GetValue<DateTime>("FShopDay"), filter.GetValue<int>("FOrgId"));
                            break;
                        case "STOREJOURNAL":
                            res.ReturnValue = cardJournalService.GetStoreJournalInfo(ctx, filter.GetValue<string>("FPOSFlowId"),
                                                                                      filter.GetValue<long>("FOrgId"));
                            break;
                        case "CONSUMEJOURNAL":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.GetConsumeJournalInfo(ctx, filter.GetValue<string>("FPOSFlowId"), filter.GetValue<long>("FOrgId"));
                            }
                            else
                            {
                                var consumeRet = cardJournalService.GetConsumeJournalInfo(ctx, filter.GetValue<string>("FPOSFlowId"),
                                                                                          filter.GetValue<long>("FOrgId"));
                                var agreeRet = CreditBillService.GetCreditBillInfo(ctx, filter.GetValue<long>("FOrgId"),
                                                                                                 filter.GetValue<string>("FPOSFlowId"));
                                // Local consume journal rows and credit bills for the same POS
                                // flow id are combined into one sequence with Union.
                                res.ReturnValue = consumeRet.Union(agreeRet);
                            }
                            break;
                        case "CASHAMOUNT":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.GetCashAmountls(ctx, filter.GetValue<string>("FGuestCardID"), filter.GetValue<long>("FOrgId"), filter.GetValue<DateTime>("FShopDay"));
                            }
                            else
                            {
                                res.ReturnValue = GetCashAmount(ctx, filter.GetValue<string>("FGuestCardID"), filter.GetValue<long>("FOrgId"),
                                                                filter.GetValue<DateTime>("FShopDay"));
                            }
                            break;
                        case "DISCAMOUNT":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.GetDiscAmountls(ctx, filter);
                            }
                            else
                            {
                                res.ReturnValue = GetDiscAmount(ctx, filter);
                            }
                            break;
                        case "DISCRATE":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                // DISCRATE replaces the whole response object, so the caller gets
                                // the handler's own Result and ReturnValue.
                                res = VIPCardService.GetCardAndDiscInfols(ctx, contactInfo);
                            }
                            else
                            {
                                res = membershipService.GetCardAndDiscInfo(ctx, contactInfo);
                            }

                            break;
                        case "AGREEGUEST":
                            res.ReturnValue = agreeManageService.GetAgreeGuestInfo(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<long>("FAgreeId"));
                            break;
                        case "CREDITBILL":
                            res.ReturnValue = CreditBillService.GetCreditBillInfo(ctx, filter.GetValue<long>("FOrgId"));
                            break;
                        case "MAXFLOW":
                            res.ReturnValue = cardJournalService.GetMaxPosFlowId(ctx, filter.GetValue<long>("FOrgId"));
                            break;

                        // In GetData, TRANS exports data to transfer files. The same action name
                        // in PostData imports them.
                        case "TRANS":
                            res.ReturnValue = GetTransXmlList(ctx, filter.GetValue<int>("UseOrgID"), filter.GetValue<int>("LocalId"), filter.GetValue<string>("TargetType"), filter.GetValue<long>("RowVersion"));
                            break;
                        case "FISCHAIN":
                            // FISCHAIN answers "1", "0" or "-1"; see GetIsChainStatus.
                            res.ReturnValue = GetIsChainStatus(ctx, filter.GetValue<int>("FOrgId"));
                            break;
                        case "CHECKGUESTCARD":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.GetCheckGuestCardDataRetail(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<string>("FInput"), filter.GetValue<int>("FCheckFlag"));
                            }
                            else
                            {
                                res.ReturnValue = cardJournalService.GetCheckGuestCardData(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<string>("FInput"), filter.GetValue<int>("FCheckFlag"));
                            }
                            break;
                        case "STORECARDCHECK":
                            {
                                // An unknown card number leaves cardId at 0, and GetRecord is
                                // still called with id 0, the amount and the receipt id.
                                var orgId = filter.GetValue<int>("FOrgId");
                                var cardNo = filter.GetValue<string>("FGuestCardID");
                                long cardId = 0;
                                var dyObjs = cardJournalService.GetCardInfo(ctx, cardNo, orgId);
                                DynamicObject dyObj = dyObjs.Count > 0 ? dyObjs[0] : null;
                                if (dyObj != null)
                                {
                                    cardId = Convert.ToInt64(dyObj["FGuestCardId"]);
                                }
                                res.ReturnValue = cardJournalService.GetRecord(ctx, cardId, filter.GetValue<decimal>("FAmt"),
                                                       filter.GetValue<int>("FReceiptID"));
                            }
                            break;
                        case "FOODCOMBINE":
                            res.ReturnValue = cardJournalService.GetFoodCombineInfo(ctx, filter.GetValue<int>("FoodId"));
                            break;
                        case "GETPOSMAXID":
                            res.ReturnValue = cardJournalService.GetPosBillMaxID(ctx, filter.GetValue<int>("FOrgId"));
                            break;
                        case "COUPON":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.GetCouponInfols(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<string>("FCouponNo"));
                            }
                            else
                            {
                                res.ReturnValue = CouponService.GetCouponInfo(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<string>("FCouponNo"));
                            }

                            break;
                        case "GETCOUPON":
                            if (CardCommon.GetVipPlatform(ctx) == "1")
                            {
                                res.ReturnValue = VIPCardService.GetCouponInfolls(ctx, filter.GetValue<string>("FNUMBER"));
                            }
                            else
                            {
                                res.ReturnValue = CouponService.GetCouponInfo(ctx, filter.GetValue<string>("FNUMBER"));
                            }
                            break;
                        case "GETCARDINFOBYCOUPON":
                            res.ReturnValue = CouponService.GetCardInfoByCoupon(ctx, filter.GetValue<long>("FOrgId"), filter.GetValue<string>("FCouponNo"));
                            break;

                    }
                });
            }
            catch (Exception ex)
            {
                // GetData does not log exceptions here, unlike PostData.
                res.Result = false;
                res.ReturnValue = ex.Message;
            }

            return res;

        }

        /// <summary>
        /// POST 方法,处理传入的接触点动作和参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo PostData(Context ctx, ContactInfo contactInfo)
        {
            // Starts as success. Handlers that catch their own errors set Result false themselves.
            // StoreCard and ConsumeCard let exceptions escape, and the two catch blocks below
            // handle them.
            ResponseInfo res = new ResponseInfo { Result = true };

            try
            {
                // An action matching no case returns the initial success response with no value.
                string contactAct = contactInfo.ActionName.ToUpper();
                switch (contactAct)
                {
                    case "STORECARD":
                        // STORECARD always uses the local StoreCard, whatever the VIP platform
                        // setting.
                        res = StoreCard(ctx, contactInfo, res);
                        break;
                    case "CONSUMECARD":
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                        {
                            res = VIPCardService.ConsumeCardls(ctx, contactInfo, res);
                        }
                        else
                        {
                            res = ConsumeCard(ctx, contactInfo, res);
                        }
                        break;
                    case "CONSUMESCORE":
                        // CONSUMESCORE replaces the response with the membership service's own.
                        res = membershipService.GuestCardPointChange(ctx, contactInfo);
                        break;
                    case "UPCOUPONSTATE":
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                        {
                            res = VIPCardService.UpCouponState(ctx, contactInfo, res);
                        }
                        else
                        {
                            res = UpCouponState(ctx, contactInfo, res);
                        }
                        break;

                    case "RESETPOSPASSWORD":
                        res = ResetPOSPassword(ctx, contactInfo, res);
                        break;
                    case "TRANS":
                        res = LoadTransXmlFiles(ctx, contactInfo, res);
                        break;
                    case "SHOPDAY":
                        res = UpdateShopDay(ctx, contactInfo, res);
                        break;
                    case "SETCHAIN":
                        res = SetShopChainStatus(ctx, contactInfo, res);
                        break;
                    case "POSREVENUE":
                        res = GeneratePosRevenue(ctx, contactInfo, res);
                        break;


                }

            }
            catch (CustomerException cex)
            {
                // A CustomerException carries an error code. The log entry holds the serialized
                // request plus the message built for that code. The client gets the code's message
                // combined with the exception's text.
                Logger.Error("CY_ContactPostDataError_CustEx", KDObjectConverter.SerializeObject(contactInfo) + MessageHelper.BuildMessage(cex.errorCode, ""), cex);
                res.Result = false;
                res.ReturnValue = MessageHelper.BuildMessage(cex.errorCode, cex.errorMsg);
            }
            catch (Exception ex)
            {
                // Any other exception is logged with the serialized request, and its plain message
                // is returned.
                Logger.Error("CY_ContactPostDataError_Ex", KDObjectConverter.SerializeObject(contactInfo), ex);
                res.Result = false;
                res.ReturnValue = ex.Message;
            }

            return res;
        }

        /// <summary>
        /// 储值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private ResponseInfo StoreCard(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            // Stores value on a member card. It reads the request, rejects bad input, and returns
            // early if the flow id is already stored or in progress. It then resolves the
            // settlement type, checks a recharge coupon, loads and locks the card, and takes any
            // present amount, score and coupon from the preference scheme. Journal, card, invoice
            // and coupon SQL are committed together. Freezing, the WeChat notice and coupon
            // distribution come after the commit, and their failures are only logged. The card
            // lock and the in-memory flow id are released in finally.
            DateTime opDate = DateTime.Now;
            long orgId = 0;
            long waiter = 0;
            long creditGuest = 0;
            int userId = 0;
            int sourceType = 0;
            int receiptId = 0;
            int workspaceid = 0;
            int isCreditStore = 0;
            char cardless = '0';
            string posFlowId = string.Empty;
            string thirdFlowId = string.Empty;
            string guestCardNo = string.Empty;
            string morecount = string.Empty;
            string creditDesc = string.Empty;
            decimal amt = 0;
            decimal invoiceAmt = 0;
            DateTime shopDay = DateTime.MinValue;
            DateTime date = DateTime.Now;
            decimal PledgeAmt = 0;
            string couponNo = string.Empty;
            string wechatPublicName = string.Empty;
            string wechatPublicAPPID = string.Empty;
            string invoiceNo = string.Empty;
            int rechargeTicketNum = 0;//充值券Id

            // Every request field is copied into a local first; the code below uses only these
            // locals.
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<long>("FOrgId");
                guestCardNo = filter.GetValue<string>("FGuestCardID");
                userId = filter.GetValue<int>("FUserID");
                cardless = filter.GetValue<char>("FCardless");
                shopDay = filter.GetValue<DateTime>("FShopDay");
                amt = filter.GetValue<decimal>("FAmt");
                posFlowId = filter.GetValue<string>("FPOSFlowId");
                thirdFlowId = filter.GetValue<string>("FThirdFlowId");
                PledgeAmt = filter.GetValue<decimal>("FPledgeAmt");
                waiter = filter.GetValue<long>("FWaiter");
                sourceType = filter.GetValue<int>("FOpSourceType");
                receiptId = filter.GetValue<int>("FReceiptID");


                workspaceid = filter.GetValue<int>("FWorkSpaceID");
                morecount = filter.GetValue<string>("FMoreCount");
                invoiceAmt = filter.GetValue<decimal>("FInvoicedAmount");
                isCreditStore = filter.GetValue<int>("FIsCreditStore");
                creditGuest = filter.GetValue<long>("FCreditGuest");
                creditDesc = filter.GetValue<string>("FAbstract");
                couponNo = filter.GetValue<string>("FCouponNo");

                wechatPublicName = filter.GetValue<string>("FWechatPublicName");
                wechatPublicAPPID = filter.GetValue<string>("FWechatPublicAPPID");
                invoiceNo = filter.GetValue<string>("FInvoiceNo");
            });

            ///基础校验
            if (orgId <= 0 || string.IsNullOrEmpty(posFlowId) || string.IsNullOrEmpty(guestCardNo) || amt <= 0)
            {
                // Rejects a missing org, flow id or card number, or a non-positive amount, before
                // any database work. The amount is checked before a negative pledge or a coupon's
                // denomination can change it.
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            //是否已存储单据
            if (cardJournalService.FPosFlowIdIsExists(ctx, posFlowId, orgId, "f3d3e2e688c441abb293c80a83666f76"))
            {
                // A journal of the store bill type with this flow id already exists. The call
                // answers success with "1" and writes nothing, so a repeated request adds no
                // second journal.
                res.Result = true;
                res.ReturnValue = "1";//已存在储值单
                return res;
            }

            //线上CRM储值，默认支付方式必须配置
            if (sourceType == (int)EM_CardComeFrom.CRM || sourceType == (int)EM_CardComeFrom.WeChat)
            {
                // For CRM and WeChat sources, a flow id still in the in-memory set means the same
                // store is in progress, and the answer is success with "2". The id is added just
                // before the try below and removed in finally.
                if (CRMCommonService.ContainsFlowId(posFlowId))
                {
                    res.Result = true;
                    res.ReturnValue = "2";
                    return res;
                }

                // These sources ignore any receipt id in the request. The default CRM receipt
                // applies, or the recharge-coupon default when a coupon number is given. A result
                // of zero or less means nothing is configured, and the call throws with the
                // matching message.
                if (string.IsNullOrEmpty(couponNo))
                {
                    receiptId = CardCommon.GetDefCRMReceiptId(ctx);
                }
                else
                {
                    receiptId = IxbeNo.DE.App.Core.CRM.CardCommon.GetDefCRMRechargeTicketReceiptId(ctx);
                }


                if (receiptId <= 0)
                {
                    if (string.IsNullOrEmpty(couponNo))
                    {
                        throw new CustomerException(301, "线上CRM时必须配置默认支付方式");
                    }
                    else
                    {
                        throw new CustomerException(301, "线上CRM时必须配置充值券默认支付方式");
                    }
                }
            }
            // The settlement type's category decides several things: whether the recharge-coupon
            // checks run, whether preference schemes and freezing are skipped, and whether the
            // coupon is marked used in the transaction.
            DynamicObject settleInfo = deConvertService.GetSettleTypeInfoById(ctx, receiptId);
            if (settleInfo == null)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "结算方式不存在");
            }
            // A settlement type that does not exist has already thrown, so FSETTLECATEGORY is read
            // from a real row.
            int settleCategory = Convert.ToInt32(settleInfo["FSETTLECATEGORY"]);

            //处理充值券
            if (settleCategory == (int)CRMSettleTypeCategory.RECHARGECOUPON)
            {
                // A recharge coupon requires a coupon number. The coupon row must be unexpired,
                // distributed (status "B"), not used (use status "B" means used) and allowed at
                // this org. Every failed condition goes into one message before the throw, so the
                // caller sees all of them at once.
                if (string.IsNullOrEmpty(couponNo))
                {
                    throw new CustomerException(301, "结算方式类别为充值券时充值券必录");
                }
                DataTable dt = crmCoupouService.GetCoupon(ctx, 0, couponNo);
                if (dt.Rows.Count <= 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_COUPONNOTFOUND, "");
                }
                DataRow drCoupon = dt.Rows[0];
                StringBuilder sb = new StringBuilder();
                if (1 == Convert.ToInt16(drCoupon["FIsOutDated"]))
                {
                    sb.AppendLine("券已过期。");
                }
                if ("B" != drCoupon["FDistributeStatus"].ToString())
                {
                    sb.AppendLine("券必须是已发放状态。");
                }
                if ("B" == drCoupon["FUseStatus"].ToString())
                {
                    sb.AppendLine("券已使用。");
                }
                // FAllowUseOrgId is split on runs of non-digits. "101,205" gives "101" and "205",
                // so org 205 passes. The org id must equal one token exactly, so org 20 does not
                // match 205.
                if (!Regex.Split(drCoupon["FAllowUseOrgId"].ToString(), @"\D+").Contains(orgId.ToString()))
                {
                    sb.AppendLine("当前组织不属于券的可使用组织。");
                }
                // The coupon's denomination replaces the requested FAmt as the stored amount.
                amt = Convert.ToDecimal(drCoupon["FDenomination"]);
                if (sb.Length > 0)
                {
                    throw new CustomerException(301, sb.ToString());
                }
                // The coupon's FID is stored on the journal as the recharge ticket number.
                rechargeTicketNum = Convert.ToInt32(drCoupon["FID"].ToString());
            }

            // The card is read as of the current time, not the business day. A missing card throws
            // ERROR_MEMBERNOTFOUND before any lock is taken.
            DynamicObjectCollection cards = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, date);
            DynamicObject card = cards.Count > 0 ? cards[0] : null;
            if (card == null)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
            }

            //防止高并发
            CardCommon.VerifyCardStatus(card);

            List<long> lockCards = new List<long>();
            List<SqlObject> sqlObj = new List<SqlObject>();
            List<SqlObject> cardSqlObj = new List<SqlObject>();
            List<SqlObject> couponState = new List<SqlObject>();

            // This id is the key for locking, the card update, the invoice, freezing and the
            // coupon distribution.
            long cardId = Convert.ToInt64(card["FGuestCardId"]);

            //预收为负数储值金额扣除预收金额
            if (PledgeAmt < 0)
            {
                // A negative pledge reduces the stored amount: FAmt 300 with FPledgeAmt -50 stores
                // 250. A positive pledge leaves amt alone and only affects the card's pledge field
                // below.
                amt += PledgeAmt;
            }

            if (sourceType == (int)EM_CardComeFrom.CRM || sourceType == (int)EM_CardComeFrom.WeChat)
            {
                // Registered for CRM and WeChat sources only after all checks pass, so concurrent
                // requests with this id see it in the in-progress check. finally removes it on
                // every path.
                CRMCommonService.AddPosFlowId(posFlowId);
            }

            try
            {
                // 判断卡的挂失状态和冻结状态
                LockCard(ctx, guestCardNo, cardId, ref lockCards);

                // The preference values default to zero. A recharge-coupon store, or a card with
                // no matching scheme, therefore gets no present amount, no score and no coupon.
                decimal presentAmount = 0;
                decimal pointRate = 0;
                decimal presentScore = 0;
                decimal vrate = 0;
                int couponid = 0;
                int couponqty = 0;
                // 充值券储值金额不再判断优惠方案
                if (settleCategory != (int)CRMSettleTypeCategory.RECHARGECOUPON)
                {
                    // The scheme is looked up by card type, the possibly pledge-reduced amount,
                    // the business day and the org. Each row's FPrefKind marks it as an account,
                    // score or coupon preference, and only the first row of each kind is used.
                    DynamicObjectCollection ret = common.GetPresentAmount(ctx, card["FGuestCardType"].ToString(), amt, shopDay, orgId);

                    DynamicObject dyPresentObj = null;
                    DynamicObject dyPresentScoreObj = null;
                    DynamicObject dyPresentCouponObj = null;

                    if (ret.Count > 0)
                    {
                        var ps = ret.ToList();
                        dyPresentObj = ps.Find(p => p["FPrefKind"].ToString() == ((int)CardPrefKind.賬戶優惠).ToString());
                        dyPresentScoreObj = ps.Find(p => p["FPrefKind"].ToString() == ((int)CardPrefKind.積分優惠).ToString());
                        dyPresentCouponObj = ps.Find(p => p["FPrefKind"].ToString() == ((int)CardPrefKind.優惠券).ToString());
                    }

                    if (dyPresentObj != null)
                    {
                        // From the account preference, FPRESENTAMT is added to the present balance
                        // and FRATE is recorded on the journal as FPresentRate. From the score
                        // preference, the same columns give the added score and the point rate.
                        presentAmount = Convert.ToDecimal(dyPresentObj["FPRESENTAMT"]);
                        pointRate = Convert.ToDecimal(dyPresentObj["FRATE"]);
                    }

                    if (dyPresentScoreObj != null)
                    {
                        presentScore = Convert.ToDecimal(dyPresentScoreObj["FPRESENTAMT"]);
                        vrate = Convert.ToDecimal(dyPresentScoreObj["FRATE"]);
                    }

                    if (dyPresentCouponObj != null)
                    {
                        // The coupon preference gives the coupon id and quantity handed out after
                        // the commit.
                        couponid = Convert.ToInt32(dyPresentCouponObj["FCOUPONID"]);
                        couponqty = Convert.ToInt32(dyPresentCouponObj["FCOUPONQTY"]);
                    }
                }


                /**1.加锁 2.计算赠送。如果赠送卡，那么赠送卡的充值规则.立即储值特殊情况，例如存送协议生成的储值,储值完成，无需此操作。隔日储值加锁。过程：加锁，计算当前基本值和未用赠送器数额，相当于只允许一个赠送器，以免用户用同一金额的赠送器储值多次。3.增加初级流水 户口修改，修改会员卡的廉价，返点消费等。4.解锁。
                 * **/

                decimal currBalance = Convert.ToDecimal(card["FCurrentBalance"]);
                // Balances and scores as they were before the store. They become the journal's
                // Last fields and the base for the new totals.
                decimal presentBalance = Convert.ToDecimal(card["FPresentBalance"]);
                decimal principalBalance = Convert.ToDecimal(card["FPrincipalBalance"]);
                decimal preScore = Convert.ToDecimal(card["FTotalScore"]);
                decimal preAccScore = Convert.ToDecimal(card["FAccumulativeTotalScore"]);
                decimal availableScore = Convert.ToDecimal(card["FUsableTotalScore"]);
                decimal pledgeAmount = Convert.ToDecimal(card["FPledgeAmount"]);
                //负数赠送不能使赠送余额小于零
                if (presentAmount < 0 && presentBalance + presentAmount < 0)
                {
                    // A negative present amount larger than the present balance is dropped to
                    // zero. A balance of 5 with a present of -10 gives a present of 0, so this
                    // store never pushes the present balance below zero.
                    presentAmount = 0;
                }
                JournalEntry entry = new JournalEntry();
                // Draws the journal FID and bill number from the store-card sequence. The freeze
                // and coupon updates after the commit find the journal row by this bill number.
                CardJournalSequence seq = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_StoreCard);
                entry.FID = seq.FID;
                entry.FBillNo = seq.FBillNo;
                // Same bill type id as the duplicate check above, so a later request with this
                // flow id finds this journal.
                entry.FBillTypeID = "f3d3e2e688c441abb293c80a83666f76";

                entry.FOpType = "A";
                entry.FPOSFlowId = posFlowId;
                entry.FPOSBillNo = string.Empty;
                entry.FDate = date;
                entry.FOrgID = orgId;
                entry.FSerialNo = card["FCardSeriNo"].ToString();
                entry.FGuestID = Convert.ToInt32(card["FGuestID"]);
                entry.FGuestCardID = cardId;
                entry.FCardNumber = card["FCardNo"].ToString();
                // Settlement currency and exchange type come from the org's default currency.
                CurrencyInfo currencyInfo = common.GetDefCurrencyInfo(ctx, orgId);
                entry.FSettleCurrID = currencyInfo.SettleCurrID;
                entry.FExchangeTypeID = currencyInfo.ExchangeTypeID;
                entry.FReceiptTime = date;
                entry.FReceiptUserID = userId;
                entry.FWaiter = waiter;

                if (sourceType == (int)EM_CardComeFrom.WeChat)
                {
                    entry.FOpSourceType = sourceType.ToString()[0];
                }
                else
                {
                    entry.FOpSourceType = sourceType.ToString()[0];
                }

                entry.FReceiptID = receiptId;
                entry.FWechatPublicName = wechatPublicName; //公众号名称
                entry.FWechatPublicAPPID = wechatPublicAPPID;//公众号APPID
                entry.FLastCurrentBalance = currBalance;
                entry.FLastPresentBalance = presentBalance;
                entry.FLastPrincipalBalance = principalBalance;
                entry.FLastTotalScore = preScore;
                entry.FLastAccumulativeTotalScore = preAccScore;
                entry.FLastUsableTotalScore = availableScore;
                // The received and real filling amounts are the principal part. FStoreAmount adds
                // the present part: 200 principal with 20 present stores 220.
                entry.FRealFillingAmount = amt;
                entry.FReceiptAmount = amt;
                entry.FDirectionID = "1";
                entry.FPresentAmount = presentAmount;
                entry.FPresentRate = pointRate;
                entry.FStoreAmount = amt + presentAmount;
                //这里预收计算公式：  当前账号本金金额等于历史账号本金金额+本金储值金额
                if (pledgeAmount != 0)
                {
                    entry.FCurrentBalance = PledgeAmt > 0 ? currBalance + entry.FStoreAmount : currBalance + entry.FStoreAmount - PledgeAmt;
                }
                else
                {
                    entry.FCurrentBalance = currBalance + entry.FStoreAmount - PledgeAmt;
                }
                // The current balance written is the previous current balance plus the stored
                // amount; for example 100 + 220 = 320. Present and principal balances each grow by
                // their own part. Total, accumulated and usable score all grow by the present
                // score.
                entry.FCurrentBalance = currBalance + entry.FStoreAmount;
                entry.FPresentBalance = presentBalance + presentAmount;
                entry.FPrincipalBalance = principalBalance + amt;
                entry.FPointDecimal = presentScore;
                entry.FPointRate = vrate;
                entry.FTotalScore = preScore + presentScore;
                entry.FAccumulativeTotalScore = preAccScore + presentScore;
                entry.FUsableTotalScore = availableScore + presentScore;
                entry.FUserID = userId;
                entry.FWorkSpaceID = workspaceid;
                entry.FShopDay = shopDay;
                entry.FMoreCount = morecount;
                entry.FInvoicedAmount = invoiceAmt;
                entry.FPOSCardless = cardless;
                entry.FAbstract = string.Empty;
                // A credit store records the credit guest and the request's summary. The
                // settlement org and paying org come from the CRM system parameters; when a
                // parameter is not set, the store org is used.
                entry.FIsCreditStore = isCreditStore == 1 ? '1' : '0';
                if (entry.FIsCreditStore == '1')
                {
                    entry.FCreditGuest = creditGuest;
                    entry.FAbstract = creditDesc;

                    //获取清算组织
                    DynamicObject settleParam = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "JALMEREN_CRM_SystemParameter", "FSettleOrgId") as DynamicObject;
                    long settleorgId = settleParam == null ? orgId : Convert.ToInt64(settleParam["Id"]);

                    //获取付款单位
                    DynamicObject payParam = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "JALMEREN_CRM_SystemParameter", "FPAYORGID") as DynamicObject;
                    long payorgId = payParam == null ? orgId : Convert.ToInt64(payParam["Id"]);

                    entry.FSettleOrgId = (int)settleorgId;
                    entry.FPayOrgId = (int)payorgId;
                }

                entry.FCouponId = couponid;
                entry.FCouponQty = couponqty;
                entry.FRechargeTicketNum = rechargeTicketNum;
                entry.FThirdFlowId = thirdFlowId;

                // The card update copies the journal's new balances and scores. It also carries
                // the card version read earlier.
                CardEntry cardEntry = new CardEntry();
                cardEntry.FID = cardId;
                cardEntry.FCurrentBalance = entry.FCurrentBalance;
                cardEntry.FPresentBalance = entry.FPresentBalance;
                cardEntry.FPrincipalBalance = entry.FPrincipalBalance;
                cardEntry.FTotalScore = entry.FTotalScore;
                cardEntry.FAccumulativeTotalScore = entry.FAccumulativeTotalScore;
                cardEntry.FUsableTotalScore = entry.FUsableTotalScore;
                cardEntry.FPresentAmount = presentAmount;
                cardEntry.FStoreAmount = entry.FStoreAmount;
                cardEntry.FPrincipalAmount = amt;
                // Pledge on the card. If the card has none, a positive request pledge is set and
                // anything else gives 0. If the card has one, a negative request pledge clears it
                // to 0; otherwise the card's value stays. Card 0 with request 100 gives 100; card
                // 50 with request -20 gives 0.
                cardEntry.FPledgeAmount = pledgeAmount == 0 ? PledgeAmt > 0 ? PledgeAmt : 0 : PledgeAmt < 0 ? 0 : pledgeAmount;
                // Uninvoiced amount is the principal minus the invoiced amount from the request:
                // 300 stored with 100 invoiced leaves 200.
                cardEntry.FUnInvoicedAmount = amt - entry.FInvoicedAmount;
                cardEntry.FInvoicedAmount = entry.FInvoicedAmount;
                cardEntry.FVersion = Convert.ToInt32(card["FVersion"]);

                // An invoice is created only when the invoiced amount is above zero. One header
                // id, one entry id and one bill number are drawn, and the invoice SQL joins the
                // journal batch. The POS flow id goes into the note, and a missing invoice number
                // is written as empty.
                if (cardEntry.FInvoicedAmount > 0)
                {
                    long[] invoiceIds = new SequenceReader(ctx).GetSequence<long>("CRM_MakeInvoice", 1).ToArray();
                    long[] invoiceEntryIds = new SequenceReader(ctx).GetSequence<long>("T_CRM_MAKEINVOICEENTRY", 1).ToArray();
                    List<BillNoInfo> billNoList = common.GetBillNo(ctx, "CRM_MakeInvoice", 1);

                    Dictionary<string, object> invoiceParam = new Dictionary<string, object>();
                    invoiceParam.Add("FID", invoiceIds[0]);
                    invoiceParam.Add("FENTRYID", invoiceEntryIds[0]);
                    invoiceParam.Add("FBILLNO", billNoList[0].BillNo);
                    invoiceParam.Add("FORGID", orgId);
                    invoiceParam.Add("FGUESTCARDID", cardId);
                    invoiceParam.Add("FGUESTID", card["FGuestId"]);
                    invoiceParam.Add("FINVOICEAMT", cardEntry.FInvoicedAmount);
                    if (string.IsNullOrEmpty(invoiceNo))
                        invoiceParam.Add("FINVOICENO", "");
                    else
                        invoiceParam.Add("FINVOICENO", invoiceNo);

                    invoiceParam.Add("FNOTE", entry.FPOSFlowId);

                    sqlObj.AddRange(CardCommon.GetInvoiceSqlObj(ctx, invoiceParam));
                }


                // Journal SQL follows any invoice SQL in the same list. The card update stays in
                // its own list so its affected-row count can be checked alone.
                sqlObj.Add(cardJournalService.GetCardJournalSqlObject(entry));
                cardSqlObj.Add(cardJournalService.GetCardSqlObject(cardEntry));

                //卡券领用

                if (Convert.ToInt32(settleInfo["FSETTLECATEGORY"]) == (int)CRMSettleTypeCategory.RECHARGECOUPON)
                {
                    // A recharge coupon is marked used by the operator at this org, at the current
                    // time, in the same transaction as the store.
                    couponState.Add(crmCoupouService.GetUseCouponSqlObject(new List<string>() { couponNo }, userId, orgId, DateTime.Now));
                }

                // Stays 0 unless a freeze is applied; the WeChat notice reports it.
                decimal freezeAmt = 0;
                CardStoreFreezePara para = default(CardStoreFreezePara);
                bool isStoreFreeze = false;
                // Whether to freeze is decided before the commit and applied after it. This
                // happens only for non-coupon stores with a positive total, when store freezing is
                // on with a positive rate and count, and IsFreeezeStation agrees for this card.
                if (res.Result && settleCategory != (int)CRMSettleTypeCategory.RECHARGECOUPON && (amt + presentAmount) > 0)
                {
                    para = CardCommon.GetFreezeSettings(ctx, (int)FreezeType.Store);
                    if (para.FIsFreeze && para.StoreFreezeRate > 0 && para.StoreFreezeNum > 0)
                    {
                        if (CardCommon.IsFreeezeStation(ctx, cardId, para.StoreFreezeNum))
                        {
                            isStoreFreeze = true;
                        }
                    }
                }

                // Ten-second transaction. Card updates run first and must all affect rows;
                // otherwise ERROR_ACCOUNTCHANGED is thrown and nothing commits. Journal/invoice
                // SQL and coupon SQL follow. Complete is reached only after all of them succeed.
                using (var myscope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 0, 10)) { })
                {
                    if (cardSqlObj.Count != DBUtils.ExecuteBatch(ctx, cardSqlObj))
                    {
                        throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED, "");
                    }
                    DBUtils.ExecuteBatch(ctx, sqlObj);
                    if (couponState.Count > 0)
                    {
                        DBUtils.ExecuteBatch(ctx, couponState);
                    }
                    myscope.Complete();
                }

                // The response is the wrapped journal entry. From here the store stands, and later
                // failures are only logged.
                res.ReturnValue = entry.Warp();

                try
                {
                    //储值冻结
                    if (isStoreFreeze)
                    {
                        // The frozen parts are the rate as a percentage of each part. 200
                        // principal and 20 present at rate 30 freeze 60 and 6, 66 in total. The
                        // card's freeze columns are increased and the journal row's are set,
                        // outside the transaction.
                        decimal ramt = amt * para.StoreFreezeRate * Convert.ToDecimal(0.01);
                        decimal pamt = presentAmount * para.StoreFreezeRate * Convert.ToDecimal(0.01);

                        List<string> frezz = new List<string>();
                        var cardFreezeSql = string.Format("/*dialect*/update T_CRM_GUESTCARD set FFREEZEREAL=FFREEZEREAL+{0},FFREEZEPRESENT=FFREEZEPRESENT+{1} where FID={2}", ramt, pamt, cardId);
                        frezz.Add(cardFreezeSql);
                        var journalFreezeSql = string.Format("/*dialect*/update T_CRM_CARDJOURNALACCOUNT set FFREEZEREAL={0},FFREEZEPRESENT={1} where FBILLNO='{2}'", ramt, pamt, entry.FBillNo);
                        frezz.Add(journalFreezeSql);
                        DBUtils.ExecuteBatch(ctx, frezz, frezz.Count);

                        StoreFreezeEntity sfe = new StoreFreezeEntity();
                        sfe.FGUESTCARDID = cardId.ToString();
                        sfe.FSTOREBILLNO = entry.FBillNo;
                        sfe.FSTOREBILLID = seq.FID.ToString();
                        sfe.FFREEZESTATE = "1";
                        sfe.FUNFREEZECONDITION = "1";
                        sfe.FFREEZEREAL = ramt;
                        sfe.FFREEZEPRESENT = pamt;
                        sfe.FFREEZEAMT = ramt + pamt;
                        sfe.FFREEZEDATETIME = DateTime.Now;
                        freezeAmt = sfe.FFREEZEAMT;
                        Logger.Info("CY_CRM_FreezeApi", sfe.ToString());
                        // The freeze bill is added on a background task. Its result is not
                        // awaited, and its errors are not seen by the catch below.
                        Task.Factory.StartNew(() =>
                        {
                            CardCommon.AddFreezeBill(ctx, sfe);
                        });
                    }

                    // A card linked to WeChat (third-party type "1" with a non-empty id) gets a
                    // store notice. Amounts are rounded to two places and the freeze amount is
                    // included. The notice is queued, not sent inline.
                    if (card["FThirdPartyType"].ToString() == "1" && !string.IsNullOrEmpty(card["FThirdPartyId"].ToString()))
                    {
                        WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                        wechatMsg.ntype = 1;
                        wechatMsg.incode = card["FThirdPartyId"].ToString();
                        wechatMsg.itype = 2;
                        wechatMsg.value = decimal.Round(amt, 2);
                        wechatMsg.curvalue = decimal.Round(cardEntry.FCurrentBalance, 2);
                        wechatMsg.score = decimal.Round(presentScore, 2);
                        wechatMsg.curscore = decimal.Round(cardEntry.FUsableTotalScore, 2);
                        wechatMsg.shopname = IxbeNo.DE.Core.CRM.OrganizationHelper.Instance.GetOrgName(ctx, orgId);
                        wechatMsg.presentvalue = decimal.Round(entry.FPresentAmount, 2);
                        wechatMsg.beforevalue = decimal.Round(entry.FLastCurrentBalance, 2);
                        wechatMsg.shopid = (int)orgId;
                        wechatMsg.fposflowid = posFlowId;
                        wechatMsg.freezeamt = freezeAmt;

                        WechatMessageQueue.Instance.EnqueueItem(() =>
                        {
                            WechatManager.Instance.PostMessage(ctx, wechatMsg);
                        });
                    }

                    // A coupon preference hands couponqty coupons of couponid to the card. Their
                    // numbers, joined by commas, and their count are then written onto this
                    // journal row, found by bill number.
                    if (couponid > 0 && couponqty > 0)
                    {
                        IxbeNo.DE.CRM.App.Core.CouponService acs = new IxbeNo.DE.CRM.App.Core.CouponService();
                        List<DynamicObject> coupons = acs.DistributeCouponToGuest(ctx, couponid, couponqty, card["FCardNo"].ToString(), (int)entry.FID, "", "");
                        if (coupons.Count > 0)
                        {
                            string upsql = string.Format("/*dailect*/update T_CRM_CARDJOURNALACCOUNT set FCouponNumber='{0}',FCouponQty={1} where FBILLNO='{2}';", string.Join(",", coupons.Select(s => s["FCouponNo"]).ToList()), coupons.Count, entry.FBillNo);
                            DBUtils.Execute(ctx, upsql);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Errors here leave res unchanged, so the client still sees the committed
                    // store.
                    Logger.Error("StoreCardError", "储值成功后，送券或推送微信消息出错：", ex);
                }
            }
            finally
            {
                // 成功或失败，都必须清除挂失挂起锁定
                UnlockCard(ctx, lockCards);
                //重复校验缓存移除
                CRMCommonService.RemoveFlowId(posFlowId);
            }

            // Logs the elapsed seconds with two decimals and the serialized request. Only reached
            // when no exception escaped.
            Logger.Info("CY_StoreCard", string.Format("{0}s-{1}", (DateTime.Now - opDate).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contactInfo)));

            return res;
        }

        /// <summary>
        /// 会员卡消费及冲销
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private ResponseInfo ConsumeCard(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            // Handles consumption and write-off of a POS bill, chosen by FDirectionId. All work
            // runs inside the HandleToken callback. There is no catch, so failures reach PostData,
            // while finally always unlocks the cards this call took and releases the in-progress
            // flow id. Both directions build card, journal, credit and coupon SQL, commit it in
            // one transaction, and then run referral handling, freeze release, WeChat messages and
            // coupon callbacks.
            var opDate = DateTime.Now;
            List<long> lockCards = new List<long>();
            string posFlowId = string.Empty;
            // Set only after this call has put the flow id into the shared in-progress set, so
            // finally never removes an id that belongs to another request.
            bool flowIdAdded = false;
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    List<WechatTemplateMessage> msgList = new List<WechatTemplateMessage>();
                    List<long> couponIds = new List<long>();
                    // Maps each guest id to its referee id; the first card of a guest wins. After
                    // the commit it drives commission on consumption and share cancelling on
                    // write-off.
                    Dictionary<int, int> comm = new Dictionary<int, int>();
                    long orgId = filter.GetValue<long>("FOrgId");
                    string orgName = IxbeNo.DE.Core.CRM.OrganizationHelper.Instance.GetOrgName(ctx, (int)orgId);
                    DateTime shopDay = filter.GetValue<DateTime>("FShopDay");
                    int userID = filter.GetValue<int>("FUserID");
                    posFlowId = filter.GetValue<string>("FPOSFlowId");
                    if (string.IsNullOrEmpty(posFlowId))
                    {
                        throw new CustomerException(MessageHelper.ERROR_FLOWIDISNULL, "");
                    }

                    // A false result from Add is treated as the same flow id already being
                    // processed, and the call fails with ERROR_BILLPROCESSING. That failure
                    // happens before flowIdAdded is set.
                    if (!CRMCommonService.ConsumeFlowId.Add(posFlowId))
                    {
                        throw new CustomerException(MessageHelper.ERROR_BILLPROCESSING, "");
                    }
                    flowIdAdded = true;
                    string posBillId = filter.GetValue<string>("FPOSBillId");
                    string posBillNo = filter.GetValue<string>("FPOSBillNo");
                    decimal posBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
                    string creditType = filter.GetValue<string>("FCreditType");
                    // A missing credit type defaults to "0" for the credit bills.
                    creditType = string.IsNullOrEmpty(creditType) ? "0" : creditType;
                    char cardless = filter.GetValue<char>("FCardless");
                    int workSpaceID = filter.GetValue<int>("FWorkSpaceID");
                    string moreCount = filter.GetValue<string>("FMoreCount");
                    CurrencyInfo currencyInfo = common.GetDefCurrencyInfo(ctx, orgId);
                    long settleCurrID = currencyInfo.SettleCurrID;
                    long exchangeTypeID = currencyInfo.ExchangeTypeID;
                    int directionID = filter.GetValue<int>("FDirectionId");

                    List<SqlObject> saveSqls = new List<SqlObject>();
                    List<SqlObject> cardSqls = new List<SqlObject>();
                    if (directionID == (int)EM_CardJournalType.消费)
                    {
                        // The check for an earlier consume journal with this flow id runs under
                        // the static lock. The lock is released before the rest of the work
                        // starts.
                        lock (lockobj)
                        {
                            // 检查POS流水是否存在
                            if (cardJournalService.FPosFlowIdIsExists(ctx, posFlowId, orgId, "b70985e87d4246bb870a7e4659da3a5a"))
                            {
                                throw new Exception("账单流水已存在!");
                            }
                        }

                        List<JournalEntry> journalEntrys = new List<JournalEntry>();
                        JournalEntry journalEntry = null;
                        List<CardEntry> cardEntrys = new List<CardEntry>();
                        List<JournalEntry> returnEntrys = new List<JournalEntry>();
                        // 处理账户列表
                        if (filter["FCardJournal"] != null && filter["FCardJournal"].Count() > 0)
                        {
                            // Each card in FCardJournal is loaded as of opDate, checked and locked
                            // before any balance arithmetic. A missing card, or one already
                            // locked, aborts the whole bill; finally still releases the cards
                            // locked before it.
                            filter["FCardJournal"].HandleToken(card =>
                            {
                                string guestCardNo = card.GetValue<string>("FGuestCardID");
                                DynamicObjectCollection cards = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, opDate);
                                DynamicObject dyObj = cards.Count > 0 ? cards[0] : null;
                                if (dyObj == null)
                                {
                                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
                                }

                                //防止高并发
                                CardCommon.VerifyCardStatus(dyObj);

                                long cardId = Convert.ToInt64(dyObj["FGuestCardId"]);
                                LockCard(ctx, guestCardNo, cardId, ref lockCards);

                                // 计算消费积分
                                decimal amt = 0;
                                decimal presentScore = 0;
                                decimal totalPresentScore = 0;
                                decimal currBalance = Convert.ToDecimal(dyObj["FCurrentBalance"]);
                                decimal presentBalance = Convert.ToDecimal(dyObj["FPresentBalance"]);
                                decimal principalBalance = Convert.ToDecimal(dyObj["FPrincipalBalance"]);
                                decimal availBalance = Convert.ToDecimal(dyObj["FAvaliAmt"]);
                                decimal availPrincipalBalance = Convert.ToDecimal(dyObj["FAvaliPrincipal"]);
                                decimal availPresentBalance = Convert.ToDecimal(dyObj["FAvaliPresent"]);
                                decimal preScore = Convert.ToDecimal(dyObj["FTotalScore"]);
                                decimal preAccScore = Convert.ToDecimal(dyObj["FAccumulativeTotalScore"]);
                                decimal availableScore = Convert.ToDecimal(dyObj["FUsableTotalScore"]);
                                decimal pledgeAmount = Convert.ToDecimal(dyObj["FPledgeAmount"]);
                                int guestId = Convert.ToInt32(dyObj["FGuestID"]);
                                int refereeId = Convert.ToInt32(dyObj["FREFEREES"]);

                                if (!comm.ContainsKey(guestId))
                                {
                                    comm.Add(guestId, refereeId);
                                }

                                string cardNo = dyObj["FCardNo"].ToString();
                                string cardSeriNo = dyObj["FCardSeriNo"].ToString();

                                // A card row without level or type still consumes but earns no
                                // consume score.
                                bool isCard = dyObj["FGuestLevel"] != null && dyObj["FGuestCardType"] != null;
                                string guestLevelId = string.Empty;
                                string cardTypeId = string.Empty;
                                if (isCard)
                                {
                                    guestLevelId = dyObj["FGuestLevel"].ToString();
                                    cardTypeId = dyObj["FGuestCardType"].ToString();
                                }

                                // Per-card summary returned to the client. It starts with the
                                // card's balances before the bill. After the receipts it gets the
                                // final principal, present and usable score and the total score
                                // earned, and it keeps the request's direction.
                                JournalEntry cardjournalEntry = new JournalEntry
                                {
                                    FOrgID = orgId,
                                    FPOSFlowId = posFlowId,
                                    //充值券的FDIRECTIONID = 0, 在保存账单明细的时候会报错;
                                    FDirectionID = directionID.ToString(),
                                    //从会员卡信息中取得的数据
                                    FGuestCardID = cardId,
                                    FCardNumber = cardNo,
                                    FLastCurrentBalance = currBalance,
                                    FLastPrincipalBalance = principalBalance,//会员卡信息中的值
                                    FLastPresentBalance = presentBalance,//会员卡信息中的值
                                    FLastTotalScore = preScore,
                                    FLastAccumulativeTotalScore = preAccScore,
                                    FLastUsableTotalScore = availableScore,
                                };
                                List<ReceiptEntry> receiptEntryList = new List<ReceiptEntry>();
                                // Each receipt item becomes a ReceiptEntry. Items with the card
                                // pay type are flagged so that they sort last.
                                card["FReceiptItems"].HandleToken(receiptItem =>
                               {
                                   ReceiptEntry entry = new ReceiptEntry();
                                   entry.FPayType = receiptItem.GetValue<int>("FPayType");
                                   //冗余判断卡的支付方式，扣除CRM积分
                                   if (entry.FPayType == (int)CRMSettleTypeCategory.CARD)
                                   {
                                       entry.IsCardPay = true;
                                   }
                                   entry.FReceiptID = receiptItem.GetValue<int>("FReceiptID");
                                   entry.FAmt = receiptItem.GetValue<decimal>("FAmt");
                                   entry.FPrincipalAmt = receiptItem.GetValue<decimal>("FPrincipalAmt");
                                   entry.FPresentAmt = receiptItem.GetValue<decimal>("FPresentAmt");
                                   entry.FConsumeType = receiptItem.GetValue<string>("FConsumeType");
                                   entry.FConsumePercent = receiptItem.GetValue<string>("FConsumePercent");
                                   entry.FScore = receiptItem.GetValue<decimal>("FScore");
                                   receiptEntryList.Add(entry);
                               });

                                //按照是否会员卡支付排序
                                var receiptTypeList = receiptEntryList.OrderBy(r => r.IsCardPay);
                                // OrderBy on a bool puts false first, so a card's other payment
                                // items are journaled before its card-balance payments.
                                foreach (var receiptEntry in receiptTypeList)
                                {
                                    // One journal entry per receipt item, all sharing the POS bill
                                    // data. FDirectionID is fixed to "1" on these rows.
                                    journalEntry = new JournalEntry();
                                    // 取得储值前的信息
                                    journalEntry.FLastCurrentBalance = currBalance;
                                    journalEntry.FLastPresentBalance = presentBalance;
                                    journalEntry.FLastPrincipalBalance = principalBalance;
                                    // The score Last fields start from the card row. The loop
                                    // after sorting rewrites them from the previous entry.
                                    journalEntry.FLastTotalScore = Convert.ToDecimal(dyObj["FTotalScore"]);
                                    journalEntry.FLastAccumulativeTotalScore = Convert.ToDecimal(dyObj["FAccumulativeTotalScore"]);
                                    journalEntry.FLastUsableTotalScore = Convert.ToDecimal(dyObj["FUsableTotalScore"]);
                                    journalEntry.FGuestCardID = cardId;


                                    journalEntry.FBillTypeID = "b70985e87d4246bb870a7e4659da3a5a";
                                    journalEntry.FOpType = "B";
                                    journalEntry.FPOSFlowId = posFlowId;
                                    journalEntry.FPOSBillId = posBillId;
                                    journalEntry.FPOSBillNo = posBillNo;
                                    journalEntry.FPOSBillAmt = posBillAmt;
                                    journalEntry.FDate = opDate;
                                    journalEntry.FOrgID = orgId;
                                    journalEntry.FSerialNo = cardSeriNo;
                                    journalEntry.FGuestID = guestId;
                                    journalEntry.FCardNumber = cardNo;
                                    journalEntry.FSettleCurrID = settleCurrID;
                                    journalEntry.FExchangeTypeID = exchangeTypeID;
                                    journalEntry.FReceiptTime = opDate;
                                    journalEntry.FReceiptUserID = userID;
                                    journalEntry.FDirectionID = "1";
                                    journalEntry.FUserID = userID;
                                    journalEntry.FWorkSpaceID = workSpaceID;
                                    journalEntry.FShopDay = shopDay;
                                    journalEntry.FMoreCount = moreCount;
                                    int receiptId = receiptEntry.FReceiptID;
                                    journalEntry.FReceiptID = receiptId;
                                    int payType = receiptEntry.FPayType;
                                    amt = receiptEntry.FAmt;
                                    journalEntry.FConsumeAmount = amt;
                                    journalEntry.FReceiptAmount = amt;
                                    journalEntry.FAbstract = string.Empty;
                                    journalEntry.FUserToken = string.Empty;
                                    journalEntry.FPOSCardless = cardless;

                                    switch (payType)
                                    {
                                        case (int)CRMSettleTypeCategory.CARD:
                                            {
                                                decimal principalAmt = receiptEntry.FPrincipalAmt;
                                                decimal presentAmt = receiptEntry.FPresentAmt;
                                                // A card payment must fit the running available
                                                // principal, present and total. With 100 available
                                                // (80 principal, 20 present), paying 50 principal
                                                // and 10 present leaves 30, 10 and 40 for this
                                                // card's next card item. A second item asking for 35
                                                // principal then throws.
                                                if (availPrincipalBalance < principalAmt || availPresentBalance < presentAmt || availBalance < principalAmt + presentAmt)
                                                {
                                                    throw new Exception(string.Format("当前账户可用余额不足以进行消费扣减，当前可用余额：{0}，当前可用本金：{1}，扣减本金：{2}， 当前可用赠金:{3}，扣减赠金：{4}。", availBalance, availPrincipalBalance, principalAmt, availPresentBalance, presentAmt));
                                                }
                                                availPrincipalBalance -= principalAmt;
                                                availPresentBalance -= presentAmt;
                                                availBalance -= principalAmt + presentAmt;
                                                // Current, principal and present balances fall by
                                                // the same amounts as the available figures, so the
                                                // next item starts from the reduced values.
                                                currBalance = currBalance - principalAmt - presentAmt;
                                                principalBalance -= principalAmt;
                                                presentBalance -= presentAmt;
                                                journalEntry.FConsumeType = receiptEntry.FConsumeType;
                                                journalEntry.FConsumePercent = receiptEntry.FConsumePercent;
                                                journalEntry.FPresentConsumeAmount = presentAmt;
                                                journalEntry.FRelConsumeAmount = principalAmt;
                                                journalEntry.IsCardBalanceConsume = true;

                                                //判断赠送
                                                if (CardCommon.IsPresentScore(ctx, orgId))
                                                {
                                                    // When score is given on principal only, the amount
                                                    // behind the consume score becomes the principal
                                                    // part; the present part is ignored.
                                                    amt = principalAmt;//赠送按本金消费金额计算
                                                }
                                            }
                                            break;
                                        case (int)CRMSettleTypeCategory.CRMSCORE:
                                            // Paying with CRM score subtracts FScore from the
                                            // running usable score and records it as this entry's
                                            // deduction.
                                            presentScore = receiptEntry.FScore;
                                            availableScore -= presentScore;//可用积分要扣除

                                            journalEntry.FDeductionDecimal = presentScore;
                                            break;
                                        default:
                                            break;
                                    }

                                    decimal birthDay = 0;
                                    // The birthday value is parsed as a decimal, or stays 0 if
                                    // parsing fails. It is passed to the score scheme as it is.
                                    decimal.TryParse(dyObj["FBirthday"].ToString(), out birthDay);
                                    // The consume score for this item comes from the scheme, by
                                    // level, type, amount, receipt and birthday. It is added to
                                    // the card's running usable and accumulated score and to the
                                    // card's total earned.
                                    presentScore = (isCard
                                            ? ConsPrefSchemeService.GetConsumeScore(ctx, orgId,
                                                                                   shopDay, guestLevelId,
                                                                                    cardTypeId, amt, receiptId, birthDay)
                                            : 0);
                                    totalPresentScore += presentScore;
                                    availableScore += presentScore;
                                    preAccScore += presentScore;

                                    journalEntry.FPointDecimal = presentScore;

                                    // 计算结果
                                    journalEntry.FCurrentBalance = currBalance;
                                    journalEntry.FPresentBalance = presentBalance;
                                    journalEntry.FPrincipalBalance = principalBalance;

                                    // These score totals are provisional. The loop after sorting
                                    // recomputes total, accumulated and usable score from the
                                    // previous entry.
                                    journalEntry.FTotalScore = preAccScore;
                                    journalEntry.FAccumulativeTotalScore = preAccScore;
                                    journalEntry.FUsableTotalScore = availableScore;
                                    journalEntrys.Add(journalEntry);
                                }
                                //运行到此处不在有异常，更新卡账户信息
                                cardEntrys.Add(new CardEntry
                                {
                                    FID = cardId,
                                    FCurrentBalance = currBalance,
                                    FPresentBalance = presentBalance,
                                    FPrincipalBalance = principalBalance,

                                    FTotalScore = preScore + availableScore - cardjournalEntry.FLastUsableTotalScore,
                                    FAccumulativeTotalScore = preAccScore,
                                    FUsableTotalScore = availableScore,
                                    FPresentConsumeAmount = cardjournalEntry.FLastPresentBalance - presentBalance,
                                    FRelConsumeAmount = cardjournalEntry.FLastPrincipalBalance - principalBalance,  //用储值前账号本金金额-储值后账号本金余额
                                    FPledgeAmount = pledgeAmount,   //用原始预收预储
                                    FVersion = Convert.ToInt32(dyObj["FVersion"]),
                                });
                                // The card entry just added sets total score to the previous total
                                // plus the net change in usable score: total 500, usable 300
                                // before and 320 after gives 520. Consumed present and principal
                                // are the drops in those balances. The summary entry gets its
                                // final values only after that card entry is built.
                                cardjournalEntry.FPrincipalBalance = principalBalance;
                                cardjournalEntry.FPresentBalance = presentBalance;
                                cardjournalEntry.FUsableTotalScore = availableScore;
                                cardjournalEntry.FPointDecimal = totalPresentScore;
                                returnEntrys.Add(cardjournalEntry);

                                // WeChat consume notices are only collected here. They are queued
                                // after the commit.
                                if (dyObj["FThirdPartyType"].ToString() == "1" && !string.IsNullOrEmpty(dyObj["FThirdPartyId"].ToString()))
                                {
                                    WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                                    wechatMsg.ntype = 1;
                                    wechatMsg.incode = dyObj["FThirdPartyId"].ToString();
                                    wechatMsg.itype = 1;
                                    wechatMsg.value = decimal.Round(posBillAmt, 2);
                                    wechatMsg.curvalue = decimal.Round(currBalance, 2);
                                    wechatMsg.score = decimal.Round(totalPresentScore, 2);
                                    wechatMsg.curscore = decimal.Round(availableScore, 2);
                                    wechatMsg.shopname = orgName;
                                    wechatMsg.shopid = (int)orgId;
                                    wechatMsg.fposflowid = posFlowId;
                                    msgList.Add(wechatMsg);
                                }
                            });
                        }

                        // 处理授信账户
                        List<AgreementEntry> agreeEntrys = new List<AgreementEntry>();
                        AgreementEntry agreeEntry = null;
                        if (filter["FAgreement"] != null && filter["FAgreement"].Count() > 0)
                        {
                            // Each FAgreement item becomes a credit bill for its agreement and
                            // guest, with a positive credit amount and write-off flag "0". Bill
                            // numbers are assigned later, in one batch.
                            filter["FAgreement"].HandleToken(agreeInfo =>
                            {
                                long agreementId = agreeInfo.GetValue<long>("FAgreementId");
                                int guestId = agreeInfo.GetValue<int>("FGuestId");
                                decimal creditAmt = agreeInfo.GetValue<decimal>("FCreditAmt");
                                int receiptId = agreeInfo.GetValue<int>("FReceiptID");
                                agreeEntry = new AgreementEntry();
                                agreeEntry.FBillTypeID = "1ea944c13c2745bcaf97bdbfc5ecd1b5";
                                agreeEntry.FDate = opDate;
                                agreeEntry.FStoreOrgID = orgId;
                                agreeEntry.FReceiptID = receiptId;
                                agreeEntry.FCurrencyID = settleCurrID;
                                agreeEntry.FExchangeTypeID = exchangeTypeID;
                                agreeEntry.FGuestID = guestId;
                                agreeEntry.FCreditAmount = creditAmt;
                                agreeEntry.FAgreementID = agreementId;
                                agreeEntry.FUserID = userID;
                                agreeEntry.FIsWriteOff = "0";
                                agreeEntry.FPOSFlowId = posFlowId;
                                agreeEntry.FPOSBillId = posBillId;
                                agreeEntry.FPOSBillNo = posBillNo;
                                agreeEntry.FPOSBillAmt = posBillAmt;
                                agreeEntry.FShopDay = shopDay;
                                agreeEntry.FMoreCount = moreCount;
                                agreeEntry.FCreditType = creditType;
                                agreeEntrys.Add(agreeEntry);
                            });
                        }

                        // 处理挂账说明
                        List<CreditDescriptionEntry> creditDescriptionEntrys = new List<CreditDescriptionEntry>();
                        CreditDescriptionEntry creditDesEntry = null;
                        if (filter["FCreditDescription"] != null && filter["FCreditDescription"].Count() > 0)
                        {
                            // Credit descriptions from the request. On save, the existing
                            // descriptions for the first entry's org, POS bill and agreement are
                            // deleted, then every entry is inserted.
                            filter["FCreditDescription"].HandleToken(creditDesInfo =>
                            {
                                creditDesEntry = new CreditDescriptionEntry();
                                creditDesEntry.FEntryID = creditDesInfo.GetValue<int>("FEntryID");
                                creditDesEntry.FOrgID = creditDesInfo.GetValue<long>("FOrgID");
                                creditDesEntry.FPosBillID = creditDesInfo.GetValue<string>("FPOSBILLID");
                                creditDesEntry.FAgreementID = creditDesInfo.GetValue<long>("FAgreementID");
                                creditDesEntry.FCreditContent = creditDesInfo.GetValue<string>("FCreditContent");
                                creditDesEntry.FCreditAmount = creditDesInfo.GetValue<decimal>("FCreditAmount");
                                creditDesEntry.FCreditDescription = creditDesInfo.GetValue<string>("FCreditDescription");
                                creditDescriptionEntrys.Add(creditDesEntry);
                            });
                        }

                        // Card updates go into their own list so the transaction can count their
                        // affected rows.
                        foreach (CardEntry cardEntry in cardEntrys)
                        {
                            cardSqls.Add(cardJournalService.GetCardSqlObject(cardEntry));
                        }

                        // 按顺序重新计算流水积分
                        journalEntrys.Sort(JournalEntry.Compare);
                        // After sorting with JournalEntry.Compare, each entry gets a new FID, a
                        // bill number and the current time, and its score chain is rebuilt. Entry
                        // i starts from entry i-1's totals and adds points minus deduction.
                        // Starting from usable 100, an entry earning 5 gives 105, then one
                        // deducting 20 gives 85.
                        int journalCount = journalEntrys.Count;
                        for (int i = 0; i < journalCount; i++)
                        {
                            CardJournalSequence seq = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_ConsumeCard);
                            JournalEntry journal = journalEntrys[i];
                            journal.FID = seq.FID;
                            journal.FBillNo = seq.FBillNo;
                            journal.FDate = DateTime.Now;
                            if (i > 0)
                            {
                                journal.FLastTotalScore = journalEntrys[i - 1].FTotalScore;
                                journal.FLastAccumulativeTotalScore = journalEntrys[i - 1].FAccumulativeTotalScore;
                                journal.FLastUsableTotalScore = journalEntrys[i - 1].FUsableTotalScore;
                            }
                            journal.FTotalScore = journal.FLastTotalScore + journal.FPointDecimal - journal.FDeductionDecimal;
                            journal.FAccumulativeTotalScore = journal.FLastAccumulativeTotalScore + journal.FPointDecimal - journal.FDeductionDecimal;
                            journal.FUsableTotalScore = journal.FLastUsableTotalScore + journal.FPointDecimal - journal.FDeductionDecimal;
                            saveSqls.Add(cardJournalService.GetCardJournalSqlObject(journal));
                        }

                        int agreeCount = agreeEntrys.Count;
                        if (agreeCount > 0)
                        {
                            // One bill number is drawn per credit bill. Each bill also changes the
                            // agreement and the agreement-guest item by its credit amount.
                            List<BillNoInfo> billnos = common.GetBillNo(ctx, "DE_CRM_CreditBill", agreeCount);
                            for (int i = 0; i < agreeCount; i++)
                            {
                                AgreementEntry agreeBill = agreeEntrys[i];
                                agreeBill.FBillNo = billnos[i].BillNo;
                                saveSqls.Add(CreditBillService.GetCreditBillSqlObject(agreeBill));
                                saveSqls.Add(agreeManageService.GetAgreementSqlObject(agreeBill.FAgreementID, agreeBill.FCreditAmount, 0));
                                saveSqls.Add(agreeManageService.GetAgreementItemSqlObject(agreeBill.FAgreementID, agreeBill.FGuestID, agreeBill.FCreditAmount, 0));
                            }
                        }

                        int desCount = creditDescriptionEntrys.Count;
                        if (desCount > 0)
                        {
                            saveSqls.Add(CreditBillService.GetCreditDelDescriptionSqlObject(creditDescriptionEntrys[0].FOrgID, creditDescriptionEntrys[0].FPosBillID, creditDescriptionEntrys[0].FAgreementID));
                            foreach (CreditDescriptionEntry desEntry in creditDescriptionEntrys)
                            {
                                saveSqls.Add(CreditBillService.GetCreditInsertDescriptionSqlObject(desEntry));
                            }
                        }

                        // Order lines are recorded per food item for the POS bill. FPOSBillId must
                        // parse as an int; otherwise the call fails before anything is written.
                        if (filter["FOrderDetail"] != null)
                        {
                            foreach (JToken orderItem in filter["FOrderDetail"])
                            {
                                //账单的FQty是小数，需要从前台取到。
                                var posbillFood = new PosBillFoodEntry()
                                {
                                    FOrgId = (int)orgId,
                                    FPOSBillId = int.Parse(posBillId),
                                    FoodId = orderItem.GetValue<int>("FoodId"),
                                    FoodName = orderItem.GetValue<string>("FoodName"),
                                    FAmt = orderItem.GetValue<decimal>("FAmt"),
                                    FQty = orderItem.GetValue<decimal>("FQty"),
                                };
                                saveSqls.Add(crmCommonService.RecordPosBillFoodDetail(posbillFood));
                            }
                        }
                        // The response is the list of per-card summaries.
                        res.ReturnValue = returnEntrys;
                    }
                    else if (directionID == (int)EM_CardJournalType.冲销)
                    {
                        // Write-off path. The journal rows for this flow id must all be unreversed
                        // and must match the request's receipt count. Every card must exist, pass
                        // the status check and be locked. Every consumed card must be enabled and
                        // audited.
                        List<AgreementEntry> agreeEntrys = new List<AgreementEntry>();
                        List<DynamicObject> consumeJournalObjs = new List<DynamicObject>();
                        List<DynamicObject> consumeJournal = new List<DynamicObject>();
                        // 处理账户列表
                        if (filter["FCardJournal"] != null && filter["FCardJournal"].Count() > 0)
                        {
                            //检查流水总记录是否存在，存在则取消，不存在则抛出异常
                            consumeJournalObjs = cardJournalService.GetJournalInfoDetail(ctx, posFlowId, orgId).ToList();
                            int count = 0;
                            filter["FCardJournal"].HandleToken(card =>
                            {
                                string guestCardNo = card.GetValue<string>("FGuestCardID");
                                DynamicObjectCollection cardJournalObj = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, opDate);
                                DynamicObject dyObj = cardJournalObj.Count > 0 ? cardJournalObj[0] : null;
                                if (dyObj != null)
                                {
                                    //防止高并发
                                    CardCommon.VerifyCardStatus(dyObj);

                                    long cardId = Convert.ToInt64(dyObj["FGuestCardId"]);
                                    int guestId = Convert.ToInt32(dyObj["FGuestID"]);
                                    int refereeId = Convert.ToInt32(dyObj["FREFEREES"]);
                                    if (!comm.ContainsKey(guestId))
                                    {
                                        comm.Add(guestId, refereeId);
                                    }
                                    LockCard(ctx, guestCardNo, cardId, ref lockCards);
                                    card["FReceiptItems"].HandleToken(receiptItem =>
                                    {
                                        // Counts receipt items across all cards, and the total
                                        // must equal the number of journal rows found. Two cards
                                        // with 2 and 1 items need exactly 3 rows.
                                        count += 1;
                                    });
                                }
                                else
                                {
                                    throw new Exception(string.Format("{0}{1}", "找不到会员卡", guestCardNo));
                                }
                            });

                            // A row already carrying direction "2" means the bill has been
                            // reversed before.
                            if (consumeJournalObjs.Any(obj => obj["FDirectionId"].ToString() == "2"))
                            {
                                throw new Exception(string.Format(ResManager.LoadKDString("流水号为{0}的账单已冲销", "016002000000839", SubSystemType.CRM), posFlowId));
                            }

                            if (consumeJournalObjs.Count != count)
                            {
                                throw new Exception(string.Format(ResManager.LoadKDString("流水号为{0}的账单无效", "016002000000838", SubSystemType.CRM), posFlowId));
                            }
                            consumeJournal = cardJournalService.GetConsumeJournalInfo(ctx, posFlowId, orgId).ToList();

                            consumeJournal.ForEach(dyObj =>
                            {
                                // A consumed card with forbid status "B", or a status other than
                                // "C", stops the write-off.
                                if (dyObj["fcardforbidstatus"].ToString() == "B")
                                {
                                    throw new Exception(string.Format("{0}{1}", "会员卡已被禁用", dyObj["FCardNumber"]));
                                }
                                if (dyObj["fcardstatus"].ToString() != "C")
                                {
                                    throw new Exception(string.Format("{0}{1}", "会员卡状态未审核", dyObj["FCardNumber"]));
                                }
                            });
                        }
                        //处理授信账户
                        if (filter["FAgreement"] != null && filter["FAgreement"].Count() > 0)
                        {
                            DynamicObjectCollection dyBillObj = CreditBillService.GetCreditBillInfo(ctx, orgId, posFlowId);

                            // The existing credit bills for this flow must equal the requested
                            // agreements in number, and none may have received any amount.
                            if (dyBillObj.Count != filter["FAgreement"].Count() || dyBillObj.Any(dyObj => Convert.ToDecimal(dyObj["FRedeivedAmount"]) > 0))
                            {
                                throw new Exception(string.Format(ResManager.LoadKDString("流水号为{0}的挂账账单无效", "016002000000840", SubSystemType.CRM), posFlowId));
                            }

                            AgreementEntry agreeEntry = null;
                            filter["FAgreement"].HandleToken(agreeInfo =>
                            {
                                long agreementId = agreeInfo.GetValue<long>("FAgreementId");
                                int guestId = agreeInfo.GetValue<int>("FGuestId");
                                // The credit amount is negated, so the reversing bill offsets the
                                // original: 80 credited becomes -80, with write-off flag "1".
                                decimal count = -1 * agreeInfo.GetValue<decimal>("FCreditAmt");
                                int receiptId = agreeInfo.GetValue<int>("FReceiptID");
                                agreeEntry = new AgreementEntry();
                                agreeEntry.FBillTypeID = "1ea944c13c2745bcaf97bdbfc5ecd1b5";
                                agreeEntry.FDate = opDate;
                                agreeEntry.FStoreOrgID = orgId;
                                agreeEntry.FReceiptID = receiptId;
                                agreeEntry.FCurrencyID = settleCurrID;
                                agreeEntry.FExchangeTypeID = exchangeTypeID;
                                agreeEntry.FGuestID = guestId;
                                agreeEntry.FCreditAmount = count;
                                agreeEntry.FAgreementID = agreementId;
                                agreeEntry.FUserID = userID;
                                agreeEntry.FIsWriteOff = "1";
                                agreeEntry.FPOSFlowId = posFlowId;
                                agreeEntry.FPOSBillId = posBillId;
                                agreeEntry.FPOSBillNo = posBillNo;
                                agreeEntry.FPOSBillAmt = posBillAmt;
                                agreeEntry.FShopDay = shopDay;
                                agreeEntry.FMoreCount = moreCount;
                                agreeEntry.FCreditType = creditType;
                                agreeEntrys.Add(agreeEntry);
                            });
                        }

                        // CardWriteOff builds the reversal SQL from the loaded journal rows. The
                        // POS bill's food lines are reversed as well, which again needs an integer
                        // FPOSBillId.
                        saveSqls.AddRange(cardJournalService.CardWriteOff(ctx, opDate, userID,
                                          consumeJournalObjs, consumeJournal));

                        //POS菜品核销
                        saveSqls.AddRange(CardCommon.GetCRMPosBillFoodWriteOffSql(ctx, (int)orgId, int.Parse(posBillId)));

                        int agreeCount = agreeEntrys.Count;
                        if (agreeCount > 0)
                        {
                            List<BillNoInfo> billnos = common.GetBillNo(ctx, "DE_CRM_CreditBill", agreeCount);
                            for (int i = 0; i < agreeCount; i++)
                            {
                                AgreementEntry agreeBill = agreeEntrys[i];
                                agreeBill.FBillNo = billnos[i].BillNo;
                                saveSqls.Add(CreditBillService.GetCreditBillSqlObject(agreeBill));
                                saveSqls.Add(agreeManageService.GetAgreementSqlObject(agreeBill.FAgreementID, agreeBill.FCreditAmount, 0));
                                saveSqls.Add(agreeManageService.GetAgreementItemSqlObject(agreeBill.FAgreementID, agreeBill.FGuestID, agreeBill.FCreditAmount, 0));
                                // Each reversing bill also deletes the credit descriptions for
                                // this POS bill and agreement. After the loop, the flow's credit
                                // bills are closed.
                                saveSqls.Add(CreditBillService.GetCreditDelDescriptionSqlObject(orgId, posBillId, agreeBill.FAgreementID));
                            }
                            //更新授信账单的FBILLPAY为Close
                            saveSqls.Add(CreditBillService.GetCreditBillCloseSqlObject(orgId, posFlowId, userID, opDate));
                        }

                        // Write-off notices report the bill amount, the card balance before the
                        // consumption, and the usable score minus the score that consumption
                        // earned.
                        foreach (DynamicObject dyObj in consumeJournal)
                        {
                            if (dyObj["FThirdPartyType"].ToString() == "1" && !string.IsNullOrEmpty(dyObj["FThirdPartyId"].ToString()))
                            {
                                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                                wechatMsg.ntype = 1;
                                wechatMsg.incode = dyObj["FThirdPartyId"].ToString();
                                wechatMsg.itype = 11;
                                wechatMsg.value = decimal.Round(posBillAmt, 2);
                                wechatMsg.curvalue = decimal.Round(Convert.ToDecimal(dyObj["FLastCurrentBalance"]), 2);
                                wechatMsg.score = decimal.Round(Convert.ToDecimal(dyObj["fconsumescore"]), 2);
                                wechatMsg.curscore = decimal.Round(Convert.ToDecimal(dyObj["fusabletotalscore"]) - Convert.ToDecimal(dyObj["fconsumescore"]), 2);
                                wechatMsg.shopname = orgName;
                                wechatMsg.shopid = (int)orgId;
                                wechatMsg.fposflowid = posFlowId;
                                msgList.Add(wechatMsg);
                            }
                        }
                        res.ReturnValue = ResManager.LoadKDString("冲销成功", "016002000000841", SubSystemType.CRM);
                    }

                    // Coupon state SQL is built for both directions, with directionID passed as
                    // the operation state. Any invalid coupon throws before the commit.
                    if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
                    {
                        saveSqls.AddRange(BuildCouponUsed(ctx, filter, directionID, orgId, userID, opDate, posBillId, posBillNo, posBillAmt));
                    }
                    // 处理优惠券列表
                    if (directionID == (int)EM_CardJournalType.消费 && filter["FCoupons"] != null &&
                        filter["FCoupons"].Count() > 0)
                    {
                        // Only consumption collects coupon ids, for the coupon callbacks after the
                        // commit.
                        filter["FCoupons"].HandleToken(coupon =>
                        {
                            couponIds.Add(coupon.GetValue<long>("FCouponId"));
                        });
                    }

                    // Card statements run one at a time and their affected rows are summed. A
                    // shortfall throws ERROR_ACCOUNTCHANGED, and the scope rolls back without
                    // writing journals, credit bills, food lines or coupon states.
                    using (KDTransactionScope myScope = new KDTransactionScope(TransactionScopeOption.Required) { })
                    {
                        int ret = 0;
                        cardSqls.ForEach(p =>
                        {
                            ret += DBUtils.Execute(ctx, p.Sql, p.Param);
                        });

                        if (cardSqls.Count != ret)
                        {
                            throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED, "");
                        }

                        DBUtils.ExecuteBatch(ctx, saveSqls);
                        myScope.Complete();
                    }

                    if (directionID == (int)EM_CardJournalType.消费)
                    {
                        // After a committed consumption, frozen amounts are released for each
                        // locked card on a background task.
                        Task.Factory.StartNew(() =>
                        {
                            foreach (long cardId in lockCards)
                            {
                                CardCommon.ConsumeOffFreeze(ctx, cardId);
                            }
                        });

                        // Commission is tried for each guest with a positive referee. It stops at
                        // the first guest for which CommissionRelation returns true.
                        if (comm.Count > 0)
                        {
                            foreach (var p in comm)
                            {
                                if (p.Key > 0 && p.Value > 0 &&
                                    CardCommon.CommissionRelation(ctx, orgId, p.Key, p.Value, posBillAmt, posFlowId))
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (directionID == (int)EM_CardJournalType.冲销)
                    {
                        // On write-off, share journal cancelling is called for the flow id once
                        // per guest that has a positive referee.
                        foreach (var p in comm)
                        {
                            if (p.Key > 0 && p.Value > 0)
                            {
                                CardCommon.ShareJournalCancel(ctx, posFlowId);
                            }
                        }
                    }


                    // Messages and coupon callbacks are queued here. A failure while queuing or
                    // reading coupons is only logged and does not undo the committed bill.
                    try
                    {
                        foreach (WechatTemplateMessage msg in msgList)
                        {
                            WechatMessageQueue.Instance.EnqueueItem(() =>
                            {
                                WechatManager.Instance.PostMessage(ctx, msg);
                            });
                        }

                        //会员发券
                        foreach (long cardId in couponIds)
                        {
                            // For each used coupon id, the coupon's batch rule, type, activity,
                            // publish time and end time are read. Coupons tied to a batch rule get
                            // a WeChat coupon callback.
                            string sql = string.Format("/*dialect*/select t.FNUMBER, ISNULL(t.FBATCHRULEID,0)FBATCHRULEID,t.FCouponType ,a.FACTIVITYID,CONVERT(DECIMAL(23,10),t.FPUBLISHDATE) FPublishDate,CONVERT(DECIMAL(23,10), t.FENDTIME) FEndTime,t.FPrizeString from T_CRM_COUPON t left join T_CRM_CouponBatchCreate a on a.FID= t.FBATCHRULEID where t.FID={0}", cardId);
                            DynamicObjectCollection dyObj = DBUtils.ExecuteDynamicObject(ctx, sql);
                            if (dyObj.Count > 0)
                            {
                                var dy = dyObj[0];
                                int ruleId = Convert.ToInt32(dy["FBATCHRULEID"]);
                                string activeId = Convert.ToString(dy["FACTIVITYID"]);

                                decimal publishDate = Convert.ToDecimal(dy["FPublishDate"]);
                                decimal endDate = Convert.ToDecimal(dy["FEndTime"]);
                                string prizeString = Convert.ToString(dy["FPrizeString"]);
                                if (ruleId > 0)
                                {
                                    WechatMessageQueue.Instance.EnqueueItem(() =>
                                    {
                                        WechatManager.Instance.ConsumeCoupon(ctx, ruleId, Convert.ToInt32(dy["FCouponType"]), Convert.ToString(dy["FNUMBER"]),
                                                                             activeId, publishDate, endDate, prizeString);
                                    });
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.Error("CY_Consume_Wechat_Error", KDObjectConverter.SerializeObject(contactInfo), ex);
                    }
                }
                finally
                {
                    // Runs whether the bill committed or failed. Cards this call locked are
                    // unlocked, and the flow id leaves the in-progress set only if this call added
                    // it.
                    UnlockCard(ctx, lockCards);
                    if (flowIdAdded)
                    {
                        CRMCommonService.ConsumeFlowId.Remove(posFlowId);
                    }
                }
            });
            // Timing log; skipped when an exception escapes.
            Logger.Info("CY_ConsumeCard", string.Format("{0}s-{1}", (DateTime.Now - opDate).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contactInfo)));
            return res;
        }
        /// <summary>
        /// Inserts a network-control row for the card under this class's key and the current org. A
        /// false result means the card is held by another operation, and ERROR_CARDLOCKED is
        /// thrown. The id is added to lockCards only after success, so UnlockCard releases only
        /// locks this call took.
        /// </summary>
        internal static void LockCard(Context ctx, string guestCardNo, long guestCardId, ref List<long> lockCards)
        {
            var ret = netWorkCtrl.InsertNetworkCtrl(ctx, guestCardId, guestCardNo, NetCtrlCode, ctx.CurrentOrganizationInfo.ID);
            if (!ret)
            {
                throw new CustomerException(MessageHelper.ERROR_CARDLOCKED, "");
            }
            //记录锁住的卡
            lockCards.Add(guestCardId);
        }

        /// <summary>
        /// Deletes the network-control rows for the given cards under the same key in one call. An
        /// empty list makes no call.
        /// </summary>
        internal static void UnlockCard(Kingdee.BOS.Context ctx, List<long> cardIds)
        {
            if (cardIds.Count > 0)
            {
                netWorkCtrl.DeleteNetworkCtrl(ctx, cardIds, NetCtrlCode);
            }
        }

        /// <summary>
        /// Checks each FCoupons item against its stored state and returns one state-update SQL per
        /// coupon. fOpState 1 means use, 2 means restore, and any other value means write-off. The
        /// first invalid or missing coupon throws, so either every coupon yields SQL or none does.
        /// </summary>
        private List<SqlObject> BuildCouponUsed(Context ctx, JToken filter, int fOpState, long orgId, long userID, DateTime opDate, string posBillId, string posBillNo, decimal posBillAmt)
        {
            List<SqlObject> couponStates = new List<SqlObject>();
            if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
            {
                // 优惠券状态
                List<CouponStateEntry> stateEntrys = new List<CouponStateEntry>();
                CouponStateEntry stateEntry = null;
                filter["FCoupons"].HandleToken(coupon =>
                {
                    // FCouponId must be an integer string, or int.Parse throws.
                    int couponId = int.Parse(coupon["FCouponId"].ToString());

                    DataTable dt = CouponService.GetCouponInfo(ctx, orgId, couponId);
                    DataRow dr = dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    if (dr != null)
                    {
                        //优惠券表里有编号属性FNUMBER, 这里不再使用卡的编号作为优惠券编号。
                        string couponNo = dr["FCouponNo"].ToString();

                        int state = int.Parse(dr["FState"].ToString());

                        string puludate;
                        string assendate;
                        string shareByUse;
                        DateTime puludateTime = Convert.ToDateTime(dr["FPublishDate"]);
                        // Publish and end times are cut to dates, so validity runs from the start
                        // of the publish day to the end of the end day.
                        puludate = puludateTime.ToString("yyyy-MM-dd");
                        DateTime assendTime = Convert.ToDateTime(dr["FEndTimeStr"]);
                        assendate = assendTime.ToString("yyyy-MM-dd");
                        //未发放的卡券不能使用
                        if ((state & 0x03) != 3)
                        {
                            // FState holds flags: bit 0 set means fetched, bits 0 and 1 both set
                            // mean distributed, bit 2 set means used. Every operation here needs
                            // both low bits. State 3 (distributed, unused) and 7 (distributed,
                            // used) pass; state 1 (fetched only) fails.
                            throw new Exception(string.Format(COUPONNOTDISTRIBUTE, couponNo));
                        }

                        //使用
                        if (fOpState == 1)
                        {
                            //检查不能重复使用 
                            if (((state >> 2) & 0x01) == 1)
                            {
                                // Use needs bit 2 clear, so state 7 counts as already used and
                                // fails.
                                throw new Exception(string.Format(COUPONUSED, couponNo));
                            }
                            //检查是否存在使用次数
                            shareByUse = dr["FUSEBYSHARE"].ToString();
                            // Share-gated coupons (FUSEBYSHARE "1") need at least FUseByShareNum
                            // shares. Two shares against three required fails.
                            if (shareByUse == "1" && Convert.ToInt32(dr["FSHARENUM"]) < Convert.ToInt32(dr["FUseByShareNum"])) //FSHARENUM  分享使用次数
                            {
                                throw new Exception(string.Format(COUPONSHAREBYUSE, couponNo));
                            }
                            //卡券使用的有效期检查
                            if (opDate < Convert.ToDateTime(puludate) || opDate >= Convert.ToDateTime(assendate).AddDays(1))
                            {
                                // The lower bound is midnight of the publish day. The upper bound
                                // is midnight after the end day, excluded. A use late on the end
                                // day still passes.
                                throw new Exception(string.Format(COUPONEFFICEDAY, couponNo));
                            }
                            // The use entry records the org, operator, time, POS bill and the
                            // discount from the item's Amt. Amt must parse as a decimal.
                            stateEntry = new CouponStateEntry()
                            {
                                FOrgID = orgId,
                                FOperaterId = userID,
                                FOpTime = opDate,
                                FPOSBillId = posBillId,
                                FPOSBillNo = posBillNo,
                                FPOSBillAmt = posBillAmt,
                                FDiscAmt = Decimal.Parse(coupon["Amt"].ToString()),
                                FCouponState = (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Used,
                                FOpState = fOpState
                            };

                        }
                        else if (fOpState == 2)//恢复
                        {
                            //检查是已经使用
                            if (((state >> 2) & 0x01) != 1)
                            {
                                // Restore needs the used bit set. It records only the coupon state
                                // and the operation.
                                throw new Exception(string.Format(COUPONNOTUSED, couponNo));
                            }
                            stateEntry = new CouponStateEntry()
                            {
                                FCouponState = (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Used,
                                FOpState = fOpState
                            };

                        }
                        else//冲销
                        {

                            //检查是已经使用
                            if (((state >> 2) & 0x01) != 1)
                            {
                                // Write-off also needs the used bit set. It adds the POS bill id
                                // to the entry.
                                throw new Exception(string.Format(COUPONNOTUSED, couponNo));
                            }
                            stateEntry = new CouponStateEntry()
                            {
                                FPOSBillId = posBillId,
                                FCouponState = (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Used,
                                FOpState = fOpState
                            };
                        }

                        stateEntry.FCouponId = couponId;
                        stateEntrys.Add(stateEntry);
                    }
                    else
                    {
                        throw new Exception(string.Format(COUPONNOTFOUD, couponId));
                    }
                });

                foreach (CouponStateEntry entry in stateEntrys)
                {
                    // SQL is produced only after every coupon has passed its checks.
                    couponStates.Add(CouponService.GetUpStateSqlObject(entry));
                }
            }

            return couponStates;
        }

        /// <summary>
        /// Same pattern for distribution. Every coupon must be fetched (bit 0). With fOpState 1 it
        /// must not yet be distributed, and the entry records org, operator, time, POS bill and
        /// guest. Any other fOpState recalls a distributed coupon. Any failure throws before any
        /// SQL is produced.
        /// </summary>
        private List<SqlObject> BuildCouponDistribute(Context ctx, JToken filter, int fOpState, long orgId, long userID, DateTime opDate, string posBillId, string posBillNo, decimal posBillAmt, int guestID = 0)
        {
            List<SqlObject> couponStates = new List<SqlObject>();
            if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
            {
                // 优惠券状态
                List<CouponStateEntry> stateEntrys = new List<CouponStateEntry>();
                CouponStateEntry stateEntry = null;

                filter["FCoupons"].HandleToken(coupon =>
                {
                    int couponId = int.Parse(coupon["FCouponId"].ToString());

                    DataTable dt = CouponService.GetCouponInfo(ctx, orgId, couponId);
                    DataRow dr = dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    if (dr != null)
                    {
                        string couponNo = dr["FCouponNo"].ToString();

                        int state = int.Parse(dr["FState"].ToString());

                        if ((state & 0x01) != 1)
                        {
                            throw new Exception(string.Format(COUPONNOTFETCHED, couponNo));
                        }

                        //发放
                        if (fOpState == 1)
                        {
                            //检查不能重复发放
                            if ((state & 0x03) == 3)
                            {
                                // State 3 or 7 counts as already distributed; state 1 can be
                                // distributed.
                                throw new Exception(string.Format(COUPONDISTRIBUTE, couponNo));
                            }

                            stateEntry = new CouponStateEntry()
                            {
                                FOrgID = orgId,
                                FOperaterId = userID,
                                FOpTime = opDate,
                                FPOSBillId = posBillId,
                                FPOSBillNo = posBillNo,
                                FPOSBillAmt = posBillAmt,
                                FCouponState = (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Distribute,
                                FGuestID = guestID,
                                FOpState = fOpState
                            };

                        }
                        else//收回券
                        {
                            //检查已经发放了未使用，才能收回
                            if ((state & 0x03) != 3)
                            {
                                // A recall needs both low bits set: state 3 can be recalled, state
                                // 1 cannot.
                                throw new Exception(string.Format(COUPONNOTDISTRIBUTE, couponNo));
                            }

                            stateEntry = new CouponStateEntry()
                            {
                                FCouponState = (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Distribute,
                                FGuestID = guestID,
                                FOpState = fOpState
                            };
                        }

                        stateEntry.FCouponId = couponId;
                        stateEntrys.Add(stateEntry);
                    }
                    else
                    {
                        throw new Exception(string.Format(COUPONNOTFOUD, couponId));
                    }
                });

                foreach (CouponStateEntry entry in stateEntrys)
                {
                    couponStates.Add(CouponService.GetUpStateSqlObject(entry));
                }
            }

            return couponStates;
        }

        /// <summary>
        /// 券发放，使用，解除
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private ResponseInfo UpCouponState(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            // Local UPCOUPONSTATE handler. FCouponState picks distribution or use handling,
            // FOpState picks the operation, and the resulting SQL runs in one transaction. With no
            // FCoupons nothing happens, and the response stays successful with no value. Any other
            // coupon state runs an empty batch. Errors are caught and returned as Result false
            // with the message.
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    List<SqlObject> couponStates = new List<SqlObject>();

                    if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
                    {
                        int orgId = filter.GetValue<int>("FOrgId");
                        long userID = filter.GetValue<long>("FOperaterId");
                        DateTime opDate = filter.GetValue<DateTime>("FOpTime");
                        string posBillId = filter.GetValue<string>("FPOSBillId");
                        string posBillNo = filter.GetValue<string>("FPOSBillNo");
                        decimal posBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
                        int fCouponState = filter.GetValue<int>("FCouponState");
                        int fopState = filter.GetValue<int>("FOpState");

                        if (fCouponState == (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Distribute)
                        {
                            int guestID = filter.GetValue<int>("FGuestID");
                            couponStates.AddRange(BuildCouponDistribute(ctx, filter, fopState, orgId, userID, opDate, posBillId, posBillNo, posBillAmt, guestID));
                            res.ReturnValue = ResManager.LoadKDString("卷发放成功", "016002000000851", SubSystemType.CRM);
                        }
                        else if (fCouponState == (int)IxbeNo.DE.CRM.App.Core.CouponService.EM_CouponState.Used)
                        {
                            couponStates.AddRange(BuildCouponUsed(ctx, filter, fopState, orgId, userID, opDate, posBillId, posBillNo, posBillAmt));
                            res.ReturnValue = ResManager.LoadKDString("卷使用成功", "016002000000852", SubSystemType.CRM);
                        }

                        using (KDTransactionScope myScope = new KDTransactionScope(TransactionScopeOption.Required) { })
                        {
                            DBUtils.ExecuteBatch(ctx, couponStates);
                            myScope.Complete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    res.Result = false;
                    res.ReturnValue = ex.Message;
                }
            });

            return res;
        }

        /// <summary>
        /// 重置POS密码
        /// </summary>
        /// <param name="contactInfo"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private ResponseInfo ResetPOSPassword(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    // Saves the POS password for the user with the context's salt. The success
                    // message is set only after the save returns.
                    long UserID = filter.GetValue<long>("FUserID");
                    string Password = filter.GetValue<string>("FPassword");
                    POSPasswordPolicyService passwordCard = new POSPasswordPolicyService();
                    passwordCard.SavePOSPassword(ctx, UserID, Password, "0", ctx.Salt, true);
                    res.ReturnValue = ResManager.LoadKDString("POS密码修改成功", "016002000000853", SubSystemType.CRM);
                }
                catch (Exception ex)
                {
                    res.Result = false;
                    res.ReturnValue = ex.Message;
                }
            });

            return res;
        }

        /// <summary>
        /// 获取连锁状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private object GetIsChainStatus(Context ctx, int orgId)
        {
            // Reads FIsChain for the org. Returns "1" when the value is "1", "0" for any other
            // value or null, and "-1" when the org row is missing.
            string sqlStr = "SELECT FIsChain FROM T_ORG_ORGANIZATIONS WHERE FORGID=@FOrgID";
            List<SqlParam> paras = new List<SqlParam> { new SqlParam("@FOrgId", KDDbType.Int64, orgId) };

            DynamicObjectCollection retInfo = DBUtils.ExecuteDynamicObject(ctx, sqlStr, null, null, CommandType.Text, paras.ToArray());

            Kingdee.BOS.JSON.JSONObject retInfoEntity = new Kingdee.BOS.JSON.JSONObject();
            if (retInfo.Count > 0)
            {
                if (retInfo[0]["FIsChain"] != null && retInfo[0]["FIsChain"].ToString() == "1")
                {
                    retInfoEntity.Put("IsChain", "1");
                }
                else
                {
                    retInfoEntity.Put("IsChain", "0");
                }
            }
            else
            {
                retInfoEntity.Put("IsChain", "-1");
            }

            return retInfoEntity.Warp();
        }

        /// <summary>
        /// 设置门店为连锁状态
        /// </summary>
        /// <param name="contactInfo"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private ResponseInfo SetShopChainStatus(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            contactInfo.PostData.HandleToken(filter =>
            {
                try
                {
                    // Marks the org as a chain by setting FIsChain to '1'. An org id with no row
                    // updates nothing and still reports success.
                    int orgId = filter.GetValue<int>("FOrgId");

                    string strSql = string.Format("update T_ORG_ORGANIZATIONS set FIsChain ='{0}' where FOrgId={1}", "1", orgId);

                    DBUtils.Execute(ctx, strSql);
                    res.ReturnValue = ResManager.LoadKDString("设置门店连锁成功！", "016002000000853", SubSystemType.CRM);
                }
                catch (Exception ex)
                {
                    res.Result = false;
                    res.ReturnValue = ex.Message;
                }
            });

            return res;
        }

        #endregion
    }
}
