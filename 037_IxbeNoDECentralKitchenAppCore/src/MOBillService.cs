/*
 * Builds a production process card for a production order from approved process sequence settings
 * and the order's approved, uncancelled material pick rows. GenerateProductProcess is the entry
 * point. It loads sequence rows for each input material, BOM and unit, then loads the order's pick
 * rows with per-material quantity shares, and passes both to AddProductProcess. That method
 * expands them into detail entities, rolls the details up into summary entities by material and
 * process step, and saves one new card holding both entry sets. Every pick query skips pick
 * documents already referenced by a process card with FCancelStatus 'A'. The two IsExist methods
 * apply comparable filters as count queries, so callers can check before generating.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Contracts;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CK;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.App.Core
{
    /// <summary>
    ///生单服务接口
    /// </summary>
    public class MOBillService : IMOBillService
    {
        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        public bool IsExistProcessSequenceSet(Context ctx, string materialId, string bomId)
        {
            // Counts only headers with FDocumentStatus 'C' and FForbidStatus 'A', the same header
            // filter GetProcessSequenceSet uses. That method also inner joins entry and sub rows,
            // so a true result here does not guarantee it returns rows.
            string query = @"select count(*) from T_PRD_ProcessSeqSet where FDocumentStatus='C' and FForbidStatus='A' 
                and FMATERIALID=@MaterialId and FBOMID=@BomId ";
            int count = DBUtils.ExecuteScalar<int>(ctx, query, 0,
                new SqlParam("@MaterialId", KDDbType.String, materialId),
                new SqlParam("@BomId", KDDbType.String, bomId));
            return count > 0;
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public bool IsExistPICKMTRL(Context ctx, string billNo)
        {
            // Counts the order's pick rows on pick documents with FDocumentStatus 'C' and
            // FCancelStatus 'A', skipping pick documents whose bill number already sits on a card
            // entry with FCancelStatus 'A'. Unlike GetPICKMTRL it does not join the PPBOM tables,
            // so it can return true for rows GetPICKMTRL would drop.
            string query = @"select count(*) from T_PRD_PICKMTRLDATA a inner join T_PRD_PICKMTRL b on a.FID=b.FID where b.FDocumentStatus='C' and b.FCancelStatus='A' 
                and a.FMOBillNo=@BillNo and not Exists(select 1 from T_PRD_ProductProcessEntry c  inner join T_PRD_ProductProcess d on c.fid=d.fid where d.FCancelStatus='A' 
                and c.FPickMtrlNo=b.FBillNO)";
            int count = DBUtils.ExecuteScalar<int>(ctx, query, 0, new SqlParam("@BillNo", KDDbType.String, billNo));
            return count > 0;
        }

        /// <summary>
        /// Returns false without saving as soon as any input row has no sequence setting, or when
        /// the order has no unused pick rows. Otherwise the result is AddProductProcess's. Each
        /// input row must carry MaterialId_Id, BOMId_Id and UnitId_Id, and the sequence rows of all
        /// input rows are concatenated in input order.
        /// </summary>
        public bool GenerateProductProcess(Context ctx, long orgId, string billNo, List<DynamicObject> objData)
        {
            List<DynamicObject> processSeqCol = new List<DynamicObject>();
            foreach (DynamicObject item in objData)
            {
                string materialId = item["MaterialId_Id"].ToString();
                string bomId = item["BOMId_Id"].ToString();
                string unitId = item["UnitId_Id"].ToString();
                DynamicObjectCollection processSeqSetCol = GetProcessSequenceSet(ctx, materialId, bomId, unitId);
                if (processSeqSetCol == null || processSeqSetCol.Count == 0)
                {
                    return false;
                }
                processSeqCol.AddRange(processSeqSetCol);
            }
            // Reached only with an empty objData, since an empty lookup for any row already
            // returned inside the loop.
            if (processSeqCol.Count == 0)
            {
                return false;
            }
            DynamicObjectCollection pickMtrlCol = GetPICKMTRL(ctx, billNo);
            if (pickMtrlCol == null || pickMtrlCol.Count == 0)
            {
                return false;
            }

            return AddProductProcess(ctx, orgId, billNo, processSeqCol, pickMtrlCol);

        }

        /// <summary>
        /// 获取工艺路线
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetProcessSequenceSet(Context ctx, string materialId, string bomId, string unitId)
        {
            // @UnitId is echoed back as FUnitID so every sequence row carries the caller's unit,
            // which material type 1 detail rows later use. Each row is one material entry crossed
            // with one process step, so a material with three steps yields three rows.
            string query = @"select a.FID,c.FMaterialID FParentMaterialID,c.FBOMID,@UnitId FUnitID,a.FSeq FMaterialSeq,a.FMATERIALID,a.FMaterialType,b.FSeq FProcessSeq,b.FWORKSHOPID,b.FPROCESSTECHNIC,b.FYIELDRATE 
                from T_PRD_ProcessSeqSetEntry a 
                inner join T_PRD_ProcessSeqSetSub b on a.FEntryID=b.FEntryID
                inner join T_PRD_ProcessSeqSet c on a.FID=c.FID where c.FDocumentStatus='C' and c.FForbidStatus='A'
                and c.FMATERIALID=@MaterialId and c.FBOMID=@BomId ";
            DynamicObjectCollection psCol = DBUtils.ExecuteDynamicObject(ctx, query, null, null, CommandType.Text,
                new SqlParam("@UnitId", KDDbType.String, unitId),
                new SqlParam("@MaterialId", KDDbType.String, materialId),
                new SqlParam("@BomId", KDDbType.String, bomId));
            return psCol;
        }

        /// <summary>
        /// 获取领料单数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPICKMTRL(Context ctx, string billNo)
        {
            // FQtyRate is selected as a decimal zero literal so each row has a column to hold the
            // share computed below. The PPBOM join supplies each pick row's parent material and
            // BOM, and also requires the PPBOM to have FDocumentStatus 'C'.
            string query = @"select p.FMaterialID FParentMaterialID,p.FBOMID,b.FBILLNO,a.FEntryID,a.FMATERIALID,a.FUNITID,a.FMOBILLNO,a.FActualQty,0.0000000000 FQtyRate 
                from T_PRD_PICKMTRLDATA a 
                inner join T_PRD_PICKMTRL b on a.FID=b.FID 
                inner join T_PRD_PPBOMENTRY pe on a.FPPBOMEntryID=pe.FEntryID
                inner join T_PRD_PPBOM p on pe.FID=p.FID 
                where b.FDocumentStatus='C' and b.FCancelStatus='A' and a.FMOBillNo=@BillNo  and p.FDocumentStatus='C' 
                and not Exists(select 1 from T_PRD_ProductProcessEntry c  inner join T_PRD_ProductProcess d on c.fid=d.fid where d.FCancelStatus='A' 
                and c.FPickMtrlNo=b.FBillNO) ";
            DynamicObjectCollection psCol = DBUtils.ExecuteDynamicObject(ctx, query, null, null, CommandType.Text,
                new SqlParam("@BillNo", KDDbType.String, billNo));
            // Returns null rather than an empty collection when nothing matches;
            // GenerateProductProcess treats both the same.
            if (psCol == null || psCol.Count == 0)
            {
                return null;
            }
            // Totals FActualQty per material across all of the order's pick rows, regardless of
            // parent material or BOM.
            var materialSumQtyCol = psCol.GroupBy(p => new { FMaterialID = p["FMaterialID"] })
                .Select(s => new { FMaterialID = s.Select(p => p["FMaterialID"]).First(), FSumQty = s.Sum(p => Convert.ToDecimal(p["FActualQty"])) }).ToList();
            foreach (DynamicObject item in psCol)
            {
                var matSumQty = materialSumQtyCol.Where(p => Convert.ToInt64(p.FMaterialID) == Convert.ToInt64(item["FMaterialID"])).FirstOrDefault();
                if (matSumQty != null)
                {
                    // Each row's share of its material total. For example, two rows of material
                    // 200 with 30 and 70 get 0.3 and 0.7, and a material with a single row gets 1.
                    item["FQtyRate"] = (Convert.ToDecimal(item["FActualQty"]) / Convert.ToDecimal(matSumQty.FSumQty));
                }
            }
            return psCol;
        }

        /// <summary>
        /// 添加生产过程卡
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="billNo"></param>
        /// <param name="processSeqCol"></param>
        /// <param name="pickMtrlCol"></param>
        private bool AddProductProcess(Context ctx, long orgId, string billNo, List<DynamicObject> processSeqCol, DynamicObjectCollection pickMtrlCol)
        {
            // The summary is derived entirely from the details, so an empty detail list stops
            // before metadata is loaded or a bill number is taken.
            List<ProductProcessEntity> productProcessEntityList = GetProductProcessEntityList(ctx, processSeqCol, pickMtrlCol);
            if (productProcessEntityList == null || productProcessEntityList.Count == 0)
            {
                return false;
            }
            // Grouping a non-empty detail list yields at least one group, so this check only
            // matters if the details are empty.
            List<ProductProcessSumEntity> productProcessSumEntityList = GetProductProcessSumEntityList(productProcessEntityList);
            if (productProcessSumEntityList == null || productProcessSumEntityList.Count == 0)
            {
                return false;
            }


            // The card form's metadata supplies the object type for the header and for the FEntity
            // and FSumEntity entry collections filled below.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "JALMEREN_ProductProcess", true) as FormMetadata;
            BusinessInfo info = meta.BusinessInfo;
            List<DynamicObject> dataEntities = new List<DynamicObject>(); ;
            DynamicObject model = new DynamicObject(info.GetDynamicObjectType());

            // 单据编号
            List<BillNoInfo> list = CommonServiceHelper.GetBillNo(ctx, "JALMEREN_ProductProcess", 1, null);
            model = new DynamicObject(info.GetDynamicObjectType());

            DynamicObjectCollection entryCol = (model["FEntity"] as DynamicObjectCollection);
            DynamicObjectCollection sumentryCol = (model["FSumEntity"] as DynamicObjectCollection);
            model["FFormId"] = "JALMEREN_ProductProcess".ToString();
            // One bill number is requested for the single card; indexing list[0] needs the
            // numbering call to return at least one.
            model["BILLNO"] = list[0].BillNo;

            // The new card gets today's date, the current user as creator, FDocumentStatus 'A',
            // FCancelStatus 'A' and FProcessStatus 1. FProcessOrderNo stores the production order
            // number whose pick rows were used.
            model["FDate"] = DateTime.Now.Date;
            model["FOrgId_Id"] = orgId;
            model["FProcessOrderNo"] = billNo;
            model["DocumentStatus"] = "A";
            model["FCREATORID_id"] = ctx.UserId;
            model["FCREATEDATE"] = DateTime.Now;
            model["FCancelStatus"] = "A";
            model["FProcessStatus"] = 1;

            // Detail rows are numbered 1..n in the order GetProductProcessEntityList produced
            // them; Seq is reset to 1 for the summary rows.
            int Seq = 1;
            foreach (ProductProcessEntity item in productProcessEntityList)
            {
                DynamicObject row = new DynamicObject(entryCol.DynamicCollectionItemPropertyType);
                row["FDetailMaterialID_Id"] = item.FMaterialID;
                row["FDetailMaterialType"] = item.FMaterialType;
                row["FDetailUnitID_Id"] = item.FUnitID;
                row["FDetailProcessSeq"] = item.FProcessSeq;
                row["FDetailWorkShopID_Id"] = item.FWorkShopID;
                row["FDetailProcessTechnic_Id"] = item.FProcessTechnic;

                row["FDetailQtyRate"] = item.FQtyRate;
                row["FBOMInQty"] = item.FBOMInQty;
                row["FBOMOutQty"] = item.FBOMOutQty;
                row["FPickMtrlNo"] = item.FPickMtrlNo;
                row["FPickMtrlEntryID"] = item.FPickMtrlEntryID;
                row["Seq"] = Seq;
                entryCol.Add(row);
                Seq++;
            }

            Seq = 1;
            foreach (ProductProcessSumEntity item in productProcessSumEntityList)
            {
                DynamicObject row = new DynamicObject(sumentryCol.DynamicCollectionItemPropertyType);
                row["FMaterialID_Id"] = item.FMaterialID;
                row["FMaterialType"] = item.FMaterialType;
                row["FUnitID_Id"] = item.FUnitID;
                row["FProcessSeq"] = item.FProcessSeq;
                row["FWorkShopID_Id"] = item.FWorkShopID;
                row["FProcessTechnic_Id"] = item.FProcessTechnic;
                row["FYieldRate"] = item.FYieldRate;
                row["FQtyRate"] = item.FQtyRate;
                row["FOrderInQty"] = item.FOrderInQty;
                row["FOrderOutQty"] = item.FOrderOutQty;
                // Actual yield rate starts at zero on a new card.
                row["FActualYieldRate"] = 0;
                row["Seq"] = Seq;
                sumentryCol.Add(row);
                Seq++;
            }
            dataEntities.Add(model);
            // Header and both entry sets are saved in one call. The value Save returns is not
            // read, so true means the call returned without throwing.
            BusinessDataServiceHelper.Save(ctx, dataEntities.ToArray());
            return true;
        }

        /// <summary>
        /// 获取生产过程卡明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="processSeq"></param>
        /// <param name="pickMtrlCol"></param>
        /// <returns></returns>
        private List<ProductProcessEntity> GetProductProcessEntityList(Context ctx, List<DynamicObject> processSeqCol, DynamicObjectCollection pickMtrlCol)
        {
            List<ProductProcessEntity> productProcessEntityList = new List<ProductProcessEntity>();
            // Holds the previous sequence row's FMATERIALID. Only the first row of each
            // consecutive run with the same material carries an input quantity; later steps get
            // FBOMInQty 0, so summing does not count the same pick once per step. For example,
            // material 300 with steps 1, 2 and 3 gives 50, 0, 0.
            long materialId = 0;
            foreach (DynamicObject item in processSeqCol)
            {
                //因每个物料都有相同工序，重复产生无意义工序，故需要屏蔽
                long parentMaterialId = Convert.ToInt64(item["FParentMaterialID"]);
                long bomId = Convert.ToInt64(item["FBOMID"]);
                long rowMaterialId = Convert.ToInt64(item["FMATERIALID"]);
                DynamicObject pickMtrlRow = null;
                // Material type "1" rows match the first pick row with the same parent material
                // and BOM, and use it only for the pick bill number. The quantity comes from
                // GetParentMaterialQty, the unit is the caller's unit and the share is fixed at 1.
                // With no matching pick row, no detail row is added.
                if (item["FMaterialType"].ToString() == "1")
                {
                    pickMtrlRow = pickMtrlCol.Where(p => Convert.ToInt64(p["FParentMaterialID"]) == parentMaterialId && Convert.ToInt64(p["FBOMID"]) == bomId)
                        .FirstOrDefault();
                    if (pickMtrlRow != null)
                    {
                        ProductProcessEntity Col = new ProductProcessEntity();
                        Col.FMaterialID = rowMaterialId;
                        Col.FMaterialType = Convert.ToInt32(item["FMaterialType"]);
                        Col.FUnitID = Convert.ToInt64(item["FUNITID"]);
                        Col.FProcessSeq = Convert.ToInt32(item["FProcessSeq"]);
                        Col.FWorkShopID = Convert.ToInt32(item["FWORKSHOPID"]);
                        Col.FProcessTechnic = item["FPROCESSTECHNIC"].ToString();
                        Col.FYieldRate = Convert.ToDecimal(item["FYIELDRATE"]);
                        Col.FQtyRate = 1;

                        if (rowMaterialId != materialId)
                        {
                            // Sum of all unused pick quantities for this parent material and BOM
                            // on the order, converted with the sequence row's unit.
                            Col.FBOMInQty = GetParentMaterialQty(ctx, pickMtrlRow["FMOBILLNO"].ToString(), parentMaterialId, bomId, Convert.ToInt64(item["FUNITID"]));
                        }
                        else
                        {
                            Col.FBOMInQty = 0;
                        }
                        Col.FBOMOutQty = 0;
                        Col.FPickMtrlNo = pickMtrlRow["FBILLNO"].ToString();
                        // No single pick entry backs a type 1 row, so its entry id is 0.
                        Col.FPickMtrlEntryID = 0;
                        productProcessEntityList.Add(Col);
                    }
                }
                else
                {
                    // Other types add one detail row per matching pick row, matched on parent, BOM
                    // and material, using that pick row's unit, share and actual quantity. Two
                    // matching pick rows therefore give the material's first step two detail rows.
                    foreach (DynamicObject matchedRow in pickMtrlCol.Where(p => Convert.ToInt64(p["FParentMaterialID"]) == parentMaterialId && Convert.ToInt64(p["FBOMID"]) == bomId && Convert.ToInt64(p["FMATERIALID"]) == rowMaterialId).ToList())
                    {
                        pickMtrlRow = matchedRow;
                        ProductProcessEntity Col = new ProductProcessEntity();
                        Col.FMaterialID = rowMaterialId;
                        Col.FMaterialType = Convert.ToInt32(item["FMaterialType"]);
                        Col.FUnitID = Convert.ToInt64(pickMtrlRow["FUNITID"]);
                        Col.FProcessSeq = Convert.ToInt32(item["FProcessSeq"]);
                        Col.FWorkShopID = Convert.ToInt32(item["FWORKSHOPID"]);
                        Col.FProcessTechnic = item["FPROCESSTECHNIC"].ToString();
                        Col.FYieldRate = Convert.ToDecimal(item["FYIELDRATE"]);
                        Col.FQtyRate = Convert.ToDecimal(pickMtrlRow["FQtyRate"]);
                        if (rowMaterialId != materialId)
                        {
                            Col.FBOMInQty = Convert.ToDecimal(pickMtrlRow["FActualQty"]);
                        }
                        else
                        {
                            Col.FBOMInQty = 0;
                        }
                        Col.FBOMOutQty = 0;
                        Col.FPickMtrlNo = pickMtrlRow["FBILLNO"].ToString();
                        Col.FPickMtrlEntryID = Convert.ToInt64(pickMtrlRow["FEntryID"]);
                        productProcessEntityList.Add(Col);
                    }
                }
                // Updated after either branch, even when nothing was added, so run tracking
                // follows the sequence rows rather than the output.
                materialId = rowMaterialId;
            }
            return productProcessEntityList;
        }

        /// <summary>
        /// 获取生产过程卡汇总
        /// </summary>
        /// <param name="productProcessEntityList"></param>
        /// <returns></returns>
        private List<ProductProcessSumEntity> GetProductProcessSumEntityList(List<ProductProcessEntity> productProcessEntityList)
        {
            // Groups details by material, type, unit, step, workshop, technic and yield rate, in
            // order of first appearance, and sums share, input and output. For example, shares 0.3
            // and 0.7 with inputs 30 and 70 become one row with FQtyRate 1 and FOrderInQty 100.
            // Both detail branches set FBOMOutQty to 0, so FOrderOutQty is 0.
            List<ProductProcessSumEntity> productProcessSumEntityList = productProcessEntityList.GroupBy(p => new { FMaterialID = p.FMaterialID, FMaterialType = p.FMaterialType, FUnitID = p.FUnitID, FProcessSeq = p.FProcessSeq, FWorkShopID = p.FWorkShopID, FProcessTechnic = p.FProcessTechnic, FYieldRate = p.FYieldRate })
                .Select(s => new ProductProcessSumEntity()
                {
                    FMaterialID = s.Select(p => p.FMaterialID).FirstOrDefault(), FMaterialType = s.Select(p => p.FMaterialType).FirstOrDefault(),
                    FUnitID = s.Select(p => p.FUnitID).First(), FProcessSeq = s.Select(p => p.FProcessSeq).FirstOrDefault(), FWorkShopID = s.Select(p => p.FWorkShopID).FirstOrDefault(),
                    FProcessTechnic = s.Select(p => p.FProcessTechnic).FirstOrDefault(), FYieldRate = s.Select(p => p.FYieldRate).FirstOrDefault(), FQtyRate = s.Sum(p => Convert.ToDecimal(p.FQtyRate)),
                    FOrderInQty = s.Sum(p => Convert.ToDecimal(p.FBOMInQty)), FOrderOutQty = s.Sum(p => Convert.ToDecimal(p.FBOMOutQty))
                }).ToList();
            return productProcessSumEntityList;
        }

        /// <summary>
        /// Sums the order's unused pick quantities whose PPBOM header has the given parent material
        /// and BOM, each multiplied by a unit factor. Returns 0 when nothing matches.
        /// </summary>
        private decimal GetParentMaterialQty(Context ctx, string billNo, long materialId, long bomId, long unitId)
        {
            //尚可领料
            decimal remainQty = 0;
            // materialId and bomId are longs formatted into the SQL text, while the bill number
            // goes in as a parameter. The remaining filters match GetPICKMTRL's.
            string query = string.Format(@"select a.FMATERIALID,a.FUNITID, a.FActualQty from T_PRD_PICKMTRLDATA a 
                inner join T_PRD_PICKMTRL b on a.FID=b.FID 
                inner join T_PRD_PPBOMENTRY pe on a.FPPBOMEntryID=pe.FEntryID
                inner join T_PRD_PPBOM p on pe.FID=p.FID 
                where b.FDocumentStatus='C' and b.FCancelStatus='A' and a.FMOBillNo=@BillNo  and p.FDocumentStatus='C' and p.FMaterialID={0} and p.FBOMID={1} 
                and not Exists(select 1 from T_PRD_ProductProcessEntry c  inner join T_PRD_ProductProcess d on c.fid=d.fid where d.FCancelStatus='A' 
                and c.FPickMtrlNo=b.FBillNO) ", materialId, bomId);
            DynamicObjectCollection psCol = DBUtils.ExecuteDynamicObject(ctx, query, null, null, CommandType.Text,
                new SqlParam("@BillNo", KDDbType.String, billNo));
            if (psCol != null && psCol.Count > 0)
            {
                foreach (DynamicObject item in psCol)
                {
                    // GetUnitRate receives the passed unitId as source and the pick row's unit as
                    // destination; equal units give factor 1.
                    decimal baseQty = Convert.ToDecimal(item["FActualQty"]) * GetUnitRate(ctx, Convert.ToInt64(item["FMATERIALID"]), unitId, Convert.ToInt64(item["FUNITID"]));
                    remainQty += baseQty;
                }
            }
            return remainQty;
        }

        /// <summary>
        /// 获取换算率
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lMATERIALID"></param>
        /// <param name="srcUnitId"></param>
        /// <param name="desUnitId"></param>
        /// <returns></returns>
        private decimal GetUnitRate(Context ctx, long lMATERIALID, long srcUnitId, long desUnitId)
        {
            // A zero unit id on either side returns factor 1 without a lookup, so the quantity
            // passes through unchanged.
            decimal rate = 1;
            if (desUnitId == 0 || srcUnitId == 0)
            {
                return rate;
            }
            if (desUnitId == srcUnitId)
            {
                rate = 1;
            }
            else
            {
                // Different, non-zero unit pairs get a material-specific factor from
                // SPPickMtrlServiceHelper.GetConvertTimes.
                rate = SPPickMtrlServiceHelper.GetConvertTimes(ctx, srcUnitId, desUnitId, lMATERIALID);
            }
            return rate;
        }
    }
}
