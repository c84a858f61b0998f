/*
 * Checks that the coupon helper disposes the service it resolves even when the call throws. The
 * constructor registers the service map, then points the ICouponService entry at
 * FailingCouponService from this assembly and resets its static disposal counter. Dispose writes
 * the CRM entry back so later tests resolve that service again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.CRM.ServiceHelper;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// A helper closes its service even when the call fails. The CRM map's entry for ICouponService
    /// is pointed, for this test, at a failing service in this assembly.
    /// </summary>
    public class CouponServiceHelperTests : IDisposable
    {
        /// <summary>
        /// The entry written back after each test. It uses the same type-name, assembly-name form
        /// as the test entry.
        /// </summary>
        private const string Mapped = "IxbeNo.DE.CRM.App.Core.CouponService,IxbeNo.DE.CRM.App.Core";

        public CouponServiceHelperTests()
        {
            ServiceFactory.RegisterService();
            // The key is the contract's assembly-qualified name. The value is the failing type's
            // full name plus this test assembly's name.
            ServiceFactory._mapServer.Add(typeof(ICouponService).AssemblyQualifiedName, typeof(FailingCouponService).FullName + ",ModuleServiceHelpers.Tests");
            // Closed is static and shared by every instance and test, so it starts from 0 here.
            FailingCouponService.Closed = 0;
        }

        public void Dispose()
        {
            ServiceFactory._mapServer.Add(typeof(ICouponService).AssemblyQualifiedName, Mapped);
        }

        [Fact]
        public void ServiceIsClosedWhenTheCallFails()
        {
            Assert.Throws<InvalidOperationException>(() => CouponServiceHelper.GetGuestHasCouponCount(new Context(), 7, 42));
            // One disposal shows the helper closed the service exactly once although the call
            // threw.
            Assert.Equal(1, FailingCouponService.Closed);
        }
    }

    public class FailingCouponService : ICouponService, IDisposable
    {
        /// <summary>
        /// Counts Dispose calls across all instances, since the test never sees the instance the
        /// helper creates.
        /// </summary>
        public static int Closed;

        public int CreateCoupon(Context ctx, DynamicObject dy, string strBatch) { throw new NotSupportedException(); }
        public int CreateRandomRechargeCoupon(Context ctx, DynamicObject dy, string strBatch) { throw new NotSupportedException(); }
        public DynamicObject CreateCoupon(Context ctx, int batchRuleId, int guestId, int journalId = 0, int receiptId = 0, string sourceType = "", string wechatPublicName = "", string wechatPublicAPPID = "", string prizeString = "") { throw new NotSupportedException(); }
        public int CheckOverlap(Context ctx, long lStart, long lEnd, long lValueLen, string strPrefix, string strAppendix, int batchQty) { throw new NotSupportedException(); }
        public List<DynamicObject> DistributeCouponToGuest(Context ctx, int batchRuleId, int count, string guestCardNo, int journalId = 0, string publicAppId = "", string publicAppName = "") { throw new NotSupportedException(); }
        /// <summary>
        /// Only this member throws InvalidOperationException; every other member throws
        /// NotSupportedException. The exact-type assertion therefore also proves the helper called
        /// this method.
        /// </summary>
        public int GetGuestHasCouponCount(Context ctx, int batchRuleId, int guestId) { throw new InvalidOperationException("coupon table unavailable"); }

        public void Dispose() { Closed++; }
    }
}
