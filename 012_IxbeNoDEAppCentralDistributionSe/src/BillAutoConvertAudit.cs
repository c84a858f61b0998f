/*
 * Gives operation plugins that run conversions triggered by an audit a way to add entries to their
 * own operation result. One overload builds a single OperateResult from a name, a message, a
 * status and a primary key. The other copies all operate results and validation errors out of a
 * result dictionary.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 审核引起的单据自动转换
    /// </summary>    
    public class BillAutoConvertAudit : AbstractOperationServicePlugIn
    {

        /// <summary>
        /// 添加操作结果
        /// </summary>
        /// <param name="name"></param>
        /// <param name="message"></param>
        /// <param name="SuccessStauts"></param>
        /// <param name="pkValue"></param>
        protected void AddMsgResult(string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // The pkValue defaults to "Appdenix" when no key is given. The entry is appended to
            // this operation's result list, so it is listed with the operation's own results.
            OperateResult result = new OperateResult();
            result.Message = message;
            result.Name = name;
            result.SuccessStatus = SuccessStauts;
            result.PKValue = pkValue;
            this.OperationResult.OperateResult.Add(result);
        }

        /// <summary>
        /// 合并结果集
        /// </summary>
        /// <param name="dicOpResult"></param>
        protected void AddMsgResult(Dictionary<string, object> dicOpResult)
        {
            // The dictionary must hold an OperateResultCollection under "OperateResult" and a List
            // of ValidationErrorInfo under "ValidationInfo"; the items of both are appended in
            // order.
            foreach (OperateResult result in (dicOpResult["OperateResult"] as OperateResultCollection))
            {
                this.OperationResult.OperateResult.Add(result);
            }

            foreach (ValidationErrorInfo result in dicOpResult["ValidationInfo"] as List<ValidationErrorInfo>)
            {
                this.OperationResult.ValidationErrors.Add(result);
            }
        }
    }
}
