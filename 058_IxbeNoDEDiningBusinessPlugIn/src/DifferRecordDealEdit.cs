/*
 * Lets a user load difference records for a date range and a set of organizations, copy one row's
 * confirmed amount to later rows, and write all confirmed amounts back to the database while
 * setting each affected bill's status and booked amount. OnLoad reads the calling form's ID to
 * choose one of three business kinds in businessDistinguish. That kind then selects the query
 * helper, the session table name and the tables the MERGE statements update. Report callers pass
 * the dates and organizations as open parameters, while record callers get them from a modal
 * filter form. Both paths fill beginDate, endDate and forgidList and then call
 * QueryDataAndSetEntity, which fills the header and the FDifferEntity grid. The FilterChanged
 * custom event records which grid rows are visible, so the batch-set button touches only those
 * rows. The audit-all path copies the grid into a DataTable, bulk-inserts it into a session table,
 * runs two MERGE statements in one transaction and then drops the table.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Transactions;
using System.Linq;



namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("差异数据批量处理表单插件")]
    public class DifferRecordDealEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Date range passed to the difference query and shown in the header; set either from open
        /// parameters or from the filter form's return value.
        /// </summary>
        DateTime beginDate;
        DateTime endDate;
        /// <summary>
        /// Organization IDs used both by the difference query and by the name lookup in
        /// SetHeadValue; each filter change replaces the whole set.
        /// </summary>
        HashSet<int> forgidList;
        /// <summary>
        /// Business kind 1, 2 or 3, set in OnLoad from the parent form ID; it picks the query
        /// helper, session table name and MERGE target tables, and stays 1 when the parent ID
        /// matches no case.
        /// </summary>
        int businessDistinguish = 1;
        string parentFormId;
        /// <summary>
        /// Result of the latest query, filled by GetDiffferRecords and read right after by
        /// QueryDataAndSetEntity.
        /// </summary>
        DynamicObjectCollection differResult;
        /// <summary>
        /// True when the last FilterChanged payload had neither a row list nor an empty
        /// FilterString; TBBATCHSET then returns without changing anything.
        /// </summary>
        bool gridFilterArrayZero = false;
        /// <summary>
        /// Visible row indexes from the last grid filter; null means batch-set falls back to every
        /// row below the current one.
        /// </summary>
        int[] gridFilterArrayRows;
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        /// <summary>
        /// The ParentFormId custom parameter decides both the business kind and the load path.
        /// Report callers (IDs ending in Rpt) query at once from open parameters. Record callers
        /// first open the filter form and query only when it returns data. An ID matching no case
        /// leaves the grid unfilled.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            parentFormId = this.View.OpenParameter.GetCustomParameter("ParentFormId").ToString();
            switch (parentFormId)
            {
                case "JALMEREN_ThirdReconciliateRpt":
                    businessDistinguish = 1;
                    SetValueOnLoad();
                    break;
                case "JALMEREN_ThirdReconciliateRecord":
                    businessDistinguish = 1;
                    ShowFilterForm();
                    break;
                case "JALMEREN_TakeOutOrderRecRpt":
                    businessDistinguish = 2;
                    SetValueOnLoad();
                    break;
                case "JALMEREN_TakeOutOrderRecRecord":
                    businessDistinguish = 2; 
                    ShowFilterForm();
                    break;
                case "JALMEREN_TakeOutReconciliateRpt":
                    businessDistinguish = 3;
                    SetValueOnLoad();
                    break;
                case "JALMEREN_TakeOutRecRecord":
                    businessDistinguish = 3;
                    ShowFilterForm();
                    break;
            }
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            // Only FilterChanged is handled; its EventArgs is a JSON object of string keys and
            // string values.
            if (e.EventName != null && e.EventName == "FilterChanged")
            {
                gridFilterArrayZero = false;
                Dictionary<string, string> dicJson = KDObjectConverter.DeserializeObject<Dictionary<string, string>>(e.EventArgs);
                if (dicJson != null && dicJson.ContainsKey("rows"))
                {
                    // The "rows" value is a comma-separated list of visible row indexes, e.g.
                    // "2,5,7" becomes [2, 5, 7].
                    gridFilterArrayRows = Array.ConvertAll(dicJson["rows"].Split(Convert.ToChar(",")), s => int.Parse(s));
                }
                else if (dicJson.ContainsKey("FilterString") && string.IsNullOrEmpty(dicJson["FilterString"]))
                {
                    // An empty FilterString means the filter was cleared, so batch-set goes back
                    // to covering all rows below the current one.
                    gridFilterArrayRows = null;
                }
                else
                {
                    // Any other payload is taken as a filter with no visible row list, which
                    // blocks batch-set until the next FilterChanged.
                    gridFilterArrayZero = true;
                    gridFilterArrayRows = null;
                }
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBBATCHSET":
                    // Guards are ordered so an empty grid and a missing current row both return
                    // before the source amount is read.
                    if (gridFilterArrayZero) return;
                    Entity detailsEntryEntity = this.View.BusinessInfo.GetEntryEntity("FDifferEntity");
                    DynamicObjectCollection detailEntryDatas = this.View.Model.GetEntityDataObject(detailsEntryEntity);
                    if (detailEntryDatas.Count <= 0) return;
                    this.View.GetControl<EntryGrid>("FDifferEntity");
                    int rowIndex = this.View.Model.GetEntryCurrentRowIndex("FDifferEntity");
                    DynamicObject obj = this.Model.DataObject;
                    DynamicObjectCollection finEarlyEntity = obj["FDifferEntity"] as DynamicObjectCollection;
                    // GetEntryCurrentRowIndex gives a negative index when no row is current, so
                    // this check must come before finEarlyEntity is indexed.
                    if (rowIndex < 0) return;
                    // The source amount comes from the model's data object, whose FDifferEntity
                    // collection holds the same rows as detailEntryDatas.
                    decimal surePriceValue = Convert.ToDecimal(finEarlyEntity[rowIndex]["FSureAmt"]);
                    if (gridFilterArrayRows!=null&& gridFilterArrayRows.Length > 0)
                    {
                        for (int i = 0; i < gridFilterArrayRows.Length; i++)
                        {
                            // Only visible rows after the source row change. Example: current row
                            // 1 holds 8.5 and the filter rows are [0, 1, 3, 4]; rows 3 and 4
                            // become 8.5, while rows 0 and 1 keep their values.
                            if (gridFilterArrayRows[i] > rowIndex)
                                this.Model.SetValue("FSureAmt", surePriceValue, gridFilterArrayRows[i]);
                        }
                    }
                    else
                    {
                        // Runs to the last zero-based index, Count - 1.
                        for (int i = rowIndex + 1; i < detailEntryDatas.Count; i++)
                        {
                            this.Model.SetValue("FSureAmt", surePriceValue, i);
                        }
                    }
                    break;

            }
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is upper-cased before matching, so the case labels are written in upper
            // case.
            switch (e.BarItemKey.ToUpper())
            {
                case "JALMEREN_TBFILER":
                    ShowFilterForm();
                    break;
                case "JALMEREN_TBAUDITALL":
                    // The update runs only inside the callback and only on a Yes answer, so
                    // dismissing the box leaves the database untouched.
                    View.ShowMessage("是否对当前页面所有数据修改并审核？", MessageBoxOptions.YesNo,
                        msgResult =>
                        {
                            // 如果用户点击是
                            if (msgResult == MessageBoxResult.Yes)
                            {
                                UpdateAndAuditAll();
                            }
                        });
                    break;
            }
        }

        /// <summary>
        /// Writes the FSureAmt of every grid row, not only the filtered ones, to the entry table
        /// and then recalculates the owning bills. The session table must be filled before the
        /// MERGE statements run, because both join on it.
        /// </summary>
        private void UpdateAndAuditAll()
        {
            // 从模型中获取表体
            var detailsEntryEntity = View.BillBusinessInfo.GetEntity("FDifferEntity");
            // 需要全部处理的数据集合
            var detailEntryDatas = this.View.Model.GetEntityDataObject(detailsEntryEntity);
            // With no rows, no session table is created and no success message is shown.
            if (detailEntryDatas == null || detailEntryDatas.Count == 0)
            {
                return;
            }
            var sessionTatableName = "";
            // Chooses the base name for the session table; a kind outside 1 to 3 leaves it empty.
            switch (businessDistinguish)
            {
                case 1:
                    sessionTatableName = "TM_ThirdDifferRecord";
                    break;
                case 2:
                    sessionTatableName = "TM_WmddDifferRecord";
                    break;
                case 3:
                    sessionTatableName = "TM_WmzdDifferRecord";
                    break;
            }
            // 创建本次执行的唯一作用域
            using (var sessionScope = new SessionScope())
            {
                // 1.创建临时表，提交待执行的数据
                var tblStruct = "(FENTRYID int ,FSUREAMT DECIMAL(23,10))";
                // The returned name is the one used afterwards for the DataTable, both MERGE
                // statements and the final drop.
                var tblName = DBUtils.CreateSessionTemplateTable(Context, sessionTatableName, tblStruct);
                // The DataTable has the session table's name and the same two columns as
                // tblStruct, and SaveData bulk-inserts it.
                var tableName = this.CreateBillTable(tblName);
                try
                {
                    // Each grid row becomes one DataTable row holding its entry ID and confirmed
                    // amount.
                    foreach (var groupItem in detailEntryDatas)
                    {
                        // 分录对应的数据行
                        var parallelRow = tableName.NewRow();
                        // 分录内码
                        parallelRow["FENTRYID"] = groupItem["FENTRYID"];
                        // 差异处理
                        parallelRow["FSUREAMT"] = groupItem["FSUREAMT"];
                        // 添加当前行至DataTable的行集合中
                        tableName.Rows.Add(parallelRow);
                    }
                    // 2.批量提交待处理的记录数   单据体数据临时表录入初始化
                    SaveData(this.Context, tableName);
                    // 更新单据体数据
                    var sql = "";
                    var sql2 = "";
                    switch (businessDistinguish)
                    {
                        case 1:
                            // Copies each confirmed amount onto the entry row with the same entry
                            // ID; entry rows missing from the session table keep their current
                            // amount.
                            sql = $@"MERGE INTO T_TALNOVEL_ThirdRetRecordEntity T
                                                USING {tblName} S 
                                                    ON T.FEntryID = S.FEntryID
                                            WHEN MATCHED THEN
                                                UPDATE 
                                                    SET FSUREAMT = S.FSUREAMT;";
                            // Finds the distinct bills (FID) that own any touched entry, sums
                            // FSUREAMT over all of each bill's entries, touched or not, and sets
                            // the bill status to 'C' and FBOOKEDAMT to that sum. Example: a bill
                            // has entries at 3 and 4 and only the first is resubmitted with 5, so
                            // after the first MERGE its booked amount becomes 9.
                            sql2 = $@"MERGE INTO T_TALNOVEL_ThirdRetRecord T
                                               USING (SELECT BL.FID,SUM(BB.FSUREAMT) AS FSUREAMT FROM (SELECT DISTINCT B.FID FROM T_TALNOVEL_ThirdRetRecordEntity B
                                                                                                       INNER JOIN {tblName} S ON B.FEntryID=S.FEntryID) BL
                                                      INNER JOIN T_TALNOVEL_ThirdRetRecordEntity BB ON BL.FID=BB.FID GROUP BY BL.FID) K 
                                               ON T.FID = K.FID
                                              WHEN MATCHED THEN
                                               UPDATE 
                                                  SET FBILLSTATUS = 'C', FBOOKEDAMT = K.FSUREAMT;";
                            break;
                        case 2:
                            // Same two-step pattern as kind 1, applied to the kind 2 entry and
                            // header tables.
                            sql = $@"MERGE INTO T_TALNOVEL_TakeOrderRecRecordEntity T
                                                USING {tblName} S 
                                                    ON T.FEntryID = S.FEntryID
                                            WHEN MATCHED THEN
                                                UPDATE 
                                                    SET FSUREAMT = S.FSUREAMT;";
                            sql2 = $@"MERGE INTO T_TALNOVEL_TakeOrderRecRecord T
                                               USING (SELECT BL.FID,SUM(BB.FSUREAMT) AS FSUREAMT FROM (SELECT DISTINCT B.FID FROM T_TALNOVEL_TakeOrderRecRecordEntity B
                                                                                                       INNER JOIN {tblName} S ON B.FEntryID=S.FEntryID) BL
                                                      INNER JOIN T_TALNOVEL_TakeOrderRecRecordEntity BB ON BL.FID=BB.FID GROUP BY BL.FID) K 
                                               ON T.FID = K.FID
                                              WHEN MATCHED THEN
                                               UPDATE 
                                                  SET FBILLSTATUS = 'C', FBOOKEDAMT = K.FSUREAMT;";
                            break;
                        case 3:
                            // Same two-step pattern, applied to the kind 3 entry and header
                            // tables.
                            sql = $@"MERGE INTO t_TALNOVEL_TakeRetRecordEntity T
                                                USING {tblName} S 
                                                    ON T.FEntryID = S.FEntryID
                                            WHEN MATCHED THEN
                                                UPDATE 
                                                    SET FSUREAMT = S.FSUREAMT;";
                            sql2 = $@"MERGE INTO t_TALNOVEL_TakeOutRetRecord T
                                               USING (SELECT BL.FID,SUM(BB.FSUREAMT) AS FSUREAMT FROM (SELECT DISTINCT B.FID FROM t_TALNOVEL_TakeRetRecordEntity B
                                                                                                       INNER JOIN {tblName} S ON B.FEntryID=S.FEntryID) BL
                                                      INNER JOIN t_TALNOVEL_TakeRetRecordEntity BB ON BL.FID=BB.FID GROUP BY BL.FID) K 
                                               ON T.FID = K.FID
                                              WHEN MATCHED THEN
                                               UPDATE 
                                                  SET FBILLSTATUS = 'C', FBOOKEDAMT = K.FSUREAMT;";
                            break;
                    }
                    // Both statements commit together. If either throws, Complete is never
                    // reached, so neither change is committed and the exception propagates to the
                    // caller.
                    using (var trans = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        // 通过SQL批量更新单据体数据
                        DBUtils.Execute(Context, sql);
                        // 通过临时表批量更新单据头数据
                        DBUtils.Execute(Context, sql2);
                        trans.Complete();
                    }
                }
                catch (Exception )
                {
                    throw;
                }
                finally
                {
                    // The session table is dropped whether the updates succeeded or threw.
                    DBUtils.DropSessionTemplateTable(Context, tblName);
                }
            }
            // Reached only without an exception; the grid is then emptied, so a second audit-all
            // finds no rows and returns at once.
            View.ShowMessage("批量修改并审核成功！");
            this.View.Model.DeleteEntryData("FDifferEntity");
            View.UpdateView("FDifferEntity");
            
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            // Each table is inserted as is when it has 5000 rows or fewer; larger tables are
            // copied in batches of 5000.
            foreach (var dt in dts)
            {
                if (dt.Rows.Count > 5000)
                {
                    //批量提取数量
                    var dtNew = dt.Clone();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var dr = dtNew.NewRow();
                        dr.ItemArray = dt.Rows[i].ItemArray;
                        dtNew.Rows.Add(dr);
                        // A full buffer is flushed at 5000 rows, and the else branch flushes the
                        // last partial buffer at the final source row. Example: 12001 rows are
                        // written as 5000, 5000 and 2001; with exactly 10000 rows the second full
                        // flush already covers the last row.
                        if (dtNew.Rows.Count == 5000)
                        {
                            // 批量保存数据
                            DBUtils.BulkInserts(ctx, dtNew);
                            // Clearing keeps the schema so the buffer can be reused for the next
                            // batch.
                            dtNew.Rows.Clear();
                        }
                        else if (i == dt.Rows.Count - 1)
                        {
                            // 批量保存数据
                            DBUtils.BulkInserts(ctx, dtNew);
                            dtNew.Rows.Clear();
                        }
                    }
                }
                else
                {
                    // 批量保存数据
                    DBUtils.BulkInserts(ctx, dt);
                }
            }
        }

        /// <summary>
        /// 根据指定的名称创建表
        /// </summary>
        private DataTable CreateBillTable(string tableName)
        {
            // Column names and types (int entry ID, decimal amount) mirror tblStruct, so
            // bulk-inserted rows line up with the session table.
            var table = new DataTable(tableName);
            var columnFENTRYID = new DataColumn("FENTRYID", typeof(int));
            var columnKExpense = new DataColumn("FSUREAMT", typeof(decimal));
            table.Columns.Add(columnFENTRYID);
            table.Columns.Add(columnKExpense);
            return table;
        }

        private void SetValueOnLoad()
        {
            // Report-caller path: the organizations and dates come from the open parameters, and
            // the query runs right away without the filter form.
            forgidList = this.View.OpenParameter.GetCustomParameter("forgidList")as HashSet<int>;
            beginDate = Convert.ToDateTime(this.View.OpenParameter.GetCustomParameter("BeginDate"));
            endDate = Convert.ToDateTime(this.View.OpenParameter.GetCustomParameter("EndDate"));
            QueryDataAndSetEntity();
        }

        private void QueryDataAndSetEntity()
        {
            // The header is filled even when the query returns nothing; an empty result clears the
            // grid and shows a notice instead.
            GetDiffferRecords();
            SetHeadValue();
            if (differResult != null && differResult.Count > 0)
            {
                SetEntityValue(differResult);
            }
            else
            {
                this.View.Model.DeleteEntryData("FDifferEntity");
                this.View.ShowNotificationMessage("按当前条件，没有有效数据！");
                return;
            }
        }

        private void ShowFilterForm()
        {
            // Opens the filter form modally with a fresh sequential page ID on each call, linked
            // to this page as its parent.
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_DifferRecordDealFilter";
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            showParameter.PageId = SequentialGuid.NewGuid().ToString();
            showParameter.ParentPageId = this.View.PageId;
            base.View.ShowForm(showParameter, (result) => {
                // A cancelled filter form returns no data, so the previous filter values and grid
                // stay as they were.
                if (result.ReturnData != null)
                {
                    // The filter's CustomFilter object carries the chosen organizations and dates
                    // that SetfilterParameterValue reads.
                    FilterParameter filter = result.ReturnData as FilterParameter;
                    this.SetfilterParameterValue(filter);
                    QueryDataAndSetEntity();
                }
            });
        }

        private void SetfilterParameterValue(FilterParameter filter)
        {
            DynamicObject param;
            param = filter.CustomFilter;
            // A fresh set replaces any earlier selection, and duplicate organization IDs collapse
            // into one.
            forgidList = new HashSet<int>();
            foreach (var item in param["FOrgid"] as DynamicObjectCollection)
            {
                forgidList.Add(Convert.ToInt32(item["FOrgid_Id"]));
            }
            beginDate = Convert.ToDateTime((param["FBeginDate"]));
            endDate = Convert.ToDateTime((param["FEndDate"]));
        }

        /// <summary>
        /// 获取差异记录
        /// </summary>
        private void GetDiffferRecords()
        {
            // Each business kind calls its own helper method with the same date range and
            // organization set; any other value leaves differResult unchanged.
            switch (businessDistinguish)
            {
                case 1:
                    differResult =  ThirdReconciliateServiceHelper.GetDifferRecords(this.Context,
                                                                                        beginDate,endDate,
                                                                                            forgidList);
                    break;
                case 2:
                    differResult = TakeOutRecServiceHelper.GetOrderDifferRecords(this.Context,
                                                                                        beginDate, endDate,
                                                                                            forgidList);
                    break;
                case 3:
                    differResult = TakeOutRecServiceHelper.GetZdDifferRecords(this.Context,
                                                                                        beginDate, endDate,
                                                                                            forgidList);
                    break;
                default:
                    break;
            }
        }

        private void SetHeadValue()
        {
            // Dates are shown as short date strings in the current culture.
            View.Model.SetValue("FBeginDate",beginDate.ToShortDateString());
            View.Model.SetValue("FEndDate", endDate.ToShortDateString());
            // Organization IDs are joined into the IN list, e.g. {100, 101} gives "in (100,101)".
            // Names are taken in the user's locale, so an organization with no name row for that
            // locale is left out of the header text.
            var sql = $@"select b.fname from T_ORG_Organizations a
                                        left join T_ORG_Organizations_l b on a.forgid=b.forgid
                                        where a.forgid in ({string.Join(",",forgidList)}) and b.FLOCALEID = {Context.UserLocale.LCID} ";
            DynamicObjectCollection orgCollection = DBUtils.ExecuteDynamicObject(Context, sql);
            List<string> strList = new List<string>();
            foreach (DynamicObject obj in orgCollection)
            {
                strList.Add(obj["fname"].ToString());
            }
            // Names are joined with ';', e.g. two organizations give "A;B".
            View.Model.SetValue("FOrgIDList",string.Join(";", strList));
        }

        private void SetEntityValue(DynamicObjectCollection result)
        {
            // The grid is rebuilt from scratch: existing rows are deleted and one new row is added
            // per result row.
            View.Model.DeleteEntryData("FDifferEntity");
            Entity detailsEntryEntity = View.BillBusinessInfo.GetEntity("FDifferEntity");
            DynamicObjectCollection detailEntryDatas = View.Model.GetEntityDataObject(detailsEntryEntity);
            int i = 1;
            int planusable = 0;
            // For kinds 2 and 3, FDifferExplain codes are offset by 5 before they are stored, e.g.
            // a code of 2 is stored as "7"; kind 1 codes are stored unchanged.
            if (businessDistinguish != 1)
            {
                planusable = 5;
            }
            foreach (DynamicObject item in result)
            {

                DynamicObject detailEntryDataItem = new DynamicObject(detailsEntryEntity.DynamicObjectType);
                //序号
                detailEntryDataItem["Seq"] = i;
                //组织ID
                detailEntryDataItem["FOrgid_Id"] = Convert.ToInt32(item["FORGID"]);
                //组织
                detailEntryDataItem["FOrgid"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FORGID", item["FORGID"].ToString(), View.BusinessInfo);
                //分录id
                detailEntryDataItem["FEntryID"] = item["FEntryID"];
                //日期
                detailEntryDataItem["FDate"] = Convert.ToDateTime(item["FSHOPDATE"]);
                //来源
                detailEntryDataItem["FSource"] = item["FNAME"];
                //结算单号
                detailEntryDataItem["FSettlelistNo"] = item["FSETTLELISTNO"];
                //第三方交易单号
                detailEntryDataItem["FThirdBillNo"] = item["FTHIRDBILLNO"];
                //pos交易单号
                detailEntryDataItem["FPosBillNo"] = item["FPOSBILLNO"];
                //状态
                detailEntryDataItem["FEntityDifferStatus"] = item["FENTITYDIFFERSTATUS"];
                //差异说明
                detailEntryDataItem["FDifferExplain"] = (Convert.ToInt32(item["FDIFFEREXPLAIN"])+ planusable).ToString();
                //第三方折扣
                detailEntryDataItem["FThirdAmt"] = item["FTHIRDAMT"];
                //POS折扣
                detailEntryDataItem["FPosAmt"] = item["FPOSAMT"];
                //系统折扣
                detailEntryDataItem["FAutoAmt"] = item["FAUTOAMT"];
                //确认折扣
                detailEntryDataItem["FSureAmt"] = item["FSUREAMT"];
                detailEntryDatas.Add(detailEntryDataItem);
                i++;
            }
            // Rows are added straight to the data collection, so the grid is refreshed once after
            // all of them are added.
            View.UpdateView("FDifferEntity");
        }

        
    }
}
