using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Permission.Objects;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.BD.Contracts;
using IxbeNo.SCM.App.Stock.Report;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 餐饮物料收发报表通用类: the base of the catering receipt and issue summary and detail
    /// (TalnovelStockSummaryRpt, TalnovelStockDetailRpt). It is the stock daily report's base (the full
    /// table the bill sources fill, the page list by organisation and owner, the organisations' closing
    /// dates, the titles) with what these reports add: their options, a page table (tmpRptTbl) and a
    /// detail table of the columns below, the page's rows read from the full table, the opening price,
    /// the receipt and issue amounts, the stock unit quantities, the prices and the rounding. A stock
    /// count gain (STK_StockCountGain) is also a 盘盈 (PY) row, a loss (STK_StockCountLoss) a 盘亏 (PK) row.
    /// </summary>
    public class TalnovelStockRptCommon : DeptStockDailyRptCommon
    {
        /// <summary>The amount groups of a row: opening, receipt, issue, closing, gain or loss,
        /// actual closing, count gain, count loss.</summary>
        protected static readonly string[] AmountGroups = { "QC", "IN", "OUT", "JC", "YK", "ACJC", "PY", "PK" };

        private static readonly string[] TextColumns = ("FGUID FSTOCKIO FISDELETE FSTOCKORGNUMBER FSTOCKORGNAME FOWNERTYPEID FOWNERTYPENAME FOWNERNUMBER FOWNERNAME "
            + "FKEEPERTYPEID FKEEPERTYPENAME FKEEPERNUMBER FKEEPERNAME FMATERIALNO FMATERIALNUMBER FMATERIALNAME FMATERIALMODEL FERPCLSID FMATERIALGROUP "
            + "FMATERIALGROUP_FNUMBER FMATERIALTYPENAME FLOTNO FBOMNO FMTONO FSTOCKNUMBER FSTOCKNAME FSTOCKGROUP FSTOCKSTATUSNUMBER FSTOCKSTATUSNAME FFORMID "
            + "FBILLNAME FBILLNO FBILLTYPE FBILLTYPENAME FENTRYTABLE FDOCUMENTSTATUS FBASEUNITNAME FSTOCKUNITNAME FSECUNITNAME FAUXPROP FSTOCKLOC FSTOCKPOSNUMBER").Split(' ');
        private static readonly string[] IdColumns = ("FORDERBY FSTOCKORGID FOWNERID FKEEPERID FMATERIALID FMATERIALTYPEID FAUXPROPID FAUXPROPIDR FBOMID FSTOCKID "
            + "FSTOCKLOCID FSTOCKLOCIDR FSTOCKSTATUSID FDEPARTMENTID FBILLID FBILLSEQID FBILLENTRYID FBASEUNITID FSTOCKUNITID FSECUNITID FBASEUNITPRE "
            + "FSTOCKUNITPRE FSECUNITPRE FPRICEPRE FAMOUNTPRE").Split(' ');
        private static readonly string[] DateColumns = { "FDATE", "FCREATEDATE", "FAPPROVEDATE", "FPRODUCEDATE", "FEXPIRYDATE" };

        /// <summary>A report column and its value in a row of the full table (T1) with its base data.</summary>
        private static readonly string[][] RptValues =
        {
            new[] { "FORDERBY", "T1.FORDERBY" }, new[] { "FBASEUNITPRE", "COALESCE(TUB.FPRECISION,0)" }, new[] { "FSTOCKUNITPRE", "COALESCE(TUS.FPRECISION,0)" },
            new[] { "FSECUNITPRE", "COALESCE(TUA.FPRECISION,0)" }, new[] { "FPRICEPRE", "COALESCE(TCU.FPRICEDIGITS,2)" }, new[] { "FAMOUNTPRE", "COALESCE(TCU.FAMOUNTDIGITS,2)" },
            new[] { "FSTOREURNUM", "COALESCE(TMS.FSTOREURNUM,0)" }, new[] { "FSTOREURNOM", "COALESCE(TMS.FSTOREURNOM,0)" }, new[] { "FSTOCKIO", "T1.FSTOCKIO" },
            new[] { "FIOPRICE", "T1.FIOPRICE" }, new[] { "FIOAMOUNT", "T1.FIOAMOUNT" }, new[] { "FMATERIALID", "T1.FMATERIALID" }, new[] { "FMATERIALNO", "TM.FNUMBER" },
            new[] { "FMATERIALNUMBER", "TM.FNUMBER" }, new[] { "FMATERIALNAME", "TML.FNAME" }, new[] { "FMATERIALMODEL", "TML.FSPECIFICATION" },
            new[] { "FERPCLSID", "TMB.FERPCLSID" }, new[] { "FMATERIALGROUP", "TMGL.FNAME" }, new[] { "FMATERIALTYPEID", "COALESCE(TMB.FCATEGORYID,0)" },
            new[] { "FMATERIALTYPENAME", "TMTL.FNAME" }, new[] { "FAUXPROPID", "T1.FAUXPROPID" }, new[] { "FAUXPROP", "' '" }, new[] { "FLOTNO", "T1.FLOTNO" },
            new[] { "FPRODUCEDATE", "T1.FPRODUCEDATE" }, new[] { "FEXPIRYDATE", "T1.FEXPIRYDATE" }, new[] { "FBOMID", "T1.FBOMID" }, new[] { "FBOMNO", "TBM.FNUMBER" },
            new[] { "FMTONO", "T1.FMTONO" }, new[] { "FKEEPERTYPEID", "T1.FKEEPERTYPEID" }, new[] { "FKEEPERID", "T1.FKEEPERID" }, new[] { "FKEEPERNUMBER", "TKP.FNUMBER" },
            new[] { "FKEEPERNAME", "TKPL.FNAME" }, new[] { "FSTOCKID", "T1.FSTOCKID" }, new[] { "FSTOCKNUMBER", "TBS.FNUMBER" }, new[] { "FSTOCKNAME", "TBSL.FNAME" },
            new[] { "FSTOCKLOCID", "T1.FSTOCKLOCID" }, new[] { "FSTOCKLOC", "' '" }, new[] { "FSTOCKSTATUSID", "T1.FSTOCKSTATUSID" }, new[] { "FSTOCKSTATUSNUMBER", "TBSS.FNUMBER" },
            new[] { "FSTOCKSTATUSNAME", "TBSSL.FNAME" }, new[] { "FDATE", "T1.FDATE" }, new[] { "FCREATEDATE", "T1.FCREATEDATE" }, new[] { "FFORMID", "T1.FFORMID" },
            new[] { "FBILLNAME", "T1.FBILLNAME" }, new[] { "FBILLID", "T1.FBILLID" }, new[] { "FBILLNO", "T1.FBILLNO" }, new[] { "FBILLTYPE", "T1.FBILLTYPE" },
            new[] { "FBILLTYPENAME", "TBTL.FNAME" }, new[] { "FBASEUNITID", "TMB.FBASEUNITID" }, new[] { "FBASEUNITNAME", "TULB.FNAME" },
            new[] { "FSTOCKUNITID", "TMS.FSTOREUNITID" }, new[] { "FSTOCKUNITNAME", "TULS.FNAME" }, new[] { "FSECUNITID", "TMS.FAUXUNITID" }, new[] { "FSECUNITNAME", "TULA.FNAME" },
        };

        /// <summary>The dimensions a page's opening rows are grouped by: a shown column's id columns and
        /// display columns, then the column it is ordered by (none: not ordered).</summary>
        private static readonly Dictionary<string, string[]> Dimensions = new Dictionary<string, string[]>
        {
            { "FSTOCKORGID", new[] { "FSTOCKORGID,FSTOCKORGNUMBER,FSTOCKORGNAME", "FSTOCKORGNUMBER" } },
            { "FOWNERTYPEID", new[] { "FOWNERTYPEID,FOWNERTYPENAME", "FOWNERTYPENAME" } },
            { "FOWNERID", new[] { "FOWNERID,FOWNERNUMBER,FOWNERNAME", "FOWNERNAME" } },
            { "FKEEPERTYPEID", new[] { "FKEEPERTYPEID,FKEEPERTYPENAME", "FKEEPERTYPENAME" } },
            { "FKEEPERID", new[] { "FKEEPERID,FKEEPERNUMBER,FKEEPERNAME", "FKEEPERNAME" } },
            { "FBOMID", new[] { "FBOMID,FBOMNO", "FBOMNO" } },
            { "FMATERIALTYPEID", new[] { "FMATERIALTYPEID,FMATERIALTYPENAME", null } },
            { "FMATERIALID", new[] { "FMATERIALID,FMATERIALNO,FMATERIALNUMBER,FMATERIALNAME,FMATERIALMODEL,FERPCLSID,FMATERIALGROUP", "FMATERIALNO" } },
            { "FSTOCKID", new[] { "FSTOCKID,FSTOCKNUMBER,FSTOCKNAME", "FSTOCKNUMBER" } },
            { "FSTOCKSTATUSID", new[] { "FSTOCKSTATUSID,FSTOCKSTATUSNUMBER,FSTOCKSTATUSNAME", "FSTOCKSTATUSNAME" } },
            { "FSTOCKLOCID", new[] { "FSTOCKLOCID,FSTOCKLOC", "FSTOCKLOC" } },
            { "FAUXPROPID", new[] { "FAUXPROPID", "FAUXPROPID" } },
            { "FLOTNO", new[] { "FLOTNO", "FLOTNO" } },
            { "FPRODUCEDATE", new[] { "FPRODUCEDATE", "FPRODUCEDATE" } },
            { "FMTONO", new[] { "FMTONO", "FMTONO" } },
            { "FBASEUNITID", new[] { "FBASEUNITID,FBASEUNITNAME", null } },
            { "FSTOCKUNITID", new[] { "FSTOCKUNITID,FSTOCKUNITNAME", null } },
            { "FSECUNITID", new[] { "FSECUNITID,FSECUNITNAME", null } },
        };

        protected new StockRptEnums.Enu_QcSrcPrice qcSrcPrice;
        protected new StockRptEnums.Enu_IoSrcPrice ioSrcPrice;
        protected StockRptCommon.RptType _rptType;
        /// <summary>The detail table a page's rows are grouped from, and the work tables of the flex
        /// values of the advanced filter's auxiliary properties and stock locations.</summary>
        protected string tmpDetailRptTbl = string.Empty;
        protected string tempAuxTableName = string.Empty;
        protected string tempStockLocTableName = string.Empty;
        protected Dictionary<long, DynamicObject> stockLocDatas = new Dictionary<long, DynamicObject>();
        /// <summary>The advanced filter as a WHERE on the page table, flex values read from its R columns.</summary>
        protected string moreFilterFormat = string.Empty;
        /// <summary>The filter of the report a drill-down came from.</summary>
        protected DynamicObject ParentReportCustomerFilter;
        protected bool isSplitPageByOwner;
        protected bool isNotSplitPageByOrg;
        protected bool isNoRemainAmout;

        /// <summary>The filter the page is built on: the report's own, or in a drill-down (not a
        /// refresh) its parent report's.</summary>
        protected DynamicObject ShownFilter(IRptParams filter)
        {
            if (!filter.IsRefresh && filter.CustomParams.Count > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                return ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }
            return filter.FilterParameter.CustomFilter;
        }

        /// <summary>A ticked option of the filter (an option the filter lacks is off).</summary>
        protected static bool Flag(DynamicObject filter, string key)
        {
            return DynamicObjectUtils.Contains(filter, key) && Convert.ToBoolean(filter[key]);
        }

        protected override void SetFilter(IRptParams filter)
        {
            base.SetFilter(filter);
            DynamicObject shown = ShownFilter(filter);
            qcSrcPrice = (StockRptEnums.Enu_QcSrcPrice)Convert.ToInt32(shown["QCPriceSource"]);
            ioSrcPrice = (StockRptEnums.Enu_IoSrcPrice)Convert.ToInt32(shown["IOPriceSource"]);
            isSplitPageByOwner = Flag(shown, "SplitPageByOwner");
            isNotSplitPageByOrg = Flag(shown, "NotSplitPageByOrg");
            isNoHappenNoShow = Flag(shown, "NoHappenNoShow");
            isNoQtyNoShow = Flag(shown, "NoQtyNoShow");
            isNoBalanceNoShow = Flag(shown, "NoBalanceNoShow");
            isNoRemainAmout = Flag(shown, "NoRemainAmount");
        }

        /// <summary>The organisations' closing dates, read as of the given filter's begin date.</summary>
        protected void GetOrgDate(DynamicObject customFilter)
        {
            var filter = new RptParams();
            filter.FilterParameter.CustomFilter = customFilter;
            GetOrgDate(filter);
        }

        /// <summary>Columns shown by the names of their ids.</summary>
        protected void SetDspInsteadColumns()
        {
            foreach (string key in new[] { "FSTOCKORG", "FOWNERTYPE", "FOWNER", "FKEEPERTYPE", "FKEEPER", "FMATERIAL", "FMATERIALTYPE", "FSTOCK", "FSTOCKSTATUS", "FBASEUNIT", "FSTOCKUNIT", "FSECUNIT" })
            {
                ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns[key + "ID"] = key + "NAME";
            }
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns["FAUXPROPID"] = "FAUXPROP";
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns["FSTOCKLOCID"] = "FSTOCKLOC";
            ReportProperty.DspInsteadColumnsInfo.DefaultDspInsteadColumns["FBOMID"] = "FBOMNO";
        }

        /// <summary>Quantities take their unit's precision, prices and amounts the currency's.</summary>
        protected new void SetDecimalControl()
        {
            var fields = new List<DecimalControlField>
            {
                new DecimalControlField { ByDecimalControlFieldName = "FIOPRICE", DecimalControlFieldName = "FPRICEPRE" },
                new DecimalControlField { ByDecimalControlFieldName = "FIOAMOUNT", DecimalControlFieldName = "FAMOUNTPRE" },
            };
            foreach (string g in AmountGroups)
            {
                foreach (string unit in new[] { "BASE", "STOCK", "SEC" })
                {
                    fields.Add(new DecimalControlField { ByDecimalControlFieldName = "F" + unit + g + "QTY", DecimalControlFieldName = "F" + unit + "UNITPRE" });
                    fields.Add(new DecimalControlField { ByDecimalControlFieldName = "F" + unit + g + "PRICE", DecimalControlFieldName = "FPRICEPRE" });
                }
                fields.Add(new DecimalControlField { ByDecimalControlFieldName = "F" + g + "AMOUNT", DecimalControlFieldName = "FAMOUNTPRE" });
            }
            ReportProperty.DecimalControlFieldList = fields;
        }

        /// <summary>A new page: the last page's tables are dropped and an empty page table made.</summary>
        protected void ReBuildCurPageTable()
        {
            DropTmpTbl(true);
            tmpRptTbl = CreatePageTable();
        }

        /// <summary>The detail table: the page's rows with their names, before they are grouped.</summary>
        protected void CreateDetialTable()
        {
            tmpDetailRptTbl = CreatePageTable();
        }

        private string CreatePageTable()
        {
            var columns = TextColumns.Select(c => c + (c == "FAUXPROP" || c == "FSTOCKLOC" || c == "FSTOCKPOSNUMBER" ? " NVARCHAR(1500) NULL" : " NVARCHAR(100) NULL"))
                .Concat(IdColumns.Select(c => c + " BIGINT NOT NULL DEFAULT 0"))
                .Concat(DateColumns.Select(c => c + " DATETIME NULL"))
                .Concat(new[] { "FIOPRICE", "FIOAMOUNT", "FSTOREURNUM", "FSTOREURNOM" }.Concat(GroupColumns(true)).Select(c => c + " DECIMAL(23,10) NOT NULL DEFAULT 0"));
            string table = ServiceHelper.GetService<IDBService>().CreateTemporaryTableName(Context);
            DBUtils.Execute(Context, string.Format("CREATE TABLE {0} ({1})", table, string.Join(",", columns)));
            return table;
        }

        /// <summary>The quantity, price and amount columns of the amount groups.</summary>
        protected static IEnumerable<string> GroupColumns(bool withPrices)
        {
            foreach (string g in AmountGroups)
            {
                foreach (string unit in new[] { "BASE", "STOCK", "SEC" })
                {
                    yield return "F" + unit + g + "QTY";
                    if (withPrices) yield return "F" + unit + g + "PRICE";
                }
                yield return "F" + g + "AMOUNT";
            }
        }

        /// <summary>Drops the page's tables (the page table, the detail table, the flex value tables),
        /// or with them all the report's work tables.</summary>
        protected void DropTmpTbl(bool onlyPageTables)
        {
            var tables = new List<string> { tmpRptTbl, tmpDetailRptTbl, tempAuxTableName, tempStockLocTableName };
            if (!onlyPageTables) tables.AddRange(new[] { tmpListTbl, tmpQcpTbl, tmpFullTbl });
            ServiceHelper.GetService<IDBService>().DeleteTemporaryTableName(Context, tables.Where(t => !string.IsNullOrEmpty(t)).ToArray());
            tmpRptTbl = tmpDetailRptTbl = tempAuxTableName = tempStockLocTableName = string.Empty;
        }

        /// <summary>The page table's columns of a row (the page's organisation and owner aside); with
        /// regexNull, a SELECT of them where an empty amount reads 0.</summary>
        protected virtual string GetRptFieldSql(bool regexNull = false)
        {
            return string.Join(",", RptValues.Select(v => v[0]).Concat(GroupColumns(true).Select(c => regexNull ? string.Format("COALESCE({0},0) AS {0}", c) : c)));
        }

        /// <summary>GetRptFieldSql's values in a row of the full table (T1): the receipts, issues and
        /// gains or losses as the bills have them, their counts as PY and PK; the rest is worked out later.</summary>
        protected virtual string GetRptValueSql()
        {
            var values = new Dictionary<string, string>();
            foreach (string g in new[] { "QC", "IN", "OUT", "YK" })
            {
                values["FBASE" + g + "QTY"] = "T1.FBASE" + g + "QTY";
                values["FBASE" + g + "PRICE"] = "T1.FBASE" + g + "PRICE";
                values["FSEC" + g + "QTY"] = "T1.FSEC" + g + "QTY";
            }
            values["FYKAMOUNT"] = "T1.FYKAMOUNT";
            foreach (string[] count in new[] { new[] { "PY", "STK_StockCountGain", "IN" }, new[] { "PK", "STK_StockCountLoss", "OUT" } })
            {
                string when = string.Format("CASE WHEN T1.FFORMID = '{0}' THEN T1.", count[1]);
                values["FBASE" + count[0] + "QTY"] = when + "FBASE" + count[2] + "QTY ELSE 0 END";
                values["FSEC" + count[0] + "QTY"] = when + "FSEC" + count[2] + "QTY ELSE 0 END";
                values["F" + count[0] + "AMOUNT"] = when + "FIOAMOUNT ELSE 0 END";
            }
            return string.Join(",", RptValues.Select(v => v[1]).Concat(GroupColumns(true).Select(c => values.ContainsKey(c) ? values[c] : "0")));
        }

        /// <summary>The page's rows of the full table into the page table with their names: the opening
        /// balances from the organisation's closing date to the begin date (or its stock on the closing
        /// date), and the bills; of the base data the user may see.</summary>
        protected void GetDetailDataSql(List<SqlObject> lstSql, List<BaseDataTempTable> baseDataTempTables, string formId)
        {
            var sql = new StringBuilder();
            sql.AppendFormat("INSERT INTO {0} (FGUID,{1},{2}) SELECT NEWID(),T1.FSTOCKORGID,TORG.FNUMBER,TORGL.FNAME,T1.FOWNERTYPEID,", tmpRptTbl, GetListPageFieldSql(), GetRptFieldSql());
            sql.AppendLine("CASE T1.FOWNERTYPEID WHEN 'BD_Supplier' THEN '供应商' WHEN 'BD_Customer' THEN '客户' ELSE '业务组织' END,T1.FOWNERID,TKW.FNUMBER,TKWL.FNAME,");
            sql.AppendLine(GetRptValueSql());
            sql.AppendFormat(" FROM {0} T1 ", tmpFullTbl);
            sql.AppendLine(@"INNER JOIN T_BD_MATERIAL TM ON T1.FMATERIALID = TM.FMATERIALID
                INNER JOIN T_BD_MATERIALBASE TMB ON T1.FMATERIALID = TMB.FMATERIALID
                LEFT JOIN T_BD_MATERIALSTOCK TMS ON T1.FMATERIALID = TMS.FMATERIALID
                LEFT JOIN T_BD_MATERIAL_L TML ON T1.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMB.FCATEGORYID = TMTL.FCATEGORYID AND TMTL.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_UNIT TUB ON TMB.FBASEUNITID = TUB.FUNITID
                LEFT JOIN T_BD_UNIT TUS ON TMS.FSTOREUNITID = TUS.FUNITID
                LEFT JOIN T_BD_UNIT TUA ON TMS.FAUXUNITID = TUA.FUNITID
                LEFT JOIN T_BD_UNIT_L TULB ON TMB.FBASEUNITID = TULB.FUNITID AND TULB.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_UNIT_L TULS ON TMS.FSTOREUNITID = TULS.FUNITID AND TULS.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_UNIT_L TULA ON TMS.FAUXUNITID = TULA.FUNITID AND TULA.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_CURRENCY TCU ON T1.FCURRID = TCU.FCURRENCYID
                LEFT JOIN T_BD_STOCK TBS ON T1.FSTOCKID = TBS.FSTOCKID
                LEFT JOIN T_BD_STOCK_L TBSL ON T1.FSTOCKID = TBSL.FSTOCKID AND TBSL.FLOCALEID = @LocaleId
                LEFT JOIN T_BD_STOCKSTATUS TBSS ON T1.FSTOCKSTATUSID = TBSS.FSTOCKSTATUSID
                LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON T1.FSTOCKSTATUSID = TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID = @LocaleId
                LEFT JOIN T_BAS_BILLTYPE_L TBTL ON T1.FBILLTYPE = TBTL.FBILLTYPEID AND TBTL.FLOCALEID = @LocaleId
                LEFT JOIN T_ENG_BOM TBM ON T1.FBOMID = TBM.FID
                LEFT JOIN T_ORG_ORGANIZATIONS TORG ON T1.FSTOCKORGID = TORG.FORGID
                LEFT JOIN T_ORG_ORGANIZATIONS_L TORGL ON T1.FSTOCKORGID = TORGL.FORGID AND TORGL.FLOCALEID = @LocaleId
                LEFT JOIN V_ITEMCLASS_OWNER TKW ON T1.FOWNERID = TKW.FITEMID
                LEFT JOIN V_ITEMCLASS_OWNER_L TKWL ON T1.FOWNERID = TKWL.FITEMID AND TKWL.FLOCALEID = @LocaleId
                LEFT JOIN V_ITEMCLASS_KEEPER TKP ON T1.FKEEPERID = TKP.FITEMID
                LEFT JOIN V_ITEMCLASS_KEEPER_L TKPL ON T1.FKEEPERID = TKPL.FITEMID AND TKPL.FLOCALEID = @LocaleId");
            sql.AppendLine(@" WHERE T1.FSTOCKORGID = @OrgId AND ((T1.FORDERBY = -200 AND T1.FFORMID IS NULL AND T1.FDATE >= @CloseDate AND T1.FDATE < @BeginDate)
                OR (T1.FORDERBY = -200 AND T1.FFORMID = 'STKINV' AND T1.FDATE = @CloseDate) OR T1.FORDERBY = 0)");
            var values = new List<SqlParam>
            {
                new SqlParam("@LocaleId", KDDbType.Int32, Context.UserLocale.LCID), new SqlParam("@OrgId", KDDbType.Int64, pagerParm.StockOrgId),
                new SqlParam("@CloseDate", KDDbType.DateTime, dctOrgDate[pagerParm.StockOrgId]), new SqlParam("@BeginDate", KDDbType.DateTime, beginDate),
            };
            if (isSplitPageByOwner)
            {
                sql.AppendLine(" AND T1.FOWNERTYPEID = @OwnerType AND T1.FOWNERID = @OwnerId");
                values.Add(new SqlParam("@OwnerType", KDDbType.String, pagerParm.OwnerType));
                values.Add(new SqlParam("@OwnerId", KDDbType.Int64, pagerParm.OwnerId));
            }
            IBDCommonService service = IxbeNo.BD.Contracts.ServiceFactory.GetService<IBDCommonService>(Context);
            sql.AppendLine(service.GetBaseDataIsolationSql(Context, "T_BAS_RptDataRuleConfig", formId, baseDataTempTables)
                .Replace("TOSU.FSupplierId", "T1.FOWNERID").Replace("TOCU.FCUSTID", "T1.FOWNERID"));
            lstSql.Add(new SqlObject(sql.ToString(), values));
        }

        /// <summary>The dimensions of the shown columns (the material's always) as a column list, and
        /// (sortSql) their order, each followed by a comma.</summary>
        protected string GetInvGroupFieldSql(IRptParams filter, ref string sortSql)
        {
            string groupExp = string.Empty;
            return GetInvGroupFieldSql(filter, ref sortSql, ref groupExp);
        }

        /// <summary>As above; groupExp: the dimensions' id columns.</summary>
        protected string GetInvGroupFieldSql(IRptParams filter, ref string sortSql, ref string groupExp)
        {
            var keys = filter.FilterParameter.ColumnInfo.Select(c => (c.Key ?? string.Empty).ToUpperInvariant())
                .Select(k => k == "FSTOCKLOC" || k == "FSTOCKPOSNUMBER" ? "FSTOCKLOCID" : k == "FAUXPROP" ? "FAUXPROPID" : k)
                .Concat(new[] { "FMATERIALID", "FSTOCKUNITID" }).Where(Dimensions.ContainsKey).Distinct().ToList();
            sortSql += string.Concat(keys.Select(k => Dimensions[k][1]).Where(s => s != null).Select(s => s + " ASC,"));
            groupExp = string.Join(",", keys);
            return string.Join(",", keys.Select(k => Dimensions[k][0]));
        }

        /// <summary>The advanced filter as a WHERE on the page table: its flex placeholders read the
        /// page table's R columns (the ids of the auxiliary property and the stock location).</summary>
        protected void SetMoreFilterFormat()
        {
            if (string.IsNullOrWhiteSpace(moreFilter))
            {
                moreFilterFormat = string.Empty;
                return;
            }
            string where = moreFilter.Replace("$$FAUXPROPID", tmpRptTbl + ".FAUXPROPIDR").Replace("$$FAuxPropId", tmpRptTbl + ".FAUXPROPIDR")
                .Replace("$$FSTOCKLOCID", tmpRptTbl + ".FSTOCKLOCIDR").Replace("$$FStockLocId", tmpRptTbl + ".FSTOCKLOCIDR");
            moreFilterFormat = string.Format(" WHERE ({0}) ", where);
        }

        /// <summary>The stock unit's quantities: the base quantity by the material's stock unit ratio
        /// (unconverted where it has none).</summary>
        protected new void GetUpdateStkQtySql(List<SqlObject> lstSql)
        {
            string sets = string.Join(",", new[] { "QC", "IN", "OUT", "YK", "PY", "PK" }.Select(g => string.Format(
                "FSTOCK{0}QTY = CASE WHEN FSTOREURNUM = 0 OR FSTOREURNOM = 0 THEN FBASE{0}QTY ELSE FBASE{0}QTY * FSTOREURNOM / FSTOREURNUM END", g)));
            lstSql.Add(new SqlObject(string.Format("UPDATE {0} SET {1} WHERE FORDERBY IN (-200,0)", tmpRptTbl, sets), new List<SqlParam>()));
        }

        /// <summary>The opening price (of the summary's rows, or the detail's opening rows) by its
        /// source: none for a zero-cost opening, else the average of the page organisation's opening
        /// balances of the material. Only where the user may see amounts.</summary>
        protected List<SqlObject> GetUpdateQcPriceSql(IRptParams filter, bool isDetail)
        {
            var lstSql = new List<SqlObject>();
            if (!canViewAmount) return lstSql;
            string rows = isDetail ? " WHERE FORDERBY = -100" : string.Empty;
            string price = qcSrcPrice == StockRptEnums.Enu_QcSrcPrice.零成本期初 ? "0" : string.Format(
                "COALESCE((SELECT SUM(F.FBASEQCPRICE * F.FBASEQCQTY) / SUM(F.FBASEQCQTY) FROM {0} F WHERE F.FORDERBY = -200 AND F.FSTOCKORGID = @OrgId AND F.FMATERIALID = {1}.FMATERIALID HAVING SUM(F.FBASEQCQTY) <> 0), 0)",
                tmpFullTbl, tmpRptTbl);
            lstSql.Add(new SqlObject(string.Format("UPDATE {0} SET FBASEQCPRICE = {1}{2}", tmpRptTbl, price, rows), new SqlParam("@OrgId", KDDbType.Int64, pagerParm.StockOrgId)));
            return lstSql;
        }

        /// <summary>The detail's opening amount, which the closing balances start from.</summary>
        protected void GetUpdteQcAmount(List<SqlObject> lstSql)
        {
            if (!canViewAmount) return;
            lstSql.Add(new SqlObject(string.Format("UPDATE {0} SET FQCAMOUNT = FBASEQCPRICE * FBASEQCQTY, FJCAMOUNT = FBASEQCPRICE * FBASEQCQTY, FACJCAMOUNT = FBASEQCPRICE * FBASEQCQTY WHERE FORDERBY = -100", tmpRptTbl), new List<SqlParam>()));
        }

        /// <summary>The detail's receipt, issue and count amounts: at the material's opening price when
        /// that is the source, else as the bills have them.</summary>
        protected void GetUpdateIoPriceSql(List<SqlObject> lstSql, IRptParams filter)
        {
            if (!canViewAmount) return;
            string sql = ioSrcPrice == StockRptEnums.Enu_IoSrcPrice.QCPrice
                ? @"UPDATE {0} SET FBASEINPRICE = {1}, FBASEOUTPRICE = {1}, FINAMOUNT = FBASEINQTY * {1}, FOUTAMOUNT = FBASEOUTQTY * {1},
                    FPYAMOUNT = FBASEPYQTY * {1}, FPKAMOUNT = FBASEPKQTY * {1} WHERE FORDERBY = 0"
                : @"UPDATE {0} SET FINAMOUNT = CASE WHEN FSTOCKIO = 'I' THEN FIOAMOUNT ELSE 0 END, FOUTAMOUNT = CASE WHEN FSTOCKIO = 'O' THEN FIOAMOUNT ELSE 0 END,
                    FBASEINPRICE = CASE WHEN FSTOCKIO = 'I' THEN FIOPRICE ELSE 0 END, FBASEOUTPRICE = CASE WHEN FSTOCKIO = 'O' THEN FIOPRICE ELSE 0 END WHERE FORDERBY = 0";
            string opening = string.Format("COALESCE((SELECT MAX(Q.FBASEQCPRICE) FROM {0} Q WHERE Q.FORDERBY = -100 AND Q.FMATERIALID = {0}.FMATERIALID), 0)", tmpRptTbl);
            lstSql.Add(new SqlObject(string.Format(sql, tmpRptTbl, opening), new List<SqlParam>()));
        }

        /// <summary>Each unit's price of the opening, receipts, issues, gain or loss and counts: their
        /// amount over the unit's quantity (0 without quantity).</summary>
        protected new void GetUpdateSql(List<SqlObject> lstSql)
        {
            var sets = from g in new[] { "QC", "IN", "OUT", "YK", "PY", "PK" }
                       from unit in new[] { "BASE", "STOCK", "SEC" }
                       select string.Format("F{0}{1}PRICE = CASE WHEN F{0}{1}QTY = 0 THEN 0 ELSE F{1}AMOUNT / F{0}{1}QTY END", unit, g);
            lstSql.Add(new SqlObject(string.Format("UPDATE {0} SET {1}", tmpRptTbl, string.Join(",", sets)), new List<SqlParam>()));
        }

        /// <summary>The page's values rounded as they are shown: quantities to their unit's precision,
        /// prices and amounts to the currency's.</summary>
        protected void GetPreFormatSql(List<SqlObject> lstSql)
        {
            var sets = new List<string> { "FIOPRICE = ROUND(FIOPRICE, FPRICEPRE)", "FIOAMOUNT = ROUND(FIOAMOUNT, FAMOUNTPRE)" };
            foreach (string g in AmountGroups)
            {
                foreach (string unit in new[] { "BASE", "STOCK", "SEC" })
                {
                    sets.Add(string.Format("F{0}{1}QTY = ROUND(F{0}{1}QTY, F{0}UNITPRE)", unit, g));
                    sets.Add(string.Format("F{0}{1}PRICE = ROUND(F{0}{1}PRICE, FPRICEPRE)", unit, g));
                }
                sets.Add(string.Format("F{0}AMOUNT = ROUND(F{0}AMOUNT, FAMOUNTPRE)", g));
            }
            lstSql.Add(new SqlObject(string.Format("UPDATE {0} SET {1}", tmpRptTbl, string.Join(",", sets)), new List<SqlParam>()));
        }

        /// <summary>The stock locations' flex fields (FFLEXNUMBER: the column of a location's flex
        /// values) with their names, and with their numbers.</summary>
        protected void GetAllFlexValues(Context ctx, ref Dictionary<string, string> names, ref Dictionary<string, string> numbers)
        {
            string sql = @"SELECT F.FFLEXNUMBER, F.FNUMBER, L.FNAME FROM T_BAS_FLEXVALUES F INNER JOIN T_BAS_FLEXVALUES_L L ON F.FID = L.FID AND L.FLOCALEID = @LocaleId
                WHERE F.FDOCUMENTSTATUS = 'C' AND F.FFLEXNUMBER <> ' ' ORDER BY F.FID";
            foreach (DynamicObject row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, new SqlParam("@LocaleId", KDDbType.Int32, ctx.UserLocale.LCID)))
            {
                names[Convert.ToString(row["FFLEXNUMBER"])] = Convert.ToString(row["FNAME"]);
                numbers[Convert.ToString(row["FFLEXNUMBER"])] = Convert.ToString(row["FNUMBER"]);
            }
        }
    }

    /// <summary>A page of the stock receipt and issue reports: a stock organisation, with an owner when
    /// the pages are split by owner.</summary>
    public class StockRptPager : DeptStockRptPager
    {
        public StockRptPager(long stockOrgId, string ownerType, long ownerId)
            : base(stockOrgId, ownerType, ownerId)
        {
        }

        public StockRptPager(long stockOrgId)
            : base(stockOrgId, string.Empty, 0)
        {
        }
    }
}
