/*
 * Adds one to a coupon's share count in the database and reports whether any coupon matched.
 * WriteShareNum reads the coupon number from the posted data and rejects a missing number before
 * any SQL runs. It then increments FShareNum for the rows with that number and returns the number
 * on success or a message on failure. The partial class also holds service instances shared as
 * statics, and BackCouponEntity is a plain holder for a coupon id, an error code and a message.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
namespace IxbeNo.DE.App.Core.CRM
{
    public partial class CRMCoupouService : IxbeNo.DE.Contracts.CRM.ICoupouService
    {
        readonly object lockobj = new object();

        /// <summary>
        /// These static fields are created once, when the type is initialized, and are shared by
        /// every instance of the class and every thread.
        /// </summary>
        private static readonly object consumeCardlockObj = new object();
        private static CardJournalService cardJournalService = new CardJournalService();


        private static CommonService commonService = new CommonService();
        private static IxbeNo.DE.CRM.App.Core.CouponService couponService = new IxbeNo.DE.CRM.App.Core.CouponService();
        private static NetWorkCtrlService netWorkCtrl = new NetWorkCtrlService();


        /// <summary>
        /// 分享券时调用，更新分享次数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private IxbeNo.DE.Contracts.ResponseInfo WriteShareNum(Context ctx, IxbeNo.DE.Contracts.ContactInfo contact)
        {
            string couponNo = string.Empty;
            // couponNo is captured by the lambda, so the check below sees whatever value the
            // callback last assigned to it.
            IxbeNo.DE.Contracts.ContactExtension.HandleToken(contact.PostData, (Newtonsoft.Json.Linq.JToken filter) =>
            {
                couponNo = IxbeNo.DE.Contracts.ContactExtension.GetValue<string>(filter, "FCouponNo");
            });

            if (string.IsNullOrEmpty(couponNo))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            IxbeNo.DE.Contracts.ResponseInfo responseInfo = new IxbeNo.DE.Contracts.ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty,
            };
            // The increment runs inside the UPDATE statement, so the application code does no
            // separate read-then-write of the count.
            string sql = "/*dialect*/update T_CRM_Coupon set FShareNum=FShareNum+1 where FNUMBER=@FNumber";
            List<SqlParam> sqlParams = new List<SqlParam> { new SqlParam("@FNumber", KDDbType.String, couponNo) };
            // Execute returns the affected row count, so a mistyped or unknown number gives 0 and
            // the failure response. If several rows share the number, each of them is incremented.
            if (Kingdee.BOS.App.Data.DBUtils.Execute(ctx, sql, sqlParams) > 0)
            {
                responseInfo.Result = true;
                responseInfo.ReturnValue = couponNo;

            }
            else
            {
                responseInfo.Result = false;
                responseInfo.ReturnValue = "操作失败,建议检查券号的正确性!";
            }
            return responseInfo;
        }
    }

    /// <summary>
    /// Only properties are shown here, with no logic or validation.
    /// </summary>
    public class BackCouponEntity
    {
        public string FCouponId { get; set; }

        public string ErroCode { get; set; }

        public string Message { get; set; }
    }
}
