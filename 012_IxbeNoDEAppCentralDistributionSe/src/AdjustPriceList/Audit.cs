/*
 * Makes a distribution price adjustment take effect at approval when the sales organization's
 * system parameter asks for it. OnPreparePropertys asks for the header and entry fields that the
 * price-list writer reads. After the approval is written, EndOperationTransaction passes each
 * document to EffectivePublic.SetEffective, which rewrites the linked price list. When that
 * returns true, or the document has no entry rows, the header is stamped with effective status S,
 * the approver as effective user and the approval time as effective date. A success message is
 * then added to the operation result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Log;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.Core.SCM;
using IxbeNo.BD.ServiceHelper;
using System.Transactions;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AdjustPriceList
{
    /// <summary>
    /// 调价单服务端插件类——审核操作
    /// </summary>
    [Description("配送调价单服务端插件---审核操作")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 调价单审核之前加载所需字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Only keys listed here are loaded into the data entities. FSaleOrgId feeds the
            // parameter lookup below, and the entry keys are read by EffectivePublic when it
            // matches and inserts price-list entries.
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FSaleOrgId");
            e.FieldKeys.Add("FPriceListIdHead");
            e.FieldKeys.Add("FAdjustNo");
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FMaterialTypeIdA");
            e.FieldKeys.Add("FPriceObject");
            e.FieldKeys.Add("FToQty");
            e.FieldKeys.Add("FAfterPrice");
            e.FieldKeys.Add("FAfterTaxPrice");
            e.FieldKeys.Add("FTaxRate");
            e.FieldKeys.Add("FAfterDownPrice");
            e.FieldKeys.Add("FBeforeEffDate");
            e.FieldKeys.Add("FAfterEffDate");
            e.FieldKeys.Add("FBeforeUnEffDate");
            e.FieldKeys.Add("FAfterUnEffDate");
            e.FieldKeys.Add("FAuxPropId");
            e.FieldKeys.Add("FUnEffective");
            e.FieldKeys.Add("FMatUnitId");
            e.FieldKeys.Add("FLot");
            e.FieldKeys.Add("FEffectiveStatus");
        }

        /// <summary>
        /// 对调价表进行生效并回写调价价目表
        /// </summary>
        /// <param name="e">结束事务参数</param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // A null or empty batch leaves nothing to make effective.
            if (e.DataEntitys == null || e.DataEntitys.Count() <= 0)
            {
                return;
            }

            bool result = false;
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
                DynamicObjectCollection entitys = dataEntity["SCMS_ADJUSTPRICERESULT"] as DynamicObjectCollection;  //单据体的集合
                // A missing entry collection counts as zero rows, and zero rows still let the
                // header be marked effective further down.
                int nRowCount = entitys == null ? 0 : entitys.Count;  //单据体的行数
                object priceList = dataEntity["FPriceListIdHead"];  //价目表
                var orgobj = dataEntity["SaleOrgId"] as DynamicObject;
                // Without a sales organization the parameter lookup runs with org id 0.
                var orgid = orgobj == null ? 0L : Convert.ToInt64(orgobj["Id"]);
                // When this org-level flag is off, approval leaves the adjustment ineffective and
                // nothing else is done for this document.
                bool isEffecitve = CommonServiceHelper.GetSystemParamValue<bool>(Context, orgid, "DE_SCMS_SystemParameter", "FAdjustEffectWithoutClick", true);//是否审核生效
                if (isEffecitve)
                {
                    // A new instance per document keeps the material ids it collects for the save
                    // apart from those of other documents in the batch.
                    EffectivePublic oEffecitve = new EffectivePublic();
                    result = oEffecitve.SetEffective(dataEntity, this.Context);
                    //补充生效人和生效日期
                    if (result || nRowCount == 0)
                    {
                        List<SqlObject> sqlObjList = new List<SqlObject>();
                        string sql = string.Empty;
                        // The document id keys the UPDATE, and the approver written by the
                        // approval becomes the effective user.
                        long fid = Convert.ToInt64(dataEntity["Id"]);
                        long userid = Convert.ToInt64(dataEntity["ApproverId_Id"]);
                        // Falls back to the server's system time when the approval date is not
                        // set.
                        DateTime dt = dataEntity["ApproveDate"] != null ? Convert.ToDateTime(dataEntity["ApproveDate"]) : Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetSystemDateTime(this.Context);
                        // Writes the effective status, user and date straight to the header row,
                        // passing every value as a parameter rather than placing it in the SQL
                        // text.
                        sql = string.Format(@"UPDATE T_SCMS_ADJUSTPRICE SET FEFFECTIVESTATUS = 'S', FEFFECTIVEUSERID = @FEFFECTIVEUSERID, FEFFECTIVEDATE = @FEFFECTIVEDATE WHERE FID = @FID");
                        sqlObjList.Add(new SqlObject(sql, new List<SqlParam> { new SqlParam("FID", KDDbType.Int64, fid), 
                                new SqlParam("FEFFECTIVEUSERID", KDDbType.Int64, userid), new SqlParam("FEFFECTIVEDATE", KDDbType.DateTime, dt) }));

                        // With TransactionScopeOption.Required the scope joins an ambient
                        // transaction when there is one. The status update then commits or rolls
                        // back together with the approval.
                        using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
                        {
                            DBUtils.ExecuteBatch(this.Context, sqlObjList);
                            scope.Complete();
                        }
                        // The bill number in the message tells the user which document became
                        // effective when several are approved at once.
                        OperateResult operResult = new OperateResult { PKValue = dataEntity["Id"], Message = String.Format("单据编号为【{0}】的调价单，生效成功！", Convert.ToString(dataEntity["BillNo"])) };
                        this.OperationResult.OperateResult.Add(operResult);
                    }
                }
            }
        }
    }
}
