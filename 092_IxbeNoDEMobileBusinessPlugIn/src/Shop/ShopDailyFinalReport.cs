/*
 * Builds a mobile daily-closing report for shops. It reads a date range from the model's
 * FBeginDate and FEndDate fields and a set of selected shops, runs aggregate SQL over the daily,
 * payment and department tables, and writes the results into labels, a pie chart, six payment rows
 * and a department entity. OnLoad reads the dates and the user's permitted organizations.
 * AfterCreateModelData then fills the page once with no shop filter, and fills and fully selects
 * the shop list. After that, Confirm or the quick date labels re-read the dates and rebuild every
 * section through ReLoadPageData.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Mobile.PlugIn;
using Kingdee.BOS.Mobile.PlugIn.Args;
using Kingdee.BOS.Mobile.PlugIn.ControlModel;
using Kingdee.BOS.Mobile.Report.ChartDataModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.FIN.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Shop
{
    [Description("门店日结报表")]
    public class ShopDailyFinalReport : AbstractMobilePlugin
    {
        /// <summary>
        /// Six slice colors, one for each pie entry. SetPayDataView never produces more than six
        /// entries: five payment types plus an optional remainder.
        /// </summary>
        List<string> chartColors = new List<string>()
        {
            "#21E6BE","#FFC760"," #4C7AF2","#4FCCFF","#FB497C","#1E4999"
        };
        /// <summary>
        /// Keys of the department entity, the two condition layouts, the overlay mask, and the shop
        /// list entity and its panel. They are shared by the show/hide and list helpers below.
        /// </summary>
        private string departdatasEntity = "FDepartmentDataViewEntity";
        private string dateConditionLayout = "FConditionLayoutDate";
        private string orgConditionLayout = "FConditionLayoutOrg";
        private string maskPanel = "FMaskPanel";
        private string list_shop = "FListEntityShop";
        private string listPanel_shop = "FListPanelShop";
        /// <summary>
        /// Starts at -1 and is replaced in init by GetAffiliationId, which itself returns -1 when
        /// no affiliation matches.
        /// </summary>
        private int AffiliationId = -1;
        /// <summary>
        /// Organization ids the user is permitted to see. GetAllShop uses them to limit the shop
        /// list.
        /// </summary>
        List<long> permissionOrgs = new List<long>();
        /// <summary>
        /// Shops chosen in the last successful Confirm, excluding the "all" row. The field stays
        /// null until then, so the first page load queries with no shop filter.
        /// </summary>
        List<Org> orgs;
        /// <summary>
        /// Date range used by every query and by the quick-button highlighting. SetDate refreshes
        /// both values from the model.
        /// </summary>
        DateTime beginDate;
        DateTime endDate;
        /// <summary>
        /// Reads the dates and permissions before AfterCreateModelData, which relies on beginDate,
        /// endDate and permissionOrgs already being set.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            init();
        }
        /// <summary>
        /// Keeps the synthetic "all" row at index 0 in step with the shop rows. The selection read
        /// here is the state after the tap.
        /// </summary>
        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            string name = e.Key;
            int[] rowIndexs = View.GetControl<MobileListViewControl>(name).GetSelectedRows();
            // e.Row and GetSelectedRows are both zero-based, so they are compared
            // directly.
            int row = e.Row;
            // Tapping the "all" row applies its new state to every row: it either selects all rows
            // or clears the selection.
            if (row == 0)
            {
                if (rowIndexs.Contains(row))
                {
                    this.SelectAll(name);
                }
                else
                {
                    this.ClearSelect(name);
                }
            }
            else
            {
                var rows = GetEntityDatas(name);
                // Example with four rows ("all" plus three shops): once shops 1, 2 and 3 are all
                // selected, the count is 3, which equals 4 - 1, so "all" is ticked. If "all" is
                // still ticked after any other row changes, that row was just deselected, so "all"
                // is unticked.
                if (rowIndexs.Length == rows.Count - 1 && !rowIndexs.Contains(0))
                {
                    CheckOne(name, 0);
                }
                else if (rowIndexs.Contains(0))
                {
                    UnCheckOne(name, 0);
                }
            }
            base.EntityRowDoubleClick(e);
        }
        /// <summary>
        /// The order matters. Panels are hidden first, the page data is loaded with the current
        /// (null) orgs, DefaultRows is cleared, and then the shop list is filled and fully
        /// selected.
        /// </summary>
        public override void AfterCreateModelData(EventArgs e)
        {
            InitControlHide();
            SetPageData();
            InitEntityDefaultRowShow();
            SetDefaultSelectOrgData();
            base.AfterCreateModelData(e);
        }
        /// <summary>
        /// Label keys are upper-cased before matching, so a key's case in the form does not matter.
        /// </summary>
        public override void LabelClick(LabelClickEventArgs e)
        {
            base.LabelClick(e);
            switch (e.Key.ToUpper())
            {
                case "F_JALMEREN_LABEL_DATESELECT":
                    ChangeConditionLayout(dateConditionLayout);
                    break;
                case "F_JALMEREN_LABEL_SHOPSELECT":
                    ChangeConditionLayout(orgConditionLayout);
                    break;
                case "FDATECONDITIONTODAY":
                    // Each quick label sets a fixed range and reloads at once with the current
                    // shops, without going through Confirm's checks. Yesterday is a one-day range;
                    // the week is today and the six days before it.
                    DateQuickBtnClick(DateTime.Now.Date, DateTime.Now.Date);
                    break;
                case "FDATECONDITIONYESTERDAY":
                    DateQuickBtnClick(DateTime.Now.Date.AddDays(-1), DateTime.Now.Date.AddDays(-1));
                    break;
                case "FDATECONDITIONWEEK":
                    DateQuickBtnClick(DateTime.Now.Date.AddDays(-6), DateTime.Now.Date);
                    break;
                // Reset only clears the shop selection. Nothing is reloaded until Confirm runs.
                case "FLBRESETSELECTSHOP":
                    ClearSelect(list_shop);
                    break;
                case "FLBCONFIRM":
                    Confirm();
                    break;
            }
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpper())
            {
                // The date panel's button shares the same Confirm path as the confirm label.
                case "FDATEBTN":
                    this.Confirm();
                    break;
            }
        }

        void init()
        {
            SetDate();
            AffiliationId = GetAffiliationId();
            permissionOrgs = GetPermissionOrg();
        }
        /// <summary>
        /// 设置日期
        /// </summary>
        void SetDate()
        {
            // Reads the model fields and drops the time part, so comparisons with
            // DateTime.Now.Date below match whole days. Example: a range of 1–7 March 2024 is
            // shown as "24.03.01-24.03.07".
            beginDate = Convert.ToDateTime(View.Model.GetValue("FBeginDate")).Date;
            endDate = Convert.ToDateTime(View.Model.GetValue("FEndDate")).Date;
            SetControlValue("FDateRangeText", string.Format("{0}-{1}", beginDate.ToString("yy.MM.dd"), endDate.ToString("yy.MM.dd")));
            SetDateQuickConditionShow();
        }
        /// <summary>
        /// 设置页面数据
        /// </summary>
        void SetPageData()
        {
            // Rebuilds all three sections from beginDate, endDate and orgs. Callers must run
            // SetDate first so the fields are current.
            SetPageStatisticalData();
            SetPayDataView();
            SetDepartmentDataView();
        }
        /// <summary>
        /// 设置统计表头数据
        /// </summary>
        void SetPageStatisticalData()
        {
            // Every amount is cast to int, which drops the fraction toward zero. For example,
            // 1234.99 is shown as 1234.
            var statisticalData = GetStatisticalData(beginDate, endDate, orgs);
            decimal dta = statisticalData.GetValue<decimal>("SumFBillAmt", 0);
            SetControlValue("FBillAmt", ((int)dta));
            decimal takeOut = statisticalData.GetValue<decimal>("SumFTakeOutAmount", 0);
            // The takeout share is a percentage rounded to two decimals, and it is 0 when the bill
            // amount is 0. Example: 350 takeout out of 2000 gives 17.5.
            SetControlValue("FTakeOutProportion", string.Format("外卖占比{0}%", dta == 0 ? 0 : Math.Round(takeOut * 100 / dta, 2)));
            decimal sfdta = statisticalData.GetValue<decimal>("SumFDiscPeramt", 0);
            SetControlValue("FDiscPeramt", ((int)sfdta));
            decimal SumFFoodTotalAmt = statisticalData.GetValue<decimal>("SumFFoodTotalAmt", 0);
            SetControlValue("FFoodTotalAmt", ((int)SumFFoodTotalAmt));
            decimal billNum = statisticalData.GetValue<decimal>("SumFBillNum", 0);
            // The average per bill and per person truncate to int, and each is 0 when its divisor
            // is 0. Example: 2000 / 7 bills gives 285.
            SetControlValue("AverageDealAmount", (billNum == 0 ? 0 : (int)(dta / billNum)));
            decimal peopleNum = statisticalData.GetValue<decimal>("SumFPeopleNum", 0);
            SetControlValue("PeopleAverageAmount", (peopleNum == 0 ? 0 : (int)(dta / peopleNum)));

            decimal fTakIngBillAmt = statisticalData.GetValue<decimal>("SumFTakIngBillAmt", 0);
            SetControlValue("fTakIngBillAmt", ((int)fTakIngBillAmt));
            decimal fNotTakIngBillAmt = statisticalData.GetValue<decimal>("SumFNotTakIngBillAmt", 0);
            SetControlValue("fNotTakIngBillAmt", ((int)fNotTakIngBillAmt));

            decimal fcreditAmt = statisticalData.GetValue<decimal>("SumFBuyerBuyingOnCredit", 0);
            SetControlValue("FBuyerBuyingOnCredit", ((int)fcreditAmt));
            decimal ffreeAmt = statisticalData.GetValue<decimal>("SumFFreeAmt", 0);
            SetControlValue("FFreeAmt", ((int)ffreeAmt));
            decimal fnotpayamt = statisticalData.GetValue<decimal>("SumFUnPayCount", 0);
            SetControlValue("FUnPayCount", ((int)fnotpayamt));
            decimal fcancelAmt = statisticalData.GetValue<decimal>("SumFCancelAmt", 0);
            SetControlValue("FCancelAmt", ((int)fcancelAmt));
            decimal fchongzhiAmt = statisticalData.GetValue<decimal>("SumFRealFillingAmount", 0);
            SetControlValue("FRealFillingAmount", ((int)fchongzhiAmt));
            decimal fSendAmt = statisticalData.GetValue<decimal>("SumFPresentAmount", 0);
            SetControlValue("FPresentAmount", ((int)fSendAmt));
            decimal newCardCount = statisticalData.GetValue<decimal>("SumFNewGuestCardCount", 0);
            SetControlValue("FNewGuestCardCount", ((int)newCardCount));
        }
        /// <summary>
        /// 设置结算方式数据
        /// </summary>
        void SetPayDataView()
        {
            // Keeps the five largest payment types by amount. When there are more than five, a
            // sixth entry "其他" holds the rest. Example: with eight types, "其他" equals the total of
            // all eight minus the five shown, which is the sum of the three smallest.
            var datas = GetPayDatas(beginDate, endDate, orgs);
            List<PayData> viewData = datas.OrderByDescending(s => s.GetValue<decimal>("SumFBillAmt")).Take(5).Select(s => new PayData(s.GetValue<string>("FPayName"), s.GetValue<decimal>("SumFBillAmt"))).ToList();
            if (datas.Count > 5)
            {
                viewData.Add(new PayData("其他", datas.Sum(s => s.GetValue<decimal>("SumFBillAmt")) - viewData.Sum(s => s.Value)));
            }
            SetChartShow(viewData);
            SetPayDataList(viewData);
        }
        /// <summary>
        /// 设置部门客流分析
        /// </summary>
        void SetDepartmentDataView()
        {
            // The entity is cleared before rows are added, so CreateNewEntryRow appends row i and
            // viewData[i] refers to the row just created. BeginIniti and EndIniti wrap the bulk
            // change, and UpdateView then redraws the list.
            var datas = GetDepartmentDatas(beginDate, endDate, orgs);
            this.View.Model.BeginIniti();
            DynamicObjectCollection viewData = View.Model.GetEntityDataObject(View.Model.BusinessInfo.GetEntity(departdatasEntity));
            viewData.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                View.Model.CreateNewEntryRow(departdatasEntity);
                viewData[i]["FDepartmentName"] = datas[i].GetValue<string>("FDepartmentName");
                viewData[i]["FDepartmentIncome"] = datas[i].GetValue<string>("SumFFoodDiscAmt");
            }
            this.View.Model.EndIniti();
            View.UpdateView(departdatasEntity);
        }

        /// <summary>
        /// Looks up a control by key and assigns its value. Every label and number on the page is
        /// written through this.
        /// </summary>
        public void SetControlValue(string controlName, object value)
        {
            var control = View.GetControl(controlName);
            control.SetValue(value);
        }
        /// <summary>
        /// 更新查询条件布局显示
        /// </summary>
        /// <param name="layout"></param>
        void ChangeConditionLayout(string layout)
        {
            // Toggles the chosen layout and always hides the other one. The mask follows the
            // chosen layout's new state. Example: with the date panel open, tapping the shop label
            // hides the date panel and shows the shop panel and the mask.
            string[] layouts = new string[] { dateConditionLayout, orgConditionLayout };
            foreach (var item in layouts)
            {
                if (layout == item)
                {
                    this.View.GetControl(item).Visible = !this.View.GetControl(item).Visible;
                    View.GetControl(maskPanel).Visible = View.GetControl(item).Visible;
                }
                else
                {
                    this.View.GetControl(item).Visible = false;
                }
            }
        }
        /// <summary>
        /// 日期快捷按钮事件
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        void DateQuickBtnClick(DateTime beginDate, DateTime endDate)
        {
            // Writes the model first, because SetDate inside ReLoadPageData reads these fields
            // back.
            this.Model.SetValue("FBeginDate", beginDate);
            this.Model.SetValue("FEndDate", endDate);
            ReLoadPageData();
        }
        void ReLoadPageData()
        {
            // Hides all six payment rows first. Otherwise rows left over from an earlier result
            // with more entries would stay visible after SetPayDataList shows only as many as the
            // new result has.
            InitPayListHide();
            SetDate();
            SetPageData();
        }


        public void SetControlVisible(string name, bool visible)
        {
            this.View.GetControl(name).Visible = visible;
        }
        public bool GetControlVisible(string name, bool visible)
        {
            return this.View.GetControl(name).Visible;
        }
        /// <summary>
        /// 获取统计数据
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="orgs"></param>
        /// <returns></returns>
        DynamicObject GetStatisticalData(DateTime beginDate, DateTime endDate, List<Org> orgs)
        {
            // One aggregate over POS_BILL_ShopDaily. BETWEEN includes both ends, and the dates are
            // formatted as yyyy-MM-dd. An aggregate without GROUP BY returns one row even when
            // nothing matches, so the exception path is reached only if the call returns no rows
            // at all.
            string sql = string.Format(@"select SUM(a.FBillAmt) SumFBillAmt,Sum(a.FTakeOutAmount) SumFTakeOutAmount,SUM(a.FDiscPeramt+a.FDiscAmt) as SumFDiscPeramt,SUM(a.FBillnum) as SumFBillNum,Sum(a.FPeopleNum) SumFPeopleNum,
            SUM(a.FTakIngBillAmt) SumFTakIngBillAmt,SUM(a.FNotTakIngBillAmt) SumFNotTakIngBillAmt,Sum(a.FFoodTotalAmt) as SumFFoodTotalAmt,
            SUM(a.FBuyerBuyingOnCredit) SumFBuyerBuyingOnCredit,SUM(a.FFreeAmt) SumFFreeAmt,Sum(a.FUnPayCount) SumFUnPayCount,Sum(FCancelAmt) SumFCancelAmt,
            Sum(a.FRealFillingAmount) SumFRealFillingAmount,Sum(a.FPresentAmount) SumFPresentAmount,Sum(a.FNewGuestCardCount) SumFNewGuestCardCount
            from POS_BILL_ShopDaily a
            where a.FShopDay between '{0}' and '{1}'
            ", beginDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
            if (orgs != null && orgs.Count > 0)
            {
                // A shop filter is added only when shops were chosen. Shop ids are joined into a
                // quoted IN list, for example ('101','102').
                sql += string.Format("\n and a.FShopID in ('{0}')", string.Join("','", orgs.Select(s => s.OrgId)));
            }
            var dta = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dta != null && dta.Any())
            {
                return dta.First();
            }
            else
            {
                throw new Exception("访问数据库错误，获取数据错误!");
            }
        }

        /// <summary>
        /// 获取结算方式数据
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="shops"></param>
        /// <returns></returns>
        DynamicObjectCollection GetPayDatas(DateTime beginDate, DateTime endDate, List<Org> shops)
        {
            StringBuilder sbSql = new StringBuilder();
            // Sums bill amounts for each payment type. Payment ids are matched to settlement types
            // by number, and the settlement name is taken from the localized table.
            sbSql.AppendFormat(@"
            select a.FPaymentId FPaymentId,tbsl.FNAME FPayName,SUM(a.FBillAmt) as SumFBillAmt from pos_bill_dailypaydata a
            inner join T_BD_SETTLETYPE tbs on tbs.Fnumber=a.fpaymentid
            INNER JOIN T_BD_SETTLETYPE_L tbsl
            		ON tbsl.FID = tbs.FID
            where a.FShopDate  between '{0}' and '{1}'", this.beginDate, this.endDate);
            if (shops != null && shops.Count > 0)
            {
                sbSql.AppendFormat("\n and a.FShopID in ('{0}')", string.Join("','", shops.Select(s => s.OrgId)));
            }
            // Grouping on both the id and the name gives one row per payment type and name pair.
            // SetPayDataView sorts and trims these rows.
            sbSql.AppendLine(@"group by a.fpaymentid,tbsl.FNAME");
            var dta = DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());
            if (dta != null)
            {
                return dta;
            }
            else
            {
                throw new Exception("访问数据库错误，获取数据错误!");
            }
        }
        /// <summary>
        /// 获取部门消费数据
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="shops"></param>
        /// <returns></returns>
        DynamicObjectCollection GetDepartmentDatas(DateTime beginDate, DateTime endDate, List<Org> shops)
        {
            StringBuilder sbSql = new StringBuilder();
            // Sums the discounted food amount for each department. The joins are left joins
            // matched on department id and using organization, so a row without a matching
            // department still counts, with a null name.
            sbSql.AppendFormat(@"
            select DL.FNAME FDepartmentName,sum(a.FFoodDiscAmt) SumFFoodDiscAmt 
            from POS_BILL_DepartmentPAYDATA a
            LEFT JOIN T_BD_DEPARTMENT D ON D.FDEPTID = a.FDepartmentId AND  D.FUseOrgId=a.FShopId 
            LEFT JOIN T_BD_DEPARTMENT_L DL ON DL.FDEPTID = D.FDEPTID 
            where a.FShopDate between '{0}' and '{1}'", this.beginDate, this.endDate);
            if (shops != null && shops.Count > 0)
            {
                sbSql.AppendFormat("\n and a.FShopID in ('{0}')", string.Join("','", shops.Select(s => s.OrgId)));
            }
            // Grouping is by department number and name, so two departments that share a name stay
            // in separate rows.
            sbSql.AppendLine(@" group by D.FNumber,DL.FNAME");
            var dta = DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());
            if (dta != null)
            {
                return dta;
            }
            else
            {
                throw new Exception("访问数据库错误，获取数据错误!");
            }
        }
        /// <summary>
        /// 设置结算方式显示
        /// </summary>
        /// <param name="datas"></param>
        void SetPayDataList(List<PayData> datas)
        {
            // Fills rows F_JALMEREN_PayDataRow1 to PayDataRow6 in order, making each one visible
            // as it is filled. Rows beyond the data count stay hidden from InitPayListHide.
            if (datas == null || datas.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < datas.Count; i++)
            {
                var item = datas[i];
                View.GetControl("F_JALMEREN_PayDataRow" + (i + 1)).Visible = true;
                SetControlValue(string.Format("F_JALMEREN_PayDataRow{0}_Name", i + 1), item.Name);
                SetControlValue(string.Format("F_JALMEREN_PayDataRow{0}_Value", i + 1), item.Value);
            }
        }
        /// <summary>
        /// 设置图表显示
        /// </summary>
        /// <param name="datas"></param>
        void SetChartShow(List<PayData> datas)
        {
            PieChartData chart = new PieChartData();
            chart.title.show = false;
            PieChartSeries series = new PieChartSeries();
            // The inner and outer radii draw a ring. Slices take their colors from chartColors in
            // order.
            series.radius = new string[] { "60%", "80%" };
            if (datas != null && datas.Count > 0)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    PieChartSeriesItem serieItem = new PieChartSeriesItem();
                    serieItem.value = datas[i].Value;
                    serieItem.name = datas[i].Name;
                    series.data.Add(serieItem);
                }
                series.itemStyle.normal.color = chartColors;
                series.clickable = true;
                series.itemStyle.normal.label.position = "inside";
                series.itemStyle.normal.label.textStyle.fontSize = 10;
            }
            else
            {
                // With no data, labels are turned off and an empty series is still set, so the
                // chart clears instead of showing stale slices.
                series.itemStyle.normal.label.show = false;
            }
            chart.series.Add(series);
            this.Model.SetValue("FPieChart", chart);
        }

        #region 初始化

        /// <summary>
        /// The initial state is both condition panels and the mask hidden, all payment rows hidden,
        /// and the shop list panel shown.
        /// </summary>
        public void InitControlHide()
        {
            HideConditionForm();
            InitPayListHide();
            View.GetControl(listPanel_shop).Visible = true;
        }
        public void HideConditionForm()
        {
            View.GetControl(dateConditionLayout).Visible = false;
            View.GetControl(orgConditionLayout).Visible = false;
            View.GetControl(maskPanel).Visible = false;
        }

        public void InitPayListHide()
        {
            for (int i = 1; i <= 6; i++)
            {
                View.GetControl("F_JALMEREN_PayDataRow" + i).Visible = false;
            }
        }
        /// <summary>
        /// Sets DefaultRows to 0 on the shop entity's metadata. It runs before
        /// SetDefaultSelectOrgData fills the list itself.
        /// </summary>
        public void InitEntityDefaultRowShow()
        {
            Entity entity = View.Model.BusinessInfo.GetEntity(list_shop);
            entity.DefaultRows = 0;
        }
       
        
        /// <summary>
        /// Fills the shop list from the permitted organizations and selects every row, including
        /// "all", so a first Confirm applies to every listed shop.
        /// </summary>
        void SetDefaultSelectOrgData()
        {
            var allshops = GetAllShop(permissionOrgs);
            SetListPanelData(list_shop, allshops);
            SelectAll(list_shop);

        }
        int GetAffiliationId()
        {
            // Picks a single affiliation valid today by filtering on its status codes and date
            // range. The default affiliation comes first, and among the rest the most recently
            // audited one. ExecuteScalar returns -1 when nothing is found.
            string sql = string.Format(@"/*dialect*/SELECT top 1  A.FAFFILIATIONID FROM T_ORG_AFFILIATION A 
                         WHERE FFORBIDSTATUS = 'A' and FDOCUMENTSTATUS='C' AND A.FSTARTDATE <= CAST('{0}' AS DATETIME) AND A.FENDDATE >= CAST('{0}' AS DATETIME)
                         order by  A.FISDEFAULT desc,A.FAUDITDATE desc", DateTime.Now.Date.ToString());
            var aflId = DBUtils.ExecuteScalar<int>(this.Context, sql, -1);
            return aflId;
        }
        /// <summary>
        /// 获取所有门店
        /// </summary>
        /// <param name="orgs"></param>
        /// <returns></returns>
        DynamicObjectCollection GetAllShop(List<long> orgs)
        {
            StringBuilder sbSql = new StringBuilder();
            // DISTINCT removes duplicate name and id pairs. When the permission list is empty, no
            // id filter is added and every organization is returned.
            sbSql.AppendFormat(@"/*dialect*/SELECT DISTINCT ol.FNAME OrgName,O.FORGID OrgId FROM  dbo.T_ORG_ORGANIZATIONS O
                             INNER JOIN T_ORG_ORGANIZATIONS_L  ol on ol.FORGID=o.FORGID
                             where 1=1 ");
            if(orgs.Count> 0)
            {
                sbSql.AppendFormat("\n and o.FORGID in ('{0}')", string.Join("','", orgs));
            }
         
            return DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());
        }
        /// <summary>
        /// 获取选择的门店infos
        /// </summary>
        /// <returns></returns>
        List<DynamicObject> GetSelectShops()
        {
            return GetSelectDatas(list_shop);
        }

        /// <summary>
        /// Returns the data rows behind the selected indexes. When row 0 ("all") is selected, it
        /// returns every row, including the "all" row itself, which callers must filter out.
        /// </summary>
        public List<DynamicObject> GetSelectDatas(string name)
        {
            int[] rowIndexs = View.GetControl<MobileListViewControl>(name).GetSelectedRows();
            List<DynamicObject> datas = new List<DynamicObject>();
            if (rowIndexs.Length > 0)
            {
                var dataEntities = View.Model.BusinessInfo.GetEntity(name);
                DynamicObjectCollection viewModel = View.Model.GetEntityDataObject(dataEntities);
                if (rowIndexs.Contains(0))
                {
                    datas = viewModel.ToList();
                }
                else
                {
                    string pk = dataEntities.DynamicObjectType.PrimaryKey.Name;
                    foreach (var index in rowIndexs)
                    {
                        datas.Add(viewModel[index]);
                    }
                }
            }
            return datas;
        }
        /// <summary>
        /// Row 0 is always the synthetic "全部" row with key -1. Each organization then goes to index
        /// i + 1, so list indexes are shifted by one from the query result. With no organizations,
        /// the list is left empty without that row.
        /// </summary>
        void SetListPanelData(string name, DynamicObjectCollection orgs)
        {
            string nameField = "";//设置显示值
            nameField = "OrgName";
            View.Model.BeginIniti();
            var e = View.Model.BusinessInfo.GetEntity(name);
            var rows = View.Model.GetEntityDataObject(e);
            rows.Clear();
            if (orgs.Count > 0)
            {
                string pk = e.DynamicObjectType.PrimaryKey.Name;

                View.Model.CreateNewEntryRow(name);
                rows[0][nameField] = "全部";
                rows[0][pk] = -1;
                for (int i = 0; i < orgs.Count; i++)
                {
                    View.Model.CreateNewEntryRow(name);
                    rows[i + 1][nameField] = orgs[i].GetValue<string>("OrgName");
                    rows[i + 1][pk] = orgs[i].GetValue<long>("OrgId");
                }
            }
            View.Model.EndIniti();
            View.UpdateView(name);
        }
        void SetControlColor(string controlName, string color)
        {
            View.GetControl(controlName).SetCustomPropertyValue("forecolor", color);
        }
        /// <summary>
        /// 获取当前人权限下的所有门店组织
        /// </summary>
        /// <returns></returns>
        protected virtual List<long> GetPermissionOrg()
        {
            FormMetadata formMetadata = MetaDataServiceHelper.Load(this.Context, "JALMEREN_BusinessStatusReport", true) as FormMetadata;

            Form form = formMetadata.BusinessInfo.GetForm();

            BusinessObject businessObject = new BusinessObject() { Id = form.Id, PermissionControl = form.SupportPermissionControl, SubSystemId = form.SubsysId };

            // The permission organizations are read against the JALMEREN_BusinessStatusReport form and
            // this permission item id, not this form's own metadata.
            var orgs = PermissionServiceHelper.GetPermissionOrg(this.Context, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            return orgs;
        }
        #endregion
        /// <summary>
        /// Returns the live data collection of the named entity, not a copy. Its Count includes the
        /// "all" row.
        /// </summary>
        DynamicObjectCollection GetEntityDatas(string entityName)
        {
            var dataEntities = View.Model.BusinessInfo.GetEntity(entityName);
            DynamicObjectCollection viewModel = View.Model.GetEntityDataObject(dataEntities);
            return viewModel;
        }
        /// <summary>
        /// Clears both the list's all-checked flag and its selected index set.
        /// </summary>
        void ClearSelect(string entity)
        {
            var list = this.View.GetControl<MobileListViewControl>(entity);
            list.setAllChecked(false);
            list.SetSelectRows(new int[] { });
        }
        void SelectAll(string entity)
        {
            var list = this.View.GetControl<MobileListViewControl>(entity);
            list.setAllChecked(true);
            int index = 0;
            // The index++ inside Select numbers the rows 0 to n-1, so every row, including "all",
            // is selected.
            var indexs = GetEntityDatas(entity).Select(s => index++).ToArray();
            list.SetSelectRows(indexs);

        }
        /// <summary>
        /// Reads the current selection, adds or removes the given index, and writes the selection
        /// back. EntityRowDoubleClick uses these only for row 0.
        /// </summary>
        void CheckOne(string entity, int row)
        {
            var list = this.View.GetControl<MobileListViewControl>(entity);
            List<int> indexs = list.GetSelectedRows().ToList();
            indexs.Add(row);
            list.SetSelectRows(indexs.ToArray());
        }
        void UnCheckOne(string entity, int row)
        {
            var list = this.View.GetControl<MobileListViewControl>(entity);
            List<int> indexs = list.GetSelectedRows().ToList();
            indexs.Remove(row);
            list.SetSelectRows(indexs.ToArray());
        }
        /// <summary>
        /// Checks the shop selection and the dates before touching the page. An empty selection, a
        /// begin date after the end date, or an end date after today shows an error and keeps the
        /// panels open.
        /// </summary>
        void Confirm()
        {
            var selectShops = GetSelectShops();
            if (selectShops.Count <= 0)
            {
                this.View.ShowErrMessage("请选择门店!");
                return;
            }
            DateTime beginDate = Convert.ToDateTime(View.Model.GetValue("FBeginDate")).Date;
            DateTime endDate = Convert.ToDateTime(View.Model.GetValue("FEndDate")).Date;
            if (beginDate > endDate || endDate > DateTime.Now.Date)
            {
                this.View.ShowErrMessage("请选择正确的日期！");
                return;
            }
            HideConditionForm();
            // Drops the row keyed -1 ("all") and keeps the id and name of each real shop. This
            // list becomes the filter for every query.
            orgs = selectShops.Where(s => !(s.GetValue<int>("id") == -1)).Select(s => new Org(s.GetValue<int>("id"), s.GetValue<string>("OrgName"))).ToList();
            SetShopLabelShow();
            ReLoadPageData();
        }


        /// <summary>
        /// When every listed shop is chosen, the label reads "所有门店". Otherwise it shows the first
        /// shop's name cut to three characters, with "..." added when the name was cut or more than
        /// one shop is chosen. Example: two shops whose first name has two characters show that
        /// name followed by "...".
        /// </summary>
        void SetShopLabelShow()
        {
            string ShopName = orgs[0].OrgName;
            string addString = "";
            string ShopLabel = "";
            if (orgs.Count == GetEntityDatas(list_shop).Count - 1)
            {
                ShopLabel = "所有门店";
            }
            else
            {
                if (orgs.Count > 1 || ShopName.Length > 3)
                {
                    addString = "...";
                }
                ShopLabel = (ShopName.Length > 3 ? ShopName.Substring(0, 3) : ShopName) + addString;
            }
            SetControlValue("F_JALMEREN_Label_ShopSelect", ShopLabel);
        }
        /// <summary>
        /// Resets all three quick buttons to the white background and grey text, then highlights
        /// the one that matches the current range. The week button is highlighted only when the
        /// range ends today and spans exactly seven days, where the end minus the begin is 6.
        /// </summary>
        void SetDateQuickConditionShow()
        {
            string[] panelNames = new string[] { "FLayoutDATECONDITIONTODAY", "FLayoutDATECONDITIONYESTERDAY", "FLayoutDATECONDITIONWEEK" };
            string[] controlNames = new string[] { "FDATECONDITIONTODAY", "FDATECONDITIONYESTERDAY", "FDATECONDITIONWEEK" };
            string whiteColor = "255, 255, 255";
            string blackColor = "102, 102, 102";
            string blueColor = "42, 186, 246";
            foreach (var panel in panelNames)
            {
                SetControlBackColor(panel, whiteColor);
            }
            foreach (var control in controlNames)
            {
                SetControlColor(control, blackColor);
            }
            if (beginDate == endDate)
            {
                if (beginDate == DateTime.Now.Date)
                {
                    SetControlBackColor("FLAYOUTDATECONDITIONTODAY", blueColor);
                    SetControlColor("FDATECONDITIONTODAY", whiteColor);
                }
                else if (beginDate == DateTime.Now.AddDays(-1).Date)
                {
                    SetControlBackColor("FLAYOUTDATECONDITIONYESTERDAY", blueColor);
                    SetControlColor("FDATECONDITIONYESTERDAY", whiteColor);
                }
            }
            else
            {
                if (endDate == DateTime.Now.Date)
                {
                    if ((endDate - beginDate).Days == 6)
                    {
                        SetControlBackColor("FLAYOUTDATECONDITIONWEEK", blueColor);
                        SetControlColor("FDATECONDITIONWEEK", whiteColor);
                    }
                }
            }
        }
        void SetControlBackColor(string control, string color)
        {
            View.GetControl(control).SetCustomPropertyValue("backcolor", color);
        }
    }
}
