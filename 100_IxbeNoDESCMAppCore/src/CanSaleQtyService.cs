/*
 * Checks requested goods quantities against sellable stock for a mobile client and returns the
 * outcome wrapped as a JSON success or error. ExecuteService passes the deserialized query
 * straight to the stock helper. CheckIsEnough goes in three steps. First it converts each
 * requested line into its stock unit and adds up the quantities per goods ID. Then it builds one
 * stock query per distinct delivery organization. Finally it compares each total against the
 * sellable quantity that comes back.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.SCM.App.Core.Common;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    public class CanSaleQtyService
    {
        /// <summary>
        /// 获取商品可售库存
        /// </summary>
        /// <param name="parameter">商品ID，类型为long[]；商品所属配送组织id，类型为long[]</param>
        /// <param name="ctx"></param>
        /// <returns>商品ID，类型为long；商品编码，类型为string；配送组织Id，类型为long；可售数量，类型为decimal</returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            var entities = KDObjectConverter.DeserializeObject<List<SalesvoluInventoryEntity>>(parameter);
            var result = UnitsApplyGoodsServiceHelper.SalesvoluInventory(ctx, entities);
            // A null result from the helper becomes an empty list, so the wrapped response always
            // carries a list.
            result = result == null ? new List<ReturnSalesvoEntity>() : result;
            return MobileCommonService.WrapSuccess(result);
        }

        /// <summary>
        /// 检查库存是否够用
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject CheckIsEnough(string parameter, Context ctx)
        {
            var entities = KDObjectConverter.DeserializeObject<List<CheckIsEnoughArg>>(parameter);
            var mats = new List<MaterialQtyInfo>();
            var failed = new List<MaterialQtyInfo>();
            foreach (var arg in entities)
            {
                // The requested quantity is converted into the stock unit. A negative result is
                // treated as a failed unit conversion, as the error message below reports.
                var qty = Common.BaseFunc.UnitConvertQty(ctx, arg.FMasterId, arg.FUnitId, arg.FReqQty, arg.FStoreUnitId);
                if (qty < 0)
                {
                    failed.Add(new MaterialQtyInfo { FName = arg.FName });
                    continue;
                }

                // Lines are merged by FMasterId alone. The first line's name and organization are
                // kept, and later lines for the same goods only add to FReqQty, even if their
                // organization differs.
                var matQtyInfo = mats.FirstOrDefault(qtyInfo => qtyInfo.FMasterId == arg.FMasterId);
                if (matQtyInfo == null)
                {
                    var info = new MaterialQtyInfo();
                    info.FMasterId = arg.FMasterId;
                    info.FName = arg.FName;
                    info.FCDOrgId = arg.FCDOrgId;
                    info.FReqQty = qty;
                    mats.Add(info);
                }
                else
                {
                    matQtyInfo.FReqQty += qty;
                }
            }

            // Unit conversion failures return early, before any stock query runs. The error lists
            // every failed name.
            if (failed.Count > 0)
            {
                var msg = "以下商品的单位与库存单位不存在换算关系：" + string.Join("、", failed.Select(mat => mat.FName));
                return MobileCommonService.WrapError(msg, 1);
            }

            // One query entity is built per distinct delivery organization. Its FMasterIds holds
            // every requested goods ID for that organization, including repeats.
            var param = entities.Select(mat => mat.FCDOrgId).Distinct()
                .Select(orgId => new SalesvoluInventoryEntity { FDeliveryOrgId = orgId }).ToList();
            foreach (var entity in param)
            {
                entity.FMasterIds = entities.FindAll(mat => mat.FCDOrgId == entity.FDeliveryOrgId)
                    .Select(mat => mat.FMasterId).ToArray();
            }

            var result = UnitsApplyGoodsServiceHelper.SalesvoluInventory(ctx, param);
            if (result == null)
            {
                result = new List<ReturnSalesvoEntity>();
            }

            foreach (var returnSale in result)
            {
                // Results are matched by goods ID only. If the same ID comes back more than once,
                // the last FCanSale read is the one kept.
                var matQtyInfo = mats.FirstOrDefault(qtyInfo => qtyInfo.FMasterId == returnSale.FMasterId);
                if (matQtyInfo != null)
                {
                    matQtyInfo.FCanSaleQty = returnSale.FCanSale;
                }
            }

            foreach (var mat in mats)
            {
                // Organization 0 skips the check. Goods with no returned row keep FCanSaleQty at
                // 0, so any positive request fails. For example, lines of 2 and 3 for one item
                // give a total of 5; against a sellable 4, the item is listed as short.
                if (mat.FCDOrgId != 0 && mat.FReqQty > mat.FCanSaleQty)
                {
                    failed.Add(mat);
                }
            }

            if (failed.Count > 0)
            {
                var msg = "以下商品的库存不足：" + string.Join("、", failed.Select(mat => mat.FName));
                return MobileCommonService.WrapError(msg, 1);
            }

            // When every item has enough stock, the response is a success with null data.
            return MobileCommonService.WrapSuccess(null);
        }
    }

    internal class CheckIsEnoughArg
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public long FMasterId { get; set; }

        /// <summary>
        /// 商品代码
        /// </summary>
        public string FName { get; set; }

        /// <summary>
        /// 配送组织ID
        /// </summary>
        public long FCDOrgId { get; set; }

        /// <summary>
        /// 商品单位ID
        /// </summary>
        public long FUnitId { get; set; }

        /// <summary>
        /// 库存单位ID
        /// </summary>
        public long FStoreUnitId { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal FReqQty { get; set; }
    }

    internal class MaterialQtyInfo
    {
        /// <summary>
        /// 商品内码
        /// </summary>
        public long FMasterId { get; set; }

        /// <summary>
        /// 商品代码
        /// </summary>
        public string FName { get; set; }

        /// <summary>
        /// 配送组织ID
        /// </summary>
        public long FCDOrgId { get; set; }

        /// <summary>
        /// 申请量
        /// </summary>
        public decimal FReqQty { get; set; }

        /// <summary>
        /// 可售库存
        /// </summary>
        public decimal FCanSaleQty { get; set; }
    }
}
