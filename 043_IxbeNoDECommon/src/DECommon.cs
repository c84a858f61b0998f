/*
 * Static helpers shared by plug-ins of the bill, list and form kind. They build SQL filter
 * fragments for purchase price lists and unit fields, and load business data for the selected list
 * rows or for a lookup field. They also fill default values on a bill and check menu-button
 * permissions, and they convert between DateTime and Unix-style numbers. The methods share no
 * fields and can be called in any order. The only shared state is the area cache that
 * GetDefaultCurrencyAndExchangeTypeByOrgId reads and fills.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace IxbeNo.DE.Common
{
    /// <summary>
    /// 标准中心服务类：因为有时候其他物流模块需要调用标准的方法包含采购的价目表,这个Common类似以前的物流公共类
    /// 不同的是将原来的插件中的公共方法摘出来
    /// 调用为：DECommon.方法名称
    /// </summary>
    public class DECommon
    {
        /// <summary>
        /// 获取价目表SQL
        /// </summary>
        public static string GetPurCatalogSql(Context ctx)
        {
            // Builds an existence query that yields a row when at least one audited ('C'),
            // non-disabled ('A') price list has entries and is in force now. The effective and
            // expiry dates are both inclusive.
            string strSql = @"select distinct 1 from t_pur_catalog a
inner join t_pur_catalogentry b on a.fid=b.fid
where  a.FDOCUMENTSTATUS='C' and a.FFORBIDSTATUS='A' and a.FEFFECTIVEDATE<='{0}' and a.FEXPIRYDATE>='{0}'";
            // The server time comes from TimeServiceHelper and is inserted with DateTime's default
            // string form. The same value fills both {0} slots, so both bounds compare against one
            // instant.
            strSql = string.Format(strSql, TimeServiceHelper.GetSystemDateTime(ctx));
            return strSql;
        }
        /// <summary>
        /// 根据物料ID过滤物料单位
        /// 注：过滤物料单位之后的陷阱：如果物料在物料清单里有了，但是在物料清单添加单位时不能引用
        /// </summary>
        /// <param name="materialId">物料ID</param>
        [Obsolete("计量单位应该统一用计量单位元素，该方法将作废!!")]
        public static string FilterUnitIdByMaterialId(string materialId)
        {

            // ToMaterialId turns any non-numeric text into 0, so the subquery then looks up
            // purchase units of material id 0 instead of failing. The fragment refers to alias t0,
            // so the caller's query must expose the unit table under that alias.
            return string.Format(@"EXISTS(SELECT TOP 1 1 FROM T_BD_UNITCONVERTRATE WHERE FConvertType=0 AND t0.FUnitID=FCurrentUnitID AND FCurrentUnitID IN (
                                            SELECT distinct t4.FUnitiD	FROM t_bd_unitconvertrate t 
                                            join (select FPURCHASEUNITID from t_bd_MaterialPurchase where fmaterialid = {0}) t2 on t.fcurrentunitid=t2.FPURCHASEUNITID	
                                            join t_BD_Unit t3 on t3.FUnitID=t.FDestUnitID	
                                            join t_BD_Unit t4 on t4.FUnitGroupID=t3.FUnitGroupID))", ToMaterialId(materialId));

        }

        /// <summary>
        /// Parses a material id for SQL formatting, so only digits ever reach the statement. For
        /// example "1024" gives 1024, while "", null or "abc" give 0.
        /// </summary>
        private static long ToMaterialId(string materialId)
        {
            long id;
            return long.TryParse(materialId, out id) ? id : 0;
        }

        /// <summary>
        /// 采购计量单位和物料采购计量单位一样(过滤单位字段)
        /// </summary>
        /// <param name="materialId">物料ID</param>
        /// <returns></returns>
        [Obsolete("计量单位应该统一用计量单位元素，该方法将作废!!")]
        public static string FileterPurchaseUnitIdByMeterialId(string materialId)
        {
            // Keeps unit rows whose unit group equals the group of the material's purchase unit.
            // The conversion rows count when either side of the rate is that unit and the rate is
            // generic (material 0) or specific to this material. As with the unit filter above,
            // the caller must alias the unit table as t0.
            return string.Format(@"t0.funitgroupid= ( select T3.funitgroupid from t_Bd_unit T3 where exists(select 1 from (SELECT t2.fpurchaseunitid funitid FROM t_bd_unitconvertrate t INNER JOIN (SELECT fpurchaseunitid FROM t_bd_materialpurchase WHERE fmaterialid = {0}) t2 ON (t.fdestunitid = t2.fpurchaseunitid OR t.fcurrentunitid = t2.fpurchaseunitid) WHERE (t.fmaterialid = 0 OR t.fmaterialid = {0})) T4 where  T3.funitid=T4.funitid )) ", ToMaterialId(materialId));
        }

        public static string GetPriceListFilter(PurPriceFilterArgs arg)
        {
            // The supplier, location and currency ids are cast to long, so only numbers are
            // formatted into the SQL text.
            long SupMasterId = (long)arg.SupMasterId;
            long SppLocId = (long)arg.ProviderId;
            long CurrencyId = (long)arg.CurrencyId;
            string PriceType = arg.PriceType == null ? null : ((string)arg.PriceType).Replace("'", "''");
            // Single quotes are doubled because this value is placed inside a quoted SQL literal.
            // Other parts are numbers, or a date from ToKSQlFormat, except PriceType, which is
            // also placed inside a quoted SQL literal.
            string IsIncludedTax = arg.IsIncludedTax == null ? null : arg.IsIncludedTax.Replace("'", "''");
            DateTime BillDate = arg.BillDate;

            string filter;
            // The supplier subquery matches every supplier sharing the master record of supplier
            // {1}, so prices of all its use-org copies qualify. The date window includes the
            // effective date but excludes the expiry date: a bill dated on the expiry day finds no
            // price.
            filter = string.Format(" FPriceType = '{0}' and FSupplierID in (select a.fsupplierid from t_bd_supplier a\r\n                                join (select fmasterid from t_bd_supplier b where b.fsupplierid={1}) c on a.fmasterid=c.fmasterid) \r\n                                        and FCurrencyID = {2} \r\n                                        and FEFFECTIVEDATE <= {3}\r\n                                        and FEXPIRYDATE > {3} \r\n                                        and FIsIncludedTax='{4}'",
                PriceType, SupMasterId.ToString(), CurrencyId.ToString(), DateTimeFormatUtils.ToKSQlFormat(BillDate), IsIncludedTax);
            // A location id of 0 means no location was chosen, so the condition is left out and
            // prices of every location match.
            if (SppLocId != 0)
            {
                filter = filter + " and FSupplierLocId = " + SppLocId.ToString() + "";
            }
            return filter;
        }

        /// <summary>
        /// 获取指定列表插件当前选择行的数据
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="pk">当前选择行的主键值</param>
        /// <param name="formID">单据编码</param>
        /// <returns></returns>
        public static DynamicObject GetListRowData(AbstractListPlugIn plugin, string pk, string formID)
        {
            // Metadata is read with the plug-in context but the row is loaded with the view
            // context. The dynamic object type from the form's BusinessInfo decides which tables
            // and fields get filled.
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.GetFormMetaData(plugin.Context, formID);
            return (DynamicObject)BusinessDataServiceHelper.LoadSingle(plugin.View.Context, pk, meta.BusinessInfo.GetDynamicObjectType(), null);
        }
        /// <summary>
        /// 获取多行，DynamicObject数组
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="formID"></param>
        /// <returns></returns>
        public static DynamicObject[] GetListSelectRowsData(AbstractListPlugIn plugin, string formID)
        {
            ListSelectedRowCollection rows = plugin.ListView.SelectedRowsInfo;
            // Only the primary keys of the selected rows are used, so several selected entry rows
            // of one bill come down to that bill's key. All bills are then fetched in one Load
            // call.
            string[] aryPK = rows.GetPrimaryKeyValues();
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.GetFormMetaData(plugin.Context, formID);
            DynamicObject[] retData = BusinessDataServiceHelper.Load(plugin.Context, aryPK, meta.BusinessInfo.GetDynamicObjectType());

            return retData;
        }

        public static bool StringEqualsOrdinalIgnoreCase(object str1, object str2)
        {
            // Both values are compared through ToString, so the number 5 and the text "5" are
            // equal. Any null operand gives false, even when both are null.
            if (str1 == null || str2 == null) return false;
            return String.Equals(str1.ToString(), str2.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        //区分大小写,忽略整个系统的文化特征
        public static bool StringEqualsOrdinal(object str1, object str2)
        {
            // Same null rule as the ignore-case version: null against null is false. Here "ab" and
            // "AB" differ.
            if (str1 == null || str2 == null) return false;
            return String.Equals(str1.ToString(), str2.ToString(), StringComparison.Ordinal);
        }
        /// <summary>
        /// 解析字段信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static JSONObject GetJsonFieldKey(string param)
        {
            JSONObject jsonObject = new JSONObject();
            // Only a quote found after position 0 trims the text. For `x"A=1,B=2"y` the part
            // between the first two quotes, `A=1,B=2`, is kept. A quote at position 0 leaves the
            // string as it is.
            int startIndex = param.IndexOf("\"");
            if (startIndex > 0)
            {
                int lastIndex = param.IndexOf("\"", startIndex + 1);
                if (lastIndex > startIndex)
                {
                    param = param.Substring(startIndex + 1, lastIndex - startIndex - 1);

                }
                else
                {
                    // With no closing quote, everything after the opening quote is kept.
                    param = param.Substring(startIndex + 1);

                }

            }
            // Each comma-separated piece must split into exactly two parts on '='. For "A=1, B,
            // C=2=3" only A=1 is added; keys and values are trimmed.
            string[] pairs = param.Split(',');
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] keyValue = pairs[i].Split('=');
                if (keyValue.Length == 2)
                {
                    jsonObject.Add(keyValue[0].Trim(), keyValue[1].Trim());
                }
            }
            return jsonObject;
        }

        /// <summary>
        /// 根据userId获取对应的业务职能
        /// </summary>
        public static void SetGroupValue(AbstractBillPlugIn billPlugin, string strOperator, string destOperatoGgroup, string type)
        {
            long OperatorID = 0;
            DynamicObject Operator = billPlugin.View.Model.GetValue(strOperator) as DynamicObject;
            if (Operator != null)
            {
                // The operator field holds a base-data object, and its "Id" entry is the key
                // passed to the group lookup.
                OperatorID = Convert.ToInt64(Operator["Id"]);
            }

            if (OperatorID > 0)
            {
                // The type argument tells the service which business role to look up. A result of
                // 0 or less leaves the target field untouched rather than clearing it.
                long OperGroup = BDServiceHelper.GetOperatorGroupIDByID(billPlugin.Context, OperatorID, type);
                if (OperGroup > 0)
                {
                    billPlugin.View.Model.SetValue(destOperatoGgroup, OperGroup);
                }
            }
        }

        /// <summary>
        /// [即将弃用，改用Kingdee.K3.SCM.Business.SCMCommon.SetDefCurrencyAndExchangeType]通过组织设置采购模块的汇率类型和本位币这两个字段的默认值
        /// </summary>
        [Obsolete("即将弃用，改用Kingdee.K3.SCM.Business.SCMCommon.SetDefCurrencyAndExchangeType")]
        public static void SetDefLocalCurrencyAndExchangeType(AbstractDynamicFormPlugIn billPlugin, string orgID, string ExchangeTypeID, string currencyId, string ownerType = null,int row=0)
        {
            object otValue;
            if (ownerType != null)
            {
                otValue = billPlugin.View.Model.GetValue(ownerType);
                //只有业务组织才生成默认的汇率类型和本位币
                if (otValue == null || otValue.ToString() != "BD_OwnerOrg")
                {
                    // These clears do not pass the row argument, so they act on the default row,
                    // while the defaults below are written to the given row.
                    billPlugin.View.Model.SetValue(currencyId, null);
                    billPlugin.View.Model.SetValue(ExchangeTypeID, null);
                    return;
                }
            }

            //汇率类型默认值赋值
            DynamicObject OrgValue = billPlugin.View.Model.GetValue(orgID) as DynamicObject;
            long OrgID = 0;
            if (OrgValue != null)
            {
                OrgID = Convert.ToInt64(OrgValue["Id"]);
                if (OrgID > 0)
                {
                    JSONObject items = new JSONObject();
                    // The service result carries FRateType for the exchange type and FCyForID for
                    // the local currency. When no result comes back, only the currency is cleared
                    // and the exchange type keeps its old value. When the organization field is
                    // empty, nothing is changed at all.
                    items = SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(billPlugin.Context, OrgID);
                    if (items != null)
                    {
                        billPlugin.View.Model.SetValue(ExchangeTypeID, Convert.ToInt64(items["FRateType"]),row);
                        billPlugin.View.Model.SetValue(currencyId, Convert.ToInt64(items["FCyForID"]),row);
                    }
                    else
                    {
                        billPlugin.View.Model.SetValue(currencyId, null);
                    }
                }
                else
                {
                    billPlugin.View.Model.SetValue(currencyId, null);
                    billPlugin.View.Model.SetValue(ExchangeTypeID, null);
                }

            }

        }
        /// <summary>
        /// 通过组织获取默认的本位币和汇率类型
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="orgId">组织ID</param>
        /// <returns>返回JsonObject.Items【本位币:FCurrencyID;汇率类型:FExchangeTypeID】</returns>
        public static JSONObject GetDefaultCurrencyAndExchangeTypeByOrgId(Context ctx, long orgId)
        {
            if(orgId>0)
            {
                //先尝试获取缓存，若有缓存，直接取缓存
                JSONObject CurrencyAndExchangeTypeObj = CacheUtil.GetCache(ctx.GetAreaCacheKey(), "SCM-CurrencyAndExchangeType", orgId.ToString()) as JSONObject;
                // The cache is scoped by the context's area key and the organization id text. A
                // null service result is also stored, so it is fetched again on the next call.
                if(CurrencyAndExchangeTypeObj==null)
                {
                    // This call goes through the DE service helper, not the SCM helper that the
                    // obsolete setter above uses.
                    CurrencyAndExchangeTypeObj = DE.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, orgId);
                    CacheUtil.SetCache(ctx.GetAreaCacheKey(), "SCM-CurrencyAndExchangeType", orgId.ToString(), CurrencyAndExchangeTypeObj);
                }
                return CurrencyAndExchangeTypeObj;
            }
            return null;
        }

        /// <summary>
        /// [即将弃用]通组织业务关系过滤组织
        /// </summary>
        [Obsolete("设置组织业务关系请直接配置组织字段的属性，该方法将作废!!")]
        public static void SetDefaultOrgByBizRelationship(AbstractBillPlugIn billPlugin, string targetOrgId)
        {
            // The target field must be an OrgField; its metadata names the business-relation type
            // and the field that supplies the base organization.
            OrgField FIsPurchaseOrg = (((IDynamicFormView)billPlugin.View).BillBusinessInfo.GetField(targetOrgId)) as OrgField;
            string FBisRelationObjectID = FIsPurchaseOrg.OrgBizRel;
            string FBisRelationShipObject = FIsPurchaseOrg.OrgBizRelField;

            DynamicObject baseOrgObj = (((Kingdee.BOS.Core.DynamicForm.IDynamicFormModel)(billPlugin).View.Model).GetValue(FBisRelationShipObject)) as DynamicObject;
            string baseOrgId = null;
            if (baseOrgObj != null)
            {
                // If the source field is empty, baseOrgId stays null and is passed as is to the
                // relationship lookup.
                baseOrgId = baseOrgObj["Id"].ToString();
            }

            //获取业务对象关系的组织
            object[] resultOrg = OrganizationServiceHelper.GetOrgByBizRelationship(billPlugin.Context, baseOrgId, FBisRelationObjectID, true);
            // Only the first related organization is applied; with no match the target field keeps
            // its value.
            if (resultOrg.Length > 0)
            {
                billPlugin.View.Model.SetValue(targetOrgId, resultOrg[0]);
            }
        }

        /// <summary>
        /// 通过采购类型获取价目表类型
        /// </summary>
        /// <param name="businessType">采购类型</param>
        internal static int GetBusinessTypeChangePriceListPriceType(string businessType)
        {
            // The comparison is exact and case-sensitive, so "cg" falls through to 0.
            if (businessType == "CG")
            {
                return 2;//标准采购价
            }
            if (businessType == "WW")
            {
                return 3;//加工采购价
            }
            //默认值(这样传出去，反而找不到价格)
            return 0;
        }

        /// <summary>
        /// 获取客户化参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static string GetDevelopParameter(Context ctx, string paramName)
        {
            // The parameter is read at organization 0 and account book 0 under the named parameter
            // form. A missing value comes back as an empty string, never null.
            object parameter = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, "JALMEREN_DevelopParameters", paramName, 0);
            if (parameter == null)
            {
                return "";
            }
            return parameter.ToString();
        }

        /// <summary>
        /// 通过DataService取出单据数据库类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="key">FieldKey</param>
        /// <param name="ObjectId">DBId</param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        public static DynamicObject GetDynamicObjectValueById(Context ctx, string key, string ObjectId, BusinessInfo businessInfo)
        {
            string[] jsonObj = new string[] { ObjectId };
            // The key must name a lookup field. Its referenced form type tells Load which object
            // to build, and any other field type leaves investField null, so the next line throws.
            ILookUpField investField = businessInfo.GetField(key) as ILookUpField;
            DynamicObject[] userObjs = BusinessDataServiceHelper.Load(ctx, jsonObj, investField.RefFormDynamicObjectType);
            // An id that matches no record returns null instead of throwing.
            if (userObjs.Count() <= 0) { return null; }
            return userObjs[0];
        }

        /// <summary>
        /// 将C#DateTime时间类型转换为Unix时间戳格式
        /// </summary>
        /// <param name="time"> 一个DateTime时间类型</param>
        /// <returns></returns>
        public static long ConvertDateTimeToLong(System.DateTime time)
        {
            // TimeZone.ToLocalTime treats the unspecified epoch as UTC, so the start point is the
            // epoch in machine-local time. The input is then taken as local time too. In UTC+8,
            // local 08:00:01 on the epoch day gives 1000.
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            // 10000 ticks make one millisecond. Integer division drops any sub-millisecond
            // remainder.
            long t = (time.Ticks - startTime.Ticks) / 10000;   //除10000调整为13位      
            return t;
        }
        /// <summary>
        /// 时间戳转为C#格式时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static System.DateTime ConvertLongToDateTime(long time)
        {
            System.DateTime dtStart = new System.DateTime(1970, 1, 1);
            // The epoch has an unspecified kind, so ToLocalTime below treats the sum as UTC and
            // shifts it by the machine zone. In UTC+8, 1000 becomes 08:00:01 local on the epoch
            // day, which reverses ConvertDateTimeToLong there.
            dtStart = dtStart.AddMilliseconds((double)time);
            // 8小时偏移
            dtStart = dtStart.ToLocalTime();
            return dtStart;

        }

        /// <summary>
        /// C#时间格式转换为Unix时间戳格式(秒)
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int ConvertDateTimeToInt32(string time)
        {
            // The epoch is fixed at 08:00, so the result assumes a UTC+8 input whatever the
            // machine zone is. The text is parsed with the current culture by Convert.ToDateTime.
            System.DateTime startTime = new System.DateTime(1970, 1, 1, 8, 0, 0);
            System.DateTime outTime = Convert.ToDateTime(time);
            // Convert.ToInt32 rounds fractional seconds to the nearest whole number and throws
            // OverflowException above Int32.MaxValue seconds. A time one minute after 08:00 on the
            // epoch day gives 60.
            return Convert.ToInt32((outTime - startTime).TotalSeconds);
        }

        /// <summary>
        /// Unix时间戳(秒)转换为C#格式时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static System.DateTime ConvertInt32ToDateTime(int time)
        {
            System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0);
            // Unlike ConvertDateTimeToInt32, this uses the machine's zone, so the two only
            // round-trip when the machine runs at UTC+8.
            startTime = startTime.AddSeconds(time).ToLocalTime();
            return startTime;
        }


        /// <summary>
        /// 条件字符串Add
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string StringAppendAnd(string filter, string str)
        {

            // A null str throws here, while an empty one returns filter unchanged. A null or empty
            // filter yields str alone; ("A=1","B=2") gives "A=1 And B=2".
            if (str.Length == 0)
            {
                return filter;
            }
            if (!ObjectUtils.IsNullOrEmpty(filter))
            {
                filter = filter + " And " + str;
            }
            else
            {
                filter = str;
            }
            return filter;
        }

        /// <summary>
        /// 交换单据体行
        /// </summary>
        public static void ExchangeEntryRow(IDynamicFormView View, string entityKey, bool isMoveUp)
        {
            EntryEntity entity = View.BusinessInfo.GetEntryEntity(entityKey);
            DynamicObjectCollection coll = View.Model.GetEntityDataObject(entity);
            int rowCount = View.Model.GetEntryRowCount(entityKey);
            int currentIndex = View.Model.GetEntryCurrentRowIndex(entityKey);
            // Moving the first row up gives -1 and moving the last row down gives rowCount; both
            // leave the rows unchanged.
            int targetIndex = isMoveUp ? currentIndex - 1 : currentIndex + 1;
            if (targetIndex < 0 || targetIndex == rowCount)
            {
                return;
            }
            // Both rows are captured before the delete, because the collection shifts once a row
            // is removed.
            DynamicObject currentRow = coll.ElementAt(currentIndex);
            DynamicObject targetRow = coll.ElementAt(targetIndex);

            if (ObjectUtils.IsNullOrEmpty(currentRow) || ObjectUtils.IsNullOrEmpty(targetRow))
            {
                return;
            }

            // Delete must come first so that targetIndex counts positions after removal. With rows
            // 0–3, moving row 2 up deletes it and reinserts its data at 1, pushing the old row 1
            // to 2. Moving row 1 down deletes it, so the old row 2 shifts to 1, and reinserting at
            // 2 swaps them.
            View.Model.DeleteEntryRow(entityKey, currentIndex);
            View.Model.CreateNewEntryRow(entity, targetIndex, currentRow);
        }

        /// <summary>
        /// 自定义按钮权限控制
        /// </summary>
        public static bool CustomBarItemHasPermission(AbstractListPlugIn plugin, BarItemClickEventArgs e)
        {
            var barItems = plugin.ListView.BillLayoutInfo.GetFormAppearance().ListMenu.BarItems;
            // The button is matched by key ignoring case. SingleOrDefault throws if two list-menu
            // items share that key, and passes null on when none matches.
            string permissionId = FormOperation.GetPermissionItemIdByMenuBar(plugin.ListView, barItems.Where(p => p.Key.EqualsIgnoreCase(e.BarItemKey)).SingleOrDefault());
            string formId = plugin.ListView.OpenParameter.FormId;
            var permResult = Kingdee.BOS.ServiceHelper.PermissionServiceHelper.FuncPermissionAuth(plugin.View.Context, new BusinessObject() { Id = formId }, permissionId);
            // Setting Cancel stops the platform from running the click's default handling when the
            // user lacks the right. The same result is returned for the caller's own logic.
            e.Cancel = !permResult.Passed;
            return permResult.Passed;
        }

        /// <summary>
        /// 自定义按钮权限控制
        /// </summary>
        public static bool CheckCustomBarItemHasPermission(IDynamicFormView view, string barItemKey)
        {
            // List forms use ListMenu. When it is null, as on bill forms, the form's main Menu is
            // searched instead. This version only reports the result and does not cancel any
            // event.
            BarDataManager barDataManager = view.LayoutInfo.GetFormAppearance().ListMenu ?? view.LayoutInfo.GetFormAppearance().Menu;
            var barItems = barDataManager.BarItems;
            string permissionId = FormOperation.GetPermissionItemIdByMenuBar(view, barItems.Where(p => p.Key.EqualsIgnoreCase(barItemKey)).SingleOrDefault());
            string formId = view.OpenParameter.FormId;
            var permResult = Kingdee.BOS.ServiceHelper.PermissionServiceHelper.FuncPermissionAuth(view.Context, new BusinessObject() { Id = formId }, permissionId);
            return permResult.Passed;
        }

        /// <summary>
        /// 获取用户组织的默认部门
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, int> GetDefaultDeptID(Context ctx)
        {
            Dictionary<int, int> dictDefaultDept = new Dictionary<int, int>();
            // Picks the smallest department id per use organization among audited, non-disabled
            // departments. The group by gives each organization one row, so the dictionary Add
            // below never meets a duplicate key.
            string sql = "select FUSEORGID FOrgID,min(FDeptID) FDeptID from T_BD_DEPARTMENT where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' group by FUSEORGID";
            DynamicObjectCollection coll = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (coll != null && coll.Count > 0)
            {
                foreach (DynamicObject item in coll)
                {
                    // Both ids are narrowed to int.
                    dictDefaultDept.Add(Convert.ToInt32(item["FOrgID"]), Convert.ToInt32(item["FDeptID"]));
                }
            }
            return dictDefaultDept;
        }

        /// <summary>
        /// 通过DataService缓存取出单据数据库类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="key">FieldKey</param>
        /// <param name="ObjectId">DBId</param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        public static DynamicObject GetDyObjFromCache(Context ctx, string key, string ObjectId, BusinessInfo businessInfo)
        {
            object[] jsonObj = new object[] { ObjectId };
            ILookUpField investField = businessInfo.GetField(key) as ILookUpField;
            // Same flow as GetDynamicObjectValueById, but the object is read through LoadFromCache
            // with object-typed keys. The key must likewise name a lookup field.
            DynamicObject[] userObjs = BusinessDataServiceHelper.LoadFromCache(ctx, jsonObj, investField.RefFormDynamicObjectType);
            if (userObjs.Count() <= 0) { return null; }
            return userObjs[0];
        }
    }
}
