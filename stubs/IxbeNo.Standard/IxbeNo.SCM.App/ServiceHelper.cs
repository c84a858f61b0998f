// Stand-in for the platform maker's standard modules: the supply chain application's service
// access: platform services, as Kingdee.BOS.App.ServiceHelper serves them.
using System;

namespace IxbeNo.SCM.App
{
    public static class ServiceHelper
    {
        public static T GetService<T>()
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<T>();
        }
    }
}
