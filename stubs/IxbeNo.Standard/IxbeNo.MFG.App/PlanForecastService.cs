// Stand-in for the platform maker's standard modules: the planning module's forecast service: a
// material's planning strategy is its row of T_BD_MATERIALPLAN (FMATERIALID, FPLANMODE).
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.MFG.Contracts.PLN;

namespace IxbeNo.MFG.App
{
    public class PlanForecastService : IPlanForecastService
    {
        public DynamicObject GetMaterialPlanStratgy(Context ctx, long materialId)
        {
            return DBUtils.ExecuteDynamicObject(ctx, "SELECT FPLANMODE FROM T_BD_MATERIALPLAN WHERE FMATERIALID = @m", null, null,
                System.Data.CommandType.Text, new SqlParam("@m", KDDbType.Int64, materialId)).FirstOrDefault();
        }
    }
}
