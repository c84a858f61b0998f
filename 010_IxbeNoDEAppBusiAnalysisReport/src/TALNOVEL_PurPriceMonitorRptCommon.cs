/*
 * Supports the purchase price monitoring report: it registers price column precision, builds
 * header titles from the custom filter, checks a function permission and releases three temporary
 * tables. BuildRptTitle reads filter values through GetDataByKey, looks up the names of the chosen
 * purchasing organizations in the user's language, and formats ranges with GetTitleScrope. Its
 * source type title comes from SrcInfo, a static map built on first access that links each SrcType
 * to a label, a quantity field name and a table name, so SrcType must hold a mapped value first.
 * DropTmpTbl belongs after the temporary tables are no longer read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;


namespace IxbeNo.DE.App.BusiAnalysis.Report
{

    /// <summary>
    /// 采购价格监控表
    /// </summary>
    public class TALNOVEL_PurPriceMonitorRptCommon : SysReportBaseService
    {
        /// <summary>报表中间表名（即计算结果临时表名称，由报表基类的构造函数初始化）</summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>报表中间表名（用于统计报表进度，由报表基类的构造函数初始化）</summary>
        protected string tmpFullRptTbl = string.Empty;
        /// <summary>基础平均单价临时表</summary>
        protected string tmpRptPriceTbl = string.Empty;
        /// <summary>更多过滤脚本</summary> 
        protected string moreFilter = string.Empty;
        /// <summary>采购组织</summary>
        protected string purOrgId = string.Empty;
        /// <summary>库存组织集合（逗号分隔）</summary>
        protected string stkOrgIdCollect = string.Empty;
        /// <summary>能否查看金额，长沙项目用到此逻辑，默认总是可以显示金额</summary>
        protected bool canViewAmount = true;
        /// <summary>开始日期</summary>
        protected DateTime dtBeginDate;
        /// <summary>结束日期</summary>
        protected DateTime dtEndDate;

        /// <summary>来源类型静态成员</summary>
        private static Dictionary<SrcType, Tuple<string, string, string>> srcInfo;
        /// <summary>来源类型</summary>
        public SrcType SrcType { get; set; }
        /// <summary>来源类型静态成员</summary>
        public static Dictionary<SrcType, Tuple<string, string, string>> SrcInfo
        {
            get
            {
                // The map is built once, on first read, and then shared by every instance because
                // the field is static; it holds exactly two entries, InStock and POOrder.
                if (srcInfo == null)
                {
                    srcInfo = new Dictionary<SrcType, Tuple<string, string, string>>();
                    // Item1 is the localized label shown in the FSrcType title. Item2 and Item3
                    // carry the names FREALQTY and t_STK_InStock for receipts and FQTY and
                    // t_PUR_POOrder for orders, and only Item1 is read in this class.
                    srcInfo.Add(IxbeNo.DE.App.BusiAnalysis.Report.SrcType.InStock, new Tuple<string, string, string>(ResManager.LoadKDString("入库单", "016003000000234", SubSystemType.MF), "FREALQTY", "t_STK_InStock"));
                    srcInfo.Add(IxbeNo.DE.App.BusiAnalysis.Report.SrcType.POOrder, new Tuple<string, string, string>(ResManager.LoadKDString("采购订单", "016003000000235", SubSystemType.MF), "FQTY", "t_PUR_POOrder"));
                }
                return srcInfo;
            }
        }

        protected void SetDecimalControl()
        {
            //本期的保留小数位数
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            // All four price columns, FAVEPRICE and FNEWPRICE1 to FNEWPRICE3, take their decimal
            // places from FAmountDecimal. No quantity column is registered, and assigning the list
            // at the end replaces any earlier precision list.
            DecimalControlField decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal"; //采购价格精度
            decimalControlField.ByDecimalControlFieldName = "FAVEPRICE";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//最低最高价格精度
            decimalControlField.ByDecimalControlFieldName = "FNEWPRICE1";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//最近采购价格精度
            decimalControlField.ByDecimalControlFieldName = "FNEWPRICE2";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.DecimalControlFieldName = "FAmountDecimal";//最近入库价格精度
            decimalControlField.ByDecimalControlFieldName = "FNEWPRICE3";
            decimalControlFieldList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            this.ReportProperty.DecimalControlFieldList = decimalControlFieldList;
        }

        /// <summary>
        /// 处理标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles reportTitles = new ReportTitles();
            string stkOrg = string.Empty;
            StringBuilder orgNameSql = new StringBuilder();
            // Nothing is titled unless PurchaseOrgId is non-blank; otherwise the empty
            // ReportTitles is returned.
            if (GetDataByKey(customFilter, "PurchaseOrgId").Length > 0)
            {
                // The id text is split on commas, each piece is trimmed of spaces and single
                // quotes, and only pieces that parse as long are kept. For example, '1001',
                // '1002',x becomes 1001,1002 before it is placed in the IN list.
                string orgIds = string.Join(",", customFilter["PurchaseOrgId"].ToString().Split(',')
                    .Select(x => x.Trim().Trim('\''))
                    .Where(x => { long id; return long.TryParse(x, out id); }));
                orgNameSql.AppendLine("select FORGID,FNAME from T_ORG_Organizations_L");
                orgNameSql.AppendLine(string.Format("WHERE FORGID in ({0})", orgIds));//FOrgId
                // Filtering on the user's LCID returns names in the user's language; an
                // organization with no row for that locale is simply missing from the title.
                orgNameSql.AppendLine(string.Format("AND FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
                DataTable dt = DBUtils.ExecuteDataSet(this.Context, orgNameSql.ToString()).Tables[0];
                // Stays empty when no organization row is returned; the first name
                // seeds the string and the rest are appended with ";" as in "OrgA;OrgB".
                stkOrg = dt.Rows.Count > 0 ? dt.Rows[0]["FNAME"].ToString() : string.Empty;
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    stkOrg = string.Format("{0};{1}", stkOrg, dt.Rows[i]["FNAME"].ToString());

                }
                reportTitles.AddTitle("FOrgScope", stkOrg);
                // An unset begin or end date adds no title entry at all. A set value is parsed
                // with Convert.ToDateTime and shown as a short date in the current culture.
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "BeginDate")))
                {
                    reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "EndDate")))
                {
                    reportTitles.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "EndDate")).ToShortDateString());
                }

                reportTitles.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));

                // The material category shows only the begin category's Name rather than a range,
                // and is empty when no category is chosen.
                reportTitles.AddTitle("FMATTypeScope", GetDataByKey((DynamicObject)customFilter["BeginCategoryID"],"Name"));

                // Lot numbers use the same Number(Name) range format as materials.
                reportTitles.AddTitle("FLotNoScope", GetTitleScrope((DynamicObject)customFilter["BeginLotNo"], (DynamicObject)customFilter["EndLotNo"]));
                // The dictionary indexer throws KeyNotFoundException if SrcType holds any value
                // other than InStock or POOrder.
                reportTitles.AddTitle("FSrcType", SrcInfo[this.SrcType].Item1);
                int count = filter.FilterParameter.FilterRows.Count;
            }
            return reportTitles;
        }

        /// <summary>
        /// 根据取数名取值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null object, a null value and whitespace-only text all give string.Empty; any
            // other value is returned as its ToString text without trimming.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 报表页面过滤条件过滤范围显示
        /// </summary>
        /// <param name="from">起始</param>
        /// <param name="to">结束</param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string value = string.Empty;
            // Begin M01(Steel) and end M09(Bolt) give M01(Steel)--M09(Bolt). Only a begin gives
            // M01(Steel)--, only an end gives --M09(Bolt), and neither gives the localized 全部
            // text.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                value = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                value += "--";
                value += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                value = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                value += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                value = "--";
                value += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                value = Kingdee.BOS.Resource.ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.MF);
            }
            return value;
        }

        /// <summary>
        /// 是否能查看金额，需要调用ating接口验证
        /// 长沙项目需求
        /// </summary>
        /// <param name="fromId"></param>
        /// <returns></returns>
        protected bool IsCanViewAmount(string fromId)
        {
            // The permission service is taken from ServiceFactory and asked whether this.Context
            // passes a fixed function permission item on the business object whose Id is fromId.
            // It is closed before the Passed flag is returned.
            IPermissionService permissionService = Kingdee.BOS.Contracts.ServiceFactory.GetPermissionService(this.Context);
            var result = permissionService.FuncPermissionAuth(this.Context, new Kingdee.BOS.Core.Permission.BusinessObject() { Id = fromId }, "1ff7fbd3148440809820b8f039a228a9");
            ServiceFactory.CloseService(permissionService);
            return result.Passed;
        }

        /// <summary>
        /// 报表取数完成以后的回收临时表工作。
        /// </summary>
        protected void DropTmpTbl()
        {
            // tmpRptTbl, tmpFullRptTbl and tmpRptPriceTbl are each passed to
            // DeleteTemporaryTableName in a separate call, so call this only after the report has
            // finished reading those tables.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptTbl });
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpFullRptTbl });
            dbService.DeleteTemporaryTableName(this.Context, new string[] { tmpRptPriceTbl });

        }



    }
}
