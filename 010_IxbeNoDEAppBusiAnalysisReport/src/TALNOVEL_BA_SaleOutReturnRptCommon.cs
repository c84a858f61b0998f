/*
 * Base service for a sales-out and return report that holds the state shared with derived report
 * code: three temp table names, an extra filter string, sale and stock organization id text, an
 * amount-view flag and the query date range. It sets decimal precision for the outgoing and
 * incoming quantity, price and amount columns, and builds report titles from the custom filter.
 * BuildRptTitle reads dtBeginDate and dtEndDate, so those fields must be assigned before titles
 * are built. DropTmpTbl releases whichever names the three temp table fields hold at that moment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Permission;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class TALNOVEL_BA_SaleOutReturnRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Temp table names; all three are passed to DropTmpTbl for deletion, so they should hold
        /// the names actually created for the current query.
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        protected string tmpFullRptTbl = string.Empty;
        protected string tmpRptGbTbl = string.Empty;
        protected string moreFilter = string.Empty;

        protected string SaleOrgId = string.Empty;
        protected string stkOrgIdCollect = string.Empty;
        /// <summary>
        /// Defaults to true; IsCanViewAmount gives the permission result that can be stored here.
        /// </summary>
        protected bool canViewAmount = true;
        /// <summary>
        /// Read by BuildRptTitle when the BeginDate or EndDate filter value is present, so it must
        /// already hold the parsed date.
        /// </summary>
        protected DateTime dtBeginDate;
        protected DateTime dtEndDate;

        /// <summary>
        /// 设置小数位参数
        /// </summary>
        protected void SetDecimalControl()
        {
            // Each entry links a report column to the field that carries its decimal-digit count:
            // quantity columns use FQtyDecimal, and price and amount columns use FAmountDecimal,
            // for fourteen columns in total.
            List<DecimalControlField> listFld = new List<DecimalControlField>();
            DecimalControlField dcf;

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FBASICOUTQTY";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FSTOREOUTQTY";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FAUXOUTQTY";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FBASICOUTPRICE";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FSTOREOUTPRICE";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FAUXOUTPRICE";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FOUTAMOUNT";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FBASICINQTY";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FSTOREINQTY";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FQtyDecimal";
            dcf.ByDecimalControlFieldName = "FAUXINQTY";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FBASICINPRICE";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FSTOREINPRICE";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FAUXINPRICE";
            listFld.Add(dcf);

            dcf = new DecimalControlField();
            dcf.DecimalControlFieldName = "FAmountDecimal";
            dcf.ByDecimalControlFieldName = "FINAMOUNT";
            listFld.Add(dcf);

            dcf = new DecimalControlField();

            // Assigns a new list, replacing any decimal control fields set earlier on the report
            // property.
            this.ReportProperty.DecimalControlFieldList = listFld;
        }

        /// <summary>
        /// 报表标题构建
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            string strDate = string.Empty;
            StringBuilder builder = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            string strOrgName = string.Empty;
            // 销售组织
            if (this.GetDataByKey(customFilter, "SaleOrgId").Length > 0)
            {
                // Keeps only comma-separated tokens that parse as long integers, so "101, 102,,x"
                // becomes "101,102" before it is put into the IN clause.
                string orgIds = string.Join(",", customFilter["SaleOrgId"].ToString()
                    .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => { long id; return long.TryParse(x.Trim(), out id) ? id.ToString() : null; })
                    .Where(x => x != null));
                // If every token was dropped, "0" keeps the IN clause valid and simply matches no
                // organization.
                if (orgIds.Length == 0)
                {
                    orgIds = "0";
                }
                builder.AppendLine("select FORGID,FNAME from T_ORG_Organizations_L");
                builder.AppendLine(string.Format("WHERE FORGID in ({0})", orgIds));
                // The locale filter returns only names stored in the current user's language, so
                // an organization with no name in that language adds nothing to the title.
                builder.AppendLine(string.Format("AND FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
                DataTable dtStkOrg = DBUtils.ExecuteDataSet(this.Context, builder.ToString()).Tables[0];
                if (dtStkOrg.Rows.Count > 0)
                {
                    strOrgName = dtStkOrg.Rows[0]["FNAME"].ToString();
                }

                // Joins all found names with semicolons, e.g. rows "North" and "South" give
                // "North;South"; row order is whatever the query returns.
                for (int i = 1; i < dtStkOrg.Rows.Count; i++)
                {
                    strOrgName = string.Format("{0};{1}", strOrgName, dtStkOrg.Rows[i]["FNAME"].ToString());
                }
                reportTitles.AddTitle("FOrgScope", strOrgName);

                // 日期
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "BeginDate")))
                {
                    // The date text comes from the dtBeginDate and dtEndDate fields, not from the
                    // filter values. Begin only gives "begin", end only gives "~end", and both
                    // give "begin~end".
                    strDate = dtBeginDate.ToShortDateString();
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "EndDate")))
                {
                    strDate = string.Format("{0}~{1}", strDate, dtEndDate.ToShortDateString());
                }
                reportTitles.AddTitle("FDateScope", strDate);

                // 物料
                reportTitles.AddTitle("FMaterialScope", GetTitleScrope(customFilter["BeginMaterialId"] as DynamicObject,
                    customFilter["EndMaterialId"] as DynamicObject));

                // 物料分类
                reportTitles.AddTitle("FCategoryScope", GetTitleScrope(customFilter["BeginCategoryID"] as DynamicObject,
                    customFilter["EndCategoryID"] as DynamicObject));
            }

            return reportTitles;
        }

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value as text only when the object, the value and its trimmed text are
            // all present; any other case gives an empty string, so callers can test Length.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取两个单据界面过滤器的值，产生范围式样区间
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string strRet = string.Empty;
            // A bound counts as set when its Number is non-empty. Both set gives
            // "A01(Bolt)--A09(Nut)", only the start gives "A01(Bolt)--", and only the end gives
            // "--A09(Nut)".
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                strRet = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strRet += "--";
                strRet += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                strRet = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                strRet += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                strRet = "--";
                strRet += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // With neither bound set, the title shows the localized "all" text from the report
                // resource strings.
                strRet = Kingdee.BOS.Resource.ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.REPORT);
            }
            return strRet;
        }

        /// <summary>
        /// 判断当前用户是否有查看销售金额的权限
        /// </summary>
        /// <param name="fromId"></param>
        /// <returns></returns>
        protected bool IsCanViewAmount(string fromId)
        {
            // Asks the permission service whether the current user passes the function permission
            // given by the fixed id on the business object whose form id is fromId.
            IPermissionService permissionService = ServiceFactory.GetPermissionService(Context);
            var result = permissionService.FuncPermissionAuth(Context, new BusinessObject()
            {
                Id = fromId
            }, "1ff7fbd3148440809820b8f039a228a9"/*销售金额单价查看权限 */);

            // The service is closed before the result is returned.
            ServiceFactory.CloseService(permissionService);
            return result.Passed;
        }

        protected void DropTmpTbl()
        {
            // Each temp table name is deleted in its own call.
            var dbService = ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpFullRptTbl });
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptGbTbl });
        }

        /// <summary>
        /// Overridable hook for reading filter values. It acts only on a first query, not a
        /// refresh, whose custom parameters hold more than one entry including ParentReportFilter.
        /// </summary>
        protected virtual void SetFilter(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            if (!filter.IsRefresh && filter.CustomParams.Count() > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                // The cast expects that entry to be a FilterParameter; any other type would throw
                // here.
                DynamicObject parentFilter = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }
        }
    }
}
