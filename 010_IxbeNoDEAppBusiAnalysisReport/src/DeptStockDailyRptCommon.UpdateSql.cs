/*
 * Builds and runs the SQL steps that fill and finish the temporary table of the department daily
 * stock summary report: auxiliary-property names, unit conversion, opening-balance rows, unit
 * prices and extra filtering. Most methods do not run SQL themselves; they append statements to a
 * caller-supplied list of SqlObject, so the caller's execution order decides what each statement
 * sees. Rows in tmpRptTbl are told apart by FORDERBY: 0 for detail rows, -200 and -100 for the
 * rows GetQcInsertSql adds. GetUpdateAuxProp, TrunCateFullData, DropTmpTbl and IsCanViewAmount act
 * at once through DBUtils or platform services.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 部门进销存日汇总表 公共函数
    /// </summary>
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {
        /// <summary>
        /// 获取物料辅助属性名称
        /// </summary>
        protected void GetUpdateAuxProp()
        {
            // One builder is reused for three queries in turn, each cleared before reuse.
            var sbSql = new StringBuilder();

            // Only detail rows (FORDERBY=0) that carry an auxiliary property id above zero are
            // read, and each material/property pair is read once.
            sbSql.AppendLine(string.Format(" SELECT DISTINCT FMATERIALID,FAUXPROPID FROM {0} WHERE FORDERBY=0 AND FAUXPROPID>0 ", tmpRptTbl));
            var lstTmpAux = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());
            // On any empty result the method returns early, and dctMtrlAuxVal is left as it was.
            if (lstTmpAux == null || lstTmpAux.Count() == 0)
            {
                return;
            }

            List<long> lstAuxId = new List<long>();
            lstAuxId = lstTmpAux.Select(p => Convert.ToInt64(p["FAUXPROPID"])).ToList();

            sbSql.Clear();
            // The ids are joined as plain numbers, so 5 and 9 give IN(5,9).
            sbSql.AppendLine(string.Format(" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({0}) ", string.Join(",", lstAuxId)));
            var lstTmpAuxDetail = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());
            if (lstTmpAuxDetail == null || lstTmpAuxDetail.Count() == 0)
            {
                return;
            }
            // Gathers, across all detail rows, every distinct non-blank value held in a column
            // whose upper-cased name contains "FF" anywhere. These values are then used as
            // auxiliary value ids in the next query.
            List<string> lstTmpVal = new List<string>();
            foreach (var info in lstTmpAuxDetail)
            {
                foreach (var item in info.DynamicObjectType.Properties)
                {
                    // The name test uses ToUpperInvariant, so a column named "ff1" matches as well
                    // as "FF1".
                    if (item.Name.ToUpperInvariant().IndexOf("FF") >= 0 &&
                             info[item.Name] != null && !string.IsNullOrWhiteSpace(info[item.Name].ToString()) &&
                             !lstTmpVal.Contains(info[item.Name].ToString()))
                    {
                        lstTmpVal.Add(info[item.Name].ToString());
                    }
                }
            }

            sbSql.Clear();
            // Reads localized names of material auxiliary values whose FID is among the collected
            // values, joined from the value view to its language view by FENTRYID.
            sbSql.AppendLine(" SELECT DISTINCT MAV.FMATERIALID,MAVL.FNAME,MAV.FID ");
            sbSql.AppendLine(" FROM V_BD_MATERIALAUXPTYVALUE MAV ");
            sbSql.AppendLine(" INNER JOIN V_BD_MATERIALAUXPTYVALUE_L MAVL ON MAV.FENTRYID=MAVL.FENTRYID ");

            // Each value is quoted as a string literal, and any single quote in it is doubled so
            // it stays inside the literal.
            sbSql.AppendLine(string.Format(" AND MAV.FID IN('{0}') ", string.Join("','", lstTmpVal.Select(v => v.Replace("'", "''")))));
            // Only names in the current user's locale are returned, chosen by its LCID.
            sbSql.AppendLine(string.Format(" AND MAVL.FLOCALEID={0} ", Context.UserLocale.LCID.ToString()));
            var lstAuxInfo = DBUtils.ExecuteDynamicObject(Context, sbSql.ToString());
            if (lstAuxInfo == null || lstAuxInfo.Count() == 0)
            {
                return;
            }
            long materialId = 0;
            long auxpropId = 0;
            // For each material/property pair, the pair's own "FF" values are collected again from
            // its detail row, so only names for that pair's values are picked.
            foreach (var item in lstTmpAux)
            {
                materialId = Convert.ToInt64(item["FMATERIALID"]);
                auxpropId = Convert.ToInt64(item["FAUXPROPID"]);
                var dr = lstTmpAuxDetail.Where(p => Convert.ToInt64(p["FID"]) == auxpropId).FirstOrDefault();
                var lstTmpFlex = new List<string>();
                foreach (var property in dr.DynamicObjectType.Properties)
                {
                    if (property.Name.ToUpperInvariant().IndexOf("FF") >= 0 &&
                          dr[property.Name] != null && !string.IsNullOrWhiteSpace(dr[property.Name].ToString()) &&
                          !lstTmpFlex.Contains(dr[property.Name].ToString()))
                    {
                        lstTmpFlex.Add(dr[property.Name].ToString());
                    }
                }
                // A name is kept only if its material matches and its FID, as text, is among this
                // pair's values. Matching names are joined with ";", for example "Red;XL".
                var names = lstAuxInfo.Where(p => Convert.ToInt64(p["FMATERIALID"]) == materialId && lstTmpFlex.Contains(p["FID"].ToString()))
                    .Select(p => p["FNAME"].ToString());
                // The key is the material id's text followed by the property id's text, so
                // material 12 with property 345 gives "12345". When a key already exists, the
                // first value stays.
                if (!dctMtrlAuxVal.ContainsKey(materialId.ToString() + auxpropId.ToString()))
                {
                    dctMtrlAuxVal.Add(materialId.ToString() + auxpropId.ToString(), string.Join(";", names.ToList()));
                }
            }
        }

        /// <summary>
        /// 更新库存量
        /// </summary>
        protected void GetUpdateStkQtySql(List<SqlObject> lstSql)
        {
            // Fills each stock-unit quantity from its base-unit quantity in the same row, for
            // detail rows and -200 rows. This must run after the FBASE* columns are filled.
            var sbSql = new StringBuilder();
            // The SET list and the SELECT list are matched by position, so a column added to one
            // must be added to the other at the same place.
            sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ",tmpRptTbl));
            sbSql.AppendLine(" FSTOCKZBRKQTY,");
            sbSql.AppendLine(" FSTOCKMDSHQTY,");
            sbSql.AppendLine(" FSTOCKQTRKQTY,");
            sbSql.AppendLine(" FSTOCKPYRKQTY,");
            sbSql.AppendLine(" FSTOCKZZCXINQTY,");
            sbSql.AppendLine(" FSTOCKDBRKQTY,");
            sbSql.AppendLine(" FSTOCKZBTHQTY,");
            sbSql.AppendLine(" FSTOCKMDTHQTY,");
            sbSql.AppendLine(" FSTOCKQTCKQTY,");
            sbSql.AppendLine(" FSTOCKPKSHQTY,");
            sbSql.AppendLine(" FSTOCKZZCXOUTQTY,");
            sbSql.AppendLine(" FSTOCKDBCKQTY,");
            sbSql.AppendLine(" FSTOCKBSCKQTY,");
            sbSql.AppendLine(" FSTOCKCLHYQTY,");

            // AppendLine ends this SQL line comment at the newline, so the column name on the next
            // line is still part of the statement.
            sbSql.AppendLine(" --新加单据");
            sbSql.AppendLine(" FSTOCKJDSCRKQTY,");
            sbSql.AppendLine(" FSTOCKJDSCTLQTY,");
            sbSql.AppendLine(" FSTOCKZJDBQTY,");
            sbSql.AppendLine(" FSTOCKSCBLQTY,");
            sbSql.AppendLine(" FSTOCKSCRKQTY,");
            sbSql.AppendLine(" FSTOCKSCLLQTY,");
            sbSql.AppendLine(" FSTOCKSCTLQTY,");
            sbSql.AppendLine(" FSTOCKSLDQTY,");
            sbSql.AppendLine(" FSTOCKXSCKQTY,");
            sbSql.AppendLine(" FSTOCKXSTKQTY,");
            sbSql.AppendLine(" FSTOCKPHTZQTY,");
            sbSql.AppendLine(" FSTOCKSTJGQTY,");
            sbSql.AppendLine(" FSTOCKWWBLQTY,");
            sbSql.AppendLine(" FSTOCKWWLLQTY,");
            sbSql.AppendLine(" FSTOCKWWTLQTY,");

            sbSql.AppendLine(" FSTOCKHJQTY");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" = ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" SELECT ");
            // Base quantity times FSTOREURNUM/FSTOREURNOM; with base 12, numerator 1 and
            // denominator 6, the result is 12*(1/6)=2. If either factor is 0, the base quantity is
            // copied unchanged, so no division by zero occurs.
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEZBRKQTY ELSE T0.FBASEZBRKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEMDSHQTY ELSE T0.FBASEMDSHQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEQTRKQTY ELSE T0.FBASEQTRKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEPYRKQTY ELSE T0.FBASEPYRKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEZZCXINQTY ELSE T0.FBASEZZCXINQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEDBRKQTY ELSE T0.FBASEDBRKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEZBTHQTY ELSE T0.FBASEZBTHQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEMDTHQTY ELSE T0.FBASEMDTHQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEQTCKQTY ELSE T0.FBASEQTCKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEPKSHQTY ELSE T0.FBASEPKSHQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEZZCXOUTQTY ELSE T0.FBASEZZCXOUTQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEDBCKQTY ELSE T0.FBASEDBCKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEBSCKQTY ELSE T0.FBASEBSCKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASECLHYQTY ELSE T0.FBASECLHYQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");

            sbSql.AppendLine(" --新加单据");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEJDSCRKQTY ELSE T0.FBASEJDSCRKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEJDSCTLQTY ELSE T0.FBASEJDSCTLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEZJDBQTY ELSE T0.FBASEZJDBQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASESCBLQTY ELSE T0.FBASESCBLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASESCRKQTY ELSE T0.FBASESCRKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASESCLLQTY ELSE T0.FBASESCLLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASESCTLQTY ELSE T0.FBASESCTLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASESLDQTY ELSE T0.FBASESLDQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEXSCKQTY ELSE T0.FBASEXSCKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEXSTKQTY ELSE T0.FBASEXSTKQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEPHTZQTY ELSE T0.FBASEPHTZQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASESTJGQTY ELSE T0.FBASESTJGQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEWWBLQTY ELSE T0.FBASEWWBLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEWWLLQTY ELSE T0.FBASEWWLLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEWWTLQTY ELSE T0.FBASEWWTLQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END,");

            // The last expression has no trailing comma, to close the list before the parenthesis.
            sbSql.AppendLine(" CASE WHEN T0.FSTOREURNUM=0 OR T0.FSTOREURNOM=0 THEN T0.FBASEHJQTY ELSE T0.FBASEHJQTY*(T0.FSTOREURNUM/T0.FSTOREURNOM) END");
            sbSql.AppendLine(" ) ");
            // Rows with FORDERBY -100 are left out, so they keep the values they were inserted
            // with.
            sbSql.AppendLine(" WHERE T0.FORDERBY IN(-200,0) ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Virtual so a derived report can replace the extra delete step.
        /// </summary>
        protected virtual void GetMoreDeleteSql(List<SqlObject> lstSql)
        {
            var sbSql = new StringBuilder();
            // moreFilter is placed into the statement as raw SQL. Detail and -200 rows that do not
            // match it are deleted. When it is empty, no statement is added.
            if (moreFilter.Length > 0)
            {
                sbSql.AppendLine(string.Format(" DELETE FROM {0} WHERE (FORDERBY IN(-200,0)) AND NOT({1}) ", tmpRptTbl, moreFilter));
            }
            if (sbSql.Length > 0)
            {
                lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            }
        }

        /// <summary>
        /// Shared target column list for both inserts in GetQcInsertSql. Its order must match,
        /// position by position, the SELECT lists there.
        /// </summary>
        protected string GetQcFieldSql()
        {
            var sbSql = new StringBuilder();
            sbSql.AppendLine(" FGUID,FORDERBY,FBASEUNITPRE,FSTOCKUNITPRE,FSECUNITPRE,FPRICEPRE,FAMOUNTPRE, ");
            sbSql.AppendLine(" FMATERIALNUMBER,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FBASEUNITNAME,FSTOCKUNITNAME,FSECUNITNAME, ");
            sbSql.AppendLine(" FSTOCKID,FSTOCKNO,FSTOCKNAME, FDEPTID, FDEPTNO, FDEPTNAME, ");
            sbSql.AppendLine(" FBASEQCQTY,FSTOCKQCQTY,FSECQCQTY, ");
            sbSql.AppendLine(" FBASEJCQTY,FSTOCKJCQTY,FSECJCQTY ");
            return sbSql.ToString();
        }
        /// <summary>
        /// 期初数据
        /// </summary>
        protected void GetQcInsertSql(List<SqlObject> lstSql)
        {
            // Adds one -200 row per distinct material, lot, unit-name, stock and department group
            // in tmpRptTbl. Its opening and closing quantities start at 0, and precision columns
            // take the group's maximum.
            var sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" INSERT INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(GetQcFieldSql());
            sbSql.AppendLine(" ) ");

            sbSql.AppendLine(" SELECT ");
            // NEWID() gives each inserted row its own FGUID.
            sbSql.AppendLine(" NEWID() AS FGUID, -200 AS FORDERBY, ");
            sbSql.AppendLine(" MAX(FBASEUNITPRE) AS FBASEUNITPRE, ");
            sbSql.AppendLine(" MAX(FSTOCKUNITPRE) AS FSTOCKUNITPRE, ");
            sbSql.AppendLine(" MAX(FSECUNITPRE) AS FSECUNITPRE, ");
            sbSql.AppendLine(" MAX(FPRICEPRE) AS FPRICEPRE, ");
            sbSql.AppendLine(" MAX(FAMOUNTPRE) AS FAMOUNTPRE, ");
            // FMATERIALNO is selected twice: the first copy fills FMATERIALNUMBER and the second
            // fills FMATERIALNO.
            sbSql.AppendLine(" FMATERIALNO,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FBASEUNITNAME,FSTOCKUNITNAME,FSECUNITNAME, ");
            sbSql.AppendLine(" FSTOCKID,FSTOCKNO,FSTOCKNAME, FDEPTID, FDEPTNO, FDEPTNAME, ");
            sbSql.AppendLine(" 0 AS FBASEQCQTY,0 AS FSTOCKQCQTY,0 AS FSECQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEJCQTY,0 AS FSTOCKJCQTY,0 AS FSECJCQTY ");
            // The source is the whole table, with no FORDERBY filter, so detail rows and any rows
            // already there all feed the groups.
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            sbSql.AppendLine(" GROUP BY FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALID,FAUXPROPID,FLOTNO ");
            sbSql.AppendLine(" ,FBASEUNITNAME,FSTOCKUNITNAME,FSECUNITNAME, ");
            sbSql.AppendLine(" FSTOCKID,FSTOCKNO,FSTOCKNAME, FDEPTID, FDEPTNO, FDEPTNAME");

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));


            // The second insert must run after the first, because it reads the -200 rows the first
            // one creates.
            sbSql.Clear();
            sbSql.AppendLine(string.Format(" INSERT INTO {0}( ", tmpRptTbl));
            sbSql.AppendLine(GetQcFieldSql());
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" SELECT ");
            // Adds -100 rows that total the opening quantities of the -200 rows in each group.
            sbSql.AppendLine(" NEWID() AS FGUID,-100 AS FORDERBY, ");
            sbSql.AppendLine(" MAX(FBASEUNITPRE) AS FBASEUNITPRE, ");
            sbSql.AppendLine(" MAX(FSTOCKUNITPRE) AS FSTOCKUNITPRE, ");
            sbSql.AppendLine(" MAX(FSECUNITPRE) AS FSECUNITPRE, ");
            sbSql.AppendLine(" MAX(FPRICEPRE) AS FPRICEPRE, ");
            sbSql.AppendLine(" MAX(FAMOUNTPRE) AS FAMOUNTPRE, ");
            // FMATERIALID is not a grouping column here. MIN picks one id when rows with the same
            // material number, name and model have different ids.
            sbSql.AppendLine(" FMATERIALNO,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,MIN(FMATERIALID) as FMATERIALID,FAUXPROPID,FLOTNO, ");
            sbSql.AppendLine(" FBASEUNITNAME,FSTOCKUNITNAME,FSECUNITNAME, ");
            sbSql.AppendLine(" FSTOCKID,FSTOCKNO,FSTOCKNAME, FDEPTID, FDEPTNO, FDEPTNAME, ");
            sbSql.AppendLine(" SUM(FBASEQCQTY) AS FBASEQCQTY,SUM(FSTOCKQCQTY) AS FSTOCKQCQTY,SUM(FSECQCQTY) AS FSECQCQTY, ");
            sbSql.AppendLine(" 0 AS FBASEJCQTY,0 AS FSTOCKJCQTY,0 AS FSECJCQTY  ");
            sbSql.AppendLine(string.Format(" FROM {0} ", tmpRptTbl));
            sbSql.AppendLine(" WHERE FORDERBY=-200 ");
            // The GROUP BY lists the same columns as the first insert except FMATERIALID, in a
            // different order; order does not change the grouping.
            sbSql.AppendLine(" GROUP BY FMATERIALNO,FMATERIALNAME,FSECUNITNAME,");
            sbSql.AppendLine(" FSTOCKID,FSTOCKNO,FSTOCKNAME, FDEPTID, FDEPTNO, FDEPTNAME,");
            sbSql.AppendLine(" FMATERIALMODEL,FAUXPROPID,FLOTNO ");
            sbSql.AppendLine(" ,FBASEUNITNAME,FSTOCKUNITNAME ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// Sets unit prices as amount divided by quantity, in the stock unit and in the secondary
        /// unit, for opening, inbound and outbound figures.
        /// </summary>
        protected void GetUpdateSql(List<SqlObject> lstSql)
        {
            var sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(" UPDATE {0} AS T0 SET( ",tmpRptTbl));
            sbSql.AppendLine(" FSTOCKQCPRICE, ");
            sbSql.AppendLine(" FSECQCPRICE, ");
            sbSql.AppendLine(" FSTOCKINPRICE, ");
            sbSql.AppendLine(" FSECINPRICE, ");
            sbSql.AppendLine(" FSTOCKOUTPRICE, ");
            sbSql.AppendLine(" FSECOUTPRICE ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" = ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" SELECT ");
            // A null or zero quantity gives a price of 0 instead of a division error. For example,
            // amount 100 with quantity 4 gives 25.
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSTOCKQCQTY,0)=0 THEN 0 ELSE T0.FQCAMOUNT/T0.FSTOCKQCQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSECQCQTY,0)=0 THEN 0 ELSE T0.FQCAMOUNT/T0.FSECQCQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSTOCKINQTY,0)=0 THEN 0 ELSE T0.FINAMOUNT/T0.FSTOCKINQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSECINQTY,0)=0 THEN 0 ELSE T0.FINAMOUNT/T0.FSECINQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSTOCKOUTQTY,0)=0 THEN 0 ELSE T0.FOUTAMOUNT/T0.FSTOCKOUTQTY END, ");
            sbSql.AppendLine(" CASE WHEN ISNULL(T0.FSECOUTQTY,0)=0 THEN 0 ELSE T0.FOUTAMOUNT/T0.FSECOUTQTY END ");
            sbSql.AppendLine(" ) ");
            // Applies to -100 and detail rows only; -200 rows keep their prices as they are.
            sbSql.AppendLine(" WHERE T0.FORDERBY IN(-100,0) ");
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));

        }
        /// <summary>
        /// 切出排除的期初数据
        /// </summary>
        protected void TrunCateFullData()
        {
            // Runs at once instead of appending to a caller's list, so tmpFullTbl is empty as soon
            // as this returns.
            var lstSql = new List<SqlObject>();

            var strSql = string.Format(" TRUNCATE TABLE {0} ", this.tmpFullTbl);
            lstSql.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(Context, lstSql);
        }

        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Passes all four temporary table names to the platform DB service in one call. After
            // this, none of them should be used again in this report run.
            IDBService dBService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dBService.DeleteTemporaryTableName(Context, new string[] { this.tmpListTbl, this.tmpQcpTbl, this.tmpRptTbl, this.tmpFullTbl });
        }

        /// <summary>
        /// Returns whether the current user passes the check for one fixed function permission item
        /// on the business object whose id is fromId.
        /// </summary>
        protected bool IsCanViewAmount(string fromId)
        {
            IPermissionService permissionService = ServiceFactory.GetPermissionService(Context);
            var ret = permissionService.FuncPermissionAuth(Context, new BusinessObject() { Id = fromId }, "1ff7fbd3148440809820b8f039a228a9");
            // The permission service is closed before the result is returned, so it is not held
            // open after the check.
            ServiceFactory.CloseService(permissionService);
            return ret.Passed;
        }
    }
}
