/*
 * Shares a sub-entry's selected organizations with more parent entry rows, or deletes them in
 * bulk, by delegating to IPolicyToMoreEntrysService. Both methods take the open bill view plus
 * field keys describing how sub-entries and parent entries relate. They forward everything with
 * the Context and release the service in finally. Both return void, so the helper itself reports
 * no outcome.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.SpecialService;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.ServiceHelper.SpecialService
{
    [Description("子单据体组织适用于更多单据体")]
    public class PolicyToMoreEntrysServiceHelper
    {
        /// <summary>
        /// 将所选组织应用到更多父单据体明细
        /// </summary>
        /// <param name="entityKey">父单据体名称</param>
        /// <param name="subEntityKey">子单据体名称</param>
        /// <param name="stroekey">子单据体存在父单据体的关联字段名称</param>
        /// <param name="stroeOrm">子单据体组织字段名称</param>
        /// <param name="mainFieldKey">父单据体存在子单据体的关联字段名称</param>
        /// <param name="mainFieldOrm">父单据体BOS字段名称-BOS</param>
        /// <param name="mainFieldType">父单据体和子单据体参照类型</param>
        /// <param name="selectDic">键值对</param>
        /// <param name="title">标题标志</param>
        public static void ShareStoreToMoreParentEntry(Context ctx, IBillView view, string entityKey = "FEntity", string subEntityKey = "FSubEntity", string stroekey = "FStore", string stroeOrm = "Store", string mainFieldKey = "FMaterialId", string mainFieldOrm = "MaterialId", string mainFieldType = "BaseDataField", Dictionary<string, string> selectDic = null, string title = "将行【{0}】的所选组织应用到父单据体明细：")
        {
            var service = ServiceFactory.GetService<IPolicyToMoreEntrysService>(ctx);

            try
            {
                // All eleven arguments, view included, pass straight through. The defaults assume
                // the keys FEntity, FSubEntity, FStore, Store, FMaterialId, MaterialId and
                // BaseDataField, so callers with other layouts must override each one. The {0} in
                // title is not formatted here.
                service.ShareStoreToMoreParentEntry(ctx, view, entityKey, subEntityKey, stroekey, stroeOrm, mainFieldKey, mainFieldOrm, mainFieldType, selectDic, title);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 批量删除组织
        /// </summary>
        /// <param name="entityKey">父单据体名称</param>
        /// <param name="subEntityKey">子单据体名称</param>
        /// <param name="stroekey">子单据体存在父单据体的关联字段名称</param>
        /// <param name="stroeOrm">子单据体组织字段名称</param>
        /// <param name="mainFieldKey">父单据体存在子单据体的关联字段名称</param>
        /// <param name="mainFieldOrm">父单据体BOS字段名称-BOS</param>
        /// <param name="mainFieldType">父单据体和子单据体参照类型</param>
        /// <param name="selectDic">键值对</param>
        /// <param name="title">标题标志</param>
        public static void BatchDeleteStore(Context ctx, IBillView view, string entityKey = "FEntity", string subEntityKey = "FSubEntity", string stroekey = "FStore", string stroeOrm = "Store", string mainFieldKey = "FMaterialId", string mainFieldOrm = "MaterialId", string mainFieldType = "BaseDataField", Dictionary<string, string> selectDic = null, string title = "将行【{0}】的所选组织从下列父单据体明细中删除：")
        {
            var service = ServiceFactory.GetService<IPolicyToMoreEntrysService>(ctx);

            try
            {
                // Uses the same defaults as ShareStoreToMoreParentEntry except title; selectDic
                // still defaults to null and is forwarded as null.
                service.BatchDeleteStore(ctx, view, entityKey, subEntityKey, stroekey, stroeOrm, mainFieldKey, mainFieldOrm, mainFieldType, selectDic, title);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
