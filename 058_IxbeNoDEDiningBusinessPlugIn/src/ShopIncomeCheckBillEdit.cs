/*
 * Shows and edits one shop's cash-register check bill for a single business date. Both values come
 * from the caller's open parameters. On bind, detail rows are loaded by SQL into the entry grid,
 * and rows whose income differs from the amount taken in are drawn in red. Each row keeps copies
 * of its loaded taken-in amount and remark. Save, the close prompt and the change check compare
 * against those copies. Save and refresh pass rows to IncomeCheckHelper and then rebuild the grid
 * from the database, which also resets the copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.Core.MFG.EntityHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店收银对账单单据维护
    /// </summary>
    [Description("门店收银对账单单据维护插件")]
    public class ShopIncomeCheckBillEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Bill number set in Init; it is the only filter of the detail query.
        /// </summary>
        private string BillCode = "";
        private string EntityName = "FEntity";
        /// <summary>
        /// Business date from the open parameters. It fills the header, is passed to the helper on
        /// save and refresh, and is sent to the serial report.
        /// </summary>
        private DateTime FBusDate;
        /// <summary>
        /// True only while a close the user has confirmed is running, so the re-entered
        /// BeforeClosed lets it through instead of prompting again.
        /// </summary>
        private bool CloseViewFlag = false;

        /// <summary>
        /// 打开界面前参数处理
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            // Init runs before the base handler, so BillCode and FBusDate are set before
            // AfterBindData reads them.
            this.Init(e.OpenParameter);
            base.PreOpenForm(e);
        }


        /// <summary>
        /// 绑定数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The header date is written before the body rows are loaded from the database.
            this.SetBillHread();
            this.SetBillBodyData();
        }

        /// <summary>
        /// 本次收银处理
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string fieldKey = ((DynamicMetadata)e.Field.DynamicProperty).Name;
            switch (fieldKey.ToUpper())
            {
                case "FSHOPDAYTAKEDIN":
                    // The row is taken from the grid's current row, which is assumed to be the one
                    // just edited.
                    int rowIndex = this.View.Model.GetEntryCurrentRowIndex(this.EntityName);
                    EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(this.EntityName);
                    DynamicObject row = this.Model.GetEntityDataObject(entryEntity, rowIndex);
                    // Convert.ToDecimal turns a null cell into 0. Example: income 500 and taken-in
                    // 450 give 50, which is not zero, so the cell turns red. Taken-in 500 gives 0
                    // and restores the grey colour.
                    decimal notTakedIn = Convert.ToDecimal(row["FShopDayIncome"]) - Convert.ToDecimal(row["FShopDayTakedIn"]);
                    if (notTakedIn != 0)
                    {
                        SetShopDayNotTakedInRedColor(rowIndex);
                    }
                    else
                    {
                        SetShopDayNotTakedInOriginalColor(rowIndex);
                    }
                    this.View.Model.SetValue("FShopDayNotTakedIn", notTakedIn, rowIndex);
                    break;
                // A remark edit needs no recalculation; it is detected later by comparing against
                // FOldRemark.
                case "FREMARK":
                    break;
                default:
                    break;
            }
        }

        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            base.EntityRowDoubleClick(e);
            DynamicObject row;
            if (this.TryGetCurrentRow(out row))
            {
                string strFSettleCategory = row["FSettleCategory"].ToString();
                // Only rows in these settle categories open the serial report on double-click.
                string[] FSettleCategorys = { "110", "111" ,"1","113"};
                this.View.GetBarItem(this.EntityName, "tbn_CashCheck");
                if (FSettleCategorys.Contains(strFSettleCategory))
                {
                    ShowBillSerial();
                }
            }
        }

        /// <summary>
        /// 自定义菜单项处理
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpper())
            {
                case "TBN_REFRESH":

                    // The refresh runs inside the dialog callback, only on Yes, after this handler
                    // has returned.
                    this.View.ShowMessage("刷新可能耗费大量时间获取数据重新对账，确认刷新?", MessageBoxOptions.YesNo, (result) =>
                    {
                        if(result==MessageBoxResult.Yes)
                        {
                            RefreshAndReCheck();
                            this.View.ShowMessage("刷新成功！", MessageBoxType.Notice);
                        }
                    });
                    break;
                case "TBN_SAVE":
                    // The success message is shown once Save returns. If the helper throws, it is
                    // not reached.
                    this.Save();
                    this.View.ShowMessage("保存成功！", MessageBoxType.Notice);
                    break;
                default:
                    break;
            }
            base.BarItemClick(e);
        }


        /// <summary>
        /// 界面关闭前处理
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Passes straight through when nothing is unsaved, or when the user already confirmed,
            // and clears the flag for the next close.
            if (CloseViewFlag || !HasChangeData())
            {
                base.BeforeClosed(e);
                CloseViewFlag = false;
                return;
            }
            // The first close attempt is cancelled while the user decides.
            e.Cancel = true;
            this.View.ShowMessage("存在未保存的数据，是否关闭？", MessageBoxOptions.YesNo, (result) =>
            {
                if (result == MessageBoxResult.Yes)
                {
                    // On Yes the flag is set before Close, because Close fires BeforeClosed again
                    // and must take the pass-through branch.
                    CloseViewFlag = true;
                    this.View.Close();
                }
                else
                {
                    CloseViewFlag = false;
                }
            });

        }
        #region 子方法

        private void Init(DynamicFormOpenParameter OpenParameter)
        {
            // Both custom parameters must be present: ToString on a missing value throws, and the
            // date text must parse with Convert.ToDateTime.
            this.BillCode = OpenParameter.GetCustomParameter("FBillCode").ToString();
            this.FBusDate = Convert.ToDateTime(OpenParameter.GetCustomParameter("FBusDate").ToString());
        }


        /// <summary>
        /// 赋值卡头单据数据
        /// </summary>
        private void SetBillHread()
        {

            this.Model.SetValue("FBusDate", this.FBusDate.ToString("yyyy/MM/dd"));
        }

        /// <summary>
        /// 清除单据体数据
        /// </summary>
        public void ClearBillBodyData()
        {
            // Removes every entry row. SetBillBodyData then fills the grid again.
            this.View.Model.DeleteEntryData(this.EntityName);
        }

        /// <summary>
        /// 赋值单据体数据
        /// </summary>
        private void SetBillBodyData()
        {
            // BeginIniti and EndIniti bracket the bulk SetValue calls, so the rows are loaded as
            // initial data rather than edits. UpdateView then repaints the grid once.
            this.View.Model.BeginIniti();
            // Drops the row at index 0 before the query rows are appended.
            this.View.Model.DeleteEntryRow(this.EntityName, 0);
            int rowIndex;
            List<int> rowIndexs = new List<int>();
            DynamicObjectCollection shopDayBusDetails = this.GetShopDayBusDetails();
            foreach (var item in shopDayBusDetails)
            {
                rowIndex = this.AddNewRowToEntity(this.EntityName);
                this.View.Model.SetValue("FCheckCode", item["FCheckCode"], rowIndex);
                this.View.Model.SetValue("FShopName", item["FShopName"], rowIndex);
                this.View.Model.SetValue("FShopId", item["FShopId"], rowIndex);
                this.View.Model.SetValue("FIncomeType", item["FIncomeType"], rowIndex);
                this.View.Model.SetValue("FIncomeTypeName", item["FIncomeTypeName"], rowIndex);
                this.View.Model.SetValue("FShopDayIncome", item["FShopDayIncome"], rowIndex);
                this.View.Model.SetValue("FShopDayTakedIn", item["FShopDayTakedIn"], rowIndex);
                // The original taken-in amount is kept in FOldShopDayTakedIn. It is the baseline
                // for GetChangeData and HasChangeData.
                this.View.Model.SetValue("FOldShopDayTakedIn", item["FShopDayTakedIn"], rowIndex);
                this.View.Model.SetValue("FReceivedDate", item["FReceivedDate"], rowIndex);
                this.View.Model.SetValue("FSettleCategory", item["FSettleCategory"], rowIndex);
                this.View.Model.SetValue("FSettleCategoryName", item["FSettleCategoryName"], rowIndex);
                // A missing amount counts as 0. For example, income 300 with no taken-in value
                // gives an outstanding amount of 300.
                decimal notTakedIn = item.GetDynamicObjectItemValue("FShopDayIncome", 0m) - item.GetDynamicObjectItemValue("FShopDayTakedIn", 0m);
                this.View.Model.SetValue("FShopDayNotTakedIn", notTakedIn, rowIndex);
                this.View.Model.SetValue("FRemark", item["FRemark"], rowIndex);
                this.View.Model.SetValue("FOldRemark", item["FRemark"], rowIndex);
                // Colouring is deferred: the indexes are collected here and painted after
                // UpdateView, once the grid shows the rows.
                if (notTakedIn != 0)
                {
                    rowIndexs.Add(rowIndex);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(this.EntityName);
            SetShopDayNotTakedInRedColor(rowIndexs.ToArray());
        }

        private void RefreshAndReCheck()
        {
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(this.EntityName);
            DynamicObjectCollection data = this.View.Model.GetEntityDataObject(entryEntity);
            string[] FSettleCategorys = { "110", "111" ,"113"};
            // Picks rows in categories 110, 111 or 113 that still have a positive outstanding
            // amount. A 110 row with 20 outstanding is sent; one with -5 or 0 is not.
            var selectRows = data.Where(s => FSettleCategorys.Contains(s.GetDynamicValue<string>("FSettleCategory", null))
                                    && s.GetDynamicValue<decimal>("FShopDayNotTakedIn", 0) > 0).ToList();
            IncomeCheckHelper incomeCheckHelper = new IncomeCheckHelper(this.Context, true);
            incomeCheckHelper.RefreshNotCheckData(selectRows, FBusDate);
            // The grid is rebuilt from the database, so any unsaved edits in the grid are replaced
            // by the stored values.
            RefreshBillEntityData();
        }


        private void Save()
        {
            // Only rows whose taken-in amount or remark differs from the loaded copy are sent. The
            // reload afterwards resets the copies, so HasChangeData is false again.
            List<DynamicObject> changeDatas = GetChangeData();
            IncomeCheckHelper incomeCheckHelper = new IncomeCheckHelper(this.Context, true);
            incomeCheckHelper.SaveCheckBill(changeDatas, FBusDate);
            RefreshBillEntityData();
        }


        private List<DynamicObject> GetChangeData()
        {
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(this.EntityName);
            DynamicObjectCollection data = this.View.Model.GetEntityDataObject(entryEntity);
            // The remark is compared as a string, so a null original and an empty edited remark
            // count as a change.
            List<DynamicObject> changeRows = data.Where(s => s.GetDynamicValue<decimal>("FShopDayTakedIn", 0) != s.GetDynamicValue<decimal>("FOldShopDayTakedIn", 0)
                                                       || s.GetDynamicValue<string>("FRemark", null) != s.GetDynamicValue<string>("FOldRemark", null)).ToList();
            return changeRows;
        }

        private bool HasChangeData()
        {
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(this.EntityName);
            DynamicObjectCollection data = this.View.Model.GetEntityDataObject(entryEntity);
            foreach (var item in data)
            {
                // Same test as GetChangeData, but it returns at the first differing row.
                if (item.GetDynamicValue<decimal>("FShopDayTakedIn", 0) != item.GetDynamicValue<decimal>("FOldShopDayTakedIn", 0)
                    || item.GetDynamicValue<string>("FRemark", null) != item.GetDynamicValue<string>("FOldRemark", null)
                    )
                {
                    return true;
                }
            }
            return false;
        }
        private void RefreshBillEntityData()
        {
            this.ClearBillBodyData();
            this.SetBillBodyData();
        }


        /// <summary>
        /// 添加一行数据到指定分录
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        private int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            // The new row is assumed to be appended last. With 3 rows, the count becomes 4 and
            // index 3 is returned.
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        public void ShowBillSerial()
        {
            DynamicObject row;
            if (this.TryGetCurrentRow(out row))
            {
                SysReportShowParameter param = new SysReportShowParameter();
                // The report opens without its filter panel. All of its context comes from these
                // three custom parameters.
                param.FormId = "JALMEREN_ShopIncomeCheckBillSerial";
                param.IsShowFilter = false;
                // The date is passed as DateTime.ToString text in the current culture's format,
                // not the yyyy/MM/dd form used in the header.
                param.CustomParams["FBusDate"] = FBusDate.ToString();
                param.CustomParams["FCheckCode"] = row["FCheckCode"].ToString();
                param.CustomParams["FSettleCategory"] = row["FSettleCategory"].ToString();

                this.View.ShowForm(param, (result) =>
                {

                });

            }
        }

        private bool TryGetCurrentRow(out DynamicObject row)
        {
            row = null;
            EntryEntity billEntry = this.View.BusinessInfo.GetEntryEntity(this.EntityName);
            // Only the first selected row is used. The selected index is applied directly to the
            // entry data collection.
            int[] selectRows = this.View.GetControl<EntryGrid>(billEntry.Key).GetSelectedRows();
            if (selectRows.Count() > 0)
            {
                int selectRow = selectRows.FirstOrDefault();
                DynamicObjectCollection entryRows = this.View.Model.GetEntityDataObject(billEntry);
                row = entryRows[selectRow];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取门店收银汇总的报表取值
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetShopDayBusDetails()
        {
            // FReceivedDate is the business date plus the receive-day count for the row's income
            // type, or plus 0 when that type has no setting; for example, 3 days moves it three
            // days later. The inner joins keep only rows whose settle category has an enum entry
            // and a caption in the user's locale.
            string sql = string.Format(@"/*dialect*/select a.*,DateAdd(day,isnull( b.DayCount,0), a.FBusDate) as FReceivedDate,tmfl.FCaption FSettleCategoryName
                                from POS_BILL_IncomeChk_Dtl a
                                left join POS_BILL_IncomeChk_ReceiveDay b on a.FIncomeType=b.BlncType
                                inner join T_META_FORMENUMITEM tmf on tmf.FValue=a.FSettleCategory and tmf.FID = '8c4ceb92-08d3-47d5-8f04-0e20df4fc769'
                                INNER JOIN T_META_FORMENUMITEM_l tmfl ON tmf.FEnumID = tmfl.FEnumID and tmfl.FLOCALEID = {0}
                    where a.FBillCode=@BillCode", this.Context.UserLocale.LCID.ToString());
            // The bill code goes in as a SQL parameter. Only the numeric locale id is formatted
            // into the text.
            SqlParam billCodeParam = new SqlParam("@BillCode", KDDbType.String, BillCode);
            DynamicObjectCollection detailRows = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, billCodeParam);
            return detailRows;
        }


        /// <summary>
        /// 设置未入账额列值为红色
        /// </summary>
        /// <param name="indexs"></param>
        public void SetShopDayNotTakedInRedColor(params int[] indexs)
        {
            this.SetCellsForecolor("FShopDayNotTakedIn", "#FF0000", indexs);
        }
        /// <summary>
        /// 设置未入账额列原始颜色
        /// </summary>
        /// <param name="indexs"></param>
        public void SetShopDayNotTakedInOriginalColor(params int[] indexs)
        {
            this.SetCellsForecolor("FShopDayNotTakedIn", "#666666", indexs);
        }
        /// <summary>
        /// 设置分录列表指定列颜色
        /// </summary>
        /// <param name="colKey"></param>
        /// <param name="color"></param>
        /// <param name="indexs"></param>
        public void SetCellsForecolor(string colKey, string color, params int[] indexs)
        {
            // An empty index list leaves the grid untouched.
            if (indexs.Length <= 0)
            {
                return;
            }
            List<KeyValuePair<int, string>> foreColdec = new List<KeyValuePair<int, string>>();
            foreach (int index in indexs)
            {
                // Every listed row gets the same colour for the one column.
                foreColdec.Add(new KeyValuePair<int, string>(index, color));
            }
            this.View.GetControl<EntryGrid>(this.EntityName).SetCellsForecolor(colKey, foreColdec);

        }
        #endregion
    }



}
