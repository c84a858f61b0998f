/*
 * Serves the coupon queries and creation requests of the CRM coupon service. Each handler reads
 * its parameters from the posted token through HandleToken and wraps the rows or created coupon
 * objects in a ResponseInfo. Where an id is required, a missing or non-positive one raises a
 * CustomerException with ERROR_INVALIDPARAMS. The two guest queries share GetGuestCoupons, which
 * adds SQL conditions for the used and outdated filters. Both creation requests funnel into
 * CreateCoupons, which checks every rule id before creating one coupon per rule for each unit of
 * the requested quantity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.CRM.ServiceHelper;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : ICoupouService
    {
        /// <summary>
        /// 前端固定数据：已审核、未禁用的券规则（创建券、兑换方案选规则用）
        /// </summary>
        private ResponseInfo GetCRMData(Context ctx, ContactInfo contact)
        {
            // Document status 'C' with forbid status 'A' selects the audited, enabled rules,
            // ordered by id.
            const string sql = @"select FID, FBILLNO, FNAME, FCOUPONMEDIUM, FCOUPONKIND, FCOUPONTYPE, FDENOMINATION, FDISCRATE, FDISCAMT
                from T_CRM_CouponBatchCreate where FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS = 'A' order by FID";
            DynamicObjectCollection rules = DBUtils.ExecuteDynamicObject(ctx, sql);
            return new ResponseInfo { Result = true, ReturnValue = rules };
        }

        /// <summary>
        /// 按券ID（FCouponId）或券号（FCouponNo）取券
        /// </summary>
        private ResponseInfo GetCoupon(Context ctx, ContactInfo contact)
        {
            long couponId = 0;
            string couponNo = string.Empty;
            contact.PostData.HandleToken(filter =>
            {
                couponId = filter.GetValue<long>("FCouponId");
                couponNo = filter.GetValue<string>("FCouponNo") ?? string.Empty;
            });
            // Either key is enough; the request is rejected only when the id is not positive and
            // the number is empty.
            if (couponId <= 0 && string.IsNullOrEmpty(couponNo))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            DataTable dt = GetCoupon(ctx, couponId, couponNo);
            // An empty result becomes ERROR_COUPONNOTFOUND, so callers get at least one row or an
            // exception.
            if (dt.Rows.Count == 0)
            {
                throw new CustomerException(MessageHelper.ERROR_COUPONNOTFOUND, "");
            }
            return new ResponseInfo { Result = true, ReturnValue = dt };
        }

        /// <summary>
        /// 客户的券：FGuestId 必填；FIsUsed 1 未使用、2 已使用，FIsOutdated 1 未过期、2 已过期，其他值不过滤
        /// </summary>
        private ResponseInfo getGuestCoupon(Context ctx, ContactInfo contact)
        {
            int guestId = 0, isUsed = 0, isOutdated = 0;
            contact.PostData.HandleToken(filter =>
            {
                guestId = filter.GetValue<int>("FGuestId");
                isUsed = filter.GetValue<int>("FIsUsed");
                isOutdated = filter.GetValue<int>("FIsOutdated");
            });
            // For example, FIsUsed 1 with FIsOutdated 0 returns all unused coupons, whether or not
            // they have expired.
            return new ResponseInfo { Result = true, ReturnValue = GetGuestCoupons(ctx, guestId, isUsed, isOutdated) };
        }

        /// <summary>
        /// 客户此刻可用的券：已发放、未使用、未过期
        /// </summary>
        private ResponseInfo getGuestCouponProbably(Context ctx, ContactInfo contact)
        {
            int guestId = 0;
            contact.PostData.HandleToken(filter => guestId = filter.GetValue<int>("FGuestId"));
            // Passing 1 and 1 gives unused, unexpired coupons; distribution status 'A' is then
            // dropped in memory, so the result is a List rather than the collection itself.
            DynamicObjectCollection coupons = GetGuestCoupons(ctx, guestId, 1, 1);
            return new ResponseInfo { Result = true, ReturnValue = coupons.Where(c => Convert.ToString(c["FDistributeStatus"]) != "A").ToList() };
        }

        private DynamicObjectCollection GetGuestCoupons(Context ctx, int guestId, int isUsed, int isOutdated)
        {
            // Checked before any SQL runs, so a guest id of zero or below never reaches the table.
            if (guestId <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            string sql = @"select c.FID, c.FNUMBER as FCouponNo, c.FBATCHRULEID as FBatchRuleId, c.FCOUPONTYPE as FCouponType, c.FDENOMINATION as FDenomination,
                c.FDISCRATE as FDiscRate, c.FMINORDERAMT as FMinOrderAmt, c.FENDTIME as FEndTime, c.FDISTRIBUTESTATUS as FDistributeStatus, c.FUSESTATUS as FUseStatus
                from T_CRM_Coupon c where c.FGUESTID = @FGuestId";
            // A coupon whose FUSESTATUS is null matches neither the <> 'B' nor the = 'B'
            // condition, so it appears only when no used filter is given.
            if (isUsed == 1) sql += " and c.FUSESTATUS <> 'B'";
            if (isUsed == 2) sql += " and c.FUSESTATUS = 'B'";
            // A null end time counts as never expiring: filter 1 keeps it and filter 2 excludes
            // it. @FNow is passed even when neither condition uses it.
            if (isOutdated == 1) sql += " and (c.FENDTIME is null or c.FENDTIME >= @FNow)";
            if (isOutdated == 2) sql += " and c.FENDTIME < @FNow";
            return DBUtils.ExecuteDynamicObject(ctx, sql + " order by c.FID", null, null, CommandType.Text,
                new SqlParam("@FGuestId", KDDbType.Int32, guestId), new SqlParam("@FNow", KDDbType.DateTime, DateTime.Now));
        }

        /// <summary>
        /// 按券规则（FBatchRuleId）给客户（FGuestId）生成 FQty 张券（默认1张）
        /// </summary>
        private ResponseInfo CreateCoupon(Context ctx, ContactInfo contact)
        {
            int ruleId = 0, guestId = 0, qty = 0;
            string publicName = string.Empty, publicAppId = string.Empty;
            contact.PostData.HandleToken(filter =>
            {
                ruleId = filter.GetValue<int>("FBatchRuleId");
                guestId = filter.GetValue<int>("FGuestId");
                qty = filter.GetValue<int>("FQty");
                publicName = filter.GetValue<string>("FPublicName") ?? string.Empty;
                publicAppId = filter.GetValue<string>("FPublicAppId") ?? string.Empty;
            });
            // Math.Max turns a missing, zero or negative FQty into one coupon; an FQty of 3 gives
            // three.
            return CreateCoupons(ctx, new[] { ruleId }, guestId, Math.Max(qty, 1), publicName, publicAppId);
        }

        /// <summary>
        /// 按券包（Fid，已审核未禁用的 T_CRM_GroupCreateCoupon）给客户生成券：包中每条券规则 FQty 张（默认1张）
        /// </summary>
        private ResponseInfo CreateGroupCoupon(Context ctx, ContactInfo contact)
        {
            int groupId = 0, guestId = 0, qty = 0;
            contact.PostData.HandleToken(filter =>
            {
                groupId = filter.GetValue<int>("Fid");
                guestId = filter.GetValue<int>("FGuestId");
                qty = filter.GetValue<int>("FQty");
            });
            const string sql = @"select d.FCOUPONID from T_CRM_BatchRuleDeatil d
                inner join T_CRM_GroupCreateCoupon g on g.FID = d.FID and g.FDOCUMENTSTATUS = 'C' and g.FFORBIDSTATUS = 'A'
                where d.FID = @FID order by d.FCOUPONID";
            // The inner join keeps rule ids only for an audited, enabled group, so a missing,
            // unaudited or disabled group yields no ids and fails as invalid params.
            List<int> ruleIds = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.Int32, groupId))
                .Select(r => Convert.ToInt32(r["FCOUPONID"])).ToList();
            if (ruleIds.Count == 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            // The group path passes an empty public name and app id; with two rules and an FQty of
            // 3, six coupons are requested.
            return CreateCoupons(ctx, ruleIds, guestId, Math.Max(qty, 1), string.Empty, string.Empty);
        }

        private ResponseInfo CreateCoupons(Context ctx, IEnumerable<int> ruleIds, int guestId, int qty, string publicName, string publicAppId)
        {
            // All rule ids are checked before the loop, so one bad id stops the request before any
            // coupon is created.
            if (guestId <= 0 || ruleIds.Any(id => id <= 0))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            var coupons = new List<DynamicObject>();
            foreach (int ruleId in ruleIds)
            {
                for (int i = 0; i < qty; i++)
                {
                    // A null return is skipped instead of failing the whole request.
                    DynamicObject coupon = CouponServiceHelper.CreateCoupon(ctx, ruleId, guestId, 0, "0", publicName, publicAppId);
                    if (coupon != null) coupons.Add(coupon);
                }
            }
            // Result is true when at least one coupon was created, even if some calls returned
            // null.
            return new ResponseInfo { Result = coupons.Count > 0, ReturnValue = coupons };
        }
    }
}
