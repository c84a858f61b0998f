/*
 * Pushes selected source rows through a conversion rule and saves the resulting target bills in
 * one transaction. The conversion and the save share a KDTransactionScope, so a failed save throws
 * before Complete and nothing from the push or the save is committed. On success the saved target
 * data entities are returned to the caller.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.Contracts;
using System;
using System.Data;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 通用单据自动转单生成
    /// </summary>
    public class AutoCreateBillService : IAutoCreateBillService
    {
        /// <summary>
        /// 自动转单、保存
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="rule">转换规则</param>
        /// <param name="bsInfo">业务模型信息</param>
        /// <param name="selectRows">源单选中行</param>
        /// <returns>目标单数据包</returns>
        public DynamicObject[] AutoCreateBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string tableName = "", string primaryKey = "")
        {
            DynamicObject[] bills = null;

            // Required joins any ambient transaction the caller already has, so the conversion
            // commits or rolls back together with the caller's work.
            using(var trans = new KDTransactionScope(TransactionScopeOption.Required))
            {
                #region 转换生成
                //获取转换服务接口（需要入参上下文）
                var convertService = Kingdee.BOS.Contracts.ServiceFactory.GetConvertService(ctx);

                //获取保存服务接口（需要入参上下文）
                var saveService = Kingdee.BOS.Contracts.ServiceFactory.GetSaveService(ctx);

                //获取删除服务接口（需要入参上下文）
                var deleteService = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(ctx);

                // Every selected row goes into one push. The target entities it produces are the
                // bills that get saved and returned.
                var operationResult = convertService.Push(
                    ctx,  //上下文对象
                    new PushArgs(
                        rule,   //转换规则
                        selectRows.ToArray() //选中行数组
                        ),
                    null,   //操作选项
                    true    //是否关闭数据交互校验
                );

                ////获取目标单数据包
                bills = operationResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();

                #endregion

                #region 自动保存

                OperateOption option = OperateOption.Create();
                // Warnings are ignored, so only fatal errors can stop the save.
                option.SetVariableValue("IgnoreWarning", true);  //是否忽略提示警告
                var saveResult = saveService.Save(ctx, bsInfo, bills, option, "");

                // Only fatal error messages go into the exception text, one per line after the
                // localized prefix. Throwing here leaves the scope without Complete, so the
                // transaction is rolled back.
                if(!saveResult.IsSuccess)
                {
                    var res = ResManager.LoadKDString("错误：", "016002000000779", SubSystemType.FM) + Environment.NewLine;
                    foreach (var item in saveResult.GetFatalErrorResults())
                    {
                        res += item.Message + Environment.NewLine;
                    }
                    throw new ApplicationException(res);
                }
                #endregion

                trans.Complete();
            }

            // The bills are returned after the scope is disposed, so when this scope is the
            // outermost one the caller receives committed data.
            return bills;
        }

    }
}
