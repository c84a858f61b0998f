/*
 * Runs the shared price recalculation for transfer-in bills, reading destination stock and lot,
 * the negotiated price and the FQty quantity. Bills whose IsGenForIOS flag is true are left out.
 * Audit uses the inbound MERGE and other operations the outbound one.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("分布式调入单：反写即时单价")]
    public class TransferinInStockCurrentStockPrice : AbstractCurrentStockPrice
    {
        public override void BeginOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }
        /// <summary>
        /// 反写即时单价
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.EndOperationTransactionArgs e)
        {
            // Compares the flag's string form with "False", which is how a false Boolean prints.
            // If no bill passes, the empty array yields no groups and the MERGE changes no row.
            var drawDataEntitys = e.DataEntitys.ToList().FindAll(entity=>entity["IsGenForIOS"].ToString()=="False").ToArray(); 
            if(drawDataEntitys!=null)
                base.DoOperationTransaction(drawDataEntitys, "StockOrgId_ID", "OwnerId", "STK_STKTRANSFERINENTRY", "MaterialID", "UnitID", "NegotiatePrice", "FQty", "BaseUnitID", "DestStockId", "DestLot");
        }
        protected override List<string> AppendProperty
        {
            get
            {
                // FIsGenForIOS is requested so that the filter in EndOperationTransaction can read
                // it.
                return new List<string>()
            {
                                  "FDestLot",
                "FMaterialID",
                "FStockOrgId",
                "FOwnerId",
                "FDestStockID",
                "FBaseUnitID",
                "FDestLot",
                "FUnitID",
                "FQty",
                "FNegotiatePrice",
                  "FIsGenForIOS"
            };
            }
        }
    }
}
