/*
 * Releases the pushed delivery-fee mark on upstream store goods-request bills once this
 * operation's transaction on goods-request summary bills ends. EndOperationTransaction keeps bills
 * whose status is "A" and whose FOUTSTOCKFEE is positive. GetLinkInfo expands them into one
 * LinkInfo per distinct linked source bill. The ids of sources from T_SCMS_ApplyGoolsEntry drive a
 * direct SQL update that sets FPushOutStockFee back to 0, reversing the value the save plug-in
 * writes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.TALNOVEL;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoodsSum
{
    /// <summary>
    /// 删除插件
    /// </summary>
    [Description("门店要货申请汇总单删除插件")]
    public class DeleteForOutStockFee : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // Loads the fee field that the filter in EndOperationTransaction reads.
            e.FieldKeys.Add("FOutStockFee");
        }

        /// <summary>
        /// 方法重写，根据不同业务需求进行差异化处理。
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            //获取有效的单据
            List<DynamicObject> validDataEntities
             = e.DataEntitys.Where(p => p["DocumentStatus"].ToString() == "A" && Convert.ToDecimal(p["FOUTSTOCKFEE"]) > 0).ToList();
            // There is nothing to update when no bill is in status A with a positive fee.
            if (validDataEntities.Count == 0)
            {
                return;
            }
            //获取上游的源单
            List<LinkInfo> linkInfos = GetLinkInfo(validDataEntities);
            //获取上游订货单的门店要货申请单id
            List<long> applyIds = linkInfos.Where(s => s.STableName == "T_SCMS_ApplyGoolsEntry").Select(p => p.SBillId).Distinct().ToList();
            if (applyIds.Count > 0)
            {
                // Only sources that were pushed (FPushOutStockFee > 0) and still carry a fee are
                // reset; the ids are longs joined into the IN list.
                string sql = string.Format(
                @"UPDATE T_SCMS_ApplyGools 
                SET FPushOutStockFee = 0
                WHERE FOUTSTOCKFEE > 0 AND FPushOutStockFee > 0 AND FID in ({0}); ",
                string.Join(",", applyIds));
                DBUtils.Execute(this.Context, sql);
            }

        }


        /// <summary>
        /// Loads full DE_SCMH_ApplyGoodsSum bills by id through the view service, and returns null
        /// instead of an empty array when nothing matches.
        /// </summary>
        private DynamicObject[] GetApplyGoolsSum(Context ctx, List<long> ids)
        {
            var vs = Kingdee.BOS.Contracts.ServiceFactory.GetViewService(ctx);
            Kingdee.BOS.Core.Metadata.OQLFilter oqlFilter = new Kingdee.BOS.Core.Metadata.OQLFilter();
            oqlFilter.Add(new Kingdee.BOS.Core.Metadata.OQLFilterHeadEntityItem
            {
                EntityKey = "FBillHead",
                FilterString = string.Format(" FID in ({0}) ", string.Join(",", ids))
            });
            var DataSources = vs.Load(ctx, "DE_SCMH_ApplyGoodsSum", null, oqlFilter);
            if (DataSources == null || DataSources.Length == 0)
            {
                return null;
            }
            return DataSources;

        }

        /// <summary>
        /// For each bill, collects the distinct SBillId values across all entry links and emits one
        /// LinkInfo (bill id, bill number, source id, source table) for each of them.
        /// </summary>
        public List<LinkInfo> GetLinkInfo(List<DynamicObject> validDataEntities)
        {
            List<LinkInfo> linkInfo = new List<LinkInfo>();

            validDataEntities.ForEach(dataEntry =>
            {
                string sourceTable = string.Empty;
                List<long> sourceIDList = new List<long>();
                DynamicObjectCollection entrys = dataEntry["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject entry in entrys)
                {
                    DynamicObjectCollection linkList = entry["FEntity_Link"] as DynamicObjectCollection;
                    foreach (DynamicObject link in linkList)
                    {
                        // Only the first link's table name is kept, so every LinkInfo of a bill
                        // carries that table. Example: links to sources 101, 101 and 102 give two
                        // LinkInfo rows, one for 101 and one for 102.
                        if (sourceTable == string.Empty)
                        {
                            sourceTable = link.GetDynamicValue<string>("STableName");
                        }
                        long itemId = link.GetDynamicValue<long>("SBillId");
                        if (!sourceIDList.Contains(itemId))
                        {
                            sourceIDList.Add(itemId);
                        }
                    }
                }
                sourceIDList.ForEach(p =>
                {
                    linkInfo.Add(new LinkInfo(Convert.ToInt64(dataEntry["Id"]), dataEntry["BillNo"].ToString(), p, sourceTable));
                });
            });

            return linkInfo;
        }
    }
}
