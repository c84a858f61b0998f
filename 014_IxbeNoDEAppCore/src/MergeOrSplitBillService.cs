/*
 * Offers merge and split for three document forms by pairing the shared MergeOrSplitBill flow with
 * a renumbering callback for each form. Each public MergeOrSplitBill method passes its arguments
 * on unchanged together with its matching Resort method. That Resort method calls
 * ResortBillEntryRow with a fixed form id and entry property name, and the flow invokes it only on
 * the split path.
 */
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core
{
    public class MergeOrSplitBillService : MergeOrSplitBillBase, IMergeOrSplitBillService
    {
        public DynamicObject[] ReturnGoodsMergeOrSplitBill(Kingdee.BOS.Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "")
        {
            // Pairs the flow with ResortReturnGoodsBillEntryRows, which renumbers the ReqEntry
            // collection of form DE_SCMS_ReturnGoods.
            return MergeOrSplitBill(ctx, rule, bsInfo, selectRows, OpType, tableName, primaryKey, this.ResortReturnGoodsBillEntryRows);
        }

        public DynamicObject[] ResortReturnGoodsBillEntryRows(Kingdee.BOS.Context ctx, string[] primaryKeyValues)
        {
            return this.ResortBillEntryRow(ctx, "DE_SCMS_ReturnGoods", "ReqEntry", primaryKeyValues);
        }



        public DynamicObject[] AskGoodsMergeOrSplitBill(Kingdee.BOS.Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey="")
        {
            // Uses the callback for form DE_SCMS_ApplyGools, whose entries are renumbered under
            // FEntity.
            return this.MergeOrSplitBill(ctx, rule, bsInfo, selectRows, OpType, tableName, primaryKey, this.ResortAskGoodsBillEntryRows);
        }

        public DynamicObject[] ResortAskGoodsBillEntryRows(Kingdee.BOS.Context ctx, string[] primaryKeyValues)
        {
            // This form and DE_SCMH_ApplyGoodsSum both keep their entries under FEntity, so only
            // the form id tells the two callbacks apart.
            return this.ResortBillEntryRow(ctx, "DE_SCMS_ApplyGools", "FEntity", primaryKeyValues);
        }

        public DynamicObject[] AskGoodsSumMergeOrSplitBill(Kingdee.BOS.Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "")
        {
            // Same flow as the two methods above, with the renumbering callback for form
            // DE_SCMH_ApplyGoodsSum.
            return this.MergeOrSplitBill(ctx, rule, bsInfo, selectRows, OpType, tableName, primaryKey, this.ResortAskGoodsSumBillEntryRows);

        }
        public DynamicObject[] ResortAskGoodsSumBillEntryRows(Kingdee.BOS.Context ctx, string[] primaryKeyValues)
        {
            return this.ResortBillEntryRow(ctx, "DE_SCMH_ApplyGoodsSum", "FEntity", primaryKeyValues);
        }
    }
}
