/*
 * When distribution exception notices are audited, at the end of the operation transaction it
 * reloads the audited notices by id and groups them by receiving organization. For each
 * organization whose DE_SCMS_SystemParameter setting FIsAutoDUNTOCDR is true, it pushes that
 * organization's notices down to distribution return bills (SAL_RETURNSTOCK). The push result is
 * reported through AddMsgResult from the base class.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class DistUnusualNoticeAudit : BillAutoConvertAudit
    {
        /// <summary>
        /// These are static, so the flags and message headers are shared by every instance of the
        /// plug-in.
        /// </summary>
        public static bool isError = false;
        public static bool isSuccess = false;
        public static string successStr = ResManager.LoadKDString("以下下游单据生成成功：\r\n", "016009000000884", SubSystemType.BOS);
        public static string errorStr = ResManager.LoadKDString("以下下游单据生成失败：\r\n", "016009000000885", SubSystemType.BOS);
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            ICommonService service = ServiceFactory.GetLocalService<ICommonService>();
            // Ids are converted to Int64 before joining, so the IN list looks like 101,102.
            string strIdList = GetIdString(e.DataEntitys);
            string strSQL = string.Format(@"SELECT FID, FRECEORGID, FBILLNO FROM T_SCMS_DistUnusualNotice WHERE FID in ({0}) ", strIdList);
            DynamicObjectCollection list = DBUtils.ExecuteDynamicObject(this.Context, strSQL);
            // If the query finds no notices, nothing is pushed.
            if (list.Count() > 0)
            {
                // The parameter is read for each receiving org, and decides for that org's
                // notices.
                foreach (long orgId in list.Select(x => Convert.ToInt64(x["FRECEORGID"])).Distinct().ToList())
                {
                // Defaults to false when the parameter is not set. The text is compared to "true"
                // without regard to case.
                string FIsAutoDUNTOCDR = service.GetSystemProfile(this.Context, orgId, "DE_SCMS_SystemParameter", "FIsAutoDUNTOCDR", false).ToString();
                if (StringUtils.EqualsIgnoreCase(FIsAutoDUNTOCDR, "true"))
                {
                    // Reruns the query limited to this organization through a parameter, so each
                    // push contains only one receiving organization's notices.
                    this.CreateCDRFromDUN(DBUtils.ExecuteDynamicObject(this.Context, strSQL + " AND FRECEORGID = @OrgId ", null, null, System.Data.CommandType.Text, new SqlParam("@OrgId", KDDbType.Int64, orgId)));
                }
                }
            }
        }
        
        /// <summary>
        /// 根据单据实体获取其ID的组合字符串
        /// </summary>
        /// <param name="objs"></param>
        /// <returns></returns>
        private string GetIdString(DynamicObject[] objs)
        {
            // An empty entity array yields an empty string.
            if (objs.Count() < 1)
            {
                return "";
            }

            List<string> listIds = new List<string>();
            foreach(DynamicObject obj in objs)
            {
                listIds.Add(Convert.ToInt64(obj["Id"]).ToString());
            }

            return string.Join(",", listIds);
        }

        /// <summary>
        /// 配送异常通知单关闭时生成配送退货单
        /// </summary>
        /// <param name="objs">配送异常通知单集合</param>
        private void CreateCDRFromDUN(DynamicObjectCollection objs)
        {
            AddMsgResult(CDConvertCommon.AutoPush(this.Context, objs, "DE_SCMS_DistUnusualNotice",
                "SAL_RETURNSTOCK", "下推【配送退货单】"));
        }
    }
}
