/*
 * When price lists are audited, sets FPRICELISTID to 0 in T_BD_SUPPLIERBUSINESS for the supplier
 * of each bill, running one UPDATE per bill after the base handler.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.PurchasePriceList
{
    [Description( "耀华个性化插件，采购价目表服务器端插件——审核" )]
    public class Audit_YH : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys( PreparePropertysEventArgs e )
        {
            // SupplierID is loaded so that its id can be read below as SupplierID_Id.
            e.FieldKeys.Add( "SupplierID" );
            base.OnPreparePropertys( e );
        }

        public override void EndOperationTransaction( EndOperationTransactionArgs e )
        {
            base.EndOperationTransaction( e );

            long supplierId = 0;
            // Every audited bill's supplier in the batch is processed.
            foreach( DynamicObject currentObject in e.DataEntitys )
            {
                supplierId = Convert.ToInt64( currentObject["SupplierID_Id"] );
                // A bill with no supplier reads as 0 and is skipped; a supplier shared by several
                // bills is updated once per bill.
                if( supplierId > 0 )
                {
                    string strSql = string.Format( "UPDATE T_BD_SUPPLIERBUSINESS SET FPRICELISTID = 0 WHERE FSupplierid = {0};", supplierId );
                    DBUtils.Execute( this.Context, strSql );
                }
            }
        }
    }
}
