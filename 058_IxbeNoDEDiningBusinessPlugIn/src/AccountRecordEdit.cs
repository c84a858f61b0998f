/*
 * Kingdee bill plug-in for a reconciliation record form that handles two toolbar actions. The
 * entry-grid button tbCancelDevision cancels reconciliation for the selected rows. It first checks
 * the document status and whether any POS difference-adjustment bill already references one of
 * this record's entry numbers. It then widens the selection to every row sharing a selected GuId
 * and calls AccountRecordServiceHelper.CanCelDevisionData. Finally it either closes the form, or
 * deletes those rows locally and has the server renumber them. The main-toolbar button TBUNQUERYBT
 * maps the focused row's bill type to a source form, finds that form's header FID by PosId and
 * opens it read-only.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// The class holds no fields; every handler reads the current state from this.View and
    /// this.Model when the button is clicked.
    /// </summary>
    [Description("对账记录编辑界面插件")]
    public class AccountRecordEdit : AbstractBillPlugIn
    {
        #region  控件事件
        /// <summary>
        /// 单据体工具条点击
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs first, so the platform's own handling of the bar item happens
            // before the custom branch below.
            base.EntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                //取消对账
                case "tbCancelDevision":
                    {
                        // The status is compared as a string code: only D and A pass. Any other
                        // value shows an error and stops before anything is queried or changed.
                        var docustatus = this.View.Model.GetValue("FDocumentStatus").ToString();
                        if (docustatus != "D" && docustatus != "A")
                        {
                            this.View.ShowErrMessage("仅单据状态为创建和重新审核的单据可以取消对账！");
                            return;
                        }
                        // The header primary key is formatted into the SQL text. The query counts
                        // POS difference-adjustment rows whose FSOURCEBILLNO equals any FNUMBER on
                        // this record's entries.
                        int pkid = Convert.ToInt32(this.View.Model.GetPKValue());
                        string StrComp = string.Format(@"SELECT COUNT(*) CYCOUNT FROM T_TALNOVEL_POSCYTZDJSFS
                    WHERE FSOURCEBILLNO IN (
                    SELECT DISTINCT are.FNUMBER FROM T_TALNOVEL_AccountRecord ar
                    LEFT JOIN dbo.T_TALNOVEL_AccountRecordEntry are ON ar.FID=are.FID
                    WHERE ar.FID = {0})", pkid);
                        // ExecuteScalar falls back to 0 as its default. Any positive count blocks
                        // the cancel for the whole record, not just the selected rows.
                        int strCY = DBUtils.ExecuteScalar<int>(this.Context, StrComp, 0);
                        if (strCY > 0)
                        {
                            this.View.ShowErrMessage("该对账记录的单据已生成POS账单差异调整单，不允许取消对账！");
                            return;
                        }
                        var ety = this.View.BusinessInfo.GetEntryEntity("FEntity");
                        // Selected indexes come from the grid control found by the entry entity's
                        // key and are zero-based positions in the entry collection.
                        var selectRows = (this.View.GetControl<EntryGrid>(ety.Key)).GetSelectedRows();
                        if (selectRows.Count() < 0)
                        {
                            return;
                        }
                        // Indexes are sorted ascending so FirstOrDefault yields the smallest. If
                        // that index is past the end, for example index 3 with 3 rows, the handler
                        // stops.
                        var idxes = selectRows.OrderBy(i => (i)).ToList();
                        var formDrs = this.View.Model.GetEntityDataObject(ety);
                        if (idxes.FirstOrDefault() + 1 > formDrs.Count)
                        {
                            return;
                        }
                        var seldrs = new List<DynamicObject>();
                        foreach (int item in idxes)
                        {
                            seldrs.Add(formDrs[item]);
                        }
                        // Entry ids are read as strings for the service call. An empty selection
                        // ends the handler here with no change.
                        var lstEntryId = seldrs.Select(m => m.GetDynamicObjectItemValue<string>("Id")).ToList();
                        if (lstEntryId.Count == 0)
                        {
                            return;
                        }
                        //获取选中的对账组唯一标识
                        var lstGuId = seldrs.Select(m => m.GetDynamicObjectItemValue<string>("GuId")).ToList();
                        // Rows are grouped by GuId, so picking one row of a group counts the whole
                        // group. Example: rows 0-1 share GuId A and rows 2-4 share B. Selecting
                        // row 2 matches 3 of 5 rows, so the else branch runs; selecting rows 0 and
                        // 2 matches all 5, so the dialog runs.
                        var lstFIdInDeleted = formDrs.Where(p => lstGuId.Contains(p.GetDynamicObjectItemValue<string>("GuId"))).Select(m => m.GetDynamicObjectItemValue<long>("Id")).ToList();
                        // When every row belongs to a selected group, cancelling would empty the
                        // bill, so the user is asked before anything is sent.
                        if (lstFIdInDeleted.Count == formDrs.Count())
                        {
                            // The prompt text is loaded through ResManager by resource key in the
                            // user's locale. The lambda runs once the user answers the Yes/No box.
                            this.View.ShowMessage((string)new LocaleValue(ResManager.LoadKDString("已选中所有对账组，执行取消对账将删除本单据并关闭，是否执行?", "016061000001506", SubSystemType.JM, new object[0]), (this.View.Context).UserLocale.LCID), MessageBoxOptions.YesNo, (msgResult =>
                            {
                                if (msgResult == MessageBoxResult.Yes)
                                {
                                    // Only the selected entry ids are passed, not the rest of
                                    // their groups. Clearing DataChanged keeps the close from
                                    // prompting to save, and the parent view is refreshed before
                                    // this form closes.
                                    AccountRecordServiceHelper.CanCelDevisionData(this.Context, lstEntryId);
                                    this.Model.DataChanged = false;
                                    //关闭本单据并刷新外层界面
                                    this.View.ParentFormView.Refresh();
                                    this.View.Close();
                                }
                                else
                                {
                                    // On No, the event args are marked cancelled and nothing is
                                    // sent to the service.
                                    e.Cancel = true;
                                }
                            }));
                        }
                        else
                        {
                            // 执行取消对账
                            AccountRecordServiceHelper.CanCelDevisionData(this.Context, lstEntryId);
                            //先通过guid查询出来序号
                            // 根据guid查询需要删除的行的seq
                            var lstCheckSeq = formDrs.Where(p => lstGuId.Contains(p.GetDynamicObjectItemValue<string>("GuId"))).Select(m => m.GetDynamicObjectItemValue<int>("seq")).ToList();
                            // Each one-based seq becomes a zero-based index, minus the number of
                            // rows already removed, because every DeleteEntryRow shifts later rows
                            // up. Example: seqs 3, 4, 5 give index 2 three times in turn.
                            var index = 0;
                            foreach (var item in lstCheckSeq)
                            {
                                this.View.Model.DeleteEntryRow("FEntity", item - index - 1);
                                index++;
                            }
                            // The header id is read again as long for sortEntryRow. DataChanged is
                            // cleared afterwards so the local deletions are not seen as unsaved
                            // edits.
                            long FormId = Convert.ToInt64(this.View.Model.GetPKValue());
                            AccountRecordServiceHelper.sortEntryRow(this.Context, FormId);
                            this.Model.DataChanged = false;
                            //防止2行删除被删除了2行
                            var minSelectedRow = this.View.GetControl<EntryGrid>(ety.Key).GetSelectedRows().FirstOrDefault();
                            if (minSelectedRow >= 2)
                            {
                                minSelectedRow = idxes.FirstOrDefault() - 2;
                                var grid = this.View.GetControl<EntryGrid>("FEntity");
                                grid.SetFocusRowIndex(minSelectedRow);
                                this.View.Model.SetEntryCurrentRowIndex("FEntity", minSelectedRow);
                            }
                        }
                        // Ends the cancel case; no other entry bar item keys are handled here.
                        break;
                    }
            }
        }
        /// <summary>
        /// 单据体序列号排序
        /// </summary>
        private void BomSeqSort()
        {
            // Model开始初始化
            this.View.Model.BeginIniti();
            EntryEntity entryEntity = this.Model.BillBusinessInfo.GetEntryEntity("FEntity");
            if (entryEntity == null)
            {
                return;
            }
            // Rows are ordered by seq read as int, then numbered 1, 2, 3 in that order. Each
            // sorted row is matched back by its seq read as a string, and the first match takes
            // the new number. Example: rows with seqs 5, 2, 9 become 2, 1, 3.
            DynamicObjectCollection entityDataObject = this.View.Model.GetEntityDataObject(entryEntity);
            // 业务排序
            List<DynamicObject> list = (from q in entityDataObject orderby q.GetDynamicObjectItemValue<int>("seq", 0) select q).ToList<DynamicObject>();
            // 序列号直接排1234；不做类似BOM的修改规则排序
            int seqNo = 1;
            foreach (DynamicObject sortedRow in list)
            {
                var itemSeq = sortedRow.GetDynamicObjectItemValue<string>("seq");
                foreach (DynamicObject item in entityDataObject)
                {
                    // With distinct positive seqs, a renumbered row never collides with a later
                    // lookup, because the new number k is below every seq still to be matched.
                    if (item.GetDynamicObjectItemValue<string>("seq") == itemSeq)
                    {
                        item.SetDynamicObjectItemValue("Seq", seqNo);
                        break;
                    }
                }
                seqNo++;
            }
            // Model初始化完成
            this.View.Model.EndIniti();
            // 刷新界面
            this.View.UpdateView("FEntity");
        }
        /// <summary>
        /// 工具条按钮点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            //针对明细查询单据
            switch (e.BarItemKey.ToUpperInvariant())
            {
                
                // The key is upper-cased before the switch, so this case matches the button key in
                // any letter case.
                case "TBUNQUERYBT":
                    {
                        // The model's current row index selects the row from the FEntity
                        // collection on DataObject. Each of the three fields below becomes an
                        // empty string when null.
                        var focusRowIndex = this.View.Model.GetEntryCurrentRowIndex("FEntity");
                        var dyFocusRow = this.Model.DataObject["FEntity"]as DynamicObjectCollection;
                        var FPosId = dyFocusRow[focusRowIndex]["PosId"] == null ? "" : dyFocusRow[focusRowIndex]["PosId"].ToString();
                        var FBillTypeId = dyFocusRow[focusRowIndex]["BillType_Id"] == null ? "" : dyFocusRow[focusRowIndex]["BillType_Id"].ToString();
                        var FSettleType_Id = dyFocusRow[focusRowIndex]["SettleType_Id"] == null ? "" : dyFocusRow[focusRowIndex]["SettleType_Id"].ToString();
                        // Both PosId and bill type are required. SettleType_Id is only consulted
                        // in the cash branch.
                        if (!string.IsNullOrEmpty(FPosId) && !string.IsNullOrEmpty(FBillTypeId))
                        {
                            string formid = string.Empty;
                            string pkid = string.Empty;
                            string sql=string.Empty;
                            DynamicObjectCollection dyTopSql;
                            // Each known bill type sets a form id and a query joining a source
                            // entry table to its header to find the FID. An unknown type leaves
                            // formid empty, so the guard after the switch returns.
                            switch (FBillTypeId)
                            {
                                //微信
                                case "5ab88fd39f2d86":
                                    formid = "JALMEREN_TALNOVEL_WeChatOriginalList";
                                    sql = @"SELECT b.FID FROM T_TALNOVEL_WeChatOriginalListEntity a
 LEFT JOIN T_TALNOVEL_WeChatOriginalList b  ON a.FID=b.FID
  WHERE a.FEntryID=@PosId";
                                    dyTopSql = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@PosId", KDDbType.String, FPosId));
                                    // pkid is set only when exactly one row comes back. Zero or
                                    // several matches leave it empty, and no form opens.
                                    if (dyTopSql != null && dyTopSql.Count == 1)
                                    {
                                        pkid = dyTopSql[0]["FID"] == null ? "" : dyTopSql[0]["FID"].ToString();
                                    }
                                    break;
                                //支付宝
                                case "5ab9e22d7669d3":
                                    formid = "JALMEREN_TALNOVEL_AlipayOriginalList";
                                    sql = @"SELECT b.FID FROM T_TALNOVEL_AlipayOriginalListEntity a
 LEFT JOIN T_TALNOVEL_AlipayOriginalList b  ON a.FID=b.FID
  WHERE a.FEntryID=@PosId";
                                    dyTopSql = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@PosId", KDDbType.String, FPosId));
                                    if (dyTopSql != null && dyTopSql.Count == 1)
                                    {
                                        pkid = dyTopSql[0]["FID"] == null ? "" : dyTopSql[0]["FID"].ToString();
                                    }
                                    break;
                                //现金
                                case "5adf1943b1f175":
                                    // Here PosId is compared with a key built by concatenating two
                                    // ids as VARCHAR(20) text, for example 123 and 45 give 12345.
                                    // For settle types 80005 and 80006 the key is bill id plus
                                    // shop id from POS_BILLInfo. Otherwise it is balance id plus
                                    // shop id from POS_BILLBALANCE.
                                    formid = "JALMEREN_POSBILLINFO";
                                    if (FSettleType_Id == "80005" || FSettleType_Id == "80006")
                                    {
                                        sql = @"SELECT b.FID FROM POS_BILLBALANCE a
 LEFT JOIN POS_BILLInfo b  ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID
  WHERE CONVERT(VARCHAR(20), b.billid)+CONVERT(VARCHAR(20), b.FSHOPID)=@PosId";
                                    }
                                    else
                                    {
                                        sql = @"SELECT b.FID FROM POS_BILLBALANCE a
 LEFT JOIN POS_BILLInfo b  ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID
  WHERE CONVERT(VARCHAR(20), a.BLNCID)+CONVERT(VARCHAR(20), a.FSHOPID)=@PosId";
                                    }
                                    // The result goes into a separate variable, but the
                                    // exactly-one-row rule is the same as in the other branches.
                                    DynamicObjectCollection dyTopSql2 = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@PosId", KDDbType.String, FPosId));
                                    if (dyTopSql2 != null && dyTopSql2.Count == 1)
                                    {
                                        pkid = dyTopSql2[0]["FID"] == null ? "" : dyTopSql2[0]["FID"].ToString();
                                    }
                                    break;
                                //美团外卖
                                case "5b4d8bd80eb550":
                                    formid = "JALMEREN_MTTakeAwayBill";
                                    sql = @"SELECT b.FID FROM T_TALNOVEL_MTTakeAwayEntry a
 LEFT JOIN T_TALNOVEL_MTTakeAway b  ON a.FID=b.FID
  WHERE a.FEntryID=@PosId";
                                    dyTopSql = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@PosId", KDDbType.String, FPosId));
                                    if (dyTopSql != null && dyTopSql.Count == 1)
                                    {
                                        pkid = dyTopSql[0]["FID"] == null ? "" : dyTopSql[0]["FID"].ToString();
                                    }
                                    break;
                                //饿了么外卖
                                case "5b4d8c2c0eb59c":
                                    formid = "JALMEREN_ELMTakeAwayBill";
                                    sql = @"SELECT b.FID FROM T_TALNOVEL_ELMTakeAwayEntry a
 LEFT JOIN T_TALNOVEL_ELMTakeAway b  ON a.FID=b.FID
  WHERE a.FEntryID=@PosId";
                                    dyTopSql = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@PosId", KDDbType.String, FPosId));
                                    if (dyTopSql != null && dyTopSql.Count == 1)
                                    {
                                        pkid = dyTopSql[0]["FID"] == null ? "" : dyTopSql[0]["FID"].ToString();
                                    }
                                    break;
                            }
                            // Opening requires both a form id from the switch and an FID from its
                            // query; otherwise the click does nothing.
                            if (string.IsNullOrEmpty(formid) || string.IsNullOrEmpty(pkid))
                            {
                                return;
                            }
                            // The source document opens in VIEW status on a new main tab, with
                            // PKey set to the FID string found above.
                            BillShowParameter formListParameter = new BillShowParameter();
                            formListParameter.Status = OperationStatus.VIEW;
                            formListParameter.OpenStyle.ShowType = ShowType.MainNewTabPage; //打开新标签页
                            formListParameter.FormId = formid; // 业务对象表单Id
                            formListParameter.PKey = pkid;
                            this.View.ShowForm(formListParameter);
                        }
                        // Any other toolbar key falls through the switch and only the base
                        // handler's behaviour applies.
                        break;
                    }
            }
        }
        #endregion
    }
}
