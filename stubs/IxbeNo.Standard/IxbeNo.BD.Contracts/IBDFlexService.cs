// Stand-in for the platform maker's standard modules: the base data module's flex service (the
// values of auxiliary properties and stock locations as a work table).
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.BD.Contracts
{
    public interface IBDFlexService
    {
        string CreateAuxPropData(Context ctx, Dictionary<long, DynamicObject> flexDatas, IList<long> flexIds, string keyField, int flexType);
    }
}
