/*
 * Runs when the receipt operation's transaction ends and may push the processed receipts to
 * downstream bills, one stock organisation at a time. When properties are prepared, the plugin
 * asks for the material, base-unit and abnormal quantity fields to be loaded. At the end of the
 * transaction it reads the processed bills' ids, queries the receipt table for their
 * organisations, and groups the bills by organisation. For each organisation, that organisation's
 * own system parameters decide three things: whether a payable is pushed, which follow-up
 * operation it gets, and whether an abnormal-distribution notice is pushed. Quantity totals of the
 * bills' entries gate both pushes, and push results are added to the operation's messages.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 调拨收货反审核
    /// </summary>
    public class ALLOTRECEIPTAudit : BillAutoConvertAudit
    {
        /// <summary>
        /// 成功失败标识
        /// </summary>
        public static bool isError = false;

        /// <summary>
        /// 成功失败标识
        /// </summary>
        public static bool isSuccess = false;

        /// <summary>
        /// 生成成功文本
        /// </summary>
        public static string successStr = ResManager.LoadKDString("以下下游单据生成成功：\r\n", "016009000000884", SubSystemType.NONE);

        /// <summary>
        /// 生成失败文本
        /// </summary>
        public static string errorStr = ResManager.LoadKDString("以下下游单据生成失败：\r\n", "016009000000885", SubSystemType.NONE);

        /// <summary>
        /// 事务成功后执行操作
        /// </summary>
        /// <param name="e"></param>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
        }

        /// <summary>
        /// 准备反审核所需的字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The abnormal quantity fields are read from the entries at the end of the
            // transaction, so they must be requested here to be present on the loaded bills.
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FBaseUnitQty");
            e.FieldKeys.Add("FAbnormalQty");
            e.FieldKeys.Add("FAbnormalQtyM");
        }

        /// <summary>
        /// 服务端操作最后一步
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            ICommonService commonService = ServiceFactory.GetLocalService<ICommonService>();
            // The ids are joined into the IN list of the query below, which returns each bill's
            // stock organisation and number; these rows, not the full bills, are what the push
            // helpers receive.
            string ids = GetIdString(e.DataEntitys);
            string sql = string.Format(@"SELECT FID, FSTOCKORGID, FBILLNO FROM T_SCMS_ALLOTRECEIPT WHERE FID in ({0}) ", ids);
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, sql);


            // Each stock organisation's receipts are handled with that organisation's own
            // settings.
            if (objs.Count() > 0)
            {
                foreach (long stockOrgId in objs.Select(o => Convert.ToInt64(o["FSTOCKORGID"])).Distinct().ToList())
                {
                // Reruns the same query with the organisation as a parameter, so objOrgs holds
                // only this organisation's rows.
                DynamicObjectCollection objOrgs = DBUtils.ExecuteDynamicObject(this.Context, sql + " AND FSTOCKORGID = @StockOrgId ", null, null, System.Data.CommandType.Text, new SqlParam("@StockOrgId", KDDbType.Int64, stockOrgId));
                List<long> orgBillIds = objOrgs.Select(o => Convert.ToInt64(o["FID"])).ToList();
                // The quantity totals need the entry collections, which only the loaded bills
                // carry, so the bills are matched to the organisation's rows by Id.
                DynamicObject[] orgBills = e.DataEntitys.Where(d => orgBillIds.Contains(Convert.ToInt64(d["Id"]))).ToArray();
                // The parameter defaults to false, and a bool value prints as "True", which is why
                // the comparison ignores case.
                string isCrtCustomerRcvFlag = commonService.GetSystemProfile(this.Context, stockOrgId, "JALMEREN_SCMS_OrderSystemParameter", "FIsAutoCreatePayable", false).ToString();
                if (StringUtils.EqualsIgnoreCase(isCrtCustomerRcvFlag, "true"))
                {
                    // The entries of every processed bill of the organisation are summed to decide
                    // whether a payable is pushed.
                    IEnumerable<DynamicObject> materials = orgBills.SelectMany(d => ((DynamicObjectCollection)d["InStockEntry"]).Cast<DynamicObject>());
                    decimal totalqty = new decimal();
                    foreach (var item in materials)
                    {
                        // Example: entries with real quantities 5 and 0 give 5, so the payable is
                        // pushed; if every entry is 0 or there are no entries, nothing is pushed.
                        totalqty += Convert.ToDecimal(item["REALQTY"]);
                    }
                    if (totalqty > new decimal(0))
                    {
                        // The default is the enum value Create, whose text matches none of the
                        // codes below, so an unset parameter leaves the operation at Create; codes
                        // 0, 1 and 2 select Submit, Audit and Close.
                        string status = commonService.GetSystemProfile(this.Context, stockOrgId, "JALMEREN_SCMS_OrderSystemParameter", "FPayableBillStatus", FormOperationEnum.Create).ToString();

                        FormOperationEnum operationEnum = FormOperationEnum.Create;
                        if (status == "0")
                        {
                            operationEnum = FormOperationEnum.Submit;
                        }
                        else if (status == "1")
                        {
                            operationEnum = FormOperationEnum.Audit;
                        }
                        else if (status == "2")
                        {
                            operationEnum = FormOperationEnum.Close;
                        }

                        // The push covers every bill of the organisation returned by the query.
                        this.CreatePayableFromAllotReceipt(objOrgs, operationEnum);
                    }
                }

                IEnumerable<DynamicObject> entries = orgBills.SelectMany(d => ((DynamicObjectCollection)d["InStockEntry"]).Cast<DynamicObject>());
                decimal totalQty = new decimal();
                decimal totalAbnormalQty = new decimal();
                foreach (var item in entries)
                {
                    // Both abnormal quantities are summed separately and either total above zero
                    // is enough: totals of 0 and 2 still lead on to the notice parameter check.
                    totalQty += Convert.ToDecimal(item["AbnormalQty"]);
                    totalAbnormalQty += Convert.ToDecimal(item["FAbnormalQtyM"]);
                }
                if (totalQty > new decimal(0) || totalAbnormalQty > new decimal(0))
                {
                    string isCrtNoticeFlag = commonService.GetSystemProfile(this.Context, stockOrgId, "JALMEREN_SCMS_OrderSystemParameter", "FIsAutoCreateDistUnusualNotice", false).ToString();
                    if (StringUtils.EqualsIgnoreCase(isCrtNoticeFlag, "true"))
                    {
                        // Like the payable push, the notice push covers all of the organisation's
                        // rows, including bills whose own abnormal quantities are zero.
                        this.CreateDistUnusualNoticeFromAllotReceipt(objOrgs);
                    }
                }
                }
            }
        }

        /// <summary>
        /// 获取Id字符串
        /// </summary>
        /// <param name="objs"></param>
        /// <returns>逗号分隔的Id</returns>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            List<string> Ids = new List<string>();
            foreach (var item in objs)
            {
                // Each Id goes through Int64 so the list holds plain numbers; ids 101 and 102 give
                // "101,102", and an empty array returns an empty string.
                Ids.Add(Convert.ToInt64(item["Id"]).ToString());
            }
            return string.Join(",", Ids);
        }

        /// <summary>
        /// 下推应付单
        /// </summary>
        /// <param name="objs"></param>
        private void CreatePayableFromAllotReceipt(DynamicObjectCollection objs, FormOperationEnum status)
        {
            // The push result is added to this operation's messages; the operation chosen from the
            // organisation's parameter is passed to the helper together with the source and target
            // form ids.
            this.AddMsgResult(BillAutoPushServiceHelper.AutoPush(this.Context, objs, "DE_SCMS_ALLOTRECEIPT", "AP_Payable", ResManager.LoadKDString("下推【应付单】", "016009000000886", SubSystemType.NONE), "DEFAULT", status, (string)null));
        }

        /// <summary>
        /// 下推配送异常通知单
        /// </summary>
        /// <param name="objs"></param>
        private void CreateDistUnusualNoticeFromAllotReceipt(DynamicObjectCollection objs)
        {
            // Unlike the payable push, this one always passes Create and goes through the
            // CDConvertCommon helper.
            this.AddMsgResult(CDConvertCommon.AutoPush(this.Context, objs, "DE_SCMS_ALLOTRECEIPT", "DE_SCMS_DistUnusualNotice"
                , ResManager.LoadKDString("下推【配送异常通知单】", "016009000000887", SubSystemType.NONE), "DEFAULT", FormOperationEnum.Create, ""));
        }

        /// <summary>
        /// 下推配送退货单
        /// </summary>
        /// <param name="objs"></param>
        private void CreateCDRFromDUN(DynamicObjectCollection objs)
        {

            this.AddMsgResult(CDConvertCommon.AutoPush(this.Context, objs, "DE_SCMS_ALLOTRECEIPT", "SAL_RETURNSTOCK", "下推【配送退货单】", "DEFAULT", FormOperationEnum.Create, "4dab5950aad4424fbe8777d415d4e632"));
        }
    }
}
