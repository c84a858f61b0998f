/*
 * List plugin for the takeaway order account record and difference lists; its
 * cancel-reconciliation button deletes whole documents or selected entries through the service
 * helper. Every selected row must have status A or D before the Yes/No prompt appears. In header
 * mode, GetSourceBillNo reads the source order and POS numbers from the entry table by SQL. In
 * entry mode, they come from the list's own data for the selected rows. After a successful
 * entry-mode delete, the affected documents are reloaded, renumbered by BomSeqSort and saved. The
 * list refreshes at the end of the confirmed path unless no source numbers were found.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Business;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖订单对账记录单和差异单列表插件")]
    public class TakeAwayOrderAccountList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Only tbCancelAccount is handled here; any other key passes through with no action.
            switch (e.BarItemKey)
            {
                case "tbCancelAccount":
                    ListSelectedRowCollection selectRows = this.ListView.SelectedRowsInfo;

                    // With no selection, the click is ignored without any message.
                    if (selectRows.Count == 0) return;
                    // The status is read from each list row's underlying object. The first row
                    // with any other status stops the whole action before the prompt appears.
                    foreach(var i in selectRows)
                    {
                        var dataRow = i.DataRow as DynamicObjectDataRow;
                        var row = dataRow.DynamicObject;
                        if (row["FDOCUMENTSTATUS"].ToString() != "A" && row["FDOCUMENTSTATUS"].ToString() != "D")
                        {
                            this.View.ShowErrMessage("仅单据状态为创建和重新审核的单据可以取消对账！", "", MessageBoxType.Error);
                            return;
                        }
                    }
                    // 是否取消对账？
                    this.View.ShowMessage("是否取消对账?", MessageBoxOptions.YesNo, delegate (MessageBoxResult msgResult)
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {

                            string formId = View.BillBusinessInfo.GetForm().Id;
                            List<string> lstId = selectRows.GetPrimaryKeyValues().ToList();
                            // The first selected row decides the mode for all rows. No entry key
                            // means header rows, so whole documents are cancelled and the entry
                            // list passed on is null.
                            if (ObjectUtils.IsNullOrEmpty(selectRows[0].EntryEntityKey))
                            {
                                ResponseInfo result = null;
                                List<string> entrySeqList = GetSourceBillNo(lstId, formId);
                                // Returning here when no source numbers exist also skips the list
                                // refresh at the end of the callback.
                                if (entrySeqList == null || entrySeqList.Count == 0) return;

                                switch (formId)
                                {
                                    case "JALMEREN_TakeAwayOrderAccountRecord":
                                        result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountRecord(this.Context, lstId, null, entrySeqList);
                                        break;

                                    //差异页面
                                    case "JALMEREN_TakeAwayOrderAccountDiff":
                                        result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountDiff(this.Context, lstId, null, entrySeqList);
                                        break;
                                }
                                if (result.Result)
                                {
                                    this.View.ShowErrMessage("取消对账成功！", "", MessageBoxType.Notice);
                                }
                                else
                                {
                                    this.View.ShowErrMessage($"取消对账失败！失败原因：{result.ReturnValue}", "", MessageBoxType.Notice);
                                }
                            }
                            else
                            {
                                ResponseInfo result = null;
                                // Entry mode passes the selected entries' primary keys along with
                                // the header keys, so that only those entries are cancelled.
                                List<string> lstSeqId = selectRows.GetEntryPrimaryKeyValues().ToList();
                                List<string> sourceBillNoList = new List<string>();
                                // GetData returns the list data behind the selected rows, and the
                                // order and POS numbers are taken from it.
                                DynamicObjectCollection data = this.ListModel.GetData(selectRows);
                                var IstOrderBillNos = data.Select(m => CommonExpand.GetDynamicObjectItemValue<string>(m, "FOrderBillNo")).Where(p => !string.IsNullOrWhiteSpace(p)).ToList();//订单号列表
                                if (IstOrderBillNos.Count > 0)
                                {
                                    sourceBillNoList.AddRange(IstOrderBillNos); //里面存在null ，查询无法通过
                                }
                                var IstPOSBillNo = data.Select(m => CommonExpand.GetDynamicObjectItemValue<string>(m, "FPOSBillNo")).Where(p => !string.IsNullOrWhiteSpace(p)).ToList();//POS订单号列表
                                if (IstPOSBillNo.Count > 0)
                                {
                                    sourceBillNoList.AddRange(IstPOSBillNo);
                                }
                                if (sourceBillNoList.Count == 0) return;

                                switch (formId)
                                {
                                    case "JALMEREN_TakeAwayOrderAccountRecord":
                                        result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountRecord(this.Context, lstId, lstSeqId, sourceBillNoList);
                                        break;

                                    //差异页面
                                    case "JALMEREN_TakeAwayOrderAccountDiff":
                                        result = TakeAwayBillServiceHelper.DeleteTakeAwayOrderAccountDiff(this.Context, lstId, lstSeqId, sourceBillNoList);
                                        break;
                                }
                                if (result.Result)
                                {
                                    this.View.ShowErrMessage("取消对账成功！", "", MessageBoxType.Notice);
                                    // 根据Id重新排序SEQ
                                    var primaryKeys = selectRows.GetPrimaryKeyValues();
                                    var mm = MetaDataServiceHelper.GetFormMetaData(this.Context, View.BillBusinessInfo.GetForm().Id);
                                    var billList = BusinessDataServiceHelper.Load(this.Context, primaryKeys, mm.BusinessInfo.GetDynamicObjectType());
                                    // 顺序排序
                                    foreach (var dr in billList)
                                    {
                                        var dataEntry = dr["FEntity"] as DynamicObjectCollection;
                                        // 按照序列顺序重新排序
                                        BomSeqSort(dataEntry);
                                    }

                                    // Save is called only when Load returned at least one
                                    // document.
                                    if (billList.Count() > 0)
                                    {
                                        BusinessDataServiceHelper.Save(this.View.Context, billList);
                                    }
                                }
                                else
                                {
                                    this.View.ShowErrMessage($"取消对账失败！失败原因：{result.ReturnValue}", "", MessageBoxType.Notice);
                                }
                            }
                            // 刷新单据
                            this.ListView.GetMenu("ToolBar").ItemClick("tbRefresh");
                        }
                    }, "", MessageBoxType.Notice);
                    break;
            }
        }

        /// <summary>
        /// 获取对账记录或者差异表分录的来源单号
        /// </summary>
        /// <param name="lstId"></param>
        /// <param name="formId"></param>
        /// <returns></returns>
        private List<string> GetSourceBillNo(List<string> lstId, string formId)
        {
            List<string> sourceBillNoList = new List<string>();
            string sql = string.Empty;
            // Ids are joined for an IN list with quotes doubled and null as empty; e.g. ids 5 and
            // 6 give 5','6, which the SQL wraps in outer quotes.
            string idList = string.Join("','", lstId.Select(id => (id ?? "").Replace("'", "''")).ToArray());
            // The form id picks which entry table holds the source numbers: the record table or
            // the difference table.
            switch (formId)
            {
                case "JALMEREN_TakeAwayOrderAccountRecord":
                    sql = $"select FOrderBillNo,FPOSBillNo from T_TALNOVEL_TakeAwayOrderAccRecEntry where FID in ('{idList}')";
                    break;

                //差异页面
                case "JALMEREN_TakeAwayOrderAccountDiff":
                    sql = $"select FOrderBillNo,FPOSBillNo from T_TALNOVEL_TakeAwayOrderAccDifEntry where FID in ('{idList}')";
                    break;
            }

            DynamicObjectCollection da = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Both columns of each row go into one list, with blanks skipped and repeats added
            // only once; e.g. rows (O1, P1) and (O1, empty) give O1, P1.
            if (da != null && da.Count > 0)
            {
                foreach (DynamicObject row in da)
                {
                    if (!sourceBillNoList.Contains(row["FOrderBillNo"].ToString()) && !string.IsNullOrWhiteSpace(row["FOrderBillNo"].ToString()))
                    {
                        sourceBillNoList.Add(row["FOrderBillNo"].ToString());
                    }
                    if (!sourceBillNoList.Contains(row["FPOSBillNo"].ToString()) && !string.IsNullOrWhiteSpace(row["FPOSBillNo"].ToString()))
                    {
                        sourceBillNoList.Add(row["FPOSBillNo"].ToString());
                    }
                }
            }
            // An empty list tells the caller that there is nothing to cancel.
            return sourceBillNoList;
        }

        /// <summary>
        /// 删除多个分录行时，重新排序seq
        /// </summary>
        /// <param name="dataEntry"></param>
        private void BomSeqSort(DynamicObjectCollection dataEntry)
        {
            // 得到按照序列顺序升序
            var seqDataEntrys = dataEntry.OrderBy(q => q.GetDynamicObjectItemValue<int>("seq", 0)).ToList();
            // start is the next new number, and each row in ascending seq order takes it in turn;
            // e.g. seqs 1, 3 and 4 become 1, 2 and 3.
            int start = 1;
            foreach (var bomentryRow in seqDataEntrys)
            {
                // 数据源头 ，顺序
                var oldBomSeq = bomentryRow.GetDynamicObjectItemValue<string>("seq");
                // Rows are matched by seq compared as text. The first match in the collection's
                // own order is renumbered, and the inner loop stops there.
                foreach (var botmentryrow in dataEntry)
                {
                    var seq = botmentryrow.GetDynamicObjectItemValue<string>("seq");
                    if (seq == oldBomSeq)
                    {
                        botmentryrow.SetDynamicObjectItemValue("Seq", start);
                        break;
                    }
                }
                start++;
            }
        }
    }
}
