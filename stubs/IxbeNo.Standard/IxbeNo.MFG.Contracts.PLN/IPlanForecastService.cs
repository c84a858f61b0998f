// Stand-in for the platform maker's standard modules: the planning module's forecast service.
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.MFG.Contracts.PLN
{
    public interface IPlanForecastService
    {
        /// <summary>The material's planning strategy (FPLANMODE: 0 make to order), null when it has none.</summary>
        DynamicObject GetMaterialPlanStratgy(Context ctx, long materialId);
    }
}
