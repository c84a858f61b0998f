/*
 * Fills empty organization fields on the target bill of a conversion, using organizations found
 * through business relations. After field mapping, the code collects every organization field of
 * the target bill. For each field that names a relation and a driving field, it looks up the
 * organization related to the driving field's value. It writes that organization only where the
 * target value is still empty. If the lookup finds nothing, the driving organization itself is
 * copied. OnAfterFieldMapping must fill the cached business info and field list before
 * SetBizRelOrgValue reads them.
 */
using System.Collections.Generic;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.BusinessEntity.Organizations;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.MFG.App;
using IxbeNo.MFG.App.ConvertPlugIn;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("单据转化取下游单据的组织委托关系插件")]
    public class BillConvertBiz : BaseBillConvertServicePlugIn
    {
        /// <summary>
        /// Rebuilt on each mapping call. SetBizRelOrgValue both loops over it and searches it for
        /// the driving field, so a target whose driving field is not among these org fields is
        /// skipped.
        /// </summary>
        private List<OrgField> lstOrgFields = new List<OrgField>();//需要取值的组织集合

        private Dictionary<string, OrgBizRelation[]> dctOrgBizRelation = new Dictionary<string, OrgBizRelation[]>();//当前下游单据的委托关系集合
        /// <summary>
        /// Replaced by e.TargetBusinessInfo on every mapping call. It turns field keys into dynamic
        /// property names, which then give the "_Id" property written to.
        /// </summary>
        private BusinessInfo targetBisinessInfo = new BusinessInfo();//目标单据业务对象
        Kingdee.BOS.Core.Metadata.FieldElement.OrgField mainOrgField;

        public override void AfterConvert(AfterConvertEventArgs e)
        {

        }

        /// <summary>
        /// The base handler runs first, so its mapping is finished before the cached state is
        /// refreshed and the relation values are filled.
        /// </summary>
        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {

            base.OnAfterFieldMapping(e);
            targetBisinessInfo = e.TargetBusinessInfo;
            mainOrgField = targetBisinessInfo.MainOrgField;
            // Keeps only OrgField instances, casting each one, so later lookups by key search
            // organization fields alone.
            lstOrgFields = e.TargetBusinessInfo.GetFieldList().Where(p => p is OrgField).Select(p => (OrgField)p).ToList();
            SetBizRelOrgValue(e);

        }
        /// <summary>
        /// Runs once per target org field. It branches on the element type of the driving field's
        /// entity (34 or 38, versus 35) and of the target's entity. This decides whether a single
        /// lookup serves the first target row or every target row does its own lookup.
        /// </summary>
        private void SetBizRelOrgValue(AfterFieldMappingEventArgs e)
        {
            // Declared outside the loop, so when a branch does not reassign them (for example, no
            // driving rows), they keep the values left by the previous target field.
            object[] associateOrg = null;
            OrganizationService orgService = new OrganizationService();
            string principalOrg = "";
            AppServiceContext.MetadataService.Load(this.Context, "ENG_BOM", true);
            foreach (var targetOrgField in lstOrgFields)
            {
                //如果当前的组织字段为委托关系的字段，不进行任何动作
                if (targetOrgField.Key == targetOrgField.OrgBizRelField || StringUtils.IsEmpty(targetOrgField.OrgBizRel)) continue;

                // Finds the driving field by key. For example, a target whose OrgBizRelField is
                // "FStockOrgId" pairs with the org field whose Key is "FStockOrgId".
                var field = lstOrgFields.Find(item => item.Key == targetOrgField.OrgBizRelField);
                if (field != null)
                {
                    // Both arrays come from the target data set, so the driving value is the one
                    // already mapped into the new bill, not read from the source bill.
                    ExtendedDataEntity[] targetEntity = e.TargetExtendDataEntitySet.FindByEntityKey(targetOrgField.EntityKey);
                    ExtendedDataEntity[] sourceExtendedEntity = e.TargetExtendDataEntitySet.FindByEntityKey(field.EntityKey);

                    if (field.Entity.ElementType == 34 || field.Entity.ElementType == 38)
                    {
                        // Stops at the first driving row whose lookup returns non-null, so that
                        // row's result serves every target row handled below.
                        foreach (ExtendedDataEntity extendItem in sourceExtendedEntity)
                        {
                            DynamicObject dyItem = extendItem.DataEntity;
                            string fieldName = targetBisinessInfo.GetField(field.Key).DynamicProperty.Name;
                            // Reads the id property, e.g. dynamic property "StockOrgId" is read as
                            // "StockOrgId_Id", and keeps its text as the principal org.
                            principalOrg = dyItem[fieldName + "_Id"].ToString();
                            associateOrg = orgService.GetOrgByBizRelationship(this.Context, principalOrg, targetOrgField.OrgBizRel, true);

                            if (associateOrg != null)//确保取到数据，子FBomDosageEntry也可以取用
                                break;
                        }

                        // With a target of element type 34 or 38, only the first target row is
                        // written.
                        if (targetOrgField.Entity.ElementType == 34 || targetOrgField.Entity.ElementType == 38)
                        {
                            string strField = targetBisinessInfo.GetField(targetOrgField.Key).DynamicProperty.Name;
                            // Fills only when the target object is null, so mapped values are
                            // never overwritten. When several related orgs come back, index 0 is
                            // used.
                            if (targetEntity[0].DataEntity[strField] == null && associateOrg.Length != 0)
                            {
                                targetEntity[0].DataEntity[strField + "_Id"] = associateOrg[0].ToString();
                            }
                            else if (targetEntity[0].DataEntity[strField] == null && associateOrg.Length == 0)
                            {
                                // When the relation yields an empty array, the driving org id
                                // itself is copied, e.g. principalOrg "100001" becomes the
                                // target's id.
                                targetEntity[0].DataEntity[strField + "_Id"] = principalOrg; //如果不存在委托关系，则直接取主数据组织
                            }
                        }
                        else if (targetOrgField.Entity.ElementType == 35)
                        {
                            // Every target row gets the same associateOrg from the single lookup
                            // above, each one still filled only when empty.
                            foreach (ExtendedDataEntity extendItem in targetEntity)
                            {
                                DynamicObject dyItem = extendItem.DataEntity;
                                string fieldName = targetBisinessInfo.GetField(targetOrgField.Key).DynamicProperty.Name;
                                if (dyItem[fieldName] == null && associateOrg.Length != 0)
                                {
                                    dyItem[fieldName + "_Id"] = associateOrg[0].ToString();
                                }
                                else if (dyItem[fieldName] == null && associateOrg.Length == 0)
                                {
                                    dyItem[fieldName + "_Id"] = principalOrg; //如果不存在委托关系，则直接取主数据组织
                                }
                            }
                        }
                    }
                    else if (field.Entity.ElementType == 35)
                    {
                        // Driving field of element type 35 with a target of type 34 or 38: the
                        // first driving row with a non-null lookup decides the one value written.
                        if (targetOrgField.Entity.ElementType == 34 || targetOrgField.Entity.ElementType == 38)
                        {
                            foreach (ExtendedDataEntity extendItem in sourceExtendedEntity)
                            {
                                DynamicObject dyItem = extendItem.DataEntity;
                                string fieldName = targetBisinessInfo.GetField(field.Key).DynamicProperty.Name;

                                principalOrg = dyItem[fieldName + "_Id"].ToString();
                                //委托关系
                                associateOrg = orgService.GetOrgByBizRelationship(this.Context, principalOrg, targetOrgField.OrgBizRel, true);
                                if (associateOrg != null)//确保取到数据，子FBomDosageEntry也可以取用
                                    break;
                            }
                            // A null lookup becomes an empty array, so the Length checks below
                            // fall through to the principalOrg fallback.
                            if (associateOrg == null) associateOrg = new object[0];
                            string strField = targetBisinessInfo.GetField(targetOrgField.Key).DynamicProperty.Name;
                            if (targetEntity[0].DataEntity[strField] == null && associateOrg.Length != 0)
                            {
                                targetEntity[0].DataEntity[strField + "_Id"] = associateOrg[0].ToString();
                            }
                            else if (targetEntity[0].DataEntity[strField] == null && associateOrg.Length == 0)
                            {
                                targetEntity[0].DataEntity[strField + "_Id"] = principalOrg; //如果不存在委托关系，则直接取主数据组织
                            }
                        }
                        else if (targetOrgField.Entity.ElementType == 35)
                        {
                            // Both fields of type 35 pair up row by row only within the same
                            // entity. Otherwise continue moves on to the next target field.
                            if (field.Entity.Key != targetOrgField.Entity.Key) continue;
                            // Each row does its own lookup with its own driving value, so
                            // different rows can get different related orgs.
                            foreach (ExtendedDataEntity extendItem in targetEntity)
                            {
                                DynamicObject dyItem = extendItem.DataEntity;
                                string fieldName = targetBisinessInfo.GetField(field.Key).DynamicProperty.Name;

                                principalOrg = dyItem[fieldName + "_Id"].ToString();
                                associateOrg = orgService.GetOrgByBizRelationship(this.Context, principalOrg, targetOrgField.OrgBizRel, true);

                                string strField = targetBisinessInfo.GetField(targetOrgField.Key).DynamicProperty.Name;
                                // The same rule applies per row: fill only an empty target, taking
                                // the first related org or falling back to the driving org.
                                if (dyItem[strField] == null && associateOrg.Length != 0)
                                {
                                    dyItem[strField + "_Id"] = associateOrg[0].ToString();
                                }
                                else if (dyItem[strField] == null && associateOrg.Length == 0)
                                {
                                    dyItem[strField + "_Id"] = principalOrg; //如果不存在委托关系，则直接取主数据组织
                                }

                            }
                        }
                    }
                }
            }
        }
    }
}
