/*
 * Reads WeChat and Alipay payment bills and POS sales for daily reconciliation, and saves
 * reconciliation records. GetRecFileds reads a configuration table to learn which entry columns
 * hold each channel's payment time, amount and serial number. GetReconciliateDetail and
 * GetReconciliateDetailSum put those column names into SQL over audited original-list bills. The
 * two POS methods first copy paid third-party bills into a temporary table, then join POS balance
 * rows to it. AddNewBill builds record objects with reserved bill numbers and saves them in one
 * call, and GetThirdRecRecord and GetDifferRecords read the saved records back.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// The class keeps no per-instance state; its only field is the static CommonService, which
    /// AddNewBill uses to reserve bill numbers.
    /// </summary>
    [Description("第三方支付服务")]
    public class ThirdReconciliateService : IThirdReconciliateService
    {
        /// <summary>
        /// Static, so every instance of the service shares this one CommonService.
        /// </summary>
        private static CommonService common = new CommonService();

        /// <summary>
        /// 获取对账明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetReconciliateDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            // These six locals are filled by GetRecFileds: three column names for WeChat entries,
            // then three for Alipay entries.
            string wxzfsj;
            string wxzfje;
            string wxzflsh;
            string zfbzfsj;
            string zfbzfje;
            string zfbzflsh;

            // GetRecFileds throws before any SQL is built if the configuration table has no usable
            // rows.
            GetRecFileds(ctx, out wxzfsj, out wxzfje, out wxzflsh, out zfbzfsj, out zfbzfje, out zfbzflsh);

            // Placeholders {0}-{2} take the WeChat column names, {6}-{8} the Alipay ones, {3} and
            // {4} the dates as short date strings, and {5} the single org id. Only audited bills
            // (FBILLSTATUS 'C') are read. Both date bounds are inclusive. Rows with an empty
            // serial number are dropped. The djlxbz tag marks the source: '1' for WeChat, '2' for
            // Alipay.
            string sql = string.Format(@"SELECT p.djlxbz,p.FBILLTYPEID,p.FBILLNO,p.FORGID,p.FDATE,p.FEntryID,p.FPaymentMethod,p.zfsj,p.zfje,p.zflsh  FROM (
                           SELECT  '1' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FPaymentMethod,b.{0} zfsj,b.{1} zfje ,b.{2} zflsh  FROM T_TALNOVEL_WeChatOriginalList a 
                                                     INNER JOIN T_TALNOVEL_WeChatOriginalListEntity b ON a.FID=b.FID 
                                                      where a.FBILLSTATUS='C'
                           UNION ALL                                                       
                           SELECT  '2' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FPaymentMethod,b.{6} zfsj,b.{7} zfje ,b.{8} zflsh  FROM T_TALNOVEL_AlipayOriginalList a 
                                                     INNER JOIN T_TALNOVEL_AlipayOriginalListEntity b ON a.FID=b.FID 
                                                      where a.FBILLSTATUS='C'
                         )p                                                 
                                                      WHERE p.FDATE >= '{3}' and p.FDATE <= '{4}' and p.FORGID = {5} AND P.zflsh <> ''  ORDER BY p.FORGID,p.FDATE,p.FPaymentMethod,p.zfsj ASC,p.zfje,p.zflsh;", wxzfsj, wxzfje, wxzflsh, beginDate.ToShortDateString(), endDate.ToShortDateString(), orgid, zfbzfsj, zfbzfje, zfbzflsh);

            // Returns one row per entry, ordered by org, date, payment method, time, amount and
            // serial number.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 依据结算方式获取日对账数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetReconciliateDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            string wxzfsj;
            string wxzfje;
            string wxzflsh;
            string zfbzfsj;
            string zfbzfje;
            string zfbzflsh;
            GetRecFileds(ctx, out wxzfsj, out wxzfje, out wxzflsh, out zfbzfsj, out zfbzfje, out zfbzflsh);

            // Groups entries by org, date, payment method and settle type number. It counts them
            // in qty and sums their amounts in zfje. For example, three WeChat entries of 10, 20
            // and 5 on one day give qty 3 and zfje 35. NEWID() gives each group a new GUID on
            // every call. The inner join to T_BD_SETTLETYPE drops bills whose payment method has
            // no settle type row. Unlike GetReconciliateDetail, this query counts entries with an
            // empty serial number too.
            string sql = string.Format(@"SELECT p.FORGID,p.FDATE,p.FPaymentMethod,p.jsfsNumber,NEWID() FEntryID,count(1) qty,sum(p.zfje) zfje  FROM (
                           SELECT  '1' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FPaymentMethod,tse.fnumber as jsfsNumber,b.{0} zfsj,b.{1} zfje ,b.{2} zflsh  FROM T_TALNOVEL_WeChatOriginalList a 
                                                     INNER JOIN T_TALNOVEL_WeChatOriginalListEntity b ON a.FID=b.FID 
                                                     inner join T_BD_SETTLETYPE tse on tse.fid=a.FPaymentMethod
                                                      where a.FBILLSTATUS='C' 
                           UNION ALL                                                       
                           SELECT  '2' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FPaymentMethod,tse.fnumber as jsfsNumber,b.{6} zfsj,b.{7} zfje ,b.{8} zflsh  FROM T_TALNOVEL_AlipayOriginalList a 
                                                     INNER JOIN T_TALNOVEL_AlipayOriginalListEntity b ON a.FID=b.FID 
                                                     inner join T_BD_SETTLETYPE tse on tse.fid=a.FPaymentMethod
                                                      where a.FBILLSTATUS='C'
                         )p                                                 
                                                      WHERE p.FDATE >= '{3}' and p.FDATE <= '{4}' and p.FORGID in ({5}) group by p.FORGID,p.FDATE,p.FPaymentMethod,p.jsfsNumber ;", wxzfsj, wxzfje, wxzflsh, beginDate.ToShortDateString(), endDate.ToShortDateString(), JoinOrgIds(orgidList), zfbzfsj, zfbzfje, zfbzflsh);

            // Returns one row per group, in no set order because the query has no ORDER BY.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// Builds the comma list for SQL IN clauses. Each id is parsed as a long, ids that do not
        /// parse are left out, and the rest are written back as numbers. For example, ["007", "x",
        /// "202"] becomes "7,202".
        /// </summary>
        private static string JoinOrgIds(List<string> orgidList)
        {
            return string.Join(",", orgidList.Select(id =>
            {
                long value;
                return long.TryParse(id, out value) ? value.ToString() : null;
            }).Where(id => id != null));
        }

        /// <summary>
        /// Reads active configuration rows: audited ('C'), not forbidden ('A'), and with original
        /// bill type '1' or '5'. Each row's FBALANCEACCOUNTFILED code picks an output: code 1 sets
        /// the time column, 3 the amount column and 4 the serial column. Type '1' rows fill the
        /// WeChat outputs and type '5' rows the Alipay outputs.
        /// </summary>
        private static void GetRecFileds(Context ctx, out string wxzfsj, out string wxzfje, out string wxzflsh, out string zfbzfsj, out string zfbzfje, out string zfbzflsh)
        {
            // The LEFT JOIN keeps a configuration header that has no entries; ISNULL turns a
            // missing type or field name into an empty string.
            string sql = @"SELECT ISNULL(a.FORIGINALBILLTYPE,'') FORIGINALBILLTYPE,b.FBALANCEACCOUNTFILED,ISNULL(b.FOriginalBillFiled,'') ffieldid  FROM T_TALNOVEL_CreatePayAccount a
            LEFT JOIN T_TALNOVEL_CreatePayAccountentry b ON  a.fid=b.fid WHERE a.fdocumentstatus='C' AND a.fforbidstatus='A' and FORIGINALBILLTYPE in ('1','5') ORDER BY a.FORIGINALBILLTYPE;";
            var result = DBUtils.ExecuteDynamicObject(ctx, sql);
            // With no configuration rows at all there is nothing to map, so the method throws
            // instead of returning empty names.
            if (result.Count() == 0)
            {
                throw new Exception("对账字段未配置，无法生成数据！");
            }

            // Every out value starts empty, so a code that no row sets stays empty.
            wxzfsj = string.Empty;
            wxzfje = string.Empty;
            wxzflsh = string.Empty;
            zfbzfsj = string.Empty;
            zfbzfje = string.Empty;
            zfbzflsh = string.Empty;

            // When two rows share a type and code, the later row overwrites the earlier one. The
            // query sorts by FORIGINALBILLTYPE only, so the order within one type is not fixed.
            foreach (var item in result)
            {
                // Any type other than '1' or '5', and any code other than 1, 3 or 4, falls to a
                // default branch and is ignored.
                switch (item["FORIGINALBILLTYPE"].ToString())
                {
                    case "1":
                        switch (item["FBALANCEACCOUNTFILED"].ToString())
                        {
                            case "1":
                                wxzfsj = item["FFIELDID"].ToString();
                                break;
                            case "3":
                                wxzfje = item["FFIELDID"].ToString();
                                break;
                            case "4":
                                wxzflsh = item["FFIELDID"].ToString();
                                break;
                            default:
                                break;

                        }
                        break;
                    case "5":
                        switch (item["FBALANCEACCOUNTFILED"].ToString())
                        {
                            case "1":
                                zfbzfsj = item["FFIELDID"].ToString();
                                break;
                            case "3":
                                zfbzfje = item["FFIELDID"].ToString();
                                break;
                            case "4":
                                zfbzflsh = item["FFIELDID"].ToString();
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }

            // The joined string is empty only when all three WeChat names are empty. One
            // configured column is enough to pass this check.
            var returnStr = string.Format("{0}{1}{2}", wxzfsj, wxzfje, wxzflsh);
            if (string.IsNullOrEmpty(returnStr))
            {
                throw new Exception("微信的对账字段未配置完全，无法生成数据！");
            }

            // The same all-empty check is applied to the three Alipay names.
            returnStr = string.Format("{0}{1}{2}", zfbzfsj, zfbzfje, zfbzflsh);
            if (string.IsNullOrEmpty(returnStr))
            {
                throw new Exception("支付宝的对账字段未配置完全，无法生成数据！");
            }
        }

        /// <summary>
        /// 获取对账明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetPosBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            // The temporary table name comes from the platform DB service, so each call gets its
            // own table.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

            string tableName = dbService.CreateTemporaryTableName(ctx);          

            // The dialect marker sends this batch to the database as written. The first statement
            // copies Alipay bills in state 3 and WeChat bills in order state 2 into the temporary
            // table; the column names come from the first SELECT of the UNION. POS balance rows
            // then need a matching bill and shop in that table. Business type '1' makes an amount
            // negative whatever its sign, so 50 or -50 both become -50. Balance type 'BAMT' is
            // left out, and the settle type must be audited, not forbidden, and in the listed
            // categories.
            string sql = string.Format(@"/*dialect*/ 
            select * into {3} from(
                                            SELECT FBillId, FShopId, Ftrade_no FPaytradeno, FOut_trade_No fpayouttradeno FROM pOS_AliPayBill_V2 WHERE FState = 3
					                        UNION all
					                        SELECT FBillId, FShopId, Ftransaction_id, Fout_trade_no FROM POS_WXPayBill WHERE FOrderState = 2
					                        ) as tmp;
            select b.FBLNCTYPEID jsfsfid, 
                cast(a.SHOPDAY as date) as SHOPDAY,a.FBILLNO streamno,a.FBILLTYPEID, a.FSHOPID, 
                CASE WHEN a.FBUSINESSTYPE='1' THEN 0-ABS(b.ORGAMT) ELSE b.ORGAMT END AS ORGAMT, a.donetime,b.BLNCID entityid, pay.FPaytradeno Ftradeno FROM POS_BILLInfo a
                INNER JOIN POS_BILLBALANCE b ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID 
                INNER JOIN T_BD_SETTLETYPE y ON y.FNUMBER=b.blnctype
                INNER JOIN {3} pay ON pay.FBillId = b.BILLID AND pay.FShopId = b.FSHOPID
                WHERE b.BLNCTYPE <> 'BAMT' 
                AND y.FDOCUMENTSTATUS='C'
                AND y.FFORBIDSTATUS='A'
                AND y.FSETTLECATEGORY IN ('19','111','20','110','251')  
                AND a.SHOPDAY >= '{0}' 
                AND a.SHOPDAY <= '{1}'
                AND a.FSHOPID in ({2}) 
                ORDER BY a.FSHOPID,a.SHOPDAY ;
           drop table {3};", beginDate.ToShortDateString(), endDate.ToShortDateString(), orgid, tableName);

            // The batch ends by dropping the temporary table. The rows returned come from the
            // SELECT that runs before the drop.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 获取对账明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetPosBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            // A new temporary table name is taken for this batch, as in GetPosBilLDetail.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

            string tableName = dbService.CreateTemporaryTableName(ctx);

            // Same filters and sign rule as GetPosBilLDetail. Rows are then grouped by shop, day
            // and settle type, with a count in qty and a signed sum in ORGAMT. For example, a 100
            // sale and a 30 business-type-'1' row on one day give qty 2 and ORGAMT 70. The shop
            // filter takes the list built by JoinOrgIds.
            string sql = string.Format(@"/*dialect*/ 
            select * into {3} from(
                                SELECT FBillId, FShopId, Ftrade_no FPaytradeno, FOut_trade_No fpayouttradeno FROM pOS_AliPayBill_V2 WHERE FState = 3
					            UNION all
					            SELECT FBillId, FShopId, Ftransaction_id, Fout_trade_no FROM POS_WXPayBill WHERE FOrderState = 2
					            ) as tmp;
            SELECT jsfsfid,jsfsNumber,SHOPDAY,FSHOPID,NEWID() FEntryID,count(1) qty,sum(ORGAMT) ORGAMT FROM (
                             select b.FBLNCTYPEID jsfsfid,y.FNUMBER jsfsNumber,
                                cast(a.SHOPDAY as date) as SHOPDAY,a.FBILLNO streamno,A.FBILLTYPEID, a.FSHOPID, b.BLNCTYPE , 
                                CASE WHEN a.FBUSINESSTYPE='1' THEN 0-ABS(b.ORGAMT) ELSE b.ORGAMT END AS ORGAMT, a.donetime,pay.FPaytradeno Ftradeno FROM POS_BILLInfo a
                                INNER JOIN POS_BILLBALANCE b ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID 
                                INNER JOIN T_BD_SETTLETYPE y ON y.FNUMBER=b.blnctype
                                INNER JOIN {3} pay ON pay.FBillId = b.BILLID AND pay.FShopId = b.FSHOPID
                                WHERE b.BLNCTYPE <> 'BAMT' 
                                AND y.FDOCUMENTSTATUS='C'
                                AND y.FFORBIDSTATUS='A'
                                AND y.FSETTLECATEGORY IN ('19','111','20','110','251') 
                                and a.SHOPDAY >= '{0}' 
                                and a.SHOPDAY <= '{1}'
                                AND a.FSHOPID in ({2}) ) p
                group by p.FSHOPID,p.SHOPDAY,p.jsfsfid,jsfsNumber ;
           drop table {3};", beginDate.ToShortDateString(), endDate.ToShortDateString(), JoinOrgIds(orgidList), tableName);

            // As in GetPosBilLDetail, the temporary table is dropped at the end of the batch.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 获取第三方对账记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgidList"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetThirdRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            // Reads saved reconciliation records for the orgs and shop dates, whatever their
            // status. ISNULL turns a missing total or booked amount into 0.
            string sql = string.Format(@"SELECT  FOrgId,FShopDate,FSettleType,isnull(FAutoAmtSum,0) FAutoAmtSum,isnull(FBookedAmt,0) FBookedAmt,FDifferStatus,FBILLSTATUS FROM T_TALNOVEL_ThirdRetRecord p
                WHERE p.FShopDate >= '{0}' and p.FShopDate <= '{1}'
                AND p.FOrgId in ({2})", beginDate.ToShortDateString(), endDate.ToShortDateString(), JoinOrgIds(orgidList));

            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 新建第三方支付对账操作
        /// </summary>
        /// <param name="ctx">K3Cloud上下文</param>
        /// <param name="thirdReconciliateInfoList">第三方对账状态单据</param>
        /// <returns>操作结果</returns>
        public DynamicObject[] AddNewBill(Context ctx, List<ThirdReconciliateInfo> thirdReconciliateInfoList)
        {
            // The current user is written as both creator and reconciler of each record.
            long userId = ctx.UserId;
            long orgId = ctx.CurrentOrganizationInfo.ID;
            // Going through a short date string removes the time of day, so the create and
            // reconcile dates fall at midnight of the user's current date.
            DateTime currentDate = Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString());

            List<DynamicObject> thirdReconciliateRecordList = new List<DynamicObject>();
            // The record type and its entry collection type come from the form metadata loaded
            // with this form id, so the field keys below must match that form.
            FormMetadata formMetadata = MetaDataServiceHelper.Load(ctx, "JALMEREN_ThirdReconciliateRecord", true) as FormMetadata;
            BusinessInfo thirdReconciliateRecordInfo = formMetadata.BusinessInfo;

            DynamicObjectType recordType = thirdReconciliateRecordInfo.GetDynamicObjectType();
            // Reserves one bill number per record in a single call. The records then use them in
            // list order through billNoIndex.
            List<BillNoInfo> billNoinfos = common.GetBillNo(ctx, "JALMEREN_ThirdReconciliateRecord", thirdReconciliateInfoList.Count(), null);

            int billNoIndex = 0;
             
            foreach (ThirdReconciliateInfo thirdReconciliateInfo in thirdReconciliateInfoList)
            {
                // Each ThirdReconciliateInfo becomes one header object with its own entry
                // collection.
                var thirdReconciliateDynamicObject = new DynamicObject(recordType);

                var entitys = thirdReconciliateDynamicObject["TALNOVEL_ThirdRetRecordEntity"] as DynamicObjectCollection;
                // billNoIndex moves forward once per record, so billNoinfos must hold at least as many
                // numbers as thirdReconciliateInfoList has items.
                thirdReconciliateDynamicObject["FBillNo"] = billNoinfos[billNoIndex].BillNo;

                thirdReconciliateDynamicObject["FFormId"] = "JALMEREN_ThirdReconciliateRecord";
                //主页签字段赋值
                thirdReconciliateDynamicObject["OrgId_id"] = thirdReconciliateInfo.FORGID;
                // Header values are copied from the info as given. FShopDate goes through
                // Convert.ToDateTime, which throws if the text does not parse.
                thirdReconciliateDynamicObject["FSettleType_id"] = thirdReconciliateInfo.FSETTLETYPE;
                thirdReconciliateDynamicObject["FShopDate"] = Convert.ToDateTime(thirdReconciliateInfo.FSHOPDATE);
                // The bill status is taken from the info's FDocumentStatus, not set to a fixed
                // value.
                thirdReconciliateDynamicObject["FBillStatus"] = thirdReconciliateInfo.FDocumentStatus;
                thirdReconciliateDynamicObject["FCREATORID_id"] = userId;
                thirdReconciliateDynamicObject["FCREATEDATE"] = currentDate;
                thirdReconciliateDynamicObject["FReconciliateDate"] = currentDate;
                thirdReconciliateDynamicObject["FReconciliateId_id"] = userId;
                thirdReconciliateDynamicObject["FAutoAmtSum"] = thirdReconciliateInfo.FAUTOAMTSUM;
                thirdReconciliateDynamicObject["FBookedAmt"] = thirdReconciliateInfo.FBOOKEDAMT;
                thirdReconciliateDynamicObject["FDifferStatus"] = thirdReconciliateInfo.FDIFFERSTATUS;

                // Entry sequence numbers start at 1 again for each record.
                var i = 1;
                //明细记录的保存
                foreach (ThirdReconciliateEntryInfo thirdReconciliateEntryInfo in thirdReconciliateInfo.thirdRecEntryInfoList)
                {
                    var thirdReconciliateEntryDynamicObject = new DynamicObject(entitys.DynamicCollectionItemPropertyType);
                    thirdReconciliateEntryDynamicObject["Seq"] = i;
                    thirdReconciliateEntryDynamicObject["FSETTLELISTNO"] = thirdReconciliateEntryInfo.FSETTLELISTNO;
                    thirdReconciliateEntryDynamicObject["FThirdBillNo"] = thirdReconciliateEntryInfo.FTHIRDBILLNO;
                    thirdReconciliateEntryDynamicObject["FPosBillNo"] = thirdReconciliateEntryInfo.FPOSBILLNO;
                    // Empty time strings leave the entry's date field unset. Text that is not
                    // empty but does not parse makes Convert.ToDateTime throw and stops the whole
                    // save.
                    if (!string.IsNullOrEmpty(thirdReconciliateEntryInfo.FTHIRDDATETIME))
                    {
                        thirdReconciliateEntryDynamicObject["FThirdDatetime"] = Convert.ToDateTime(thirdReconciliateEntryInfo.FTHIRDDATETIME);
                    }
                    if (!string.IsNullOrEmpty(thirdReconciliateEntryInfo.FPOSDATETIME))
                    {
                        thirdReconciliateEntryDynamicObject["FPosDatetime"] = Convert.ToDateTime(thirdReconciliateEntryInfo.FPOSDATETIME);
                    }
                    thirdReconciliateEntryDynamicObject["FThirdAmt"] = thirdReconciliateEntryInfo.FTHIRDAMT;
                    thirdReconciliateEntryDynamicObject["FPosAmt"] = thirdReconciliateEntryInfo.FPosAmt;
                    thirdReconciliateEntryDynamicObject["FAutoAmt"] = thirdReconciliateEntryInfo.FAUTOAMT;
                    thirdReconciliateEntryDynamicObject["FSureAmt"] = thirdReconciliateEntryInfo.FSUREAMT;
                    thirdReconciliateEntryDynamicObject["FEntityDifferStatus"] = thirdReconciliateEntryInfo.FENTITYDIFFERSTATUS;

                    entitys.Add(thirdReconciliateEntryDynamicObject);
                    i++;
                }
                // The bill number index moves forward only after the record's entries are built,
                // so the records use the reserved numbers in list order.
                billNoIndex += 1;
                thirdReconciliateRecordList.Add(thirdReconciliateDynamicObject);
            }

            // Every record is saved in one Save call, and the saved objects are returned.
            return BusinessDataServiceHelper.Save(ctx, thirdReconciliateRecordList.ToArray());
        }

        public DynamicObjectCollection GetDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList)
        {
            // Returns entry rows of records in status A, B or D whose header FDifferStatus is '1'
            // and whose entry FENTITYDIFFERSTATUS is '2', within the inclusive shop date range.
            // The int org ids are joined into the IN list as given. The LEFT JOIN keeps an entry
            // even when its settle type has no name row; FNAME is then null.
            string sql = string.Format(@"SELECT b.FEntryID,a.FORGID,a.FSHOPDATE,a.FSETTLETYPE,bl.FNAME,b.FSETTLELISTNO,b.FTHIRDBILLNO,b.FPOSBILLNO,b.FENTITYDIFFERSTATUS,
                b.FDIFFEREXPLAIN,
                b.FTHIRDAMT,b.FPOSAMT,b.FAUTOAMT,b.FSUREAMT FROM T_TALNOVEL_ThirdRetRecord a
                INNER JOIN T_TALNOVEL_ThirdRetRecordEntity b ON a.FID=b.FID
                LEFT JOIN T_BD_SETTLETYPE_L bl ON a.FSETTLETYPE=bl.FID
                WHERE a.FBILLSTATUS in ('A','B','D') AND a.FDifferStatus='1' AND b.FENTITYDIFFERSTATUS='2' AND a.FSHOPDATE >= '{0}' and a.FSHOPDATE <= '{1}'
                AND a.FORGID in ({2})", beginDate.ToShortDateString(), endDate.ToShortDateString(), string.Join(",", orgidList));

            // Rows come back in no set order because the query has no ORDER BY.
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

    }
}
