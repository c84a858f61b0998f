/*
 * For stock organizations whose ActualQtyGroup parameter equals "KC", caps the base and auxiliary
 * quantities of FEntity rows at the on-hand stock. It first builds one stock key per distinct
 * combination of the sixteen dimension values on the FBillHead entities' SAL_OUTSTOCKENTRY rows.
 * It then queries quantities for all keys in one StockServiceHelper.GetInvStock call. Last, it
 * walks the FEntity rows by CDArrivalDate and then receiving org number, drawing each row's
 * quantities from the shared InvStockDetail pools. Earlier rows are served first, and later rows
 * get whatever is left, down to zero. The Row index set in GetInvStockDetail is what ties each
 * query result back to its pool.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM.Args;
using System.Collections.Generic;
using System.Linq;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.CentralDistribution.App.Core.BusinessService
{
    /// <summary>
    /// Push business service whose work is done in DoActionBatch over the whole DataEntitySet at
    /// once.
    /// </summary>
    public class InventoryAllocating : AbstractPushBusinessService
    {
        /// <summary>
        /// One stock key of sixteen dimension values, plus its queried quantities and the remaining
        /// quantities that the OutStock methods draw down as rows are filled; Row pairs the key
        /// with its GetInvStockResult.
        /// </summary>
        private class InvStockDetail
        {
            /// <summary>
            /// 库存组织
            /// </summary> 
            public long StockOrgId { get; set; }
            // 货主类型
            public string OwnerTypeId { get; set; }
            /// <summary>
            /// 货主
            /// </summary> 
            public long OwnerId { get; set; }
            /// <summary>
            /// 保管者类型
            /// </summary> 
            public string KeeperTypeId { get; set; }
            /// <summary>
            /// 保管者
            /// </summary> 
            public long KeeperId { get; set; }
            /// <summary>
            /// 仓库
            /// </summary> 
            public long StockId { get; set; }
            /// <summary>
            /// 仓位
            /// </summary> 
            public long StockLocId { get; set; }
            /// <summary>
            /// 物料ID
            /// </summary> 
            public long MaterialId { get; set; }
            /// <summary>
            /// 物料masterid
            /// </summary> 
            public long MaterialMasterId { get; set; }
            /// <summary>
            /// 辅助属性
            /// </summary> 
            public long AuxPropId { get; set; }
            /// <summary>
            /// 库存状态
            /// </summary> 
            public long StockStatusId { get; set; }
            /// <summary>
            /// 批号
            /// </summary> 
            public long LotId { get; set; }
            /// <summary>
            /// 批号
            /// </summary> 
            public string LotText { get; set; }
            /// <summary>
            /// 保质期起算日期
            /// </summary> 
            public DateTime ProductDate { get; set; }
            /// <summary>
            /// 保质期截至日期
            /// </summary> 
            public DateTime ExpiryDate { get; set; }
            /// <summary>
            /// BOMID
            /// </summary> 
            public long BomId { get; set; }
            /// <summary>
            /// 标记行号
            /// </summary> 
            public int Row { get; set; }
            /// <summary>
            /// 基本单位  
            /// </summary> 
            public long BaseUnitId { get; set; }
            /// <summary>
            /// 基本单位数量  
            /// </summary> 
            public decimal StockBaseUnitQty { get; set; }
            /// <summary>
            /// 库存单位  
            /// </summary> 
            public long UnitId { get; set; }
            /// <summary>
            /// 库存单位数量  
            /// </summary> 
            public decimal StockQty { get; set; }
            /// <summary>
            /// 辅助单位  
            /// </summary> 
            public long SecUnitId { get; set; }
            /// <summary>
            /// 辅助单位数量  
            /// </summary> 
            public decimal SecUnitQty { get; set; }
            /// <summary>
            /// 附属资料辅单位  
            /// </summary> 
            public long ExtAuxUnitId { get; set; }
            /// <summary>
            /// 附属资料辅单位数量  
            /// </summary> 
            public decimal ExtAuxUnitQty { get; set; }
            /// <summary>
            /// 出库时计算剩余数量默认为基本单位数量
            /// </summary>
            public decimal RemainderStockBaseUnitQty { get; set; }
            /// <summary>
            /// 出库时计算剩余数量默认为辅助单位数量
            /// </summary>
            public decimal RemainderSecUnitQty { get; set; }
            /// <summary>
            /// 扣除并计算返回库存需求数量
            /// </summary>
            /// <param name="needsQty"></param>
            /// <returns></returns>
            public decimal OutStockForBaseUnitQty(decimal needsQty)
            {
                // Returns the smaller of the remaining base quantity and needsQty, and lowers the
                // remainder by that amount. Example: with 10 left, a need of 4 returns 4 and
                // leaves 6; a following need of 8 returns 6 and leaves 0; any later call returns
                // 0.
                decimal outputQty = 0;
                // 剩余数量够分
                if (RemainderStockBaseUnitQty >= needsQty)
                {
                    outputQty = needsQty;
                    RemainderStockBaseUnitQty = RemainderStockBaseUnitQty - needsQty;
                }
                else
                {
                    // 剩余数量不够分
                    outputQty = RemainderStockBaseUnitQty;
                    RemainderStockBaseUnitQty = 0;
                }
                return outputQty;
            }
            /// <summary>
            /// 扣除并计算返回辅助单位库存需求数量
            /// </summary>
            /// <param name="needsQty"></param>
            /// <returns></returns>
            public decimal OutStockForSecUnitQty(decimal needsQty)
            {
                // Same draw-down as the base-unit method, on the separate auxiliary pool. The two
                // pools are never converted into each other, so each shrinks only by its own
                // requests.
                decimal outputQty = 0;
                // 剩余数量够分
                if (RemainderSecUnitQty >= needsQty)
                {
                    outputQty = needsQty;
                    RemainderSecUnitQty = RemainderSecUnitQty - needsQty;
                }
                else
                {
                    // 剩余数量不够分
                    outputQty = RemainderSecUnitQty;
                    RemainderSecUnitQty = 0;
                }
                return outputQty;
            }
        }
        /// <summary>
        /// Always true, so this service runs through the batch entry point below.
        /// </summary>
        public override bool RequestBatchProcess
        {
            get
            {
                return true;
            }
        }


        public override void DoActionBatch(PushBusinessServiceArgs e)
        {
            // The base call runs before any exit, so it happens even when the entity set is null
            // or no organization needs allocation.
            base.DoActionBatch(e);
            if (e.DataEntitySet == null)
            {
                return;
            }
            // 判断该组织是否需要库存分配 
            List<long> needsAllocateingOrgs = NeedsInventoryAllocateing(e);
            // If no organization has the parameter set, the FEntity rows are left untouched.
            if (needsAllocateingOrgs.Count == 0)
            {
                return;
            }
            // 仅获取需要库存分配的组织的单据头
            ExtendedDataEntity[] billHeadExtendedDataEntity = e.DataEntitySet.FindByEntityKey("FBillHead")
                .Where(p => needsAllocateingOrgs.Contains(Convert.ToInt64(p.DataEntity["StockOrgId_Id"])))
                .ToArray();
            // 获取库存明细
            List<InvStockDetail> invStockDetails = GetInvStockDetail(billHeadExtendedDataEntity);


            // 获取需要库存分配的组织的单据体数据并排序
            ExtendedDataEntity[] wareReceEntryExDataEntitys = e.DataEntitySet.FindByEntityKey("FEntity")
                .Where(p => needsAllocateingOrgs.Contains(Convert.ToInt64((p.DataEntity.Parent as DynamicObject)["StockOrgId_Id"]))).ToArray();
            // Sorts by CDArrivalDate ascending, then by the Number of the header's FRecOrgId, and
            // this order decides who gets stock when it is short. Example: two matching rows each
            // needing 5 against a stock of 7; the earlier-arriving row keeps 5 and the later one
            // is cut to 2.
            List<ExtendedDataEntity> extendedDataEntityList = wareReceEntryExDataEntitys.OrderBy(p => Convert.ToDateTime(p["CDArrivalDate"])).ThenBy(o =>((o.DataEntity.Parent as DynamicObject)["FRecOrgId"] as DynamicObject)["Number"].ToString()).ToList();
            // The quantities are written straight into the entry DynamicObjects, so the pushed
            // data carries the capped values.
            SetActualQty(invStockDetails, extendedDataEntityList);
        }

        /// <summary>
        /// Processes the rows strictly in list order. For each row it picks the pool whose sixteen
        /// key fields equal the row's own values. It then overwrites BaseUnitQty and AuxUnitQty
        /// with what that pool could supply, so every draw lowers what the next matching row can
        /// get.
        /// </summary>
        private void SetActualQty(List<InvStockDetail> invStockDetails, List<ExtendedDataEntity> extendedDataEntityList)
        {
            foreach (ExtendedDataEntity item in extendedDataEntityList)
            {
                DynamicObject entryRow = item.DataEntity;
                DynamicObject material = entryRow["MaterialID"] as DynamicObject;

                // GetInvStockDetail keeps keys unique, so at most one pool can match. Material Id
                // and msterID come from the row's MaterialID object, and the org comes from the
                // parent header.
                InvStockDetail curInvStockDetail = invStockDetails.FirstOrDefault(p =>
                p.StockOrgId == Convert.ToInt64((entryRow.Parent as DynamicObject)["StockOrgId_Id"])
                && p.OwnerTypeId == Convert.ToString(entryRow["OwnerTypeID"])
                && p.OwnerId == Convert.ToInt64(entryRow["OwnerID_Id"])
                && p.KeeperTypeId == Convert.ToString(entryRow["KeeperTypeID"])
                && p.KeeperId == Convert.ToInt64(entryRow["KeeperID_Id"])
                && p.StockId == Convert.ToInt64(entryRow["StockID_Id"])
                && p.StockLocId == Convert.ToInt64(entryRow["StockLocID_Id"])
                && p.MaterialId == Convert.ToInt64(material["Id"])
                && p.MaterialMasterId == Convert.ToInt64(material["msterID"])
                && p.AuxPropId == Convert.ToInt64(entryRow["AuxPropId_Id"])
                && p.StockStatusId == Convert.ToInt64(entryRow["StockStatusID_Id"])
                && p.LotId == Convert.ToInt64(entryRow["Lot_Id"])
                && p.LotText == Convert.ToString(entryRow["Lot_Text"])
                && p.ProductDate == Convert.ToDateTime(entryRow["ProduceDate"])
                && p.ExpiryDate == Convert.ToDateTime(entryRow["ExpiryDate"])
                && p.BomId == Convert.ToInt64(entryRow["BomID_Id"])
                );

                //分拨单分配数量为当前库存数量
                entryRow["BaseUnitQty"] = curInvStockDetail.OutStockForBaseUnitQty(Convert.ToDecimal(entryRow["BaseUnitQty"]));
                // The auxiliary quantity is drawn from its own pool independently. A row can come
                // out capped in one unit and untouched in the other.
                entryRow["AuxUnitQty"] = curInvStockDetail.OutStockForSecUnitQty(Convert.ToDecimal(entryRow["AuxUnitQty"]));
            }
        }


        /// <summary>
        /// 检查该组织是否需要库存分配
        /// </summary>
        /// <returns></returns>
        private List<long> NeedsInventoryAllocateing(PushBusinessServiceArgs e)
        {
            // Reads all headers, including orgs that will be dropped, because the parameter must
            // be checked for each one.
            ExtendedDataEntity[] billHeadExtendedDataEntity = e.DataEntitySet.FindByEntityKey("FBillHead");
            List<long> needsAllocateingOrgs = new List<long>();

            // Distinct so each organization is looked up once, even when several headers share it.
            List<long> allOrgs = billHeadExtendedDataEntity.Select(p => Convert.ToInt64(p.DataEntity["StockOrgId_Id"])).Distinct().ToList();

            // Reads ActualQtyGroup of the DE_SCMS_SystemParameter form for every org in one call;
            // the result is keyed by org id.
            Dictionary<long, Object> orgActualQtyGroupDict = SystemParameterServiceHelper.GetParamter(this.Context, allOrgs, 0, "DE_SCMS_SystemParameter", "ActualQtyGroup");
            foreach (KeyValuePair<long, Object> item in orgActualQtyGroupDict)

            {
                // Ordinal, case-sensitive match on "KC". A null value converts to an empty string
                // and is skipped.
                if (Convert.ToString(item.Value).Equals("KC"))
                {
                    needsAllocateingOrgs.Add(item.Key);
                }
            }

            return needsAllocateingOrgs;
        }


        /// <summary>
        /// 获取单据体库存明细集合，合并重复项
        /// </summary>
        /// <returns></returns>
        private List<InvStockDetail> GetInvStockDetail(ExtendedDataEntity[] billHeadExtendedDataEntity)
        {
            // Builds the pool list in first-seen order. Quantities stay at zero until the stock
            // query below fills them.
            List<InvStockDetail> invStockDetails = new List<InvStockDetail>();

            foreach (var curHeadDataEntity in billHeadExtendedDataEntity)
            {
                DynamicObject billHead = curHeadDataEntity.DataEntity;
                long stockOrgId = Convert.ToInt64(billHead["StockOrgId_Id"]);
                // Entries come from the header's SAL_OUTSTOCKENTRY collection, and every row of
                // every given header adds its key.
                DynamicObjectCollection entry = billHead["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;

                foreach (DynamicObject curEntry in entry)
                {
                    InvStockDetail curInvStockDetail = new InvStockDetail();

                    curInvStockDetail.StockOrgId = stockOrgId;
                    curInvStockDetail.OwnerTypeId = Convert.ToString(curEntry["OwnerTypeID"]);
                    curInvStockDetail.OwnerId = Convert.ToInt64(curEntry["OwnerID_Id"]);
                    curInvStockDetail.KeeperTypeId = Convert.ToString(curEntry["KeeperTypeID"]);
                    curInvStockDetail.KeeperId = Convert.ToInt64(curEntry["KeeperID_Id"]);
                    curInvStockDetail.StockId = Convert.ToInt64(curEntry["StockID_Id"]);
                    curInvStockDetail.StockLocId = Convert.ToInt64(curEntry["StockLocID_Id"]);
                    DynamicObject materialObj = curEntry["MaterialID"] as DynamicObject;
                    curInvStockDetail.MaterialId = Convert.ToInt64(materialObj["Id"]);
                    curInvStockDetail.MaterialMasterId = Convert.ToInt64(materialObj["msterID"]);
                    curInvStockDetail.AuxPropId = Convert.ToInt64(curEntry["AuxPropId_Id"]);
                    curInvStockDetail.StockStatusId = Convert.ToInt64(curEntry["StockStatusID_Id"]);
                    curInvStockDetail.LotId = Convert.ToInt64(curEntry["Lot_Id"]);
                    curInvStockDetail.LotText = Convert.ToString(curEntry["Lot_Text"]);
                    curInvStockDetail.ProductDate = Convert.ToDateTime(curEntry["ProduceDate"]);
                    curInvStockDetail.ExpiryDate = Convert.ToDateTime(curEntry["ExpiryDate"]);
                    curInvStockDetail.BomId = Convert.ToInt64(curEntry["BomID_Id"]);

                    // Keeps only the first row for each combination of the sixteen fields. Rows
                    // with the same key share one pool, and the stock is queried once per key
                    // rather than once per row.
                    if (!invStockDetails.Exists(p =>
                    p.StockOrgId == curInvStockDetail.StockOrgId
                    && p.OwnerTypeId == curInvStockDetail.OwnerTypeId
                    && p.OwnerId == curInvStockDetail.OwnerId
                    && p.KeeperTypeId == curInvStockDetail.KeeperTypeId
                    && p.KeeperId == curInvStockDetail.KeeperId
                    && p.StockId == curInvStockDetail.StockId
                    && p.StockLocId == curInvStockDetail.StockLocId
                    && p.MaterialId == curInvStockDetail.MaterialId
                    && p.MaterialMasterId == curInvStockDetail.MaterialMasterId
                    && p.AuxPropId == curInvStockDetail.AuxPropId
                    && p.StockStatusId == curInvStockDetail.StockStatusId
                    && p.LotId == curInvStockDetail.LotId
                    && p.LotText == curInvStockDetail.LotText
                    && p.ProductDate == curInvStockDetail.ProductDate
                    && p.ExpiryDate == curInvStockDetail.ExpiryDate
                    && p.BomId == curInvStockDetail.BomId
                    ))
                    {
                        invStockDetails.Add(curInvStockDetail);
                    }
                }
            }

            List<GetInvStockDetailArg> getInvStockDetailArgs = new List<GetInvStockDetailArg>();
            // Zero-based position of each pool in invStockDetails, which becomes the row number
            // sent with the query.
            int rowCount = 0;
            foreach (var curInvStockDetail in invStockDetails)
            {
                GetInvStockDetailArg curGetInvStockDetailArg = new GetInvStockDetailArg();
                curGetInvStockDetailArg.StockOrgId = curInvStockDetail.StockOrgId;
                curGetInvStockDetailArg.OwnerTypeId = curInvStockDetail.OwnerTypeId;
                curGetInvStockDetailArg.OwnerId = curInvStockDetail.OwnerId;
                curGetInvStockDetailArg.KeeperTypeId = curInvStockDetail.KeeperTypeId;
                curGetInvStockDetailArg.KeeperId = curInvStockDetail.KeeperId;
                curGetInvStockDetailArg.StockId = curInvStockDetail.StockId;
                curGetInvStockDetailArg.StockLocId = curInvStockDetail.StockLocId;
                curGetInvStockDetailArg.MaterialId = curInvStockDetail.MaterialId;
                curGetInvStockDetailArg.MaterialMasterId = curInvStockDetail.MaterialMasterId;
                curGetInvStockDetailArg.AuxPropId = curInvStockDetail.AuxPropId;
                curGetInvStockDetailArg.StockStatusId = curInvStockDetail.StockStatusId;
                curGetInvStockDetailArg.LotId = curInvStockDetail.LotId;
                curGetInvStockDetailArg.LotText = curInvStockDetail.LotText;
                curGetInvStockDetailArg.ProductDate = curInvStockDetail.ProductDate;
                curGetInvStockDetailArg.ExpiryDate = curInvStockDetail.ExpiryDate;
                curGetInvStockDetailArg.BomId = curInvStockDetail.BomId;
                // The same number is stored on both the argument and the pool, so a result can be
                // matched back even if results arrive in another order.
                curGetInvStockDetailArg.Row = curInvStockDetail.Row = rowCount;
                rowCount += 1;

                getInvStockDetailArgs.Add(curGetInvStockDetailArg);
            }
            GetInvStockArgs getInvStockArgs = new GetInvStockArgs();
            // The stock query is made under the SAL_OUTSTOCK form.
            getInvStockArgs.BillFormId = "SAL_OUTSTOCK";
            getInvStockArgs.StockDetailArg = getInvStockDetailArgs;
            // One call covers all keys, and each result carries the Row it answers.
            List<GetInvStockResult> getInvStockDetailResults = StockServiceHelper.GetInvStock(this.Context, getInvStockArgs);

            foreach (var InvStockResultRow in getInvStockDetailResults)
            {
                // A key with no result row keeps quantity 0. Every entry row matching it is then
                // set to 0 by SetActualQty.
                InvStockDetail curInvStockDetail = invStockDetails.FirstOrDefault(p => p.Row == InvStockResultRow.Row);
                // The total and the remainder start equal, and only the remainder is lowered
                // during allocation.
                curInvStockDetail.StockBaseUnitQty = curInvStockDetail.RemainderStockBaseUnitQty = InvStockResultRow.StockBaseUnitQty;
                curInvStockDetail.SecUnitQty = curInvStockDetail.RemainderSecUnitQty = InvStockResultRow.SecUnitQty;
            }
            return invStockDetails;
        }
    }
}
