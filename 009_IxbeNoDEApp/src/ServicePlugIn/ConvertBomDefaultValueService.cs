/*
 * Fills the BOM field of a converted document with a default BOM when the mapped value is not
 * positive. OnBeforeFieldMapping turns on per-field mapping events, and OnFieldMapping stores the
 * main organization and the material in instance fields as those fields pass. When the BOM field
 * is reached, the lookup finds the enabled material, then its approved, default BOMs in that
 * organization, and picks one. The lookup uses whatever values the organization and material
 * fields last stored (zero if none yet), so those fields need to be mapped before the BOM field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;


namespace IxbeNo.DE.App.ServicePlugIn
{
    /// <summary>
    /// 根据物料从BOM表反向取出BOM编号
    /// </summary>
    public class ConvertBomDefaultValueService : Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.AbstractConvertPlugIn
    {
        /// <summary>
        /// Set whenever the target's main organization field is mapped; stays 0 until then.
        /// </summary>
        private long mainOrgId;
        private string mainOrgIdKey = "";
        private long _materialId;

        public override void OnInitVariable(InitVariableEventArgs e)
        {
            // Taken from the target form's metadata, so the comparison in OnFieldMapping follows
            // whichever key that form uses for its main organization.
            mainOrgIdKey = e.TargetBusinessInfo.MainOrgField.Key;
            base.OnInitVariable(e);
        }

        public override void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e)
        {
            // Asks the framework to raise OnFieldMapping for each mapped field; the BOM defaulting
            // depends on those calls.
            e.FireFieldMappingEvent = true;
            base.OnBeforeFieldMapping(e);
        }

        public override void OnFieldMapping(FieldMappingEventArgs e)
        {

            // Both keys are upper-cased, so the match ignores case.
            if (e.TargetField.Key.ToUpper() == mainOrgIdKey.ToUpper())
            {
                mainOrgId = Convert.ToInt64(e.MapValue);
            }
            switch (e.TargetField.Key.ToUpper())
            {
                case "FMATERIALID":
                    _materialId = Convert.ToInt64(e.MapValue);
                    break;
                case "FBOMNOID":
                case "FBOMID":
                    // Only values of zero or less are replaced, so a BOM id that came from the
                    // source document is kept; Convert.ToInt64 turns null into 0, so a null value
                    // also triggers the lookup.
                    if (Convert.ToInt64(e.MapValue) <= 0)
                    {
                        e.MapValue = GetBomDefaultValueByMaterial(_materialId, mainOrgId);//获取BOM单的默认值
                    }
                    break;
                default:
                    break;
            }

            base.OnFieldMapping(e);
        }

        private long GetBomDefaultValueByMaterial(long materialId, long userOrgId)
        {
            // Returns null when the material is not enabled or does not match the inventory
            // property filter, and then no BOM is searched.
            DynamicObject materialerial = GetMaterialById(materialId);
            if (materialerial != null)
            {
                DynamicObjectCollection objBomCollection = GetBomActiveValueByMaterial(materialerial, userOrgId);
                if (objBomCollection != null&&objBomCollection.Count>0)
                {
                    // The sort is ascending on FBOMUSE, so a BOM whose use equals the material's
                    // ERP class (for example '1') comes before one marked '99'; FISDEFAULT breaks
                    // ties, highest first.
                    DynamicObject objBom = objBomCollection.OrderBy(d =>d["FBOMUSE"]).ThenByDescending(d => d["FISDEFAULT"]).FirstOrDefault();//优先取非通用使用的BOM
                    return Convert.ToInt64(objBom["FID"]);
                }            
            }

            // 0 leaves the BOM field without a value when no material or no BOM matched.
            return 0;
        }

        
        //根据物料id获得未被禁用、已审核，且使用状态为“通用”或相关ERP物料类别，且使用组织为用户登录组织或主组织的默认BOM单
        private DynamicObjectCollection GetBomActiveValueByMaterial(DynamicObject materialObj, long userOrgId)
        {
            string[] selectItem = new string[] { "FID", "FBOMUSE", "FISDEFAULT" };
            string filterSting = "";
            filterSting = @"
FMATERIALID='{0}' AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' AND FBOMCATEGORY='1' AND (FBOMUSE='99' OR FBOMUSE='{1}') AND FISDEFAULT='1' AND FUSEORGID={2} 
";
            // For example, material 5001 with ERP class '1' in org 100 gives FMATERIALID='5001',
            // FBOMUSE='99' OR FBOMUSE='1', and FUSEORGID=100, together with the fixed approved,
            // not-forbidden, category and default conditions.
            filterSting = string.Format(filterSting, materialObj["FMATERIALID"], materialObj["FErpClsID"],userOrgId);
            DynamicObjectCollection result = GetBaseDateFieldSearchValue("ENG_BOM",
                                                                          selectItem,
                                                                          filterSting);
            return result;
        }

        //根据物料id先获取物料信息
        private DynamicObject GetMaterialById(long materialId)
        {
            string[] selectItem = new string[] { "FMATERIALID", "FIsEnable", "FInvPtyId", "FErpClsID" };
            // Matches only enabled materials with inventory property 10003.
            string filterSting = "FMATERIALID={0} and FISEnable='1' and FINVPTYID=10003 ";
            filterSting = string.Format(filterSting, materialId);
            DynamicObjectCollection result = GetBaseDateFieldSearchValue("BD_MATERIAL",
                                                                          selectItem,
                                                                          filterSting);
            if (result.Count > 0)
            {
                // Only the first row is used if several come back.
                return result[0];
            }
            return null;
        }

        //通用获取基础资料搜索数据方法
        private DynamicObjectCollection GetBaseDateFieldSearchValue(string formId, string[] selectItem, string filterString)
        {
            List<SelectorItemInfo> selectColumns = new List<SelectorItemInfo>();
            if (selectColumns != null)
            {
                foreach (string item in selectItem)
                {
                    selectColumns.Add(new SelectorItemInfo(item));
                }
            }
            QueryBuilderParemeter param = new QueryBuilderParemeter
            {
                FormId = formId,
                SelectItems = selectColumns,
                FilterClauseWihtKey = filterString,
                IsShowApproved = true,
                IsShowUsed = true
            };

            // Resolves the query service through this module's ServiceHelper, which registers the
            // module's services first, and runs the query under the conversion's Context.
            return ServiceHelper.GetService<Kingdee.BOS.Contracts.IQueryService>().GetDynamicObjectCollection(this.Context, param);
        }
    }
}
