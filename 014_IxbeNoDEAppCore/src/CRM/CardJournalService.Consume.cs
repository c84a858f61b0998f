using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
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
        /// 会员消费入账：errors 中有校验出的问题时不入账；否则把消费流水 cj 写入 T_CRM_CARDJOURNALACCOUNT（表有的列），
        /// 卡（FGuestCardId）的余额减消费金额（本金减 FCardPrincipal 以外的部分记赠金）、可用积分减积分消耗点数。
        /// 返回入账结果（本次未发券）；活动赠券不在此生成。
        /// </summary>
        public void ConsumeCard(Context ctx, DynamicObject cj, DynamicObjectType objType, out List<ChargeCardResultInfo> resultInfos, out List<CouponMessage> coupons, StringBuilder errors)
        {
            if (errors != null && errors.Length > 0)
            {
                throw new Exception(errors.ToString().Trim());
            }
            cj["FID"] = new SequenceReader(ctx).GetSequence<long>("T_CRM_CARDJOURNALACCOUNT", 1).First();
            List<string> columns = GlobalContextService.GetBizObjectType(ctx, objType.Name).Properties.Select(p => p.Name).ToList();
            string insert = string.Format("insert into {0} ({1}) values ({2})", objType.Name, string.Join(", ", columns), string.Join(", ", columns.Select(c => "@" + c)));
            DBUtils.Execute(ctx, insert, columns.Select(c => new SqlParam("@" + c, KDDbType.String, cj[c])).ToList());

            decimal consume = Convert.ToDecimal(cj["FCONSUMEAMOUNT"]);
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
