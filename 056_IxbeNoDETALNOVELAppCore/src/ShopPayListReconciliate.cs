/*
 * Reconciles one shop's POS payment records for a single business day against third-party WeChat
 * and Alipay bills, and saves the results. Process routes a request to Reconciliate. Reconciliate
 * first rejects a day that is already reconciled, then looks up the shop's two collection accounts
 * and downloads both bills through LoadDataMethod, which reports failures through the shared
 * loadmsg field. For each settle type, SetRecDetail pairs records by trade number, and
 * SetDetailTable plus the header loop fill two in-memory DataTables. SaveData bulk-inserts those
 * tables only after both settle types are processed. Header and detail IDs come from database
 * sequences fetched under two static locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using System.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// The instance field loadmsg carries error text from LoadDataMethod back to Reconciliate, so
    /// one instance should not run two reconciliations at the same time.
    /// </summary>
    public class ShopPayListReconciliate : IShopPayListReconciliate
    {
        /// <summary>
        /// Returns a ResponseInfo in every case. Exceptions are turned into a failed result with a
        /// message instead of being rethrown.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            ResponseInfo info = new ResponseInfo()
            {
                Result = false
            };
            try
            {
                // Takes the second '/'-separated segment, so "x/Reconciliate" selects the method.
                // An action name with no '/' makes ElementAt throw, and the general catch below
                // turns that into an exception message.
                string serviceName = contact.ActionName.Split('/').ElementAt(1);
                // Lower-casing makes the match case-insensitive, so "Reconciliate" and
                // "RECONCILIATE" both reach the same case.
                switch (serviceName.ToLower())
                {
                    case "reconciliate":
                        info = Reconciliate(ctx, contact);
                        break;
                    default:
                        info.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (CustomerException cex)
            {
                info.Result = false;
                // A CustomerException is reported through its error code rather than its message
                // text.
                info.ReturnValue = MessageHelper.BuildMessage(cex.errorCode, "");
            }
            catch (Exception ex)
            {
                info.Result = false;
                info.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return info;
        }


        /// <summary>
        /// Returns Result=true with one summary item on success. Every early return leaves
        /// Result=false with a text ReturnValue explaining why it stopped.
        /// </summary>
        private ResponseInfo Reconciliate(Context ctx, ContactInfo contact)
        {
            ResponseInfo info = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            List<ResponseInfoForPosDzItem> listDzItem = new List<ResponseInfoForPosDzItem>();

            //获取POS账单明细数据，不查询主营品种
            List<PosShopPayBill> posReconciliate = KDObjectConverter.DeserializeObject<List<PosShopPayBill>>(contact.PostData.ToString());

            if (posReconciliate == null || posReconciliate.Count == 0)
            {
                info.ReturnValue = "传入POS账单数据为空！";
                return info;
            }
            // Only the first POS record supplies the shop ID and business day used by every query
            // and header below, so the posted data is expected to hold a single shop and day.
            var firstOrDefault = posReconciliate.FirstOrDefault();

            string strSqlMainLog = @"SELECT  count(1) FROM T_TALNOVEL_ThirdRetRecord 
                WHERE FShopDate ='{0}'
                AND FOrgId ={1}";
            // ToShortDateString uses the current culture's short date pattern, so the literal
            // compared with FShopDate depends on the server culture.
            var sqlMainLog = string.Format(strSqlMainLog, firstOrDefault.SHOPDAY.ToShortDateString(), firstOrDefault.FSHOPID);
            //对账之前，先验证是是否对账过？对过账给出信息提示，不需要重复对账
            if (DBUtils.ExecuteScalar<int>(ctx, sqlMainLog, 0) > 0)
            {
                info.ReturnValue = "该组织当前营业日期已对过账！";
                return info;
            }

            // TOP 1 takes a single approved (status 'C'), not-forbidden account entry for the shop
            // among the listed settle categories. If several match, the row chosen is whichever
            // the database returns first.
            string sqlWechat = string.Format(@"SELECT TOP 1 a.fid,FSETTLETYPE,FACCOUNTITEMID,FACCOUNTITEMBS,FACCOUNTITEMMY FROM T_TALNOVEL_CollectionAccount a
INNER JOIN T_TALNOVEL_CollectionAccountEntry b ON a.fid=b.FID
INNER JOIN T_BD_SETTLETYPE y ON y.FID=a.FSETTLETYPE
WHERE a.FDOCUMENTSTATUS='C' AND  A.FFORBIDSTATUS='A' AND A.FSETACCOUNTITEM='1'
AND y.FSETTLECATEGORY IN ('19','111','251')  AND b.FORGID={0}", firstOrDefault.FSHOPID);

            string sqlAlipay = string.Format(@"SELECT TOP 1 a.fid,FSETTLETYPE,FACCOUNTITEMID,FACCOUNTITEMBS,FACCOUNTITEMMY FROM T_TALNOVEL_CollectionAccount a
INNER JOIN T_TALNOVEL_CollectionAccountEntry b ON a.fid=b.FID
INNER JOIN T_BD_SETTLETYPE y ON y.FID=a.FSETTLETYPE
WHERE a.FDOCUMENTSTATUS='C' AND  A.FFORBIDSTATUS='A' AND A.FSETACCOUNTITEM='1'
AND y.FSETTLECATEGORY IN ('20','110')  AND b.FORGID={0}", firstOrDefault.FSHOPID);

            var accountWxf = DBUtils.ExecuteDynamicObject(ctx, sqlWechat);

            // Both accounts must exist before any download starts. A missing WeChat account
            // returns before the Alipay query runs.
            if (accountWxf == null || accountWxf.Count() == 0)
            {
                info.ReturnValue = "未配置好收款账户（设置子账户标识和密钥）对应门店的子账户标识、子账户密钥--微信结算！";
                return info;
            }
            var accountAlif = DBUtils.ExecuteDynamicObject(ctx, sqlAlipay);
            if (accountAlif == null || accountAlif.Count() == 0)
            {
                info.ReturnValue = "未配置好收款账户（设置子账户标识和密钥）对应门店的子账户标识、子账户密钥--支付宝结算！";
                return info;
            }

            //读取三方账单
            loadmsg = "";
            var weixinBill = LoadDataMethod(ctx, "WeixinBill", accountWxf.FirstOrDefault(), firstOrDefault.SHOPDAY.ToShortDateString());
            var aliBill = LoadDataMethod(ctx, "AliBill", accountAlif.FirstOrDefault(), firstOrDefault.SHOPDAY.ToShortDateString());
            // Storing the raw bill is best-effort: a failure is only logged, and reconciliation
            // continues with the downloaded data.
            if (weixinBill != null && weixinBill.payDataList.Count > 0)
            {
                try
                {
                    WeChatOriginalBillServiceHelper.AddWeixinBill(ctx, new List<PayWaterEntity> { weixinBill });
                }
                catch (Exception ex)
                {
                    Logger.Error("下载微信账单数据", "数据已存在", null);
                }
            }

            if (aliBill != null && aliBill.payDataList.Count > 0)
            {
                try
                {
                    WeChatOriginalBillServiceHelper.AddAliBill(ctx, new List<PayWaterEntity> { aliBill });
                }
                catch (Exception ex)
                {
                    Logger.Error("下载支付宝账单数据", "数据已存在", null);
                }
            }

            // When both downloads fail, loadmsg holds the Alipay message, because the Alipay call
            // runs second and overwrites it. When only WeChat fails, its message survives, because
            // a successful Alipay load never writes loadmsg.
            if (weixinBill == null || aliBill == null)
            {
                info.ReturnValue = loadmsg;
                return info;
            }
            weixinBill.forgid = firstOrDefault.FSHOPID;
            aliBill.forgid = firstOrDefault.FSHOPID;
            // Order matters: index 0 of billIds belongs to WeChat and index 1 to Alipay, because
            // the loop below consumes the IDs in this order.
            List<int> lisAccountType = new List<int>
            {
                weixinBill.jsfsid,
                aliBill.jsfsid
            };


            DataTable dtMainBill = this.CreateBillTable("T_TALNOVEL_ThirdRetRecord");
            DataTable dtBillItem = this.CreateBillItemTable("T_TALNOVEL_ThirdRetRecordEntity");

            //支付对账表头：T_TALNOVEL_ThirdRetRecord
            //支付对账明细：T_TALNOVEL_ThirdRetRecordEntity
            IDBService service = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);

            //业务单据表头ID
            List<long> billIds;

            //一次获取两张表头的流水ID
            lock (dicMainSequence)
            {
                // Two IDs are drawn in one call, one for each settle type's header. The lock
                // serializes sequence requests made by this class across all instances.
                billIds = service.GetSequenceInt64(ctx, "T_TALNOVEL_ThirdRetRecord", 2).ToList();
            }
            DateTime now = TimeServiceHelper.GetUserDateTime(ctx);
            long userId = ctx.UserId;
            int index = 0;

            // Third-party detail is loaded once for the single day (start and end are both
            // SHOPDAY) and then filtered per settle type inside the loop.
            DynamicObjectCollection thirdReconciliateDyAll =
                ThirdReconciliateServiceHelper.GetReconciliateDetail(ctx, firstOrDefault.SHOPDAY, firstOrDefault.SHOPDAY, firstOrDefault.FSHOPID);


            // Produces one header plus its detail rows for each settle type. fdifferstatus is
            // declared inside the loop, so each header counts only its own mismatches.
            foreach (var vo in lisAccountType)
            {
                // The Where queries are lazy and are enumerated several times below (Count, Sum,
                // SetRecDetail); each enumeration runs the filter again over the same in-memory
                // data.
                var thirdReconciliateDyE =
                    thirdReconciliateDyAll.Where(item => Convert.ToInt32(item["FPaymentMethod"]) == vo);
                var posReconciliateDyDz = posReconciliate.Where(item => item.JSFSFID == vo);

                var fthirdnum = thirdReconciliateDyE.Count();    //三方账单数  
                var fposnum = posReconciliateDyDz.Count();     //POS账单数  

                var fthirdamt = thirdReconciliateDyE.Sum(a => Convert.ToDecimal(a["zfje"]));   //三方账单金额  
                var fposamt = posReconciliateDyDz.Sum(a => Convert.ToDecimal(a.ORGAMT));    //POS账单金额  
                var fdifferstatus = 0;//差异状态默认为0 
                // fdifferstatus comes back as the number of detail entries whose entry status is
                // "2". Zero means everything paired with equal amounts.
                var listEntity = this.SetRecDetail(thirdReconciliateDyE, posReconciliateDyDz, ref fdifferstatus);//对账结果明细

                //先更新明细，获得有差异的状态
                this.SetDetailTable(ctx, dtBillItem, service, billIds, index, listEntity);

                //数据包里面一天的账期相同
                DataRow bill = dtMainBill.NewRow();
                bill["FID"] = billIds[index];
                bill["FFormId"] = "JALMEREN_ThirdReconciliateRecord";
                bill["FBILLNO"] = this.GetBillNO(billIds[index]);
                bill["FORGID"] = firstOrDefault.FSHOPID;
                bill["FCREATORID"] = userId;
                bill["FCREATEDATE"] = now;
                bill["FSHOPDATE"] = firstOrDefault.SHOPDAY;
                bill["FRECONCILIATEDATE"] = now;
                bill["FSETTLETYPE"] = vo;
                bill["FRECONCILIATEID"] = userId;
                // Booked total sums FSUREAMT. For matched and third-only entries this is the
                // third-party amount, and for POS-only entries it is the POS amount.
                bill["FBOOKEDAMT"] = listEntity.Sum(a => a.FSUREAMT);//账面总金额
                var fautoamt = listEntity.Sum(a => a.FAUTOAMT);
                bill["FAUTOAMTSUM"] = fautoamt;//自动对平总金额
                // With no mismatches, the header gets FDIFFERSTATUS "2", status "C" and filled
                // modifier and approver fields. Any mismatch gives "1", "A" and zero user IDs.
                bill["FDIFFERSTATUS"] = (fdifferstatus == 0) ? "2" : "1";
                bill["FBILLSTATUS"] = fdifferstatus == 0 ? "C" : "A";

                if (fdifferstatus == 0)
                {
                    bill["FMODIFIERID"] = userId;//审核人也只能登录人ID
                    bill["FMODIFYDATE"] = now;//审核日期 
                    bill["FAPPROVERID"] = userId;
                    bill["FAPPROVEDATE"] = now;
                }
                else
                {
                    // FMODIFYDATE and FAPPROVEDATE are left unset on this branch, so those columns
                    // stay DBNull in the row.
                    bill["FMODIFIERID"] = 0;
                    bill["FAPPROVERID"] = 0;
                }


                dtMainBill.Rows.Add(bill);

                index++;

                // Only the WeChat settle type adds a summary item, so ReturnValue carries one
                // entry even though two headers are saved.
                if (vo == weixinBill.jsfsid)
                {
                    var responseInfo = new ResponseInfoForPosDzItem
                    {
                        Jsfs = "微信",
                        PosAmt = fposamt,
                        PosNum = fposnum,
                        ThirdAmt = fthirdamt,
                        ThirdNum = fthirdnum,
                        AutoAmt = fautoamt,
                        DifferAmt = fthirdamt - fautoamt
                    };
                    listDzItem.Add(responseInfo);
                }

            }

            // Both tables are written only after both settle types are built. An exception in the
            // loop above therefore saves nothing.
            this.SaveData(ctx, dtMainBill, dtBillItem);
            info.Result = true;
            info.ReturnValue = listDzItem;
            return info;
        }

        /// <summary>
        /// 每次批量保存数据，不能超过5000
        /// </summary>
        /// <param name="dts"></param>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            //批量保存限制在5000条；解决批量提交错误的问题
            foreach (var dt in dts)
            {
                if (dt.Rows.Count > 5000)
                {
                    // Clone copies the schema only, so the batch table starts empty with matching
                    // columns.
                    var dtBatch = dt.Clone();
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        var row = dtBatch.NewRow();
                        row.ItemArray = dt.Rows[j].ItemArray;
                        dtBatch.Rows.Add(row);

                        // Example: 12001 rows flush at 5000 and 10000, and the last 2001 rows
                        // flush when j reaches the final index. If the last row fills a batch
                        // exactly, this branch flushes it and the else-if is skipped.
                        if (dtBatch.Rows.Count == 5000)
                        {
                            DBUtils.BulkInserts(ctx, dtBatch);
                            // Clearing reuses the same batch table for the next group of rows.
                            dtBatch.Rows.Clear();
                        }
                        else if (j == dt.Rows.Count - 1)
                        {
                            DBUtils.BulkInserts(ctx, dtBatch);
                            dtBatch.Rows.Clear();
                        }

                    }
                }
                else
                {
                    DBUtils.BulkInserts(ctx, dt);
                }
            }

        }

        //生成单据编号，取对账ID，预留数据库批量录入余地
        private string GetBillNO(long billId)
        {
            var id = billId.ToString();
            // Example: ID 12345 becomes "DSFDZJLD00012345". IDs with 8 or more digits are appended
            // unchanged.
            return $"DSFDZJLD{(id.Length < 8 ? id.PadLeft(8, '0') : id)}";
        }

        //设置对账明细的相关值（付款账单明细，入账账单明细，满足匹配条件，自动对平金额；满足金额不一致条件，差异金额）
        private void SetDetailTable(Context ctx, DataTable billItemTable,
            IDBService service, List<long> billIds, int billIdSeq, List<ThirdReconciliateEntryInfo> entryInfoList)
        {
            List<long> detailIds;

            // Separate lock from the header sequence, so header and detail ID requests do not
            // block each other.
            lock (dicDetailSequence)
            {
                // Requests exactly as many IDs as there are entries, so detailIds[index] stays in
                // range for every entry.
                detailIds = service.GetSequenceInt64(ctx, "T_TALNOVEL_ThirdRetRecordEntity",
                entryInfoList.Count()).ToList();
            }

            int index = 0;
            foreach (ThirdReconciliateEntryInfo entryInfo in entryInfoList)
            {
                DataRow row = billItemTable.NewRow();
                row["FEntryID"] = detailIds[index];
                row["FID"] = billIds[billIdSeq];
                row["FSETTLELISTNO"] = string.IsNullOrEmpty(entryInfo.FSETTLELISTNO) ? "" : entryInfo.FSETTLELISTNO;
                row["FTHIRDBILLNO"] = string.IsNullOrEmpty(entryInfo.FTHIRDBILLNO) ? "" : entryInfo.FTHIRDBILLNO;
                row["FPOSBILLNO"] = string.IsNullOrEmpty(entryInfo.FPOSBILLNO) ? "" : entryInfo.FPOSBILLNO;
                // Dates are set only when present. Otherwise the DateTime column stays DBNull. For
                // example, POS-only entries have no third-party time.
                if (!string.IsNullOrEmpty(entryInfo.FPOSDATETIME))
                {
                    row["FPOSDATETIME"] = Convert.ToDateTime(entryInfo.FPOSDATETIME);
                }
                if (!string.IsNullOrEmpty(entryInfo.FTHIRDDATETIME))
                {
                    row["FTHIRDDATETIME"] = Convert.ToDateTime(entryInfo.FTHIRDDATETIME);
                }

                row["FTHIRDAMT"] = entryInfo.FTHIRDAMT;
                row["FPOSAMT"] = entryInfo.FPosAmt;
                row["FAUTOAMT"] = entryInfo.FAUTOAMT;
                row["FSUREAMT"] = entryInfo.FSUREAMT;
                // FSeq restarts at 1 for each call, which means for each header.
                row["FSeq"] = (index + 1);//新建单据【序号】赋值
                row["FENTITYDIFFERSTATUS"] = entryInfo.FENTITYDIFFERSTATUS;
                row["FDIFFEREXPLAIN"] = entryInfo.FDIFFEREXPLAIN;
                billItemTable.Rows.Add(row);
                index++;
            }
        }

        /// <summary>
        /// 按结算流水号匹配三方账单与POS账单，生成对账明细并累计差异数
        /// </summary>
        /// <param name="thirdReconciliateDyE">三方账单明细</param>
        /// <param name="posReconciliateDyDz">POS账单明细</param>
        /// <param name="fdifferstatus">差异记录数</param>
        /// <returns></returns>
        private List<ThirdReconciliateEntryInfo> SetRecDetail(IEnumerable<DynamicObject> thirdReconciliateDyE,
            IEnumerable<PosShopPayBill> posReconciliateDyDz, ref int fdifferstatus)
        {
            // Holds the ENTITYID of each POS group that was matched, so those groups are not
            // reported again as POS-only entries.
            HashSet<string> listMatch = new HashSet<string>();//已匹配POS的ID记录
            //三方账单分组：组织 + 日期 + 支付流水号 + 结算方式
            var thirdReconciliateDy = thirdReconciliateDyE.GroupBy(p => new
            {
                forgid = Convert.ToInt32(p["FORGID"]),
                fdate = Convert.ToDateTime(p["FDATE"]),
                zflsh = p["zflsh"] == null ? "" : p["zflsh"].ToString(),
                fpaymentmethod = p["FPaymentMethod"].ToString()
            }).Select(g => new
            {
                FORGID = g.Key.forgid,
                FDATE = g.Key.fdate,
                ZFLSH = g.Key.zflsh,
                FPAYMENTMETHOD = g.Key.fpaymentmethod,
                ZFJE = g.Sum(x => Convert.ToDecimal(x["zfje"])),
                ZFSJ = g.Max(x => Convert.ToDateTime(x["zfsj"])),
                ENTITYID = g.First()["FEntryID"].ToString(), //合并账单明细分录ID，（只需要一个并且是明细就可以）
                FBILLNO = string.Join(",", g.Select(k => k["FBILLNO"].ToString())), //连接单据编码 用逗号分隔
            });
            // POS records are grouped the same way by shop, day, trade number and settle type,
            // summing ORGAMT. This query is lazy and is re-grouped on every FirstOrDefault and
            // Count below.
            var posDz = posReconciliateDyDz.GroupBy(p => new
            {
                fshopid = p.FSHOPID,
                shopday = p.SHOPDAY,
                ftradeno = p.FTRADENO,
                jsfsfid = p.JSFSFID
            }).Select(g => new
            {
                FSHOPID = g.Key.fshopid,
                SHOPDAY = g.Key.shopday,
                FTRADENO = g.Key.ftradeno,
                JSFSFID = g.Key.jsfsfid,
                ZFJE = g.Sum(x => x.ORGAMT),
                ZFSJ = g.Max(x => x.DONETIME),
                ENTITYID = g.First().ENTITYID.ToString(),
                FBILLNO = string.Join(",", g.Select(k => k.FBILLNO.ToString()))
            });
            List<ThirdReconciliateEntryInfo> returnList = new List<ThirdReconciliateEntryInfo>();
            foreach (var thirdVo in thirdReconciliateDy)
            {
                // A third-party group with no trade number cannot be paired. It becomes a mismatch
                // with explanation "3" and its own amount as FSUREAMT.
                if (thirdVo.ZFLSH == null || String.IsNullOrEmpty(thirdVo.ZFLSH))
                {
                    ThirdReconciliateEntryInfo thirdEntity = new ThirdReconciliateEntryInfo();
                    thirdEntity.FSETTLELISTNO = "";
                    thirdEntity.FTHIRDBILLNO = thirdVo.FBILLNO;
                    thirdEntity.FPOSBILLNO = "";
                    thirdEntity.FTHIRDDATETIME = thirdVo.ZFSJ.ToString();
                    thirdEntity.FTHIRDAMT = thirdVo.ZFJE;
                    thirdEntity.FPosAmt = 0;
                    thirdEntity.FAUTOAMT = 0;
                    thirdEntity.FENTITYDIFFERSTATUS = "2";
                    fdifferstatus += 1;
                    thirdEntity.FSUREAMT = thirdEntity.FTHIRDAMT;
                    thirdEntity.FDIFFEREXPLAIN = "3";
                    returnList.Add(thirdEntity);
                    continue;
                }
                // Takes the first POS group whose trade number (null treated as "") equals this
                // one. The same POS group can be taken by more than one third-party group.
                var matchItem = posDz.FirstOrDefault(p => (p.FTRADENO == null ? "" : p.FTRADENO) == thirdVo.ZFLSH);
                if (matchItem != null)
                {
                    //增加分录信息
                    ThirdReconciliateEntryInfo thirdEntity = new ThirdReconciliateEntryInfo();
                    thirdEntity.FSETTLELISTNO = thirdVo.ZFLSH;
                    thirdEntity.FTHIRDBILLNO = thirdVo.FBILLNO;
                    thirdEntity.FPOSBILLNO = matchItem.FBILLNO;
                    thirdEntity.FTHIRDDATETIME = thirdVo.ZFSJ.ToString();
                    thirdEntity.FPOSDATETIME = matchItem.ZFSJ.ToString();
                    thirdEntity.FTHIRDAMT = thirdVo.ZFJE;
                    thirdEntity.FPosAmt = matchItem.ZFJE;
                    // Example: third 30.00 and POS 30.00 give FAUTOAMT 30.00 and status "1". Third
                    // 30.00 and POS 25.00 give FAUTOAMT 0, status "2", explanation "2", and
                    // FSUREAMT 30.00.
                    thirdEntity.FAUTOAMT = thirdEntity.FTHIRDAMT == thirdEntity.FPosAmt ? thirdEntity.FTHIRDAMT : 0;  //相同默认自动对平的金额
                    thirdEntity.FENTITYDIFFERSTATUS = thirdEntity.FTHIRDAMT == thirdEntity.FPosAmt ? "1" : "2";
                    if (thirdEntity.FENTITYDIFFERSTATUS == "2")
                    {
                        fdifferstatus += 1;
                        thirdEntity.FDIFFEREXPLAIN = "2";
                    }
                    else
                    {
                        thirdEntity.FDIFFEREXPLAIN = "";
                    }
                    thirdEntity.FSUREAMT = thirdEntity.FTHIRDAMT;//实际调账金额默认为三方账单金额

                    returnList.Add(thirdEntity);
                    // Adding to a HashSet ignores repeats, so a POS group matched twice is
                    // recorded once.
                    listMatch.Add(matchItem.ENTITYID);
                }
                else
                {
                    ThirdReconciliateEntryInfo thirdEntity = new ThirdReconciliateEntryInfo();
                    thirdEntity.FSETTLELISTNO = thirdVo.ZFLSH;
                    thirdEntity.FTHIRDBILLNO = thirdVo.FBILLNO;
                    thirdEntity.FPOSBILLNO = "";
                    thirdEntity.FTHIRDDATETIME = thirdVo.ZFSJ.ToString();
                    thirdEntity.FTHIRDAMT = thirdVo.ZFJE;
                    thirdEntity.FPosAmt = 0;
                    thirdEntity.FAUTOAMT = 0;
                    thirdEntity.FENTITYDIFFERSTATUS = "2";
                    fdifferstatus += 1;
                    thirdEntity.FSUREAMT = thirdEntity.FTHIRDAMT;//实际调账金额默认为三方账单金额
                    // A comma means several third-party rows were merged into this group. A zero
                    // total gives "4", a non-zero total gives "5", and a single unmatched row
                    // gives "3".
                    if (thirdVo.FBILLNO.Contains(","))
                    {
                        thirdEntity.FDIFFEREXPLAIN = thirdVo.ZFJE == 0 ? "4" : "5";
                    }
                    else
                    {
                        thirdEntity.FDIFFEREXPLAIN = "3";//无匹配记录
                    }
                    returnList.Add(thirdEntity);
                }
            }

            // The counts compare distinct matched ENTITYIDs with the POS groups. When they are
            // equal, every group is taken to be matched and the scan is skipped.
            if (listMatch.Count() != posDz.Count())
            {
                //查询剩余没有匹配的Pos账单
                var resultListPos = posDz.Where(p => listMatch.Contains(p.ENTITYID) == false);
                // Each unmatched POS group becomes a mismatch with explanation "1", no third-party
                // amount, and its POS amount as FSUREAMT.
                foreach (var posItem in resultListPos)
                {
                    ThirdReconciliateEntryInfo thirdEntity = new ThirdReconciliateEntryInfo();
                    thirdEntity.FSETTLELISTNO = posItem.FTRADENO == null ? "" : posItem.FTRADENO;
                    thirdEntity.FTHIRDBILLNO = "";
                    thirdEntity.FPOSBILLNO = posItem.FBILLNO;
                    thirdEntity.FPOSDATETIME = posItem.ZFSJ.ToString();
                    thirdEntity.FTHIRDAMT = 0;
                    thirdEntity.FPosAmt = posItem.ZFJE;
                    thirdEntity.FAUTOAMT = 0;
                    thirdEntity.FENTITYDIFFERSTATUS = "2";
                    fdifferstatus += 1;
                    thirdEntity.FSUREAMT = thirdEntity.FPosAmt;
                    thirdEntity.FDIFFEREXPLAIN = "1";
                    returnList.Add(thirdEntity);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the downloaded bill, or null after setting loadmsg. Returning null makes
        /// Reconciliate stop and report loadmsg.
        /// </summary>
        private PayWaterEntity LoadDataMethod(Context ctx, string jsfslb, DynamicObject dyAccount, string shopday)
        {
            string reqType = jsfslb;
            string device_info = dyAccount["FACCOUNTITEMBS"].ToString();
            // A fresh GUID nonce is used both in the download URL and inside the signature below.
            string nonce_str = Guid.NewGuid().ToString();
            string billDate = shopday;
            int pageno = 1;
            // Only page 1 is requested, so the returned payDataList is whatever that single page
            // holds.
            string productid = "2002";
            // The signature is the MD5 of device_info, nonce, date, device_info again, nonce
            // again, page, product ID, request type and FACCOUNTITEMMY, joined in that order. The
            // same values go into the URL except FACCOUNTITEMMY.
            string MD5Code = this.MD5($"{device_info}{nonce_str}{billDate}{device_info}{nonce_str}{pageno}{productid}{reqType}{dyAccount["FACCOUNTITEMMY"].ToString()}");

            string serviceUrl = string.Empty;
            try
            {
                // The first call only resolves the base service URL for this shop tag. Its
                // nonce_str is a timestamp, not the GUID used for the download.
                string requestUrl = string.Format(@"http://o2o-gateway.example/OpenApi/public/getServiceUrl.action?nonce_str={0}&shopTag={1}&serviceType=account", DateTime.Now.ToString("yyyyMMddHHmmss"), device_info);
                ApiPublicSerUrl pubUrlResponse = Kingdee.BOS.KDHttpUtility.Get.GetJson<ApiPublicSerUrl>(requestUrl);
                if (pubUrlResponse.code == 1)
                {
                    serviceUrl = pubUrlResponse.serviceUrl;
                }
                else
                {
                    Logger.Error("访问O2O餐饮业务子系统服务域名接口", pubUrlResponse.message, null);
                }

            }
            catch (Exception ex)
            {
                Logger.Error("访问O2O餐饮业务子系统服务域名接口", ex.Message, null);
            }

            // Both a non-1 code and an exception leave serviceUrl empty, so either one ends here
            // with the same loadmsg.
            if (string.IsNullOrEmpty(serviceUrl))
            {
                Logger.Error("访问O2O餐饮业务子系统服务域名接口", @"O2O维护的服务器拉账地址为空！", null);
                loadmsg = "O2O维护的服务器拉账地址为空！";
                return null;
            }

            string requestCommandUrl = string.Empty;
            // Adds a '/' only when the base URL lacks one, so the path never has a double slash.
            if (serviceUrl.EndsWith("/"))
            {
                requestCommandUrl = string.Format(@"{7}down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}&billType=1", reqType, device_info, nonce_str, billDate, pageno, productid, MD5Code, serviceUrl);
            }
            else
            {
                requestCommandUrl = string.Format(@"{7}/down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}&billType=1", reqType, device_info, nonce_str, billDate, pageno, productid, MD5Code, serviceUrl);
            }

            try
            {
                PayWaterEntity data = Kingdee.BOS.KDHttpUtility.Get.GetJson<PayWaterEntity>(requestCommandUrl);
                // Tags the response with the settle type and account ID from the account row.
                // Reconciliate later uses jsfsid to split records per settle type.
                data.reqType = jsfslb;
                data.jsfsid = Convert.ToInt32(dyAccount["FSETTLETYPE"]);
                data.aymentAccountId = Convert.ToInt32(dyAccount["fid"]);
                data.billdate = shopday;
                if (data.code == "1")//获取数据成功
                {
                    // A successful response with no rows is still treated as a failure, so a day
                    // with no transactions stops the reconciliation.
                    if (data.payDataList == null || data.payDataList.Count == 0)
                    {
                        loadmsg = "账单明细为空，请核对账户、日期！";
                        return null;
                    }
                    return data;
                }
                else
                {
                    loadmsg = data.message;
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("访问O2O支付对账接口", ex.Message, null);
                loadmsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Shared between LoadDataMethod and Reconciliate. It is reset at the start of each
        /// reconciliation.
        /// </summary>
        private string loadmsg = "";

        /// <summary>
        /// Returns 32 upper-case hex characters from the MD5 of the ASCII bytes of s. Non-ASCII
        /// characters are encoded as '?' before hashing.
        /// </summary>
        private string MD5(string s)
        {
            char[] hexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8',
                '9', 'A', 'B', 'C', 'D', 'E', 'F'};
            System.Security.Cryptography.MD5 md = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
            byte[] results = md.ComputeHash(bytes);
            int j = results.Length;
            char[] str = new char[j * 2];
            int k = 0;
            for (int i = 0; i < j; i++)
            {
                byte byte0 = results[i];
                // The high nibble comes before the low nibble, so byte 0x3A becomes "3A".
                str[k++] = hexDigits[byte0 >> 4 & 0xf];
                str[k++] = hexDigits[byte0 & 0xf];
            }
            return new string(str);
        }

        /// <summary>
        /// Builds the header schema. The table name decides the last differing column: FSETTLETYPE
        /// for the reconciliation header, FTAKEOUTCHANNEL otherwise.
        /// </summary>
        private DataTable CreateBillTable(string tableName)
        {
            DataTable dt = new DataTable(tableName);
            DataColumn FID = new DataColumn("FID", typeof(long));
            DataColumn FFormId = new DataColumn("FFormId", typeof(string));
            DataColumn FBILLNO = new DataColumn("FBILLNO", typeof(string));
            DataColumn FORGID = new DataColumn("FORGID", typeof(int));
            DataColumn FBILLSTATUS = new DataColumn("FBILLSTATUS", typeof(char));
            DataColumn FCREATORID = new DataColumn("FCREATORID", typeof(int));
            DataColumn FCREATEDATE = new DataColumn("FCREATEDATE", typeof(DateTime));
            DataColumn FMODIFIERID = new DataColumn("FMODIFIERID", typeof(int));
            DataColumn FMODIFYDATE = new DataColumn("FMODIFYDATE", typeof(DateTime));
            DataColumn FAPPROVERID = new DataColumn("FAPPROVERID", typeof(int));
            DataColumn FAPPROVEDATE = new DataColumn("FAPPROVEDATE", typeof(DateTime));
            DataColumn FSHOPDATE = new DataColumn("FSHOPDATE", typeof(DateTime));
            DataColumn FRECONCILIATEDATE = new DataColumn("FRECONCILIATEDATE", typeof(DateTime));
            DataColumn FRECONCILIATEID = new DataColumn("FRECONCILIATEID", typeof(int));
            DataColumn FBOOKEDAMT = new DataColumn("FBOOKEDAMT", typeof(decimal));
            DataColumn FAUTOAMTSUM = new DataColumn("FAUTOAMTSUM", typeof(decimal));
            DataColumn FDIFFERSTATUS = new DataColumn("FDIFFERSTATUS", typeof(string));
            // The conditional column is added first, so it comes before FID in column order.
            if (tableName == "T_TALNOVEL_ThirdRetRecord")
            {
                DataColumn FSETTLETYPE = new DataColumn("FSETTLETYPE", typeof(int));
                dt.Columns.Add(FSETTLETYPE);
            }
            else
            {
                DataColumn FTAKEOUTCHANNEL = new DataColumn("FTAKEOUTCHANNEL", typeof(string));
                dt.Columns.Add(FTAKEOUTCHANNEL);
            }
            dt.Columns.Add(FID);
            dt.Columns.Add(FFormId);
            dt.Columns.Add(FBILLNO);
            dt.Columns.Add(FORGID);
            dt.Columns.Add(FBILLSTATUS);
            dt.Columns.Add(FCREATORID);
            dt.Columns.Add(FCREATEDATE);
            dt.Columns.Add(FMODIFIERID);
            dt.Columns.Add(FMODIFYDATE);
            dt.Columns.Add(FAPPROVERID);
            dt.Columns.Add(FAPPROVEDATE);
            dt.Columns.Add(FSHOPDATE);
            dt.Columns.Add(FRECONCILIATEDATE);
            dt.Columns.Add(FRECONCILIATEID);
            dt.Columns.Add(FBOOKEDAMT);
            dt.Columns.Add(FAUTOAMTSUM);
            dt.Columns.Add(FDIFFERSTATUS);
            return dt;
        }

        /// <summary>
        /// Builds the detail schema. The reconciliation entry table gets the third-party bill
        /// number, time and amount columns, and any other name gets the FTAKE* set.
        /// </summary>
        private DataTable CreateBillItemTable(string tableName)
        {
            DataTable dt = new DataTable(tableName);
            DataColumn FEntryID = new DataColumn("FEntryID", typeof(long));
            DataColumn FID = new DataColumn("FID", typeof(long));
            DataColumn FSETTLELISTNO = new DataColumn("FSETTLELISTNO", typeof(string));
            DataColumn FPOSBILLNO = new DataColumn("FPOSBILLNO", typeof(string));
            DataColumn FPOSDATETIME = new DataColumn("FPOSDATETIME", typeof(DateTime));
            DataColumn FPOSAMT = new DataColumn("FPOSAMT", typeof(decimal));
            DataColumn FAUTOAMT = new DataColumn("FAUTOAMT", typeof(decimal));
            DataColumn FSUREAMT = new DataColumn("FSUREAMT", typeof(decimal));
            DataColumn FSeq = new DataColumn("FSeq", typeof(int));
            DataColumn FENTITYDIFFERSTATUS = new DataColumn("FENTITYDIFFERSTATUS", typeof(string));
            DataColumn FDIFFEREXPLAIN = new DataColumn("FDIFFEREXPLAIN", typeof(string));

            // Reconciliate always passes this name, so SetDetailTable can write FTHIRDBILLNO,
            // FTHIRDDATETIME and FTHIRDAMT.
            if (tableName == "T_TALNOVEL_ThirdRetRecordEntity")
            {
                DataColumn FTHIRDBILLNO = new DataColumn("FTHIRDBILLNO", typeof(string));
                DataColumn FTHIRDDATETIME = new DataColumn("FTHIRDDATETIME", typeof(DateTime));
                DataColumn FTHIRDAMT = new DataColumn("FTHIRDAMT", typeof(decimal));
                dt.Columns.Add(FTHIRDBILLNO);
                dt.Columns.Add(FTHIRDDATETIME);
                dt.Columns.Add(FTHIRDAMT);
            }
            else
            {
                DataColumn FTAKEBILLNO = new DataColumn("FTAKEBILLNO", typeof(string));
                DataColumn FTAKEDATETIME = new DataColumn("FTAKEDATETIME", typeof(DateTime));
                DataColumn FTAKEOUTAMT = new DataColumn("FTAKEOUTAMT", typeof(decimal));
                dt.Columns.Add(FTAKEBILLNO);
                dt.Columns.Add(FTAKEDATETIME);
                dt.Columns.Add(FTAKEOUTAMT);
            }


            dt.Columns.Add(FEntryID);
            dt.Columns.Add(FID);
            dt.Columns.Add(FSETTLELISTNO);
            dt.Columns.Add(FPOSBILLNO);
            dt.Columns.Add(FPOSDATETIME);
            dt.Columns.Add(FPOSAMT);
            dt.Columns.Add(FAUTOAMT);
            dt.Columns.Add(FSUREAMT);
            dt.Columns.Add(FSeq);
            dt.Columns.Add(FENTITYDIFFERSTATUS);
            dt.Columns.Add(FDIFFEREXPLAIN);

            return dt;
        }

        //获取流水ID时使用的锁对象
        private static object dicMainSequence = new object();
        /// <summary>
        /// Static, so one lock object is shared by all instances of this class. Header and detail
        /// sequence requests lock on separate objects.
        /// </summary>
        private static object dicDetailSequence = new object();
    }
}
