/*
 * After a restaurant customer is audited, pushes the audited guests down to trading customers.
 * EndOperationTransaction turns the entity ids into a comma list and rereads FID, FUseOrgId and
 * FNUMBER from T_CRM_GUEST. It hands those rows to CreateCustomer, which runs the CRM_GUEST to
 * BD_Customer conversion through ConvertService.AutoPushBD. AddMsgResult then copies the
 * conversion's messages and validation errors into this operation's result.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.CRM.ServicePlugIn.GuestPlugIns;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestPlugIns
{
    /// <summary>
    /// 客户(餐饮)审核自动下推服务
    /// </summary>
    [Description("客户(餐饮)审核自动下推服务")]
    public class GuestAudit : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            var svr = ServiceFactory.GetLocalService<ICommonService>();
            var idStr = GetIdString(e.DataEntitys);
            string strSql = string.Format("SELECT FID, FUseOrgId, FNUMBER FROM T_CRM_GUEST WHERE FID in ({0}) ", idStr);
            var dyCollection = DBUtils.ExecuteDynamicObject(this.Context, strSql);

            // With no matching rows, no push is attempted.
            if (dyCollection.Count() > 0)
            {
                FormOperationEnum status = FormOperationEnum.Push;
                CreateCustomer(dyCollection, status);
            }
        }

        private string GetIdString(DynamicObject[] objs)
        {
            // An empty selection gives an empty string.
            if (objs.Count() < 1)
            {
                return "";
            }
            List<string> idList = new List<string>();
            foreach (var obj in objs)
            {
                // Ids go through Int64 so the list holds plain numbers, e.g. ids 5 and 7 give
                // "5,7".
                idList.Add(Convert.ToInt64(obj["Id"]).ToString());
            }
            return string.Join(",", idList);
        }

        //新增客户
        private void CreateCustomer(DynamicObjectCollection objs, FormOperationEnum status)
        {
            ConvertService conv = new ConvertService();
            // The push uses the rule key DEFAULT and the Push operation. Its returned dictionary
            // is read for OperateResult and ValidationInfo entries.
            AddMsgResult((Dictionary<string, object>)conv.AutoPushBD(Context, objs, "CRM_GUEST", "BD_Customer", ResManager.LoadKDString("转交易客户", "016009000000886", SubSystemType.CRM), "DEFAULT", status));
        }

        /// <summary>
        /// 将提示信息加入结果集中
        /// </summary>
        /// <param name="dicOpResult"></param>
        private void AddMsgResult(Dictionary<string, object> dicOpResult)
        {
            // Results are appended, not replaced, so messages already on this operation remain.
            foreach (var item in (dicOpResult["OperateResult"] as OperateResultCollection))
            {
                this.OperationResult.OperateResult.Add(item);
            }
            foreach (var item in (dicOpResult["ValidationInfo"] as List<Kingdee.BOS.Core.Validation.ValidationErrorInfo>))
            {
                this.OperationResult.ValidationErrors.Add(item);
            }
        }
    }
}
