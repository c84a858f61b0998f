// Stand-in for the host platform: the context of a web API call, holding the caller's session.
namespace Kingdee.BOS.ServiceFacade.KDServiceFx
{
    public class KDServiceContext
    {
        public KDServiceContext(Context appContext)
        {
            Session = new KDServiceSession { AppContext = appContext };
        }

        public KDServiceSession Session { get; private set; }
    }

    /// <summary>The signed-in session of a web API call; AppContext is its Context.</summary>
    public class KDServiceSession
    {
        public Context AppContext { get; set; }
    }
}
