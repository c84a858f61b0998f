using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 试用版校验服务
    /// </summary>
    public interface IVeryfyDemoVersionService
    {
        /// <summary>
        /// 试用版功能单据权限校验
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="featureRuleId"></param>
        /// <param name="dicBillCount">dic单据内码对应当前数据库可使用单据数量，如果未注册则单据内码对应的数量为-1</param>
        /// <returns></returns>
        bool Veryfy(Context ctx, string featureRuleId, out Dictionary<string, int> dicBillCount);
    }
}
