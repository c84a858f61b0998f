using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.App.BusiAnalysis.Report.StockDetail;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {
        /// <summary>
        /// 报表取数单据集合
        /// </summary>
        protected List<AbstractStockDetailGetData> lstRptBill = new List<AbstractStockDetailGetData>();
        /// <summary>
        /// 临时中间表名称
        /// </summary>
        protected string tmpRptTbl = string.Empty;
        /// <summary>
        /// 临时中间表名称
        /// </summary>
        protected string tmpListTbl = string.Empty;
        /// <summary>
        /// 预估值临时表
        /// </summary>
        protected string tmpQcpTbl = string.Empty;
        /// <summary>
        /// 临时中间列表表名称
        /// </summary>
        protected string tmpFullTbl = string.Empty;
        /// <summary>
        /// 附加过滤条件
        /// </summary>
        protected string moreFilter = string.Empty;
        /// <summary>
        /// 业务组织ID
        /// </summary>
        protected string stockOrgId = string.Empty;
        /// <summary>
        /// 库存组织ID集合
        /// </summary>
        protected string stkOrgIdCollect = string.Empty;
        /// <summary>
        /// 成本估价来源，期初加权平均价，最新入库价，最新出库价
        /// </summary>
        protected DeptStockRptEnums.Enu_QcSrcPrice qcSrcPrice = DeptStockRptEnums.Enu_QcSrcPrice.KdQcAvgPrice;
        /// <summary>
        /// 出入库成本估价来源
        /// </summary>
        protected DeptStockRptEnums.Enu_IoSrcPrice ioSrcPrice = DeptStockRptEnums.Enu_IoSrcPrice.KdStkBillPrice;
        /// <summary>
        /// 是否查看金额列
        /// </summary>
        protected bool canViewAmount = true;
        /// <summary>
        /// 父级过滤条件
        /// </summary>
        protected string parentFilter = string.Empty;
        /// <summary>
        /// 辅助属性值
        /// </summary>
        protected Dictionary<string, string> dctMtrlAuxVal = new Dictionary<string, string>();
        /// <summary>
        /// 辅助属性
        /// </summary>
        protected Dictionary<long, DynamicObject> auxPropDatas = new Dictionary<long, DynamicObject>();
        /// <summary>
        /// 输入组织计算时间
        /// </summary>
        protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();
        /// <summary>
        /// 输入组织关账状态
        /// </summary>
        protected Dictionary<long, bool> dctOrgClosed = new Dictionary<long, bool>();
#if LEFT_OUT_DUPLICATE
        protected Dictionary<string, string> auxPropValues;
        protected FormMetadata flexMetadata;
        protected IViewService iserver;
#endif

        /// <summary>
        /// 获取单据组织数据
        /// </summary>
        /// <param name="filter"></param>
        protected void GetOrgDate(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT FORGID,MAX(FCLOSEDATE) AS FCLOSEDATE ");
            sb.AppendLine(" FROM T_STK_CLOSEPROFILE ");
            // Only closings strictly before the report begin date count, so a period closed on the
            // begin date itself is not used as the starting point.
            sb.AppendLine(string.Format(" WHERE FORGID IN ({0}) AND FCATEGORY = 'STK' AND FCLOSEDATE<{1} ",
                stkOrgIdCollect, GetKsqlDatetime(Convert.ToDateTime(customFilter["BeginDate"]))));
            sb.AppendLine(" GROUP BY FORGID ");

            // Both maps are rebuilt on every call, so values from an earlier query never carry
            // over into this one.
            dctOrgDate = new Dictionary<long, DateTime>();
            dctOrgClosed = new Dictionary<long, bool>();
            DynamicObjectCollection dycCloseDate = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sb.ToString());
            if (dycCloseDate != null && dycCloseDate.Count() > 0)
            {
                foreach (DynamicObject item in dycCloseDate)
                {
                    long orgid = Convert.ToInt64(item["FORGID"]);
                    if (!dctOrgDate.ContainsKey(orgid))
                    {
                        // 启用日期
                        DateTime dtLimit = Kingdee.BOS.KDTimeZone.MinSystemDateTime;
                        // Because of the GROUP BY, each organisation appears at most once here. A
                        // null close date falls back to the stock start date and does not mark the
                        // organisation as closed.
                        if (item["FCLOSEDATE"] == null || string.IsNullOrWhiteSpace(item["FCLOSEDATE"].ToString()))
                        {
                            dtLimit = GetStkBeginDate(orgid);
                        }
                        else
                        {
                            // The day after the last closing is where the calculation starts. For
                            // example, a close date of 2023-03-31 gives 2023-04-01.
                            dtLimit = Convert.ToDateTime(item["FCLOSEDATE"]).AddDays(1);
                            // Only organisations that have a real close date are entered in
                            // dctOrgClosed. Callers must treat a missing key as not closed.
                            dctOrgClosed.Add(orgid, true);
                        }
                        dctOrgDate.Add(orgid, dtLimit);
                    }
                }
            }
            //核算时间
            List<string> lstorgIds = stkOrgIdCollect.Split(',').ToList();
            foreach (string fid in lstorgIds)
            {
                // Organisations with no closing record before the begin date start from their
                // stock start date.
                if (!dctOrgDate.ContainsKey(Convert.ToInt64(fid)))
                {
                    // If the stock start date is not available, this falls back to
                    // KDTimeZone.MinSystemDateTime.
                    DateTime dtLimit = GetStkBeginDate(Convert.ToInt64(fid));
                    dctOrgDate.Add(Convert.ToInt64(fid), dtLimit);
                }
            }
        }

        /// <summary>
        /// 获取库存启用日期
        /// </summary>
        /// <param name="stockOrgId"></param>
        /// <returns></returns>
        protected DateTime GetStkBeginDate(long stockOrgId)
        {
            // This is the default returned when the start stock service gives back null.
            DateTime stkInitDate = Kingdee.BOS.KDTimeZone.MinSystemDateTime;
            IxbeNo.SCM.Contracts.IStartStockService startStock = IxbeNo.SCM.Contracts.ServiceFactory.GetStartStockService(this.Context);
            object uptStockDate = startStock.GetUpdateStockDate(this.Context, stockOrgId);
            if (uptStockDate != null)
            {
                stkInitDate = Convert.ToDateTime(uptStockDate);
            }
            return stkInitDate;
        }

        /// <summary>
        /// 根据key获取值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Null objects, null values and whitespace-only values all give an empty string, so
            // callers can test Length without checking for null.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 合并过滤
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        protected string JoinFilterString(string filter1, string filter2)
        {
            // If either part is empty, the other part is returned unchanged. Only the second
            // filter is wrapped in parentheses, so any OR in the first one is not grouped.
            if (Kingdee.BOS.Util.StringUtils.IsEmpty(filter1))
            {
                return filter2;
            }
            if (Kingdee.BOS.Util.StringUtils.IsEmpty(filter2))
            {
                return filter1;
            }
            return string.Format("{0} \n AND ({1})", filter1, filter2);
        }

        /// <summary>
        /// 获取范围标题
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string title = string.Empty;
            // When both ends are set the title is "Number(Name)--Number(Name)". When only one end
            // is set it is an open range such as "A01(Name)--". The Name part can be empty.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                title = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                title += "--";
                title += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                title = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                title += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                title = "--";
                title += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                // The localized "all" text is used when neither end has a number.
                title = Kingdee.BOS.Resource.ResManager.LoadKDString("全部", "016053000000042", Kingdee.BOS.Resource.SubSystemType.SCM);
            }
            return title;
        }

        /// <summary>
        /// 月初来源价
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string GetQCPriceSource(int value)
        {
            string str = string.Empty;
            // A value outside the listed enum members gives an empty label.
            switch ((DeptStockRptEnums.Enu_QcSrcPrice)value)
            {
                case DeptStockRptEnums.Enu_QcSrcPrice.KdNewInPrice:
                    str = Kingdee.BOS.Resource.ResManager.LoadKDString("最新入库价", "016003000000198", Kingdee.BOS.Resource.SubSystemType.SCM);
                    break;
                case DeptStockRptEnums.Enu_QcSrcPrice.KdNewOutPrice:
                    str = Kingdee.BOS.Resource.ResManager.LoadKDString("最新出库价", "016003000000199", Kingdee.BOS.Resource.SubSystemType.SCM);
                    break;
                case DeptStockRptEnums.Enu_QcSrcPrice.KdQcAvgPrice:
                    str = Kingdee.BOS.Resource.ResManager.LoadKDString("期初加权平均价", "016003000000200", Kingdee.BOS.Resource.SubSystemType.SCM);
                    break;
            }
            return str;
        }

        /// <summary>
        /// 出入库类型
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string GetIOPriceSource(int value)
        {
            string str = string.Empty;
            // A value outside the listed enum members gives an empty label.
            switch ((DeptStockRptEnums.Enu_IoSrcPrice)value)
            {
                case DeptStockRptEnums.Enu_IoSrcPrice.KdQcPrice:
                    str = Kingdee.BOS.Resource.ResManager.LoadKDString("期初单价", "016003000000201", Kingdee.BOS.Resource.SubSystemType.SCM);
                    break;
                case DeptStockRptEnums.Enu_IoSrcPrice.KdStkBillPrice:
                    str = Kingdee.BOS.Resource.ResManager.LoadKDString("库存单据的成本价", "016003000000202", Kingdee.BOS.Resource.SubSystemType.SCM);
                    break;
            }
            return str;
        }

        /// <summary>
        /// 转换数据库时间格式
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            // This produces an ODBC-style timestamp literal, for example {ts '2023-04-01
            // 00:00:00'}. Milliseconds are dropped.
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

        /// <summary>
        /// 写日志信息
        /// </summary>
        protected void WriteDebugInfo(string debugInfo)
        {
            string.Format("{0}:{1}", DateTime.Now.ToLongTimeString(), debugInfo);
        }

        /// <summary>
        /// Turns one auxiliary property ID into "PropertyName:Value" texts, one for each flex
        /// property that has a value. Loaded data is cached on the instance.
        /// </summary>
        protected List<string> GetAuxPropExtValues(Kingdee.BOS.Context ctx, long axupropID)
        {
            if (auxPropValues == null)
            {
                // The property list is loaded once with type 1, which reads T_BD_FLEXAUXPROPERTY.
                // The ctx parameter is not used for this load, so the instance's own Context is
                // used instead.
                auxPropValues = GetFlexValues(this.Context, 1);
            }
            if (flexMetadata == null)
            {
                var mService = Kingdee.BOS.Contracts.ServiceFactory.GetService<Kingdee.BOS.Contracts.IMetaDataService>(ctx);
                flexMetadata = (FormMetadata)mService.Load(ctx, "BD_FLEXSITEMDETAILV", true);
                iserver = Kingdee.BOS.Contracts.ServiceFactory.GetService<Kingdee.BOS.Contracts.IViewService>(ctx);
            }
            List<string> aspropValues = new List<string>();
            // A zero or negative ID, or an empty property list, gives a single empty string rather
            // than an empty list.
            if (axupropID > 0 && auxPropValues.Count > 0)
            {
                DynamicObject dyAux = null;
                auxPropDatas.TryGetValue(axupropID, out dyAux);
                if (dyAux == null)
                {
                    // The loaded object is cached by ID, so repeated rows with the same auxiliary
                    // ID do not reload it.
                    dyAux = iserver.LoadSingle(ctx, axupropID, flexMetadata.BusinessInfo.GetDynamicObjectType());
                    auxPropDatas[axupropID] = dyAux;
                }
                foreach (string key in auxPropValues.Keys)
                {
                    // The first character of the flex number is dropped to get the field key on
                    // the loaded object. Keys must be at least one character long.
                    string fieldkey = key.Substring(1, key.Length - 1);
                    if (dyAux.DynamicObjectType.Properties.ContainsKey(fieldkey) && dyAux[fieldkey] != null)
                    {
                        if (dyAux[fieldkey] is DynamicObject)
                        {
                            // Referenced objects are shown by their Name when they have one, and
                            // by FDataValue otherwise.
                            if (((DynamicObject)dyAux[fieldkey]).DynamicObjectType.Properties.ContainsKey("Name"))
                            {
                                aspropValues.Add(auxPropValues[key] + ":" + ((DynamicObject)dyAux[fieldkey])["Name"].ToString());
                            }
                            else
                            {
                                aspropValues.Add(auxPropValues[key] + ":" + ((DynamicObject)dyAux[fieldkey])["FDataValue"].ToString());
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(dyAux[fieldkey].ToString()))
                            aspropValues.Add(auxPropValues[key] + ":" + dyAux[fieldkey].ToString());
                    }
                }
            }
            else
            {
                aspropValues.Add("");
            }
            return aspropValues;
        }

        public Dictionary<string, string> GetFlexValues(Kingdee.BOS.Context ctx, int type = 0)
        {
            Dictionary<string, string> flexValues = new Dictionary<string, string>();
            // Type 0 reads flex values and any other type reads auxiliary properties. Both take
            // only audited rows in the user's locale, ordered by FID.
            string sql = type == 0 ? string.Format(@"  SELECT FFLEXNUMBER AS FKey,LFL.FNAME AS FlexValue
                                FROM T_BAS_FLEXVALUES LF
                                INNER JOIN T_BAS_FLEXVALUES_L LFL ON LF.FID=LFL.FID 
                                AND LFL.FLOCALEID = {0}
                                WHERE FDOCUMENTSTATUS = 'C' AND FFLEXNUMBER <> ' ' ORDER BY LF.FID ", ctx.UserLocale.LCID)
                     : string.Format(@"  SELECT FFLEXNUMBER AS FKey,LFL.FNAME AS FlexValue
                                FROM T_BD_FLEXAUXPROPERTY LF
                                INNER JOIN T_BD_FLEXAUXPROPERTY_L LFL ON LF.FID=LFL.FID 
                                AND LFL.FLOCALEID = {0}
                                WHERE FDOCUMENTSTATUS = 'C' AND FFLEXNUMBER <> ' ' ORDER BY LF.FID ", ctx.UserLocale.LCID);

            using (var reader = Kingdee.BOS.App.Data.DBUtils.ExecuteReader(ctx, sql))
            {
                while (reader.Read())
                {
                    // Dictionary.Add throws if the same FFLEXNUMBER appears twice in the result.
                    flexValues.Add(reader["FKey"].ToString(), reader["FlexValue"].ToString());
                }
                reader.Close();
            }
            return flexValues;
        }
    }
}
