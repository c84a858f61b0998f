/*
 * Replaces the selected-row SQL with a filter on the selected rows' primary keys; for example,
 * keys 5 and 8 give " FId IN (5,8)".
 */
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using System.Linq;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    public class PurchaseRequisitionMergeService : AbstractConvertPlugIn
    {
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);

            string rowKeys = string.Join(",", e.SelectedRows.Select(t => t.PrimaryKeyValue));
            string filterSql = string.Format(" FId IN ({0})", rowKeys);
            // Overwrites any SQL already on the event rather than appending to it.
            e.InSelectedRowsSQL = filterSql;
        }
    }
}
