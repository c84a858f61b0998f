/*
 * Declares two operations on an IBillView: a share operation and a batch delete. Both take entity
 * and sub-entity keys, the stroekey/stroeOrm pair, a main field's key, ORM name and type, a
 * string-to-string selection dictionary and a title.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Contracts.SpecialService
{
    [Description("子单据体组织适用于更多单据体")]
    public interface IPolicyToMoreEntrysService
    {
        void ShareStoreToMoreParentEntry(Context ctx, IBillView view, string entityKey, string subEntityKey, string stroekey, string stroeOrm, string mainFieldKey, string mainFieldOrm,string mainFieldType, Dictionary<string, string> selectDic, string title);

        /// <summary>
        /// This has exactly the same parameter list as ShareStoreToMoreParentEntry, so callers can
        /// pass the same arguments to either.
        /// </summary>
        void BatchDeleteStore(Context ctx, IBillView view, string entityKey, string subEntityKey, string stroekey, string stroeOrm, string mainFieldKey, string mainFieldOrm, string mainFieldType, Dictionary<string, string> selectDic, string title);
    }


}
