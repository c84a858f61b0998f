/*
 * Gives other modules one place to read stock, finance and system-parameter facts, mostly by
 * composing SQL text and running it through DBUtils, the query service or the database service.
 * System-parameter reads try the parameter service first and fall back to the default declared on
 * the parameter form's metadata through GetParamDefaultValue. Several multi-row lookups share one
 * sequence: create a temporary table outside the ambient transaction, fill it with batched INSERT
 * and UPDATE statements, read grouped rows, then release it through DropTmpTable. CheckDate
 * combines GetStkCloseDateByOrgId, IsStockOrgId and GetSystemProfile, and treats
 * KDTimeZone.MaxSystemDateTime as "no close date". Two static fields, a metadata service and a
 * currency dictionary, are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Serialization;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using Kingdee.BOS.JSON;
using IxbeNo.Core.SCM;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.ExchangeData;
using IxbeNo.DE.Contracts;
using IxbeNo.SCM.Common.BusinessEntity.STK;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.Core.SCM.SAL;
using IxbeNo.DE.SCM.ServiceHelper;

using IxbeNo.BD.Contracts.FIN;



namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 企基服务共用api接口实现
    /// </summary>
    public class CommonService : ICommonService
    {
        #region ICommonService接口实现
        #region 公用接口
        /// <summary>
        /// Forwards the query parameter and the optional SQL parameters unchanged to the platform
        /// query service, so a null sqlParam reaches the service as null.
        /// </summary>
        public DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter param
      , List<SqlParam> sqlParam = null)
        {
            IQueryService svrQuery = Kingdee.BOS.App.ServiceHelper.GetService<IQueryService>();
            return svrQuery.GetDynamicObjectCollection(ctx, param, sqlParam);
        }
        /// <summary>
        /// 获取各组织的系统参数的值
        /// </summary>
        /// <param name="category">系统参数标识</param>
        /// <param name="key">参数key</param>
        /// <param name="defvalue">默认值</param>
        /// <returns>组织Id与参数值的集合</returns>
        public JSONArray GetSystemProfile(Context ctx, string category, string key, object defvalue)
        {

            // The parameter form's metadata supplies the DynamicObject type that each stored
            // parameter blob is deserialized into. The binder's culture is fixed to a set LCID
            // rather than taken from ctx, so parsing does not vary with the caller's locale.
            IMetaDataService svrMeta = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            FormMetadata meta = (FormMetadata)svrMeta.Load(ctx, category, true);
            Kingdee.BOS.Core.Metadata.BusinessInfo bizInfo = meta.BusinessInfo;
            DcxmlBinder binder = new DynamicObjectDcxmlBinder(bizInfo);
            DcxmlSerializer dz = new DcxmlSerializer(binder);
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(2052);
            binder.Culture = ci;

            // Only the table name is formatted into the text. The parameter object id is bound as
            // @objId, and every organization that stored this parameter object returns one row.
            string strSql = string.Format("select  forgid,fparameters from {0} where fparameterobjid=@objId", "T_BAS_SYSPARAMETER");
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                 new SqlParam("@objId", DbType.String, category) 
            };
            DataSet ds = DBUtils.ExecuteDataSet(ctx, strSql, liSqlpara);
            JSONArray arraySystemProfiles = new JSONArray();
            JSONObject objInvInitPara;
            // Each row becomes a {OrgId, Value} object. A NULL or DBNull blob gives defvalue, and
            // so does an empty key. Otherwise Value is the key's entry in the deserialized object.
            // Example: rows (100, blob holding key=1) and (101, NULL) give
            // [{OrgId:100,Value:1},{OrgId:101,Value:defvalue}].
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                objInvInitPara = new JSONObject();
                objInvInitPara.Add("OrgId", dr["forgid"]);
                object objInitVal = null;
                object invInitPara = dr["fparameters"];
                if (invInitPara == null || invInitPara is DBNull)
                {
                    objInitVal = defvalue;
                }
                else
                {
                    // The blob is deserialized before the key is checked, so a non-empty blob is
                    // parsed even when key is empty and defvalue is returned anyway.
                    DynamicObject dynamicData = (DynamicObject)dz.DeserializeFromString(invInitPara.ToString(), null);
                    if (!string.IsNullOrEmpty(key))
                        objInitVal = dynamicData[key];
                    else
                        objInitVal = defvalue;
                }
                objInvInitPara.Add("Value", objInitVal);
                arraySystemProfiles.Add(objInvInitPara);
            }
            return arraySystemProfiles;
        }

        /// <summary>
        /// 根据组织Id获取系统参数的值
        /// 取不到时取系统参数元数据中的默认值
        /// </summary>
        /// <param name="orgId">组织标识</param>
        /// <returns>系统参数的值</returns>
        public object GetSystemProfile(Context ctx, long orgId, string sysParamId, string key, object defvalue)
        {
            // The value stored for this organization and account book 0 is tried first. A value
            // found there is returned without converting it to defvalue's type.
            object paramValue = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, sysParamId, key);
            if (paramValue != null && paramValue != "")
                return paramValue;
            //当系统参数表里取不到时，以下方式兼容当SystemProfile数据库表类型是tinyint类型时，取到的值默认为true
            string defaultParamValue = this.GetParamDefaultValue(ctx, sysParamId, key, defvalue == null ? null : defvalue.ToString());
            // Only a bool defvalue changes the return type. The fallback string maps to true only
            // when it equals "true" ignoring case. Example: a metadata default of "True" gives
            // true. A default of "1" gives false. No metadata default with defvalue false gives
            // "False", which is false.
            if (defvalue != null && defvalue.GetType() == typeof(bool))
            {
                if (StringUtils.EqualsIgnoreCase(defaultParamValue, "true"))
                    return true;
                else return false;
            }
            // For every defvalue type other than bool, the caller gets the metadata default, or
            // defvalue's ToString(), as a string.
            return defaultParamValue;
        }

        /// <summary>
        /// 批量获取组织的系统参数值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds">组织idss</param>
        /// <param name="category">参数标识</param>
        /// <param name="key">参数key</param>
        /// <returns>获取系统参数批量返回</returns>
        public Dictionary<string, object> GetSystemProfileBatch(Context ctx, long[] orgIds, string category, string key)
        {
            // Builds the IN list by appending each id and a comma, then trimming the last comma.
            // Example: {1,2,3} gives "1,2,3".
            string orgIdstr = "";
            foreach (long id in orgIds)
            {
                orgIdstr = orgIdstr + id.ToString() + ",";
            }
            orgIdstr = orgIdstr.Length > 0 ? orgIdstr.Substring(0, orgIdstr.Length - 1) : orgIdstr;
            string sql = string.Format("select forgid, fparameters from {0}  where fparameterobjid=@objId and fOrgId in ({1})", "T_BAS_SYSPARAMETER", orgIdstr);
            // The organization ids are inlined in the SQL text, and only the parameter object id
            // is bound.
            var result = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@objId", DbType.String, category));
            if (null == result && result.Count <= 0)
            {
                return null;
            }
            // Same metadata-backed deserialization setup as the per-organization GetSystemProfile:
            // one binder and serializer are reused for every row.
            IMetaDataService svrMeta = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            FormMetadata meta = (FormMetadata)svrMeta.Load(ctx, category, true);
            Kingdee.BOS.Core.Metadata.BusinessInfo bizInfo = meta.BusinessInfo;
            DcxmlBinder binder = new DynamicObjectDcxmlBinder(bizInfo);
            DcxmlSerializer dz = new DcxmlSerializer(binder);
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(2052);
            binder.Culture = ci;
            object invInitPara = null;
            string orgId = "0";
            {
                DynamicObject dynamicData;
                var param = new Dictionary<string, object>();
                // Builds a dictionary keyed by the organization id as a string, with the key's
                // value as a string. Organizations whose deserialized value is null, or every
                // organization when key is empty, are left out. Dictionary.Add throws if the same
                // organization id appears in two rows.
                foreach (DynamicObject obj in result)
                {
                    orgId = obj["forgid"].ToString();
                    invInitPara = obj["fparameters"];
                    dynamicData = (DynamicObject)dz.DeserializeFromString(invInitPara.ToString(), null);
                    if (!string.IsNullOrEmpty(key) && dynamicData[key] != null)
                        param.Add(orgId, dynamicData[key].ToString());
                }
                return param;
            }
        }
        /// <summary>
        /// Probes ten stock and purchase tables with UNION ALL of TOP 1 queries. Any returned row
        /// means the organization appears as stock organization on at least one record. orgId is
        /// placeholder {10}, after the ten table names.
        /// </summary>
        public bool IsUseStock(Context ctx, long orgId)
        {
            string sql = string.Format(@"Select Top 1 1 From {0} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {1} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {2} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {3} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {4} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {5} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {6} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {7} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {8} Where FStockOrgId={10} Union All
                            Select Top 1 1 From {9} Where FStockOrgId={10}    
                        ",
            "T_STK_INSTOCK", "T_PUR_MRB", "T_PUR_RECEIVE",
            "T_STK_INVINIT", "T_STK_MISCELLANEOUS", "T_STK_MISDELIVERY",
            "T_STK_STKTRANSFERIN", "T_STK_STKTRANSFEROUT", "T_STK_STOCKCONVERT",
            "T_STK_STATUSCONVERT", orgId);
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql))
            {
                // Returns true on the first row read. The using block disposes the reader on that
                // path, so the Close after the loop runs only when no row came back.
                while (reader.Read())
                {
                    return true;
                }
                reader.Close();
            }
            return false;
        }

        /// <summary>
        /// Returns true if the STK profile flag IsInvEndInitial is '1' for the organization.
        /// Otherwise it falls back to the same ten-table probe as IsUseStock.
        /// </summary>
        public bool CheckForStockStartDate(Context ctx, long orgId)
        {
            bool blnIsUseStock = false;
            IDataReader reader = null;
            string strSql = string.Format("Select Top 1 1 From T_Bas_SystemProfile Where FKey='IsInvEndInitial' And FOrgId={0} And FCategory='STK' And FValue='1'", orgId);
            try
            {
                using (reader = DBUtils.ExecuteReader(ctx, strSql))
                {
                    while (reader.Read())
                    {
                        blnIsUseStock = true;
                    }

                    if (!blnIsUseStock)
                    {
                        // The placeholders are ordered differently from IsUseStock. {0} is the
                        // first table, {1} is orgId, and {2} to {10} are the remaining nine
                        // tables, matching the argument list below.
                        strSql = string.Format(@"Select Top 1 1 From {0} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {2} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {3} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {4} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {5} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {6} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {7} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {8} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {9} Where FStockOrgId={1} Union All
                            Select Top 1 1 From {10} Where FStockOrgId={1}    
                        ",
                        "T_STK_INSTOCK", orgId, "T_PUR_MRB", "T_PUR_RECEIVE",
                        "T_STK_INVINIT", "T_STK_MISCELLANEOUS", "T_STK_MISDELIVERY",
                        "T_STK_STKTRANSFERIN", "T_STK_STKTRANSFEROUT", "T_STK_STOCKCONVERT",
                        "T_STK_STATUSCONVERT");
                        // The second reader is stored in the same variable. The using statement
                        // still disposes the first reader it captured, and the finally block
                        // closes whichever reader the variable holds last.
                        reader = DBUtils.ExecuteReader(ctx, strSql);
                        while (reader.Read())
                        {
                            blnIsUseStock = true;
                        }
                    }

                }
                return blnIsUseStock;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
        }

        /// <summary>
        /// 根据业务组织id取对应的库存启用参数，返回组织id对应启用日期的集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="bizOrgIDs"></param>
        /// <returns></returns>
        public IEnumerable<SystemProfileRecord> GetFinStartInfoByBizOrgID(Context ctx, IEnumerable<long> bizOrgIDs)
        {
            // Loads the STK_StockParameter metadata so each organization's blob can be
            // deserialized. A null or empty id list returns null, after the metadata has been
            // loaded.
            IMetaDataService svrMeta = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            FormMetadata meta = (FormMetadata)svrMeta.Load(ctx, "STK_StockParameter", true);
            Kingdee.BOS.Core.Metadata.BusinessInfo bizInfo = meta.BusinessInfo;
            DcxmlBinder binder = new DynamicObjectDcxmlBinder(bizInfo);
            DcxmlSerializer dz = new DcxmlSerializer(binder);
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(2052);
            binder.Culture = ci;
            if (bizOrgIDs == null || bizOrgIDs.Count() < 1)
            {
                return null;
            }
            StringBuilder sbHeadSql = new StringBuilder();
            sbHeadSql.AppendFormat(
@"SELECT FORGID,FPARAMETERS FROM  {0} WHERE FPARAMETEROBJID =@objId AND FORGID in ({1})",
"T_BAS_SYSPARAMETER", string.Join(",", bizOrgIDs));
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                 new SqlParam("@objId", DbType.String, "STK_StockParameter")
            };
            List<SystemProfileRecord> ret = new List<SystemProfileRecord>();
            using (IDataReader headReader = DBUtils.ExecuteReader(ctx, sbHeadSql.ToString(), liSqlpara))
            {
                while (headReader.Read())
                {
                    // Each row becomes a SystemProfileRecord holding the organization id and the
                    // StockStartDate entry of the deserialized blob as a string. Organizations
                    // without a stored row do not appear in the result.
                    SystemProfileRecord record = new SystemProfileRecord();
                    record.FOrgId = Convert.ToInt64(headReader["FORGID"]);
                    if (headReader["FPARAMETERS"] == null)
                    {
                        record.FValue = null;
                    }
                    else
                    {
                        DynamicObject dynamicData = (DynamicObject)dz.DeserializeFromString(headReader["FPARAMETERS"].ToString(), null);
                        if (!string.IsNullOrEmpty("StockStartDate"))
                        {
                            record.FValue = dynamicData["StockStartDate"].ToString();
                        }
                        else
                        {
                            record.FValue = null;
                        }
                    }
                    ret.Add(record);
                }
                headReader.Close();
            }
            return ret;
        }

        /// <summary>
        /// Returns one row per organization with its latest STK close date. orgIds is optional and
        /// comma-separated. Each piece is trimmed and parsed to Int64 before being rejoined, so "1,
        /// 2" becomes "1,2" and a non-numeric piece throws FormatException. A blank value queries
        /// all organizations.
        /// </summary>
        public DataTable GetStockOrgAcctLastCloseDate(Context ctx, string orgIds = "")
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat("SELECT FORGID ,MAX(FCLOSEDATE) AS FCLOSEDATE from {0} \n", "T_STK_CLOSEPROFILE");
            strSql.AppendLine("WHERE FCATEGORY = 'STK' ");
            if (!string.IsNullOrWhiteSpace(orgIds))
            {
                strSql.AppendFormat(" AND FORGID IN ({0})\n", string.Join(",", orgIds.Split(',').Select(id => Convert.ToInt64(id.Trim()))));
            }
            strSql.AppendLine(" GROUP BY FORGID");
            // Only the first table of the data set is returned, and it holds the FORGID and
            // FCLOSEDATE columns.
            return DBUtils.ExecuteDataSet(ctx, strSql.ToString()).Tables[0];
        }

        /// <summary>
        /// 获取库存关账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DateTime GetStkCloseDateByOrgId(Context ctx, long orgId)
        {
            // MAX over an organization with no close rows yields NULL. The second argument to
            // ExecuteScalar is the fallback value, KDTimeZone.MaxSystemDateTime. CheckDate reads
            // that value as "stock not closed".
            string sql = string.Format(@"SELECT max(FCLOSEDATE) as FCloseDate FROM {0} WHERE FORGID = @orgId",
                "T_STK_CLOSEPROFILE"
                );
            SqlParam param = new SqlParam("@orgId", DbType.Int64, orgId);
            return DBUtils.ExecuteScalar<DateTime>(ctx, sql, KDTimeZone.MaxSystemDateTime, new SqlParam[] { param });
        }

        /// <summary>
        /// 根据多个组织获取库存关账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds"></param>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<long, DateTime>> GetStkCloseDateByOrgId(Context ctx, IEnumerable<long> orgIds)
        {
            // A null or empty list returns null. Otherwise the result has one pair per
            // organization that has close rows, and organizations without rows are absent.
            // Example: ids {1,2}, where only 1 has closes on two dates, gives a single pair
            // holding 1 and the later date.
            if (orgIds == null || orgIds.Count() < 1)
            {
                return null;
            }
            string strOrgIds = string.Join(",", orgIds);
            string sql = string.Format(@"SELECT FORGID AS FORGID, MAX(FCLOSEDATE) AS FCloseDate FROM {0} WHERE FORGID IN ({1}) GROUP BY FORGID ",
                "T_STK_CLOSEPROFILE", strOrgIds
                );
            List<KeyValuePair<long, DateTime>> ret = new List<KeyValuePair<long, DateTime>>();
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql))
            {
                while (reader.Read())
                {
                    ret.Add(new KeyValuePair<long, DateTime>(Convert.ToInt64(reader[0]),
                        reader[1] is DBNull ? KDTimeZone.MaxSystemDateTime : Convert.ToDateTime(reader[1])));
                }
                reader.Close();
            }
            return ret;
        }

        /// <summary>
        /// 根据货主组织Id获取库存关账日期
        /// </summary>
        /// <param name="parameters">第一个参数为单据模型</param>
        /// <returns>库存关账日期</returns>
        public DateTime GetStkCloseDate(params object[] parameters)
        {
            // parameters[0] must be a form model. The organization comes from the bill's main
            // organization field when the form has one, and from the context's current
            // organization otherwise. The query and fallback then match the single-organization
            // GetStkCloseDateByOrgId.
            AbstractDynamicFormModel formModel = parameters[0] as AbstractDynamicFormModel;
            Context ctx = formModel.Context;
            Kingdee.BOS.Core.Metadata.FieldElement.Field mainOrgField = formModel.BillBusinessInfo.MainOrgField;
            long orgId = mainOrgField != null ? Convert.ToInt64((formModel.GetValue(mainOrgField) as DynamicObject)["Id"]) :
                Convert.ToInt64(ctx.CurrentOrganizationInfo.ID);
            string sql = string.Format(@"SELECT max(FCLOSEDATE) as FCloseDate FROM {0} WHERE FORGID = @orgId",
                "T_STK_CLOSEPROFILE"
                );
            SqlParam param = new SqlParam("@orgId", DbType.Int64, orgId);
            return DBUtils.ExecuteScalar<DateTime>(ctx, sql, KDTimeZone.MaxSystemDateTime, new SqlParam[] { param });
        }

        /// <summary>
        /// 获取两个币种的汇率
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="iCurrencyFromId">从币种</param>
        /// <param name="iCurrencyToId">到币种</param>
        /// <param name="iRateType">汇率类型</param>
        /// <param name="dTime">汇率日期</param>
        /// <returns>返回汇率信息</returns>
        public decimal GetExchangeRate(Context ctx, long iCurrencyFromId, long iCurrencyToId, long iRateType, DateTime dTime)
        {
            // Delegates to the finance common service. The rate type and date are passed through
            // unchanged.
            IxbeNo.FIN.Contracts.ICommonService svrComm = Kingdee.BOS.App.ServiceHelper.GetService<IxbeNo.FIN.Contracts.ICommonService>();
            return svrComm.GetExchangeBusRate(ctx, iCurrencyFromId, iCurrencyToId, iRateType, dTime);
        }

        /// <summary>
        /// 取得库存组织的主账套当前会计期间
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public JSONObject GetStockOrgMainCurPeriodInfo(Context ctx, long orgId)
        {
            // Works in three dependent queries: the period id of the main account book, that
            // book's current year and period, and then that period's date range. An id below 1 or
            // a miss at any step returns null.
            JSONObject retInfo = null;
            if (orgId < 1)
            {
                return retInfo;
            }
            StringBuilder sbSql = new StringBuilder();
            SqlParam orgParam = new SqlParam("@OrgId", DbType.Int64, orgId);
            sbSql.AppendLine("SELECT T4.FPERIODID AS FPERIODID");
            sbSql.AppendFormat("  FROM {0} TS INNER JOIN {1} T2 ON TS.FACCTSYSTEMID = T2.FACCTSYSTEMID\n", "T_ORG_ACCOUNTSYSTEM", "T_ORG_ACCTSYSENTRY");
            sbSql.AppendFormat(" INNER JOIN {0} T3 ON T2.FENTRYID = T3.FENTRYID\n", "T_ORG_ACCTSYSDETAIL");
            sbSql.AppendFormat(" INNER JOIN {0} T4 ON TS.FACCTSYSTEMID = T4.FACCTSYSTEMID  AND T2.FMAINORGID = T4.FACCOUNTORGID\n", "T_BD_ACCOUNTBOOK");
            // The filters select the default accounting system, account type '1' and book type
            // '1'. The organization must appear as a sub-organization in that system's detail
            // rows.
            sbSql.AppendLine(" WHERE T3.FSUBORGID = @OrgId AND TS.FISDEFAULT = '1' AND T2.FACOUNTTYPE = '1' AND T4.FBOOKTYPE = '1' ");
            // ExecuteScalar falls back to 0 when no row matches, and 0 ends the method with null.
            var periodId = DBUtils.ExecuteScalar<long>(ctx, sbSql.ToString(), 0, orgParam);
            if (periodId == 0) return retInfo;
            sbSql.Clear();
            // Reads the book's CurrentYear and CurrentPeriod GL profile values, stored with FORGID
            // 0 and keyed by account book id.
            sbSql.AppendLine("SELECT T5.FVALUE , T5.FKey ");
            sbSql.AppendFormat(" FROM {0} TS INNER JOIN {1} T2 ON TS.FACCTSYSTEMID = T2.FACCTSYSTEMID\n ", "T_ORG_ACCOUNTSYSTEM", "T_ORG_ACCTSYSENTRY");
            sbSql.AppendFormat(" INNER JOIN {0} T3 ON T2.FENTRYID = T3.FENTRYID\n", "T_ORG_ACCTSYSDETAIL");
            sbSql.AppendFormat(" INNER JOIN {0} T4 ON TS.FACCTSYSTEMID = T4.FACCTSYSTEMID  AND T2.FMAINORGID = T4.FACCOUNTORGID\n", "T_BD_ACCOUNTBOOK");
            sbSql.AppendFormat(" INNER JOIN {0} T5 ON T5.FACCOUNTBOOKID = T4.FBOOKID\n", "T_BAS_SYSTEMPROFILE");
            sbSql.AppendLine("           WHERE T3.FSUBORGID = @OrgId AND TS.FISDEFAULT = '1' AND T2.FACOUNTTYPE = '1' AND T4.FBOOKTYPE = '1' AND T5.FCATEGORY = 'GL' AND T5.FORGID = 0 AND T5.FACCOUNTBOOKID = T4.FBOOKID ");
            sbSql.AppendLine("           AND T5.FKEY IN ('CurrentYear','CurrentPeriod') ");
            int year = 0;
            int period = 0;
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sbSql.ToString(), orgParam))
            {
                // Keys are compared ignoring case. If either value is missing or zero, the check
                // after the loop returns null.
                while (reader.Read())
                {
                    if (StringUtils.EqualsIgnoreCase(reader[1].ToString(), "CurrentYear"))
                    {
                        year = Convert.ToInt32(reader[0]);
                    }
                    else if (StringUtils.EqualsIgnoreCase(reader[1].ToString(), "CurrentPeriod"))
                    {
                        period = Convert.ToInt32(reader[0]);
                    }
                }
                reader.Close();
            }
            if (year == 0 || period == 0) return retInfo;
            sbSql.Clear();
            // The period row must match the period id, year and period together. When it does, the
            // JSON object carries PeriodId, Year, Period, StartDate and EndDate. Example: period
            // id 7, CurrentYear Y and CurrentPeriod 3 need a T_BD_ACCOUNTPERIOD row with FID 7,
            // year Y and period 3.
            sbSql.AppendFormat("SELECT FPERIODSTARTDATE, FPERIODENDDATE FROM {0} WHERE FID= @PeriodId AND FYear = @Year AND FPeriod = @Period",
                "T_BD_ACCOUNTPERIOD");
            List<SqlParam> periodParams = new List<SqlParam>()
            {
                new SqlParam("@PeriodId", DbType.Int64, periodId),
                new SqlParam("@Year", DbType.Int32, year),
                new SqlParam("@Period", DbType.Int32, period)
            };
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sbSql.ToString(), periodParams))
            {
                if (reader.Read())
                {
                    retInfo = new JSONObject();
                    retInfo.Put("PeriodId", periodId);
                    retInfo.Put("Year", year);
                    retInfo.Put("Period", period);
                    retInfo.Put("StartDate", Convert.ToDateTime(reader[0]));
                    retInfo.Put("EndDate", Convert.ToDateTime(reader[1]));
                }
                reader.Close();
            }
            return retInfo;
        }

        /// <summary>
        /// 从财务账套获取组织最大关账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds"></param>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<long, DateTime>> GetStockOrgMaxFinCloseDate(Context ctx, IEnumerable<long> orgIds)
        {
            // A null or empty id list returns null. The temporary table holds one row per
            // organization and account book, plus the book's current year, period and the start
            // date of that period.
            if (orgIds == null || orgIds.Count() < 1) return null;
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            string tblTmpName = dbService.CreateTemporaryTableName(ctx);
            StringBuilder sbSql = new StringBuilder();
            List<string> lstSql = new List<string>();
            sbSql.AppendFormat("CREATE TABLE {0} (\n", tblTmpName);
            sbSql.AppendLine("    FORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("    FBOOKID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("    FPERIODID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("    FYEAR INT NULL, ");
            sbSql.AppendLine("    FPERIOD INT NULL, ");
            sbSql.AppendLine("    FSTARTDATE DATETIME NULL)");
            // The CREATE TABLE runs under a Suppress scope, so the DDL is not enlisted in any
            // transaction the caller has open.
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(ctx, sbSql.ToString());
                transactionScope.Complete();
            }
            string strOrgIds = string.Join(",", orgIds);
            sbSql.Clear();
            // Inserts every sub-organization and account book pair reachable through accounting
            // systems. Unlike GetStockOrgMainCurPeriodInfo, there is no filter on default system,
            // account type or book type.
            sbSql.AppendFormat("INSERT INTO {0}(FORGID, FBOOKID, FPERIODID) ", tblTmpName);
            sbSql.AppendLine("SELECT T3.FSUBORGID, T4.FBOOKID, T4.FPERIODID ");
            sbSql.AppendFormat("  FROM {0} TS INNER JOIN {1} T2 ON TS.FACCTSYSTEMID = T2.FACCTSYSTEMID\n", "T_ORG_ACCOUNTSYSTEM", "T_ORG_ACCTSYSENTRY");
            sbSql.AppendFormat(" INNER JOIN {0} T3 ON T2.FENTRYID = T3.FENTRYID\n", "T_ORG_ACCTSYSDETAIL");
            sbSql.AppendFormat(" INNER JOIN {0} T4 ON TS.FACCTSYSTEMID = T4.FACCTSYSTEMID  AND T2.FMAINORGID = T4.FACCOUNTORGID\n", "T_BD_ACCOUNTBOOK");
            sbSql.AppendFormat(" WHERE T3.FSUBORGID IN ({0})", strOrgIds);
            lstSql.Add(sbSql.ToString());
            sbSql.Clear();
            // The three UPDATEs must run in this order. FYEAR and FPERIOD come from the GL
            // CurrentYear and CurrentPeriod profile values via TO_INT, and FSTARTDATE is then
            // looked up with both of them.
            sbSql.AppendFormat("UPDATE {0} SET (FYEAR) = ", tblTmpName);
            sbSql.AppendFormat("(SELECT TO_INT(T1.FVALUE) FROM {1} T1 WHERE {0}.FBOOKID = T1.FACCOUNTBOOKID ", tblTmpName, "T_BAS_SYSTEMPROFILE");
            sbSql.AppendFormat("  AND T1.FCategory = 'GL' AND T1.FORGID = 0 AND T1.FKey = 'CurrentYear')");
            lstSql.Add(sbSql.ToString());
            sbSql.Clear();
            sbSql.AppendFormat("UPDATE {0} SET (FPERIOD) = ", tblTmpName);
            sbSql.AppendFormat("(SELECT TO_INT(T1.FVALUE) FROM {1} T1 WHERE {0}.FBOOKID = T1.FACCOUNTBOOKID ", tblTmpName, "T_BAS_SYSTEMPROFILE");
            sbSql.AppendFormat("  AND T1.FCategory = 'GL' AND T1.FORGID = 0 AND T1.FKey = 'CurrentPeriod')");
            lstSql.Add(sbSql.ToString());
            sbSql.Clear();
            sbSql.AppendFormat("UPDATE {0} SET (FSTARTDATE) = ", tblTmpName);
            sbSql.AppendFormat("( SELECT T1.FPERIODSTARTDATE FROM {1} T1 WHERE {0}.FPERIODID = T1.FID AND ", tblTmpName, "T_BD_ACCOUNTPERIOD");
            sbSql.AppendFormat("  {0}.FYEAR = T1.FYEAR AND {0}.FPERIOD = T1.FPERIOD)", tblTmpName);
            lstSql.Add(sbSql.ToString());
            // The statements run as one batch in list order, with the batch size equal to the
            // statement count.
            DBUtils.ExecuteBatch(ctx, lstSql, lstSql.Count);
            sbSql.Clear();
            // Returns each organization's latest current-period start date across its books, and a
            // NULL maximum becomes MaxSystemDateTime. Example: organization 10 with books whose
            // current periods start on d1 and d2, where d2 is later, gives the pair 10 and d2.
            sbSql.AppendFormat("SELECT FORGID, MAX(FSTARTDATE) FROM {0} GROUP BY FORGID ", tblTmpName);
            List<KeyValuePair<long, DateTime>> ret = new List<KeyValuePair<long, DateTime>>();
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sbSql.ToString()))
            {
                while (reader.Read())
                {
                    ret.Add(new KeyValuePair<long, DateTime>(Convert.ToInt64(reader[0]),
                        reader[1] is DBNull ? KDTimeZone.MaxSystemDateTime : Convert.ToDateTime(reader[1])));
                }
                reader.Close();
            }
            // The temporary table name is released only after the reader has been drained.
            DropTmpTable(ctx, tblTmpName);
            return ret;
        }

        /// <summary>
        /// 从财务账套获取组织最大关账日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DateTime GetStockOrgMaxFinCloseDate(Context ctx, long orgId)
        {
            // An id below 1 returns DateTime.MaxValue. When the query finds no start date, the
            // result is instead KDTimeZone.MaxSystemDateTime, the ExecuteScalar fallback further
            // down.
            DateTime dtMax = DateTime.MaxValue;
            if (orgId < 1)
            {
                return dtMax;
            }
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            string tblTmpName = dbService.CreateTemporaryTableName(ctx);
            StringBuilder sbSql = new StringBuilder();
            List<string> lstSql = new List<string>();
            sbSql.AppendFormat("CREATE TABLE {0} (\n", tblTmpName);
            sbSql.AppendLine("    FORGID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("    FBOOKID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("    FPERIODID INT NOT NULL DEFAULT(0), ");
            sbSql.AppendLine("    FYEAR INT NULL, ");
            sbSql.AppendLine("    FPERIOD INT NULL, ");
            sbSql.AppendLine("    FSTARTDATE DATETIME NULL)");
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(ctx, sbSql.ToString());
                transactionScope.Complete();
            }
            sbSql.Clear();
            sbSql.AppendFormat("INSERT INTO {0}(FORGID, FBOOKID, FPERIODID) ", tblTmpName);
            sbSql.AppendLine("SELECT T3.FSUBORGID, T4.FBOOKID, T4.FPERIODID ");
            sbSql.AppendFormat("  FROM {0} TS INNER JOIN {1} T2 ON TS.FACCTSYSTEMID = T2.FACCTSYSTEMID\n", "T_ORG_ACCOUNTSYSTEM", "T_ORG_ACCTSYSENTRY");
            sbSql.AppendFormat(" INNER JOIN {0} T3 ON T2.FENTRYID = T3.FENTRYID\n", "T_ORG_ACCTSYSDETAIL");
            sbSql.AppendFormat(" INNER JOIN {0} T4 ON TS.FACCTSYSTEMID = T4.FACCTSYSTEMID  AND T2.FMAINORGID = T4.FACCOUNTORGID\n", "T_BD_ACCOUNTBOOK");
            // The same temporary-table sequence as the multi-organization overload, with the
            // single orgId inlined as a long.
            sbSql.AppendFormat(" WHERE T3.FSUBORGID = {0}", orgId);
            lstSql.Add(sbSql.ToString());
            sbSql.Clear();
            sbSql.AppendFormat("UPDATE {0} SET (FYEAR) = ", tblTmpName);
            sbSql.AppendFormat("(SELECT TO_INT(T1.FVALUE) FROM {1} T1 WHERE {0}.FBOOKID = T1.FACCOUNTBOOKID AND ",
                tblTmpName, "T_BAS_SYSTEMPROFILE");
            sbSql.AppendFormat(" T1.FCategory = 'GL' AND T1.FORGID = 0 AND T1.FKey = 'CurrentYear');");
            lstSql.Add(sbSql.ToString());

            sbSql.Clear();
            sbSql.AppendFormat("UPDATE {0} SET (FPERIOD) = ", tblTmpName);
            sbSql.AppendFormat("(SELECT TO_INT(T1.FVALUE) FROM {1} T1 WHERE {0}.FBOOKID = T1.FACCOUNTBOOKID AND ",
                tblTmpName, "T_BAS_SYSTEMPROFILE");
            sbSql.AppendFormat("  T1.FCategory = 'GL' AND T1.FORGID = 0 AND T1.FKey = 'CurrentPeriod')");
            lstSql.Add(sbSql.ToString());

            sbSql.Clear();
            sbSql.AppendFormat("UPDATE {0} SET (FSTARTDATE) = ", tblTmpName);
            sbSql.AppendFormat("( SELECT T1.FPERIODSTARTDATE FROM {1} T1 WHERE {0}.FPERIODID = T1.FID AND ",
                tblTmpName, "T_BD_ACCOUNTPERIOD");
            sbSql.AppendFormat("    {0}.FYEAR = T1.FYEAR AND {0}.FPERIOD = T1.FPERIOD)",
                tblTmpName);
            lstSql.Add(sbSql.ToString());
            DBUtils.ExecuteBatch(ctx, lstSql, lstSql.Count);
            sbSql.Clear();
            // Takes the maximum over all of this organization's books in one scalar query.
            sbSql.AppendFormat("SELECT MAX(FSTARTDATE) FROM {0} ", tblTmpName);
            dtMax = DBUtils.ExecuteScalar<DateTime>(ctx, sbSql.ToString(), KDTimeZone.MaxSystemDateTime, null);
            DropTmpTable(ctx, tblTmpName);
            return dtMax;
        }

        /// <summary>
        /// 取币种与价格定价方案是否有对应关系
        /// </summary>
        /// <param name="context"></param>
        /// <param name="strType"></param>
        /// <param name="iTypeId"></param>
        /// <param name="iCurrId"></param>
        /// <returns></returns>
        public bool GetCurrFlag(Context context, string strType, long iTypeId, long iCurrId)
        {
            // "DISCOUNT" in any case selects the discount list table, and every other strType
            // selects the price list table. The result is true only when a row with this list id
            // and currency exists.
            bool bFlag = true;
            string strTable = "";
            if (StringUtils.EqualsIgnoreCase(strType, "DISCOUNT"))
            {
                strTable = "T_PUR_DISCOUNTLIST";
            }
            else
            {
                strTable = "T_PUR_PRICELIST";
            }
            string sSql = string.Format("select top 1 1 from {0} ", strTable);
            sSql = string.Format(sSql + " where  fid =@Id and fcurrencyid=@currencyId");
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                new SqlParam("@currencyId", DbType.Int64, iCurrId),
                new SqlParam("@Id", DbType.Int64, iTypeId)
            };
            // "top 1 1" yields 1 when a match exists, and ExecuteScalar's fallback 0 covers no
            // match.
            int iCount = DBUtils.ExecuteScalar<int>(context, sSql, 0, liSqlpara.ToArray());
            if (iCount == 0)
            {
                bFlag = false;
            }
            return bFlag;
        }

        /// <summary>
        /// 取得没有维护过的币别ID
        /// </summary>
        /// <param name="context">上下文对象</param>
        /// <param name="strType">价目表类型</param>
        /// <param name="priceTypeCurrencys">价格定价方案Id与币别的组合</param>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<long, long>> GetNotFetchPriDisCurrency(Context context, string strType, IEnumerable<KeyValuePair<long, long>> priceTypeCurrencys)
        {
            // Returns the (list id, currency id) pairs that have no matching row in the chosen
            // list table. A null or empty input returns null. Example: input {(5,1),(5,2)} with
            // only (5,1) stored gives {(5,2)}.
            if (priceTypeCurrencys == null || priceTypeCurrencys.Count() < 1)
                return null;
            string strTable = "";
            if (StringUtils.EqualsIgnoreCase(strType, "DISCOUNT"))
            {
                strTable = "T_PUR_DISCOUNTLIST";
            }
            else
            {
                strTable = "T_PUR_PRICELIST";
            }
            //创建临时表，把数据写进来,目的为方便到数据库的价目表中去取没有维护过的币别Id
            IDBService svrDB = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            string tempTableName = svrDB.CreateTemporaryTableName(context);
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat("CREATE TABLE {0} (\n", tempTableName);
            strSql.AppendFormat("FId INT ,");
            strSql.AppendFormat("FCurrencyId INT );");
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(context, strSql.ToString());
                transactionScope.Complete();
            }
            strSql.Clear();
            strSql.AppendFormat("INSERT INTO {0}(FId, FCurrencyId)\n", tempTableName);
            // The temporary table name is already formatted in, but this AppendLine leaves {0} and
            // {1} as literal placeholders, which the loop fills per pair.
            strSql.AppendLine("VALUES ({0},{1});");
            //把价目表Id和币别组合成SQL语句，批量插入临时表中
            List<string> sqls = new List<string>();
            foreach (var item in priceTypeCurrencys)
            {
                sqls.Add(string.Format(strSql.ToString(), item.Key, item.Value));
            }
            // One INSERT per pair, all in a single batch whose size equals the pair count.
            DBUtils.ExecuteBatch(context, sqls, sqls.Count);
            strSql.Clear();

            // The NOT EXISTS anti-join keeps only temporary rows whose id and currency pair is
            // absent from the list table, and T1.* returns them as id, currency in that column
            // order.
            strSql.AppendFormat("SELECT T1.* FROM {0} T1 WHERE NOT EXISTS (SELECT 1 FROM {1} T2 WHERE T1.FId = T2.fid AND T1.FCurrencyId = T2.fcurrencyid)",
                tempTableName, strTable);
            List<KeyValuePair<long, long>> ret = new List<KeyValuePair<long, long>>();
            using (IDataReader reader = DBUtils.ExecuteReader(context, strSql.ToString()))
            {
                while (reader.Read())
                {
                    ret.Add(new KeyValuePair<long, long>(Convert.ToInt64(reader[0]), Convert.ToInt64(reader[1])));
                }
                reader.Close();
            }
            DropTmpTable(context, tempTableName);
            return ret;
        }
        /// <summary>
        /// 取汇率以及手续费换算率
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="iCurrencyFromId">从币种</param>
        /// <param name="iCurrencyToId">到币种</param>
        /// <param name="iRateTypeId">汇率类型</param>
        /// <param name="beginDate">生效日期</param>
        /// <param name="endDate">失效日期</param>
        /// <returns>返回汇率信息</returns>
        public KeyValuePair<decimal, int> GetExchangeRateAndDecimal(Context ctx, long iCurrencyFromId, long iCurrencyToId, long iRateTypeId, DateTime beginDate, DateTime endDate)
        {
            IFINServiceForCommon svrComm = IxbeNo.BD.Contracts.ServiceFactory.GetService<IFINServiceForCommon>(ctx);
            return svrComm.GetExchangeBusRateAndDecimal(ctx, iCurrencyFromId, iCurrencyToId, iRateTypeId, beginDate, endDate);
        }
        /// <summary>
        /// 取得元数据业务单元定义的枚举项
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="enumID"></param>
        /// <returns></returns>
        public List<EnumItem> GetEnumItem(Context ctx, string enumID)
        {
            // Joins enum items to their captions in the user's locale, whose LCID is inlined. An
            // unknown enumID, or one with no caption in that locale, gives an empty list.
            List<EnumItem> lstEnumItem = new List<EnumItem>();
            string sSql = string.Format("SELECT A.FENUMID,A.FVALUE,B.FCAPTION FROM T_META_FORMENUMITEM A INNER JOIN T_META_FORMENUMITEM_L B ON A.FENUMID=B.FENUMID WHERE B.FLOCALEID={0} AND A.FID=@enumId",
                ctx.UserLocale.LCID);
            using (IDataReader rd = DBUtils.ExecuteReader(ctx, sSql, new SqlParam("@enumId", DbType.String, enumID)))
            {
                while (rd.Read())
                {
                    EnumItem item = new EnumItem(new DynamicObject(EnumItem.EnumItemType))
                    {
                        EnumId = rd[0].ToString(),
                        Value = rd[1].ToString(),
                        Caption = new LocaleValue(rd[2].ToString(), ctx.UserLocale.LCID)
                    };
                    lstEnumItem.Add(item);
                }
                rd.Close();
            }
            return lstEnumItem;
        }

        /// <summary>
        /// 取得指定单据的被下游单据记录
        /// 返回单据编号逗号拼接
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formID"></param>
        /// <param name="dyBill"></param>
        /// <returns></returns>
        public string GetBillHookBillNo(Context ctx, string formID, IEnumerable<DynamicObject> dyBill)
        {
            // The form id, upper-cased with the invariant culture, picks the source bill table.
            // STK_INSTOCK maps to T_STK_INSTOCK and PUR_MRB maps to T_PUR_MRB. Any other form id
            // leaves strTable empty.
            IDBService svrDB = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            string tempTableName = svrDB.CreateTemporaryTableName(ctx);
            StringBuilder strSql = new StringBuilder();
            long iBillId = 0;
            StringBuilder strBillNo = new StringBuilder();
            List<string> lstSql = new List<string>();
            string strTable = "";
            switch (formID.ToUpperInvariant())
            {
                case "STK_INSTOCK":
                    strTable = "T_STK_INSTOCK";
                    break;
                case "PUR_MRB":
                    strTable = "T_PUR_MRB";
                    break;
            }

            strSql.AppendFormat("Create Table {0}\n", tempTableName);
            strSql.AppendLine("(");
            strSql.AppendLine("	FBillTypeID varchar(36) not null default('') ,");
            strSql.AppendLine("	FHookBillNo nvarchar(30) not null default(''),");
            strSql.AppendLine("	FStockBillID int not null default(0)");
            strSql.AppendLine(")");
            using (KDTransactionScope transactionScope = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(ctx, strSql.ToString());
                transactionScope.Complete();
            }
            strSql.Clear();
            int iCount = 0;
            // Adds one INSERT per bill. A bill Id that does not parse as Int64 leaves TryParse's
            // result at 0, and that 0 is inserted.
            foreach (DynamicObject dyData in dyBill)
            {
                iCount++;
                strSql.AppendFormat("INSERT INTO {0} (FStockBillID)", tempTableName);
                Int64.TryParse(dyData["Id"].ToString(), out iBillId);
                strSql.AppendFormat("SELECT {0}", iBillId.ToString());
                lstSql.Add(strSql.ToString());
                strSql.Clear();
            }
            // The first UPDATE copies each bill's type from the source table. The second needs
            // that type to find the hook log entry whose hooked bill id and type match. Both are
            // queued after the inserts, so order is preserved.
            strSql.AppendFormat("	UPDATE {0} AS T1 SET (FBillTypeID)=(\n", tempTableName);
            strSql.AppendFormat("	SELECT T2.FBillTypeID FROM {0} T2 WHERE T2.FID=T1.FStockBillID\n", strTable);
            strSql.AppendLine(" )");
            lstSql.Add(strSql.ToString());
            strSql.Clear();

            strSql.AppendFormat("	UPDATE {0} AS T1 SET (FHookBillNo)=(\n", tempTableName);
            strSql.AppendFormat("	SELECT T3.FBillNo FROM {0} T2 INNER JOIN {1} T3 ON T3.FID=T2.FID WHERE T2.FBillTypeID=T1.FBillTypeID AND T2.FHookedBillID=T1.FStockBillID",
                "T_HS_PURHOOKLOGENTRY", "T_HS_PURHOOKLOG");
            strSql.AppendLine(" )");
            lstSql.Add(strSql.ToString());
            strSql.Clear();
            // All inserts and both updates run as batches of 100 statements.
            DBUtils.ExecuteBatch(ctx, lstSql, 100);
            strSql.AppendFormat("SELECT FHookBillNo FROM {0}\n", tempTableName);
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, strSql.ToString()))
            {
                while (reader.Read())
                {
                    // Each row adds a comma and its hook bill number, and the leading comma is cut
                    // at the end. Rows without a hook keep the empty default. Example: "A", "" and
                    // "B" give ",A,,B" and return "A,,B". No rows give "".
                    strBillNo.AppendFormat(",{0}", reader["FHookBillNo"].ToString());
                }
                reader.Close();
            }
            DropTmpTable(ctx, tempTableName);
            if (strBillNo.Length <= 0)
            {
                return "";
            }
            return strBillNo.ToString().Substring(1);
        }
        #endregion
        #region 期初检查函数

        /// <summary>
        /// 单据日期不得小于库存组织启用日期、关账日期
        /// 返回值：为空则检查通过，否则为不通过的提示信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="stockOrgID"></param>
        /// <param name="ownerID"></param>
        /// <param name="ownerType"></param>
        /// <param name="billNo"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public string CheckDate(Context ctx, long stockOrgID, long ownerID, string ownerType, string billNo, DateTime dateTime)
        {
            // Returns an empty string when the date passes, or a localized message naming the
            // limit it breaks. The bill date is converted from the system time zone to the user's
            // time zone before every comparison.
            string strResult = string.Empty;
            DateTime dtLocal = ctx.SystemTimeZone.ConvertTime(dateTime, ctx.CurrentUserTimeZone);
            // A value of MaxSystemDateTime here means the stock organization has no close record,
            // and the branches below test for exactly that value.
            DateTime stkCloseDate = Convert.ToDateTime(GetStkCloseDateByOrgId(ctx, stockOrgID));

            // The owner rules apply only when the owner type is BD_OwnerOrg and the owner differs
            // from the stock organization. Every other call uses the stock organization's rules in
            // the final branch.
            if (ownerType == "BD_OwnerOrg" && stockOrgID != ownerID)
            {//货主业务
                DateTime ownerStkCloseDate = Convert.ToDateTime(GetStkCloseDateByOrgId(ctx, ownerID));
                // An owner with the stock function takes part through its own close date.
                // Otherwise only the stock organization's dates are checked.
                if (IsStockOrgId(ctx, ownerID))
                {//货主是库存组织，即库存业务
                    // When neither organization is closed, the date is checked against the stock
                    // organization's StockStartDate parameter. The test is strictly "less than",
                    // so a bill dated on the start date passes, and a missing parameter passes
                    // every date.
                    if (stkCloseDate == KDTimeZone.MaxSystemDateTime && ownerStkCloseDate == KDTimeZone.MaxSystemDateTime)
                    {//两个都没有关账，比较业务日期是否小于库存组织启用日期
                        object invInitPara = GetSystemProfile(ctx, stockOrgID, "STK_StockParameter", "StockStartDate", null);

                        if (invInitPara != null && dtLocal < Convert.ToDateTime(invInitPara))
                        {
                            strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于等于库存组织的库存启用日期{1}", "016002000000832", SubSystemType.SCM), dtLocal.ToShortDateString(), Convert.ToDateTime(invInitPara).ToShortDateString());

                        }
                    }
                    else if ((stkCloseDate != KDTimeZone.MaxSystemDateTime && ownerStkCloseDate == KDTimeZone.MaxSystemDateTime) || (stkCloseDate != KDTimeZone.MaxSystemDateTime && stkCloseDate >= ownerStkCloseDate))
                    {//库存组织已关账，货主没有，或库存组织关账日期大于等于货主关账日期，比较业务日期是否小于库存组织关账日期
                        // This branch applies when the stock organization is closed and the owner
                        // is not, or when the stock close date is on or after the owner's. The
                        // bill must be strictly later, so a date equal to the close date fails.
                        // Example: stock close on the 31st and owner close on the 30th reject a
                        // bill dated the 31st.
                        if (dtLocal <= stkCloseDate)
                        {
                            strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于库存组织的最后关账日期{1}", "016002000000833", SubSystemType.SCM), dtLocal.ToShortDateString(), stkCloseDate.ToShortDateString());
                        }
                    }
                    else
                    {//库存组织没关账或库存组织关账日期小于货主关账日期
                        // The remaining case is an owner that is closed while the stock
                        // organization is not, or an owner whose close date is the later one. The
                        // bill must then be strictly after the owner's close date.
                        if (dtLocal <= ownerStkCloseDate)
                        {//比较业务日期是否小于货主关账日期
                            strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于货主的最后关账日期{1}", "016002000000834", SubSystemType.SCM), dtLocal.ToShortDateString(), ownerStkCloseDate.ToShortDateString());
                        }
                    }
                }
                else
                {//货主不是库存组织,不是库存业务
                    // Same two-way rule as the non-owner branch. Without a stock close date the
                    // start date applies, and with one the bill must be strictly later.
                    if (stkCloseDate == KDTimeZone.MaxSystemDateTime)
                    {//库存组织没关账，比较业务日期是否小于库存组织的启用日期
                        object invInitPara = GetSystemProfile(ctx, stockOrgID, "STK_StockParameter", "StockStartDate", null);
                        if (invInitPara != null && dtLocal < Convert.ToDateTime(invInitPara))
                        {
                            strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于等于库存组织的库存启用日期{1}", "016002000000832", SubSystemType.SCM), dtLocal.ToShortDateString(), Convert.ToDateTime(invInitPara).ToShortDateString());
                        }
                    }
                    else
                    {//库存组织已关账
                        if (dtLocal <= stkCloseDate)
                        {//比较业务日期是否小于库存组织关账日期
                            strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于库存组织的最后关账日期{1}", "016002000000833", SubSystemType.SCM), dtLocal.ToShortDateString(), stkCloseDate.ToShortDateString());
                        }
                    }
                }
            }
            else
            {//不是货主业务
                // Not owner business: the stock organization's close date applies if present, and
                // its start date otherwise.
                if (stkCloseDate == KDTimeZone.MaxSystemDateTime)
                {//库存组织没关账，比较业务日期是否小于库存组织的启用日期
                    object invInitPara = GetSystemProfile(ctx, stockOrgID, "STK_StockParameter", "StockStartDate", null);
                    if (invInitPara != null && dtLocal < Convert.ToDateTime(invInitPara))
                    {
                        strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于等于库存组织的库存启用日期{1}", "016002000000832", SubSystemType.SCM), dtLocal.ToShortDateString(), Convert.ToDateTime(invInitPara).ToShortDateString());
                    }
                }
                else
                {//库存组织已关账
                    if (dtLocal <= stkCloseDate)
                    {//比较业务日期是否小于库存组织关账日期
                        strResult = string.Format(ResManager.LoadKDString("单据日期{0}必须大于库存组织的最后关账日期{1}", "016002000000833", SubSystemType.SCM), dtLocal.ToShortDateString(), stkCloseDate.ToShortDateString());
                    }
                }
            }
            return strResult;
        }

        public bool GetBizRelation(Context ctx, long brtypeid, long relationid)
        {
            // Returns true when any business relation of type brtypeid has an entry whose relation
            // organization is relationid.
            bool r = true;
            string sql = string.Format(@"SELECT TOP 1 1 FROM T_ORG_BIZRELATION A INNER JOIN T_ORG_BIZRELATIONENTRY B ON A.FBIZRELATIONID=B.FBIZRELATIONID
                                        WHERE  A.FBRTYPEID=@BRTYPEID AND B.FRELATIONORGID=@RELATIONID");
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                new SqlParam("@brtypeid", DbType.Int64, brtypeid),
                new SqlParam("@relationid", DbType.Int64, relationid)
            };
            int iCount = DBUtils.ExecuteScalar<int>(ctx, sql, 0, liSqlpara.ToArray());
            if (iCount == 0)
            {
                r = false;
            }
            return r;
        }

        /// <summary>
        /// 获取客户物料信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="custMatID"></param>
        /// <param name="customerID"></param>
        /// <returns></returns>
        public string GetCustomMaterialInfo(Context ctx, string custMatID, long customerID)
        {
            //客户物料码（主数据）从具体单据体中Import导入
            string custMatSql = string.Format(@"SELECT  FNUMBER,FCUSTID,FNAME,FMATERIALID FROM T_SAL_CUSTMATERIAL WHERE FID=@CustMatID AND  FCUSTID=@CUSTMASTERID ");
            // Returns FMATERIALID of the customer-material row with this id and customer. If
            // several rows match, the last one read wins. No match returns an empty string.
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                new SqlParam("@CustMatID", DbType.String, custMatID),
                new SqlParam("@CUSTMASTERID", DbType.Int64, customerID),

            };
            string strMaterialId = string.Empty;
            using (IDataReader r = DBUtils.ExecuteReader(ctx, custMatSql, liSqlpara))
            {
                while (r.Read())
                {
                    strMaterialId = r["FMATERIALID"].ToString();
                }
                r.Close();
            }
            return strMaterialId;
        }


        /// <summary>
        /// 采用物料和客户ID获取客户物料串
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialID"></param>
        /// <param name="customerID"></param>
        /// <returns></returns>
        public List<CustomerMaterialResult> GetRelativeCodeByMaterial(Context ctx, string materialID, long customerID)
        {
            //客户物料码（主数据）从具体单据体中Import导入
            string custMatSql = string.Format(@"SELECT Top 1 FID, FNUMBER,FCUSTID,FNAME,FMATERIALID FROM T_SAL_CUSTMATERIAL WHERE FMATERIALID=@MaterialId AND  FCUSTID=@CUSTMASTERID ");
            // TOP 1 caps the result at one entry, so the list is empty or holds a single item with
            // the row's FID and FNUMBER.
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                new SqlParam("@MaterialId", DbType.String, materialID),
                new SqlParam("@CUSTMASTERID", DbType.Int64, customerID),

            };
            CustomerMaterialResult relativeCodeEntity = null;
            List<CustomerMaterialResult> relativeCodeList = new List<CustomerMaterialResult>();
            using (IDataReader r = DBUtils.ExecuteReader(ctx, custMatSql, liSqlpara))
            {
                while (r.Read())
                {
                    relativeCodeEntity = new CustomerMaterialResult();
                    relativeCodeEntity.Fid = r["FID"].ToString();
                    relativeCodeEntity.FNumber = r["FNUMBER"].ToString();
                    relativeCodeList.Add(relativeCodeEntity);
                }
                r.Close();
            }
            return relativeCodeList;
        }

        /// <summary>
        /// 根据数据包返回库存数据实体
        /// 返回库存数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dataEntity"></param>
        /// <returns></returns>
        public STK_Inventory GetInventoryData(Context ctx, STK_Inventory dataEntity)
        {
            // Builds the SELECT, WHERE and GROUP BY fragments side by side, adding one dimension
            // for each filter set on the entity. Numeric ids are inlined, and text filters are
            // bound as parameters.
            StringBuilder strSql = new StringBuilder();
            StringBuilder strQuery = new StringBuilder("SELECT ");
            StringBuilder strWhere = new StringBuilder(" WHERE ");
            StringBuilder strGroup = new StringBuilder(" GROUP BY ");
            List<SqlParam> sqlParams = new List<SqlParam>();
            //库存组织
            if (dataEntity.StockOrgId > 0)
            {
                // The stock organization fragment has no leading comma or AND. Every later
                // fragment starts with one, so they assume this first fragment is present.
                strQuery.Append("t1.");
                strQuery.AppendLine("FStockOrgId");
                strWhere.Append("t1.");
                strWhere.Append("FStockOrgId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.StockOrgId.ToString());
                strGroup.Append("t1.");
                strGroup.AppendLine("FStockOrgId");
            }
            //物料
            if (dataEntity.MaterialId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FMaterialId");
                // The material filter tests the joined material row (tm), matched by master id and
                // use organization, while the select list and grouping use t1.FMaterialId.
                strWhere.Append(" AND tm.FMATERIALID=");
                strWhere.AppendLine(dataEntity.MaterialId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FMaterialId");
            }
            //仓管员
            if (dataEntity.KeeperId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FKeeperId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FKeeperId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.KeeperId.ToString());
                strGroup.Append(",");
                strGroup.AppendLine("FKeeperId");
            }
            //仓管员类型
            if (!string.IsNullOrWhiteSpace(dataEntity.KeeperTypeId))
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FKeeperTypeId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FKeeperTypeId");
                strWhere.AppendLine("=@KeeperTypeId");
                sqlParams.Add(new SqlParam("@KeeperTypeId", DbType.String, dataEntity.KeeperTypeId));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FKeeperTypeId");
            }
            //货主类型
            if (!string.IsNullOrWhiteSpace(dataEntity.OwnerTypeId))
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FOwnerTypeId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FOwnerTypeId");
                strWhere.AppendLine("=@OwnerTypeId");
                sqlParams.Add(new SqlParam("@OwnerTypeId", DbType.String, dataEntity.OwnerTypeId));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FOwnerTypeId");
            }
            //货主
            if (dataEntity.OwnerId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FOwnerId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FOwnerId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.OwnerId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FOwnerId");
            }
            //仓库
            if (dataEntity.StockId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FStockId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FStockId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.StockId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FStockId");
            }
            //库位
            if (dataEntity.StockLocId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FStockLocId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FStockLocId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.StockLocId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FStockLocId");
            }
            //单位
            if (dataEntity.StockUnitId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FStockUnitId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FStockUnitId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.StockUnitId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FStockUnitId");
            }
            //辅助属性
            if (dataEntity.AuxPropId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FAuxPropId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FAuxPropId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.AuxPropId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FAuxPropId");
            }
            //BOM
            if (dataEntity.BOMID > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FBOMId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FBOMId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.BOMID.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FBOMId");
            }
            //批号
            if (!string.IsNullOrWhiteSpace(dataEntity.LotText))
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FLot");
                // The lot is matched on its number through the TL join, while the grouping uses
                // the lot id stored on the inventory row.
                strWhere.Append(" AND TL.FNUMBER = @LotText").AppendLine();
                sqlParams.Add(new SqlParam("@LotText", DbType.String, dataEntity.LotText));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FLot");
            }
            //Mto单号
            if (!string.IsNullOrWhiteSpace(dataEntity.MTONo))
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FMtoNo");
                strWhere.Append(" AND t1.");
                strWhere.Append("FMtoNo");
                strWhere.AppendLine("=@MtoNo");
                sqlParams.Add(new SqlParam("@MtoNo", DbType.String, dataEntity.MTONo));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FMtoNo");
            }
            //项目号
            if (!string.IsNullOrWhiteSpace(dataEntity.ProjectNo))
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FProjectNo");
                strWhere.Append(" AND t1.");
                strWhere.Append("FProjectNo");
                strWhere.AppendLine("=@ProjectNo");
                sqlParams.Add(new SqlParam("@ProjectNo", DbType.String, dataEntity.ProjectNo));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FProjectNo");
            }
            //生产日期
            if (DateTime.Compare(DateTime.Parse("1900/01/01"), dataEntity.ProduceDate) != 0)
            {
                // 1900/01/01, parsed with the current culture, is the "no date" sentinel. Any
                // other value is added as an equality test, with the literal text coming from
                // GetDateFormat.
                strQuery.Append(",t1.");
                strQuery.AppendLine("FProduceDate");
                strWhere.Append(" AND t1.");
                strWhere.Append("FProduceDate");
                strWhere.Append("=");
                strWhere.AppendLine(GetDateFormat(ctx, dataEntity.ProduceDate));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FProduceDate");
            }
            //失效日期
            if (DateTime.Compare(DateTime.Parse("1900/01/01"), dataEntity.ExpiryDate) != 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FExpiryDate");
                strWhere.Append(" AND t1.");
                strWhere.Append("FExpiryDate");
                strWhere.Append("=");
                strWhere.AppendLine(GetDateFormat(ctx, dataEntity.ExpiryDate));
                strGroup.Append(",t1.");
                strGroup.AppendLine("FExpiryDate");
            }
            if (dataEntity.StockStatusId > 0)
            {
                strQuery.Append(",t1.");
                strQuery.AppendLine("FStockStatusId");
                strWhere.Append(" AND t1.");
                strWhere.Append("FStockStatusId");
                strWhere.Append("=");
                strWhere.AppendLine(dataEntity.StockStatusId.ToString());
                strGroup.Append(",t1.");
                strGroup.AppendLine("FStockStatusId");
            }

            // 7 is the length of "SELECT ". If no dimension was added, the entity comes back
            // unchanged and no query runs.
            if (strQuery.Length <= 7)
            {
                return dataEntity;
            }
            // Both quantity columns are summed over the group: FBaseQty as FBASEQTY and FSecQty as
            // FSECQTY.
            strQuery.Append(",");
            strQuery.AppendFormat(" SUM(t1.{0}) AS FBASEQTY ", "FBaseQty").AppendLine();
            strQuery.Append(",");
            strQuery.AppendFormat(" SUM(t1.{0}) AS FSECQTY ", "FSecQty").AppendLine();
            strSql.AppendLine(strQuery.ToString());
            strSql.AppendLine(" FROM T_STK_INVENTORY t1 ");
            strSql.AppendLine(" LEFT JOIN T_BD_MATERIAL    tm ON t1.FMATERIALID = tm.FMASTERID AND t1.FSTOCKORGID = tm.FUSEORGID ");
            strSql.AppendLine(" LEFT JOIN T_BD_LOTMASTER   TL ON TL.FUSEORGID = tm.FUSEORGID AND TL.FMASTERID = t1.FLOT ");
            strSql.AppendLine(strWhere.ToString());
            strSql.AppendLine(strGroup.ToString());

            using (IDataReader reader = DBUtils.ExecuteReader(ctx, strSql.ToString(), sqlParams))
            {
                IConvertService svrConvert = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
                // If the grouping still yields several rows, the last row read sets the
                // quantities. Qty is BaseQty converted to the entity's stock unit. With no rows,
                // the quantities keep their incoming values.
                while (reader.Read())
                {
                    dataEntity.BaseQty = Convert.ToDecimal(reader["FBASEQTY"]);
                    dataEntity.SecQty = Convert.ToDecimal(reader["FSECQTY"]);
                    dataEntity.Qty = svrConvert.GetDestUnitQtyByBaseQty(ctx, dataEntity.MaterialId, dataEntity.StockUnitId, dataEntity.BaseQty);
                }
                reader.Close();
            }
            return dataEntity;
        }

        /// <summary>
        /// 获取料品状态Id
        /// 先用指定的库存状态，
        /// 其次用符合类型的第一条库存状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="statusfiltertype"></param>
        /// <param name="statustype"></param>
        /// <param name="statusid"></param>
        /// <returns></returns>
        public long GetDefStockStatus(Context ctx, string statusfiltertype, string statustype, long statusid)
        {
            // Returns -1 when neither query branch yields a row. Both comma lists are turned into
            // bound parameters by BuildInListParams.
            long iStockStatus = -1;
            List<SqlParam> sqlParams = new List<SqlParam>();
            string filterTypeList = BuildInListParams(statusfiltertype, "@FilterType", sqlParams);
            string statusTypeList = BuildInListParams(statustype, "@StatusType", sqlParams);
            // The first branch returns the requested statusid only if its type is in the filter
            // list, with -1 in the second column. The second branch returns the first status whose
            // type is in both lists, with -1 in the first column. The requested row is preferred
            // whatever order the rows are read in.
            string sql = string.Format(@"SELECT ISNULL(FSTOCKSTATUSID,-1) AS FDEFSTOCKSTATUS,-1 AS FSTOCKSTATUSID FROM T_BD_STOCKSTATUS WHERE FSTOCKSTATUSID={0} AND FTYPE IN ({1})
UNION
SELECT TOP 1 -1,isnull(FSTOCKSTATUSID,-1) FROM T_BD_STOCKSTATUS
WHERE FTYPE IN ({1})
AND FTYPE IN ({2})", statusid, filterTypeList, statusTypeList);

            using (IDataReader dr = DBUtils.ExecuteReader(ctx, sql, sqlParams))
            {
                while (dr.Read())
                {
                    // Example: status 8 has a type listed in the filter, filter "'1','2'", status
                    // type "2". The rows are (8,-1) and (-1, first status of type 2), and 8 is
                    // returned. If 8's type were not listed, only the second row would come back
                    // and its id would be returned.
                    if (dr["FDefStockStatus"].ToString() != "-1")
                    {
                        iStockStatus = Convert.ToInt64(dr["FDefStockStatus"].ToString());
                        break;
                    }
                    else
                    {
                        iStockStatus = Convert.ToInt64(dr["FStockStatusID"].ToString());
                    }
                }
                dr.Close();
            }
            return iStockStatus;
        }

        private static string BuildInListParams(string values, string prefix, List<SqlParam> sqlParams)
        {
            List<string> names = new List<string>();
            foreach (string item in (values ?? string.Empty).Split(','))
            {
                string name = prefix + names.Count.ToString();
                names.Add(name);
                sqlParams.Add(new SqlParam(name, DbType.String, item.Trim().Trim('\'')));
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Accepts only non-empty names made of letters, digits and underscores.
        /// char.IsLetterOrDigit also accepts non-ASCII letters. SetStatus calls it before placing
        /// names into SQL text.
        /// </summary>
        private static bool IsSqlIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }
        /// <summary>
        /// 通过库存状态ID，反写其类型
        /// </summary>
        /// <param name="context"></param>
        /// <param name="lDefaultStockStatusId"></param>
        /// <returns></returns>
        public long GetDefStockStatusType(Context context, long lDefaultStockStatusId)
        {
            // Reads FTYPE for the given status id. It returns -1 when no status has that id.
            long iStockStatusType = -1;
            string sql = string.Format(@"SELECT FTYPE FROM T_BD_STOCKSTATUS WHERE FSTOCKSTATUSID = {0}", lDefaultStockStatusId);
            using (IDataReader dr = DBUtils.ExecuteReader(context, sql))
            {
                if (dr.Read())
                {
                    iStockStatusType = Convert.ToInt64(dr["FType"]);
                }
            }
            return iStockStatusType;
        }

        /// <summary>
        /// 根据数据库类型获取对应的日期格式
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public string GetDateFormat(Context ctx, DateTime dt)
        {
            // On Oracle the date is written with the invariant pattern yyyy-MM-dd HH-mm-ss inside
            // to_date, using the matching mask. On any other database it is quoted dt.ToString()
            // in the current culture.
            string strDate = string.Empty;
            if (ctx.DatabaseType == DatabaseType.Oracle)
            {
                strDate = string.Format("to_date('{0}','yyyy-mm-dd hh24-mi-ss')", dt.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
            }
            else
            {
                strDate = string.Format("'{0}'", dt.ToString());
            }

            return strDate;
        }

        /// <summary>
        /// 是否存在某个库存组织下的库存初始化日志（表示库存已初始化）
        /// </summary>
        /// <param name="ctx">Context</param>
        /// <param name="orgId">组织ID</param>
        /// <returns>true:已生成库存初始化日志，false:未生成库存初始化日志</returns>
        public bool HaveStockInitCloseRecord(Context ctx, long orgId)
        {
            // True only when exactly one organization-level (account book 0) STK row has
            // IsInvEndInitial set to '1'. An id below 1 returns false without a query.
            if (orgId < 1)
            {
                return false;
            }
            string sql = string.Format(@"SELECT COUNT(1) FROM T_BAS_SYSTEMPROFILE  
                    WHERE FCATEGORY = 'STK' AND FACCOUNTBOOKID = 0 AND FORGID = {0} 
                    AND FKEY = 'IsInvEndInitial' AND FVALUE = '1'", orgId);
            int iCount = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<int>(ctx,
                sql, 0);
            return iCount == 1 ? true : false;
        }

        /// <summary>
        /// 判断源单据是否已经生成凭证
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fromId"></param>
        /// <param name="billId"></param>
        /// <returns>true，已生成：false,未生成</returns>
        public bool IsBuildVoucher(Context ctx, string fromId, long billId)
        {
            // A blank form id or a non-positive bill id returns false without a query. Otherwise
            // any voucher row for the source key and id makes the scalar 1.
            if (string.IsNullOrWhiteSpace(fromId) || billId <= 0)
            {
                return false;
            }
            string sql = "select 1  as FID from t_bas_Voucher where FSourceBillKey=@SourceBillKey and FSourceBillID=@SourceBillID";
            int iCount = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<int>(ctx,
                 sql, 0, new SqlParam("@SourceBillKey", DbType.String, fromId),
                             new SqlParam("@SourceBillID", DbType.Int64, billId));
            if (iCount > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据物料ID，Bom是否启用（根据默认物料库类型为标准BOM/默认BOM，查询是否为启用）
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="lMaterialId">物料ID</param>
        /// <returns>是否启用</returns>
        public long GetBomIsEnableByMaterialId(Context context, long lMaterialId)
        {
            // Returns FISENABLE for inventory property 10003 of the material. Material id 0 and a
            // missing row both return 0.
            if (lMaterialId == 0)
            {
                return 0;
            }
            long lRetId = 0;
            string sql = @"SELECT FISENABLE FROM t_BD_MaterialInvPty WHERE FINVPTYID = 10003 AND FMATERIALID = @FMATERIALID";
            lRetId = DBUtils.ExecuteScalar<long>(context,
                sql, 0, new SqlParam("@FMATERIALID", DbType.Int64, lMaterialId));
            return lRetId;
        }
        #endregion

        #region 通用过滤


        /// <summary>
        /// 根据单据类型和过滤条件字段取得单据的库存范围，并取到结果
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sBillType">单据类型</param>
        /// <param name="fieldKey">字段Key</param>
        /// <returns></returns>
        public bool GetStockFieldFilter(Context context, string sBillType, string fieldKey)
        {
            // The sense is inverted: a matching row with document status 'C' and forbid status
            // other than 'B' makes the result false, and no such row gives true. fieldKey is bound
            // as the FSTOCKID value.
            bool bReturn = true;
            string strSql = "SELECT COUNT(1) FROM T_DE_FilterDeptStock WHERE FBILLTYPE = @FBILLTYPE AND FSTOCKID = @FSTOCKID ";
            strSql += " AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS <> 'B' ";
            List<SqlParam> liSqlpara = new List<SqlParam>()
            {
                new SqlParam("@FBILLTYPE", DbType.String, sBillType),
                new SqlParam("@FSTOCKID", DbType.String, fieldKey)
            };
            long lCount = DBUtils.ExecuteScalar<long>(context, strSql, 0, liSqlpara.ToArray());
            if (lCount > 0)
            {
                bReturn = false;
            }
            return bReturn;
        }


        /// <summary>
        /// 取得库存单据调出方被允许的装配作业中心内的生产线ids
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="lstOutStockLine">出方的生产线ids</param>
        /// <returns>生产内的调入方的生产线</returns>
        public List<long> GetOutStockLineOrgId(Context ctx, List<long> lstOutStockLine)
        {
            // The route ids are inlined. The dialect SQL compares validity dates with today's
            // date, using style 23 to drop the time part. Only entries of routes with status 'C'
            // and forbid status 'A' that are valid today are returned. The double-dash lines are
            // SQL comments and do not filter.
            string sqlWhere = string.Format(@"/*dialect*/ SELECT TSDRE.FSHOPID
            FROM t_SCMS_DistributeRoute TSDR 
            INNER JOIN t_SCMS_DistributeRouteEntity TSDRE ON TSDRE.FID = TSDR.FID
            WHERE TSDR.FID in ({0})
            AND TSDR.FDOCUMENTSTATUS = 'C' AND TSDR.FFORBIDSTATUS = 'A' 
            AND TSDRE.FValidDate <= CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) AND TSDRE.FInvalidDate >= CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) 
            --AND NOT EXISTS(SELECT 1 FROM t_SCMS_DistributeRoute T 
                --INNER JOIN t_SCMS_DistributeRouteEntity TE ON TE.FID = T.FID 
                --WHERE T.FDistributeOrgId = TSDR.FDISTRIBUTEORGID AND T.FDocumentStatus = 'C' AND T.FForbidStatus  = 'A' 
                --AND TE.FSHOPID = TSDRE.FSHOPID AND TE.FInValidDate = TSDRE.FValidDate 
                --AND TE.FValidDate <= CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) AND TE.FInvalidDate >= CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) ) ;", string.Join(",", lstOutStockLine));
            DynamicObjectCollection dyResult = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sqlWhere);
            if (dyResult.Count == 0)
            {
                return new List<long>();
            }
            else
            {
                // Returns each qualifying entry's FSHOPID. No rows give a new empty list rather
                // than null.
                return dyResult.Select(p => Convert.ToInt64(p["FSHOPID"])).ToList();
            }
        }

        #endregion

        #region 通用插件方法

        /// <summary>
        /// 根据mac地址取站点Id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="mac"></param>
        /// <returns></returns>
        public long GetStationIdByMac(Context ctx, string mac)
        {
            // Returns the FID of one approved station row for the MAC, or 0 when none exists. TOP
            // 1 has no ORDER BY.
            long stationId = 0;
            string sSql = @"SELECT TOP 1 FID FROM POS_StationMacIP WHERE FDOCUMENTSTATUS = 'C' AND HOSTMACIP = @Mac";
            DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam("@Mac", DbType.String, mac));
            if (dyCol.Count > 0)
            {
                stationId = Convert.ToInt64(dyCol[0][0]);
            }
            return stationId;
        }

        /// <summary>
        /// 预防占多次Id
        /// </summary>
        /// <param name="sTableName"></param>
        /// <param name="sDisableColumn"></param>
        /// <param name="sDisableValue"></param>
        /// <param name="lCurFID"></param>
        public void SetStatus(Context ctx, string sTableName, string sDisableColumn,
            string sDisableValue, long lCurFID)
        {
            // The table and column names are formatted into the UPDATE, so both must pass
            // IsSqlIdentifier. Either failure throws ArgumentException naming the parameter.
            if (!IsSqlIdentifier(sTableName))
            {
                throw new ArgumentException("sTableName");
            }
            if (!IsSqlIdentifier(sDisableColumn))
            {
                throw new ArgumentException("sDisableColumn");
            }
            // Sets the row's document status to 'C' and the named column to the bound value. The
            // row is picked by the inlined FID.
            string sSql = string.Format(@"UPDATE {0} SET FDOCUMENTSTATUS = 'C' , {1} = @DisableValue WHERE FID = {2}",
                sTableName, sDisableColumn, lCurFID);
            DBUtils.ExecuteDynamicObject(ctx, sSql, null, null, CommandType.Text, new SqlParam("@DisableValue", DbType.String, sDisableValue));
        }
        /// <summary>
        /// 根据金额，日期，作用组织和组织类型取金额赠送方案的详细记录
        /// </summary>
        /// <param name="ctx"></param> 
        /// <param name="sCardKind"></param>
        /// <param name="dAmt"></param>
        /// <param name="dDate"></param>
        /// <param name="lUseOrgID"></param>
        /// <param name="prefkind"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetPresentAmount(Context ctx, string sCardKind, decimal dAmt, DateTime dDate, long lUseOrgID, int prefkind = 0)
        {
            // Tiers are matched on the absolute amount, but the present amount uses the signed
            // dAmt. Example: dAmt -200 matches a 100–500 tier. With ratio style '1' and rate 5 it
            // gives -10. With a fixed amount of 30 it gives -30.
            decimal newAmt = dAmt;
            // 处理负数赠送，取正数作比较
            if (newAmt < 0)
            {
                newAmt = -newAmt;
            }

            // ToShortDateString uses the current culture, and the result is compared as text with
            // the calendar entry's FDATE.
            string sDate = dDate.ToShortDateString();//转字符型，只有年月日
            //查赠送时段内的金额赠送方案
            StringBuilder strSql = new StringBuilder();

            //判断赠送折扣类型，如果为阶梯按比例赠送，则根据设置的比例赠送折扣
            //如果为"按满额赠送折扣"，则根据条件筛选赠送折扣
            strSql.AppendLine(string.Format(@"SELECT FPREFKIND,CASE FPREFSTYLE WHEN '1' THEN {0} * FRATE*0.01 ELSE CASE WHEN {0} < 0 THEN (0 - FAMOUNT) ELSE FAMOUNT END END AS FPRESENTAMT,FRATE, FCOUPONID, FCOUPONQTY,FRETURNNUM ", dAmt));
            strSql.AppendLine(@"FROM T_CRM_RechPrefSchemeDetail R ");
            strSql.AppendLine(@"INNER JOIN T_CRM_RECHPREFSCHEME RH ON RH.FID = R.FID ");
            strSql.AppendLine(@"INNER JOIN T_CRM_SCHEMECALENDARENTRY SE ON SE.FSTORESCHEME = R.FID ");
            strSql.AppendFormat(@" WHERE RH.FUSEORGID = {2} AND RH.FFORBIDSTATUS = 'A'  And SE.FISENABLE='1' AND RH.FDOCUMENTSTATUS = 'C' AND SE.FDATE  = '{0}' 
                AND R.FLOWERAMT <={1} AND R.FUPPERAMT >{1} AND R.FCARDKIND = @CardKind ", sDate, newAmt, lUseOrgID);
            // A prefkind of 0 or less leaves the preference kind unfiltered.
            if (prefkind > 0)
            {
                strSql.AppendFormat(@" AND R.FPREFKIND={0}", prefkind);
            }
            // The scheme's calendar header must also be approved, not forbidden, and belong to the
            // same use organization.
            strSql.AppendFormat(@" AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID={0}  AND O.FID=SE.FID)", lUseOrgID);
            return DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, CommandType.Text, new SqlParam("@CardKind", DbType.String, sCardKind));
        }
        #endregion

        /// <summary>
        /// 获取业务组织的默认币种(调拨，订单，拣货装箱，发票等单据均已用库存过滤掉了可用性检查)
        /// </summary>
        /// <param name="subOrgId">业务组织内码</param>
        /// <param name="acctSystemId">会计核算体系内码</param>
        public CurrencyInfo GetDefCurrencyInfo(Context ctx, long subOrgId, long acctSystemId = 0)
        {
            // 首先查缓存
            if (CurrencyList.ContainsKey(subOrgId))
            {
                // The static dictionary is consulted first, keyed by sub-organization id and
                // shared by all instances.
                return CurrencyList[subOrgId];
            }
            CurrencyInfo currencyInfo = new CurrencyInfo();
            IFINServiceForCommon svrComm = IxbeNo.BD.Contracts.ServiceFactory.GetService<IFINServiceForCommon>(ctx);
            JSONObject objRet = svrComm.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, subOrgId, acctSystemId);

            // A null reply from the finance service leaves a CurrencyInfo with default fields.
            // Otherwise FCyForID and FRateType fill the settlement currency and exchange type.
            if (objRet != null)
            {
                currencyInfo.SettleCurrID = Convert.ToInt64(objRet["FCyForID"]);
                currencyInfo.ExchangeTypeID = Convert.ToInt64(objRet["FRateType"]);
            }
            return currencyInfo;
        }


        /// <summary>
        /// 获取业务组织的默认币种和汇率类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="subOrgId">业务组织内码</param>
        /// <returns>包含默认币种和汇率类型的JSON对象</returns>
        public JSONObject GetDefCurrencyAndExchangeTypeByBizOrgID(Context ctx, long subOrgId)
        {
            IFINServiceForCommon svrComm = IxbeNo.BD.Contracts.ServiceFactory.GetService<IFINServiceForCommon>(ctx);
            // Same finance service call as GetDefCurrencyInfo without an accounting system id,
            // returning the raw JSON object.
            return svrComm.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, subOrgId);
        }

        /// <summary>
        /// Static, so its contents are shared across every CommonService instance and read by
        /// GetDefCurrencyInfo.
        /// </summary>
        private static Dictionary<long, CurrencyInfo> CurrencyList = new Dictionary<long, CurrencyInfo>();

        /// <summary>
        /// 根据单据Id获取单据的业务元数据
        /// </summary>
        /// <param name="formId">单据ID</param>
        /// <returns>返回业务元数据，或者是集合</returns>
        public static BusinessInfo GetBuisnessInfo(Context ctx, string formId)
        {
            // Uses the static metaService instance. The loaded metadata must be a FormMetadata, or
            // the cast throws.
            var form = metaService.Load(ctx, formId);
            return ((FormMetadata)form).BusinessInfo;
        }
        /// <summary>
        /// 自动生成单据编号，如果count为0 则是根据单据返回编号，如果count >0 则是批量生成传入数量的，如果同时为count==0和tmpObjs==null时则返回空值
        /// </summary>
        /// <param name="businessInfo">元数据</param>
        /// <param name="count">批量生成</param>
        /// <param name="tmpObjs">情况编码原数据</param>
        /// <returns>编码信息（逐条返回）</returns>
        public List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo businessInfo, int count = 0, List<DynamicObject> tmpObjs = null)
        {
            // With no objects supplied, count blank objects of the form's type are created. count
            // 0 and null objects give an empty array to the code rule service.
            if (tmpObjs == null)
            {
                //先获取实体
                tmpObjs = new List<DynamicObject>();
                var dynObjtype = businessInfo.GetDynamicObjectType();
                for (int i = 0; i < count; i++)
                {
                    tmpObjs.Add(new DynamicObject(dynObjtype));
                }
            }
            //生成结果定义
            Dictionary<string, object> formOption = new Dictionary<string, object>();
            formOption["CodeTime"] = 0;   //生成编码规则的时间
            formOption["UpdateMaxNum"] = 1;  //非严格测试情况下，自动更新当前号到结果中

            //返回一个无序的根据单据返回的编号
            return (new BillCodeRuleService(ctx, businessInfo))
                .GetBillNo(tmpObjs.ToArray(), formOption, "");

        }

        public List<BillNoInfo> GetBillNo(Context ctx, string formId, int count = 0, List<DynamicObject> tmpObjs = null)
        {
            // Resolves the form id to its business info through GetBuisnessInfo and reuses the
            // BusinessInfo overload.
            var businessInfo = GetBuisnessInfo(ctx, formId);
            return GetBillNo(ctx, businessInfo, count, tmpObjs);
        }
        /// <summary>
        /// 获取创建者组织Id下面被转发的组织内码集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="creatorOrgId">创建者组织Id</param>
        /// <returns></returns>
        public static List<int> GetDispatchedOrgIds(Context ctx, int creatorOrgId)
        {
            // A non-positive id returns an empty list. Only the first row's FDispatchOrgId is
            // used, and it is read as a comma-separated list of ints. Example: "3,5" gives {3,5}
            // and "7" gives {7}. A non-numeric piece throws FormatException.
            List<int> dispatchOrgIds = new List<int>();
            if (creatorOrgId <= 0)
            {
                return dispatchOrgIds;
            }
            string sqlWhere = string.Format(
                @"/*dialect*/ select FDispatchOrgId from T_CRM_GUESTCARD_DISP where FCreatorOrgId={0} ",
                creatorOrgId);
            DynamicObjectCollection dyResult = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sqlWhere);
            if (dyResult.Count > 0)
            {
                string dispatchOrgId = dyResult[0]["FDispatchOrgId"].ToString();
                if (string.IsNullOrEmpty(dispatchOrgId))
                {
                    return dispatchOrgIds;
                }
                if (dispatchOrgId.IndexOf(",") < 0)
                {
                    dispatchOrgIds.Add(int.Parse(dispatchOrgId));
                }
                else
                {
                    List<string> dispatchList = dispatchOrgId.Split(',').ToList();
                    foreach (var item in dispatchList)
                    {
                        dispatchOrgIds.Add(int.Parse(item));
                    }

                }
            }
            return dispatchOrgIds;
        }


        /// <summary>
        /// 根据标识和单据ID取得单据单个属性的数据包（基础资料类型）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="ObjectId"></param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        public DynamicObject GetDynamicObjectValue(Context ctx, string key, string ObjectId, BusinessInfo businessInfo)
        {
            // key must name a lookup field. The referenced object is loaded from cache by id, and
            // an empty result gives null.
            object[] ids = { ObjectId };

            ILookUpField lookUpField = businessInfo.GetField(key) as ILookUpField;
            DynamicObject[] obj = BusinessDataServiceHelper.LoadFromCache(ctx, ids, lookUpField.RefFormDynamicObjectType);

            if (obj.Count() <= 0)
            {
                return null;
            }

            return obj[0];
        }

        /// <summary>
        /// 根据标识和单据ID取得单据单个属性的数据包（F7弹框下的相关填充类型）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="ObjectId"></param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        public DynamicObject GetRelatedFlexDynamicObject(Context ctx, string key, long ObjectId, BusinessInfo businessInfo)
        {
            // Same as GetDynamicObjectValue, but for a related flex group field, loaded through
            // the view service cache.
            object[] ids = { ObjectId };

            Field field = businessInfo.GetField(key) as RelatedFlexGroupField;
            RelatedFlexGroupField relatedFlexField = (RelatedFlexGroupField)field;

            IViewService svrView = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            DynamicObject[] obj = svrView.LoadFromCache(ctx, ids, relatedFlexField.RefFormDynamicObjectType);

            if (obj.Count() <= 0)
            {
                return null;
            }

            return obj[0];
        }

        /// <summary>
        /// 取得当前单据类型对应的有权限的业务组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="View"></param>
        /// <returns>业务组织内码集合</returns>
        public List<long> GetPermissionOrg(Context ctx, IDynamicFormView View)
        {
            // Permission is checked against the parent view's form, its permission-control flag
            // and its subsystem, for a fixed permission item id.
            BusinessObject busiObj = new BusinessObject()
            {
                Id = View.ParentFormView.BillBusinessInfo.GetForm().Id,
                PermissionControl = View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = View.ParentFormView.Model.SubSytemId
            };

            List<long> ids = PermissionServiceHelper.GetPermissionOrg(ctx, busiObj, "6e44119a58cb4a8e86f6c385e14a17ad");

            return ids;

        }

        /// <summary>
        /// 数据包批量赋值，传入的依次是分录内码、关联分录内码、从哪里开始SetValueBatch、数据包集合
        /// </summary>
        /// <param name="cxt"></param>
        /// <param name="View"></param>
        /// <param name="fieldKey"></param>
        /// <param name="relateFieldkey"></param>
        /// <param name="rowIndex"></param>
        /// <param name="selectRows"></param>
        public void DoDataLookUpSetValueBatch(Context cxt, IDynamicFormView View, string fieldKey, string relateFieldkey, ref int rowIndex, ListSelectedRowCollection selectRows)
        {

            // Writes each selected record into fieldKey on consecutive entry rows starting at
            // rowIndex. On return, rowIndex is one row before the first written row when
            // relateFieldkey is set, and the last written row otherwise.
            IEnumerable<string> ids = selectRows.Select(p => p.PrimaryKeyValue);
            ILookUpField lookupfield = GetLookupField(View, fieldKey);
            var fieldappearance = View.LayoutInfo.GetFieldAppearance(fieldKey);
            DynamicObject[] srcData = BusinessDataServiceHelper.Load(cxt, ids.ToArray(), lookupfield.RefFormDynamicObjectType);

            //sampleData 数据样板行
            DynamicObject sampleData = null;
            if (relateFieldkey != "")
            {
                // The relate field's object on the starting row is the sample copied later into
                // rows whose relate field is still empty.
                sampleData = View.Model.GetValue(relateFieldkey, rowIndex) as DynamicObject;  //从哪里开始赋值。是从当前光标往下赋值，代表样板
            }
            //当前分录行数
            int rowCount = View.Model.GetEntryRowCount(fieldappearance.EntityKey);
            // A filled starting row is pushed below the filled range by the inserts and is replaced.
            bool startFilled = View.Model.GetValue(fieldKey, rowIndex) is DynamicObject;

            {
                //将此次所有变化暂时收集起来，不立即执行，最后作为一个整体触发
                View.RuleContainer.Suspend();

                //下一次放置数据包第一行的位置，由rowIndex引出
                for (int i = 0; i < srcData.Length; i++)
                {
                    //当前单元格内有值，则从当前单元格一行下插入
                    if (View.Model.GetValue(fieldKey, rowIndex) is DynamicObject)
                    {
                        // InsertEntryRow at rowIndex pushes the filled row down, so existing data
                        // is not overwritten. Example: rows [A, empty] starting at 0 with X and Y
                        // selected give [X, Y, A, empty] after the loop.
                        View.Model.InsertEntryRow(fieldappearance.EntityKey, rowIndex);
                    }
                    else
                    {
                        //如果设置的行数大于分录的行数 则新插入一行
                        if (rowIndex + 1 > rowCount)
                        {
                            // rowCount is read once before the loop. A new row is appended
                            // whenever the target index is at or past that count.
                            View.Model.CreateNewEntryRow(fieldappearance.EntityKey);
                        }
                    }
                    //设置当前光标到指定行
                    View.Model.SetEntryCurrentRowIndex(fieldappearance.EntityKey, rowIndex);
                    //聚焦行到指定行
                    View.SetEntityFocusRow(fieldappearance.EntityKey, rowIndex);
                    //批量赋值
                    View.Model.SetValue(fieldappearance.Key, srcData[i], rowIndex);
                    //激发此次变化
                    View.InvokeFieldUpdateService(fieldappearance.Key, rowIndex);

                    // After the loop, rowIndex is one past the last written row.
                    rowIndex = rowIndex + 1;

                }
                //激发此次变化引起的其他变化
                View.RuleContainer.Resume(new BOSActionExecuteContext(View));
                //删除分录额外增加的空行
                if (rowIndex < View.Model.GetEntryRowCount(fieldappearance.EntityKey) && (startFilled || !(View.Model.GetValue(fieldKey, rowIndex) is DynamicObject)))
                {
                    // Continuing the example, row 2 holds A and startFilled is true, so A is
                    // deleted and the rows become [X, Y, empty]. The selection replaces the
                    // starting row.
                    View.Model.DeleteEntryRow(fieldappearance.EntityKey, rowIndex);
                }
                //rowIndex回退一行
                rowIndex = rowIndex - 1;
            }

            if (relateFieldkey == "")
            {
                return;
            }
            //赋值后，再把sampleData中的值赋给关联分录
            long ressId = 0;
            // Walks back over the written rows from the last one. Each empty relate field gets the
            // sample's id, so rowIndex finishes one row before the first written row.
            for (int i = 0; i < srcData.Length; i++)
            {
                //关联字段无值且存在样板行时，赋样板行的值
                if (!(View.Model.GetValue(relateFieldkey, rowIndex) is DynamicObject) && sampleData != null)
                {
                    //将rowindex的关联字段给赋值, 复制当前行的最外层的值，表头对象--
                    ressId = Convert.ToInt64(sampleData["id"]);
                    //只对body进行赋值，如果body下面还有结构体需要注意赋值。
                    View.Model.SetValue(relateFieldkey, ressId, rowIndex);
                }
                //逐行回退
                rowIndex = rowIndex - 1;
            }
        }

        /// <summary>
        /// Returns false for every context.
        /// </summary>
        public bool IsStandardEdition(Context ctx)
        {
            return false;
        }


        /// <summary>
        /// Shared static metadata service used by GetBuisnessInfo.
        /// </summary>
        private static Kingdee.BOS.App.Core.MetaDataService metaService = new Kingdee.BOS.App.Core.MetaDataService();

        /// <summary>
        /// 删除临时表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="tableName"></param>
        public static void DropTmpTable(Context ctx, string tableName)
        {
            // A blank name is ignored. Otherwise the name is handed to the database service's
            // DeleteTemporaryTableName.
            if (string.IsNullOrWhiteSpace(tableName))
            {
                return;
            }
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(ctx, new string[] { tableName });
        }

        /// <summary>
        /// 根据组织Id获取库存关账日期
        /// </summary>
        /// <param name="stockOrgId">库存组织Id</param>
        /// <returns>组织Id与库存关账日期的集合</returns>
        public static Dictionary<long, DateTime> GetStkCloseDate(Context ctx, List<long> stockOrgId)
        {
            // Returns one entry per organization that has close rows, keyed by organization id.
            // Organizations without rows are absent rather than mapped to MaxSystemDateTime.
            string sqls = string.Format("SELECT MAX(FCLOSEDATE) AS FCLOSEDATE, FORGID FROM T_STK_CLOSEPROFILE WHERE FORGID in ({0}) GROUP BY FORGID", string.Join(",", stockOrgId.ToArray()));
            Dictionary<long, DateTime> result = new Dictionary<long, DateTime>();
            var svrDB = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            DynamicObjectCollection dyCol = svrDB.ExecuteDynamicObject(ctx, sqls);
            foreach (DynamicObject row in dyCol)
            {
                result.Add(Convert.ToInt64(row["FORGID"]), Convert.ToDateTime(row["FCLOSEDATE"]));
            }
            return result;
        }

        /// <summary>
        /// 判断一个组织是否是库存组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        bool IsStockOrgId(Context ctx, long ownerId)
        {
            // Reads the organization's comma-separated function list and returns true only when
            // one element equals "103" exactly. Pieces are not trimmed. Example: "101,103" gives
            // true. "1030" and "101, 103" give false, and a missing organization gives false.
            string temp = string.Format(@"SELECT TOP 1 FORGFUNCTIONS FROM T_ORG_ORGANIZATIONS WHERE FORGID=@orgid");
            List<SqlParam> liSqlpara = new List<SqlParam>();
            liSqlpara.Add(new SqlParam("@orgId", DbType.Int64, ownerId));
            string orgFun = string.Empty;
            using (IDataReader r = DBUtils.ExecuteReader(ctx, temp, liSqlpara))
            {
                while (r.Read())
                {
                    orgFun = r["FORGFUNCTIONS"].ToString();
                }
                r.Close();
            }

            if (string.IsNullOrWhiteSpace(orgFun))
            {
                return false;
            }

            string[] values = orgFun.Split(',');
            foreach (string val in values)
            {
                if (val == "103")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取基础资料字段
        /// </summary>
        /// <param name="View"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private ILookUpField GetLookupField(IDynamicFormView View, string key)
        {
            // A proxy appearance is unwrapped to its control field. Other keys are looked up in
            // the view's business info. The result is null when the field is not a lookup field.
            ILookUpField lookupfield = null;
            var fappearance = View.LayoutInfo.GetFieldAppearance(key);
            if (fappearance is ProxyFieldAppearance)
            {
                lookupfield = ((ProxyFieldAppearance)fappearance).ControlFieldAppearance.Field as ILookUpField;
            }
            else
            {
                lookupfield = View.BusinessInfo.GetField(key) as ILookUpField;
            }

            return lookupfield;
        }

        /// <summary>
        /// 获取lotid
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lotNo"></param>
        /// <param name="materialID"></param>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetLotID(Context ctx, string lotNo, string materialID, string orgID)
        {
            // Returns the lot and master ids of lots matching number, material and use
            // organization with business type 1. All three values are bound as strings.
            List<SqlParam> liSqlpara = new List<SqlParam>();
            DynamicObjectCollection runReader;
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT FLOTID, FMASTERID FROM T_BD_LOTMASTER");
            strSql.AppendLine("WHERE FNUMBER = @LotNo AND FMATERIALID = @MaterialId AND FUSEORGID = @OrgId AND FBIZTYPE = 1");
            liSqlpara.Add(new SqlParam("@LotNo", DbType.String, lotNo));
            liSqlpara.Add(new SqlParam("@MaterialId", DbType.String, materialID));
            liSqlpara.Add(new SqlParam("@OrgId", DbType.String, orgID));
            runReader = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, CommandType.Text, liSqlpara.ToArray());
            return runReader;
        }
        public string GetProductVersion(Context ctx)
        {
            // Delegates to the product version manager.
            return CYProductVersionManager.GetProcutVersion();
        }
        /// <summary>
        /// 市场接口参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public CRMAccessParamInfo GetCRMAccessParameter(Context ctx)
        {
            // Reads the URL, client id and token from the organization-wide (org 0) developer
            // parameters. The URL gets a trailing "/", so "abc" becomes "abc/" and GetToken can
            // append its path directly. Missing parameters leave the fields unset.
            CRMAccessParamInfo accessParam = new CRMAccessParamInfo();

            //访问URL 请求地址
            var objUrl = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FO2OUrl");
            if (objUrl != null)
            {
                accessParam.Url = objUrl.ToString();
                accessParam.Url = accessParam.Url.EndsWith("/") ? accessParam.Url : accessParam.Url + "/";
            }

            //client_id
            var objClient_Id = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FO2OClientID");
            if (objClient_Id != null)
            {
                accessParam.ClientID = objClient_Id.ToString();
            }

            var objToken = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FO2OToken");
            if (objToken != null) accessParam.Token = objToken.ToString();

            return accessParam;
        }

        /// <summary>
        /// 获取API_Token
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetToken(Context ctx, CRMAccessParamInfo info)
        {
            //获取特定返回参数值
            string postResult = string.Empty;
            string access_token = string.Empty;
            string fault = string.Empty;
            // The token request URL is the stored URL, the token path, and a query carrying the
            // client id and token as client credentials. The query values are inserted as given.
            string postUrl = info.Url + "oauth/token.action";
            try
            {
                string postPara = string.Format(@"?grant_type=client_credentials&client_id={0}&client_secret={1}",
                    info.ClientID, info.Token);
                // Posts with empty content and reads access_token from the JSON reply, defaulting
                // to "".
                postResult = HttpHelper.PostGetString(postUrl + postPara, "", "", 300000);
                JSONObject objResult = KDObjectConverter.DeserializeObject<JSONObject>(postResult);
                access_token = objResult.GetValue<string>("access_token", "");
            }
            catch (Exception ex)
            {
                // Any failure is logged and rethrown as a new Exception with a localized message
                // that includes the original message. The original exception is not attached as
                // the inner exception.
                Logger.Error("Wechat", "获取access_token错误", ex);
                fault = string.Format(ResManager.LoadKDString("获取access_token错误：{0}",
                   "002016072914361", SubSystemType.SCM), ex.Message);
                throw new Exception(fault);
            }

            return access_token;
        }
        /// <summary>
        /// 平台接口参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public PlatformAccessParamInfo GetPlatformAccessParameter(Context ctx)
        {
            // The platform URL gets a trailing "/". When FUseLocal is unset or false, the POS URL
            // equals the platform URL. Otherwise the POS URL comes from FLocalPosUrl, normalized
            // the same way.
            PlatformAccessParamInfo accessParam = new PlatformAccessParamInfo();

            //平台URL
            var objUrl = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FPlatformUrl");
            if (objUrl != null)
            {
                accessParam.PlatUrl = objUrl.ToString();
                accessParam.PlatUrl = accessParam.PlatUrl.EndsWith("/") ? accessParam.PlatUrl : accessParam.PlatUrl + "/";
            }

            //本地版POS
            var objIsLocalPos = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FUseLocal");
            if (objIsLocalPos == null || !Convert.ToBoolean(objIsLocalPos))
            {
                accessParam.IsLocalPos = false;
                if (objUrl != null) accessParam.Url = accessParam.PlatUrl;//云版POS，POS接口地址=平台访问地址
            }
            else
            {
                accessParam.IsLocalPos = true;
                //本地版POS，取POS接口地址
                var objPosUrl = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FLocalPosUrl");
                if (objPosUrl != null)
                {
                    accessParam.Url = objPosUrl.ToString();
                    accessParam.Url = accessParam.Url.EndsWith("/") ? accessParam.Url : accessParam.Url + "/";
                }
            }

            // 访问域
            var objAppId = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FPlatformAppID");
            if (objAppId != null) accessParam.AppId = objAppId.ToString();

            var objToken = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FPlatformToken");
            if (objToken != null) accessParam.Token = objToken.ToString();

            var objCompanyId = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FKDCustomerID");
            if (objCompanyId != null) accessParam.CompanyId = objCompanyId.ToString();

            var objCompanyNo = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FKDCustomerNo");
            if (objCompanyNo != null) accessParam.CompanyNo = objCompanyNo.ToString();

            var objCloudUrl = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FCloudUrl");
            if (objCloudUrl != null) accessParam.CloudUrl = objCloudUrl.ToString();

            // FCloudUser holds a referenced object rather than text, so the Name property is read
            // from it.
            var objCloudUser = (DynamicObject)SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FCloudUser");
            if (objCloudUser != null) accessParam.CloudUser = objCloudUser["Name"].ToString();

            var objCloudUserPassword = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0, "JALMEREN_DevelopParameters", "FCloudUserPassWord");
            if (objCloudUserPassword != null) accessParam.CloudUserPassWord = objCloudUserPassword.ToString();

            return accessParam;
        }

        /// <summary>
        /// A stored value is converted to T with Convert.ChangeType, so "5" becomes 5 for int. The
        /// metadata default is converted the same way when nothing is stored.
        /// </summary>
        public T GetSystemParamValue<T>(Context ctx, long orgId, string sysParamId, string key, T defaultValue)
        {
            object paramValue = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, sysParamId, key);
            if (paramValue != null && paramValue != "")
                return (T)Convert.ChangeType(paramValue, typeof(T));
            //当系统参数表里取不到时，取系统参数元数据中的默认值
            return this.GetParamDefaultValue<T>(ctx, sysParamId, key, defaultValue);
        }

        /// <summary>
        /// The stored value is read under keyOrm, while the metadata default is looked up under
        /// key.
        /// </summary>
        public T GetSystemParamValue<T>(Context ctx, long orgId, string sysParamId, string key, string keyOrm, T defaultValue)
        {
            object paramValue = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, sysParamId, keyOrm);
            if (paramValue != null && paramValue != "")
                return (T)Convert.ChangeType(paramValue, typeof(T));
            //当系统参数表里取不到时，取系统参数元数据中的默认值
            return this.GetParamDefaultValue<T>(ctx, sysParamId, key, defaultValue);
        }


        /// <summary>
        /// 获取系统参数的默认值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sysParamId">SysParamId:系统参数的标识</param>
        /// <param name="key">key值（默认值）</param>
        /// <returns></returns>
        private T GetParamDefaultValue<T>(Context ctx, string sysParamId, string key, T defaultValue)
        {
            // A form or element that fails to load, or an element that is not a Field, returns
            // defaultValue from the catch, and so does an empty default string. The final
            // ChangeType is outside the try, so "0" with T of bool throws FormatException.
            string strValue = string.Empty;
            try
            {
                IMetaDataService meteService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
                FormMetadata meta = (FormMetadata)meteService.Load(ctx, sysParamId);
                //针对错误输入的系统参数 如STK_StoctParameter1
                if (meta.BusinessInfo.ContainsKey(key))
                {
                    strValue = ((Field)meta.BusinessInfo.GetElement(key)).DefValue.Value;
                }
            }
            catch (Exception)
            {
                //捕获不存在的实体key时返回默认值
                return defaultValue;
            }
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(strValue, typeof(T));
        }

        //默认值重载
        private string GetParamDefaultValue(Context ctx, string sysParamId, string key, string defaultValue)
        {
            // Same lookup as the generic overload, but the metadata default is returned as the raw
            // string without conversion.
            string strValue = string.Empty;
            try
            {
                IMetaDataService meteService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
                FormMetadata meta = (FormMetadata)meteService.Load(ctx, sysParamId);
                //针对错误输入的系统参数 如STK_StoctParameter1
                if (meta.BusinessInfo.ContainsKey(key))
                {
                    strValue = ((Field)meta.BusinessInfo.GetElement(key)).DefValue.Value;
                }
            }
            catch (Exception)
            {
                //捕获不存在的实体key时返回默认值
                return defaultValue;
            }
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultValue;
            }
            return strValue;
        }


        #endregion
    }
}
