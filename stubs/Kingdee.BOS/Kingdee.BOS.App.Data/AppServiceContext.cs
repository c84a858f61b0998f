// Stand-in for the host platform: the services of the application server, as properties.
using System;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.App.Data
{
    public static class AppServiceContext
    {
        public static IDBService DBService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IDBService>(); }
        }

        public static IMetaDataService MetadataService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>(); }
        }
    }
}
