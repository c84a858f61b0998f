/*
 * Restricts the warehouses offered on a transfer-in bill row by stock property, depending on the
 * warehouse already chosen on the other side of the same row.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class StockTransferInDEEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Returns true only when a non-empty filter was produced. A blank fieldKey returns false
        /// with an empty filter.
        /// </summary>
        private bool GetStockFieldFilter(string fieldKey, out string filter, int row)
        {
            filter = "";
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }

            // 内部往来业务存在进销与非进销跨组织方式
            if (this.Model.GetValue("FTransferBizType").ToString() == "InnerOrgTransfer"
                && this.Model.GetValue("FOwnerTypeIdHead").ToString() == "BD_OwnerOrg")
            {
                switch (fieldKey.ToUpperInvariant())
                {
                    case "FSRCSTOCKID":
                        var kongguan = string.Empty;
                        // 调出仓库非空
                        var objDestStock = this.Model.GetValue("FDestStockID", row) as DynamicObject;
                        // A missing opposite warehouse gives an empty string, and an empty string
                        // leaves no filter, so every warehouse stays selectable.
                        var res = objDestStock == null ? string.Empty : Convert.ToString(objDestStock["StockProperty"]);
                        switch (res)
                        {
                            // An empty property gives no filter. Property '5' limits the choice to
                            // '5', and any other value excludes '5', so both warehouses end up on
                            // the same side.
                            case "":
                                break;
                            case "5":
                                filter = string.Format(" FSTOCKPROPERTY='5' "); //小吃仓
                                break;
                            default:
                                filter = string.Format(" FSTOCKPROPERTY<>'5' "); //非小吃仓
                                break;
                        }
                        break;
                    case "FDESTSTOCKID":
                        var kommguan = string.Empty;
                        // 调入仓库非空
                        var objSrcStock= this.Model.GetValue("FSrcStockID", row) as DynamicObject;
                        var reres = objSrcStock == null ? string.Empty : Convert.ToString(objSrcStock["StockProperty"]);
                        switch (reres)
                        {
                            case "":
                                break;
                            case "5":
                                filter = string.Format(" FSTOCKPROPERTY='5' "); //小吃仓
                                break;
                            default:
                                filter = string.Format(" FSTOCKPROPERTY<>'5' "); //非小吃仓                                
                                break;
                        }
                        break;
                }
            }
            else
            {
                // The field key is not checked here, so any non-blank key gets the exclusion.
                filter = string.Format(" FSTOCKPROPERTY<>'5' "); //非小吃仓
            }

            return !string.IsNullOrWhiteSpace(filter);
        }
    }
}
