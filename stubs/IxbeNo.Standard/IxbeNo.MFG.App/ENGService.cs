// Stand-in for the platform maker's standard modules: the engineering (BOM) module's services.
using IxbeNo.MFG.Contracts.ENG;

namespace IxbeNo.MFG.App
{
    public class ENGService
    {
        public IBomQueryService BomQueryService
        {
            get { return AppServiceContext.GetService<IBomQueryService>(); }
        }
    }
}
