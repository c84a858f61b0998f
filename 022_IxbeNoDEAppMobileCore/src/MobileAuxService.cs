/*
 * Reads the enabled auxiliary properties of a set of material master ids for one use organization
 * and shapes them for a mobile client. For each property it records the value source type, a SQL
 * filter that limits selectable values to those set on the material, the default value, the list
 * of selectable values and, on request, the allowed value combinations. The constructor drives the
 * work: it caches lookup-object metadata, builds the per-material detail dictionary, then runs the
 * default, filter and value steps, changing the shared MobAuxDetail objects in place. Later calls
 * only read that state and run fresh database queries.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

using IxbeNo.DE.Mobile.Common.BusinessEntity;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using static Kingdee.BOS.Core.Enums.BOSEnums;

namespace IxbeNo.DE.App.Mobile.Core
{
    /// <summary>
    /// One instance serves one use organization and one fixed list of material ids, because all
    /// state is filled in the constructor. A different organization or material set needs a new
    /// instance.
    /// </summary>
    public class MobileAuxService
    {
        private Context ctx { get; set; }
        /// <summary>
        /// Material master ids passed in. The dictionary keys are the subset of these ids for which
        /// the property query returned at least one row.
        /// </summary>
        private List<long> materialIds { get; set; }
        /// <summary>
        /// Organization in which each auxiliary property must be enabled. It is also the only
        /// isolation organization used when reading selectable values.
        /// </summary>
        private long useOrgId { get; set; }

        /// <summary>
        /// Lookup objects cached by GetLookUpObjects. Basedata properties resolve their ValueSource
        /// form id against this list.
        /// </summary>
        private List<LookUpObject> lookUpObjects;
        /// <summary>
        /// 物料辅助属性信息
        /// </summary>
        private Dictionary<long, List<MobAuxDetail>> auxDetailDict;
        /// <summary>
        /// The constructor already assigns the backing field from GetAuxDetailDict, which returns a
        /// dictionary in every case, so in the shown code this getter returns the constructed
        /// dictionary and does not reload it.
        /// </summary>
        public Dictionary<long, List<MobAuxDetail>> AuxDetailDict
        {
            get
            {
                if (auxDetailDict == null)
                {
                    auxDetailDict = GetAuxDetailDict();
                }
                return auxDetailDict;
            }
        }
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="useOrgId">使用组织</param>
        /// <param name="materialIds">物料Id</param>
        public MobileAuxService(Context ctx, long useOrgId, List<long> materialIds)
        {
            // All fields must be set before the queries below run, because GetAuxDetailDict and
            // the Handler steps read ctx, useOrgId and materialIds. When no material has an
            // enabled property the dictionary stays empty and none of the three steps runs.
            this.useOrgId = useOrgId;
            this.ctx = ctx;
            this.materialIds = materialIds;

            //元数据对象查询
            this.lookUpObjects = GetLookUpObjects();
            //物料辅助属性信息表
            this.auxDetailDict = GetAuxDetailDict();
            //取默认值、过滤
            if (this.auxDetailDict!=null && this.auxDetailDict.Count>0)
            {
                // The order matters. HandlerAuxFitler writes F7Filter, which HandleAuxValues then
                // appends to its value query, and GetMaterialAuxCombination later matches ids
                // against the Values that HandleAuxValues fills. The default step is independent
                // and reads only its own query.
                this.HandlerAuxDefaultValue();
                this.HandlerAuxFitler();
                this.HandleAuxValues();
            }
        }
        /// <summary>
        /// 获取物料辅助属性组合信息
        /// </summary>
        /// <returns>物料辅助属性组合集合</returns>
        public Dictionary<long, List<MobAuxCombination>> GetMaterialAuxCombination()
        {
            // Keys are only materials that have at least one combination-enabled property and at
            // least one effective combination row. Each row becomes one MobAuxCombination holding
            // one item per combination-enabled, value-set property of that material.
            Dictionary<long, List<MobAuxCombination>> result = new Dictionary<long, List<MobAuxCombination>>();
            var combinationMaterials = this.auxDetailDict.Where(p => p.Value.Exists(e => e.IsEnableCombination == true)).ToList();
            if (combinationMaterials.Any())
            {
                List<long> materialIds = combinationMaterials.Select(o => o.Key).ToList();
                // A single query serves all combination materials, and its rows are split per
                // material below by FMATERIALID.
                DynamicObjectCollection combinations = GetMaterialAuxCombination(this.ctx, materialIds);
                foreach (var materialAuxDetail in combinationMaterials)
                {
                    DynamicObject[] materialCombinations = combinations.Where(p => materialAuxDetail.Key == Convert.ToInt64(p["FMATERIALID"])).ToArray();
                    if (materialCombinations.Any())
                    {
                        List<MobAuxCombination> materialCombination = new List<MobAuxCombination>();
                        // NoSet properties are dropped because HandleAuxValues never loads values
                        // for them, so there would be nothing to match.
                        var auxDetails = materialAuxDetail.Value.Where(p => p.IsEnableCombination == true && p.ValueType != Enu_FlexValueType.NoSet).ToList();
                        foreach (var auxCombinationObj in materialCombinations)
                        {
                            // 把辅助属性属性的DynamicObject解析成实体
                            var combination = new MobAuxCombination();
                            foreach (var auxDetail in auxDetails)
                            {
                                // The combination row stores each property's value in a column
                                // named by the property's AuxKey. That cell's text is matched
                                // against the Id strings that HandleAuxValues loaded. When no
                                // loaded value has that id, Find yields the default, so the item
                                // carries no value.
                                var item = new MobAuxCombinationItem()
                                {
                                    AuxKey = auxDetail.AuxKey,
                                    AuxId = auxDetail.Id,
                                    MobAuxValue = auxDetail.Values.Find(p => p.Id.Equals(Convert.ToString(auxCombinationObj[auxDetail.AuxKey]))),
                                };
                                combination.MobAuxCombinationItem.Add(item);
                            }
                            materialCombination.Add(combination);
                        }
                        result.Add(materialAuxDetail.Key, materialCombination);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 辅助属性取值
        /// </summary>
        private void HandleAuxValues()
        {
            // For each material and property, this builds a lookup query against the value source
            // form, applies the F7Filter from HandlerAuxFitler and appends one MobAuxValue per
            // returned row to auxDetail.Values.
            foreach (var materialAuxDetail in auxDetailDict)
            {
                foreach (var auxDetail in materialAuxDetail.Value)
                {
                    //辅助属性值来源是不设置时，直接跳过
                    if (auxDetail.ValueType == Enu_FlexValueType.NoSet)
                    {
                        continue;
                    }
                    var queryFormId = string.Empty;
                    QueryBuilderParemeter param = null;
                    // For Basedata the ValueSource is itself the form id to query, so the filter
                    // only needs the material restriction held in F7Filter.
                    if (auxDetail.ValueType == Enu_FlexValueType.Basedata)
                    {
                        queryFormId = auxDetail.ValueSource;
                        //表单Id Form或者Entity
                        param = BuildFlexQueryParam(useOrgId, queryFormId);
                        param.FilterClauseWihtKey = StringUtils.JoinFilterString(param.FilterClauseWihtKey, auxDetail.F7Filter, "AND");
                    }
                    else if (auxDetail.ValueType == Enu_FlexValueType.Fixval)
                    {
                        // For Fixval every property shares one assistant-data form, so the rows
                        // are narrowed to the group named by ValueSource. It is passed as the
                        // @spFID parameter rather than spliced into the filter text.
                        queryFormId = "BOS_ASSISTANTDATA_DETAIL";
                        //表单Id Form或者Entity
                        param = BuildFlexQueryParam(useOrgId, queryFormId);
                        param.FilterClauseWihtKey = StringUtils.JoinFilterString(param.FilterClauseWihtKey, auxDetail.F7Filter, "AND");
                        param.FilterClauseWihtKey = StringUtils.JoinFilterString(param.FilterClauseWihtKey, " FID = @spFID ", "AND");
                        param.SqlParams.Add(new SqlParam("@spFID", KDDbType.AnsiString, auxDetail.ValueSource));
                    }
                    // Reached when the value type is neither Basedata nor Fixval, or when the form
                    // id is empty, so no query is built.
                    if (param == null || ObjectUtils.IsNullOrEmptyOrWhiteSpace(queryFormId))
                    {
                        continue;
                    }
                    //解析出表单模型
                    var formMetadata = FormMetaDataCache.GetCachedFormMetaData(ctx, queryFormId);
                    var form = formMetadata.BusinessInfo.GetForm();
                    // Only the primary key, name and number fields are loaded, and sorting by
                    // number gives the client a stable order. A property whose F7Filter is " 1 <>
                    // 1 " gets no rows, so its Values list gains nothing.
                    param.CreateItems($"{form.PkFieldName},{form.NameFieldKey},{form.NumberFieldKey}");
                    param.OrderByClauseWihtKey = $" {form.NumberFieldKey} Asc ";
                    //查询出引用表单的数据
                    var dataCol = QueryServiceHelper.GetDynamicObjectCollection(ctx, param, null);
                    //转换数据
                    foreach (DynamicObject dataObj in dataCol)
                    {
                        var val = new MobAuxValue();
                        // The Id is the primary key as text. GetMaterialAuxCombination compares
                        // this string with combination cells, so both sides must use the same text
                        // form.
                        val.Id = Convert.ToString(dataObj[form.PkFieldName]);
                        val.Number = Convert.ToString(dataObj[form.NumberFieldKey]);
                        val.Name = Convert.ToString(dataObj[form.NameFieldKey]);
                        //添加值
                        auxDetail.Values.Add(val);
                    }
                }
            }
        }
        /// <summary>
        /// 构建辅助属性查询条件
        /// </summary>
        /// <param name="useOrgId"></param>
        /// <param name="formId"></param>
        /// <returns></returns>
        private QueryBuilderParemeter BuildFlexQueryParam(long useOrgId, string formId)
        {
            // Builds a lookup-style query with no data-permission check, isolated to the single
            // organization passed in. Callers add their own filter and select fields afterwards.
            var param = new QueryBuilderParemeter
            {
                FormId = formId,
                //不需要考虑数据权限处理
                RequiresDataPermission = false,
                IsLookUp = true,
                IsShowUsed = true,
                IsShowApproved = true,
                IsolationOrgList = new List<long> { useOrgId }
            };

            return param;
        }
        /// <summary>
        /// 判断物料是否启用辅助属性
        /// </summary>
        /// <param name="materialId">物料Id</param>
        /// <returns>是否</returns>
        public bool isEnableAuxByMaterialId(long materialId)
        {
            //判断是否启用辅助属性
            if (AuxDetailDict != null && AuxDetailDict.Keys.Contains(materialId))
            {
                // True only when GetAuxDetailDict created a key for this material, that is, when
                // the property query returned at least one row for it.
                return true;
            }
            return false;
        }
        /// <summary>
        /// 辅助属性默认值
        /// </summary>
        private void HandlerAuxDefaultValue()
        {
            //取默认辅助属性值
            var defaultAuxValues = GetMaterialAuxValue(ctx, materialIds);
            //处理默认值
            if (defaultAuxValues != null && defaultAuxValues.Count > 0)
            {
                // Grouping first by material and then by flex number matches each group of default
                // rows to the one MobAuxDetail with the same AuxKey.
                var matDefaultValues = defaultAuxValues.GroupBy(x => Convert.ToInt64(x["FMATERIALID"]));
                if (matDefaultValues != null && matDefaultValues.Count() > 0)
                {
                    foreach (var matValues in matDefaultValues)
                    {
                        var masterId = matValues.Key;
                        List<MobAuxDetail> matAuxDetails;
                        // Materials with default rows but no entry in the dictionary, such as
                        // properties not enabled in useOrgId, are skipped.
                        if (!AuxDetailDict.TryGetValue(masterId, out matAuxDetails))
                        {
                            continue;
                        }
                        if (matValues != null && matValues.Count() > 0)
                        {
                            var valuesGroup = matValues.GroupBy(x => Convert.ToString(x["FFLEXNUMBER"]));
                            if (valuesGroup != null && valuesGroup.Count() > 0)
                            {
                                foreach (var valuesByFlexNumber in valuesGroup)
                                {
                                    var defautValues = new List<string>();
                                    var valueNumber = valuesByFlexNumber.Key;
                                    // Properties with IsEnableValue false keep whatever
                                    // DefaultValue they had, even when a default row exists.
                                    var matNumberDetail = matAuxDetails.Where(x => x.AuxKey == valueNumber && x.IsEnableValue).FirstOrDefault();
                                    if (matNumberDetail != null)
                                    {
                                        foreach (var item in valuesByFlexNumber)
                                        {
                                            var auxValue = Convert.ToString(item["FAUXPTYID"]);
                                            defautValues.Add(auxValue);
                                            var isDefaultStr = Convert.ToString(item["FISDEFAULT"]);
                                            var isDefalut = isDefaultStr == "1" ? true : false;
                                            if (isDefalut)
                                            {
                                                // The first row flagged "1" wins and the loop stops.
                                                // For example, rows with FAUXPTYID 7 (flag 1) and 9
                                                // (flag 1) give DefaultValue "7".
                                                matNumberDetail.DefaultValue = auxValue;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// 根据物料配置的过滤，处理辅助属性的值
        /// </summary>
        private void HandlerAuxFitler()
        {
            // Placeholders: {0} material id, {1} flex number, {2} field on the value source form,
            // {3} column of the material's value entries that {2} is compared to. The subquery
            // keeps only non-preset, enabled, selected values that belong to this material and
            // property.
            const string filterTemplate = " {2} IN (SELECT {3} FROM T_BD_AUXPTYVALUE TBAV\r\n                                    INNER JOIN T_BD_AUXPTYVALUEENTITY TBAVE ON TBAV.FAUXPTYVALUEID = TBAVE.FAUXPTYVALUEID AND TBAV.FISSYSPREINSERT = '0' AND TBAVE.FISDISABLE = 0 AND TBAVE.FISSELECT = 1 AND TBAV.FMATERIALID = {0}\r\n                                    INNER JOIN T_BD_FLEXAUXPROPERTY TBFP ON TBFP.FID = TBAV.FMATERIALAUXPROPERTYID AND TBFP.FFLEXNUMBER = '{1}') ";
            //找到辅助属性值来源为固定值/引用其他对象的，加上过滤
            foreach (var materialAuxDetail in AuxDetailDict)
            {
                var masterId = materialAuxDetail.Key;
                foreach (var auxDetail in materialAuxDetail.Value)
                {
                    //启用要值时继续处理过滤
                    if (auxDetail.IsEnableValue == false)
                    {
                        continue;
                    }
                    //ID和主键字段
                    string auxIdField = "FENTRYID";
                    string auxPKField = "FAUXPTYID";
                    LookUpObject lookUp = null;

                    // Fixval compares the assistant-data entry id with the stored value id.
                    // Basedata compares the referenced form's number field with the stored value
                    // number.
                    switch (auxDetail.ValueType)
                    {
                        case Enu_FlexValueType.Fixval:
                            auxIdField = "FENTRYID";
                            auxPKField = "FAUXPTYID";
                            break;
                        case Enu_FlexValueType.Basedata:
                            // The match on FormId is exact. A form id that is absent from the
                            // cached lookup objects yields null and leads to the no-rows filter
                            // below.
                            lookUp = GetLookUpObject(auxDetail.ValueSource);
                            //用户输入的表单Id无效时直接返回，避免反复查询数据库
                            if (lookUp == null || string.IsNullOrWhiteSpace(lookUp.NumberFieldName))
                            {
                                // The continue moves on to the next aux detail.
                                // The filter " 1 <> 1 " matches no row, so this property offers no
                                // values.
                                auxDetail.F7Filter = " 1 <> 1 ";
                                continue;
                            }
                            auxIdField = lookUp.NumberFieldName;
                            auxPKField = "FAUXPTYNUMBER";
                            break;
                        default:
                            //属性值来源是不设置时，直接返回空，避免反复读取数据
                            auxDetail.F7Filter = " 1 <> 1 ";
                            // NoSet and any unmapped value type give a filter that matches
                            // nothing. The continue moves on to the next aux detail, as in the
                            // Basedata branch.
                            continue;
                    }
                    // Quotes in the flex number are doubled before formatting. For example,
                    // material 100 with Fixval property "F1" gives " FENTRYID IN (SELECT FAUXPTYID
                    // FROM ... TBAV.FMATERIALID = 100 ... TBFP.FFLEXNUMBER = 'F1') ".
                    auxDetail.F7Filter = string.Format(filterTemplate, masterId, (auxDetail.AuxKey ?? string.Empty).Replace("'", "''"), auxIdField, auxPKField);
                }
            }
        }
        /// <summary>
        /// 【注意】不能处理辅助属性录入问题
        /// </summary>
        /// <param name="o"></param>
        /// <param name="materialMasterId"></param>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        private string GetAuxDetailFilter(Kingdee.BOS.Orm.DataEntity.DynamicObject o, long materialMasterId, string fieldKey)
        {
            // Builds the selection filter for one auxiliary field of entity o. It returns an empty
            // string when the material or the property is not in the dictionary, and when the
            // property has neither combination nor value control.
            if (AuxDetailDict.Keys.Contains(materialMasterId))
            {
                var auxDetails = AuxDetailDict[materialMasterId];
                // 目标辅助属性
                var targetAuxDetail = auxDetails.Where(x => StringUtils.EqualsIgnoreCase(x.AuxKey, fieldKey)).FirstOrDefault();
                // 不存在,可能是没有勾选
                if (targetAuxDetail == null)
                {
                    return string.Empty;
                }
                // 辅助属性有组合设置
                if (targetAuxDetail.IsEnableCombination == true)
                {
                    // Basedata here compares the referenced form's primary key, not its number as
                    // in HandlerAuxFitler, because combination entries are matched by id.
                    string auxIdField = "FENTRYID";
                    LookUpObject lookUp = null;
                    switch (targetAuxDetail.ValueType)
                    {
                        case Enu_FlexValueType.Fixval:
                            auxIdField = "FENTRYID";
                            break;
                        case Enu_FlexValueType.Basedata:
                            lookUp = GetLookUpObject(targetAuxDetail.ValueSource);
                            //用户输入的表单Id无效时直接返回，避免反复查询数据库
                            if (lookUp == null || string.IsNullOrWhiteSpace(lookUp.NumberFieldName))
                            {
                                return " 1 <> 1";
                            }
                            auxIdField = lookUp.PkFieldName;
                            break;
                        default:
                            return string.Empty;
                    }

                    // 组合辅助属性
                    string filter = string.Format(@" {0} IN (SELECT {1} FROM T_BD_AUXPTYVALCOMENTRY TBAVCE WHERE TBAVCE.FENTRYMATERIALID = {2} AND TBAVCE.FISEFFECTIVE = 1  ", auxIdField, targetAuxDetail.AuxKey, materialMasterId);
                    foreach (var auxDetail in auxDetails)
                    {
                        //不能是当前属性
                        //不能是不设置
                        var auxProKey = auxDetail.AuxKey.Substring(1);
                        // Each other combination-enabled, value-set property whose value is
                        // already chosen on o narrows the combinations. The entity property name
                        // is the AuxKey minus its first character, and the comparison with
                        // fieldKey ignores case.
                        if (!StringUtils.EqualsIgnoreCase(auxDetail.AuxKey, fieldKey) && auxDetail.ValueType != Enu_FlexValueType.NoSet && auxDetail.IsEnableCombination == true
                                    && o.DynamicObjectType.Properties.ContainsKey(auxProKey))
                        {
                            var obj = o[auxProKey];
                            if (obj !=null && obj is Kingdee.BOS.Orm.DataEntity.DynamicObject)
                            {
                                var value = obj != null ? Convert.ToString((obj as Kingdee.BOS.Orm.DataEntity.DynamicObject)["Id"]) : "";
                                // For example, target "F1" with another property "F2" holding an
                                // object whose Id is 5 adds " AND F2 = '5' ". The final filter
                                // then reads "... FENTRYID IN (SELECT F1 ... AND F2 = '5' ) ".
                                filter += string.Format(@" AND {0} = '{1}' ",auxDetail.AuxKey, value.Replace("'", "''"));
                            }
                        }
                    }
                    filter = filter + " ) ";
                    // The combination restriction is ANDed with the per-material value filter, so
                    // a value must be both allowed for the material and part of a matching
                    // combination.
                    return StringUtils.JoinFilterString(targetAuxDetail.F7Filter, filter, "AND");
                }
                else if (targetAuxDetail.IsEnableValue == true)
                {
                    // 辅助属性自己的取值
                    return targetAuxDetail.F7Filter;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 物料辅助属性信息
        /// </summary>
        /// <returns>物料辅助属性集合</returns>
        private Dictionary<long, List<MobAuxDetail>> GetAuxDetailDict()
        {
            // Material ids come back as keys and each list keeps the query's FFLEXNUMBER order,
            // because GroupBy keeps the source order within a group. A null query result, from
            // null or empty materialIds, yields an empty dictionary.
            Dictionary<long, List<MobAuxDetail>> auxDetails = new Dictionary<long, List<MobAuxDetail>>();
            var matAuxDetail = GetMaterialAuxInfo(ctx, useOrgId, materialIds);
            if (matAuxDetail == null)
            {
                return auxDetails;
            }
            var matAuxGroup = matAuxDetail.GroupBy(x => Convert.ToInt64(x["FMATERIALID"]));
            if (matAuxGroup != null && matAuxGroup.Count() > 0)
            {
                foreach (var groupMatAux in matAuxGroup)
                {
                    if (groupMatAux != null && groupMatAux.Count() > 0)
                    {
                        var matAuxList = new List<MobAuxDetail>();
                        var masterId = groupMatAux.Key;
                        foreach (var matAuxObj in groupMatAux)
                        {
                            var Id = Convert.ToInt32(matAuxObj["FID"]);
                            var number = Convert.ToString(matAuxObj["FNUMBER"]);
                            //自定义辅助属性编码
                            var customKey = Convert.ToString(matAuxObj["FFLEXNUMBER"]);
                            //固定值|引用其它对象|不设置
                            var valueType = Convert.ToString(matAuxObj["FVALUETYPE"]);
                            var name = Convert.ToString(matAuxObj["FAUXNAME"]);
                            MobAuxDetail mobAux = new MobAuxDetail()
                            {
                                AuxKey = customKey,
                                Id = Id,
                                Number = number,
                                ValueType = GetFlexType(valueType),
                                Name = name,
                                ValueSource = Convert.ToString(matAuxObj["FVALUESOURCE"]),
                                IsEnableValue = (Convert.ToString(matAuxObj["FVALUESET"]) == "0" ? false : true),
                                IsEnableCombination = (Convert.ToString(matAuxObj["FISCOMCONTROL"]) == "0" ? false : true),
                                DataStrMaxLen = Convert.ToInt32(matAuxObj["FDATASTRMAXLEN"])
                            };
                            matAuxList.Add(mobAux);
                        }
                        auxDetails.Add(masterId, matAuxList);
                    }
                }
            }
            return auxDetails;
        }

        /// <summary>
        /// 获取属性值类型
        /// </summary>
        /// <param name="valueType">属性值类型</param>
        /// <returns>属性值类型</returns>
        public Enu_FlexValueType GetFlexType(string valueType)
        {
            // "0" maps to Basedata, "1" to Fixval, and "2" or any other text, including empty, to
            // NoSet.
            switch (valueType)
            {
                case "0":
                    return Enu_FlexValueType.Basedata;
                case "1":
                    return Enu_FlexValueType.Fixval;
                case "2":
                    return Enu_FlexValueType.NoSet;
                default:
                    return Enu_FlexValueType.NoSet;
            }
        }


        /// <summary>
        /// 取得当前上下文查看权限的业务对象列表
        /// </summary>
        public List<LookUpObject> GetLookUpObjects()
        {
            // The list is fetched once and kept in lookUpObjects, so each later GetLookUpObject
            // call only searches it in memory.
            if (lookUpObjects == null)
            {
                //过滤开发方式为表单、模型为IOS或者安卓表单
                LookUpObjectFilter filter = new LookUpObjectFilter();
                // Forms with FDEVTYPE 2 and template forms are excluded, and assistant data is not
                // requested.
                filter.Filter = string.Format("FORMS.FDEVTYPE <> 2 AND FORMS.FISTEMPLATE <> 1");
                filter.IsAssistData = false;
                lookUpObjects = MetaDataServiceHelper.GetLookupObjects(ctx, filter);
            }
            return lookUpObjects;
        }

        /// <summary>
        /// 取得当前单据业务对象
        /// </summary>
        public LookUpObject GetLookUpObject(string dataSource)
        {
            var currentObject = GetLookUpObjects();
            // Returns the first object whose FormId equals dataSource exactly (case-sensitive), or
            // null when none matches.
            return currentObject.Where(x => x.FormId == dataSource).FirstOrDefault();
        }

        /// <summary>
        /// 查询物料辅助属性信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="useOrgId">物料使用组织Id</param>
        /// <param name="materialMasterIds">物料MasterId</param>
        /// <returns></returns>
        private DynamicObjectCollection GetMaterialAuxInfo(Context ctx, long useOrgId, List<long> materialMasterIds)
        {
            // Returns null for a null or empty id list, and callers treat that as "no properties".
            if (materialMasterIds != null && materialMasterIds.Count > 0)
            {
                // A property row appears only when it is enabled on the material, has forbid
                // status 'A' and document status 'C', and is enabled for @FORGID. Names use the
                // user's locale, and the distinct id count is passed to the cardinality helper.
                string sql = $@"SELECT TBM.FMATERIALID,TBML.FNAME AS FMATERIALNAME,TBFP.FID,TBFP.FNUMBER,TBFP.FFLEXNUMBER,TBFP.FCUSTOMDATASTRMAXLEN AS FDATASTRMAXLEN,TBFPL.FNAME AS FAUXNAME,TBMA.FVALUESET,TBMA.FISCOMCONTROL,TBFP.FVALUETYPE,TBFP.FVALUESOURCE FROM T_BD_MATERIAL TBM
                        INNER JOIN T_BD_MATERIAL_L TBML ON TBM.FMATERIALID = TBML.FMATERIALID AND TBML.FLOCALEID = @FLOCALEID1
                        --这里传进来的参数应该是MasterId
                        INNER JOIN {StringUtils.GetSqlWithCardinality(materialMasterIds.Distinct().Count(), "@FMATERIALID", 1)} B ON TBM.FMATERIALID = B.FID
                        INNER JOIN T_BD_MATERIALAUXPTY TBMA ON TBM.FMATERIALID = TBMA.FMATERIALID AND TBMA.FISENABLE = '1'
                        INNER JOIN T_BD_FLEXAUXPROPERTY TBFP ON TBFP.FID = TBMA.FAUXPROPERTYID AND TBFP.FFORBIDSTATUS = 'A' AND TBFP.FDOCUMENTSTATUS = 'C'
                        INNER JOIN T_BD_FLEXAUXPROPERTY_L TBFPL  ON TBFP.FID = TBFPL.FID AND TBFPL.FLOCALEID = @FLOCALEID2
                        INNER JOIN T_BD_FLEXAUXPROPERTYENTITY TBFPE ON TBFP.FID = TBFPE.FID AND TBFPE.FISENABLE = '1' AND TBFPE.FORGANIZATIONID = @FORGID
                        ORDER BY FFLEXNUMBER";

                // The locale id is bound twice because the statement refers to @FLOCALEID1 and
                // @FLOCALEID2 separately.
                SqlParam[] param = new SqlParam[4]{
                    new SqlParam("@FLOCALEID1",KDDbType.Int64,ctx.UserLocale.LCID),
                    new SqlParam("@FMATERIALID",KDDbType.Int64_2,materialMasterIds.ToArray()),
                    new SqlParam("@FLOCALEID2",KDDbType.Int64,ctx.UserLocale.LCID),
                    new SqlParam("@FORGID",KDDbType.Int64,useOrgId)
                };
                return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, param);
            }
            return null;
        }

        /// <summary>
        /// 查询物料辅助属性默认值
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialMasterIds">物料MasterId（多个）</param>
        /// <param name="flexNumbers">辅助属性自定义编码（多个）</param>
        /// <param name="isDefault">是否只查找默认值，否则查询所有值</param>
        /// <returns></returns>
        public DynamicObjectCollection GetMaterialAuxValue(Context ctx, List<long> materialMasterIds, List<string> flexNumbers = null, bool isDefault = true)
        {
            // Returns null for a null or empty id list. HandlerAuxDefaultValue skips work on null
            // or empty results.
            if (materialMasterIds != null && materialMasterIds.Count > 0)
            {
                StringBuilder sql = new StringBuilder();
                List<SqlParam> paramList = new List<SqlParam>();
                paramList.Add(new SqlParam("@FMATERIALID", KDDbType.Int64_2, materialMasterIds.ToArray()));

                // Rows link a material's property setup to its value entries, so each returned row
                // is one enabled value of one property of one material.
                sql.AppendLine($@"SELECT TBMA.FMATERIALID,TBFP.FFLEXNUMBER,TBFP.FVALUESOURCE,TBAVE.FAUXPTYID,TBAVE.FISDEFAULT,TBAVE.FISDISABLE,TBAVE.FAUXPTYNUMBER,TBAVEL.FAUXPTYNAME FROM T_BD_MATERIALAUXPTY TBMA
                        --这里传进来的参数应该是MasterId
                        INNER JOIN {StringUtils.GetSqlWithCardinality(materialMasterIds.Distinct().Count(), "@FMATERIALID", 1)} B ON TBMA.FMATERIALID = B.FID
						INNER JOIN T_BD_AUXPTYVALUE TBAV ON TBMA.FMATERIALID = TBAV.FMATERIALID AND TBMA.FAUXPROPERTYID = TBAV.FMATERIALAUXPROPERTYID 
						INNER JOIN T_BD_FLEXAUXPROPERTY TBFP ON TBFP.FID = TBMA.FAUXPROPERTYID");
                //判断是否加额外条件：自定义的编码需要被包含在里面
                if (flexNumbers != null && flexNumbers.Count > 0)
                {
                    // The optional flex-number list is joined as a table parameter and limits rows
                    // to those properties.
                    sql.AppendLine($"INNER JOIN {StringUtils.GetSqlWithCardinality(flexNumbers.Distinct().Count(), "@FFLEXNUMBER", 2)} C ON TBFP.FFLEXNUMBER = C.FID");
                    paramList.Add(new SqlParam("@FFLEXNUMBER", KDDbType.String_2, flexNumbers.ToArray()));
                }
                // With isDefault set, the FISDEFAULT = 1 condition sits inside the join, so only
                // default values come back. Disabled values are excluded in both cases.
                sql.AppendFormat(@"INNER JOIN T_BD_AUXPTYVALUEENTITY TBAVE ON TBAV.FAUXPTYVALUEID = TBAVE.FAUXPTYVALUEID AND TBAVE.FISDISABLE = 0 {0}
						INNER JOIN T_BD_AUXPTYVALUEENTITY_L TBAVEL ON TBAVE.FENTRYID = TBAVEL.FENTRYID AND TBAVEL.FLOCALEID = @FLOCALEID", isDefault ? "AND TBAVE.FISDEFAULT = 1" : "");
                paramList.Add(new SqlParam("@FLOCALEID", KDDbType.Int64, ctx.UserLocale.LCID));
                return DBUtils.ExecuteDynamicObject(ctx, sql.ToString(), null, null, CommandType.Text, paramList.ToArray());
            }
            return null;
        }

        /// <summary>
        /// 查询物料辅助属性组合信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialMasterIds">物料MasterId（多个）</param>
        /// <returns></returns>
        public DynamicObjectCollection GetMaterialAuxCombination(Context ctx, List<long> materialMasterIds)
        {
            // Returns null for a null or empty id list. GetMaterialAuxCombination only calls it
            // with a non-empty list.
            if (materialMasterIds != null && materialMasterIds.Count > 0)
            {
                // All entry columns are returned, including one column per property named by its
                // flex number, which GetMaterialAuxCombination reads by AuxKey. Only effective
                // entries are included.
                string sql = $@"SELECT TBAVC.FMATERIALID,TBAVCE.* FROM T_BD_AUXPTYVALCOM TBAVC 
                          --这里传进来的参数应该是MasterId
                        INNER JOIN {StringUtils.GetSqlWithCardinality(materialMasterIds.Distinct().Count(), "@FMATERIALID", 1)} B ON TBAVC.FMATERIALID = B.FID
						INNER JOIN T_BD_AUXPTYVALCOMENTRY TBAVCE ON TBAVC.FID = TBAVCE.FID AND TBAVCE.FISEFFECTIVE = 1";
                SqlParam[] param = new SqlParam[1] { new SqlParam("@FMATERIALID", KDDbType.Int64_2, materialMasterIds.ToArray()) };
                return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, param);
            }
            return null;
        }

    }
}
