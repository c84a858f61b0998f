using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using Kingdee.BOS.Util;
using System.Collections.Generic;
using System.ServiceModel;
namespace IxbeNo.DE.CRM.Contracts
{
    /// <summary>
    /// 批量发卡业务插件
    /// </summary>
    /// <remarks>2012/09/17</remarks>
    [ServiceContract]
    public interface ICouponService
    {
        /// <summary>
        /// The first overload works from a whole rule object and a batch code; the second builds
        /// one coupon for a single holder from IDs.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int CreateCoupon(Context ctx, DynamicObject dy, string strBatch);
        /// <summary>
        /// 创建随机金额充值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dy"></param>
        /// <param name="strBatch"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int CreateRandomRechargeCoupon(Context ctx, DynamicObject dy, string strBatch);
        /// <summary>
        /// 创建优惠券
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="batchRuleId">规则ID</param>
        /// <param name="guestId">持卡人ID</param>
        /// <returns>优惠券实例</returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject CreateCoupon(Context ctx, int batchRuleId, int guestId, int journalId = 0, int receiptId = 0, string sourceType = "", string wechatPublicName = "", string wechatPublicAPPID = "", string prizeString = "");
        /// <summary>
        /// 检查流水号是否冲突
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lStart"></param>
        /// <param name="lEnd"></param>
        /// <param name="lValueLen"></param>
        /// <param name="strPrefix"></param>
        /// <param name="strAppendix"></param>
        /// <param name="batchQty"></param>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        int CheckOverlap(Context ctx, long lStart, long lEnd, long lValueLen, string strPrefix, string strAppendix, int batchQty);
        /// <summary>
        /// 将优惠券分配给持卡人
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="batchRuleId">规则ID</param>
        /// <param name="count">数量</param>
        /// <param name="guestCardNo">持卡人卡号</param>
        /// <returns></returns>
        List<DynamicObject> DistributeCouponToGuest(Context ctx, int batchRuleId, int count, string guestCardNo, int journalId = 0, string publicAppId = "", string publicAppName = "");

        /// <summary>
        /// 获取持卡人持有此优惠券的数量
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="batchRuleId">优惠券规则ID</param>
        /// <param name="guestId">持卡人ID</param>
        /// <returns>数量</returns>
        int GetGuestHasCouponCount(Context ctx, int batchRuleId, int guestId);
    }
}
