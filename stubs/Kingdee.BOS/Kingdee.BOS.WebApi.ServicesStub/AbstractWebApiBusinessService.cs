// Stand-in for the host platform: the base of a custom web API service; the host news it with the call's context.
using Kingdee.BOS.ServiceFacade.KDServiceFx;

namespace Kingdee.BOS.WebApi.ServicesStub
{
    public abstract class AbstractWebApiBusinessService
    {
        protected AbstractWebApiBusinessService(KDServiceContext context)
        {
            KDContext = context;
        }

        public KDServiceContext KDContext { get; private set; }
    }
}
