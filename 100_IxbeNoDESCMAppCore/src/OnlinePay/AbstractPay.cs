/*
 * Base class for the online pay providers. Each of the four operations throws a KDException naming
 * the concrete type unless a subclass overrides it, so a provider overrides only what it supports.
 * ValidateHQReceiptAccount rejects only a null account, and subclasses may add more checks.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using System.Web;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public abstract class AbstractPay
    {
        /// <summary>
        /// Source tag passed to every KDException thrown here.
        /// </summary>
        protected static string LogSystem = "KDPayService";

        /// <summary>
        /// 校验总部收款账户
        /// </summary>
        /// <param name="receiptAccount">总部收款账户动态对象</param>
        /// <remarks>抛出异常</remarks>
        public virtual void ValidateHQReceiptAccount(DynamicObject receiptAccount)
        {
            // Only null is rejected here; missing pay id or secret fields are not checked at this
            // level.
            if (receiptAccount == null)
            {
                throw new KDException(LogSystem, "获取总部收款账户信息有误，参数为空！");
            }
        }

        /// <summary>Places the order with the pay platform; each payment class of a pay type gives its own.</summary>
        public virtual PayResult Pay(Context ctx, PayParameter payParm, HttpContext httpContext)
        {
            // GetType() gives the runtime subclass, so the message names the provider that lacks
            // the operation.
            throw new KDException(LogSystem, GetType().Name + "不支持下单支付！");
        }

        public virtual QueryOrderResult QueryOrder(Context ctx, QueryOrderParameter queryParm, HttpContext httpContext)
        {
            throw new KDException(LogSystem, GetType().Name + "不支持查询订单！");
        }

        public virtual RefundResult Refund(Context ctx, RefundParameter refundParm, HttpContext httpContext)
        {
            throw new KDException(LogSystem, GetType().Name + "不支持退款！");
        }

        public virtual QueryRefundResult QueryRefund(Context ctx, QueryRefundParameter queryParm, HttpContext httpContext)
        {
            throw new KDException(LogSystem, GetType().Name + "不支持退款查询！");
        }
    }
}
