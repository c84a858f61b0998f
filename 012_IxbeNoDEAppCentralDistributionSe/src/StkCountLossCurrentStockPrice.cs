/*
 * Lets count-loss bills feed their reference price into the current-stock price write-back handled
 * by the base class. AppendProperty lists the extra fields to load. EndOperationTransaction passes
 * the base routine the bills' property names for organisation, owner, entry, material, unit,
 * price, loss quantity, base unit, stock and lot. SQLFormat picks the query text by operation.
 */
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.SCM.Common.BusinessEntity;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 盘亏单：反写中心，即时库存的单价
    /// </summary>
    [Description("盘亏单：反写即时单价")]
    public class StkCountLossCurrentStockPrice : AbstractCurrentStockPrice
    {
        /// <summary>
        /// 盘亏单：追加加载的字段
        /// </summary>
        protected override List<string> AppendProperty
        {
            get
            {
                return new List<string>() {
                    "FMaterialID",
                    "FLot",
                    "FStockOrgId",
                    "FOwnerId",
                    "FStockID",
                    "FBaseUnitID",
                    "FLot",
                    "FUnitID",
                    "FLossQty",
                    "FReferencePrice"
                };
            }
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            DynamicObject[] DataEntitys = e.DataEntitys;
            string orgNumber = "StockOrgId_ID";
            string lossQty = "LossQty";
            // The names here are entity property names such as LossQty, not the F-prefixed field
            // keys loaded through AppendProperty.
            base.DoOperationTransaction(DataEntitys, orgNumber, "OwnerId", "BillEntry", "MaterialID", "UnitID", "ReferencePrice", lossQty, "BaseUnitID", "StockID", "Lot");
        }

        /// <summary>
        /// 格式化SQL(获得中心，即时库存最新数据）
        /// </summary>
        protected override string SQLFormat
        {
            get
            {
                // An Audit operation selects OutSQLFORMAT; any other operation selects
                // InSQLFORMAT.
                return this.FormOperation.Operation=="Audit"? OutSQLFORMAT: InSQLFORMAT;
            }
        }

    }
}
