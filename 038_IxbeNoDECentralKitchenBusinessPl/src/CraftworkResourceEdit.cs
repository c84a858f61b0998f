/*
 * Validates a process BOM form before it is saved and cancels the save if any check fails. The
 * save hook runs four checks in a fixed order: resource rows, container rows, required quantities
 * or ratios, and the header's manifest-type rule. Each check reads the form's current data through
 * the model and shows its own error through the view. Because the checks are joined with
 * short-circuit ORs, only the first failing check reports a message.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 工艺BOM编辑插件
    /// </summary>
    [Kingdee.BOS.Util.HotUpdate, Description("工艺BOM编辑插件")]
    public class CraftworkResourceEdit : AbstractCKBillPlugin
    {

        /// <summary>
        /// Adds no behaviour of its own and only passes field changes to the base plug-in.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
        }


        /// <summary>
        /// Validates the FProcessResourceDetail rows in three stages: every row must have a
        /// resource, a repeated resource must use apply mode 2 on all of its rows, and the mode-2
        /// rows of each resource must form contiguous quantity intervals.
        /// </summary>
        private bool CheckResource()
        {
            DynamicObjectCollection FProcessResourceDetailColl = this.Model.GetEntityDataObject(this.Model.BillBusinessInfo.GetEntity("FProcessResourceDetail"));

            // A row without a resource fails here, before the grouping below reads that row's
            // Name.
            if (FProcessResourceDetailColl.Any(item => (item["ResourceID"] as DynamicObject) == null))
            {
                this.View.ShowErrMessage($"资源为必录项!");

                return false;
            }

            // Groups rows by resource id and name. A group fails if it has more than one row and
            // either its rows mix apply modes or any of them is not mode 2. For example, two rows
            // of one resource in modes 2 and 2 pass, while modes 1 and 1 fail. Only the first
            // failing group is reported.
            var resourceCount = FProcessResourceDetailColl.GroupBy(item => new { key = Convert.ToInt32(item["ResourceID_Id"]), value = (item["ResourceID"] as DynamicObject)["Name"] })
                                                  .Select(group => new { key = group.Key, count = group.Count(), list = group.ToList() })
                                                  .Where(item => item.count > 1 && (item.list.GroupBy(listItem => listItem["ResourceApplyMode"]).Count() > 1 || item.list.Where(listItem => Convert.ToInt32(listItem["ResourceApplyMode"]) != 2 ).Count() > 0)).FirstOrDefault();

            if (resourceCount != null)
            {
                (resourceCount.key.value as LocaleValue).TryGetValue(this.Context.UserLocale.LCID, out string resourceName);

                this.View.ShowErrMessage($"[{resourceName}]不能使用多种资源应用模式.");

                return false;
            }

            // Collects the mode-2 rows per resource name and sorts each group by its lowest
            // capacity, so that the loop below can compare each interval with the one before it.
            var resourceIntervalList = FProcessResourceDetailColl.Where(item => Convert.ToInt32(item["ResourceApplyMode"]) == 2)
                                                                 .GroupBy(item => new { key = (item["ResourceID"] as DynamicObject)["Name"] })
                                                                 .Select(group => new { key = group.Key, count = group.Count(), list = group.ToList().OrderBy( item => item["LowestProductionCapacity"]).ToList() })
                                                                 .Where(item => item.count >= 1).ToList();

            foreach (var item in resourceIntervalList)
            {
                // minValue and maxValue carry the previous row's interval, while minQyt and maxQyt
                // hold the current row's interval.
                DynamicObject[] Item = item.list.ToArray();

                int minValue = 0;

                int maxValue = 0;

                int minQyt = 0;

                int maxQyt = 0;

                for (int i = 0; i < Item.Length; i++)
                {
                    ((Item[i]["ResourceID"] as DynamicObject)["Name"] as LocaleValue).TryGetValue(this.Context.UserLocale.LCID, out string resourceName);

                    minQyt = Convert.ToInt32(Item[i]["LowestProductionCapacity"]);

                    maxQyt = Convert.ToInt32(Item[i]["HighestProductionCapacity"]);

                    // Each interval must be strictly increasing, so (5, 5) or (8, 3) is rejected.
                    if (minQyt >= maxQyt)
                    {
                        this.View.ShowErrMessage($"[{resourceName}]的生产数量区间({minQyt}, {maxQyt})设置有问题:生产数量的上限不能小于等于生产数量的下限.");

                        return false;
                    }

                    // From the second row onward, the current lower bound must be exactly the
                    // previous upper bound plus one. For example, (1, 10) followed by (11, 20)
                    // passes, while (1, 10) followed by (12, 20) fails as a gap.
                    if (i >= 1)
                    {
                        if (minQyt != (maxValue + 1))
                        {
                            this.View.ShowErrMessage($"[{resourceName}]的生产数量区间范围({minQyt}, {maxQyt})与上一生产数量区间范围({minValue}, {maxValue})不连续:当前生产数量区间的上限必须等于上一生产数量区间的下限 + 1");

                            return false;
                        }

                        // The overlap test runs only when the row has passed the contiguity check
                        // just above it.
                        if (minQyt <= maxValue)
                        {
                            this.View.ShowErrMessage($"[{resourceName}]的生产数量区间范围({minQyt}, {maxQyt})与上一生产数量区间范围({minValue}, {maxValue})有重叠");

                            return false;
                        }
                    }

                    // Records this row's interval so that the next row in the same resource group
                    // is compared against it.
                    minValue = minQyt;

                    maxValue = maxQyt;
                }
            }

            return true;

        }

        /// <summary>
        /// Applies the same three-stage validation as CheckResource to the FProcessResourceVessel
        /// rows, using the container fields and the container capacity columns.
        /// </summary>
        private bool CheckVessel()
        {
            DynamicObjectCollection FProcessResourceVesselColl = this.Model.GetEntityDataObject(this.Model.BillBusinessInfo.GetEntity("FProcessResourceVessel"));

            if (FProcessResourceVesselColl.Any(item => (item["VesselId"] as DynamicObject) == null))
            {
                this.View.ShowErrMessage($"容器为必录项!");

                return false;
            }

            // A container repeated across rows is accepted only when every one of its rows uses
            // apply mode 2.
            var vesselCount = FProcessResourceVesselColl.GroupBy(item => new { key = Convert.ToInt32(item["VesselId_Id"]), value = (item["VesselId"] as DynamicObject)["Name"] })
                                                  .Select(group => new { key = group.Key, count = group.Count(), list = group.ToList() })
                                                  .Where(item => item.count > 1 && (item.list.GroupBy(listItem => listItem["VesselApplyMode"]).Count() > 1 || item.list.Where(listItem => Convert.ToInt32(listItem["VesselApplyMode"]) != 2).Count() > 0)).FirstOrDefault();

            if (vesselCount != null)
            {
                (vesselCount.key.value as LocaleValue).TryGetValue(this.Context.UserLocale.LCID, out string vesselName);

                this.View.ShowErrMessage($"[{vesselName}]不能使用多种容器应用模式.");

                return false;
            }

            // Mode-2 container rows are grouped by container name and ordered by their lowest
            // capacity before the interval walk.
            var vesselIntervalList = FProcessResourceVesselColl.Where(item => Convert.ToInt32(item["VesselApplyMode"]) == 2)
                                                                 .GroupBy(item => new { key = (item["VesselId"] as DynamicObject)["Name"] })
                                                                 .Select(group => new { key = group.Key, count = group.Count(), list = group.ToList().OrderBy(item => item["VesselLowestProductionCapacity"]).ToList() })
                                                                 .Where(item => item.count >= 1).ToList();

            foreach (var item in vesselIntervalList)
            {
                DynamicObject[] Item = item.list.ToArray();

                int minValue = 0;

                int maxValue = 0;

                int minQyt = 0;

                int maxQyt = 0;

                for (int i = 0; i < Item.Length; i++)
                {
                    ((Item[i]["VesselId"] as DynamicObject)["Name"] as LocaleValue).TryGetValue(this.Context.UserLocale.LCID, out string vesselName);

                    minQyt = Convert.ToInt32(Item[i]["VesselLowestProductionCapacity"]);

                    // The upper bound is read from the field key spelled exactly as it stands
                    // here.
                    maxQyt = Convert.ToInt32(Item[i]["VesselHighestPRODUCTIONCAPACITY"]);

                    if (minQyt >= maxQyt)
                    {
                        this.View.ShowErrMessage($"[{vesselName}]的生产数量区间({minQyt}, {maxQyt})设置有问题:生产数量的上限不能小于等于生产数量的下限.");

                        return false;
                    }

                    if (i >= 1)
                    {
                        // Uses the same rule as for resources: each lower bound must equal the
                        // previous upper bound plus one.
                        if (minQyt != (maxValue + 1))
                        {
                            this.View.ShowErrMessage($"[{vesselName}]的生产数量区间范围({minQyt}, {maxQyt})与上一生产数量区间范围({minValue}, {maxValue})不连续:当前生产数量区间的上限必须等于上一生产数量区间的下限 + 1");

                            return false;
                        }

                        // Here the overlap test uses a strict less-than, while the resource
                        // version uses less-than-or-equal.
                        if (minQyt < maxValue)
                        {
                            this.View.ShowErrMessage($"[{vesselName}]的生产数量区间范围({minQyt}, {maxQyt})与上一生产数量区间范围({minValue}, {maxValue})有重叠");

                            return false;
                        }
                    }

                    minValue = minQyt;

                    maxValue = maxQyt;
                }
            }

            return true;

        }
        /// <summary>
        /// 检查数量
        /// </summary>
        private bool checkRequireQty()
        {
            // Checks the resource rows first and stops at the first invalid row. The container
            // rows are checked only if every resource row passed.
            bool isValid = true;

            DynamicObjectCollection FProcessResourceDetailColl = this.Model.GetEntityDataObject(this.Model.BillBusinessInfo.GetEntity("FProcessResourceDetail"));

            foreach (DynamicObject obj in FProcessResourceDetailColl)
            {
                int RMode = Convert.ToInt32(obj[ "ResourceApplyMode" ]);
                (( obj["ResourceID"] as DynamicObject)["Name"] as LocaleValue).TryGetValue(this.Context.UserLocale.LCID, out string resourceName);

                // Apply modes 1 and 2 need a positive RequireQty, and mode 3 needs a positive
                // RequireRatio. Rows in any other mode are not checked.
                if (RMode == 1 || RMode == 2)
                {
                    if (Convert.ToDecimal(obj["RequireQty"]) <= decimal.Zero)
                    {
                        this.View.ShowErrMessage($"[{resourceName}]需求数量不能小于等于0");

                        isValid = false;

                        break;
                    }
                }
                else if(RMode == 3)
                {
                    if (Convert.ToDecimal(obj["RequireRatio"]) <= decimal.Zero)
                    {
                        this.View.ShowErrMessage($"[{resourceName}]需求比例不能小于等于0");

                        isValid = false;

                        break;
                    }
                }
            }


            // Returns early so that only one error message is shown when a resource row has
            // already failed.
            if(!isValid)
            {
                return isValid;
            }

            // The container rows follow the same mode rules, using VesselRequireQty and
            // VesselRequireRatio.
            DynamicObjectCollection FProcessResourceVesselColl = this.Model.GetEntityDataObject(this.Model.BillBusinessInfo.GetEntity("FProcessResourceVessel"));

            foreach (DynamicObject obj in FProcessResourceVesselColl)
            {
                int VMode = Convert.ToInt32(obj["VesselApplyMode"]);

                (( obj["VesselId"] as DynamicObject)["Name"] as LocaleValue).TryGetValue(this.Context.UserLocale.LCID, out string vesselName);

                if (VMode == 1 || VMode == 2)
                {
                    if (Convert.ToDecimal(obj["VesselRequireQty"]) <= decimal.Zero)
                    {
                        this.View.ShowErrMessage($"[{vesselName}]需求数量不能小于等于0");

                        isValid = false;

                        break;
                    }
                }
                else if (VMode == 3)
                {
                    if (Convert.ToDecimal(obj["VesselRequireRatio"]) <= decimal.Zero)
                    {
                        this.View.ShowErrMessage($"[{vesselName}]需求比例不能小于等于0");

                        isValid = false;

                        break;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// 检查基本信息栏位
        /// </summary>
        private bool checkManifestType()
        {
            // Only manifest type 2 has an extra rule: a product (FMaterialId) must be chosen.
            // Every other type passes without further checks.
            bool isValid = true;

            int manifestType =Convert.ToInt32(this.Model.GetValue("FManifestType"));

            if (manifestType == 2)
            {
                object material = this.Model.GetValue("FMaterialId");
                if (material == null) {
                    this.View.ShowErrMessage($"产品编码为必录项!");

                    isValid = false;
                }
            }


            return isValid;
        }

        /// <summary>
        /// Cancels the save when any check fails. The order below decides which error the user sees
        /// first.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            // Short-circuit evaluation stops at the first failing check, so later checks do not
            // run and do not show their own messages.
            e.Cancel = !CheckResource() || !CheckVessel() || !checkRequireQty() || !checkManifestType();
        }
    }
}
