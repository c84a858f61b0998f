// Stand-in for the host platform: the platform's clock.
using System;

namespace Kingdee.BOS.Contracts
{
    public interface ITimeService
    {
        DateTime GetSystemDateTime(Context ctx);
    }
}
