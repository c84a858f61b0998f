/*
 * Hooks the MergeBill and SplitBill operations of a list view for the DE_SCMS_ReturnGoods form,
 * acting after the platform has run them. AfterDoOperation dispatches on the operation name: a
 * merge must pass SatisfyBillMergeConditions before MergeBill runs, while a split goes straight to
 * SplitBill, which does its own checks on the single selected bill. Both paths look up a named
 * conversion rule that maps the form onto itself. They hand the selected rows to
 * MergeOrSplitBillServiceHelper.ReturnGoodsMergeOrSplitBill with mode "M" or "S", refresh the list
 * and show the BillNo of the first returned bill. A failed check shows a notice and stops before
 * the helper is called.
 */
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    using Kingdee.BOS;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Bill;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
    using Kingdee.BOS.Core.Enums;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.List.PlugIn;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.ConvertElement;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.ServiceHelper;
    using IxbeNo.DE.ServiceHelper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    [Description("门店退货申请单列表")]
    public class ReturnGoodsList : AbstractListPlugIn
    {
        /// <summary>
        /// Operation names other than MergeBill and SplitBill return without work, and a null
        /// operation name skips both branches.
        /// </summary>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            string operation;
            if ((operation = e.Operation.Operation) != null)
            {
                if (!(operation == "MergeBill"))
                {
                    if (!(operation == "SplitBill"))
                    {
                        return;
                    }
                }
                else
                {
                    if (this.SatisfyBillMergeConditions())
                    {
                        this.MergeBill();
                        return;
                    }
                    // The merge checks have already shown their own error, so the operation is
                    // marked failed and the platform's result message is suppressed.
                    e.ExecuteResult = false;
                    e.OperationResult.IsShowMessage = false;
                    return;
                }
                // Only SplitBill reaches this call, because the MergeBill branch returns on both
                // outcomes.
                this.SplitBill();
            }
        }

        /// <summary>
        /// Runs three checks in order and returns false at the first that fails, after showing its
        /// message: fewer than two selected primary keys, any bill not in the required status, or
        /// more than one bill type.
        /// </summary>
        private bool SatisfyBillMergeConditions()
        {
            ListSelectedRowCollection selectedRowsInfo = ListView.SelectedRowsInfo;
            if (selectedRowsInfo.GetPrimaryKeyValues().Length < 2)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("请选择2张以上的单据记录进行合并！", "016061000001052", SubSystemType.SCM, new object[0]), "", MessageBoxType.Notice);
                return false;
            }
            // The selected keys are joined into an IN list, so keys 100 and 101 give the filter
            // "FID in (100,101)".
            QueryBuilderParemeter query = new QueryBuilderParemeter
            {
                FormId = "DE_SCMS_ReturnGoods",
                SelectItems = SelectorItemInfo.CreateItems("FDocumentStatus,FCancelStatus,FBillTypeID,FSrcBillNo"),
                FilterClauseWihtKey = string.Format("FID in ({0})", string.Join(",", selectedRowsInfo.GetPrimaryKeyValues()))
            };
            DynamicObjectCollection selectedBills = QueryServiceHelper.GetDynamicObjectCollection(base.Context, query, null);
            int count = 0;
            // A bill is counted if either FDocumentStatus or FCancelStatus differs from "A", so
            // one such bill is enough to refuse the merge.
            count = selectedBills.Where(p => (!object.Equals(p["FDocumentStatus"], "A") || !object.Equals(p["FCancelStatus"], "A"))).Count();
            if (count > 0)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("创建、且未作废的单据才允许合并，请重新选择！", "016061000001053", SubSystemType.SCM, new object[0]), "", MessageBoxType.Notice);
                return false;
            }
            count = 0;
            // Counts distinct FBillTypeID values, so bills with types X, X and Y give 2 and the
            // merge is refused.
            count = (from p in selectedBills select p["FBillTypeID"]).Distinct<object>().Count<object>();
            if (count > 1)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("单据类型相同的单据才能进行合并，请重新选择！", "016061000001054", SubSystemType.SCM, new object[0]), "", MessageBoxType.Notice);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds ReturnGoodsMergeConvertRule among the rules from DE_SCMS_ReturnGoods to itself. If
        /// it is not found, the user is asked to enable the conversion flow instead.
        /// </summary>
        private void MergeBill()
        {
            GetListSelectRowsData("DE_SCMS_ReturnGoods");
            IEnumerable<ConvertRuleElement> convertRules = ConvertServiceHelper.GetConvertRules(this.View.Context, "DE_SCMS_ReturnGoods", "DE_SCMS_ReturnGoods");
            ConvertRuleElement element = convertRules.FirstOrDefault<ConvertRuleElement>(t => t.Key == "ReturnGoodsMergeConvertRule");
            if ((element == null) || (convertRules.Count<ConvertRuleElement>() == 0))
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先启用单据转换流程！", "016061000000935", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
            }
            else
            {
                // Builds a new selection from each row's primary key, row key and form ID with an
                // empty second argument. The split path, by contrast, passes the list's selection
                // as it is.
                ListSelectedRowCollection rows = new ListSelectedRowCollection();
                foreach (ListSelectedRow row2 in ListView.SelectedRowsInfo)
                {
                    ListSelectedRow item = new ListSelectedRow(row2.PrimaryKeyValue, string.Empty, row2.RowKey, row2.FormID);
                    rows.Add(item);
                }
                // Mode "M" with empty table and key-column names asks the helper for a merge of
                // the copied rows.
                DynamicObject[] objArray = MergeOrSplitBillServiceHelper.ReturnGoodsMergeOrSplitBill(Context, element, ListView.BillBusinessInfo, rows, "M", "", "");
                // The list is refreshed before the success notice, which reads the BillNo of the
                // first returned object.
                ListView.Refresh();
                this.View.ShowNotificationMessage(ResManager.LoadKDString("单据合并成功! 新单单据编码是", "016061000000936", SubSystemType.SCM, new object[0]) + objArray[0]["BillNo"].ToString(), "", MessageBoxType.Notice);
            }
        }

        /// <summary>
        /// Splits only when exactly one bill is selected, its DocumentStatus is not Z, B or C, and
        /// not all of its ReqEntry rows are selected. The split then uses
        /// ReturnGoodsSplitConvertRule.
        /// </summary>
        private void SplitBill()
        {
            ListSelectedRowCollection selectedRowsInfo = ListView.SelectedRowsInfo;
            if (selectedRowsInfo.GetPrimaryKeyValues().Length != 1)
            {
                this.View.ShowErrMessage("", ResManager.LoadKDString("不允许同时对多张申请单进行拆分，请重新选择。", "016061000000937", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
            }
            else
            {
                ListSelectedRow row = selectedRowsInfo.First<ListSelectedRow>();
                long billId = 0L;
                // If the key does not parse, billId stays 0 and LoadSingle is called with 0.
                long.TryParse(row.PrimaryKeyValue, out billId);
                // Loads the whole bill so its DocumentStatus and its ReqEntry rows can be read
                // below.
                DynamicObject returnBill = BusinessDataServiceHelper.LoadSingle(ListView.Context, billId, ListView.BillBusinessInfo.GetDynamicObjectType(), null);
                string documentStatus = returnBill["DocumentStatus"] as string;
                // Each of the statuses Z, B and C gets its own notice and ends the split. Any
                // other status goes on to the row check.
                if (documentStatus.Equals("Z"))
                {
                    this.View.ShowMessage(ResManager.LoadKDString("暂存不允许拆分", "016061000000938", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                }
                else if (documentStatus.Equals("B"))
                {
                    this.View.ShowMessage(ResManager.LoadKDString("审核中不允许拆分", "016061000000939", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                }
                else if (documentStatus.Equals("C"))
                {
                    this.View.ShowMessage(ResManager.LoadKDString("已审核不允许拆分", "016061000000940", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                }
                else
                {
                    int count = (returnBill["ReqEntry"] as DynamicObjectCollection).Count;
                    // Compares the number of selected entry keys with the bill's row count. With 3
                    // rows, selecting 2 goes ahead, but selecting 3 is refused, so at least one
                    // row must stay unselected.
                    if (selectedRowsInfo.GetEntryPrimaryKeyValues().Length >= count)
                    {
                        this.View.ShowErrMessage("", ResManager.LoadKDString("不允许对一张单据的所有记录行进行拆分。", "016061000000941", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                    }
                    else
                    {
                        IEnumerable<ConvertRuleElement> convertRules = ConvertServiceHelper.GetConvertRules(this.View.Context, "DE_SCMS_ReturnGoods", "DE_SCMS_ReturnGoods");
                        // As with the merge, a missing split rule leads to the prompt to enable
                        // the conversion flow.
                        ConvertRuleElement splitRule = convertRules.FirstOrDefault<ConvertRuleElement>(t => t.Key == "ReturnGoodsSplitConvertRule");
                        if (splitRule == null)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先启用单据转换流程！", "016061000000935", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                            return;
                        }
                        // The table name of the FEntity entry and the FEntryID key column are
                        // passed with mode "S", so the helper can address the selected entry rows.
                        EntryEntity entityNode = ListView.BillBusinessInfo.GetEntryEntity("FEntity");
                        DynamicObject[] objArray = MergeOrSplitBillServiceHelper.ReturnGoodsMergeOrSplitBill(Context, splitRule, ListView.BillBusinessInfo, selectedRowsInfo, "S", entityNode.TableName, "FEntryID");
                        ListView.Refresh();
                        this.View.ShowNotificationMessage(ResManager.LoadKDString("单据拆分成功! 新单单据编码是", "016061000000942", SubSystemType.SCM, new object[0]) + objArray[0]["BillNo"].ToString(), "", MessageBoxType.Notice);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the full objects for every selected primary key, using the object type built from
        /// the metadata of the given form ID.
        /// </summary>
        public DynamicObject[] GetListSelectRowsData(string formID)
        {
            ListSelectedRowCollection selectedRowsInfo = ListView.SelectedRowsInfo;
            string[] primaryKeyValues = selectedRowsInfo.GetPrimaryKeyValues();
            FormMetadata formMetaData = MetaDataServiceHelper.GetFormMetaData(this.Context, formID);
            return BusinessDataServiceHelper.Load(this.Context, primaryKeyValues, formMetaData.BusinessInfo.GetDynamicObjectType());
        }
    }
}
