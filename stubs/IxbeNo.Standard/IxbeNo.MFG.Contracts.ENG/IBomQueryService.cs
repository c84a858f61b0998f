// Stand-in for the platform maker's standard modules: the manufacturing module's BOM queries.
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.MFG.Contracts.ENG
{
    public interface IBomQueryService
    {
        /// <summary>The co-product rows of the BOMs (ENG_BOM's FEntryBOMCOBY entry, its fields under
        /// their properties).</summary>
        List<DynamicObject> GetBomCobyData(Context ctx, List<long> bomIds);
    }
}
