/*
 * Edit plugin shared by the takeaway order account record and difference forms; its entry toolbar
 * button cancels reconciliation for the selected entry rows. After a status check, it gathers the
 * selected rows' entry ids and their order and POS bill numbers. It then calls the service helper
 * delete method chosen by the form id. Selecting every row deletes the whole document after a
 * confirmation and closes the form. A partial selection removes only those rows from the model and
 * then renumbers FSEQ in the database through sortEntryRow.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.App.Data;
namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖订单对账记录单和差异单编辑插件")]
    public class TakeAwayOrderAccountEdit : AbstractBillPlugIn
    {
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbCancelAccount":
                    // Only status codes D and A may be cancelled; the message names them as
                    // created and re-audit.
                    var FDocumentStatus = Model.GetValue("FDocumentStatus").ToString();
                    if (FDocumentStatus != "D" && FDocumentStatus != "A")
                    {
                        View.ShowErrMessage("仅单据状态为创建和重新审核的单据可以取消对账！", "", MessageBoxType.Error);
                        return;
                    }
                    // The form id is taken once here and later picks both the service method and
                    // the entry table to renumber.
                    string formId = View.BillBusinessInfo.GetForm().Id;
                    EntryEntity EntryEntity = this.View.BusinessInfo.GetEntryEntity("FEntity");
                    int[] rows = View.GetControl<EntryGrid>(EntryEntity.Key).GetSelectedRows();
                    if (rows.Count() < 0) return;
                    // Grid indexes are sorted ascending so that the deletion loop and the focus
                    // step can take the first index as the lowest.
                    List<int> selectRows = rows.OrderBy(i => i).ToList();
                    var dataEntity = Model.GetEntityDataObject(EntryEntity);
                    // If even the lowest selected index is past the last loaded entry, the
                    // selection does not match the model and nothing is done.
                    if (selectRows.FirstOrDefault() + 1 > dataEntity.Count)
                    {
                        return;
                    }
                    List<DynamicObject> selectEntryRows = new List<DynamicObject>();
                    foreach (var i in selectRows)
                    {
                        selectEntryRows.Add(dataEntity[i]);
                    }
                    // lstId holds just this document's primary key; lstEntrySeq, despite its name,
                    // holds the selected entries' Id values.
                    List<string> lstId = new List<string> { View.Model.GetPKValue().ToString() };
                    List<string> lstEntrySeq = selectEntryRows.Select(m => CommonExpand.GetDynamicObjectItemValue<string>(m, "Id")).ToList();
                    if (lstEntrySeq.Count == 0) return;
                    List<string> sourceBillNoList = new List<string>();
                    // Source numbers are the non-blank order numbers followed by the non-blank POS
                    // numbers; if there are none of either, the click does nothing.
                    List<string> ListOrderBillNo = selectEntryRows.Select(m => CommonExpand.GetDynamicObjectItemValue<string>(m, "FOrderBillNo")).Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
                    if (ListOrderBillNo.Count > 0)
                    {
                        sourceBillNoList.AddRange(ListOrderBillNo);
                    }
                    List<string> ListPOSBillNo = selectEntryRows.Select(m => CommonExpand.GetDynamicObjectItemValue<string>(m, "FPOSBillNo")).Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
                    if (ListPOSBillNo.Count > 0)
                    {
                        sourceBillNoList.AddRange(ListPOSBillNo);
                    }
                    if (sourceBillNoList.Count == 0) return;
                    // Selecting every entry is handled as deleting the whole document, so the
                    // service gets null instead of the entry list.
                    if (selectEntryRows.Count == dataEntity.Count)
                    {
                        this.View.ShowMessage("已选中所有明细，取消对账将删除本单据，是否执行?", MessageBoxOptions.YesNo, delegate (MessageBoxResult msgResult)
                        {
                            if (msgResult == MessageBoxResult.Yes)
                            {
                                ResponseInfo result = null;
                                switch (formId)
                                {
                                    case "JALMEREN_TakeAwayOrderAccountRecord":
                                        result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountRecord(this.Context, lstId, null, sourceBillNoList);
                                        break;

                                    //差异页面
                                    case "JALMEREN_TakeAwayOrderAccountDiff":
                                        result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountDiff(this.Context, lstId, null, sourceBillNoList);
                                        break;
                                }
                                if (result.Result)
                                {
                                    View.ShowErrMessage("取消对账成功！", "", MessageBoxType.Notice);
                                    // DataChanged is cleared before Close so the removed document
                                    // is not treated as edited. The parent view is refreshed so
                                    // that it reflects the deletion.
                                    Model.DataChanged = false;
                                    View.ParentFormView.Refresh();
                                    View.Close();
                                }
                                else
                                {
                                    View.ShowErrMessage($"取消对账失败！失败原因：{result.ReturnValue}", "", MessageBoxType.Notice);
                                }
                            }
                            else
                            {
                                // Answering No sets Cancel on the original click arguments, and no
                                // service call is made.
                                e.Cancel = true;
                                return;
                            }
                        }, "", MessageBoxType.Notice);

                    }
                    else
                    {
                        ResponseInfo result = null;
                        switch (formId)
                        {
                            case "JALMEREN_TakeAwayOrderAccountRecord":
                                result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountRecord(this.Context, lstId, lstEntrySeq, sourceBillNoList);
                                break;

                            //差异页面
                            case "JALMEREN_TakeAwayOrderAccountDiff":
                                result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountDiff(this.Context, lstId, lstEntrySeq, sourceBillNoList);
                                break;
                        }
                        // The seq values are 1-based positions. They follow the ascending
                        // selection order and are read before any row is removed.
                        var lstSeq = selectEntryRows.Select(m => CommonExpand.GetDynamicObjectItemValue<int>(m, "seq")).ToList();//选中分录的顺序号列表
                        if (result.Result)
                        {
                            View.ShowErrMessage("取消对账成功！", "", MessageBoxType.Notice);
                            // 删除选中的行
                            int j = 0;
                            // Each deletion shifts later rows up by one, so the index is seq minus
                            // one minus the number of rows already removed; e.g. seqs 2, 4 and 5
                            // delete index 1, then 2, then 2.
                            foreach (var i in lstSeq)
                            {
                                // 实际删除顺序号：顺序号和循环次数j同时锁定递增删除
                                Model.DeleteEntryRow("FEntity", i - j - 1);
                                j++;
                            }
                            // The primary key is converted to a long because sortEntryRow writes
                            // it into the SQL as a number.
                            long fid = Convert.ToInt64(View.Model.GetPKValue());
                            // Renumbers FSEQ of this document's own entry table after the
                            // partial cancel so the stored lines run 1..n without gaps.
                            sortEntryRow(Context, fid, formId == "JALMEREN_TakeAwayOrderAccountDiff" ? "T_TALNOVEL_TakeAwayOrderAccDifEntry" : "T_TALNOVEL_TakeAwayOrderAccRecEntry");
                            // DataChanged is cleared after the model removals so that they are not
                            // left as pending edits on the form.
                            Model.DataChanged = false;
                            // Focus moves only when the grid still reports a selected index of 1
                            // or more. It goes to the row just above the first removed one; e.g. a
                            // first removed index of 3 puts focus on index 2.
                            int index = View.GetControl<EntryGrid>(EntryEntity.Key).GetSelectedRows().FirstOrDefault();
                            if (index >= 1)
                            {
                                // 设置焦点以及选中行
                                var seq = selectRows.FirstOrDefault() - 1;
                                var entryGridctl = View.GetControl<EntryGrid>("FEntity");
                                entryGridctl.SetFocusRowIndex(seq);
                                Model.SetEntryCurrentRowIndex("FEntity", seq);
                            }
                        }
                        else
                        {
                            View.ShowErrMessage($"取消对账失败！失败原因：{result.ReturnValue}", "", MessageBoxType.Notice);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 按顺序重新编排分录序号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fid"></param>
        public void sortEntryRow(Context ctx, long fid, string entryTable)
        {
            // Renumbers FSEQ in the given entry table with row_number in the old order; e.g.
            // seqs 1, 3, 4 become 1, 2, 3. The dialect marker sends the SQL to the database as
            // written.
            string sql = string.Format("/*dialect*/ With T As (SELECT row_number() over(order by  fseq) AS rowNumber,fseq FROM {1} WHERE FID = {0} ) Update T Set FSEQ=rowNumber;", fid, entryTable);
            // This runs straight against the database, so the loaded model keeps its own seq
            // values until it is reloaded.
            DBUtils.Execute(ctx, sql);
        }
    }
}
