// Stand-in for the host platform: the client side's helper for user parameters (the platform's own
// spelling), through the user parameter service.
using System;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.ServiceHelper
{
    public static class UserParamterServiceHelper
    {
        public static string Load(Context ctx, string parameterKey, long userId, string defaultValue)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<IUserParameterService>().Load(ctx, parameterKey, userId, defaultValue);
        }

        public static void Save(Context ctx, string parameterKey, long userId, string value)
        {
            Kingdee.BOS.App.ServiceHelper.GetService<IUserParameterService>().Save(ctx, parameterKey, userId, value);
        }

        /// <summary>Saves the value; the description and the flag the caller passes are not kept.</summary>
        public static void Save(Context ctx, string parameterKey, long userId, string value, string description, bool isShared)
        {
            Kingdee.BOS.App.ServiceHelper.GetService<IUserParameterService>().Save(ctx, parameterKey, userId, value);
        }
    }
}
