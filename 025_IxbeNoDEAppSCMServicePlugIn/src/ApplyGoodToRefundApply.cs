/*
 * Converts store goods-request bills into refund-application bills and rebuilds the target payment
 * entries from the source payments. OnGetSourceData runs first and rejects the push when any
 * selected source bill has a zero total delivered base quantity over its entries. For each target
 * bill, AfterConvert first prorates each detail line's amount over its link rows to get an amount
 * per source bill. It then reads each source bill's payment rows that still have an unrefunded
 * balance and emits refund payment rows. Those rows add up to the smaller of the prorated amount
 * and the unrefunded balance.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    /// <summary>
    /// 门店要货申请单下推退款申请单转换插件
    /// </summary>
    [Description("门店要货申请单下推退款申请单转换插件")]
    public class ApplyGoodToRefundApply : AbstractConvertPlugIn
    {
        public override void OnGetSourceData(GetSourceDataEventArgs e)
        {
            base.OnGetSourceData(e);
            // Several source rows can share one header id, so ids are de-duplicated before they
            // are joined into the SQL IN list.
            List<long> srcIdList = e.SourceData.Select(p => p.GetDynamicValue<long>("FId", 0)).Distinct().ToList();
            DynamicObjectCollection unpushedBills = GetUnPushNumber(srcIdList);
            // A returned bill number means every entry of that bill still has zero delivered base
            // quantity; all such numbers are joined into one message and the whole push stops.
            if (unpushedBills.Count > 0)
            {
                List<string> srcBillNoList = unpushedBills.Select(p => p.GetDynamicValue<string>("FBILLNO", null)).ToList();
                throw new Kingdee.BOS.KDException("", $"仅支持部分退款，门店要货申请单{string.Join(",",srcBillNoList)}未下推配送出库单，不允许下推!");
            }
        }
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            try
            {
                ExtendedDataEntity[] extendedDataEntitys = e.Result.FindByEntityKey("FBillHead");
                foreach (ExtendedDataEntity extended in extendedDataEntitys)
                {
                    // Amounts are rebuilt per target bill, so prorations and payment rows never
                    // mix between bills.
                    Dictionary<long, decimal> id_AmountDic = new Dictionary<long, decimal>();
                    GetSrcIdAmount(extended, ref id_AmountDic);
                    var targetPayment = extended["PaymentEntity"] as DynamicObjectCollection;
                    // Rows produced by field mapping are discarded, so the payment entity holds
                    // only the rows built below; seq restarts at 1 for each target bill and runs
                    // on across its source bills.
                    targetPayment.Clear();
                    int seq = 1;
                    DynamicObjectCollection srcPaymentRows = GetSrcPayment(this.Context, id_AmountDic.Keys.ToList());
                    // The query orders by FID then FSEQ, so each group keeps its payment rows in
                    // sequence order, and that order decides which rows are consumed first.
                    var groupFPaymentRows = srcPaymentRows.GroupBy(p => p.GetDynamicValue<long>("FID", 0));
                    foreach (var g in groupFPaymentRows)
                    {
                        decimal srcAppAmount = g.Sum(p => p.GetDynamicValue<decimal>("Amount", 0));
                        decimal AppAmount = id_AmountDic.ContainsKey(g.Key) ? id_AmountDic[g.Key] : 0;
                        // remainAmount is the unrefunded balance that stays with the source bill,
                        // and it is taken from the earliest rows first; if the prorated amount is
                        // at least the balance, remainAmount is 0 and every row is refunded in
                        // full.
                        decimal remainAmount = srcAppAmount > AppAmount ? srcAppAmount - AppAmount : 0;
                        foreach (var row in g)
                        {
                            decimal rowAmount = row.GetDynamicValue<decimal>("Amount", 0);
                            // Example: rows of 100 and 50 with a prorated amount of 80 give
                            // remainAmount 70; the first row yields 100 - 70 = 30 and the second
                            // 50, totalling 80.
                            if(remainAmount >= rowAmount)
                            {
                                remainAmount -= rowAmount;
                                continue;
                            }
                            else
                            {
                                // Only the row where the kept balance runs out is split; later
                                // rows arrive with remainAmount 0 and keep their full amount.
                                rowAmount = rowAmount - remainAmount;
                                remainAmount = 0;
                            }
                            DynamicObject newRow = new DynamicObject(targetPayment.DynamicCollectionItemPropertyType);
                            newRow["SrcBillId"] = g.Key;
                            newRow["SEQ"] = seq;
                            newRow["PayMode"] = row["FPayMode"];
                            //付款方式基础资料引用取值
                            long settleTypeId = row.GetDynamicValue<long>("FSettleTypeId", 0);
                            // Each base-data reference gets both its id field and the object
                            // loaded against the target bill's business info, for settle type,
                            // receipt account and receipt org alike.
                            newRow["SettleTypeId_Id"] = settleTypeId;
                            DynamicObject settleTypeDy = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FSettleTypeId", settleTypeId.ToString(), e.TargetBusinessInfo);
                            newRow["SettleTypeId"] = settleTypeDy;

                            long receiptAccountId = row.GetDynamicValue<long>("FReceiptAccountId", 0);
                            newRow["ReceiptAccountId_Id"] = receiptAccountId;
                            DynamicObject receiptAccountDy = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FReceiptAccountId", receiptAccountId.ToString(), e.TargetBusinessInfo);
                            newRow["ReceiptAccountId"] = receiptAccountDy;

                            long receiptOrgId = row.GetDynamicValue<long>("FReceiptOrgId", 0);
                            newRow["ReceiptOrgId_Id"] = receiptOrgId;
                            DynamicObject receiptOrgDy = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FReceiptOrgId", receiptOrgId.ToString(), e.TargetBusinessInfo);
                            newRow["ReceiptOrgId"] = receiptOrgDy;

                            // The payment amount and the applied amount are set to the same refund
                            // share of the source row.
                            newRow["PaymentAmount"] = (decimal)rowAmount;
                            newRow["AppAmount"] = (decimal)rowAmount;//申请转付金额，不可编辑带出
                            targetPayment.Add(newRow);
                            seq++;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure in the loop, including a missing entity or field, is reported as a
                // KDException carrying the original message.
                throw new Kingdee.BOS.KDException("", $"门店要货申请单下推退款申请单转换插件错误，原因：{ex.Message}!");
            }
        }
        /// <summary>
        /// 按源单内码汇总明细行关联金额
        /// </summary>
        /// <param name="billHead"></param>
        /// <param name="id_AmountDic"></param>
        private void GetSrcIdAmount(ExtendedDataEntity billHead, ref Dictionary<long,decimal> id_AmountDic)
        {
            // The tax flag picks which line amount is prorated: TotalAmount when tax is included,
            // Amount otherwise.
            bool isIncludedTax = Convert.ToBoolean(billHead["IsIncludedTax"]);//是否含税
            DynamicObjectCollection detailRows = billHead["Entry"] as DynamicObjectCollection;
            foreach(DynamicObject row in detailRows)
            {
                decimal baseUnitQty = row.GetDynamicValue<decimal>("BaseUnitQty", 0);//明细基准数量
                decimal totalAmount = isIncludedTax ? row.GetDynamicValue<decimal>("TotalAmount", 0) : row.GetDynamicValue<decimal>("Amount", 0);//明细行总金额
                DynamicObjectCollection linkRows = row["FEntity_Link"] as DynamicObjectCollection;
                foreach(DynamicObject linkRow in linkRows)
                {
                    decimal FlinkBaseQty = linkRow.GetDynamicValue<decimal>("BaseUnitQty", 0);//关系行累计强关联数量=累计配送出库数量
                    long SBillId = linkRow.GetDynamicValue<long>("SBillId", 0);//源单内码
                    if(!id_AmountDic.ContainsKey(SBillId))
                    {
                        // Each link row adds the line amount scaled by its base quantity over the
                        // line's base quantity, summed per source bill; for example, a line of 200
                        // for 10 units with a link of 4 units adds 80.
                        id_AmountDic.Add(SBillId, totalAmount * FlinkBaseQty / baseUnitQty);
                    }
                    else
                    {
                        id_AmountDic[SBillId] += totalAmount * FlinkBaseQty / baseUnitQty;
                    }
                }
            }
        }
        /// <summary>
        ///获取单行付款方式 信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="srcIdList"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetSrcPayment(Context ctx, List<long> srcIdList)
        {           
           // Returns only payment rows with a positive balance, with Amount as paid minus already
           // refunded, sorted by FID and FSEQ for the grouping in AfterConvert.
           string sql = $@"/*dialect*/
            SELECT FID,FSEQ,FPayMode,FSettleTypeId,FReceiptAccountId,FReceiptOrgId,FPaymentAmount - FRefundJoinAmount Amount
            FROM T_SCMS_ApplyGoolsPayment 
            WHERE FPaymentAmount > FRefundJoinAmount AND FID IN ({string.Join(",", srcIdList)})
            ORDER BY FID,FSEQ; ";

            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
        /// <summary>
        /// 获取未下推数据
        /// </summary>
        /// <param name="srcIdList"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetUnPushNumber(List<long> srcIdList)
        {
            // Sums FDeliveryJoinBaseQty over all entries of each bill and returns the numbers of
            // bills whose sum is exactly 0; bills without entries drop out of the inner joins and
            // are never returned.
            string sql = $@"/*dialect*/
            SELECT DISTINCT FBILLNO 
            FROM( SELECT TSA.FID,TSA.FBILLNO,SUM(TSAER.FDeliveryJoinBaseQty) qty 
             FROM T_SCMS_ApplyGools TSA
             INNER JOIN T_SCMS_ApplyGoolsEntry TSAE ON TSAE.FID = TSA.FID
             INNER JOIN T_SCMS_ApplyGoolsEntry_R TSAER ON TSAER.FENTRYID = TSAE.FENTRYID
             WHERE TSA.FID IN ({string.Join(",", srcIdList)})
             GROUP BY TSA.FID,TSA.FBILLNO ) ST
             WHERE qty = 0; ";
            return DBUtils.ExecuteDynamicObject(this.Context, sql);
        }
    }
}
