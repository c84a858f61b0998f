// Stand-in for the platform maker's standard modules: the base data module's service factory; its
// services are the stand-in classes the host's service helper finds.
namespace IxbeNo.BD.Contracts
{
    public static class ServiceFactory
    {
        public static T GetService<T>(Kingdee.BOS.Context ctx)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }

        /// <summary>The service in this process.</summary>
        public static T GetLocalService<T>()
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }
    }
}
