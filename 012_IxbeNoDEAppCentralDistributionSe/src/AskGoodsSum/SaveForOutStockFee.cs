/*
 * Guards and records the push of delivery fees from goods-request summary bills back to their
 * upstream store goods-request bills. ApplyGoolsSumValidator, registered on the header, rejects a
 * summary bill in status Z with a positive fee when a linked T_SCMS_ApplyGoolsEntry source already
 * has FPushOutStockFee above 0. After the transaction, EndOperationTransaction takes bills in
 * status A with a positive fee and copies each linked source's FOUTSTOCKFEE into FPushOutStockFee
 * by direct SQL. Each class has its own GetLinkInfo that turns entry links into one LinkInfo per
 * distinct source bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.TALNOVEL;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.Validation;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoodsSum
{
    /// <summary>
    /// 保存插件
    /// </summary>
    public class SaveForOutStockFee : AbstractOperationServicePlugIn
    {
        [Description("门店要货申请汇总单保存插件")]
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            var validator = new ApplyGoolsSumValidator();
            validator.AlwaysValidate = true;
            // Header-level binding gives the validator one data entity per bill.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }
        /// <summary>
        /// 方法重写，根据不同业务需求进行差异化处理。
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            //获取有效的单据
            List<DynamicObject> validDataEntities
             = e.DataEntitys.Where(p => p["DocumentStatus"].ToString() == "A" && Convert.ToDecimal(p["FOutStockFee"]) > 0).ToList();
            // Returns without touching the database when no bill has status A and a positive fee.
            if (validDataEntities.Count == 0)
            {
                return;
            }
            //获取上游的源单
            List<LinkInfo> linkInfos = GetLinkInfo(validDataEntities);
            //获取上游订货单的门店要货申请单id
            List<long> applyIds = linkInfos.Where(s => s.STableName == "T_SCMS_ApplyGoolsEntry").Select(p => p.SBillId).Distinct().ToList();
            if (applyIds.Count == 0)
            {
                return;
            }
            // The FPushOutStockFee = 0 condition leaves sources that were already pushed
            // unchanged, so a repeat run does not overwrite them; the delete plug-in resets the
            // column to 0.
            string sql = string.Format(
                @"UPDATE T_SCMS_ApplyGools 
                SET FPushOutStockFee = FOUTSTOCKFEE
                WHERE FOUTSTOCKFEE > 0 AND FPushOutStockFee = 0 AND FID in ({0}); ",
                string.Join(",", applyIds));
            DBUtils.Execute(this.Context, sql);

        }

        /// <summary>
        /// Same expansion as in the validator below: one LinkInfo per distinct source bill id, with
        /// the first link's table name used for all of a bill's rows.
        /// </summary>
        public List<LinkInfo> GetLinkInfo(List<DynamicObject> validDataEntities)
        {
            List<LinkInfo> linkInfo = new List<LinkInfo>();

            validDataEntities.ForEach(dataEntry =>
            {
                string sourceTable = string.Empty;
                List<long> sourceIDList = new List<long>();
                DynamicObjectCollection entrys = dataEntry["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject entry in entrys)
                {
                    DynamicObjectCollection linkList = entry["FEntity_Link"] as DynamicObjectCollection;
                    foreach (DynamicObject link in linkList)
                    {
                        if (sourceTable == string.Empty)
                        {
                            sourceTable = link.GetDynamicValue<string>("STableName");
                        }
                        long itemId = link.GetDynamicValue<long>("SBillId");
                        if (!sourceIDList.Contains(itemId))
                        {
                            sourceIDList.Add(itemId);
                        }
                    }
                }
                sourceIDList.ForEach(p =>
                {
                    linkInfo.Add(new LinkInfo(Convert.ToInt64(dataEntry["Id"]), dataEntry["BillNo"].ToString(), p, sourceTable));
                });
            });

            return linkInfo;
        }
    }
        
    /// <summary>
    /// 门店要货申请汇总单反写已下推汇总配送费并保存时的校验
    /// </summary>
    public class ApplyGoolsSumValidator : AbstractValidator
    {
        /// <summary>
        /// 重写门店要货申请汇总单保存或者暂存时的校验
        /// </summary>
        /// <param name="dataEntities"></param>
        /// <param name="validateContext"></param>
        /// <param name="ctx"></param>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // Only bills in status Z with a positive fee are checked; all other bills pass without
            // a query.
            List<ExtendedDataEntity> validDataEntities = dataEntities.Where(p => p["DocumentStatus"].ToString() == "Z" && Convert.ToDecimal(p["FOUTSTOCKFEE"]) > 0).ToList();
            if (validDataEntities.Count == 0)
            {
                return;
            }
            var linkInfos = this.GetLinkInfo(validDataEntities);

            //获取上游订货单的门店要货申请单id
            List<long> applyIds = linkInfos.Where(s => s.STableName == "T_SCMS_ApplyGoolsEntry").Select(p => p.SBillId).Distinct().ToList();
            // No query is run when none of the links points at T_SCMS_ApplyGoolsEntry.
            if (applyIds == null || applyIds.Count == 0)
            {
                return;
            }

            // Returns only the source bills that already carry a pushed fee; each returned row
            // becomes one error.
            string sql = string.Format(
            @"SELECT DISTINCT TSA.FID,TSA.FBILLNO
            FROM T_SCMS_ApplyGools TSA
            WHERE TSA.FPushOutStockFee > 0 and TSA.FID in ({0}) ",
            string.Join(",", applyIds));
            DynamicObjectCollection appyGoolsPay = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sql, null);
            // A null or empty result means no linked source has been pushed, so nothing is
            // blocked.
            if (appyGoolsPay == null || appyGoolsPay.Count == 0)
            {
                return;
            }

            foreach (var applyGoolsPay in appyGoolsPay)
            {
                long srcFid = applyGoolsPay.GetDynamicValue<long>("FID");
                string applyGoolsBillNo = applyGoolsPay.GetDynamicValue<string>("FBILLNO");

                // First picks the earliest LinkInfo for this source, so if several summary bills
                // in the batch link to the same source, only that first bill gets the error. The
                // lookup always finds a match because the ids came from linkInfos.
                LinkInfo link = linkInfos.First(p => p.SBillId == srcFid);        
                // Maps the link back to the checked bill so the error attaches to the right data
                // entity and index.
                ExtendedDataEntity validDataEntity = validDataEntities.First(s => Convert.ToInt64(s["Id"]) == link.FID);
                // Example: summary bill S1 linked to source A1, whose fee was already pushed,
                // yields one error naming S1 and A1.
                validateContext.AddError(validDataEntity.DataEntity, new ValidationErrorInfo("", validDataEntity.DataEntity["Id"].ToString(), validDataEntity.DataEntityIndex, 0, "001", string.Format("门店要货申请汇总单{0},反写门店要货申请单{1}已下推配送费：配送费已下推，校验不通过！", link.BillNo, applyGoolsBillNo), "保存时检验", ErrorLevel.Error));
            }
        }

        /// <summary>
        /// Works like the plug-in's GetLinkInfo, but takes ExtendedDataEntity and reads the bill
        /// number from its BillNo property.
        /// </summary>
        public List<LinkInfo> GetLinkInfo(List<ExtendedDataEntity> validDataEntities)
        {
            List<LinkInfo> linkInfo = new List<LinkInfo>();

            validDataEntities.ForEach(dataEntry =>
            {
                string sourceTable = string.Empty;
                List<long> sourceIDList = new List<long>();
                DynamicObjectCollection entrys = dataEntry["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject entry in entrys)
                {
                    DynamicObjectCollection linkList = entry["FEntity_Link"] as DynamicObjectCollection;
                    foreach (DynamicObject link in linkList)
                    {
                        if (sourceTable == string.Empty)
                        {
                            sourceTable = link.GetDynamicValue<string>("STableName");
                        }
                        long itemId = link.GetDynamicValue<long>("SBillId");
                        if (!sourceIDList.Contains(itemId))
                        {
                            sourceIDList.Add(itemId);
                        }
                    }
                }
                sourceIDList.ForEach(p =>
                {
                    linkInfo.Add(new LinkInfo(Convert.ToInt64(dataEntry["Id"]), dataEntry.BillNo, p, sourceTable));
                });
            });

            return linkInfo;
        }
    }
}
