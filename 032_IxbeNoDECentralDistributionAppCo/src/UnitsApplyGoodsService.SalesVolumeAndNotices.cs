/*
 * Works out how much of each material a delivery organization can still sell, and lists the
 * announcements and advertising pictures published to organizations. The sellable-quantity path
 * builds one UNION ALL query with a branch per requested organization. For each result row it
 * converts the stock quantity from base unit to storage unit and subtracts a separate per-row
 * query of applied but undelivered quantity. The announcement path adds optional date and keyword
 * filters as SQL parameters and can wrap the query in row-number paging. A static helper at the
 * end packs price inputs into a PriceDetailArg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 配送订单App Service
    /// </summary>
    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {
        static CommonService common = new CommonService();

        /// <summary>
        /// 组织可营销库存数量
        /// </summary>
        /// <returns>可营销库存数量</returns>
        public List<ReturnSalesvoEntity> SalesvoluInventory(Context ctx, List<SalesvoluInventoryEntity> obj)
        {
            // A null or empty request list returns null rather than an empty list, as do the later
            // cases with no material ids or no stock rows, so callers must test for null.
            if (obj == null || obj.Count <= 0)
            {
                return null;
            }
            // lengthA totals the material ids over all requests; when it is zero no SQL is built
            // and the method returns null.
            int lengthA = 0;
            foreach (var inventoryArg in obj)
            {
                lengthA += inventoryArg.FMasterIds.Count();
            }

            if (lengthA > 0)
            {
                StringBuilder strSql = new StringBuilder();
                foreach (SalesvoluInventoryEntity item in obj)
                {
                    long BaseOrg = item.FDeliveryOrgId;
                    // The organization id and the comma-joined ids are written into the SQL text
                    // as they are; ids [1001, 1002] become "in (1001,1002)".
                    string masterIds = string.Join(",", item.FMasterIds);
                    // 是否销售日期范围限制
                    bool nReceiptGoodsStock = Convert.ToBoolean(CommonServiceHelper.GetSystemProfile(ctx, BaseOrg, "DE_SCMS_SystemParameter", "FChkSaleCountDay", false));
                    // Both system parameters are read per delivery organization, so each UNION
                    // branch can apply a different expiry rule; FSaleCountDay falls back to "0"
                    // when unset.
                    int goodsCountDay = Convert.ToInt32(CommonServiceHelper.GetSystemProfile(ctx, BaseOrg, "DE_SCMS_SystemParameter", "FSaleCountDay", "0"));
                    // The first branch starts the text and every later branch is preceded by UNION
                    // ALL, so rows of all organizations come back in one result set.
                    if (strSql.Length>0)
                    {
                        strSql.AppendLine(" UNION ALL");
                    }
                    strSql.AppendLine(string.Format(@"
                                        SELECT FSTOCKORGID,FMATERIALID,FMASTERID,FBASEUNITID,FSTOREUNITID,KCNUMBER,SUM(qty) AS qty FROM (
                                        select FSTOCKORGID,FMATERIALID,KCNUMBER,"));
                    // With the day check off or a day count of zero, all unlocked stock counts:
                    // base quantity minus locked quantity, with a missing lock read as 0. For
                    // example 50 on hand with 8 locked gives 42.
                    if (nReceiptGoodsStock == false || goodsCountDay == 0)
                    {
                        strSql.AppendLine(" SUM(FBASEQTY -isnull(FBASELOCKQTY,0)) AS qty,");
                    }
                    else
                    {
                        // FKSurplusQty is the days-to-expiry of the group; stock at or
                        // under the configured days counts as zero, and rows without an expiry
                        // date always count in full.
                        strSql.AppendLine($@" case  
                                       when FKSurplusQty >{goodsCountDay} or FKSurplusQty IS null then SUM(FBASEQTY -isnull(FBASELOCKQTY,0)) 
                                       when FKSurplusQty <={goodsCountDay} then 0
                                       end  as qty,");
                    }
                    // The innermost level groups inventory per organization, material, expiry date
                    // and lock entry, adds locks from reserve links of link type 4 that point at
                    // inventory, and takes days to expiry by DATEDIFF from today. The middle level
                    // groups by those days so the expiry rule applies per group, and the outer
                    // level sums back to one row per organization and material. A material row
                    // joins when used by the stock organization, or for any organization when the
                    // material base data type has strategy type 1.
                    strSql.AppendLine($@"FMASTERID,FBASEUNITID,FSTOREUNITID from(
                                        select 
                                       TI.FSTOCKORGID,TI.FMATERIALID,TUS.FNUMBER as KCNUMBER,sum(TI.FBASEQTY) as FBASEQTY,MS.FEXPPERIOD
                                        ,TSUB.FINVENTRYID,sum(TSUB.FBASELOCKQTY) FBASELOCKQTY,sum(TSUB.FSECLOCKQTY) as FSECLOCKQTY, max(datediff(d,GETDATE(),TI.FEXPIRYDATE)) as FKSurplusQty
                                        ,TI.FEXPIRYDATE,M.FMASTERID,TI.FBASEUNITID,MS.FSTOREUNITID
                                        from T_STK_INVENTORY TI 
                                        INNER JOIN T_BD_MATERIAL M ON ( M.FMASTERID = TI.FMATERIALID AND (M.FUSEORGID = TI.FSTOCKORGID 
                                        OR EXISTS (SELECT 1 FROM T_META_BASEDATATYPE BT WHERE BT.FBASEDATATYPEID= 'BD_MATERIAL' AND BT.FSTRATEGYTYPE=1))) --物料
                                        LEFT JOIN t_BD_MaterialStock MS ON M.FMATERIALID = MS.FMATERIALID 
                                        LEFT JOIN T_BD_UNIT TUS ON MS.FSTOREUNITID= TUS.FUNITID
                                        --以下锁库和预留 
                                        left join (
                                        SELECT TLKE.FSUPPLYINTERID AS FINVENTRYID, SUM(TLKE.FBASEQTY) AS FBASELOCKQTY,
                                        SUM(TLKE.FSECQTY) AS FSECLOCKQTY 
                                        FROM T_PLN_RESERVELINKENTRY TLKE INNER JOIN T_PLN_RESERVELINK TLKH ON TLKE.FID = TLKH.FID
                                        WHERE TLKE.FSUPPLYFORMID = 'STK_Inventory' AND TLKE.FLINKTYPE = '4' 
                                        GROUP BY TLKE.FSUPPLYINTERID) TSUB ON TI.FID = TSUB.FINVENTRYID  where  TI.FBASEQTY <>0 
						and  TI.FSTOCKORGID in ({BaseOrg}) and TI.FMATERIALID in ({masterIds})
                                        GROUP BY TUS.FNUMBER,MS.FEXPPERIOD,TSUB.FINVENTRYID,TI.FSTOCKORGID,TI.FMATERIALID,TI.FEXPIRYDATE,M.FMASTERID,TI.FBASEUNITID,MS.FSTOREUNITID
                                        ) tsum 
                                        group by FSTOCKORGID,FMATERIALID,KCNUMBER,FKSurplusQty,FMASTERID,FBASEUNITID,FSTOREUNITID
                                        ) T group by FSTOCKORGID,FMATERIALID,KCNUMBER,FMASTERID,FBASEUNITID,FSTOREUNITID
                                        ");                    
                }
                // A single round trip runs the combined query; each row is one organization and
                // material, with qty still in base units.
                DynamicObjectCollection dy = DBServiceHelper.ExecuteDynamicObject(ctx, strSql.ToString());                
                List<ReturnSalesvoEntity> resultqty = new List<ReturnSalesvoEntity>();
                if (dy != null && dy.Count > 0)
                {
                    // sumSale is reset to zero after every row, so each entity's FCanSale holds
                    // only that row's stock minus ordered quantity.
                    decimal sumSale = 0;
                    foreach (var item in dy)
                    {
                        ReturnSalesvoEntity entity = new ReturnSalesvoEntity();
                        //当前库存数量
                        decimal stockQty = 0;
                        decimal orderedQty = 0;
                        // The conversion for FMASTERID turns the base-unit quantity into the
                        // material's storage unit, the same unit the ordered quantity is converted
                        // into below.
                        IxbeNo.Core.BD.UnitConvert stockUnitConvert = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs { MaterialId = Convert.ToInt32(item["FMASTERID"]), SourceUnitId = Convert.ToInt32(item["FBASEUNITID"]), DestUnitId = Convert.ToInt32(item["FSTOREUNITID"]) });
                        stockQty = stockUnitConvert.ConvertQty(Convert.ToDecimal(item["qty"]), string.Empty);
                        //已订未配数量 T_SCMS_ApplyGools
                        var orderedSql = $@"
										select FORGID,FMATERIALID,FSTOREUNITID,FBASEUNITID,sum(FBASEQTY) as QTY from (
                                        select t2.FDISPATCHORGIDDETAIL as FORGID
                                        ,M3.FMATERIALID,M3.FMASTERID,MS.FSTOREUNITID,msb.FBASEUNITID,
                                        t2.FAPPLYBASEQTY-t2.FDELIVERYBASEQTY as FBASEQTY
                                        from T_SCMS_ApplyGools t1
                                        left join T_SCMS_ApplyGoolsEntry t2 on t1.FID = t2.FID  
                                        INNER JOIN T_BD_MaterialBase MB ON MB.FMATERIALID=t2.FMATERIALID AND ((MB.FIsUnificationCD='0' AND MB.FIsDirectCD='0') OR MB.FIsUnificationCD='1') --统配否，直拨是 不参与计算
                                        left JOIN T_BD_MATERIAL M1 ON  M1.FMATERIALID = t2.FMATERIALID and M1.FUSEORGID = t1.FAPPLICATIONORGID
                                        left JOIN T_BD_MATERIAL M3  ON  M3.FMASTERID = M1.FMASTERID   and M3.FUSEORGID = t2.FDISPATCHORGIDDETAIL
                                        LEFT JOIN T_BD_MATERIAL_L ML ON M3.FMATERIALID=ML.FMATERIALID AND ML.FLOCALEID=2052 --物料名称、规格型号
                                        LEFT JOIN t_BD_MaterialStock MS ON M3.FMATERIALID = MS.FMATERIALID 
                                        LEFT JOIN t_BD_MaterialBase msb ON msb.FMATERIALID = MS.FMATERIALID 
                                        LEFT JOIN T_BD_UNIT TUS ON MS.FSTOREUNITID= TUS.FUNITID
                                        where t1.FCANCELSTATUS = 'A' and t1.FDOCUMENTSTATUS = 'C' and t1.FPAYSTATE<>'2' and  t2.FDISPATCHORGIDDETAIL = {Convert.ToInt32(item["FSTOCKORGID"])} and M3.FMASTERID  = {Convert.ToInt32(item["FMATERIALID"])} 
                                            AND t2.FMRPTERMINATESTATUS<>'B' 
                                        GROUP BY t2.FDISPATCHORGIDDETAIL
                                        ,t2.FAPPLYBASEQTY,t2.FDELIVERYBASEQTY,t2.FENTRYID,M3.FMATERIALID,M3.FMASTERID,MS.FSTOREUNITID,msb.FBASEUNITID
                                        )tsum where FBASEQTY >=0
                                        GROUP BY FORGID,FMATERIALID,FSTOREUNITID,FBASEUNITID
                                         ";
                        // Ordered but undelivered quantity is applied base quantity minus
                        // delivered base quantity. It is taken from entries of applications with
                        // cancel status A, document status C, pay state other than 2 and MRP
                        // terminate status other than B, where this row's organization is the
                        // dispatch organization and the master material matches. Only materials
                        // flagged unified distribution, or flagged neither unified nor direct,
                        // take part, and entries with a negative remainder are dropped. This query
                        // runs once for every stock row.
                        DynamicObjectCollection orderedRows = DBServiceHelper.ExecuteDynamicObject(ctx, orderedSql);
                        if (orderedRows != null && orderedRows.Count > 0)
                        {
                            // The remainder is converted with the stock row's own unit pair, so
                            // both quantities are in storage units; only the first returned row is
                            // read.
                            IxbeNo.Core.BD.UnitConvert orderedUnitConvert = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs { MaterialId = Convert.ToInt32(item["FMASTERID"]), SourceUnitId = Convert.ToInt32(item["FBASEUNITID"]), DestUnitId = Convert.ToInt32(item["FSTOREUNITID"]) });
                            orderedQty = orderedUnitConvert.ConvertQty(Convert.ToDecimal(orderedRows[0]["Qty"]), string.Empty);
                        }
                        else
                        {
                            orderedQty = 0;
                        }

                        //剩余可订具体数量 =当前实际库存-已订未配数量                       
                        sumSale = sumSale + (stockQty - orderedQty);
                        // Sellable quantity is storage-unit stock minus storage-unit ordered
                        // quantity: 42 in stock with 30 ordered gives 12, and more ordered than
                        // stocked gives a negative value.
                        entity.FCanSale = sumSale;
                        entity.FMasterId = Convert.ToInt32(item["FMASTERID"]);
                        resultqty.Add(entity);
                        sumSale = 0;
                    }
                    return resultqty;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 公告列表
        /// </summary>
        public List<Announcement> Announcementlist(Context ctx, AnnouncementArgEntity arg)
        {
            // An organization id of zero or below returns null without touching the database.
            if (arg.FOrgId <= 0)
            {
                return null;
            }
            // Only announcements with document status C whose distribution entry of type
            // JALMEREN_Announcement targets the organization are selected. The organization id is
            // written into the text, while the optional filters below use parameters.
            var strSql = $@"/*dialect*/
                                        select t2.FTITLE,t3.FORGID,t1.Fcontent,t1.FRotationLength,t1.FAPPROVEDATE,t3.FDistrDate from T_SCMS_Announcement t1
                                        left join T_SCMS_Announcement_L t2 on t1.FID = t2.FID
                                        left join T_SCMS_AnnouncementEntity t3 on t1.FID = t3.FID and t3.FTYPE = 'JALMEREN_Announcement'
                                        where t1.FDOCUMENTSTATUS = 'C' and t3.FORGID = {arg.FOrgId}
                                        ";
            var sqlParams = new List<SqlParam>();
            // Each optional filter appends an AND clause and its matching parameter, and a null or
            // empty string adds nothing. The start filter keeps rows distributed on or after
            // StartDate and the end filter keeps rows on or before EndDate, both compared in whole
            // days.
            if (!string.IsNullOrEmpty(arg.StartDate))
            {
                strSql += " and DATEDIFF(day, t3.FDistrDate, @StartDate) <= 0";
                sqlParams.Add(new SqlParam("@StartDate", KDDbType.String, arg.StartDate));
            }
            if (!string.IsNullOrEmpty(arg.EndDate))
            {
                strSql += " and DATEDIFF(day, t3.FDistrDate, @EndDate) >= 0";
                sqlParams.Add(new SqlParam("@EndDate", KDDbType.String, arg.EndDate));
            }
            if (!string.IsNullOrEmpty(arg.SearchKeyword))
            {
                strSql += " and (t2.FTITLE like @SearchKeyword or t1.FContent like @SearchKeyword)";
                // The keyword is wrapped in % on both sides, so it matches anywhere in the title
                // or the content.
                sqlParams.Add(new SqlParam("@SearchKeyword", KDDbType.String, "%" + arg.SearchKeyword + "%"));
            }            
            // Paging applies only when StartRow and Limit are both zero or above, and a Limit of 0
            // falls back to 2000 rows.
            if (arg.StartRow >= 0 && arg.Limit >= 0)
            {
                var size = arg.Limit > 0 ? arg.Limit : 2000;//默认2000
                // Row numbers start at 1, so StartRow 0 with Limit 10 gives rows 1 to 10; BETWEEN
                // is inclusive at both ends.
                var start = arg.StartRow + 1;
                // With StartRow 20 and Limit 0, start is 21 and end is 2020.
                var end = start + size - 1;
                // The filtered query becomes a subquery numbered by distribution date, newest
                // first, so page 1 holds the latest announcements. Without paging there is no
                // ORDER BY.
                strSql = $@"
                                    select * from (
                                    select row_number()over(order by FDistrDate desc) rownumber,*
                                    from ({strSql}) a1
                                    ) a2
                                    where rownumber between {start} and {end}";
            }
            // The same parameter array serves both the plain and the wrapped text, because
            // wrapping keeps the @ names inside the subquery.
            var dy = DBServiceHelper.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, sqlParams.ToArray());
            var announcements = new List<Announcement>();
            foreach (var item in dy)
            {
                var announcement = new Announcement();
                announcement.FOrgId = Convert.ToInt32(item["FORGID"]);
                announcement.FRotationLength = Convert.ToInt32(item["FRotationLength"]);
                announcement.FTitle = Convert.ToString(item["FTITLE"]);
                announcement.FContent = Convert.ToString(item["Fcontent"]);
                announcement.FApproveDate = Convert.ToString(item["FAPPROVEDATE"]);
                announcement.FDistrDate = Convert.ToString(item["FDistrDate"]);
                announcements.Add(announcement);
            }
            return announcements;
        }

        /// <summary>
        /// 广告图片列表
        /// </summary>
        public List<Advertisingpicture> Advertisingpicturelist(Context ctx, long[] ORGIDARR)
        {
            // A null or empty organization list returns null; otherwise the ids are joined into an
            // IN list.
            if (ORGIDARR == null || ORGIDARR.Count() == 0)
            {
                return null;
            }
            // Selects picture bills with document status C that are distributed to any listed
            // organization through entries of type JALMEREN_SCMS_Advertisingpicture, newest
            // distribution first. DISTINCT collapses identical rows produced by the entry join.
            var strSql = $@"/*dialect*/
                                            select distinct t1.FBILLNO,t3.FORGID,t1.FAPPROVEDATE,t1.FROTATIONLENGTH,t3.FDistrDate,t1.FPICTURE1,t1.FPICTURE2,t1.FPICTURE3,t1.FPICTURE4,t1.FPICTURE5 from T_SCMS_Advertisingpicture t1
                                            left join T_SCMS_AnnouncementEntity t3 on t1.FID = t3.FID and t3.FTYPE = 'JALMEREN_SCMS_Advertisingpicture'
                                            where t1.FDOCUMENTSTATUS = 'C' and t3.FORGID in ({string.Join(",", ORGIDARR)})
                                            order by t3.FDistrDate desc
                                        ";
            var dy = DBServiceHelper.ExecuteDynamicObject(ctx, strSql);
            var pictures = new List<Advertisingpicture>();
            foreach(var item in dy)
            {
                var picture = new Advertisingpicture();
                picture.FOrgId = Convert.ToInt32(item["FORGID"]);
                picture.FRotationLength = Convert.ToInt32(item["FRotationLength"]);
                // The bill number fills FTitle, because this query selects no title column.
                picture.FTitle = Convert.ToString(item["FBILLNO"]);                
                picture.FApproveDate = Convert.ToString(item["FAPPROVEDATE"]);
                picture.FDistrDate = Convert.ToString(item["FDistrDate"]);
                // The five fixed picture columns are copied one to one, and empty ones stay as
                // returned.
                picture.FPicture1 = Convert.ToString(item["FPICTURE1"]);
                picture.FPicture2 = Convert.ToString(item["FPICTURE2"]);
                picture.FPicture3 = Convert.ToString(item["FPICTURE3"]);
                picture.FPicture4 = Convert.ToString(item["FPICTURE4"]);
                picture.FPicture5 = Convert.ToString(item["FPICTURE5"]);
                pictures.Add(picture);
            }
            return pictures;
        }

        /// <summary>
        /// Builds a price detail argument from one row's values. The master id arrives as a string:
        /// Convert.ToInt32 gives 0 for null and throws FormatException for non-numeric text.
        /// </summary>
        static PriceDetailArg cpriceArg(long orgID, long mId, string mMstId, int rIdx, string lNo, decimal dQty)
        {
            return new PriceDetailArg
            {
                StockOrgID = orgID,
                MaterialId = mId,
                MaterialMasterId = Convert.ToInt32(mMstId),
                Row = rIdx,
                LotNo = lNo,
                Qty = dQty
            };
        }
    }
}
