/*
 * Looks up data for one organization: headquarters receipt accounts linked to it, optionally
 * narrowed by settlement type, and the deduction organization from the store order setting for an
 * account type. Each method builds one SQL statement and runs it directly.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;
using System.Data;
using System.Text;

namespace IxbeNo.DE.App.Mobile.Core
{
    /// <summary>
    /// 云掌柜充值订单查询服务
    /// </summary>
    public class RechargeBillService : IRechargeBillService
    {
        /// <summary>
        /// 获取充值订单关联的总部收款账户集合
        /// </summary>
        public DynamicObjectCollection GetHQReceiptAccount(Context ctx, long orgId)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("select h.FID");
            sb.AppendLine("from T_MOB_HQReceiptAccount h");
            sb.AppendLine("inner join T_MOB_HQReceiptAccountEntry he on h.FID = he.FID");
            // orgId is a long, so it is written straight into the text; a header with several
            // entry rows for the same organization comes back once per matching row.
            sb.AppendLine($"where h.FDocumentStatus = 'C' and h.FForbidStatus = 'A' and he.FItemOrgId = {orgId}");

            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
        }

        /// <summary>
        /// 获取充值订单关联的指定结算方式的总部收款账户集合
        /// </summary>
        public DynamicObjectCollection GetHQReceiptAccount(Context ctx, long orgId, int settleTypeid)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("select h.FID");
            sb.AppendLine("from T_MOB_HQReceiptAccount h");
            sb.AppendLine("inner join T_MOB_HQReceiptAccountEntry he on h.FID = he.FID");
            // Same query as the overload above plus a match on FSETTLETYPEID, whose value is
            // compared as a quoted string.
            sb.AppendLine($"where h.FDocumentStatus = 'C' and h.FForbidStatus = 'A' and h.FSETTLETYPEID = '{settleTypeid}' and he.FItemOrgId = {orgId}");

            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
        }

        public DynamicObject GetStoreAcctSetting(Context ctx, long orgId, string acctType)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select sos.FAccountDeductionOrgId");
            sb.AppendLine("from T_SCMS_StoreOrderSet sos");
            sb.AppendLine("left join T_SCMS_StoreOrderSetEntry sose on sose.FID = sos.FID");
            sb.AppendLine($"where sos.FDocumentStatus = 'C' and sos.FForbidStatus = 'A' and sos.FAccountType = @AcctType and sose.FAPPLYORGID = {orgId}");

            // acctType is passed as a parameter, and null is sent as an empty string, so it then
            // only matches rows whose FAccountType is empty.
            DynamicObjectCollection rets = DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text,
                new SqlParam("@AcctType", KDDbType.String, acctType ?? string.Empty));

            // No match yields null; with several matches only the first row returned is used, and
            // the query sets no order.
            if (rets.Count <= 0)
            {
                return null;
            }

            return rets[0];
        }
    }
}
