/*
 * Static helpers shared by the central kitchen plugins. They set form titles for one subsystem,
 * build SQL filter text for purchase catalogs, units and price lists, and load list rows by
 * primary key. They also compare values as strings, parse key=value text into JSON, fill default
 * currency and exchange-rate fields, pick a default organization by business relationship, and
 * build a field with its appearance at runtime. The class keeps no state, and each method works
 * only on the context, view and arguments it is given. The filter builders return text fragments
 * with the values placed in by string.Format, and callers append these to their own filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.List.PlugIn;
using IxbeNo.Core.SCM.Args;
using Kingdee.BOS.Util;
using System.Reflection;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class Common
    {
        public const string TOPCLASSID = "60349f61a516b1";

        #region 方法        
        /// <summary>
        /// 设置标题栏信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="view"></param>
        /// <param name="subSystemId"></param>
        /// <param name="title"></param>
        public static void SetBillTitle(Context ctx, IBillView view, string subSystemId, string title)
        {
            // Only forms opened under the given subsystem are retitled; any other form keeps its
            // existing title.
            if (view.OpenParameter.SubSystemId != subSystemId)
            {
                return;
            }
            string sStaus = string.Empty;
            // Maps the open status to a suffix: 新增 for add, 修改 for edit, 查看 for view. Any other
            // status leaves the suffix empty, which gives a title such as "X - ".
            switch (view.OpenParameter.Status)
            {
                case Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW:
                    sStaus = "新增";
                    break;
                case Kingdee.BOS.Core.Metadata.OperationStatus.EDIT:
                    sStaus = "修改";
                    break;
                case Kingdee.BOS.Core.Metadata.OperationStatus.VIEW:
                    sStaus = "查看";
                    break;
            }
                // Example: title "生产计划" opened in edit status becomes "生产计划 - 修改", stored under
                // the user's locale LCID.
                view.SetFormTitle(new LocaleValue(String.Format("{0} - {1}", title, sStaus),ctx.UserLocale.LCID));
        }
        /// <summary>
        /// Uses the same subsystem check as SetBillTitle, but sets the caption followed by 列表 and
        /// adds no status suffix.
        /// </summary>
        public static void SetListTitle(Context ctx, IDynamicFormView view, string subSystemId, string title)
        {
            DynamicFormOpenParameter openParameter = view.OpenParameter;
            if (openParameter.SubSystemId != subSystemId)
            {
                return;
            }
            view.SetFormTitle(new LocaleValue(String.Format("{0}列表", title), ctx.UserLocale.LCID));
        }

        /// <summary>
        /// 判断当前单据是否流式布局
        /// </summary>
        public static bool IsFluidLayout(Context ctx, IBillView view, string formId)
        {
            // Only mobile clients can use fluid layout, so other clients return false without
            // touching the database.
            if (view.ClientType != Kingdee.BOS.ClientType.Mobile)
            {
                return false;
            }
            // Takes the newest fluid-layout setting for the form by creation date. Only a stored
            // value of "1" counts as enabled, so no row or any other value gives false.
            string sql = "select TOP 1 FENABLE from T_BAS_FLUIDSETS WHERE FTOBJECTTYPEID=@FormId ORDER BY FCREATEDATE DESC";
            string result = DBUtils.ExecuteScalar<string>(ctx, sql, "", new SqlParam("@FormId", KDDbType.String, formId));
            if (result == "1") { return true; }
            return false;
        }

        /// <summary>
        /// Builds an existence query for purchase catalog rows that are in document status C, in
        /// forbid status A, and whose effective-to-expiry window contains the current server time.
        /// It selects only a constant 1, so the result says whether a match exists, not which one.
        /// </summary>
        public static string GetPurCatalogSql(Context ctx)
        {
            string sql = @"select distinct 1 from t_pur_catalog a
inner join t_pur_catalogentry b on a.fid=b.fid
where  a.FDOCUMENTSTATUS='C' and a.FFORBIDSTATUS='A' and a.FEFFECTIVEDATE<='{0}' and a.FEXPIRYDATE>='{0}'";
            // Both {0} placeholders receive the same server time, written in the default DateTime
            // text form.
            sql = string.Format(sql, TimeServiceHelper.GetSystemDateTime(ctx));
            return sql;
        }
        /// <summary>
        /// 当前单据体所选物料的基本计量单位与计量单位下拉的可用范围匹配
        /// </summary>
        [Obsolete("计量单位应该统一用计量单位元素，该方法将作废!!")]
        internal static string FilterUnitIdByMaterialId(string materialId)
        {
            // Filter on the unit alias t0. A unit is kept only if it has a rate row with convert
            // type 0 and lies in a unit group reached from the material's purchase unit through
            // conversion rates.
            string filterStr =
                string.Format(@"EXISTS(SELECT TOP 1 1 FROM T_BD_UNITCONVERTRATE WHERE FConvertType=0 AND t0.FUnitID=FCurrentUnitID AND FCurrentUnitID IN (	
                                            SELECT distinct t4.FUnitiD	FROM t_bd_unitconvertrate t 
                                            join (select FPURCHASEUNITID from t_bd_MaterialPurchase where fmaterialid = {0}) t2 on t.fcurrentunitid=t2.FPURCHASEUNITID	
                                            join t_BD_Unit t3 on t3.FUnitID=t.FDestUnitID	
                                            join t_BD_Unit t4 on t4.FUnitGroupID=t3.FUnitGroupID))", materialId);
            return filterStr;
        }

        /// <summary>
        /// 根据物料ID获取采购单位
        /// </summary>
        /// <param name="materialId"></param>
        /// <returns></returns>
        [Obsolete("计量单位应该统一用计量单位元素，该方法将作废!!")]
        internal static string FileterPurchaseUnitIdByMeterialId(string materialId)
        {
            // Keeps units whose group equals the group of the material's purchase unit. The unit
            // is found through conversion rates that are either generic (material 0) or specific
            // to this material, matching the purchase unit on either the source or the destination
            // side.
            return string.Format("t0.funitgroupid= ( select T3.funitgroupid from t_Bd_unit T3 where exists(select 1 from (SELECT t2.fpurchaseunitid funitid FROM t_bd_unitconvertrate t INNER JOIN (SELECT fpurchaseunitid FROM t_bd_materialpurchase WHERE fmaterialid = {0}) t2 ON (t.fdestunitid = t2.fpurchaseunitid OR t.fcurrentunitid = t2.fpurchaseunitid) WHERE (t.fmaterialid = 0 OR t.fmaterialid = {0})) T4 where  T3.funitid=T4.funitid )) ", materialId);
        }

        /// <summary>
        /// Builds the price-list filter from the price type, supplier, currency, tax flag and bill
        /// date in the argument, and adds a supplier-location condition when one is given.
        /// </summary>
        internal static string GetPriceListFilter(PurPriceFilterArgs arg)
        {
            long supMasterId = arg.SupMasterId;
            long provideId = arg.ProviderId;
            long currencyId = arg.CurrencyId;
            string priceType = arg.PriceType;
            string taxType = arg.IsIncludedTax;
            DateTime date = arg.BillDate;
            // Suppliers are matched by master: the supplier whose id equals SupMasterId is looked
            // up, and every supplier sharing its master id qualifies. The date range is half-open
            // (effective <= date < expiry), and the tax flag is compared as quoted text.
            string filterSql = string.Format(@" FPriceType = {0} and FSupplierID in (select a.fsupplierid from t_bd_supplier a
                                join (select fmasterid from t_bd_supplier b where b.fsupplierid={1}) c on a.fmasterid=c.fmasterid) 
                                        and FCurrencyID = {2} 
                                        and FEFFECTIVEDATE <= {3}
                                        and FEXPIRYDATE > {3} 
                                        and FIsIncludedTax='{4}'",
            priceType, supMasterId.ToString(), currencyId.ToString(), DateTimeFormatUtils.ToKSQlFormat(date), taxType);
            // A location id of 0 adds no location condition, so prices from any location of the
            // matched suppliers pass.
            if (provideId != 0)
                filterSql += string.Format(" and FSupplierLocId = {0}", provideId.ToString());
            return filterSql;
        }


        /// <summary>
        /// 根据主键获取列表行数据（TreeList插件也可调用）
        /// FormID 需要传递，为配置文件自动调用的基类
        /// </summary>
        internal static DynamicObject GetListRowData(AbstractListPlugIn plugin, string pk, string formID)
        {
            // Loads the metadata for formID and then the single object with key pk through that
            // form's object type, so formID must name the form the key belongs to.
            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(plugin.Context, formID);
            DynamicObject obj = BusinessDataServiceHelper.LoadSingle(plugin.View.Context, pk, meta.BusinessInfo.GetDynamicObjectType());
            return obj;
        }

        /// <summary>
        /// 获取所有选中行的数据
        /// </summary>
        internal static DynamicObject[] GetListSelectRowsData
            (AbstractListPlugIn plugin, string formID)
        {
            Kingdee.BOS.Core.List.ListSelectedRowCollection rows =
                 plugin.ListView.SelectedRowsInfo;
            // Takes the primary keys of all selected rows and loads them in one call through the
            // given form's object type.
            String[] pks = rows.GetPrimaryKeyValues();

            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(plugin.Context, formID);
            DynamicObject[] objs = BusinessDataServiceHelper.Load(plugin.Context, pks, meta.BusinessInfo.GetDynamicObjectType());
            return objs;
        }

        internal static bool StringEqualsOrdinalIgnoreCase(object str1, object str2)
        {
            // Null on either side gives false, even when both are null.
            if (str1 == null || str2 == null)
            {
                return false;
            }
            // Compares the ToString forms, so the number 1 and the string "1" are equal, and "ab"
            // equals "AB" under the case-insensitive ordinal rule.
            return String.Equals(str1.ToString(), str2.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        internal static bool StringEqualsOrdinal(object str1, object str2)
        {
            if (str1 == null || str2 == null)
            {
                return false;
            }
            // Case-sensitive counterpart: "ab" and "AB" are not equal here.
            return String.Equals(str1.ToString(), str2.ToString(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Parses comma-separated key=value pairs into a JSON object. Example: text ending in "a=1,
        /// b=2" inside quotes yields a→1 and b→2, with keys and values trimmed.
        /// </summary>
        public static JSONObject GetJsonFieldKey(string param)
        {
            JSONObject keyValuePair = new JSONObject();
            int start = param.IndexOf("\"");

            // A quote at position 0 is not taken as an opening quote, so the whole text is parsed.
            // With no closing quote, everything after the opening quote is kept.
            if (start > 0)
            {
                int end = param.IndexOf("\"", start + 1);
                param = end > start ? param.Substring(start + 1, end - start - 1) : param.Substring(start + 1);
            }

            var pramvalues = param.Split(',');
            foreach (var item in pramvalues)
            {
                var cols = item.Split('=');
                // Pieces without exactly one '=' (such as "a" or "a=b=c") are skipped silently.
                if (cols.Length == 2)
                    keyValuePair.Add(cols[0].Trim(), cols[1].Trim());
            }
            return keyValuePair;
        }

        /// <summary>
        /// 设置本位币和汇率类型
        /// </summary>
        public static void SetDefLocalCurrencyAndExchangeType(AbstractBillPlugIn billPlugin, string orgID, string ExchangeTypeID, string currencyId, string ownerType = null, int row = 0)
        {
            // When an owner-type field key is given, defaults apply only if that field holds
            // BD_OwnerOrg. Otherwise both the currency and the exchange type are cleared and the
            // method returns.
            if (ownerType != null)
            {
                object owner = billPlugin.View.Model.GetValue(ownerType);
                if (owner == null || owner.ToString() != "BD_OwnerOrg")
                {
                    billPlugin.View.Model.SetValue(currencyId, null);
                    billPlugin.View.Model.SetValue(ExchangeTypeID, null);
                    return;
                }
            }

            // With no organization selected nothing is changed. An organization with id 0 or below
            // clears both fields.
            DynamicObject orderOrg = billPlugin.View.Model.GetValue(orgID) as DynamicObject;
            long orgId = 0;
            if (orderOrg != null)
            {
                orgId = Convert.ToInt64(orderOrg["Id"]);
                if (orgId > 0)
                {
                    // Looks up the organization's defaults and writes FCyForID to the currency
                    // field and FRateType to the exchange-type field at the given row.
                    JSONObject dictDef = IxbeNo.FIN.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(billPlugin.Context, orgId, 0);
                    if (dictDef != null)
                    {
                        billPlugin.View.Model.SetValue(currencyId, Convert.ToInt64(dictDef["FCyForID"]), row);
                        billPlugin.View.Model.SetValue(ExchangeTypeID, Convert.ToInt64(dictDef["FRateType"]), row);
                    }
                    else
                    {
                        // When no defaults are found, only the currency is cleared and the
                        // exchange type keeps its value.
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
        /// 设置组织绑定的默认值,根据组织业务关系
        /// </summary>
        [Obsolete("设置组织业务关系请直接配置组织字段的属性，该方法将作废!!")]
        public static void SetDefaultOrgByBizRelationship(AbstractBillPlugIn billPlugin, string targetOrgId)
        {
            // The business-relationship type and the source organization field key come from the
            // target field's own metadata, not from the caller.
            OrgField field = billPlugin.View.BillBusinessInfo.GetField(targetOrgId) as OrgField;
            string owningOrgBizRel = field.OrgBizRel;
            string sourceOrgKey = field.OrgBizRelField;

            DynamicObject sourceOrgObj = billPlugin.View.Model.GetValue(sourceOrgKey) as DynamicObject;
            string sourceOrgId = null;
            if (null != sourceOrgObj)
            {
                sourceOrgId = sourceOrgObj["Id"].ToString();
            }

            // sourceOrgId stays null when the source field is empty. The first organization
            // returned becomes the target value, and an empty result leaves the target unchanged.
            object[] orgs = OrganizationServiceHelper.GetOrgByBizRelationship(billPlugin.Context, sourceOrgId, owningOrgBizRel, true);
            if (orgs.Length > 0)
            {
                billPlugin.View.Model.SetValue(targetOrgId, orgs[0]);
            }
        }

        /// <summary>
        /// Maps a business type to a price-list price type: "CG" gives 2, "WW" gives 3, and
        /// anything else, including null, gives 0.
        /// </summary>
        internal static int GetBusinessTypeChangePriceListPriceType(string businessType)
        {
            if (businessType == "CG")
            {
                return 2;
            }
            if (businessType == "WW")
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// 创建字段及其外观
        /// </summary>
        public static FieldAppearance CreateFiled<TField, TAppearance>(Context ctx, BusinessInfo businessInfo, string key, string propertyName, string caption, string entityKey, int labelWidth, int width, int left, int top)
            where TField : Field, new()
            where TAppearance : FieldAppearance, new()
        {
            // Creates a field bound to the named entity and an appearance with the same key and
            // caption. Label width, width, left and top are stored as localized strings, and the
            // returned appearance carries the field through its Field property.
            int lcid = ctx.UserLocale.LCID;
            TField field = new TField();
            field.Key = key;
            field.PropertyName = propertyName;
            field.Name = new LocaleValue(caption, lcid);
            field.Entity = businessInfo.GetEntity(entityKey);

            TAppearance appearance = new TAppearance();
            appearance.Key = key;
            appearance.EntityKey = entityKey;
            appearance.Caption = new LocaleValue(caption, lcid);
            appearance.LabelWidth = new LocaleValue(labelWidth.ToString(), lcid);
            appearance.Width = new LocaleValue(width.ToString(), lcid);
            appearance.Left = new LocaleValue(left.ToString(), lcid);
            appearance.Top = new LocaleValue(top.ToString(), lcid);
            appearance.Field = field;
            return appearance;
        }

        public static void SetPropertyValue(object obj, string propName, object value)
        {
            // Finds public and non-public instance properties. A missing name is ignored without
            // error, while a value of the wrong type makes SetValue throw.
            PropertyInfo p = obj.GetType().GetProperty(propName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (p != null)
            {
                p.SetValue(obj, value, null);
            }
        }

        #endregion
    }
}
