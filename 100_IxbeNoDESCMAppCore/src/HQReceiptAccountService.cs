/*
 * Looks up one headquarters receipt account with its pay id, pay secret and linked
 * official-account id, which the query returns as FSubAppId. One overload matches by receiving
 * organization and settle type, the other by account id. Both select the same columns and keep
 * only rows with document status 'C' and forbid status 'A'. Each returns the first row, or null
 * when nothing matches.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.SCM.App.Core
{
    public class HQReceiptAccountService
    {
        /// <summary>
        /// 加载总部收款账户
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">收款组织</param>
        /// <param name="settleTypeId">支付类型</param>
        /// <returns></returns>
        public DynamicObject LoadHQReceiptAccount(Context ctx, long orgId, int settleTypeId)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select");
            sb.AppendLine("hq.FId, --总部收款账户内码");
            sb.AppendLine("hq.FNumber, --总部收款账户编码");
            sb.AppendLine("hq.FRECEIPTORGID, --收款组织");
            sb.AppendLine("hq.FPayId, --金蝶支付AppId");
            sb.AppendLine("hq.FPaySecret, --金蝶支付key");
            sb.AppendLine("wx.FACCID as FSubAppId  --微信公众号");
            sb.AppendLine("from T_MOB_HQReceiptAccount hq");
            // The inner joins keep an account only if one of its entry rows lists the requested
            // organization, so an account shared by several organizations is found from any of
            // them.
            sb.AppendLine("inner join T_MOB_HQReceiptAccountEntry hqe on hq.FId = hqe.FID");
            sb.AppendLine("inner join T_ORG_ORGANIZATIONS o on hqe.FITEMORGID = o.FORGID");
            // A left join keeps accounts that have no linked official account; FSubAppId is then
            // null.
            sb.AppendLine("left join T_BAS_WXOFFICIALACC wx on wx.FID=hq.FWXPUBLICID");
            sb.AppendLine($"where o.FORGID = '{orgId}' and hq.FSETTLETYPEID = '{settleTypeId}' and hq.FDocumentStatus = 'C' and hq.FFORBIDSTATUS = 'A'");
            DynamicObjectCollection dys = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            // When several rows match, the query has no ORDER BY, so which row comes first is up
            // to the database.
            if (dys.Count <= 0)
            {
                return null;
            }
            return dys[0];
        }

        /// <summary>
        /// Finds the account by id alone; unlike the other overload, it does not check the
        /// organization entries or the settle type.
        /// </summary>
        public DynamicObject LoadHQReceiptAccount(Context ctx,int receiptAccountId)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select");
            sb.AppendLine("hq.FId, --总部收款账户内码");
            sb.AppendLine("hq.FNumber, --总部收款账户编码");
            sb.AppendLine("hq.FRECEIPTORGID, --收款组织");
            sb.AppendLine("hq.FPayId, --金蝶支付AppId");
            sb.AppendLine("hq.FPaySecret, --金蝶支付key");
            sb.AppendLine("wx.FACCID as FSubAppId  --微信公众号");
            sb.AppendLine("from T_MOB_HQReceiptAccount hq");
            sb.AppendLine("left join T_BAS_WXOFFICIALACC wx on wx.FID=hq.FWXPUBLICID");
            sb.AppendLine($"where hq.FId = {receiptAccountId} and hq.FDocumentStatus = 'C' and hq.FFORBIDSTATUS = 'A'");
            DynamicObjectCollection dys = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (dys.Count <= 0)
            {
                return null;
            }
            return dys[0];
        }
    }
}
