// Stand-in for the platform maker's standard modules: the stock start service.
using System;
using Kingdee.BOS;

namespace IxbeNo.SCM.Contracts
{
    public interface IStartStockService
    {
        /// <summary>The date an organisation's stock starts to be kept, or null when not set.</summary>
        object GetUpdateStockDate(Context ctx, long stockOrgId);
    }
}
