// Stand-in for the platform maker's standard modules: the manufacturing module's access to the
// application server's services, as properties (the host's services; units by the base data module's).
using IxbeNo.BD.Contracts;
using Kingdee.BOS.Contracts;

namespace IxbeNo.MFG.App
{
    public static class AppServiceContext
    {
        public static IMetaDataService MetadataService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>(); }
        }

        public static IViewService ViewService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IViewService>(); }
        }

        public static ISaveService SaveService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<ISaveService>(); }
        }

        public static IDBService DBService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IDBService>(); }
        }

        /// <summary>Queries run as handed (the data service).</summary>
        public static IDBService DbUtils
        {
            get { return DBService; }
        }

        /// <summary>The base data module's unit conversion.</summary>
        public static IUnitConvertService BDService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IUnitConvertService>(); }
        }

        public static IQueryService QueryService
        {
            get { return Kingdee.BOS.App.ServiceHelper.GetService<IQueryService>(); }
        }

        /// <summary>The platform's bill services (bill type parameters).</summary>
        public static Kingdee.BOS.App.Core.BusinessDataService BusinessDataService
        {
            get { return new Kingdee.BOS.App.Core.BusinessDataService(); }
        }

        public static ENGService ENGService
        {
            get { return new ENGService(); }
        }

        /// <summary>The server's date (the host's time service).</summary>
        public static System.DateTime GetSysDate(Kingdee.BOS.Context ctx)
        {
            return GetService<ITimeService>().GetSystemDateTime(ctx).Date;
        }

        /// <summary>A service of the manufacturing module.</summary>
        public static T GetMFGService<T>()
        {
            return GetService<T>();
        }

        public static T GetService<T>()
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }
    }
}
