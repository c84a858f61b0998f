// Stand-in for the platform maker's standard modules: the base data module's flex service. The flex
// value rows of the given ids (auxiliary properties, flexType 1: T_BD_FLEXSITEMDETAILV; stock
// locations, 0: T_BAS_FLEXVALUESDETAIL) are copied into a new work table, a column per flex field,
// keyed by keyField; its name is returned (empty when no ids are given). The loaded objects a caller
// keeps (flexDatas) are not needed: the rows are read from their table.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.BD.Contracts
{
    public class BDFlexService : IBDFlexService
    {
        public string CreateAuxPropData(Context ctx, Dictionary<long, DynamicObject> flexDatas, IList<long> flexIds, string keyField, int flexType)
        {
            if (flexIds == null || flexIds.Count == 0) return string.Empty;
            string table = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>().CreateTemporaryTableName(ctx);
            long[] ids = flexIds.Distinct().ToArray();
            DBUtils.Execute(ctx, string.Format("CREATE TABLE {0} AS SELECT D.FID AS {1}, D.* FROM {2} D WHERE D.FID IN ({3})",
                table, keyField, flexType == 1 ? "T_BD_FLEXSITEMDETAILV" : "T_BAS_FLEXVALUESDETAIL", string.Join(",", ids.Select((id, i) => "@id" + i))),
                ids.Select((id, i) => new SqlParam("@id" + i, KDDbType.Int64, id)).ToList());
            return table;
        }
    }
}
