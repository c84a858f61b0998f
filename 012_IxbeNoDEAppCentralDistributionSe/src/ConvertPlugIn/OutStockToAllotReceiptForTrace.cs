/*
 * When a delivery outbound bill is pushed down to a store receipt, this copies logistics details
 * from the source bills into the receipt's trace entity. For each target bill it gathers the
 * source bill ids from the link rows under each entry. It then queries the source form for
 * logistics company, carrier bill number, delivery time and phone. Finally it rebuilds the
 * FAllotReceiptTrace rows, one per distinct company and carrier number pair. It runs after the
 * links exist, because the source ids come from the link rows.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.ConvertPlugIn
{
    /// <summary>
    /// 配送出库单下推门店收货单：单据体物流信息携带
    /// </summary>
    [Description("配送出库单下推门店收货单：单据体物流信息携带")]
    [HotUpdate]
    public class OutStockToAllotReceiptForTrace : Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.AbstractConvertPlugIn
    {
        /// <summary>
        /// Runs after the conversion has built the target bills and their link subrows, so SBillId
        /// values can already be read.
        /// </summary>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);

            // Both lookups use the target metadata. FEntity is the target detail entity whose rows
            // hold the link subrows, and FAllotReceiptTrace is the entity being refilled.
            Entity srcSumEntityKey = e.TargetBusinessInfo.GetEntity("FEntity");
            Entity targetSumEntityKey = e.TargetBusinessInfo.GetEntity("FAllotReceiptTrace");
            Entity targetEntity = null;//目标单关联分录
            Form targetForm = e.TargetBusinessInfo.GetForm();
            // Only the first link entity declared on the target form is used; with none, no source
            // id can be found and nothing changes.
            if (targetForm.LinkSet != null && targetForm.LinkSet.LinkEntitys != null && targetForm.LinkSet.LinkEntitys.Count > 0)
                targetEntity = e.TargetBusinessInfo.GetEntity(targetForm.LinkSet.LinkEntitys[0].Key);

            //目标单不存在关联分录
            if (targetEntity == null)
                return;
            // Reference type of the logistics company field, used below to load full company
            // objects for the new trace rows.
            DynamicObjectType comDybType = (e.TargetBusinessInfo.GetField("FLogComId") as BaseDataField).RefFormDynamicObjectType;

            ExtendedDataEntity[] src_HeadDataEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            foreach (ExtendedDataEntity extendedDataEntity in src_HeadDataEntities)
            {
                DynamicObject targetBillObj = extendedDataEntity.DataEntity;

                // Collects the distinct nonzero source bill ids from every link row of every
                // entry; e.g. two entries linked to bill 100 and one to bill 101 give {100, 101}.
                HashSet<long> hsSourceBillFID = new HashSet<long>();
                var srcEntrys = srcSumEntityKey.DynamicProperty.GetValue(targetBillObj) as DynamicObjectCollection;
                foreach (DynamicObject srcEntry in srcEntrys)
                {
                    var targetEntrys = targetEntity.DynamicProperty.GetValue(srcEntry) as DynamicObjectCollection;
                    foreach (DynamicObject targetEntry in targetEntrys)
                    {
                        var bid = Convert.ToInt64(targetEntry["SBillId"]);
                        if (bid != 0 && !hsSourceBillFID.Contains(bid))
                        {
                            hsSourceBillFID.Add(bid);
                        }
                    }
                }

                // A bill with no linked source bill keeps its trace rows as they are.
                if (hsSourceBillFID.Count == 0)
                    continue;

                List<SelectorItemInfo> properties = new List<SelectorItemInfo>();
                properties.Add(new SelectorItemInfo("FLogComId"));
                properties.Add(new SelectorItemInfo("FCarryBillNo"));
                properties.Add(new SelectorItemInfo("FDelTime"));
                properties.Add(new SelectorItemInfo("FPhoneNumber"));


                // Matches the source primary key against the collected ids and drops rows without
                // a logistics company. Ordering by FID descending, then entry, decides which
                // duplicate row is met first.
                QueryBuilderParemeter parameter = new QueryBuilderParemeter
                {
                    FormId = e.SourceBusinessInfo.GetForm().Id,
                    SelectItems = properties,
                    FilterClauseWihtKey = string.Format(" {0} IN ({1}) AND FLOGCOMID>0 ", e.SourceBusinessInfo.GetForm().PkFieldName, string.Join(",", hsSourceBillFID)),
                    OrderByClauseWihtKey = " FID desc,FEntryID "
                };

                var srcBillDynamicObjects = QueryServiceHelper.GetDynamicObjectCollection(this.Context, parameter);
                if (srcBillDynamicObjects == null || srcBillDynamicObjects.Count == 0)
                    continue;

                var targetAllEntrys = targetSumEntityKey.DynamicProperty.GetValue(targetBillObj) as DynamicObjectCollection;
                // The trace rows are cleared only after a non-empty query, so existing rows
                // survive when the sources carry no logistics data.
                targetAllEntrys.Clear();
                foreach (DynamicObject srcDynamicObject in srcBillDynamicObjects)
                {
                    // Duplicate key is company id plus carrier bill number, compared
                    // case-insensitively; e.g. (5, "sf001") after (5, "SF001") adds no row.
                    if (targetAllEntrys.Any(p => Convert.ToInt32(p["LogComId_Id"]) == Convert.ToInt32(srcDynamicObject["FLogComId"])
                        && Convert.ToString(p["CarryBillNo"]).Equals(Convert.ToString(srcDynamicObject["FCarryBillNo"]), StringComparison.OrdinalIgnoreCase)))
                        continue;

                    DynamicObject traceRow = new DynamicObject(targetSumEntityKey.DynamicObjectType);
                    targetAllEntrys.Add(traceRow);

                    traceRow["LogComId_Id"] = Convert.ToInt32(srcDynamicObject["FLogComId"]);
                    // First() throws if the cache load returns no company for the id.
                    traceRow["LogComId"] = BusinessDataServiceHelper.LoadFromCache(base.Context, new object[] { srcDynamicObject["FLogComId"] }, comDybType).First();

                    traceRow["CarryBillNo"] = srcDynamicObject["FCarryBillNo"];
                    traceRow["DelTime"] = srcDynamicObject["FDelTime"]; ;
                    traceRow["PhoneNumber"] = srcDynamicObject["FPhoneNumber"]; 
                }
            }

        }
    }
}
