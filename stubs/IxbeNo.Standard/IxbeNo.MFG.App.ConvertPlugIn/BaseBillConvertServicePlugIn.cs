// Stand-in for the maker's manufacturing module: the base of its bill conversion plug-ins. It keeps
// the rows selected (OnInSelectedRow: a conversion handed selected source rows is a push; the host
// only pushes), asks its plug-ins for the fields to read when the source query is built
// (OnQueryBuilderParemeter -> OnPrepareProperty) and gives them the selected keys, the source form and
// AND-joined SQL conditions, and runs the module's business services it is handed (the date calculation
// by work calendar) on the rows CanDoCustomBusinessService lets through; otherwise it adds nothing to the host's conversion events.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.Core.MFG;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using IxbeNo.Core.MFG.EntityHelper.ConvertStrategies;

namespace IxbeNo.MFG.App.ConvertPlugIn
{
    public class BaseBillConvertServicePlugIn : AbstractConvertPlugIn
    {
        private IEnumerable<ListSelectedRow> selectedRows;

        /// <summary>Whether the conversion pushes selected source rows.</summary>
        protected bool IsPush { get; private set; }

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            selectedRows = e.SelectedRows;
            IsPush = selectedRows != null && selectedRows.Any();
        }

        public override void OnQueryBuilderParemeter(QueryBuilderParemeterEventArgs e)
        {
            base.OnQueryBuilderParemeter(e);
            OnPrepareProperty(new ConvertContext { SelectedRows = selectedRows });
        }

        /// <summary>Adds the source fields the plug-in reads.</summary>
        protected virtual void OnPrepareProperty(ConvertContext e)
        {
        }

        /// <summary>The keys of the selected rows: their entry keys (true) when the rows are entries,
        /// else their bills' keys (false).</summary>
        protected bool GetSelectRowsKeyList(IEnumerable<ListSelectedRow> rows, out List<long> keys)
        {
            var list = (rows ?? Enumerable.Empty<ListSelectedRow>()).ToList();
            bool isEntry = list.Count > 0 && list.All(r => !string.IsNullOrWhiteSpace(r.EntryPrimaryKeyValue) && r.EntryPrimaryKeyValue != "0");
            keys = list.Select(r => long.Parse(isEntry ? r.EntryPrimaryKeyValue : r.PrimaryKeyValue)).Distinct().ToList();
            return isEntry;
        }

        /// <summary>The form the selected rows come from.</summary>
        protected string GetSourceBillType(IEnumerable<ListSelectedRow> rows)
        {
            var row = rows.FirstOrDefault(r => r != null && !string.IsNullOrWhiteSpace(r.FormID));
            return row == null ? null : row.FormID;
        }

        /// <summary>Whether the business service runs on the target entity (by default it does).</summary>
        protected virtual bool CanDoCustomBusinessService(PushBusinessServiceArgs e)
        {
            return true;
        }

        /// <summary>Runs the business services on the rows of the converted bills they set, where
        /// CanDoCustomBusinessService lets them.</summary>
        protected void DoCustomBusinessService(AfterConvertEventArgs e, List<FormBusinessService> services)
        {
            foreach (var service in services.OfType<DateCalcWithWorkCalService>())
            {
                foreach (ExtendedDataEntity row in e.Result.FindByEntityKey(service.EntityKey(e.TargetBusinessInfo)))
                {
                    var args = new PushBusinessServiceArgs { FormBusinessService = service, BusinessInfo = e.TargetBusinessInfo, DataEntity = row };
                    if (CanDoCustomBusinessService(args)) service.DoAction(Context, e.TargetBusinessInfo, row.DataEntity);
                }
            }
        }

        /// <summary>The two conditions joined by AND (either alone when the other is empty).</summary>
        protected string SqlAppendAnd(string sql, string andSql)
        {
            if (string.IsNullOrWhiteSpace(sql)) return andSql;
            if (string.IsNullOrWhiteSpace(andSql)) return sql;
            return string.Format("({0}) AND ({1})", sql, andSql);
        }
    }
}
