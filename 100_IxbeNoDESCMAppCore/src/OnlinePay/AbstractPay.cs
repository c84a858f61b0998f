using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.SCM.App.Core.OnlinePay
{
    public abstract class AbstractPay
    {
        protected static string LogSystem = "KDPayService";

        /// <summary>
        /// 校验总部收款账户
        /// </summary>
        /// <param name="receiptAccount">总部收款账户动态对象</param>
        /// <remarks>抛出异常</remarks>
        public virtual void ValidateHQReceiptAccount(DynamicObject receiptAccount)
        {
            // A missing account stops payment with a KDException tagged with LogSystem; subclasses
            // may add further checks.
            if (receiptAccount == null)
            {
                throw new KDException(LogSystem, "获取总部收款账户信息有误，参数为空！");
            }
        }
    }
}
