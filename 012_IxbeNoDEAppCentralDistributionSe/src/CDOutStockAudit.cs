/*
 * After delivery outbound bills are audited, pushes them down to store receipt bills for each
 * stock org whose system parameter asks for it. AfterExecuteOperationTransaction reloads the
 * audited bills by ID, leaving out a fixed set of bill types, and splits them by stock org. For
 * each org it reads the auto-create flag and the target receipt status, then hands that org's rows
 * to CreateAllotReceiptFromOutStock. That method runs the platform push from SAL_OUTSTOCK to
 * DE_SCMS_ALLOTRECEIPT and passes the result to AddMsgResult from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core;
using IxbeNo.FIN;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Core;
using Kingdee.BOS.App.Data;
using IxbeNo.FIN.App;
using Kingdee.BOS.Util;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 出库单审核服务插件
    /// </summary>
    [System.ComponentModel.Description("配送出库单审核服务插件")]
    public class CDOutStockAudit : BillAutoConvertAudit
    {
        /// <summary>
        /// These four fields are static, so one value is shared by every instance of this class.
        /// The two strings start as localized headers for a success list and a failure list.
        /// </summary>
        public static bool isError = false;
        public static bool isSuccess = false;
        public static string successStr = ResManager.LoadKDString("以下下游单据生成成功：\r\n", "016009000000884", SubSystemType.PUR);
        public static string errorStr = ResManager.LoadKDString("以下下游单据生成失败：\r\n", "016009000000885", SubSystemType.PUR);

        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            // An empty batch returns before any query runs, so the IN list below is never built
            // from an empty id string.
            if (e.DataEntitys.Count() == 0)
            {
                return;
            }
            IxbeNo.DE.Contracts.ICommonService commonCtrl = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            string ids = GetIdString(e.DataEntitys);
            // Rows whose FBILLTYPEID is in the listed set are left out, so those outbound bills
            // are never pushed.
            string sql = string.Format(@"SELECT FID, FSTOCKORGID, FBILLNO FROM T_SAL_OUTSTOCK WHERE FID in ({0}) 
                AND FBILLTYPEID not in ('54a35716b6c3f2','5580d51e423ec9','5aa7b5ad43a3df','78acc0ac34018bd711e30581c729f1fb','9BB562A7CB0A4801BA14DF2632FDEF0A','ad0779a4685a43a08f08d2e42d7bf3e9','ea4889bc7c004230babdbe8f6ef889b7','f9744c3493db410cbe2ef85a5a1290c3') ", ids);
            DynamicObjectCollection objOutStock = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (objOutStock.Count() > 0)
            {
                // Each stock org's deliveries are handled with that org's own settings.
                foreach (long checkOrgId in objOutStock.Select(o => Convert.ToInt64(o["FSTOCKORGID"])).Distinct().ToList())
                {
                // The base query runs again with a parameterized org filter to get only this org's
                // rows. Outbound rows in orgs 100, 100 and 200 give two passes, the first with two
                // rows.
                DynamicObjectCollection objOrgOutStock = DBUtils.ExecuteDynamicObject(this.Context, sql + " AND FSTOCKORGID = @StockOrgId ", null, null, System.Data.CommandType.Text, new Kingdee.BOS.SqlParam("@StockOrgId", Kingdee.BOS.KDDbType.Int64, checkOrgId));
                #region 自动生成门店收货单
                string isAutoCreateAllotReceipt = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FIsAutoCreateAllotReceipt", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isAutoCreateAllotReceipt, "true"))
                {
                    // The status is read with FormOperationEnum.NEW as its default. Any value
                    // other than "0", "1" or "2" leaves reAccStatu at NEW.
                    string reAccountStatus = commonCtrl.GetSystemProfile(this.Context, checkOrgId, "DE_SCMS_SystemParameter", "FReceiveBillStatus", FormOperationEnum.NEW).ToString();
                    FormOperationEnum reAccStatu = FormOperationEnum.NEW;
                    if (reAccountStatus == "0")
                    {
                        //送审状态
                        reAccStatu = FormOperationEnum.NewAudit;
                    }
                    else if (reAccountStatus == "1")
                    {
                        //已审核状态
                        reAccStatu = FormOperationEnum.AUDIT_F;
                    }
                    else if (reAccountStatus == "2")
                    {
                        //已审核状态,已下推下游单据
                        reAccStatu = FormOperationEnum.ContainsServiceType;
                    }
                    CreateAllotReceiptFromOutStock(objOrgOutStock, reAccStatu);
                }
                #endregion
                }
            }
        }

        /// <summary>
        /// Adds material and base-unit quantity to the fields loaded into the operation's data
        /// entities; the base method is not called.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FBaseUnitQty");
        }

        /// <summary>
        /// Joins the Id property of each entity with commas, in array order. An empty array returns
        /// an empty string.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            List<String> idList = new List<string>();
            foreach (DynamicObject d in objs)
            {
                idList.Add(d["Id"].ToString());
            }
            return string.Join(",", idList);
        }

        /// <summary>
        /// 通过配送出库单创建门店收货单
        /// </summary>
        /// <param name="objs"></param>
        private void CreateAllotReceiptFromOutStock(DynamicObjectCollection objs, FormOperationEnum status)
        {
            // Makes one push per stock org. The rows are converted with the rule named "DEFAULT",
            // the chosen status is passed through, and the push result goes to AddMsgResult.
            AddMsgResult(BillAutoPushServiceHelper.AutoPush(this.Context, objs, "SAL_OUTSTOCK", "DE_SCMS_ALLOTRECEIPT", ResManager.LoadKDString("下推【门店收货单】", "016009000000902", SubSystemType.PUR), "DEFAULT", status));
        }
    }

}
