/*
 * Builds a report that counts member cards by activation day, card type and card source, over
 * cards whose FDOCUMENTSTATUS is 'C'. BuilderReportSqlAndTempTable composes one dialect SELECT ...
 * INTO the caller's temp table. It appends conditions from BuildFilters (custom filter fields) and
 * getAdvancedWhere (generic filter string) after "where 1=1" on the already grouped rows, so both
 * filter on output column names. GetReportHeaders declares those output columns. GetReportTitles
 * echoes the chosen date range, and GetSummaryColumnInfo adds a sum of the card counts to the
 * summary row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;

namespace IxbeNo.DE.App.CRM.Report
{
    [Description("会员卡增长趋势分析服务端插件")]
    public class DE_CRM_GrowthTrendRpt : SysReportBaseService
    {
        public override void Initialize()
        {
            this.SetDecimalControl();
            base.Initialize();

            //报表类型
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员卡增长趋势分析", base.Context.UserLocale.LCID);
            // Tells the base service that BuilderReportSqlAndTempTable creates and fills the temp
            // table itself.
            this.IsCreateTempTableByPlugin = true;
            //需要动态列 时关闭此处
            this.ReportProperty.IsUIDesignerColumns = false;
            //分组汇总
            this.ReportProperty.IsGroupSummary = true;
            //简易账表
            this.ReportProperty.SimpleAllCols = false;

            // FID comes from newid() in the query, so keys are unique within a run but change
            // every run.
            this.ReportProperty.PrimaryKeyFieldName = "FID";
            //审计信息设置打开  （仅看到汇总数据）
            ReportProperty.IsDefaultOnlyDspSumAndDetailData = true;
        }

        /// <summary>
        /// 栏目标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            var header = new ReportHeader();
            // FCreateDate is the card's FACTIVEDATE converted to yyyy-mm-dd text (style 23), not
            // the record's creation time.
            header.AddChild("FCreateDate", new LocaleValue("开卡日期"));
            ListHeader field = header.AddChild();
            // Despite its name, FCARDNUMBER holds the count of cards in the group, not a card
            // number.
            field.AddChild("FCARDNUMBER", new LocaleValue(ResManager.LoadKDString("新增会员卡数量", "016024000000479", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            header.AddChild("FCardSource", new LocaleValue("会员卡来源"));
            header.AddChild("FCardTypeName", new LocaleValue("卡类型"));
            return header;
        }


        /// <summary>
        /// 创建临时表并写入数据
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //必须调用
            base.BuilderReportSqlAndTempTable(filter, tableName);

            // A user-chosen sort replaces the default FCreateDate order inside the inherited
            // KSQL_SEQ template.
            FilterParameter param = filter.FilterParameter;
             //排序
            string seq = string.Format(KSQL_SEQ, " FCreateDate ");

            //Sort
            if (param.SortString.Length > 0)
            {
                seq = string.Format(KSQL_SEQ, " " + param.SortString.ToString() + " ");
            }
             // Each card row maps FCardSource codes 0, 1 and 2 to the labels 'Cloud', 'Pos' and
             // '微信'; any other code becomes NULL. Rows are then counted per day, card type and
             // source. Example: three cards of one type from source 1 on one day yield one row
             // with FCARDNUMBER 3 and FCardSource 'Pos'. The filters in {2} and {3} act on the
             // grouped alias b.
             string sql = string.Format(@"/*dialect*/

                                    select * ,{0} into {1} from
                                    (
                                    select newid() FID,FCreateDate,FCardTypeName,FCardTypeId,count(1) FCARDNUMBER,2 FDecimal,FCardSource  from (
							                                    SELECT 
							                                    t.fguestid as FGuestId			--客户id
							                                    , t.FCardTypeId					--卡类别
                                                                ,t.FNUMBER as FCARDNUMBER  --会员卡号
							                                    , ad2.FDATAVALUE as FCardTypeName --卡类别名称
							                                    ,CONVERT(varchar(100), t.FACTIVEDATE, 23)  as FCreateDate				--创建时间
                                                                ,case FCardSource  when 0 then 'Cloud' when 1 then 'Pos' when 2 then '微信' end as FCardSource
							                                    FROM
							                                    (select * from T_CRM_GUESTCARD where 
							                                    FDOCUMENTSTATUS='C'  --审核状态
							                                    --and FFORBIDSTATUS <>'B' --
							                                    --AND FRPTLOSTSTATUS<>'B' --挂失
							                                    --and FFREEZESTATUS<>'B' --冻结
							                                     )T
							                                    LEFT JOIN T_CRM_GUEST G ON G.FID=T.FGUESTID
							                                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad on ad.FENTRYID=g.FLEVELID AND ad.FLOCALEID=2052
							                                    LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad2 on ad2.FENTRYID=t.FCARDTYPEID AND ad2.FLOCALEID=2052
                                    ) a group by FCreateDate,FCardTypeName,FCardTypeId,FCardSource	
                                    ) b	where 1=1  {2} {3} ", seq, tableName, BuildFilters(filter), getAdvancedWhere(filter));
            // Only the side effect matters: the SELECT ... INTO fills tableName.
            DBUtils.ExecuteDynamicObject(this.Context, sql);
        }


        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the field's text, or an empty string for a null object, a null or blank
            // field, or a failing lookup, so callers can test Length > 0 directly.
            string strdata = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    strdata = dy[key].ToString();
                }
            }
            catch
            {
                strdata = string.Empty;
            }
            return strdata;
        }


        /// <summary>
        /// 构建filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string BuildFilters(IRptParams filter)
        {
            string str = string.Empty;

            DynamicObject obj = filter.FilterParameter.CustomFilter;
            if (this.GetDataByKey(obj, "FBeginDate").Length > 0)
            {
                // FCreateDate is text, so the bound is formatted as invariant yyyy-MM-dd to make
                // the string comparison follow date order.
                str += string.Format(" AND FCreateDate >= '{0}'", Convert.ToDateTime(obj["FBeginDate"]).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            }

            if (this.GetDataByKey(obj, "FEndDate").Length > 0)
            {
                // DATEADD yields a datetime, so the text column is compared as a date. Using the
                // day after the end date includes the whole end date.
                str += string.Format(" AND FCreateDate < DATEADD(DAY,1,'{0}') ", obj["FEndDate"].ToString().Replace("'", "''"));
            }
            if (this.GetDataByKey(obj, "FCardType").Length > 0)
            {
                // FCardType holds a reference object, and its Id is matched against the grouped
                // FCardTypeId; the cast throws if the value is not a DynamicObject.
                str += string.Format(" AND b.FCardTypeId ='{0}' ", ((DynamicObject)obj["FCardType"])["Id"]);
            }

            if (this.GetDataByKey(obj, "FCardSource").Length > 0)
            {
                // "4" selects all three labelled sources, which also leaves out groups whose
                // source code had no label and is NULL.
                if (this.GetDataByKey(obj, "FCardSource") == "4")
                {
                    str += string.Format(" AND FCardSource in ('Cloud','Pos','微信') ");
                }
                else if (this.GetDataByKey(obj, "FCardSource") == "0")
                {
                    // Codes 0, 1 and 2 map to the same labels the SQL CASE assigns, because the
                    // filter runs on the labelled column.
                    str += string.Format(" AND FCardSource in ('Cloud') ");
                }
                else if (this.GetDataByKey(obj, "FCardSource") == "1")
                {
                    str += string.Format(" AND FCardSource in ('Pos') ");
                }
                else if (this.GetDataByKey(obj, "FCardSource") == "2")
                {
                    str += string.Format(" AND FCardSource in ('微信') ");
                }
                else
                {
                    // Any other value is compared, quotes doubled, directly with the label text in
                    // FCardSource.
                    str += string.Format(" AND b.FCardSource ='{0}' ", obj["FCardSource"].ToString().Replace("'", "''"));
                }

            }

            return str.ToString();
        }
 

        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            ReportTitles result = base.GetReportTitles(filter);
            DynamicObject obj = filter.FilterParameter.CustomFilter;
            if (obj != null)
            {
                if (result == null)
                    result = new ReportTitles();
                result.AddTitle("FBeginDate", this.GetDataByKey(obj, "FBeginDate").Length > 0 ? Convert.ToDateTime(this.GetDataByKey(obj, "FBeginDate")).ToShortDateString() : string.Empty);
                result.AddTitle("FEndDate", this.GetDataByKey(obj, "FEndDate").Length > 0 ? Convert.ToDateTime(this.GetDataByKey(obj, "FEndDate")).ToShortDateString() : string.Empty);
            }
            return result;
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            string result = "";
            result = filter.FilterParameter.FilterString.Trim();
            if (!string.IsNullOrEmpty(result))
            {
                // Prefixed with " and " because the text follows "where 1=1" and the BuildFilters
                // conditions in the query.
                result = " and " + result;
            }
            return result;
        }


        /// <summary>
        /// 汇总列
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Starts from the base service's summary list and appends a SUM on FCARDNUMBER, so the
            // summary row totals cards across all groups.
            List<SummaryField> lstSummaryCols = base.GetSummaryColumnInfo(filter);
            List<string> list = new List<string>
            {
                "FCARDNUMBER"
            };
            SummaryField item = null;
            foreach (string str in list)
            {
                item = new SummaryField(str, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                lstSummaryCols.Add(item);
            }
            return lstSummaryCols;
        }


        /// <summary>
        /// 设置数据精度
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();

            List<string> sKeys = new List<string> { "FCARDNUMBER", "FMEMBERSFROM", "FCardTypeName" };
            foreach (var key in sKeys)
            {
                decimalControlField = new DecimalControlField();
                decimalControlField.ByDecimalControlFieldName = key;
                decimalControlField.DecimalControlFieldName = "FDecimal";
                decimalControlFieldList.Add(decimalControlField);
            }
        }
    }
}
