// Stand-in for the host platform: sets the running thread's language (its UI culture) to the user's, as a
// task on another thread needs for the texts it loads.
using System.Threading;

namespace Kingdee.BOS.Util
{
    public static class CultureInfoUtils
    {
        public static void SetCurrentLanguage(Context ctx)
        {
            Thread.CurrentThread.CurrentUICulture = ctx.UserLocale;
        }
    }
}
