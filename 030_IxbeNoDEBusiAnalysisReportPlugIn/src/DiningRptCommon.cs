/*
 * Client plug-ins for dining reports on cashier detail and cashier summary, together with their
 * field-description forms and the filter form of the summary report. DiningRptCommon is the base
 * of both report plug-ins: it resolves a bill number to its FID and paints total rows grey in the
 * FList grid. Each report plug-in answers two toolbar keys by opening a description form in a new
 * main tab. The description plug-ins rebuild a grid of field names and explanations each time they
 * load. The filter plug-in keeps the selected organisations in selOrgId and mirrors them into
 * FOrgId; lookups on dates, periods, floors, rooms and stations are refused until an organisation
 * is chosen, and the OK button runs OkValidate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.Core.PlugIn;
using System.Collections.Generic;
using Kingdee.BOS.Contracts;
using Kingdee.BOS;
using System.Text;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Shared base of the cashier report plug-ins: it adds a bill-number-to-ID lookup and total-row
    /// colouring on top of AbstractCYSysReportPlugIn.
    /// </summary>
    public class DiningRptCommon : AbstractCYSysReportPlugIn
    {
        /// <summary>
        ///将单据编码转为单据ID
        /// </summary>
        public virtual long GetPKValue(string billNo, string FormID)
        {
            // Zero is returned when the bill number is blank or when no bill of FormID matches it.
            // billNo must not be null, because Trim is called on it directly.
            long result = 0;
            if (billNo.Trim().Length > 0)
            {
                IQueryService service = ServiceFactory.GetService<IQueryService>(this.Context);
                QueryBuilderParemeter paramer = new QueryBuilderParemeter();
                paramer.FormId = FormID;
                // Only FBILLNO and FID are read, and only FID is used afterwards.
                paramer.SelectItems = SelectorItemInfo.CreateItems("FBILLNO,FID");
                // The bill number goes in as the parameter @FBillNo rather than being pasted into
                // the filter text.
                paramer.FilterClauseWihtKey = " FBILLNO = @FBillNo ";
                List<SqlParam> sqlParams = new List<SqlParam>();
                sqlParams.Add(new SqlParam("@FBillNo", KDDbType.String, billNo));

                var rs = service.GetDynamicObjectCollection(this.Context, paramer, sqlParams);
                if (rs.Count > 0)
                {
                    // If several rows share the number, the FID of the first row returned is used.
                    // It is read through ToString and then parsed as a long.
                    result = Convert.ToInt64(rs[0]["FID"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 设置合计行颜色
        /// </summary>
        public virtual void SetSumRowBackcolor(int row = -1)
        {
            //单据体控件
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");

            // Colours the total rows of the FList grid; the default row of -1 recolours every row.
            bool isSum = false;
            // By default the half-open range is [row, row+1), so row = 3 touches only row 3.
            int rowStart = row;
            int rowEnd = row + 1;
            List<KeyValuePair<int, string>> rowColor = new List<KeyValuePair<int, string>>();
            //刷新所有行
            if (row == -1)
            {
                // With -1 the range becomes 0 up to the current entry row count, so an empty grid
                // sends an empty colour list.
                rowStart = 0;
                rowEnd = this.View.Model.GetEntryRowCount("FList");
            }
            for (int i = rowStart; i < rowEnd; i++)
            {
                // A row counts as a total row when FORDERBY is 100 or more. Convert.ToInt32 turns
                // a null value into 0, so a row without an order value stays uncoloured.
                isSum = Convert.ToInt32(this.View.Model.GetValue("FORDERBY", i)) >= 100 ? true : false;
                // Total rows get #CCCCCC and every other row in the range gets an empty colour
                // string; every row in the range is listed either way.
                rowColor.Add(new KeyValuePair<int, string>(i, isSum ? "#CCCCCC" : ""));
            }
            // All colours in the range are sent to the grid in a single call.
            entryGrid.SetRowBackcolor(rowColor);
        }
    }

    /// <summary>
    /// Report plug-in for cashier detail; its only extra behaviour is opening the two
    /// field-description forms.
    /// </summary>
    [Description("收银员明细报表客户端插件")]
    public class CashierDetailRpt : DiningRptCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// The body is empty and the base method is not called.
        /// </summary>
        public override void OnInitialize(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.InitializeEventArgs e)
        {
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Keys are upper-cased before matching, so toolbar keys are matched regardless of
            // case; any other key does nothing here.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;
            }
        }

        /// <summary>
        /// 打开字段说明页面
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Opens the description form for the cashier detail report as a new tab in the main
            // window.
            DynamicFormShowParameter showParam = new DynamicFormShowParameter();
            showParam.FormId = "JALMEREN_CashierDetailDesc1";
            showParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
            // The close callback does nothing, so no result from the opened form is used.
            this.View.ShowForm(showParam, (result) =>
            {
                return;
            });
        }
        /// <summary>
        /// Same as OpenFiledDesc, but it opens the _New description form.
        /// </summary>
        private void OpenFiledDesc_New(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            DynamicFormShowParameter showParam = new DynamicFormShowParameter();
            showParam.FormId = "JALMEREN_CashierDetailDesc_New";
            showParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
            this.View.ShowForm(showParam, (result) =>
            {
                return;
            });
        }
    }

    /// <summary>
    /// Description form that fills a read-only style grid with 14 summary-report fields and what
    /// each one means.
    /// </summary>
    [Description("收银员汇总报表字段说明")]
    public class CashierSummaryDesc : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //字段说明
            this.GetFiledDesc();
        }
        /// <summary>
        /// 字段说明
        /// </summary>
        private void GetFiledDesc()
        {
            // Every row goes into the entry F_JALMEREN_BaseTable; column F_JALMEREN_FieldName1
            // holds the field name and F_JALMEREN_Desc1 holds the explanation.
            string EntryKey = "";
            EntryKey = "F_JALMEREN_BaseTable";
            // All row writes sit between BeginIniti and EndIniti, and the grid is refreshed with
            // UpdateView only after EndIniti.
            this.View.Model.BeginIniti();
            // The entry is cleared first, so loading the form again rebuilds the list instead of
            // appending to it, and rows end up in the order they are written below.
            this.Model.DeleteEntryData(EntryKey);
            // AddNewRowToEntity returns the index of the row it just created, and each following
            // SetValue targets that row.
            int i = this.AddNewRowToEntity(EntryKey);
            // The field name is loaded as a resource string and wrapped in a LocaleValue for the
            // user's LCID; the explanation text is written unchanged.
            string sName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("收银员编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员编码", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("收银员名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员名称", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "统计账单的账单数量", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("账单金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            // The explanation states the relation the report uses: bill amount = food + service +
            // room charges - discount = total of the settlement methods.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单金额之和（账单金额=食品费+服务费+房费-优惠金额=结算方式合计）", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("实收金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单实收金额之和", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单找赎金额之和", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("收入净额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            // Net income is explained as amount received minus change.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收入净额=实收金额-找赎", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("现金净额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            // Net cash is explained as the sum of the settlement methods whose category is cash.
            this.View.Model.SetValue("F_JALMEREN_Desc1", "现金净额等于所有现金支付方式金额之和（现金支付方式参考结算方式页面，结算方式类别为现金则是现金支付）", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("发票金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单发票金额之和", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("营收金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "为营收结算方式的金额相加，如银联POS、现金支付等", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("非营收金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "为非营收结算方式的金额相加，如优惠券、微信券等", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("结算方式", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "账单结算方式", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("结算方式合计", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各结算方式之和", i);

            // Initialisation ends only after all 14 rows are set; then the grid is redrawn.
            this.View.Model.EndIniti();
            this.View.UpdateView(EntryKey);
        }

        /// <summary>
        /// Appends a row and returns its zero-based index as row count minus one; right after the
        /// entry is cleared, the first call gives count 1 and therefore index 0.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.Model.CreateNewEntryRow(entryKey);
            return this.Model.GetEntryRowCount(entryKey) - 1;
        }

        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key comparison ignores case; only F_BHR_Cancel closes the form.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }

    /// <summary>
    /// Description form with the same layout as CashierSummaryDesc but with 8 rows, using names
    /// such as checkout amount, customer-paid amount and invoiced amount.
    /// </summary>
    [Description("收银员汇总报表字段说明")]
    public class CashierSummaryDesc_New : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //字段说明
            this.GetFiledDesc();
        }
        /// <summary>
        /// 字段说明
        /// </summary>
        private void GetFiledDesc()
        {
            string EntryKey = "";
            EntryKey = "F_JALMEREN_BaseTable";
            this.View.Model.BeginIniti();
            // The entry is cleared before the rows are rebuilt, so opening the form again does not
            // duplicate them.
            this.Model.DeleteEntryData(EntryKey);
            int i = this.AddNewRowToEntity(EntryKey);
            string sName = (string)new LocaleValue(ResManager.LoadKDString("组织", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "组织名称", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("收银员编码", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员编码", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("收银员名称", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "收银员名称", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "统计账单的账单数量", i);

            i = this.AddNewRowToEntity(EntryKey);
            // This row keeps the same bill-amount formula as the older form, under the
            // checkout-amount label.
            sName = (string)new LocaleValue(ResManager.LoadKDString("结账金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单金额之和（账单金额=食品费+服务费+房费-优惠金额=结算方式合计）", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("客付金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单客付金额之和", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("找赎", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单找赎金额之和", i);

            i = this.AddNewRowToEntity(EntryKey);
            sName = (string)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000442", Kingdee.BOS.Resource.SubSystemType.SCM), this.Context.UserLocale.LCID);
            this.View.Model.SetValue("F_JALMEREN_FieldName1", sName, i);
            this.View.Model.SetValue("F_JALMEREN_Desc1", "各账单开票金额之和", i);

            // Initialisation ends after the eighth row, and the grid is then redrawn.
            this.View.Model.EndIniti();
            this.View.UpdateView(EntryKey);
        }

        /// <summary>
        /// Returns the index of the new last row, which is the row count minus one.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            this.Model.CreateNewEntryRow(entryKey);
            return this.Model.GetEntryRowCount(entryKey) - 1;
        }

        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The form closes on F_BHR_Cancel, compared without regard to case.
            if (StringUtils.EqualsIgnoreCase(e.Key, "F_BHR_Cancel"))
            {
                this.View.Close();
            }
        }
    }
    /// <summary>
    /// 收银员汇总报表过滤客户端插件
    /// </summary>
    [Description("收银员汇总报表过滤客户端插件")]
    public class CashierSummayFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);

            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // Normalises the new value to a comma list: null becomes empty, a string[]
                    // such as {"1","2"} becomes "1,2", and any other value uses ToString.
                    this.selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    // SetDctSelOrgId runs only after selOrgId already holds the new selection.
                    this.SetDctSelOrgId();

                    // The multi-select value is read back as a collection, and the id of each
                    // entry is taken from FOrgIdMul_Id.
                    var lstOrg = (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");

                    // FOrgId receives the same ids as one comma list, for example "1,2".
                    // OkValidate can rebuild selOrgId from it later.
                    this.View.Model.SetValue("FOrgId", string.Join(",", lstOrg.Select(x => x["FOrgIdMul_Id"])));

                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // In a single-organisation context the organisation multi-select is disabled after
            // binding.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            base.TreeNodeClick(e);

            // After the base tree handling, the organisation multi-select is set up again through
            // InitMultOrgId(true).
            this.InitMultOrgId(true);
        }

        public override void BeforeF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // An existing lookup filter is kept and joined with AND, for example "A"
                    // becomes "A AND  FORGID IN (1,2)" when lstOrg holds 1 and 2.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }

                    // The organisation lookup lists only organisations whose FORGID is in lstOrg.
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})"
                                        , string.Join(",", this.lstOrg));
                    break;
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINPERIODID":
                case "FENDPERIODID":
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINROOMID":
                case "FENDROOMID":
                case "FBEGINSTATIONID":
                case "FENDSTATIONID":
                    // These lookups are refused with a notice while selOrgId is empty, so a date,
                    // period, floor, room or station cannot be chosen before an organisation.
                    if (this.selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", ""), Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        public override void BeforeSetItemValueByNumber(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only typed values for base-data fields are restricted here; other fields pass
            // through untouched.
            if (e.BaseDataField is BaseDataField)
            {
                string sFilter = string.Empty;

                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    // Besides the fields gated in BeforeF7Select, typed values for the cashier
                    // range fields also require an organisation here.
                    case "FBEGINDATE":
                    case "FENDDATE":
                    case "FBEGINCASHIERID":
                    case "FENDCASHIERID":
                    case "FBEGINPERIODID":
                    case "FENDPERIODID":
                    case "FBEGINFLOORID":
                    case "FENDFLOORID":
                    case "FBEGINROOMID":
                    case "FENDROOMID":
                    case "FBEGINSTATIONID":
                    case "FENDSTATIONID":
                        if (this.selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", ""), Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                            // The typed value is cancelled, so it never resolves without an
                            // organisation filter.
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            // With an organisation selected, the typed value is resolved only
                            // under the organisation filter from GetOrgFilter.
                            sFilter = this.GetOrgFilter();
                        }
                        break;
                }

                // An empty organisation filter leaves e.Filter unchanged; otherwise it is used
                // alone or appended to the existing filter with AND.
                if (!string.IsNullOrWhiteSpace(sFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = sFilter;
                    }
                    else
                    {
                        e.Filter = e.Filter + " AND " + sFilter;
                    }
                }
            }
        }

        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    string errMsg = string.Empty;
                    // OkValidate collects every problem before returning, so one message can list
                    // several errors at once.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg
                                , MessageBoxOptions.OK
                                , ResManager.LoadKDString("收银员汇总报表", string.Empty)
                                , Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                        // Cancelling the click keeps the filter form open and stops the report
                        // from running with the rejected conditions.
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 确定校验
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // Checks the organisation, the summary options and the date range before the report
            // runs; it returns false with the messages joined line by line.
            bool isSuccess = true;

            StringBuilder strMsg = new StringBuilder();

            // When selOrgId is empty but FOrgId holds a comma list, both selOrgId and dctSelOrg
            // are rebuilt from that list.
            if (this.selOrgId.Length == 0
                && this.View.Model.GetValue("FOrgId") != null
                && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = this.View.Model.GetValue("FOrgId").ToString();

                List<string> lstSelOrgId = selOrgId.Split(',').ToList();
                foreach (var item in lstSelOrgId)
                {
                    // Each id must parse as a long and exist in dctAllOrg; ids already present in
                    // dctSelOrg are skipped, so duplicates in the list are added only once.
                    if (!this.dctSelOrg.ContainsKey(Convert.ToInt64(item)))
                    {
                        this.dctSelOrg.Add(Convert.ToInt64(item), this.dctAllOrg[Convert.ToInt64(item)]);
                    }
                }
            }

            // Grading by level needs a summary basis; a null FSummaryBasis counts as empty.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                // The message asks for a summary basis whenever grading by level is ticked.
                strMsg.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", Kingdee.BOS.Resource.SubSystemType.SCM));
                isSuccess = false;
            }

            // A missing or blank begin date defaults to today, and the end date is treated the
            // same way.
            DateTime dBeginDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                dBeginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            DateTime dEndDate = DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dEndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }


            // Only a begin date later than the end date fails; equal dates pass. With the begin
            // date set to yesterday and the end date left empty, the end becomes today and the
            // check passes.
            if (DateTime.Compare(dBeginDate, dEndDate) > 0)
            {
                // The start date fills {0} and the end date fills {1} in the message.
                strMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。",
                                                                        "016054000000434",
                                                                        Kingdee.BOS.Resource.SubSystemType.SCM),
                                                        dBeginDate.ToShortDateString(),
                                                        dEndDate.ToShortDateString()));
                isSuccess = false;
            }

            // An empty message means every check passed; errMsg is always assigned before
            // returning.
            errMsg = strMsg.ToString();
            return isSuccess;
        }
    }

    /// <summary>
    /// Report plug-in for cashier summary; it matches CashierDetailRpt except that it opens the
    /// summary description forms.
    /// </summary>
    [Description("收银员汇总报表客户端插件")]
    public class CashierSummaryRpt : DiningRptCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// The body is empty and the base method is not called.
        /// </summary>
        public override void OnInitialize(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.InitializeEventArgs e)
        {
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Keys are upper-cased first, so TBDESC and TBDESC_NEW match regardless of case; other
            // keys are ignored.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;
                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;
            }
        }

        /// <summary>
        /// 打开字段说明页面
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Opens CashierSummaryDesc's form as a new tab in the main window; the close callback
            // does nothing.
            DynamicFormShowParameter showParam = new DynamicFormShowParameter();
            showParam.FormId = "JALMEREN_CashierSummaryDesc1";
            showParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
            this.View.ShowForm(showParam, (result) =>
            {
                return;
            });
        }
        private void OpenFiledDesc_New(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            // Opens the description form of the _New variant the same way, also ignoring its
            // result.
            DynamicFormShowParameter showParam = new DynamicFormShowParameter();
            showParam.FormId = "JALMEREN_CashierSummaryDesc_New";
            showParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
            this.View.ShowForm(showParam, (result) =>
            {
                return;
            });
        }
    }
}
