// Stand-in for the platform maker's standard modules: the supply chain's common service.
using System;
using Kingdee.BOS;

namespace IxbeNo.SCM.Contracts
{
    public interface ICommonService
    {
        /// <summary>A system profile value of an organisation (its parameter form and key), or the
        /// default when the organisation has none.</summary>
        object GetSystemProfile(Context ctx, long orgId, string category, string key, object defaultValue);
    }
}
