/*
 * Marks materials as put on or taken off the rack for a set of organizations. PutOn and PutOff
 * check that both id lists are non-empty, then write status "A" or "B" through one shared routine.
 * That routine splits the organizations into slices so that each load covers about 20000
 * material/organization pairs. It loads the matching material copies through the business data
 * service, sets the first "DEBD_MaterialDining" row's RackStatus, and saves each slice before
 * moving on.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 商品上下架提供Service，可直接new使用
    /// </summary>
    public class MaterialRackService : Contracts.IMaterialRackService
    {
        /// <summary>
        /// 一次处理SQL的数量
        /// </summary>
        private const int BatchNumMax = 20000;

        /// <summary>
        /// 商品上架
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialIds"></param>
        /// <param name="orgIds"></param>
        public void PutOn(Context ctx, List<int> materialIds, List<int> orgIds)
        {
            if (materialIds == null || materialIds.Count == 0)
            {
                throw new ArgumentException("materialIds is null or empty");
            }

            if (orgIds == null || orgIds.Count == 0)
            {
                throw new ArgumentException("orgIds. is null or empty");
            }

            // Input checks come first so that the batch arithmetic below never divides by zero.
            SetMaterialPackStatus(ctx, "A", materialIds, orgIds);
        }

        /// <summary>
        /// 商品下架
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialIds"></param>
        /// <param name="orgIds"></param>
        public void PutOff(Context ctx, List<int> materialIds, List<int> orgIds)
        {
            if (materialIds == null || materialIds.Count == 0)
            {
                throw new ArgumentException("materialIds is null or empty");
            }

            if (orgIds == null || orgIds.Count == 0)
            {
                throw new ArgumentException("orgIds is null or empty");
            }

            SetMaterialPackStatus(ctx, "B", materialIds, orgIds);
        }

        private void SetMaterialPackStatus(Context ctx, string packStatus, List<int> materialIds, List<int> orgIds)
        {
            //计算单次更新组织数量，尽可能保证单次SQL数量处理数量不超过指定值
            var materialNum = materialIds.Count;
            // Only the organization list is split. The material count is fixed, so a slice of one
            // organization still carries every material. For example, 30000 materials × 2
            // organizations gives 3 batches and 1 organization per slice, which is 30000 pairs per
            // load.
            var orgNum = orgIds.Count;
            var totalMaterialOrg = materialNum * orgNum;
            var batchNum = totalMaterialOrg / BatchNumMax + (totalMaterialOrg % BatchNumMax > 0 ? 1 : 0);
            // For example, 5000 materials × 9 organizations = 45000 pairs, which gives batchNum 3
            // and batchOrgNum 3, so each load holds 15000 pairs.
            var batchOrgNum = orgNum / batchNum + (orgNum % batchNum > 0 ? 1 : 0);

            // The metadata is loaded once and reused for every slice.
            FormMetadata mobileSitingMetadata = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(ctx, "BD_MATERIAL") as FormMetadata;

            int orgCounter = 0;
            while (orgCounter < orgNum)
            {
                // The last slice may be shorter than batchOrgNum.
                var limitOrgList = orgIds.Skip(orgCounter).Take(batchOrgNum).ToList();
                OQLFilter oqlFilter = new OQLFilter();
                // The filter matches FMASTERID, so materialIds are master ids and every
                // organization copy of them in the slice is loaded.
                oqlFilter.Add(new OQLFilterHeadEntityItem()
                {
                    EntityKey = "FBillHead",
                    FilterString = $@"FMASTERID in ({string.Join(",", materialIds)}) and FUSEORGID in ({string.Join(",", limitOrgList)}) "
                });
                var materialPriceList = new List<SelectorItemInfo>();
                // Only FRackStatus is requested, so the load does not fetch whole material
                // records.
                materialPriceList.Add(new SelectorItemInfo("FRackStatus"));
                DynamicObject[] objs = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(ctx, mobileSitingMetadata.BusinessInfo, materialPriceList, oqlFilter);

                //批量更新商品上下架
                foreach (var obj in objs)
                {
                    ((obj["DEBD_MaterialDining"] as DynamicObjectCollection)[0])["RackStatus"] = packStatus;
                }
                // Each slice is saved separately, so slices saved earlier stay saved if a later
                // one fails.
                Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Save(ctx, objs);

                orgCounter += batchOrgNum;
            }
        }
    }
}
