/*
 * After a store goods request bill is audited, pushes the entries marked for self-purchase into
 * purchase orders. It first queries those entries for the audited bills. It then checks the
 * request organization's system parameter that enables automatic creation and reads which
 * operation the new orders should go through. Finally it runs the push rule and adds its messages
 * to the operation result. Nothing is created when no entry is marked or the parameter is off.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG;
using IxbeNo.FIN.App.Core;
using IxbeNo.MFG.App;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.App;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using Kingdee.BOS.Core.Permission;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    [Description("门店要货申请单审核自动生成门店自采订单")]
    public class AuditAutoCreatePurchaseOrder : BillAutoConvertAudit
    {
        /// <summary>
        /// 审核完成后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // The base audit handling runs first, before any purchase orders are pushed.
            base.AfterExecuteOperationTransaction(e);

            // 审核操作没有审核完成, 就不自动创建门店自采订单
            if (e.DataEntitys.Count() == 0)
            {
                return;
            }

            ICommonService commonService = ServiceFactory.GetLocalService<ICommonService>(); 

            // 取得多个申请单ID, 用逗号隔开
            string billIds = string.Join(",", e.DataEntitys.Select(p => { return Convert.ToInt64(p["Id"]).ToString(); }).ToArray()); 

            // 查询勾选了生成门店自采订单的申请单分录
            string sql_Generate_Order_No_Ent = string.Format(@"SELECT a.FID,b.FEntryID,a.FApplicationOrgId,a.FBILLNO FROM T_SCMS_ApplyGools a inner join T_SCMS_ApplyGoolsEntry b on a.FID=b.FID WHERE a.FID in ({0}) 
                AND b.FIsSelfPurchase = '1' ", billIds);

            // Each row carries the bill id, entry id, request organization and bill number of one
            // marked entry; these rows are the source handed to the push.
            DynamicObjectCollection Generate_Order_No_Ent = DBUtils.ExecuteDynamicObject(this.Context, sql_Generate_Order_No_Ent);
            // 有勾选要生成自采订单的话, 才往下执行源单自动转单
            if (Generate_Order_No_Ent.Count() > 0)
            {
                // The organization of the first returned row decides the parameters for every bill
                // in this batch.
                var orgid = Convert.ToInt64(Generate_Order_No_Ent[0]["FApplicationOrgId"]);
                // 判断申请单指定的组织是否开启自动生成门店自采订单参数
                var isAuto = commonService.GetSystemProfile(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FIsAutoCreatePurchaseOrder", false);

                // The parameter is compared as text, so only a value whose string form is "true"
                // in any letter case enables creation. With the default false, nothing is pushed.
                if (StringUtils.EqualsIgnoreCase(isAuto.ToString(), "true"))
                {
                    var status = commonService.GetSystemProfile(this.Context, orgid, "JALMEREN_SCMS_OrderSystemParameter", "FPurchaseOrderStatus",FormOperationEnum.Draft).ToString();
                    FormOperationEnum formOperationEnum = FormOperationEnum.Draft;

                    #region 业务流程状态
                    // Maps the stored status: "0" saves, "1" submits and "2" audits the new
                    // orders, while any other value keeps Draft.
                    if (status == "0")
                    {
                        formOperationEnum = FormOperationEnum.Save;
                    }
                    else if (status == "1")
                    {
                        formOperationEnum = FormOperationEnum.Submit;
                    }
                    else if (status == "2")
                    {
                        formOperationEnum = FormOperationEnum.Audit;
                    }
                    #endregion

                    // 通过规则下推生成门店自采订单
                    this.AddMsgResult(BillAutoPushServiceHelper.AutoPush(this.Context, Generate_Order_No_Ent, "DE_SCMS_ApplyGools", "PUR_PurchaseOrder", "下推【门店自采订单】", "DEFAULT", formOperationEnum, "604ad16362b7e1"));
                }
            }

        }
    }
}
