/*
 * Conversion plugin that rebuilds each target bill's settlement entries from its refund-source
 * entries once links are created. Source rows are grouped by settlement type, and each group
 * becomes one settlement row holding its summed real refund amount. The grand total is then
 * written to two header fields. A bill whose source refund total is zero or less stops the
 * conversion with a KDException.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.SquareUpPinCard
{
    /// <summary>
    /// 清帐销卡—退款收款单下游单据转换
    /// </summary>
    [Description(" 清帐销卡—退款收款单")]
    public class SquareUpPinCardToRefundConvert : AbstractDECommonConvert
    {
        /// <summary>
        /// Target entry that this plugin rebuilds, one row per settlement type.
        /// </summary>
        protected const string REFUNDBILLENTRY       = "REFUNDBILLENTRY";     // 结算信息
        /// <summary>
        /// Source entry read for refund amounts and settlement types.
        /// </summary>
        protected const string REFUNDBILLSRCENTRY    = "REFUNDBILLSRCENTRY";  // 退款信息
        
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            var exts = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            // The model proxy is pointed at each target bill below, so CreateNewEntryRow adds rows
            // to that bill.
            var modelP   = GetModelProxy(e);
            foreach (var ext in exts)//目标单据
            {
                modelP.DataObject = ext.DataEntity;
                //本单清除明细
                DynamicObjectCollection localRows = ext.DataEntity[REFUNDBILLENTRY] as DynamicObjectCollection;
                // Existing settlement rows are cleared so that positions 0 onward match the groups
                // created below.
                if (localRows != null && localRows.Count > 0)
                {
                    localRows.Clear();
                }
                int index = 0;
                //源单汇总(退款金额按照结算方式进行分组汇总)
                DynamicObjectCollection GroupRows = ext.DataEntity[REFUNDBILLSRCENTRY] as DynamicObjectCollection;
                // The whole conversion stops when the total is not above zero, e.g. refunds of 50
                // and -50 sum to 0 and throw.
                decimal sumAmount = GroupRows.Sum(c => Convert.ToDecimal(c["REALREFUNDAMOUNT"]));
                if (sumAmount <= 0)
                {
                    throw new KDException("", ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要大于0！", "016025000000422", SubSystemType.CRMS));
                }
                // Distinct keeps the first source row of each settlement type; that row only
                // supplies the type id and type object for the new row.
                var groupAssets = GroupRows.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));

                decimal totalDeliverAmount = 0;
                foreach (var asset in groupAssets) // 按照结算方式分组
                {
                    // A new row is added at position index in the entry named REFUNDBILLENTRY
                    // (matched ignoring case), then filled through localRows[index] from the same
                    // collection.
                    modelP.CreateNewEntryRow(e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(REFUNDBILLENTRY, StringComparison.OrdinalIgnoreCase)), index);
                    // Example: source rows of cash 30, card 20 and cash 10 give a cash row of 40
                    // and a card row of 20, for a total of 60.
                    var refundAmount = GroupRows.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == asset["SRCSETTLETYPEID_ID"].ToString())
                            .Sum(d=> Convert.ToDecimal(d["REALREFUNDAMOUNT"]));
                    localRows[index]["SETTLETYPEID_ID"] = asset["SRCSETTLETYPEID_ID"];
                    localRows[index]["SETTLETYPEID"] = asset["SRCSETTLETYPEID"];
                    // The requested and real refund amounts both get the group sum.
                    localRows[index]["REFUNDAMOUNTFOR"] = refundAmount;
                    localRows[index]["REALREFUNDAMOUNTFOR"] = refundAmount;
                    totalDeliverAmount = totalDeliverAmount + refundAmount;
                    index++;
                }
                // The header totals equal the sum of the group rows, and so also equal sumAmount
                // checked above.
                modelP.DataObject["REFUNDTOTALAMOUNTFOR"] = totalDeliverAmount;
                modelP.DataObject["REALREFUNDAMOUNTFOR"] = totalDeliverAmount;

            }
        }
    }

}
