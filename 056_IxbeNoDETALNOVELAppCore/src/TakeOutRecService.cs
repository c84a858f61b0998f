/*
 * Builds and runs the SQL behind takeout reconciliation. It reads takeout settlement lines from
 * the MT and ELM header/entry tables, takeout orders from their order tables, POS bills linked to
 * the CY06/CY07 bill sources, and existing reconciliation records. Each source comes either row by
 * row for one org or summed per org, day and channel for a list of orgs. Settlement-line queries
 * first call GetRecFileds to learn which entry columns to read and GetTakeAwaySetData to get the
 * business types that limit MT rows. AddNewBill and AddNewOrderBill turn caller-built
 * TakeOutRecInfo lists into bills of two forms and save them in one batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.DE.App.Core;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Implements ITakeOutRecService. It holds no per-call state: every method takes the Context
    /// and builds its own query, so calls can come in any order, apart from the helpers each query
    /// calls internally.
    /// </summary>
    [Description("外卖账单对账服务")]
    public class TakeOutRecService : ITakeOutRecService
    {
        /// <summary>
        /// Static, so every instance shares one CommonService. Here it is only used to reserve bill
        /// numbers in AddNewBill and AddNewOrderBill.
        /// </summary>
        private static CommonService common = new CommonService();
        /// <summary>
        /// Returns MT and ELM settlement entry rows for one org between beginDate and endDate
        /// inclusive, ordered by org, day, channel, time, amount and serial. The djlxbz column is
        /// '3' for MT rows and '4' for ELM rows, so callers can tell the two sources apart after
        /// the UNION ALL.
        /// </summary>
        public DynamicObjectCollection GetTakeOutDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            // These hold column names, not values. GetRecFileds fills them from configuration, and
            // they are inlined as b.{name} in the query below, so each platform can store time,
            // amount and serial in different entry columns.
            string mtzfsj, mtzfje, mtzflsh, elmzfsj, elmzfje, elmzflsh;

            //获取字段
            GetRecFileds(ctx, out mtzfsj,out mtzfje, out mtzflsh, out elmzfsj, out elmzfje, out elmzflsh);


            // Stays empty when no business types are configured, which makes the query below leave
            // out the FBUSINESSTYPE condition entirely.
            string whereBusiness = "";

            // This is null when the parameter table has no row. The null check below guards that
            // case.
            var takeaway_data = GetTakeAwaySetData(ctx);

            // A configured but empty FBUSINESSTYPE gives a list holding one empty string. The Join
            // then yields "" and the filter is still omitted.
            if(takeaway_data!=null && takeaway_data.Count()>0)
            {
                // Doubles quotes in each value and joins with "','", so the outer quotes added in
                // the query complete the list. Example: types "1,2" become 1','2 and the SQL reads
                // in ('1','2').
                whereBusiness = string.Join("','", takeaway_data.Select(x => x.Replace("'", "''")));
            }

            //外卖单据
            string query = $@"SELECT p.djlxbz,p.FBILLTYPEID,p.FBILLNO,p.FORGID,p.FDATE,p.FEntryID,p.ftakeoutchannel,p.zfsj,p.zfje,p.zflsh  FROM (
                           SELECT '3' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FSHOPDAY FDATE,b.FEntryID,a.ftakeoutchannel,b.{mtzfsj} zfsj,b.{mtzfje} zfje ,b.{mtzflsh} zflsh  FROM T_TALNOVEL_MTTakeAway a
                                                     INNER JOIN T_TALNOVEL_MTTakeAwayEntry b  ON a.FID=b.FID
                                                     where a.FDOCUMENTSTATUS='C' {(string.IsNullOrEmpty(whereBusiness) ? "" : $@"and b.FBUSINESSTYPE in ('{whereBusiness}')")}
                          UNION ALL
                          SELECT '4' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FSHOPDAY FDATE,b.FEntryID,a.ftakeoutchannel,b.{elmzfsj} zfsj,b.{elmzfje} zfje ,b.{elmzflsh} zflsh  FROM T_TALNOVEL_ELMTakeAway a
                                                     INNER JOIN T_TALNOVEL_ELMTakeAwayEntry b  ON a.FID=b.FID
                                                     where a.FDOCUMENTSTATUS='C'
                         )p  
                          WHERE p.FDATE >= '{beginDate.ToShortDateString()}' and p.FDATE <= '{endDate.ToShortDateString()}' and p.FORGID = {orgid} AND P.zflsh <> '' ORDER BY p.FORGID,p.FDATE,p.ftakeoutchannel,p.zfsj ASC,p.zfje,p.zflsh;"
                            ;

            // Runs the text query with no SqlParam values, because the dates, org id and column
            // names are already inlined. The business-type filter is applied only to the MT branch
            // of the UNION, and rows with an empty zflsh are dropped.
            return DBUtils.ExecuteDynamicObject(ctx, query, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Same sources and filters as GetTakeOutDetail, but for several orgs, grouped by org, day
        /// and channel into a row count (qty) and an amount total (zfje). The inner join to
        /// T_BAS_ASSISTANTDATAENTRY_l on the user's LCID adds the channel name, so a channel with
        /// no name row in that locale drops out of the result.
        /// </summary>
        public DynamicObjectCollection GetTakeOutDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            string mtzfsj, mtzfje, mtzflsh, elmzfsj, elmzfje, elmzflsh;

            //获取字段
            GetRecFileds(ctx, out mtzfsj, out mtzfje, out mtzflsh, out elmzfsj, out elmzfje, out elmzflsh);

            string whereBusiness = "";

            var takeaway_data = GetTakeAwaySetData(ctx);

            // Same handling as in GetTakeOutDetail. A null or empty list leaves whereBusiness
            // empty and removes the MT business-type condition.
            if (takeaway_data != null && takeaway_data.Count() > 0)
            {
                whereBusiness = string.Join("','", takeaway_data.Select(x => x.Replace("'", "''")));
            }

            //外卖单据
            string query = $@"SELECT p.FORGID,p.FDATE,p.ftakeoutchannel,tbal.fdatavalue ftakeoutName,NEWID() FEntryID,count(1) qty,sum(p.zfje) zfje  FROM (
                           SELECT '3' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FSHOPDAY FDATE,b.FEntryID,a.ftakeoutchannel,b.{mtzfsj} zfsj,b.{mtzfje} zfje ,b.{mtzflsh} zflsh  FROM T_TALNOVEL_MTTakeAway a
                                                     INNER JOIN T_TALNOVEL_MTTakeAwayEntry b  ON a.FID=b.FID
                                                     where a.FDOCUMENTSTATUS='C' {(string.IsNullOrEmpty(whereBusiness) ? "" : $@"and b.FBUSINESSTYPE in ('{whereBusiness}')")}
                          UNION ALL
                          SELECT '4' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FSHOPDAY FDATE,b.FEntryID,a.ftakeoutchannel,b.{elmzfsj} zfsj,b.{elmzfje} zfje ,b.{elmzflsh} zflsh  FROM T_TALNOVEL_ELMTakeAway a
                                                     INNER JOIN T_TALNOVEL_ELMTakeAwayEntry b  ON a.FID=b.FID
                                                     where a.FDOCUMENTSTATUS='C' 
                         )p   inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = p.ftakeoutchannel
                          WHERE p.FDATE >= '{beginDate.ToShortDateString()}' and p.FDATE <= '{endDate.ToShortDateString()}' and p.FORGID in ({ToIdList(orgidList)}) and tbal.FLOCALEID = {ctx.UserLocale.LCID} group BY p.FORGID,p.FDATE,p.ftakeoutchannel,tbal.fdatavalue;";
            // NEWID() gives every group row a new FEntryID on each call, so these ids do not stay
            // the same across runs. Org ids pass through ToIdList, so non-numeric entries are
            // skipped.
            return DBUtils.ExecuteDynamicObject(ctx, query, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Reads the reconciliation field configuration and returns, per platform, the entry column
        /// names used for zfsj, zfje and zflsh. Rows with FORIGINALBILLTYPE "20" fill the mt*
        /// outputs and "25" fill the elm* outputs. Within each, FBALANCEACCOUNTFILED "1", "3" and
        /// "4" select zfsj, zfje and zflsh. Only configuration headers matching both status
        /// conditions are read.
        /// </summary>
        private static void GetRecFileds(Context ctx, out string mtzfsj, out string mtzfje, out string mtzflsh, out string elmzfsj, out string elmzfje, out string elmzflsh)
        {
            //对账字段配置
            string query = $@"SELECT ISNULL(a.FORIGINALBILLTYPE,'') FORIGINALBILLTYPE,b.FBALANCEACCOUNTFILED,ISNULL(b.FOriginalBillFiled,'') ffieldid  FROM T_TALNOVEL_CreatePayAccount a
            LEFT JOIN T_TALNOVEL_CreatePayAccountentry b ON  a.fid=b.fid WHERE a.fdocumentstatus='C' AND a.fforbidstatus='A' and FORIGINALBILLTYPE in ('20','25') ORDER BY a.FORIGINALBILLTYPE;";
            // Because of the LEFT JOIN, a header with no entries still gives one row, with an
            // empty ffieldid and a null FBALANCEACCOUNTFILED. The inner switch ignores that row
            // because the value matches no case.
            var data = DBUtils.ExecuteDynamicObject(ctx, query, null, null, CommandType.Text, new SqlParam[0]);
            // With no configuration rows at all, both callers stop here before building any SQL.
            if (data.Count() == 0)
                throw new Exception("对账字段未配置，无法生成数据！");

            // Out parameters must be assigned before return. Starting at empty makes any field
            // code missing from configuration come out as an empty column name.
            mtzfsj = string.Empty;
            mtzfje = string.Empty;
            mtzflsh = string.Empty;
            elmzfsj = string.Empty;
            elmzfje = string.Empty;
            elmzflsh =string.Empty;

            // Rows come ordered by type, and a later row with the same type and field code
            // replaces an earlier value, so the last matching row wins.
            foreach (var item in data)
            {
                // The column is aliased ffieldid in the SQL but read here as FFIELDID. The lookups
                // below rely on DynamicObject field names matching without regard to case.
                switch(item["FORIGINALBILLTYPE"].ToString())
                {
                    case "20":
                        switch(item["FBALANCEACCOUNTFILED"].ToString())
                        {
                            case "1":
                                mtzfsj = item["FFIELDID"].ToString();
                                break;
                            case "3":
                                mtzfje = item["FFIELDID"].ToString();
                                break;
                            case "4":
                                mtzflsh = item["FFIELDID"].ToString();
                                break;
                        }
                        break;
                    case "25":
                        switch (item["FBALANCEACCOUNTFILED"].ToString())
                        {
                            case "1":
                                elmzfsj = item["FFIELDID"].ToString();
                                break;
                            case "3":
                                elmzfje = item["FFIELDID"].ToString();
                                break;
                            case "4":
                                elmzflsh = item["FFIELDID"].ToString();
                                break;
                        }
                        break;
                }
            }
            // Joins the three MT names and checks the result. An exception is raised only when
            // none of the three was found, so a partly configured platform passes this check.
            var pp = string.Format("{0}{1}{2}", mtzfsj, mtzfje, mtzflsh);
            if (string.IsNullOrEmpty(pp))
                throw new Exception("美团外卖的对账字段未配置完全，无法生成数据！");

            // The same all-empty check for the ELM names, run only after the MT check has passed.
            pp = string.Format("{0}{1}{2}", elmzfsj, elmzfje, elmzflsh);
            if (string.IsNullOrEmpty(pp))
                throw new Exception("饿了么外卖的对账字段未配置完全，无法生成数据！");
        }

        /// <summary>
        /// Returns POS takeout bills for one org, with SHOPDAY taken from TakeOutDay when
        /// TakeOutIsBook is 1 and from SHOPDAY otherwise. Rows whose FBUSINESSTYPE is '1' get the
        /// negated absolute bill amount, so 25 and -25 both become -25. When takeawayparame is
        /// true, confirmed amounts from T_TALNOVEL_TakeOrderRecRecord are merged in as described
        /// below.
        /// </summary>
        public DynamicObjectCollection GetPosBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid,bool takeawayparame)
        {
            string sSql = "";
            // In this branch each POS bill is left-joined to record entries with status 2 and a
            // non-empty FPOSBILLNO. The match needs the same org, channel and settlement number
            // (FSETTLELISTNO = outorderid), and a record date equal to either SHOPDAY or the plain
            // order day. When a match exists (cy is '1'), its FAMOUNT replaces the POS amount.
            if(takeawayparame == true)
            {
                // FAMOUNT spreads FSUREAMT across the POS bills listed in FPOSBILLNO by counting
                // commas. Example: "A,B,C" has 2 commas, so an FSUREAMT of 90 becomes 30 per bill,
                // and a single bill number keeps the full 90. The UNION ALL part adds status-2
                // record entries with no POS bill number as extra rows, using the record's own
                // date, amount, time and entry id.
                sSql = $@"/*dialect*/ SELECT ftakeoutchannel,SHOPDAY,streamno,FSHOPID,ORGAMT,donetime,entityid,Ftradeno FROM (
SELECT p.ftakeoutchannel,SHOPDAY,streamno,FSHOPID,(CASE when isnull(t.cy ,0) =0 then p.ORGAMT else t.FAMOUNT END )ORGAMT,donetime,entityid,Ftradeno FROM (
              select pio.FBILLSOURCEID ftakeoutchannel,
                     cast(pio.SHOPDAY as date) as orderDay,CAST(CASE TakeOutIsBook WHEN 1 THEN pio.TakeOutDay ELSE pio.SHOPDAY END as date)AS SHOPDAY,
                     pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,
                     CASE WHEN pio.FBUSINESSTYPE='1' THEN 0-ABS(pio.billamt) ELSE pio.billamt END AS ORGAMT,pio.donetime,
                     pio.billid as entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'  
              ) P
             left join (select '1'as cy, FENTRYID,FORGID,FSETTLELISTNO,FSHOPDATE,
CASE (LEN(b.fposbillno)-LEN(replace(b.fposbillno,',','')))  WHEN 0 THEN isnull(FSUREAMT,0)  ELSE isnull(FSUREAMT,0)/(LEN(b.fposbillno)-LEN(replace(b.fposbillno,',',''))+1) END  FAMOUNT,
FTakeoutchannel from T_TALNOVEL_TakeOrderRecRecord a 
inner join T_TALNOVEL_TakeOrderRecRecordEntity b on a.fid=b.fid
where a.FBILLSTATUS='C' and b.FENTITYDIFFERSTATUS = 2 and  isnull(FPOSBILLNO,'') <>'' ) t on t.FORGID=p.FSHOPID and (t.FSHOPDATE=p.SHOPDAY or t.FSHOPDATE=p.orderDay) and t.FTakeoutchannel=p.ftakeoutchannel and t.FSETTLELISTNO=p.Ftradeno

UNION ALL  

select FTAKEOUTCHANNEL as ftakeoutchannel,FSHOPDATE as SHOPDAY,FTAKEBILLNO as streamno,FORGID as FSHOPID, FSUREAMT as ORGAMT ,FTAKEDATETIME as donetime,CONVERT(VARCHAR(20), b.FENTRYID) as entityid,FSETTLELISTNO as Ftradeno 
from T_TALNOVEL_TakeOrderRecRecord a 
inner join T_TALNOVEL_TakeOrderRecRecordEntity b on a.fid=b.fid
where a.FBILLSTATUS='C' and b.FENTITYDIFFERSTATUS = 2 and  isnull(fposbillno,'') ='' 
)pt 
                WHERE pt.SHOPDAY >= '{beginDate.ToShortDateString()}' and pt.SHOPDAY <= '{endDate.ToShortDateString()}'
                AND pt.FSHOPID = {orgid}
                ORDER BY pt.FSHOPID,pt.ftakeoutchannel,pt.donetime,pt.ORGAMT,pt.Ftradeno;";
            }
            else
            {
                // Without the takeaway parameter, only POS bills are returned. Amounts are the
                // signed bill amounts, with no record lookup, filtered to the one org and date
                // range and ordered the same way as the other branch.
                sSql = $@"/*dialect*/ SELECT p.ftakeoutchannel,SHOPDAY,streamno,FSHOPID,p.ORGAMT,donetime,entityid,Ftradeno FROM (
              select pio.FBILLSOURCEID ftakeoutchannel,
                     CAST(CASE TakeOutIsBook WHEN 1 THEN pio.TakeOutDay ELSE pio.SHOPDAY END as date)AS SHOPDAY,
                     pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,
                     CASE WHEN pio.FBUSINESSTYPE='1' THEN 0-ABS(pio.billamt) ELSE pio.billamt END AS ORGAMT,pio.donetime,
                     pio.billid as entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'  
              ) P
                WHERE p.SHOPDAY >= '{beginDate.ToShortDateString()}' and p.SHOPDAY <= '{endDate.ToShortDateString()}'
                AND p.FSHOPID = {orgid}
                ORDER BY p.FSHOPID,p.ftakeoutchannel,p.donetime,p.ORGAMT,p.Ftradeno;";
            }

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// The summed form of GetPosBilLDetail for a list of orgs. It groups by org, SHOPDAY,
        /// channel and channel name into sum(ORGAMT) and count(1), adds the channel name for the
        /// user's locale, and gives a new NEWID() FEntryID per group on every call.
        /// </summary>
        public DynamicObjectCollection GetPosBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList, bool takeawayparame)
        {
            string sSql = "";
            // Uses the same record merge as GetPosBilLDetail. Each merged POS bill contributes its
            // share of FSUREAMT, and each record entry without a POS bill number adds one row to
            // qty and its FSUREAMT to the total.
            if(takeawayparame==true) { 
                sSql = $@"/*dialect*/ SELECT ftakeoutchannel,tbal.fdatavalue ftakeoutName,SHOPDAY,FSHOPID,NEWID() FEntryID,sum(ORGAMT) ORGAMT,count(1) qty FROM (
SELECT p.ftakeoutchannel,SHOPDAY,streamno,FSHOPID,(CASE when isnull(t.cy ,0) =0 then p.ORGAMT else t.FAMOUNT END )ORGAMT,donetime,entityid,Ftradeno FROM (
              select pio.FBILLSOURCEID ftakeoutchannel,
                     cast(pio.SHOPDAY as date) as orderDay,CAST(CASE TakeOutIsBook WHEN 1 THEN pio.TakeOutDay ELSE pio.SHOPDAY END as date)AS SHOPDAY,
                     pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,
                     CASE WHEN pio.FBUSINESSTYPE='1' THEN 0-ABS(pio.billamt) ELSE pio.billamt END AS ORGAMT,pio.donetime,
                     CONVERT(VARCHAR(20), pio.billid)+CONVERT(VARCHAR(20), pio.FSHOPID) entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'  
              ) P
             left join (select '1'as cy, FENTRYID,FORGID,FSETTLELISTNO,FSHOPDATE,
CASE (LEN(b.fposbillno)-LEN(replace(b.fposbillno,',','')))  WHEN 0 THEN isnull(FSUREAMT,0)  ELSE isnull(FSUREAMT,0)/(LEN(b.fposbillno)-LEN(replace(b.fposbillno,',',''))+1) END  FAMOUNT,
FTakeoutchannel from T_TALNOVEL_TakeOrderRecRecord a 
inner join T_TALNOVEL_TakeOrderRecRecordEntity b on a.fid=b.fid
where a.FBILLSTATUS='C' and b.FENTITYDIFFERSTATUS = 2 and  isnull(FPOSBILLNO,'') <>'' ) t on t.FORGID=p.FSHOPID and (t.FSHOPDATE=p.SHOPDAY or t.FSHOPDATE=p.orderDay) and t.FTakeoutchannel=p.ftakeoutchannel and t.FSETTLELISTNO=p.Ftradeno

UNION ALL  

select FTAKEOUTCHANNEL as ftakeoutchannel,FSHOPDATE as SHOPDAY,FTAKEBILLNO as streamno,FORGID as FSHOPID, FSUREAMT as ORGAMT ,FTAKEDATETIME as donetime,CONVERT(VARCHAR(20), b.FENTRYID) as entityid,FSETTLELISTNO as Ftradeno 
from T_TALNOVEL_TakeOrderRecRecord a 
inner join T_TALNOVEL_TakeOrderRecRecordEntity b on a.fid=b.fid
where a.FBILLSTATUS='C' and b.FENTITYDIFFERSTATUS = 2 and  isnull(fposbillno,'') ='' 
)pt inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = pt.ftakeoutchannel
                WHERE pt.SHOPDAY >= '{beginDate.ToShortDateString()}' and pt.SHOPDAY <= '{endDate.ToShortDateString()}'
                AND pt.FSHOPID in ({ToIdList(orgidList)}) and tbal.FLOCALEID = {ctx.UserLocale.LCID}
                group BY pt.FSHOPID,SHOPDAY,tbal.fdatavalue,pt.ftakeoutchannel ;";
            }
            else
            {
                // Without the parameter, only signed POS amounts are summed. The inner join to the
                // name table drops channels that have no name in the user's locale.
                sSql = $@"/*dialect*/ SELECT ftakeoutchannel,tbal.fdatavalue ftakeoutName,SHOPDAY,FSHOPID,NEWID() FEntryID,sum(ORGAMT) ORGAMT,count(1) qty FROM (
              select pio.FBILLSOURCEID ftakeoutchannel,
                     CAST(CASE TakeOutIsBook WHEN 1 THEN pio.TakeOutDay ELSE pio.SHOPDAY END as date)AS SHOPDAY,
                     pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,
                     CASE WHEN pio.FBUSINESSTYPE='1' THEN 0-ABS(pio.billamt) ELSE pio.billamt END AS ORGAMT,pio.donetime,
                     CONVERT(VARCHAR(20), pio.billid)+CONVERT(VARCHAR(20), pio.FSHOPID) entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'  
              ) P
              
inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = p.ftakeoutchannel
                WHERE p.SHOPDAY >= '{beginDate.ToShortDateString()}' and p.SHOPDAY <= '{endDate.ToShortDateString()}'
                AND p.FSHOPID in ({ToIdList(orgidList)}) and tbal.FLOCALEID = {ctx.UserLocale.LCID}
                group BY p.FSHOPID,SHOPDAY,tbal.fdatavalue,p.ftakeoutchannel ;";
            }

            // Org ids pass through ToIdList, so only values that parse as long reach the IN list.
            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }


        /// <summary>
        /// Reads the header rows of t_TALNOVEL_TakeOutRetRecord for the orgs and date range. ISNULL
        /// turns missing FAutoAmtSum and FBookedAmt into 0, so callers get numbers rather than
        /// DBNull.
        /// </summary>
        public DynamicObjectCollection GetTakeOutRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            string sSql = $@"SELECT  FOrgId,FShopDate,ftakeoutchannel,isnull(FAutoAmtSum,0) FAutoAmtSum,isnull(FBookedAmt,0) FBookedAmt,FDifferStatus,FBILLSTATUS FROM t_TALNOVEL_TakeOutRetRecord p
                WHERE p.FShopDate >= '{beginDate.ToShortDateString()}' and p.FShopDate <= '{endDate.ToShortDateString()}'
                AND p.FOrgId in ({ToIdList(orgidList)})";

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Creates one JALMEREN_TakeOutRecRecord bill per TakeOutRecInfo, each with one entry row
        /// per TakeOutRecEntryInfo, and saves them all together. The caller supplies every status
        /// and amount. This method only copies them and stamps creator, reconciler and dates.
        /// </summary>
        public DynamicObject[] AddNewBill(Context ctx, List<TakeOutRecInfo> TakeOutRecInfoList)
        {
            var UserId = ctx.UserId;
            var CurrentOrgId = ctx.CurrentOrganizationInfo.ID;
            // Takes the user's current date-time, formats it as a short date and parses it back,
            // which drops the time. Creation and reconciliation dates are therefore midnight of
            // today.
            DateTime t = Convert.ToDateTime(Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString());
            List<DynamicObject> sheetlist = new List<DynamicObject>();
            // The metadata gives the DynamicObject type used for the header and, through the entry
            // collection, for each entry row. Loading it once outside the loop lets every bill
            // share that type.
            FormMetadata meta = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(ctx, "JALMEREN_TakeOutRecRecord", true) as FormMetadata;
            BusinessInfo dataEntity = meta.BusinessInfo;
            //批量获取单据编码
            List<BillNoInfo> list = common.GetBillNo(ctx, "JALMEREN_TakeOutRecRecord", TakeOutRecInfoList.Count(), null);

            //行数
            int pos = 0;
            // An empty input list produces no bills, and Save is still called with an empty array.
            foreach (TakeOutRecInfo takeOutRecInfo in TakeOutRecInfoList)
            {
                DynamicObject billobj = new DynamicObject(dataEntity.GetDynamicObjectType());
                // The entry collection already exists on a new DynamicObject of this type. Entries
                // are added to it directly rather than assigned.
                DynamicObjectCollection entryobjs = billobj["TALNOVEL_TakeRetRecordEntity"] as DynamicObjectCollection;

                //头
                billobj["FBillNo"] = list[pos].BillNo;
                billobj["FFormId"] = "JALMEREN_TakeOutRecRecord";
                billobj["OrgId_id"] = takeOutRecInfo.FORGID;
                billobj["FTakeoutchannel_id"] = takeOutRecInfo.FTAKEOUTCHANNEL;
                // Convert.ToDateTime throws FormatException if FSHOPDATE cannot be parsed, which
                // stops the whole batch before anything is saved.
                billobj["FShopDate"] = Convert.ToDateTime(takeOutRecInfo.FSHOPDATE);
                billobj["FBillStatus"] = takeOutRecInfo.FDocumentStatus;
                billobj["FCREATORID_id"] = UserId;
                billobj["FCREATEDATE"] = t;
                billobj["FReconciliateDate"] = t;
                billobj["FReconciliateId_id"] = UserId;
                billobj["FAutoAmtSum"] = takeOutRecInfo.FAUTOAMTSUM;
                billobj["FBookedAmt"] = takeOutRecInfo.FBOOKEDAMT;
                billobj["FDifferStatus"] = takeOutRecInfo.FDIFFERSTATUS;



                //数量
                int seq = 1;

                foreach (TakeOutRecEntryInfo takeOutRecEntryInfo in takeOutRecInfo. takeRecEntryInfoList)
                {

                    // New entries are built from the collection's item type, so they carry the
                    // entry fields of the loaded form.
                    var entryobj = new DynamicObject(entryobjs.DynamicCollectionItemPropertyType);

                    entryobj["Seq"] = seq;
                    entryobj["FSETTLELISTNO"] = takeOutRecEntryInfo.FSETTLELISTNO;
                    entryobj["FTakeBillNo"] = takeOutRecEntryInfo.FTAKEBILLNO;
                    entryobj["FPosBillNo"] = takeOutRecEntryInfo.FPOSBILLNO;
                    // Optional times are only written when a string is present. Blank values leave
                    // the field at its default instead of failing in Convert.ToDateTime.
                    if (!string.IsNullOrEmpty(takeOutRecEntryInfo.FTAKEDATETIME))
                    {
                        entryobj["FTakeDatetime"] = Convert.ToDateTime(takeOutRecEntryInfo.FTAKEDATETIME);
                    }
                    if (!string.IsNullOrEmpty(takeOutRecEntryInfo.FPOSDATETIME))
                    {
                        entryobj["FPosDatetime"] = Convert.ToDateTime(takeOutRecEntryInfo.FPOSDATETIME);
                    }

                    entryobj["FTakeOutAmt"] = takeOutRecEntryInfo.FTAKEOUTAMT;
                    entryobj["FPosAmt"] = takeOutRecEntryInfo.FPosAmt;
                    entryobj["FAutoAmt"] = takeOutRecEntryInfo.FAUTOAMT;
                    entryobj["FSureAmt"] = takeOutRecEntryInfo.FSUREAMT;
                    entryobj["FEntityDifferStatus"] = takeOutRecEntryInfo.FENTITYDIFFERSTATUS;
                

                    entryobjs.Add(entryobj);
                    seq++;
                }
                pos++;
                sheetlist.Add(billobj);


            }

            // Saves all bills in a single call and returns what the platform's Save gives back.
            var obj = BusinessDataServiceHelper.Save(ctx, sheetlist.ToArray());
            return obj;
        }

        /// <summary>
        /// Returns difference entries from t_TALNOVEL_TakeOutRetRecord for the given orgs and
        /// dates. These are entries with status '2' whose header has FDifferStatus '1' and
        /// FBILLSTATUS A, B or D. Each row is aliased with FTHIRDBILLNO and FTHIRDAMT for the
        /// platform side.
        /// </summary>
        public DynamicObjectCollection GetZdDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList)
        {
            // The LEFT JOIN keeps entries whose channel has no row in the name table, leaving
            // FNAME null. Org ids are ints joined directly with commas.
            string sSql = $@"SELECT b.FEntryID,a.FORGID,a.FSHOPDATE,a.FTAKEOUTCHANNEL,tbal.fdatavalue AS FNAME,b.FSETTLELISTNO,b.FTakeBillNo AS FTHIRDBILLNO,b.FPOSBILLNO,b.FENTITYDIFFERSTATUS,
                b.FDIFFEREXPLAIN,
                b.FTakeOutAmt AS FTHIRDAMT,b.FPOSAMT,b.FAUTOAMT,b.FSUREAMT FROM t_TALNOVEL_TakeOutRetRecord a
                INNER JOIN t_TALNOVEL_TakeRetRecordEntity b ON a.FID=b.FID
                LEFT JOIN  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = a.FTAKEOUTCHANNEL
                WHERE a.FBILLSTATUS in ('A','B','D') AND a.FDifferStatus='1' AND b.FENTITYDIFFERSTATUS='2' AND a.FSHOPDATE >= '{beginDate.ToShortDateString()}' and a.FSHOPDATE <= '{endDate.ToShortDateString()}'
                AND a.FORGID in ({string.Join(",", orgidList)})";

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Order-level counterpart of GetTakeOutDetail. It reads the MT and ELM order tables
        /// instead of settlement entries, uses the header fid as FEntryID and the order time's date
        /// as FDATE, and keeps only rows with a non-empty FOrderNo. Columns are aliased zfsj, zfje
        /// and zflsh, so the result uses the same names as GetTakeOutDetail.
        /// </summary>
        public DynamicObjectCollection GetTakeOutOrderDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {

            string sSql = $@"/*dialect*/ SELECT p.FBILLNO,p.FORGID,p.FDATE,p.FEntryID,p.ftakeoutchannel,p.FORDERTIME zfsj,p.FSETTLEAMOUNT zfje,p.FOrderNo zflsh  FROM (
                          select fid FEntryID,FBILLNO,FORGID,cast(FORDERTIME as date ) as FDATE,FTAKEOUTCHANNEL,FORDERTIME,FOrderNo,FSETTLEAMOUNT from T_TALNOVEL_MTTakeAwayOrder a
                                                     where a.FDOCUMENTSTATUS='C'
                          UNION ALL
                          select fid FEntryID,FBILLNO,FORGID,cast(FORDERTIME as date ) as FDATE,FTAKEOUTCHANNEL,FORDERTIME,FOrderNo,FSETTLEAMOUNT from T_TALNOVEL_ELMTakeAwayOrder a
                                                     where a.FDOCUMENTSTATUS='C'
                         )p
                          WHERE p.FDATE >= '{beginDate.ToShortDateString()}' and p.FDATE <= '{endDate.ToShortDateString()}' and p.FORGID = {orgid} AND P.FOrderNo <> '' ";

            // This query needs neither the field configuration nor the business-type list, and it
            // sets no ORDER BY.
            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Summed order-level data per org, day and channel for several orgs. Order count goes into
        /// qty and the FSETTLEAMOUNT total into zfje, with the channel name for the user's locale
        /// and a new NEWID() FEntryID per group.
        /// </summary>
        public DynamicObjectCollection GetTakeOutOrderDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {

            string sSql = $@"/*dialect*/ SELECT p.FORGID,p.FDATE,p.ftakeoutchannel,tbal.fdatavalue ftakeoutName,NEWID() FEntryID,sum(p.FSETTLEAMOUNT) zfje,count(1) qty FROM (
                          select FBILLNO,FORGID,cast(FORDERTIME as date ) as FDATE,FTAKEOUTCHANNEL,FORDERTIME,FOrderNo,FSETTLEAMOUNT from T_TALNOVEL_MTTakeAwayOrder a
                                                     where a.FDOCUMENTSTATUS='C'
                          UNION ALL
                          select FBILLNO,FORGID,cast(FORDERTIME as date ) as FDATE,FTAKEOUTCHANNEL,FORDERTIME,FOrderNo,FSETTLEAMOUNT from T_TALNOVEL_ELMTakeAwayOrder a
                                                     where a.FDOCUMENTSTATUS='C'
                         )p   inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = p.ftakeoutchannel
                          WHERE p.FDATE >= '{beginDate.ToShortDateString()}' and p.FDATE <= '{endDate.ToShortDateString()}' and p.FORGID in ({ToIdList(orgidList)}) and tbal.FLOCALEID = {ctx.UserLocale.LCID} group BY p.FORGID,p.FDATE,p.ftakeoutchannel,tbal.fdatavalue;";
            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }


        /// <summary>
        /// Returns POS takeout bills for one org, dated by the plain SHOPDAY without the TakeOutDay
        /// substitution. Rows whose FBUSINESSTYPE is '1' get negated absolute amounts, and no
        /// reconciliation record amounts are merged in.
        /// </summary>
        public DynamicObjectCollection GetPosOrderBilLDetail(Context ctx, DateTime beginDate, DateTime endDate, int orgid)
        {
            string sSql = $@"/*dialect*/ SELECT ftakeoutchannel,SHOPDAY,streamno,FSHOPID,ORGAMT,donetime,entityid,Ftradeno FROM (
              select pio.FBILLSOURCEID ftakeoutchannel,
                                                      cast(pio.SHOPDAY as date) as SHOPDAY,pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,
                                                      CASE WHEN pio.FBUSINESSTYPE='1' THEN 0-ABS(pio.billamt) ELSE pio.billamt END AS ORGAMT,pio.donetime,
                                                      pio.billid as entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'  
              ) P 
                WHERE p.SHOPDAY >= '{beginDate.ToShortDateString()}' and p.SHOPDAY <= '{endDate.ToShortDateString()}'
                AND p.FSHOPID = {orgid}
                ORDER BY p.FSHOPID,p.ftakeoutchannel,p.donetime,p.ORGAMT,p.Ftradeno;";

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Summed form of GetPosOrderBilLDetail. It groups by org, SHOPDAY, channel and localized
        /// channel name into sum(ORGAMT) and count(1).
        /// </summary>
        public DynamicObjectCollection GetPosOrderBilLDetailSum(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            string sSql = $@"/*dialect*/ SELECT ftakeoutchannel,tbal.fdatavalue ftakeoutName,SHOPDAY,FSHOPID,NEWID() FEntryID,sum(p.ORGAMT) ORGAMT,count(1) qty FROM (
              select pio.FBILLSOURCEID ftakeoutchannel,
                                                      cast(pio.SHOPDAY as date) as SHOPDAY,pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,
                                                      CASE WHEN pio.FBUSINESSTYPE='1' THEN 0-ABS(pio.billamt) ELSE pio.billamt END AS ORGAMT,pio.donetime,
                                                      CONVERT(VARCHAR(20), pio.billid)+CONVERT(VARCHAR(20), pio.FSHOPID) entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'  
              ) P  inner join  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = p.ftakeoutchannel
                WHERE p.SHOPDAY >= '{beginDate.ToShortDateString()}' and p.SHOPDAY <= '{endDate.ToShortDateString()}'
                AND p.FSHOPID in ({ToIdList(orgidList)}) and tbal.FLOCALEID = {ctx.UserLocale.LCID}
                group BY p.FSHOPID,SHOPDAY,tbal.fdatavalue,p.ftakeoutchannel ;";

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Header-level read of T_TALNOVEL_TakeOrderRecRecord in the same shape as
        /// GetTakeOutRecRecord, with missing totals turned into 0.
        /// </summary>
        public DynamicObjectCollection GetTakeOrderRecRecord(Context ctx, DateTime beginDate, DateTime endDate, List<string> orgidList)
        {
            string sSql = $@"SELECT  FOrgId,FShopDate,ftakeoutchannel,isnull(FAutoAmtSum,0) FAutoAmtSum,isnull(FBookedAmt,0) FBookedAmt,FDifferStatus,FBILLSTATUS FROM T_TALNOVEL_TakeOrderRecRecord p
                WHERE p.FShopDate >= '{beginDate.ToShortDateString()}' and p.FShopDate <= '{endDate.ToShortDateString()}'
                AND p.FOrgId in ({ToIdList(orgidList)})";

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Same construction as AddNewBill, but for the JALMEREN_TakeOutOrderRecRecord form and its
        /// TALNOVEL_TakeOrderRecRecordEntity entries. It reserves one bill number per input item,
        /// numbers entries from 1 per bill, and saves everything in one call.
        /// </summary>
        public DynamicObject[] AddNewOrderBill(Context ctx, List<TakeOutRecInfo> TakeOutRecInfoList)
        {
            var UserId = ctx.UserId;
            var CurrentOrgId = ctx.CurrentOrganizationInfo.ID;
            DateTime t = Convert.ToDateTime(Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString());
            List<DynamicObject> sheetlist = new List<DynamicObject>();
            FormMetadata meta = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(ctx, "JALMEREN_TakeOutOrderRecRecord", true) as FormMetadata;
            BusinessInfo dataEntity = meta.BusinessInfo;

            //批量获取单据编码
            List<BillNoInfo> list = common.GetBillNo(ctx, "JALMEREN_TakeOutOrderRecRecord", TakeOutRecInfoList.Count(), null);

            //行数
            int pos = 0;
            foreach (TakeOutRecInfo takeOutRecInfo in TakeOutRecInfoList)
            {
                DynamicObject billobj = new DynamicObject(dataEntity.GetDynamicObjectType());
                DynamicObjectCollection entryobjs = billobj["TALNOVEL_TakeOrderRecRecordEntity"] as DynamicObjectCollection;


                //头
                billobj["FBillNo"] = list[pos].BillNo;
                billobj["FFormId"] = "JALMEREN_TakeOutOrderRecRecord";
                billobj["OrgId_id"] = takeOutRecInfo.FORGID;
                billobj["FTakeoutchannel_id"] = takeOutRecInfo.FTAKEOUTCHANNEL;
                billobj["FShopDate"] = Convert.ToDateTime(takeOutRecInfo.FSHOPDATE);
                billobj["FBillStatus"] = takeOutRecInfo.FDocumentStatus;
                billobj["FCREATORID_id"] = UserId;
                billobj["FCREATEDATE"] = t;
                billobj["FReconciliateDate"] = t;
                billobj["FReconciliateId_id"] = UserId;
                billobj["FAutoAmtSum"] = takeOutRecInfo.FAUTOAMTSUM;
                billobj["FBookedAmt"] = takeOutRecInfo.FBOOKEDAMT;
                billobj["FDifferStatus"] = takeOutRecInfo.FDIFFERSTATUS;



                //数量
                int seq = 1;

                foreach (TakeOutRecEntryInfo takeOutRecEntryInfo in takeOutRecInfo.takeRecEntryInfoList)
                {

                    var entryobj = new DynamicObject(entryobjs.DynamicCollectionItemPropertyType);

                    entryobj["Seq"] = seq;
                    entryobj["FSETTLELISTNO"] = takeOutRecEntryInfo.FSETTLELISTNO;
                    entryobj["FTakeBillNo"] = takeOutRecEntryInfo.FTAKEBILLNO;
                    entryobj["FPosBillNo"] = takeOutRecEntryInfo.FPOSBILLNO;
                    if (!string.IsNullOrEmpty(takeOutRecEntryInfo.FTAKEDATETIME))
                    {
                        entryobj["FTakeDatetime"] = Convert.ToDateTime(takeOutRecEntryInfo.FTAKEDATETIME);
                    }
                    if (!string.IsNullOrEmpty(takeOutRecEntryInfo.FPOSDATETIME))
                    {
                        entryobj["FPosDatetime"] = Convert.ToDateTime(takeOutRecEntryInfo.FPOSDATETIME);
                    }

                    entryobj["FTakeOutAmt"] = takeOutRecEntryInfo.FTAKEOUTAMT;
                    entryobj["FPosAmt"] = takeOutRecEntryInfo.FPosAmt;
                    entryobj["FAutoAmt"] = takeOutRecEntryInfo.FAUTOAMT;
                    entryobj["FSureAmt"] = takeOutRecEntryInfo.FSUREAMT;
                    entryobj["FEntityDifferStatus"] = takeOutRecEntryInfo.FENTITYDIFFERSTATUS;

                    entryobjs.Add(entryobj);
                    seq++;
                }
                pos++;
                sheetlist.Add(billobj);


            }

            // All bills go to the platform in a single Save call.
            var obj = BusinessDataServiceHelper.Save(ctx, sheetlist.ToArray());
            return obj;
        }

        /// <summary>
        /// Difference entries from T_TALNOVEL_TakeOrderRecRecord, using the same status filters and
        /// column aliases as GetZdDifferRecords.
        /// </summary>
        public DynamicObjectCollection GetOrderDifferRecords(Context ctx, DateTime beginDate, DateTime endDate, HashSet<int> orgidList)
        {
            string sSql = $@"SELECT b.FEntryID,a.FORGID,a.FSHOPDATE,a.FTAKEOUTCHANNEL,tbal.fdatavalue AS FNAME,b.FSETTLELISTNO,b.FTakeBillNo AS FTHIRDBILLNO,b.FPOSBILLNO,b.FENTITYDIFFERSTATUS,
                b.FDIFFEREXPLAIN,
                b.FTakeOutAmt AS FTHIRDAMT,b.FPOSAMT,b.FAUTOAMT,b.FSUREAMT FROM T_TALNOVEL_TakeOrderRecRecord a
                INNER JOIN T_TALNOVEL_TakeOrderRecRecordEntity b ON a.FID=b.FID
                LEFT JOIN  T_BAS_ASSISTANTDATAENTRY_l tbal on tbal.FENTRYID = a.FTAKEOUTCHANNEL
                WHERE a.FBILLSTATUS in ('A','B','D') AND a.FDifferStatus='1' AND b.FENTITYDIFFERSTATUS='2' AND a.FSHOPDATE >= '{beginDate.ToShortDateString()}' and a.FSHOPDATE <= '{endDate.ToShortDateString()}'
                AND a.FORGID in ({string.Join(",", orgidList)})";

            return DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam[0]);
        }

        /// <summary>
        /// Reads the first row of T_TALNOVEL_TAKEAWAYPARAM and splits its FBUSINESSTYPE on commas.
        /// Other rows and the other selected columns are not used. Returns null when the table has
        /// no row.
        /// </summary>
        private List<string> GetTakeAwaySetData(Context ctx)
        {


            List<string> takeaway = new List<string>();
            StringBuilder builder = new StringBuilder();

            builder.Append("select FTAKEAWAYCBX,FTAKEAWAYPOSZERO,FBUSINESSTYPE from  T_TALNOVEL_TAKEAWAYPARAM where fid IS NOT null;");

            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(ctx, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if (data.Count() > 0)
            {
                // Trim only affects the ends of the whole string. Items keep any spaces next to
                // commas, so "1, 2" yields "1" and " 2".
                string slData = Convert.ToString(data[0]["FBUSINESSTYPE"]).Trim();
                string[] sss = slData.Split(',');
                foreach (var item in sss)
                {
                    takeaway.Add(item);
                }

                return takeaway;
            }
            return null;
        }

        /// <summary>
        /// Keeps only the ids that parse as long and returns them comma-joined for an IN list.
        /// Example: "101", "x", "102" gives 101,102. A null input gives an empty string.
        /// </summary>
        private static string ToIdList(IEnumerable<string> ids)
        {
            if (ids == null)
                return string.Empty;

            List<string> result = new List<string>();
            foreach (var id in ids)
            {
                long value;
                if (long.TryParse(id, out value))
                {
                    // Writes the parsed value back out rather than the raw text, so an input like
                    // "+007" becomes 7.
                    result.Add(value.ToString());
                }
            }
            return string.Join(",", result);
        }
    }
}
