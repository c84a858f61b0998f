/*
 * Forwards coupon creation, overlap checking, distribution and per-guest counting to an
 * ICouponService from ServiceFactory. Each method opens a new service for the call and returns its
 * result unchanged. It closes the service in finally, so an exception from the service still
 * releases it. Two methods fill extra service parameters with fixed values instead of exposing
 * them to callers.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CRM.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.CRM.ServiceHelper
{
    public class CouponServiceHelper
    {
        /// <summary>
        /// This overload takes a DynamicObject and a batch string and returns an int. The overload
        /// further down works from ids and returns a DynamicObject.
        /// </summary>
        public static int CreateCoupon(Context ctx, DynamicObject dy, string strBatch)
        {
            ICouponService svr = ServiceFactory.GetService<ICouponService>(ctx);
            try
            {
                return svr.CreateCoupon(ctx, dy, strBatch);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        /// <summary>
        /// 随机固定面值
        /// </summary>
        public static int CreateRandomRechargeCoupon(Context ctx, DynamicObject dy, string strBatch)
        {
            ICouponService svr = ServiceFactory.GetService<ICouponService>(ctx);
            try
            {
                return svr.CreateRandomRechargeCoupon(ctx, dy, strBatch);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        /// <summary>
        /// The optional string parameters default to empty strings and are passed on in the same
        /// order.
        /// </summary>
        public static DynamicObject CreateCoupon(Context ctx, int batchRuleId, int guestId, int receiptId,string sourceType="",string wechatPublicName="",string wechatPublicAPPID="",string prizeString="")
        {
            ICouponService svr = ServiceFactory.GetService<ICouponService>(ctx);
            try
            {
                // A literal 0 is inserted between guestId and receiptId, so callers of this helper
                // cannot set that service argument.
                return svr.CreateCoupon(ctx, batchRuleId, guestId,0,receiptId,sourceType, wechatPublicName, wechatPublicAPPID, prizeString);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        /// <summary>
        /// Range bounds, value length, prefix, appendix and quantity all go to the service
        /// untouched; no check of lStart against lEnd happens here.
        /// </summary>
        public static int CheckOverlap(Context ctx, long lStart, long lEnd, long lValueLen, string strPrefix, string strAppendix, int batchQty)
        {
            ICouponService svr = ServiceFactory.GetService<ICouponService>(ctx);
            try
            {
                return svr.CheckOverlap(ctx, lStart, lEnd, lValueLen, strPrefix, strAppendix, batchQty);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }

        }

        public static List<DynamicObject> DistributeCouponToGuest(Context ctx, int batchRuleId, int count, string guestCardNo)
        {
            ICouponService svr = ServiceFactory.GetService<ICouponService>(ctx);
            try
            {
                // The last three service arguments are fixed to 0 and two empty strings.
                return svr.DistributeCouponToGuest(ctx, batchRuleId, count, guestCardNo,0,"","");
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        public static int GetGuestHasCouponCount(Context ctx, int batchRuleId, int guestId)
        {
            ICouponService svr = ServiceFactory.GetService<ICouponService>(ctx);
            try
            {
                return svr.GetGuestHasCouponCount(ctx, batchRuleId, guestId);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }
    }
}
