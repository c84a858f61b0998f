/*
 * Asks IVeryfyDemoVersionService whether a bill may be saved, returning the service's bool and the
 * bill-count dictionary it produces.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 校验demo版本的帮助类
    /// </summary>
    public class VeryfyDemoVersionServiceHelper
    {
        /// <summary>
        /// 验证是否允许单据进行保存与整理
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        public static bool Veryfy(Context ctx, string featureRuleId, out Dictionary<string, int> dicBillCount)
        {
            var service = ServiceFactory.GetService<IVeryfyDemoVersionService>(ctx);

            try
            {
                // The out argument is passed straight through, so dicBillCount is assigned only
                // when the service call returns normally; if it throws, the caller gets no
                // dictionary.
                return service.Veryfy(ctx, featureRuleId, out dicBillCount);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
