// Stand-in for the platform maker's standard modules: the base data module's common service. A
// report's rows are kept to the base data the user may see: for each work table of ids the host
// made (BaseDataTempTable), " AND column IN (its ids)" on the report query's column of that base
// data (stock TBS, material TM, stock status TBSS, BOM TBM, supplier and customer owners); the
// report's rule configuration (configTable) is not read: every table given applies.
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Permission.Objects;

namespace IxbeNo.BD.Contracts
{
    public class BDCommonService : IBDCommonService
    {
        private static readonly Dictionary<string, string> Columns = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "BD_STOCK", "TBS.FStockId" }, { "BD_MATERIAL", "TM.FMATERIALID" }, { "BD_StockStatus", "TBSS.FStockStatusId" },
            { "ENG_BOM", "TBM.FID" }, { "BD_Supplier", "TOSU.FSupplierId" }, { "BD_Customer", "TOCU.FCUSTID" },
        };

        public string GetBaseDataIsolationSql(Context ctx, string configTable, string formId, List<BaseDataTempTable> baseDataTempTables)
        {
            var sql = new StringBuilder();
            foreach (BaseDataTempTable table in baseDataTempTables ?? new List<BaseDataTempTable>())
            {
                string column;
                if (Columns.TryGetValue(table.BaseDataFormId ?? string.Empty, out column))
                {
                    sql.AppendFormat(" AND {0} IN (SELECT FID FROM {1}) ", column, table.TempTable);
                }
            }
            return sql.ToString();
        }
    }
}
