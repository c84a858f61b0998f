using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using IxbeNo.Core.SCM;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// OpenApi认证
    /// </summary>
    public interface IApiAuthenticationService
    {
        /// <summary>
        /// 检验当前用户账套审批权限（一般业务）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="reqType">审批请求类型审核/反审核/提交/撤销</param>
        /// <param name="orgId">账套Id-数据表T_SEC_Org-主键列FOrgID</param>
        /// <param name="message">返回信息</param>
        /// <returns>True通过 False失败</returns>
        bool isPermitted(Context ctx, string reqType, int orgId, ref string message);

        /// <summary>
        /// 检验当前用户账套审批权限（业务单据）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="reqType">审批请求类型审核/反审核/提交/撤销</param>
        /// <param name="id">单据Id-业务对象表头表的内码-单据ID</param>
        /// <param name="message">返回信息</param>
        /// <returns>True通过 False失败</returns>
        bool isPermitted(Context ctx, string reqType, string id, ref string message);

        /// <summary>
        /// 根据单据Id获取对应账套Id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billId">单据Id</param>
        /// <param name="formId">业务对象标识</param>
        /// <returns>查询到的FOrgID</returns>
        int GetOrgIdByBillId(Context ctx, long billId, string formId);

        /// <summary>
        /// 根据账套编码获取账套Id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgNumber">账套编码FNumber</param>
        /// <returns>查询结果</returns>
        int GetOrgIdByNumber(Context ctx, string orgNumber);
    }
}
