// Stand-in for the platform maker's standard modules: the manufacturing module's access to the
// application server's services, as properties.
using Kingdee.BOS.Contracts;

namespace IxbeNo.MFG.App
{
    public static class AppServiceContext
    {
        public static IMetaDataService MetadataService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>(); }
        }
    }
}
