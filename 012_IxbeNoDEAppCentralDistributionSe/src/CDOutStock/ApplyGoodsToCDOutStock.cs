/*
 * Converts a store goods request bill into the distribution outbound bill. Selections that mix pay
 * states are refused, and for paid bills the output is split so each source bill number gets its
 * own target bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System.Linq;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock
{
    /// <summary>
    /// 【门店要货申请单下推配送出库单（销售出库单）单据转换插件】
    /// </summary>
    [Description("门店要货申请单下推配送出库单（销售出库单）单据转换插件")]
    public class ApplyGoodsToCDOutStock : Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.AbstractConvertPlugIn
    {
        /// <summary>
        /// 取的数据
        /// </summary>
        /// <param name="e"></param>
        public override void OnGetSourceData(GetSourceDataEventArgs e)
        {
            base.OnGetSourceData(e);
            if (e.SourceData == null || e.SourceData.Count == 0)
            {
                return;
            }
            // More than one pay-state group in the selection aborts the push.
            if (e.SourceData.ToLookup<DynamicObject, string>(p => p["FPAYSTATE"].ToString()).Count > 1)
            {
                throw new KDException("", "不能同时选择已支付和未支付状态的单据下推！");
            }
        }

        /// <summary>
        /// 重新分组后的处理（已支付状态的单据按单据编号分开生成单据）
        /// </summary>
        /// <param name="e"></param>
        public override void OnBeforeGroupBy(BeforeGroupByEventArgs e)
        {
            base.OnBeforeGroupBy(e);
            if (e.SourceData == null || e.SourceData.Count == 0)
            {
                return;
            }
            // Only the first row is checked. This relies on all rows sharing one pay state, which
            // OnGetSourceData enforces.
            if (e.SourceData.FirstOrDefault()["FPAYSTATE"].ToString() == "1")
            {
                if (e.GroupByMode == Kingdee.BOS.Core.Metadata.ConvertElement.GroupByMode.OnlyOutDataObject)
                {
                    // Example: an existing key K becomes "K,FBILLNO" and an empty key becomes
                    // "FBILLNO". Either way, rows with different bill numbers never share a target
                    // head.
                    e.HeadGroupKey = string.IsNullOrWhiteSpace(e.HeadGroupKey) ?
                        "FBILLNO" : string.Format("{0},FBILLNO", e.HeadGroupKey);
                }
            }
        }
    }
}
