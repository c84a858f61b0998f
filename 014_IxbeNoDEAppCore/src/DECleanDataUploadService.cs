/*
 * Moves pending rows from local tables to a big-data platform over HTTP, and flags a batch as sent
 * only after the platform replies with errcode 0. Run copies the endpoint, key, IV, log type,
 * database name and a table mapping from system parameters into instance fields. It then starts
 * one task per mapping row, and each task runs UploadDataByAll. That method repeats the same
 * select of up to Num rows with FIsTran=0, so progress depends on the updates that set FIsTran=1
 * after each accepted post. RunByOld, UploadData and the seven Send methods form a second path
 * over fixed tables that builds the RequestData, CData and CMessage payload itself.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.UpLoadBigData;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 大数据平台数据清洗上传服务
    /// </summary>
    public class DECleanDataUploadService : IScheduleService
    {


        /// <summary>
        /// 上传大数据平台的iis
        /// </summary>
        string GalviVioCloudAddr = "http://upload.example/userlog/log/json?client_id=YOUR_CLIENT_ID&client_secret=YOUR_CLIENT_SECRET";
        /// <summary>
        /// Log type passed to BaseFunc.CombJson for every batch. It stays empty unless the
        /// FBigDataLogType system parameter returns a value when GetSysParams runs.
        /// </summary>
        private string LogType = "";
        /// <summary>
        /// Database name passed to BaseFunc.CombJson alongside LogType. It keeps the empty default
        /// when the FBigDataDbName parameter returns null.
        /// </summary>
        private string DbName = "";
        /// <summary>
        /// 密钥
        /// </summary>
        private string Key = "YOUR_KEY";
        /// <summary>
        /// 向量
        /// </summary>
        private string Iv = "YOUR_IV_";

        /// <summary>
        /// Upper bound for the TOP clause of every select, so one pass sends at most 300 rows. With
        /// 1000 pending rows and every batch accepted and flagged, UploadDataByAll posts 300, 300,
        /// 300 and then 100 rows in four passes. A fifth pass finds no rows and stops.
        /// </summary>
        private const int Num = 300;//每次处理的单据数量 
        //数据表标识从ptatForm表中获取 
        private DynamicObjectCollection docTbName;

        /// <summary>
        /// Root of the JSON body built by the Send methods: one logtype plus the list of row
        /// entries. Newtonsoft.Json writes public fields as well as properties, so the data field
        /// is serialized next to logtype.
        /// </summary>
        public class RequestData
        {
            /// <summary>
            /// Set from the logtype argument of a Send method; each CData in data repeats the same
            /// value.
            /// </summary>
            public string logtype { get; set; }
            /// <summary>
            /// Starts as an empty list, so a fresh object serializes with an array. Each Send
            /// method replaces it with its own list after the row loop.
            /// </summary>
            public List<CData> data = new List<CData>();
        }

        /// <summary>
        /// One entry per source row. The message object is created together with the entry, so the
        /// Send methods assign its properties directly without a null check.
        /// </summary>
        public class CData
        {
            /// <summary>
            /// Holds the same string as RequestData.logtype, repeated on every entry.
            /// </summary>
            public string logtype { get; set; }
            public CMessage message = new CMessage();
        }

        /// <summary>
        /// One flat message type shared by all seven tables of the fixed-table path, with every
        /// value carried as a string. Each Send method fills only the columns of its own table. The
        /// rest stay null and, under Newtonsoft.Json's default settings, are still written to the
        /// JSON as null.
        /// </summary>
        public class CMessage
        {
            /// <summary>
            /// Filled from ctx.DBId, read once per batch, so every row of a batch carries the same
            /// value.
            /// </summary>
            public string dbid { get; set; }
            public string fshopid { get; set; }//门店ID
            /// <summary>
            /// Date columns like this one go out as text in the pattern yyyy-MM-dd HH:mm:ss, or as
            /// an empty string when the column holds DBNull.
            /// </summary>
            public string fshopday { get; set; }//营业日
            /// <summary>
            /// Part of the row key in the business summary and channel time-period updates, where
            /// it is bound as a string.
            /// </summary>
            public string ftimeperiodno { get; set; }//营业时段
            /// <summary>
            /// Part of the business summary key; SendBusSummaryData binds it as Int64 in its
            /// update.
            /// </summary>
            public string fmorecount { get; set; }//翻台次数
            public string forgno { get; set; }//组织编码
            public string forgname { get; set; }//组织名称
            public string ftimeperiodname { get; set; }// 营业时段名称
            public string fbillcount { get; set; }//账单数
            public string fpersoncount { get; set; }// 人数
            public string fcancelqty { get; set; }//取消数
            public string fbeginchecktime { get; set; }// 第一张单关账时间
            public string fendchecktime { get; set; }// 最后一张单关账时间
            public string foriginalamt { get; set; }// 原价金额
            public string fbillamt { get; set; }//账单金额
            public string fdebitamt { get; set; }//消费实收
            public string fcreditamt { get; set; }//充值实收
            public string ffoodsaleamt { get; set; }//菜品销售额
            public string ffoodnetsaleamt { get; set; }// 菜品净销售额
            public string fservamt { get; set; }// 服务费
            public string froomamt { get; set; }// 包房费
            public string fdiscountamt { get; set; }// 未优惠金额
            public string ftakingamt { get; set; }//带走金额
            public string fnottakingamt { get; set; }//不带走金额
            public string finvamt { get; set; }// 挂账金额
            public string fgiveamt { get; set; }// 赠送金额
            public string frealamt { get; set; }// 实收金额
            public string fcashamt { get; set; }// 现金收款金额
            public string fdiscamt { get; set; }// 折扣金额
            public string fdiscperamt { get; set; }// 抹零金额
            public string fdisccouponamt { get; set; }// 优惠金额：根据选择的类型取值 来自于VIP允许部分硬件和VIP产生
            public string fschemedeductedamt { get; set; }//优惠抵扣金额
            public string ftaxamount { get; set; }//含税金额
            public string ftaxnotbillamt { get; set; }//不含税实收金额
            public string ftaxnotorderamt { get; set; }//不含税菜品金额
            public string ftaxnotservamt { get; set; }//不含税服务费金额

            //market base表
            public string fbillstateid { get; set; }// 账单状态内码
            /// <summary>
            /// Filled by SendBillBaseData and SendFooBaseData. The bill-base update that flags rows
            /// matches on shop id and fbillstateid, not on this field.
            /// </summary>
            public string fbillid { get; set; }//账单ID
            public string fbillno { get; set; }//账单编号
            public string fbillstateno { get; set; }//账单状态编码
            public string fbillstatename { get; set; }//账单状态名称
            public string ffloorno { get; set; }// 营业楼层编码
            public string ffloorname { get; set; }// 营业楼层名称
            public string froomno { get; set; }// 营业房间编码
            public string froomname { get; set; }// 营业房间名称
            public string froomtypeno { get; set; }//房间类型编码
            public string froomtypename { get; set; }//房间类型名称
            public string froomseatcount { get; set; }//房间座位数
            public string fdonetime { get; set; }//入座时间
            public string factiontime { get; set; }//发生时间
            public string fcashierno { get; set; }//收款员编码
            public string fcashiername { get; set; }//收款员姓名
            public string fstationno { get; set; }//账单站点编码
            public string fstationname { get; set; }//账单站点名称
            public string fbilltypeno { get; set; }//账单类型编码
            public string fbilltypename { get; set; }//账单类型名称
            public string fsourceno { get; set; }//消费来源编码
            public string fsourcename { get; set; }//消费来源名称
            public string fisendday { get; set; }// 是否跨天
            public string ftimeorder { get; set; }//账单质量
            public string ftsamt { get; set; }// TS支付
            public string fwmamt { get; set; }// WM支付
            public string fwdamt { get; set; }// WD支付
            public string fdiscpercent { get; set; }// 折扣率

            //Business summary表
            public string ftimeframe { get; set; }// 营业时段
            /// <summary>
            /// The three order-count fields are filled only by the time-frame and channel summary
            /// methods.
            /// </summary>
            public string ftscount { get; set; }// TS单数
            public string fwmcount { get; set; }//WM单数
            public string fwdcount { get; set; }//WD单数
            public string fgivecount { get; set; }//赠送商品单数

            //TimeFrame基础表 ThFrameSummary
            public string ftimeperiodcount { get; set; }//时段场次 场次不相同数

            //BusinessSettlementsSummary表
            //基础表
            public string fblncid { get; set; }
            /// <summary>
            /// Filled by SendBusSetSummaryData. There this field, ftakingflag, the shop id and the
            /// business day together pick the row that is flagged as sent.
            /// </summary>
            public string fsettletypeno { get; set; }// 结算类型ID
            public string fsettletypename { get; set; }// 结算类型名称
            public string fsettleamount { get; set; }// 结算金额
            public string factualamt { get; set; }// 实际金额
            public string fexchangerate { get; set; }// 汇率
            public string fnotaxbillamt { get; set; }//不含税实收金额
            public string ftakingflag { get; set; }// 带走标识
            public string fsettletypecount { get; set; }//笔数

            //FoodBase基础表
            public string ffoodorderid { get; set; }//订单Id
            /// <summary>
            /// The food fields are filled only by SendFooBaseData, which flags rows by shop id and
            /// ffoodorderid.
            /// </summary>
            public string ffoodno { get; set; }//菜名编号
            public string ffoodname { get; set; }//菜品名称
            public string ffooddeptno { get; set; }//菜品档口编码
            public string ffooddeptname { get; set; }//出品档口名称
            public string ffoodkindno { get; set; }//菜品类型编码
            public string ffoodkindname { get; set; }//菜品类型名称
            public string ffoodsubkindno { get; set; }//菜品小类编码
            public string ffoodsubkindname { get; set; }//菜品小类名称
            public string ffoodtypeno { get; set; }//菜品大类编码
            public string ffoodtypename { get; set; }//菜品大类名称
            public string fmainorderid { get; set; }//主订单Id
            public string forderqty { get; set; }//点菜数量
            public string fsaleqty { get; set; }//销售数量
            public string ffreeqty { get; set; }//赠送数量
            public string fabsqty { get; set; }//漏单数量
            public string fordereno { get; set; }//点菜员编码
            public string forderename { get; set; }//点菜员姓名
            public string fordertime { get; set; }//下单时间
            public string fcanceleno { get; set; }//退菜员编码
            public string fcancelename { get; set; }//退菜员姓名
            public string fcanceltime { get; set; }//退菜时间
            public string fcancelname { get; set; }//退菜原因
            public string ffreeeno { get; set; }//赠菜员编码
            public string ffreeename { get; set; }//赠菜员姓名
            public string ffreetime { get; set; }//赠菜时间
            public string ffreename { get; set; }//赠菜原因
            public string fsalesmanno { get; set; }//対菜员编码
            public string fsalesmanname { get; set; }//対菜员名称
            public string fsalesmandeptno { get; set; }//対菜员班组编码
            public string fsalesmandeptname { get; set; }//対菜员班组名称
            public string ffeel { get; set; }//实际点菜金额
            public string forderamt { get; set; }//点菜金额
            public string fcancelamt { get; set; }//退菜金额
            public string fsaleamt { get; set; }//销售金额
            public string fabsamt { get; set; }//漏单金额
            public string ffreeamt { get; set; }//赠送金额
            public string fcommissionamt { get; set; }//提成金额
            public string fdiscedamt { get; set; }//折后金额
            public string fnotaxsaleamt { get; set; }//不含税菜品金额
            public string fnofreecommissionamt { get; set; }//不含赠送菜品提成金额
            public string fschemeentryname { get; set; }//方案优惠名称
            public string frateamount { get; set; }//折率

        }
        #region 大数据平台结果类
        /// <summary>
        /// Shape of the platform's JSON reply, read by every upload path after each post. errcode 0
        /// is the only value treated as success. data is an object and only reaches the logs
        /// through string interpolation.
        /// </summary>
        public class ResponseData
        {
            /// <summary>
            /// 错误提示码
            /// 0，业务系统执行成功
            /// 其它非0，业务系统执行异常
            /// </summary>
            public int errcode { get; set; }

            /// <summary>
            //业务系统执行结果描述（成功则返回"success"）
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// 业务系统返回的具体数据
            /// </summary>
            public object data { get; set; }

        }

        #endregion


        /// <summary>
        /// Scheduler entry point. It reloads the parameters into the instance fields, then starts
        /// one background task per mapping row and returns without waiting for them. Each table's
        /// upload therefore runs on its own, and its failures are handled inside UploadDataByAll.
        /// </summary>
        public void Run(Context ctx, Schedule schedule)
        {
            // This catch sees only exceptions raised on the calling thread, from reading
            // parameters or enumerating the mapping. Work done inside the started tasks is outside
            // this try.
            try
            {
                //从系统参数中获取信息赋值
                GetSysParams(ctx);
                // Each mapping row names one local table and its platform table, so the tables
                // upload in parallel with one task each. In C# 5 and later the foreach variable is
                // fresh on every iteration, so each lambda keeps its own row.
                foreach (DynamicObject doTbName in docTbName)
                {
                    // The lambda closes over ctx and the current row. All tasks share ctx and the
                    // fields that GetSysParams has just set, which is why that call comes first.
                    Task.Factory.StartNew(() =>
                    {
                        UploadDataByAll(ctx, doTbName);
                    });
                }

            }
            catch (Exception ex)
            {
                // Logged and then rethrown, so the scheduler also sees that the run failed.
                Logger.Error("DECleanDataUploadService.Run", "上传大数据平台异常！", ex);
                throw;
            }
        }

        /// <summary>
        /// 从系统参数中获取信息赋值
        /// </summary>
        /// <param name="ctx"></param>
        private void GetSysParams(Context ctx)
        {
            // Every setting is read from the same developer parameter object. A null result leaves
            // the field with whatever it already holds, such as the initializer default.
            object bigDataUrl = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FBigDataUrl");
            if (bigDataUrl != null)
            {
                this.GalviVioCloudAddr = bigDataUrl.ToString();
            }
            // Key and Iv are handed to a new EncryptDecrypt on every pass of UploadDataByAll.
            object bigDataKey = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FBigDataKey");
            if (bigDataKey != null)
            {
                this.Key = bigDataKey.ToString();
            }
            object bigDataIv = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FBigDataIv");
            if (bigDataIv != null)
            {
                this.Iv = bigDataIv.ToString();
            }
            // Feeds LogType, which is passed unchanged into every CombJson call.
            object bigDataLogType = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FBigDataLogType");
            if (bigDataLogType != null)
            {
                this.LogType = bigDataLogType.ToString();
            }
            // Feeds DbName for CombJson; a null read keeps the empty default.
            object bigDataDbName = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FBigDataDbName");
            if (bigDataDbName != null)
            {
                this.DbName = bigDataDbName.ToString();
            }

            /* 添加界面表标识 */
            object tableNameMap = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", "FTbNameCorrByPlat");
            // Each entry of this collection supplies FCloudTbName and FBigDataTbName to
            // UploadDataByAll. The as cast yields null, rather than throwing, when the stored
            // value is of another type.
            if (tableNameMap != null)
            {
                this.docTbName = tableNameMap as DynamicObjectCollection;
            }
        }

        /// <summary>
        /// 此处从ptatForm中获取动态表单
        /// 对需要上传大数据平台的表和本地表、主键进行映射获取，避免在服务中写死
        /// 根据该配置循环遍历上传数据到大数据平台
        /// 此处不以业务的方式循环 改为数据源表的方式
        /// 避免没有业务主键的配置情况无法处理的问题
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="doTbName"></param>
        private void UploadDataByAll(Context ctx, DynamicObject doTbName)
        {

            // Both names are read as text and trimmed, so a name made only of spaces counts as
            // blank.
            string cloudtable = doTbName["FCloudTbName"].ToString().Trim();
            string bigdatatable = doTbName["FBigDataTbName"].ToString().Trim();
            // A blank value in either field makes this mapping row a no-op: the task ends without
            // querying and without logging.
            if (cloudtable == "" || bigdatatable == "")
            {
                return;
            }
            // The local table name is spliced into the SQL text, because a table name cannot be
            // passed as a parameter. The query uses SQL Server syntax: TOP for the batch size and
            // a NOLOCK hint so the read does not take shared locks.
            string strSqlBillbase = string.Format("/*dialect*/ select top {0} * from {1} with (nolock) where FIsTran=0", Num, cloudtable);
            // Counts consecutive failed passes. On the first failure it goes from 0 to 1, on the
            // second from 1 to 2, and on the third the check finds 2 and leaves the loop. Three
            // failures in a row therefore end this table's upload, and any pass that completes
            // without throwing sets the count back to 0.
            int failCount = 0;
            // Runs until a select finds no rows or the failure limit is reached.
            while (true)
            {
                try
                {
                    // The same query runs on every pass. Rows flagged FIsTran=1 after an earlier
                    // success drop out, so each pass sees the next batch, and rows that were not
                    // flagged are selected and sent again.
                    DataSet ds = DBUtils.ExecuteDataSet(ctx, strSqlBillbase);
                    // A null DataSet, or one with no tables, is treated like an empty result and
                    // ends the loop.
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Zero rows means nothing in this table is pending, which is the normal
                        // end of the loop.
                        if (ds.Tables[0].Rows.Count != 0)
                        {
                            // One timestamp per batch, shared by all of the batch's rows inside
                            // CombJson.
                            string timestamp = BaseFunc.GetTimeStamp().ToString();//UTC时间戳
                            // Filled by CombJson through ref with the statements that set
                            // FIsTran=1 for the rows in the body. They run only after the platform
                            // accepts the post.
                            List<SqlObject> ltSql = new List<SqlObject>();
                            // The first table of the result is the whole batch, and all its rows
                            // go into one post.
                            DataTable dtSend = ds.Tables[0];
                            // Built on every pass from the Key and Iv loaded by GetSysParams.
                            EncryptDecrypt ed = new EncryptDecrypt(Key, Iv);
                            // Turns every row of dtSend into the JSON body, using the log type,
                            // database name and both table names, and adds the matching update
                            // statements to ltSql.
                            string strJson = BaseFunc.CombJson(dtSend, LogType, DbName, cloudtable, bigdatatable, timestamp, ed, ref ltSql);

                            // Returns the reply as a string, and the pass waits for it before
                            // checking the result.
                            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
                            // An empty or non-JSON reply ends in an exception, either here or when
                            // errcode is read. The catch below counts that as a failed pass.
                            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
                            // Only errcode 0 lets the rows be flagged; any other value leaves them
                            // pending.
                            if (response.errcode == 0)
                            {
                                //回写成功的才修改为已上传
                                if (ltSql.Count > 0)
                                {
                                    // A result of 0 from ExecuteBatch means no row was flagged.
                                    // That case is logged as an error but does not throw, so
                                    // failCount resets and the same rows are sent again on the
                                    // next pass.
                                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                                    {
                                        // Logged at debug level once per accepted and flagged
                                        // batch.
                                        Logger.Debug("DECleanDataUploadService", $"表{cloudtable}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                                    }
                                    else
                                    {
                                        Logger.Error("DECleanDataUploadService", $"表{cloudtable}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                                    }
                                }
                            }
                            else
                            {
                                // A non-zero errcode is logged, and the rows are left unsent. The
                                // pass then throws, so it counts as a failure like any other.
                                Logger.Error("DECleanDataUploadService", $"表{cloudtable}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                                throw new Exception($"Table {cloudtable} upload returned errcode {response.errcode}");
                            }
                        }
                        else
                        {
                            // No pending rows remain, so this table's task ends here without the
                            // final sleep.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                    // Reached after any pass that did not throw. Passes where the platform
                    // rejected the batch throw and do not get here.
                    failCount = 0;
                }
                catch (Exception ex)
                {
                    // Every failure is logged before the limit check, so the third failure is
                    // logged as well.
                    Logger.Error("DECleanDataUploadService.UploadData", "上传大数据平台异常，继续轮询。", ex);
                    if (failCount >= 2)
                    {
                        // On the third consecutive failure the loop ends without sleeping. The
                        // pending rows wait for the next scheduled Run.
                        break;
                    }
                    failCount++;
                }
                // One-second pause after each pass that does not leave the loop, whether that pass
                // succeeded or failed.
                Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// 旧方法
        /// </summary>
        /// <param name="ctx"></param>
        private void RunByOld(Context ctx)
        {

            #region 账单基础表 BillBase
            // Starts seven tasks, one per fixed history table. Each pairs a select of up to Num
            // unsent rows with the log type string that UploadData's switch uses to choose a Send
            // method. The tasks are gathered in lstTask, and the method returns without waiting on
            // them. These selects carry no NOLOCK hint, unlike UploadDataByAll.
            List<Task> lstTask = new List<Task>();
            //账单基础表
            string strSqlBillbase = string.Format("/*dialect*/ select top {0} * from His_PosBill where FIsTran=0", Num);

            //账单营业汇总
            string strSqlBusSummary = string.Format("/*dialect*/ select top {0} * from His_PosBillBusiness  where FIsTran=0", Num);

            //时段营业基础表
            string strTimBusSummary = string.Format("/*dialect*/ select top {0} * from His_PosBill_TimeFrameSum  where FIsTran=0", Num);

            //渠道营业汇总
            string strChaBusSummary = string.Format("/*dialect*/ select top {0} * from His_PosBill_SourceSum  where FIsTran=0", Num);

            //渠道市段营业汇总基础表
            string strChaSegBusiness = string.Format("/*dialect*/ select top {0} * from His_PosBill_SourceTimePeriodSum  where FIsTran=0", Num);

            //营业结账汇总基础表
            string strBusSetSummary = string.Format("/*dialect*/ select top {0} * from His_POSBillBalance_BusinessSum  where FIsTran=0", Num);

            //菜品基础表
            string strPosBilFood = string.Format("/*dialect*/ select top {0} * from His_POSBillFood  where FIsTran=0", Num);




            // Each lambda captures its own query string and log type, so the seven tables loop
            // independently of each other.
            Task tskBillbase = Task.Factory.StartNew(() =>
            {
                // The log type billBase makes UploadData call SendBillBaseData; the other six
                // tasks follow the same pattern with their own names.
                UploadData(ctx, strSqlBillbase, "billBase");
            });
            lstTask.Add(tskBillbase);

            Task tskBusSummary = Task.Factory.StartNew(() =>
            {
                UploadData(ctx, strSqlBusSummary, "businessSummary");
            });
            lstTask.Add(tskBusSummary);

            Task tskTimBusSummary = Task.Factory.StartNew(() =>
            {
                UploadData(ctx, strTimBusSummary, "timeBusinessSummary");
            });
            lstTask.Add(tskTimBusSummary);

            Task tskChaBusSummary = Task.Factory.StartNew(() =>
            {
                UploadData(ctx, strChaBusSummary, "channelBusinessSummary");
            });
            lstTask.Add(tskChaBusSummary);

            Task tskChaSegBusinessSummary = Task.Factory.StartNew(() =>
            {
                UploadData(ctx, strChaSegBusiness, "channelSegmentBusiness");
            });
            lstTask.Add(tskChaSegBusinessSummary);

            Task tskBusSetSummary = Task.Factory.StartNew(() =>
            {
                UploadData(ctx, strBusSetSummary, "businessSettlementsSummary");
            });
            lstTask.Add(tskBusSetSummary);

            Task tskPosBillFood = Task.Factory.StartNew(() =>
            {
                UploadData(ctx, strPosBilFood, "foodBase");
            });
            lstTask.Add(tskPosBillFood);

            #endregion
        }

        /// <summary>
        /// 字段表清洗数据上传
        /// </summary>
        /// <param name="TableSql"></param>
        /// <param name="logtype"></param>
        private void UploadData(Context ctx, string TableSql, string logtype)
        {

            // Same select, send and flag loop as UploadDataByAll, but with no failure limit. An
            // exception is logged and the loop tries again after one second, ending only when a
            // select returns no rows.
            while (true)
            {
                try
                {
                    // The query runs unchanged on every pass. The Send methods flag accepted rows,
                    // so the next pass moves on to the next batch.
                    DataSet ds = DBUtils.ExecuteDataSet(ctx, TableSql);
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // An empty table ends the loop; this is how each fixed-table task
                        // finishes.
                        if (ds.Tables[0].Rows.Count != 0)
                        {
                            DataTable dtSend = ds.Tables[0];
                            // logtype must match one of the seven names passed by RunByOld. The
                            // same string is also written into the payload as logtype.
                            switch (logtype)
                            {
                                case "billBase":
                                    SendBillBaseData(ctx, dtSend, logtype);
                                    break;
                                case "businessSummary":
                                    SendBusSummaryData(ctx, dtSend, logtype);
                                    break;
                                case "timeBusinessSummary":
                                    SendTimBusSummaryData(ctx, dtSend, logtype);
                                    break;
                                case "channelBusinessSummary":
                                    SendChaBusSummaryData(ctx, dtSend, logtype);
                                    break;
                                case "channelSegmentBusiness":
                                    SendChaSegBusinessData(ctx, dtSend, logtype);
                                    break;
                                case "businessSettlementsSummary":
                                    SendBusSetSummaryData(ctx, dtSend, logtype);
                                    break;
                                case "foodBase":
                                    SendFooBaseData(ctx, dtSend, logtype);
                                    break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception lands here, whether from the query, a missing column, the post
                    // or the reply. The same rows stay pending for the next pass.
                    Logger.Error("DECleanDataUploadService.UploadData", "上传大数据平台异常！", ex);
                }
                // Runs after failed passes too, so a lasting error is retried once a second.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 账单基础
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendBillBaseData(Context ctx, DataTable dtSend, string logtype)
        {
            // Builds the bill-base payload: one CData per row, each carrying the same logtype and
            // dbid. It also builds one update per row, which flags the bill by shop id and
            // fbillstateid and runs only when the platform returns errcode 0.
            RequestData requestData = new RequestData();
            // Collected separately and attached to requestData after the loop, replacing
            // RequestData's initial empty list.
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;

            // Read once, so every row of this batch gets the same value.
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            // If a row lacks any of the columns read below, the indexer throws and the whole batch
            // is abandoned before anything is posted.
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                // Plain columns go through ToString, which returns an empty string for DBNull, so
                // only date columns need an explicit check.
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.fbillstateid = dr["fbillstateid"].ToString();
                cData.message.fbillid = dr["fbillid"].ToString();
                // The DBNull check matters because Convert.ToDateTime throws on the empty string a
                // null column would give. A set value is parsed back from its text and rewritten
                // with a four-digit year and a 24-hour clock.
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.ftimeperiodno = dr["ftimeperiodno"].ToString();
                cData.message.ftimeperiodname = dr["ftimeperiodname"].ToString();
                cData.message.fmorecount = dr["fmorecount"].ToString();
                cData.message.fbillno = dr["fbillno"].ToString();
                cData.message.fbillstateno = dr["fbillstateno"].ToString();
                cData.message.fbillstatename = dr["fbillstatename"].ToString();
                cData.message.ffloorno = dr["ffloorno"].ToString();
                cData.message.ffloorname = dr["ffloorname"].ToString();
                cData.message.froomno = dr["froomno"].ToString();
                cData.message.froomname = dr["froomname"].ToString();
                cData.message.froomtypeno = dr["froomtypeno"].ToString();
                cData.message.froomtypename = dr["froomtypename"].ToString();
                cData.message.froomseatcount = dr["froomseatcount"].ToString();
                cData.message.fpersoncount = dr["fpersoncount"].ToString();
                cData.message.fdonetime = dr["fdonetime"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fdonetime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"); ;
                cData.message.factiontime = dr["factiontime"] == DBNull.Value ? "" : Convert.ToDateTime(dr["factiontime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.fcashierno = dr["fcashierno"].ToString();
                cData.message.fcashiername = dr["fcashiername"].ToString();
                cData.message.fstationno = dr["fstationno"].ToString();
                cData.message.fstationname = dr["fstationname"].ToString();
                cData.message.fbilltypeno = dr["fbilltypeno"].ToString();
                cData.message.fbilltypename = dr["fbilltypename"].ToString();
                cData.message.fsourceno = dr["fsourceno"].ToString();
                cData.message.fsourcename = dr["fsourcename"].ToString();
                cData.message.fisendday = dr["fisendday"].ToString();
                cData.message.ftimeorder = dr["ftimeorder"].ToString();
                cData.message.foriginalamt = dr["foriginalamt"].ToString();
                cData.message.foriginalamt = dr["foriginalamt"].ToString();
                cData.message.fdebitamt = dr["fdebitamt"].ToString();
                cData.message.fcreditamt = dr["fcreditamt"].ToString();
                cData.message.ffoodsaleamt = dr["ffoodsaleamt"].ToString();
                cData.message.ffoodnetsaleamt = dr["ffoodnetsaleamt"].ToString();
                cData.message.fservamt = dr["fservamt"].ToString();
                cData.message.froomamt = dr["froomamt"].ToString();
                cData.message.fdiscountamt = dr["fdiscountamt"].ToString();
                cData.message.ftakingamt = dr["ftakingamt"].ToString();
                cData.message.fnottakingamt = dr["fnottakingamt"].ToString();
                cData.message.finvamt = dr["finvamt"].ToString();
                cData.message.fgiveamt = dr["fgiveamt"].ToString();
                cData.message.ftsamt = dr["ftsamt"].ToString();
                cData.message.fwmamt = dr["fwmamt"].ToString();
                cData.message.fwdamt = dr["fwdamt"].ToString();
                cData.message.frealamt = dr["frealamt"].ToString();
                cData.message.fcashamt = dr["fcashamt"].ToString();
                cData.message.fdiscamt = dr["fdiscamt"].ToString();
                cData.message.fdiscperamt = dr["fdiscperamt"].ToString();
                cData.message.fdiscpercent = dr["fdiscpercent"].ToString();
                cData.message.fdisccouponamt = dr["fdisccouponamt"].ToString();
                cData.message.fschemedeductedamt = dr["fschemedeductedamt"].ToString();
                cData.message.ftaxamount = dr["ftaxamount"].ToString();
                cData.message.ftaxnotbillamt = dr["ftaxnotbillamt"].ToString();
                cData.message.ftaxnotorderamt = dr["ftaxnotorderamt"].ToString();
                cData.message.ftaxnotservamt = dr["ftaxnotservamt"].ToString();
                lt.Add(cData);
                // The FIsTran=0 condition limits the update to rows still pending, so the affected
                // count covers only rows this batch flags. Shop id and bill state id are bound as
                // 64-bit integers.
                ltSql.Add(new SqlObject("/*dialect*/update His_PosBill set FIsTran=1 " +
                    "where FIsTran=0 and FShopID=@FShopID and FBillStateID=@FBillStateID",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FBillStateID", KDDbType.Int64, dr["fbillstateid"])
                   }));
            }
            // From here on, every Send method follows the same attach, post, check and flag
            // sequence.
            requestData.data = lt;
            // Serialized with Newtonsoft.Json defaults, so CMessage properties that this method
            // does not set appear as null.
            string strJson = JsonConvert.SerializeObject(requestData);
            // Posted to the same address that UploadDataByAll uses, and the reply is expected in
            // the ResponseData shape.
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            // Same reply handling as UploadDataByAll, except that a rejected batch is not turned
            // into an exception.
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                // ltSql holds one entry per row, so it is empty only when dtSend is, and
                // UploadData never calls with an empty table.
                if (ltSql.Count > 0)
                {
                    // A result above 0 means at least one row was flagged. A result of 0 is logged
                    // as an error, and the rows remain pending for the next pass.
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendBillBaseData", $"账单基础表{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendBillBaseData", $"账单基础表{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is only logged. Nothing is thrown, so UploadData sleeps and
                // then sends the same rows again.
                Logger.Error("DECleanDataUploadService.SendBillBaseData", $"账单基础表{logtype}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }

        }

        /// <summary>
        /// 账单营业汇总
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendBusSummaryData(Context ctx, DataTable dtSend, string logtype)
        {
            // Business summary table. Its rows have no single id, so the update matches shop id,
            // business day, time period number and fmorecount together.
            RequestData requestData = new RequestData();
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.ftimeperiodno = dr["ftimeperiodno"].ToString();
                cData.message.fmorecount = dr["fmorecount"].ToString();
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.ftimeperiodname = dr["ftimeperiodname"].ToString();
                cData.message.fbillcount = dr["fbillcount"].ToString();
                cData.message.fpersoncount = dr["fpersoncount"].ToString();
                cData.message.fcancelqty = dr["fcancelqty"].ToString();
                // The first and last check times get the same DBNull check and date pattern as
                // fshopday.
                cData.message.fbeginchecktime = dr["fbeginchecktime"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fbeginchecktime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"); ;
                cData.message.fendchecktime = dr["fendchecktime"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fendchecktime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"); ;
                cData.message.foriginalamt = dr["foriginalamt"].ToString();
                cData.message.fbillamt = dr["fbillamt"].ToString();
                cData.message.fdebitamt = dr["fdebitamt"].ToString();
                cData.message.fcreditamt = dr["fcreditamt"].ToString();
                cData.message.ffoodsaleamt = dr["ffoodsaleamt"].ToString();
                cData.message.ffoodnetsaleamt = dr["ffoodnetsaleamt"].ToString();
                cData.message.fservamt = dr["fservamt"].ToString();
                cData.message.froomamt = dr["froomamt"].ToString();
                cData.message.fdiscountamt = dr["fdiscountamt"].ToString();
                cData.message.ftakingamt = dr["ftakingamt"].ToString();
                cData.message.fnottakingamt = dr["fnottakingamt"].ToString();
                cData.message.finvamt = dr["finvamt"].ToString();
                cData.message.fgiveamt = dr["fgiveamt"].ToString();
                cData.message.frealamt = dr["frealamt"].ToString();
                cData.message.fcashamt = dr["fcashamt"].ToString();
                cData.message.fdiscamt = dr["fdiscamt"].ToString();
                cData.message.fdiscperamt = dr["fdiscperamt"].ToString();
                cData.message.fdisccouponamt = dr["fdisccouponamt"].ToString();
                cData.message.fschemedeductedamt = dr["fschemedeductedamt"].ToString();
                cData.message.ftaxamount = dr["ftaxamount"].ToString();
                cData.message.ftaxnotbillamt = dr["ftaxnotbillamt"].ToString();
                cData.message.ftaxnotorderamt = dr["ftaxnotorderamt"].ToString();
                cData.message.ftaxnotservamt = dr["ftaxnotservamt"].ToString();
                lt.Add(cData);
                // FShopDay is bound from the raw column value, not from the formatted text placed
                // in the message. fmorecount is bound as Int64 and the period number as a string.
                ltSql.Add(new SqlObject("/*dialect*/update His_PosBillBusiness set FIsTran=1 where FIsTran=0 and FShopID=@FShopID and FShopDay=@FShopDay and FTimePeriodNo=@FTimePeriodNo and FMoreCount=@FMoreCount",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FShopDay", KDDbType.String, dr["fshopday"]),
                       new SqlParam("@FTimePeriodNo", KDDbType.String, dr["ftimeperiodno"]),
                       new SqlParam("@FMoreCount", KDDbType.Int64, dr["fmorecount"])
                   }));
            }
            requestData.data = lt;
            string strJson = JsonConvert.SerializeObject(requestData);
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                if (ltSql.Count > 0)
                {
                    // As in SendBillBaseData, 0 flagged rows is logged and the batch is picked up
                    // again next pass.
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendBusSummaryData", $"营业汇总表{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendBusSummaryData", $"营业汇总表{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is logged only, and its rows stay pending.
                Logger.Error("DECleanDataUploadService.SendBusSummaryData", $"营业汇总表{logtype}上传大数据平台失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }
        }

        /// <summary>
        /// 时段营业基础表
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendTimBusSummaryData(Context ctx, DataTable dtSend, string logtype)
        {
            // Time-frame summary: fills the per-frame counts and amounts, and flags each row by
            // shop id, business day and ftimeframe.
            RequestData requestData = new RequestData();
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                // ftimeframe is sent as text but bound as Int64 in the update below.
                cData.message.ftimeframe = dr["ftimeframe"].ToString();
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.fbillcount = dr["fbillcount"].ToString();
                cData.message.fpersoncount = dr["fpersoncount"].ToString();
                cData.message.ftscount = dr["ftscount"].ToString();
                cData.message.fwmcount = dr["fwmcount"].ToString();
                cData.message.fwdcount = dr["fwdcount"].ToString();
                cData.message.fbillamt = dr["fbillamt"].ToString();
                cData.message.ftsamt = dr["ftsamt"].ToString();
                cData.message.fwmamt = dr["fwmamt"].ToString();
                cData.message.fwdamt = dr["fwdamt"].ToString();
                lt.Add(cData);
                // The three key columns are bound from the raw row values, with FShopDay typed as
                // a string.
                ltSql.Add(new SqlObject("/*dialect*/update His_PosBill_TimeFrameSum set FIsTran=1 where FIsTran=0 and FShopID=@FShopID and FShopDay=@FShopDay and FTimeFrame=@FTimeFrame",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FShopDay", KDDbType.String, dr["fshopday"]),
                       new SqlParam("@FTimeFrame", KDDbType.Int64, dr["ftimeframe"])
                   }));
            }
            requestData.data = lt;
            string strJson = JsonConvert.SerializeObject(requestData);
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                if (ltSql.Count > 0)
                {
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendTimBusSummaryData", $"时段营业汇总表{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendTimBusSummaryData", $"时段营业汇总表{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is logged only, and UploadData resends it after the one-second
                // pause.
                Logger.Error("DECleanDataUploadService.SendTimBusSummaryData", $"时段营业汇总表{logtype}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }
        }

        /// <summary>
        /// 渠道营业汇总
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendChaBusSummaryData(Context ctx, DataTable dtSend, string logtype)
        {
            // Channel summary: one row per shop, business day and source number, which together
            // key the update. Besides the counts and amounts, each row carries the gift count and
            // gift amount.
            RequestData requestData = new RequestData();
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.fsourceno = dr["fsourceno"].ToString();
                cData.message.fsourcename = dr["fsourcename"].ToString();
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.fbillcount = dr["fbillcount"].ToString();
                cData.message.fpersoncount = dr["fpersoncount"].ToString();
                cData.message.ftscount = dr["ftscount"].ToString();
                cData.message.fwmcount = dr["fwmcount"].ToString();
                cData.message.fwdcount = dr["fwdcount"].ToString();
                cData.message.fgivecount = dr["fgivecount"].ToString();
                cData.message.fbillamt = dr["fbillamt"].ToString();
                cData.message.ftsamt = dr["ftsamt"].ToString();
                cData.message.fwmamt = dr["fwmamt"].ToString();
                cData.message.fwdamt = dr["fwdamt"].ToString();
                cData.message.fgiveamt = dr["fgiveamt"].ToString();
                lt.Add(cData);
                // Shop id is bound as Int64, while business day and source number are bound as
                // strings.
                ltSql.Add(new SqlObject("/*dialect*/update His_PosBill_SourceSum set FIsTran=1 where FIsTran=0 and FShopID=@FShopID and FShopDay=@FShopDay and FSourceNo=@FSourceNo",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FShopDay", KDDbType.String, dr["fshopday"]),
                       new SqlParam("@FSourceNo", KDDbType.String, dr["fsourceno"])
                   }));
            }
            requestData.data = lt;
            string strJson = JsonConvert.SerializeObject(requestData);
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                if (ltSql.Count > 0)
                {
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendChaBusSummaryData", $"渠道营业汇总{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendChaBusSummaryData", $"渠道营业汇总{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is logged only, and its rows remain FIsTran=0.
                Logger.Error("DECleanDataUploadService.SendChaBusSummaryData", $"渠道营业汇总{logtype}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }
        }

        /// <summary>
        /// 渠道市段营业汇总基础表
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendChaSegBusinessData(Context ctx, DataTable dtSend, string logtype)
        {
            // Channel and time-period summary: the update key adds ftimeperiodno to the channel
            // key. Apart from the names, the message carries only the period session count and the
            // bill amount as figures.
            RequestData requestData = new RequestData();
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.fsourceno = dr["fsourceno"].ToString();
                cData.message.ftimeperiodno = dr["ftimeperiodno"].ToString();
                cData.message.fsourcename = dr["fsourcename"].ToString();
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.ftimeperiodname = dr["ftimeperiodname"].ToString();
                cData.message.ftimeperiodcount = dr["ftimeperiodcount"].ToString();
                cData.message.fbillamt = dr["fbillamt"].ToString();
                lt.Add(cData);
                // The four-column key is bound from raw values, with only the shop id typed as
                // Int64.
                ltSql.Add(new SqlObject("/*dialect*/update His_PosBill_SourceTimePeriodSum set FIsTran=1 where FIsTran=0 and FShopID=@FShopID and FShopDay=@FShopDay and FSourceNo=@FSourceNo and FTimePeriodNo=@FTimePeriodNo",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FShopDay", KDDbType.String, dr["fshopday"]),
                       new SqlParam("@FSourceNo", KDDbType.String, dr["fsourceno"]),
                       new SqlParam("@FTimePeriodNo", KDDbType.String, dr["ftimeperiodno"])
                   }));
            }
            requestData.data = lt;
            string strJson = JsonConvert.SerializeObject(requestData);
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                if (ltSql.Count > 0)
                {
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendChaSegBusinessData", $"渠道市段营业汇总{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendChaSegBusinessData", $"渠道市段营业汇总{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is logged only and is sent again on the next pass.
                Logger.Error("DECleanDataUploadService.SendChaSegBusinessData", $"渠道市段营业汇总{logtype}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }
        }

        /// <summary>
        /// 营业结算汇总
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendBusSetSummaryData(Context ctx, DataTable dtSend, string logtype)
        {
            // Settlement summary: rows are keyed by shop id, business day, settlement type number
            // and ftakingflag. All key columns except shop id are bound as strings.
            RequestData requestData = new RequestData();
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.fsettletypeno = dr["fsettletypeno"].ToString();
                cData.message.ftakingflag = dr["ftakingflag"].ToString();
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.fsettletypecount = dr["fsettletypecount"].ToString();
                cData.message.fsettletypename = dr["fsettletypename"].ToString();
                cData.message.fsettleamount = dr["fsettleamount"].ToString();
                cData.message.fdebitamt = dr["fdebitamt"].ToString();
                cData.message.fcreditamt = dr["fcreditamt"].ToString();
                cData.message.factualamt = dr["factualamt"].ToString();
                cData.message.ftaxamount = dr["ftaxamount"].ToString();
                cData.message.fnotaxbillamt = dr["fnotaxbillamt"].ToString();
                lt.Add(cData);
                // The FIsTran=0 guard keeps the affected count to rows still pending when the
                // batch runs.
                ltSql.Add(new SqlObject("/*dialect*/update His_POSBillBalance_BusinessSum set FIsTran=1 where FIsTran=0 and FShopID=@FShopID and FShopDay=@FShopDay and FSettletypeNo=@FSettletypeNo and FTakingFlag=@FTakingFlag",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FShopDay", KDDbType.String, dr["fshopday"]),
                       new SqlParam("@FSettletypeNo", KDDbType.String, dr["fsettletypeno"]),
                       new SqlParam("@FTakingFlag", KDDbType.String, dr["ftakingflag"])
                   }));
            }
            requestData.data = lt;
            string strJson = JsonConvert.SerializeObject(requestData);
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                if (ltSql.Count > 0)
                {
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendBusSetSummaryData", $"营业结算汇总表{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendBusSetSummaryData", $"营业结算汇总表{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is logged only, and its rows stay pending.
                Logger.Error("DECleanDataUploadService.SendBusSetSummaryData", $"营业结算汇总表{logtype}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }
        }


        /// <summary>
        /// 菜品基础表
        /// </summary>
        /// <param name="dtSend"></param>
        /// <param name="ctx"></param>
        private void SendFooBaseData(Context ctx, DataTable dtSend, string logtype)
        {
            // Food detail: the widest message of the fixed-table path. Its update is keyed by shop
            // id and ffoodorderid, both bound as 64-bit integers.
            RequestData requestData = new RequestData();
            List<CData> lt = new List<CData>();
            requestData.logtype = logtype;
            string dbid = ctx.DBId;
            List<SqlObject> ltSql = new List<SqlObject>();
            foreach (DataRow dr in dtSend.Rows)
            {
                CData cData = new CData();
                cData.logtype = logtype;
                cData.message.dbid = dbid;
                cData.message.fshopid = dr["fshopid"].ToString();
                cData.message.ffoodorderid = dr["ffoodorderid"].ToString();
                cData.message.fbillid = dr["fbillid"].ToString();
                // fshopday is the only date column here that gets the DBNull check and the fixed
                // pattern.
                cData.message.fshopday = dr["fshopday"] == DBNull.Value ? "" : Convert.ToDateTime(dr["fshopday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                cData.message.ffoodno = dr["ffoodno"].ToString();
                cData.message.ffoodname = dr["ffoodname"].ToString();
                cData.message.forgno = dr["forgno"].ToString();
                cData.message.forgname = dr["forgname"].ToString();
                cData.message.ftimeperiodno = dr["ftimeperiodno"].ToString();
                cData.message.ftimeperiodname = dr["ftimeperiodname"].ToString();
                cData.message.fmorecount = dr["fmorecount"].ToString();
                cData.message.fbillno = dr["fbillno"].ToString();
                cData.message.ffloorno = dr["ffloorno"].ToString();
                cData.message.ffloorname = dr["ffloorname"].ToString();
                cData.message.froomno = dr["froomno"].ToString();
                cData.message.froomname = dr["froomname"].ToString();
                cData.message.fbilltypeno = dr["fbilltypeno"].ToString();
                cData.message.fbilltypename = dr["fbilltypename"].ToString();
                cData.message.ffooddeptno = dr["ffooddeptno"].ToString();
                cData.message.ffooddeptname = dr["ffooddeptname"].ToString();
                cData.message.ffoodkindno = dr["ffoodkindno"].ToString();
                cData.message.ffoodkindname = dr["ffoodkindname"].ToString();
                cData.message.ffoodsubkindno = dr["ffoodsubkindno"].ToString();
                cData.message.ffoodsubkindname = dr["ffoodsubkindname"].ToString();
                cData.message.ffoodtypeno = dr["ffoodtypeno"].ToString();
                cData.message.ffoodtypename = dr["ffoodtypename"].ToString();
                cData.message.fmainorderid = dr["fmainorderid"].ToString();
                cData.message.forderqty = dr["forderqty"].ToString();
                cData.message.fcancelqty = dr["fcancelqty"].ToString();
                cData.message.fsaleqty = dr["fsaleqty"].ToString();
                cData.message.ffreeqty = dr["ffreeqty"].ToString();
                cData.message.fabsqty = dr["fabsqty"].ToString();
                cData.message.fordereno = dr["fordereno"].ToString();
                cData.message.forderename = dr["forderename"].ToString();
                // Unlike fshopday, the order, cancel and free times go out as the column's
                // ToString text, with no fixed pattern. A null column becomes an empty string.
                cData.message.fordertime = dr["fordertime"].ToString();
                cData.message.fcanceleno = dr["fcanceleno"].ToString();
                cData.message.fcancelename = dr["fcancelename"].ToString();
                cData.message.fcanceltime = dr["fcanceltime"].ToString();
                cData.message.fcancelname = dr["fcancelname"].ToString();
                cData.message.ffreeeno = dr["ffreeeno"].ToString();
                cData.message.ffreeename = dr["ffreeename"].ToString();
                cData.message.ffreetime = dr["ffreetime"].ToString();
                cData.message.ffreename = dr["ffreename"].ToString();
                cData.message.fsalesmanno = dr["fsalesmanno"].ToString();
                cData.message.fsalesmanname = dr["fsalesmanname"].ToString();
                cData.message.fsalesmandeptno = dr["fsalesmandeptno"].ToString();
                cData.message.fsalesmandeptname = dr["fsalesmandeptname"].ToString();
                cData.message.ffeel = dr["ffeel"].ToString();
                cData.message.forderamt = dr["forderamt"].ToString();
                cData.message.fcancelamt = dr["fcancelamt"].ToString();
                cData.message.fsaleamt = dr["fsaleamt"].ToString(); ;
                cData.message.fabsamt = dr["fabsamt"].ToString();
                cData.message.fdiscountamt = dr["fdiscountamt"].ToString();
                cData.message.ffreeamt = dr["ffreeamt"].ToString();
                cData.message.fcommissionamt = dr["fcommissionamt"].ToString();
                cData.message.fservamt = dr["fservamt"].ToString();
                cData.message.froomamt = dr["froomamt"].ToString();
                cData.message.fdiscedamt = dr["fdiscedamt"].ToString();
                cData.message.fdiscamt = dr["fdiscamt"].ToString();
                cData.message.ftaxamount = dr["ftaxamount"].ToString();
                cData.message.fnotaxsaleamt = dr["fnotaxsaleamt"].ToString();
                cData.message.fnofreecommissionamt = dr["fnofreecommissionamt"].ToString();
                cData.message.fschemeentryname = dr["fschemeentryname"].ToString();
                cData.message.frateamount = dr["frateamount"].ToString();
                lt.Add(cData);
                // Each food row is flagged on its own, so a batch of 300 rows adds 300 update
                // statements to ltSql.
                ltSql.Add(new SqlObject("/*dialect*/update His_POSBillFood set FIsTran=1 where FIsTran=0 and FShopID=@FShopID and FFoodOrderID=@FFoodOrderID",
                   new List<SqlParam>
                   {
                       new SqlParam("@FShopID", KDDbType.Int64, dr["fshopid"]),
                       new SqlParam("@FFoodOrderID", KDDbType.Int64, dr["ffoodorderid"])
                   }));
            }
            requestData.data = lt;
            string strJson = JsonConvert.SerializeObject(requestData);
            string strResult = BaseFunc.Post(GalviVioCloudAddr, strJson);
            ResponseData response = JsonConvert.DeserializeObject<ResponseData>(strResult);
            if (response.errcode == 0)
            {
                if (ltSql.Count > 0)
                {
                    // A result above 0 means at least one food row was flagged; a result of 0 is
                    // logged, and the rows are resent.
                    if (DBUtils.ExecuteBatch(ctx, ltSql) > 0)
                    {
                        Logger.Debug("DECleanDataUploadService.SendFooBaseData", $"食品明细表{logtype}上传大数据平台成功，回写成功,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                    else
                    {
                        Logger.Error("DECleanDataUploadService.SendFooBaseData", $"食品明细表{logtype}上传大数据平台成功，回写失败,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
                    }
                }
            }
            else
            {
                // A rejected batch is logged only, and UploadData sends the same rows again after
                // one second.
                Logger.Error("DECleanDataUploadService.SendFooBaseData", $"食品明细表{logtype}上传大数据平台异常,平台返回信息:errcode:{response.errcode},description:{response.description},data:{response.data}");
            }
        }

    }
}
