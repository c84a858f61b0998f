/*
 * Records a member card consumption. It first inserts the journal row in cj into its table, then
 * lowers the card's total, principal and present balances and its usable points in one update. The
 * journal id is drawn from the sequence before the insert so that it can be returned. No coupons
 * are produced here, so coupons is always empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.App.Core.CRM;

namespace IxbeNo.DE.App.Core
{
    public partial class CardJournalService
    {
        /// <summary>
        /// 会员消费入账：errors 中有校验出的问题时不入账；否则把消费流水 cj 写入其表（表有的列），卡（FGuestCardId）的
        /// 余额减消费金额，其中本金减 FCardPrincipal（不超过消费金额）、赠金减其余，可用积分减积分消耗点数（FPointDecimal）。
        /// 返回入账的流水；此处不发券。
        /// </summary>
        public void ConsumeCard(Context ctx, DynamicObject cj, DynamicObjectType objType, out List<ChargeCardResultInfo> resultInfos, out List<CouponMessage> coupons, StringBuilder errors)
        {
            // Any validation text already collected in errors aborts the call before anything is
            // written.
            if (errors != null && errors.Length > 0)
            {
                throw new Exception(errors.ToString().Trim());
            }
            cj["FID"] = new SequenceReader(ctx).GetSequence<long>("T_CRM_CARDJOURNALACCOUNT", 1).First();
            // Every property of the object type becomes a column, and each value is bound from cj
            // as a string parameter.
            List<string> columns = GlobalContextService.GetBizObjectType(ctx, objType.Name).Properties.Select(p => p.Name).ToList();
            string insert = string.Format("insert into {0} ({1}) values ({2})", objType.Name, string.Join(", ", columns), string.Join(", ", columns.Select(c => "@" + c)));
            DBUtils.Execute(ctx, insert, columns.Select(c => new SqlParam("@" + c, KDDbType.String, cj[c])).ToList());

            decimal consume = Convert.ToDecimal(cj["FCONSUMEAMOUNT"]);
            // The principal deducted is FCardPrincipal clamped to the range 0..consume, and the
            // present balance takes the rest. Consume 100 with principal 120 deducts 100 and 0.
            // Principal 30 deducts 30 and 70. A negative principal deducts 0 and 100.
            decimal principal = Math.Min(consume, Math.Max(Convert.ToDecimal(cj["FCardPrincipal"]), 0));
            const string update = @"update T_CRM_GUESTCARD set FCURRENTBALANCE = FCURRENTBALANCE - @FConsume, FPRINCIPALBALANCE = FPRINCIPALBALANCE - @FPrincipal,
                FPRESENTBALANCE = FPRESENTBALANCE - @FPresent, FUSABLETOTALSCORE = FUSABLETOTALSCORE - @FScore where FID = @FID";
            DBUtils.Execute(ctx, update, new List<SqlParam>
            {
                new SqlParam("@FConsume", KDDbType.Decimal, consume),
                new SqlParam("@FPrincipal", KDDbType.Decimal, principal),
                new SqlParam("@FPresent", KDDbType.Decimal, consume - principal),
                new SqlParam("@FScore", KDDbType.Decimal, Convert.ToDecimal(cj["FPointDecimal"])),
                new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(cj["FGuestCardId"]))
            });
            resultInfos = new List<ChargeCardResultInfo> { new ChargeCardResultInfo { FJournal = cj["FID"] } };
            coupons = new List<CouponMessage>();
        }
    }
}
