/*
 * Shared helpers for bill and list plug-ins. They cover feature licensing checks before a form
 * opens, default stock status and BOM values for entry rows, BOM editor locking, and loading the
 * full data of selected list rows. VirifyFeature runs the platform feature check when the current
 * product is not a demo and lists the feature with verification rules. Otherwise it can fall back
 * to a record-count check that cancels the opening. GetBomDefaultValueByMaterial reads the header
 * main organization and checks the material's inventory properties. It then builds a filter,
 * queries the BOM field's lookup object through GetField and GetBaseDateFieldSearchValue, and
 * picks one row.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD.Enums;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Business
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public class DECommon
    {
        /// <summary>
        /// 验证外卖订单管理特性
        /// </summary>
        /// <param name="e"></param>
        public static void VirifyWMDDGLFeature(PreOpenFormEventArgs e)
        {
            // Passing true means the demo record-count check applies whenever the strict feature
            // check is not taken.
            VirifyFeature(e, "CY_WMDDGL", "外卖订单管理", true);
        }

        /// <summary>
        /// Checks the CY_TCDHTX feature the same way as the takeaway order check, with the demo
        /// record-count fallback enabled.
        /// </summary>
        public static void VirifyTCDHTXFeature(PreOpenFormEventArgs e)
        {
            VirifyFeature(e, "CY_TCDHTX", "团餐订货特性", true);
        }

        /// <summary>
        /// 验证特性
        /// </summary>
        /// <param name="e"></param>
        public static void VirifyFeature(PreOpenFormEventArgs e, string featureRuleId, string featureName, bool veryfyDemoVersion = true)
        {
            var kdProduct = Kingdee.BOS.VerificationHelper.ProductModelContainerFactory.TryGetCurrent(e.Context).KDProduct;
            // The strict check runs only for a non-demo product that defines the rule with
            // verification rules. A missing product, a demo version or an unlisted feature goes to
            // the else branch.
            if (kdProduct != null && !kdProduct.BOS.IsDemoVersion && IsValidFeature(kdProduct, featureRuleId))
            {
                Kingdee.BOS.VerificationHelper.Verifiers.FeatureVerifier.CheckFeature(e.Context, featureRuleId);
                return;
            }
            else if (veryfyDemoVersion)
            {
                // Reached for demo versions, missing products and features without rules. When
                // veryfyDemoVersion is false, nothing is checked and the form opens.
                VeryfyDemoVersionBillCount(e, featureRuleId);
            }
        }

        /// <summary>
        /// 是否独立版中包含某个特性
        /// </summary>
        /// <param name="kdProduct"></param>
        /// <param name="featureRuleId"></param>
        private static bool IsValidFeature(Kingdee.BOS.ProductModel.KDProduct kdProduct, string featureRuleId)
        {
            // Only the first feature with a matching RuleId is considered. It counts as included
            // only when its verification rules are not empty.
            var features = kdProduct.Features.Where(f => f.RuleId == featureRuleId);
            var feature = features.FirstOrDefault();
            return feature != null && !(feature.RulesContainer.VerificationRules.IsEmpty());
        }


        /// <summary>
        /// 验证单据演示版本限制
        /// </summary>
        /// <param name="e"></param>
        /// <param name="featureRuleId"></param>
        private static void VeryfyDemoVersionBillCount(PreOpenFormEventArgs e, string featureRuleId)
        {
            // On failure the service fills bills, and its first entry supplies the business object
            // name and the record count shown in the message.
            Dictionary<string, int> bills = new Dictionary<string, int>();
            if (!VeryfyDemoVersionServiceHelper.Veryfy(e.Context, featureRuleId, out bills))
            {
                // Cancelling the event stops the form from opening. The error is then shown on the
                // parent view.
                e.Cancel = true;
                string message = string.Format("业务对象“{0}”超过软件授权{1}条记录的控制，不能打开！", bills.First().Key, bills.First().Value);
                e.ParentView.ShowErrMessage(message, "", MessageBoxType.Error);
            }
        }

        /// <summary>
        /// 提取默认库存状态
        /// </summary>
        /// <param name="billPlugin">插件基类</param>
        /// <param name="sStockStatus">库存状态字段</param>
        /// <param name="obj">找到的对象</param>
        /// <param name="row">行号</param>
        /// <param name="stockfilterStatusType">过滤的库存状态类型</param>
        public static void TakeDefaultStockStatus(AbstractBillPlugIn billPlugin, string sStockStatus, DynamicObject obj, int row, string stockfilterStatusType)
        {
            if (obj == null) { return; }

            // A missing default status ID becomes -1, the same value that the service result is
            // compared against below.
            long lStockStatusID = obj["DefStockStatusId_Id"] == null ? -1 : Convert.ToInt64(obj["DefStockStatusId_Id"].ToString());
            string sStockStatusType = obj["StockStatusType"] == null ? "" : obj["StockStatusType"].ToString();
            // The service returns the status to use from the filter type, the object's status type
            // and its default ID. A result of -1 leaves the row's field unchanged.
            lStockStatusID = CommonServiceHelper.GetDefStockStatus(billPlugin.Context, stockfilterStatusType, sStockStatusType, lStockStatusID);
            if (lStockStatusID != -1) { billPlugin.View.Model.SetValue(sStockStatus, lStockStatusID, row); }
        }

        /// <summary>
        /// 提供仓位的类型提取对应的状态默认值（其它）
        /// </summary>
        /// <param name="billPlugin">插件基类</param>
        /// <param name="sStockStatus">库存状态字段</param>
        /// <param name="obj">找到的对象</param>
        /// <param name="row">行号</param>
        /// <param name="stockfilterStatusType">过滤的库存状态类型</param>
        public static void TakeDefaultStockStatusOther(AbstractBillPlugIn billPlugin, string sStockStatus, DynamicObject obj, int row, string stockfilterStatusType)
        {
            if (obj == null) { return; }

            long lStockStatusID = obj["DefStockStatusId_Id"] == null ? -1 : Convert.ToInt64(obj["DefStockStatusId_Id"].ToString());
            // Unlike TakeDefaultStockStatus, this keeps the object's own default status ID and
            // only looks up that status's type.
            long lStockStatusType = CommonServiceHelper.GetDefStockStatusType(billPlugin.Context, lStockStatusID);

            // The type is matched as a substring of stockfilterStatusType; for example, type 2 is
            // accepted by the filter "1,2,3". A lookup result of -1 skips the assignment.
            if (lStockStatusType != -1 && stockfilterStatusType.Contains(lStockStatusType.ToString()))
                billPlugin.View.Model.SetValue(sStockStatus, lStockStatusID, row);
        }

        /// <summary>
        /// 得到物料默认BOMId(适用于单据里凡是BOM字段均可适用), 如果有多个bom，按照逻辑获取到第一个
        /// </summary>
        /// <param name="billPlugin"></param>
        /// <param name="key"></param>
        /// <param name="materialObj"></param>
        /// <param name="isAssembly"></param>
        /// <returns></returns>
        public static long GetBomDefaultValueByMaterial(AbstractBillPlugIn billPlugin, string key, DynamicObject materialObj, bool isAssembly)
        {
            // The header main organization restricts the BOM search to that use organization.
            // Without an organization the value is 0.
            long useOrgId = GetBillMainOrganizerId(billPlugin);
            if (materialObj != null)
            {
                // Materials without an enabled BOM inventory property yield 0 without running a
                // query.
                if (CheckMaterialIsEnableBom(materialObj))
                {
                    //指定bom查询字段
                    var searchKey = new string[] { "FBOMUSE", "FISDEFAULT", "FUseOrgId" };
                    //追加查询条件  1.已生效的、使用中的、标准的 2.默认bom
                    var filterStr = "";
                    // The assembly filter omits the FBOMUSE condition, so the use is chosen in
                    // memory below. Otherwise FBOMUSE must be '99' or the ErpClsID of the first
                    // MaterialBase row.
                    if (isAssembly)
                    {
                        filterStr = string.Format(@"
FMATERIALID='{0}' AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FBOMCATEGORY='1' AND FISDEFAULT='1' AND FUseOrgId={1}
", materialObj["Id"], useOrgId);
                    }
                    else
                    {
                        // Values are formatted straight into the filter text, with the material ID
                        // quoted and the organization ID unquoted. This branch needs MaterialBase
                        // to hold at least one row.
                        filterStr = string.Format(@"
FMATERIALID='{0}' AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FBOMCATEGORY='1'  AND FISDEFAULT='1' AND (FBOMUSE='99' OR FBOMUSE='{1}') AND FUseOrgId={2}
", materialObj["Id"], (materialObj["MaterialBase"] as DynamicObjectCollection)[0]["ErpClsID"], useOrgId);
                    }

                    #region 按bom取用途为标准，默认且使用组织等于表头物料使用组织的取值
                    // Returns null when the key does not resolve to a BaseDataField in any entry,
                    // which leads to the final return of 0.
                    var bomSearchInfo = GetBaseDateFieldSearchValue(billPlugin, key, searchKey, filterStr);
                    //取标准且默认的bom
                    if (isAssembly && bomSearchInfo != null && bomSearchInfo.Count > 0)
                    {
                        // For assemblies, a row with FBOMUSE "4" is preferred first. The sort is
                        // stable, so rows with equal FISDEFAULT keep the query's number order and
                        // the lowest-numbered match is taken.
                        var defaultBomInfo = bomSearchInfo.Where(d => Convert.ToString(d["FBOMUSE"]) == "4").OrderByDescending(d => d["FISDEFAULT"]).FirstOrDefault();
                        if (defaultBomInfo != null)
                        {
                            return Convert.ToInt64(defaultBomInfo["FID"]);
                        }
                    }

                    //默认取默认bom
                    if (bomSearchInfo != null && bomSearchInfo.Count > 0)
                    {
                        // This is the fallback for both branches: highest FISDEFAULT first, then
                        // lowest FBOMUSE, then the query's number order.
                        var defaultBomInfo = bomSearchInfo.OrderByDescending(d => d["FISDEFAULT"]).ThenBy(d => d["FBOMUSE"]).FirstOrDefault();
                        return Convert.ToInt64(defaultBomInfo["FID"]);
                    }
                    #endregion
                }
            }
            // 0 means the material is null, not BOM-enabled, or no matching BOM row was found.
            return 0;
        }

        /// <summary>
        /// 得到主业务组织
        /// </summary>
        /// <param name="billPlugin"></param>
        /// <returns></returns>
        private static long GetBillMainOrganizerId(AbstractBillPlugIn billPlugin)
        {
            // Reads the main organization field named by the bill's metadata. A value that is not
            // a DynamicObject gives 0.
            var mainOrgObj = billPlugin.Model.GetValue(billPlugin.Model.BusinessInfo.MainOrgField.Key) as DynamicObject;
            if (mainOrgObj == null)
            {
                return 0;
            }
            return Convert.ToInt64(mainOrgObj["Id"]);
        }

        /// <summary>
        /// 验证物料bom是否启用
        /// </summary>
        /// <param name="materialObj"></param>
        /// <returns></returns>
        private static bool CheckMaterialIsEnableBom(DynamicObject materialObj)
        {
            // The rows are iterated without a null check, so the material must be loaded with
            // MaterialInvPty.
            var materialInvPtys = materialObj["MaterialInvPty"] as DynamicObjectCollection;
            foreach (var invPtyEntry in materialInvPtys)
            {
                // BOM is enabled only when some row's InvPtyId_Id equals Enu_MtrlInvpty.FBOMID and
                // its IsEnable is true.
                if (Convert.ToInt32(invPtyEntry["InvPtyId_Id"]) == Convert.ToInt32(Enu_MtrlInvpty.FBOMID) && Convert.ToBoolean(invPtyEntry["IsEnable"]))

                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取对应基础资料查询的值
        /// </summary>
        /// <param name="billPlugin"></param>
        /// <param name="key"></param>
        /// <param name="selectItem"></param>
        /// <returns></returns>
        private static DynamicObjectCollection GetBaseDateFieldSearchValue(AbstractBillPlugIn billPlugin, string key, string[] selectItem, string filterString)
        {
            // GetField searches only entry entities. A field that is not a BaseDataField gives
            // null.
            var field = GetField(billPlugin, key) as BaseDataField;

            if (field != null)
            {
                var lookUpObj = field.LookUpObject;
                // The lookup object's key, number and name columns come first, followed by the
                // caller's extra columns. The caller later reads "FID" from each returned row.
                List<SelectorItemInfo> selectorItems = SelectorItemInfo.CreateItems(new string[] { field.LookUpObject.PkFieldName, field.LookUpObject.NumberFieldName, field.LookUpObject.NameFieldName });
                if (selectorItems != null)
                {
                    foreach (string selectitem in selectItem)
                    {
                        selectorItems.Add(new SelectorItemInfo(selectitem));
                    }
                }
                // Ordering by the number field sets the tie order that the BOM selection relies
                // on.
                QueryBuilderParemeter param = new QueryBuilderParemeter
                {

                    FormId = lookUpObj.FormId,
                    SelectItems = selectorItems,
                    OrderByClauseWihtKey = field.LookUpObject.NumberFieldName,
                    FilterClauseWihtKey = filterString,
                    IsShowApproved = true,   //是否仅仅查询审核的数据
                    IsShowUsed = true,       //是否仅仅查询使用中的数据
                };

                return CommonServiceHelper.GetDynamicObjectCollection(billPlugin.Context, param);
            }
            return null;
        }

        /// <summary>
        /// 提取字段
        /// </summary>
        /// <param name="billPlugin">插件基类</param>
        /// <param name="keyName">列关键字</param>
        /// <returns></returns>
        private static Field GetField(AbstractBillPlugIn billPlugin, string keyName)
        {
            // Keys are compared case-insensitively through ToUpper, and the first match in entry
            // order is returned.
            foreach (var v in billPlugin.View.Model.BillBusinessInfo.Entrys)
            {
                foreach (var k in v.Fields)
                {
                    if (k.Key.ToUpper() == keyName.ToUpper())
                    {
                        return k;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 按照物料<Bom>字段是否启用控制BOMID控件锁（适用于单据里凡是BOM字段）
        /// </summary>
        /// <param name="billPlugin">插件基类</param>
        /// <param name="lMaterialId">物料id</param>
        /// <param name="sBomField">BOMID列关键字</param>
        /// <param name="iRow">行索引</param>
        public static void LockBom(AbstractBillPlugIn billPlugin, long lMaterialId, string sBomField, int iRow)
        {
            // A non-positive material ID leaves the editor state unchanged.
            if (lMaterialId > 0)
            {
                var bomIsEnable = CommonServiceHelper.GetBomIsEnableByMaterialId(billPlugin.Context, lMaterialId);
                // A service result of 0 disables the BOM editor on that row; any other value
                // enables it.
                if (bomIsEnable == 0)
                {
                    billPlugin.View.GetFieldEditor(sBomField, iRow).Enabled = false;
                }
                else
                {
                    billPlugin.View.GetFieldEditor(sBomField, iRow).Enabled = true;
                }
            }
        }

        /// <summary>
        /// 获取列表列表选中行的信息
        /// <param name="plugin">列表插件</param>
        /// </summary>
        public static DynamicObject[] GetListSelectRowsData(AbstractListPlugIn plugin, string formID)
        {
            // 获取指定列的数据信息
            ListSelectedRowCollection indexRow = plugin.ListView.SelectedRowsInfo;
            // 获取选中行的主键值
            string[] selectedPK = indexRow.GetPrimaryKeyValues();
            // 根据主键值获取元数据模型
            FormMetadata tarftMeta = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.GetFormMetaData(plugin.Context, formID);
            //根据主键信息获取业务对象数据
            return Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(plugin.Context, selectedPK, tarftMeta.BusinessInfo.GetDynamicObjectType());
        }
    }
}
