/*
 * Returns one page of material master ids for a mobile request, each flagged by whether the
 * material has any enabled auxiliary property row. GetMaterials deserializes the JSON parameter
 * into MaterialArg. SelectMaterialInfo then builds one parameterized SQL query with optional
 * filters, an optional exclusion of materials tied to active sale schemes, and ROW_NUMBER paging,
 * and GetResponseResult shapes the rows. GetMaterials_BAK builds a similar id list from cached
 * bill loads and pages it in memory. Both entry methods store the caller's context in ctx first,
 * because the private query code reads it from there.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Mobile;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.SCM.App.Core
{
    public class MaterialService
    {
        /// <summary>
        /// Context of the current call. Each public entry method writes it, and SelectMaterialInfo
        /// and SelectBillData read it, so the private helpers only work after an entry method has
        /// set it.
        /// </summary>
        private Kingdee.BOS.Context ctx;

        /// <summary>
        /// 取授权物料分页数据
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject GetMaterials(string parameter, Context ctx)
        {
            this.ctx = ctx;
            var arg = KDObjectConverter.DeserializeObject<MaterialArg>(parameter);
            var materialInfo = this.SelectMaterialInfo(arg);
            return MobileCommonService.WrapSuccess(materialInfo);
        }
        
        /// <summary>
        /// 获取物料信息
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private JSONArray SelectMaterialInfo(MaterialArg arg)
        {
            // Each optional clause in sqlWhere starts with " and ", so the whole set can follow
            // the fixed WHERE conditions directly. sqlParams holds the values for the @
            // placeholders used in those clauses.
            StringBuilder strSQL = new StringBuilder();
            StringBuilder sqlWhere = new StringBuilder();
            List<SqlParam> sqlParams = new List<SqlParam>();
            if (arg.MaterialGroupIds != null && arg.MaterialGroupIds.Count > 0)
            {
                // Group ids are longs joined with commas, e.g. [3, 7] gives " and M.FMaterialGroup
                // in (3,7)". The clause is skipped when the list is null or empty, since "in ()"
                // is not valid SQL.
                sqlWhere.Append(string.Format(" and M.FMaterialGroup in ({0})", string.Join(",", arg.MaterialGroupIds)));
            }
            if (arg.IsInventoryWarn)
            {
                sqlWhere.Append(string.Format(" and MS.FSafeStock > 0"));
            }
            if (!string.IsNullOrEmpty(arg.GBCode))
            {
                sqlWhere.Append(" and MB.FBarCode = @GBCode");
                sqlParams.Add(new SqlParam("@GBCode", KDDbType.String, arg.GBCode));
            }
            // Exactly one of these two clause sets applies. Order-goods requests need rack status
            // 'A' and FCanOrder '1'; all others need FIsInventory '1' and FCanOrderOnly not '1'.
            // These columns come from left-joined tables, so a material with no MD or MB row fails
            // the test, because a comparison with NULL is not true.
            if (arg.IsOrderGoods)
            {
                sqlWhere.AppendLine(string.Format(" and MD.FRackStatus = 'A' and MD.FCanOrder = '1'"));
            }
            else
            {
                sqlWhere.AppendLine(string.Format(" and MB.FIsInventory = '1' and MD.FCanOrderOnly != '1'"));
            }
            if (!string.IsNullOrEmpty(arg.SearchKeyword))
            {
                sqlWhere.Append(" and (ML.FName like @SearchKeyword or M.FNumber like @SearchKeyword)");
                // The keyword is wrapped for a contains match on the localized name or the number,
                // e.g. "tea" becomes "%tea%". It is bound as a parameter rather than formatted
                // into the text.
                sqlParams.Add(new SqlParam("@SearchKeyword", KDDbType.String, "%" + arg.SearchKeyword + "%"));
            }

            // StartRow is a zero-based offset and ROW_NUMBER is one-based, so the window is
            // StartRow+1 through StartRow+Limit. For example, StartRow 20 with Limit 10 gives rows
            // 21 to 30. A Limit of 0 falls back to 2000 rows, so StartRow 0 then gives rows 1 to
            // 2000.
            int left = arg.StartRow + 1;
            int right = (arg.Limit == 0 ? 2000 : arg.Limit) + left - 1;
            // There are three query levels: the inner select filters, the middle one numbers the
            // rows by FMASTERID, and the outer one keeps a row range. The extra level is needed
            // because a ROW_NUMBER alias cannot be filtered in the WHERE of the same SELECT.
            strSQL.AppendLine("SELECT * FROM (");
            strSQL.AppendLine("SELECT ROW_NUMBER() OVER(ORDER BY FMASTERID) ROWNUMBER,* FROM (");
            // FLOCALEID takes the user's LCID, so the name join and the keyword search use the
            // caller's language. MAP groups enabled auxiliary-property rows down to one per
            // material, and ISNULL turns "no match" into 0. sqlWhere is placed at the end of this
            // WHERE.
            strSQL.AppendLine(string.Format(@"
SELECT M.FMASTERID,ISNULL(MAP.FMATERIALID,0) FEnableAuxProp FROM T_BD_MATERIAL M
LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND FLOCALEID={0}
LEFT JOIN T_DEBD_MATERIALDINING MD ON MD.FMATERIALID=M.FMATERIALID
LEFT JOIN T_BD_MATERIALSTOCK MS ON MS.FMATERIALID=M.FMATERIALID
LEFT JOIN T_BD_MATERIALBASE MB ON MB.FMATERIALID=M.FMATERIALID
LEFT JOIN (SELECT FMATERIALID FROM T_BD_MATERIALAUXPTY WHERE FISENABLE='1' GROUP BY FMATERIALID) MAP ON MAP.FMATERIALID=M.FMATERIALID
WHERE M.FUseOrgId = {1} and M.FDocumentStatus = 'C' and M.FForbidStatus = 'A' {2}
", ctx.UserLocale.LCID, arg.OrgId, sqlWhere));
            if (arg.EnableSaleScheme)
            {
                // This text is appended before the closing ") TMPMATERIAL", so it adds one more
                // AND condition to the inner WHERE. It drops materials listed in any of five
                // scheme types whose range matches the org and department, that pass the status
                // checks, whose dates bracket @Date, and whose row has FAllowIndepSale '0'. For
                // set meals, the materials come from detail rows under the entries.
                strSQL.AppendLine(string.Format(@"
AND M.FMATERIALID NOT IN (
	SELECT TE.FMaterialId FROM T_SCMS_BuyFreeSchemeEntry TE
	LEFT JOIN T_SCMS_BuyFreeScheme T ON T.FID=TE.FID
	LEFT JOIN T_SCMS_BuyFreeSchemeRange TR ON T.FID=TR.FID
	WHERE TR.FApplyOrgId = {0} and TR.FApplyDepId = {1} and T.FDocumentStatus = 'C' and T.FForbidStatus = 'A' and T.FEffectiveDate <= @Date and T.FExpirationDate > @Date AND TE.FAllowIndepSale='0'
	UNION 
	SELECT TD.FMaterialId FROM T_SCMS_SetMealSchemeDetail TD
	LEFT JOIN T_SCMS_SetMealSchemeEntry TE ON TE.FEntryID=TD.FEntryID
	LEFT JOIN T_SCMS_SetMealScheme T ON T.FID=TE.FID
	LEFT JOIN T_SCMS_SetMealSchemeRange TR ON T.FID=TR.FID
	WHERE TR.FApplyOrgId = {0} and TR.FApplyDepId = {1} and T.FDocumentStatus = 'C' and T.FForbidStatus = 'A' and T.FEffectiveDate <= @Date and T.FExpirationDate > @Date AND TD.FAllowIndepSale='0'
	UNION
	SELECT TE.FMaterialId FROM T_SCMS_PurLimitSchemEntry TE
	LEFT JOIN T_SCMS_PurLimitSchem T ON T.FID=TE.FID
	LEFT JOIN T_SCMS_PurLimitSchemRange TR ON T.FID=TR.FID
	WHERE TR.FApplyOrgId = {0} and TR.FApplyDepId = {1} and T.FDocumentStatus = 'C' and T.FForbidStatus = 'A' and T.FEffectiveDate <= @Date and T.FExpirationDate > @Date AND TE.FAllowIndepSale='0'
	UNION
	SELECT TE.FMaterialId FROM T_SCMS_PreSellSchemeEntry TE
	LEFT JOIN T_SCMS_PreSellScheme T ON T.FID=TE.FID
	LEFT JOIN T_SCMS_PreSellSchemeRange TR ON T.FID=TR.FID
	WHERE TR.FApplyOrgId = {0} and TR.FApplyDepId = {1} and T.FDocumentStatus = 'C' and T.FForbidStatus = 'A' and T.FEffectiveDate <= @Date and T.FExpirationDate > @Date AND TE.FAllowIndepSale='0'
	UNION
	SELECT TE.FMaterialId FROM T_SCMS_DiscountSchemeEntry TE
	LEFT JOIN T_SCMS_DiscountScheme T ON T.FID=TE.FID
	LEFT JOIN T_SCMS_DiscountSchemeRange TR ON T.FID=TR.FID
	WHERE TR.FApplyOrgId = {0} and TR.FApplyDepId = {1} and T.FDocumentStatus = 'C' and T.FForbidStatus = 'A' and T.FEffectiveDate <= @Date and T.FExpirationDate > @Date AND TE.FAllowIndepSale='0'
)
",arg.OrgId,arg.DeptId));
                // @Date is only referenced by the exclusion text, so it is bound only in this
                // branch. A null Date is sent as an empty string so the parameter still has a
                // value.
                sqlParams.Add(new SqlParam("@Date", KDDbType.String, arg.Date ?? string.Empty));
            }

            strSQL.AppendLine(") TMPMATERIAL ");
            strSQL.AppendLine(") MATERIAL ");
            // left and right are ints formatted into the text, and BETWEEN includes both ends.
            strSQL.AppendLine(string.Format(" WHERE ROWNUMBER BETWEEN {0} AND {1}", left, right));
            
            // The query text carries the @ placeholders, and sqlParams supplies one value for each
            // placeholder used.
            var dyResult=DBUtils.ExecuteDynamicObject(ctx,strSQL.ToString(), null, null, CommandType.Text, sqlParams.ToArray());

            return this.GetResponseResult(dyResult);
        }


        /// <summary>
        /// 按服务端的格式组织返回专用
        /// </summary>
        /// <param name="dyResult"></param>
        /// <returns></returns>
        private JSONArray GetResponseResult(DynamicObjectCollection dyResult)
        {
            // If the query returns no rows, the result is an empty array.
            var dyArray = new JSONArray();
            foreach (var dyObject in dyResult)
            {
                var dyOutput = new JSONObject();
                dyOutput.Add("FMasterId", dyObject["FMASTERID"]);
                // FEnableAuxProp holds either a material id from MAP or 0, so any positive value
                // becomes true.
                dyOutput.Add("FEnableAuxProp", Convert.ToInt32(dyObject["FEnableAuxProp"]) > 0);
                dyArray.Add(dyOutput);
            }
            return dyArray;
        }

        /// <summary>
        /// 取授权物料分页数据
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject GetMaterials_BAK(string parameter, Context ctx)
        {
            this.ctx = ctx;
            var arg = KDObjectConverter.DeserializeObject<MaterialArg>(parameter);
            // The ids come from cached BD_MATERIAL loads rather than SQL. This path always applies
            // the rack-status and FCanOrder conditions and never reads IsOrderGoods.
            var materialIds = this.SelectMaterialIds(arg);
            if (arg.EnableSaleScheme)
            {
                //移除不能单独销售的
                var schemeMaterialIds = new List<long>();
                schemeMaterialIds.AddRange(this.SelectSchemeMaterialIds(arg, "JALMEREN_SCMS_PurLimitSchem", "PurLimitSchemEntry"));
                schemeMaterialIds.AddRange(this.SelectSchemeMaterialIds(arg, "JALMEREN_SCMS_DiscountScheme", "DiscountSchemeEntry"));
                schemeMaterialIds.AddRange(this.SelectSchemeMaterialIds(arg, "JALMEREN_SCMS_BuyFreeScheme", "BuyFreeSchemeEntry"));
                schemeMaterialIds.AddRange(this.SelectSchemeMaterialIds(arg, "JALMEREN_SCMS_SetMealScheme", "SetMealSchemeEntry", "SetMealSchemeDetail"));
                schemeMaterialIds.AddRange(this.SelectSchemeMaterialIds(arg, "JALMEREN_SCMS_PreSellScheme", "PreSellEntry"));
                // Except returns the distinct elements of materialIds that are not in
                // schemeMaterialIds, so repeated material ids also collapse to one.
                schemeMaterialIds = schemeMaterialIds.Distinct().ToList();
                materialIds = materialIds.Except(schemeMaterialIds).ToList();
            }
            // Example with StartRow 20, Limit 10 and 25 ids: right is 30, which exceeds 25, so
            // GetRange(20, 5) returns the last five. With exactly 20 ids, lefts equals Count and
            // GetRange(20, 0) gives an empty list. Unlike the SQL path, a Limit of 0 gives an
            // empty page here.
            int top = arg.Limit;
            int lefts = arg.StartRow;
            int right = lefts + top;

            if (lefts <= materialIds.Count)
            {
                if (right <= materialIds.Count)
                {
                    //取指定位置的数据
                    materialIds = materialIds.GetRange(lefts, top);
                }
                else
                {
                    //取最后的数据
                    materialIds = materialIds.GetRange(lefts, materialIds.Count - lefts);
                }
            }
            else
            {
                //提交的数据位置已经超过最后一条数据，抛出空数组
                materialIds = new List<long>();
            }

            JSONObject result = MobileCommonService.WrapSuccess(materialIds);

            return result;
        }

        /// <summary>
        /// 查询事物包含的物料
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private List<long> SelectMaterialIds(MaterialArg arg)
        {
            string[] fields = new string[] { "FName" };
            // OrgId is a long formatted into the filter text. String inputs below pass through
            // EscapeSql, which doubles single quotes before they go inside quoted literals.
            string filter = string.Format("FUseOrgId = {0} and FDocumentStatus = 'C' and FForbidStatus = 'A' and FRackStatus = 'A' and FCanOrder = '1'", arg.OrgId);
            if (arg.MaterialGroupIds != null && arg.MaterialGroupIds.Count > 0)
            {
                filter += string.Format(" and FMaterialGroup in ({0})", string.Join(",", arg.MaterialGroupIds));
            }
            if (!string.IsNullOrEmpty(arg.SearchKeyword))
            {
                // The format uses {0} twice, so the escaped keyword fills both the name pattern
                // and the number pattern.
                filter += string.Format(" and (FName like '%{0}%' or FNumber like '%{0}%')", EscapeSql(arg.SearchKeyword));
            }
            if (arg.IsInventoryWarn)
            {
                filter += string.Format(" and FSafeStock > 0");
            }
            if (!string.IsNullOrEmpty(arg.GBCode))
            {
                filter += string.Format(" and FBarCode = '{0}'", EscapeSql(arg.GBCode));
            }
            var billDatas = this.SelectBillData("BD_MATERIAL", fields, filter).ToList();

            return billDatas.Select(item => Convert.ToInt64(item["msterID"])).ToList();
        }

        /// <summary>
        /// 选择活动包含的物料
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="formId"></param>
        /// <param name="entryKey"></param>
        /// <param name="subEntryKey"></param>
        /// <returns></returns>
        private List<long> SelectSchemeMaterialIds(MaterialArg arg, string formId, string entryKey, string subEntryKey = "")
        {
            string[] fields = new string[] { "FMaterialId", "FAllowIndepSale" };
            // Keeps scheme bills whose range matches the org and department, that pass the status
            // checks, and where arg.Date falls from FEffectiveDate inclusive up to FExpirationDate
            // exclusive. The date is compared as a quoted literal.
            string filter = string.Format(
                "FApplyOrgId = {0} and FApplyDepId = {1} and FDocumentStatus = 'C' and FForbidStatus = 'A' and FEffectiveDate <= '{2}' and FExpirationDate > '{2}'",
                arg.OrgId, arg.DeptId, EscapeSql(arg.Date));
            var billDatas = this.SelectBillData(formId, fields, filter);

            // Flattens each scheme's entry collection. When subEntryKey is set, it flattens the
            // sub-entry collection under each entry instead. Only rows with FAllowIndepSale false
            // are kept, and their FMaterialId reference objects are taken.
            var entryDatas = billDatas.SelectMany(scheme =>
            {
                var entrys = scheme[entryKey] as DynamicObjectCollection;
                if (string.IsNullOrEmpty(subEntryKey))
                {
                    return entrys.Where(item => !Convert.ToBoolean(item["FAllowIndepSale"])).Select(item => item["FMaterialId"] as DynamicObject);
                }
                else
                {
                    return entrys.SelectMany(entry =>
                    {
                        var subEntrys = entry[subEntryKey] as DynamicObjectCollection;
                        return subEntrys.Where(item => !Convert.ToBoolean(item["FAllowIndepSale"])).Select(item => item["FMaterialId"] as DynamicObject);
                    });
                }
            }).ToList();

            // msterID is read from each referenced material, which keeps these ids in the same
            // form as SelectMaterialIds so Except can remove them.
            return entryDatas.Select(item => Convert.ToInt64(item["msterID"])).ToList();
        }

        /// <summary>
        /// 按条件读单据数据
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="fieldNames"></param>
        /// <param name="filterString"></param>
        /// <returns></returns>
        private List<DynamicObject> SelectBillData(string formId, string[] fieldNames, string filterString)
        {
            // Builds one selector per field name and a head-entity filter from the text, then
            // loads through the cache using the stored ctx.
            List<SelectorItemInfo> items = fieldNames.Select(field => new SelectorItemInfo(field)).ToList();
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(filterString);
            return Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.LoadFromCache(ctx, formId, items, filter).ToList();
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, e.g. a'b becomes a''b. A null value is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }

    /// <summary>
    /// Request shape deserialized from the JSON parameter. StartRow is a zero-based offset and
    /// Limit is the page size. Date is compared with scheme effective and expiration dates, and
    /// DeptId is used only in the scheme filters.
    /// </summary>
    class MaterialArg
    {
        public long OrgId { get; set; }
        public int Limit { get; set; }
        public int StartRow { get; set; }
        public List<long> MaterialGroupIds { get; set; }
        public string SearchKeyword { get; set; }
        public bool IsInventoryWarn { get; set; }
        public string GBCode { get; set; }
        public bool IsOrderGoods { get; set; }
        public bool EnableSaleScheme { get; set; }
        public long DeptId { get; set; }
        public string Date { get; set; }
    }

    /// <summary>
    /// Its two properties have the same names as the keys GetResponseResult writes for each row.
    /// </summary>
    class MaterialResponse
    {
        public long FMasterId { get; set; }
        public bool FEnableAuxProp { get; set; }
    }
}
