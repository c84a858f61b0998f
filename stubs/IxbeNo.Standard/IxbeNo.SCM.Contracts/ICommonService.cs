// Stand-in for the platform maker's standard modules: the supply chain's common service.
using System;
using System.Collections.Generic;
using Kingdee.BOS;

namespace IxbeNo.SCM.Contracts
{
    public interface ICommonService
    {
        /// <summary>A system profile value of an organisation (its parameter form and key), or the
        /// default when the organisation has none.</summary>
        object GetSystemProfile(Context ctx, long orgId, string category, string key, object defaultValue);

        /// <summary>Each organisation's last stock closing date (organisations never closed are left out).</summary>
        IEnumerable<KeyValuePair<long, DateTime>> GetStkCloseDateByOrgId(Context ctx, IEnumerable<long> orgIds);

        /// <summary>One system profile value per organisation, keyed by the organisation id as text
        /// (organisations without the value are left out).</summary>
        Dictionary<string, object> GetSystemProfileBatch(Context ctx, long[] orgIds, string category, string key);

        /// <summary>Whether a voucher was made from the bill (form id and bill id).</summary>
        bool IsBuildVoucher(Context ctx, string billTypeId, long billId);
    }
}
