/*
 * Builds the shift-change and machine-clearing report form: a filter dialog collects criteria, and
 * the data is then loaded into nine grids on the form. ShowFilter stores the chosen criteria in
 * dyFilter and dctFilter. It then refreshes the view, so OnLoad calls BindReportData, which fills
 * the header and each grid from ClearMachine_NewServiceHelper. BindSettleSummaryData must run
 * before BindGuestData, because the guest summary row reuses the principal and present amounts
 * captured while binding settlements. AfterBindData clears the server rows saved under the
 * previous record Id, forces one extra refresh after each new filter, and records the new Id.
 * ExportData then uses that Id to build and download an .xls file.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ExcelToolHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Form plug-in that drives the report. All of its state lives in instance fields and is
    /// rebuilt each time the filter dialog returns a FilterParameter.
    /// </summary>
    [Description("清机转更报表客户端插件（新）")]
    public class ClearMachineRpt_New : AbstractDynamicFormPlugIn
    {
        #region 全局变量
        //部门筛选参数数据
        protected List<Int64> lstOrg = new List<long>();
        //表格标识
        private string sEntryBase = "FEntityBase";
        /// <summary>
        /// Entry keys of the report grids. Each Bind method clears and refills one or two of these,
        /// and SetForecolor simplifies the columns of all nine.
        /// </summary>
        private string sEntrySettleSummary = "FEntitySettleSummary";
        private string sEntryDeptSummary1 = "FEntityDeptSummary1";
        private string sEntryDeptSummary2 = "FEntityDeptSummary2";
        private string sEntryDeptKindSummary = "FEntityDeptKindSummary";
        private string sEntityGuestData = "FEntityGuestData";
        private string sEntityGuestData1 = "FEntityGuestData1";
        private string sEntityBlindGiveInfo = "FEntityBlindGiveInfo";
        private string sEntitySubscriptionInfo = "FEntitySubscriptionInfo";
        private string sEntityBillSourceData = "FEntityBillSourceData";

        // 声明DataTable
        System.Collections.Generic.List<DynamicObjectCollection> objListBaseData = new List<DynamicObjectCollection>();
        /// <summary>
        /// Result sets returned by the service helper, kept from the most recent bind so later
        /// steps can read them.
        /// </summary>
        DynamicObjectCollection objSettle;
        DynamicObjectCollection objDept;
        DynamicObjectCollection objKind;
        DynamicObjectCollection objGuest;
        DynamicObjectCollection objBlindGiveInfo;
        DynamicObjectCollection objSubscriptionInfo;
        DynamicObjectCollection objBillSourceData;
        // 后台参数对象
        Dictionary<string, object> dctFilter = new Dictionary<string, object>();
        // 报表记录内码
        Int64 Id;
        //仅第一次加载标识
        Int64 Flag;
        //营收分类汇总
        decimal aCateTotalAmt = 0;

        /// <summary>
        /// Custom part of the filter form's result. BindReportData and BuildReportHeader read
        /// fields such as FProductSumTypeId, FOrgId and the date range from it.
        /// </summary>
        DynamicObject dyFilter;
        //高级过滤条件
        string moreFilter;
        //排序字符串
        string sortString;
        /// <summary>
        /// Column information returned by the filter dialog. It is kept but is not put into
        /// dctFilter.
        /// </summary>
        List<ColumnField> columnFields;
        //客账回转
        decimal aCateFPrincipalAmt = 0;
        /// <summary>
        /// Holds FPresentAmt from the last settlement row, alongside aCateFPrincipalAmt. Both are
        /// reset to zero at the start of BindSettleSummaryData.
        /// </summary>
        decimal aCateFPresentAmt = 0;
        #endregion
        #region 重载事件
        /// <summary>
        /// 界面插件初始化事件，打开过滤界面
        /// </summary>
        /// <param name="e">初始化参数</param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // Opens the filter dialog as soon as the form initialises. Until the user confirms it,
            // dctFilter stays empty and BindReportData does nothing.
            this.ShowFilter();
        }
        /// <summary>
        /// 界面加载事件中，绑定报表数据
        /// </summary>
        /// <param name="e">加载参数</param>
        public override void OnLoad(EventArgs e)
        {
            // Runs on every load, including the one caused by View.Refresh in the filter callback.
            // That is how a confirmed filter reaches the grids.
            BindReportData();
        }
        /// <summary>
        /// 绑定报表数据
        /// </summary>
        protected void BindReportData()
        {
            // An empty dctFilter means no filter has been confirmed yet. Skipping the whole bind
            // avoids reading dyFilter while it is still null.
            if (dctFilter.Count > 0)
            {
                // A sum type of "1" labels the two analysis grids by department. Any other value,
                // such as "2", labels them by food category.
                if (dyFilter["FProductSumTypeId"].ToString().ToUpper() == "1")
                {
                    View.GetControl("FSummaryType").Text = ResManager.LoadKDString("－－部门出品数量分析－－", "016054000000440", SubSystemType.BOS);
                    View.GetControl("FSummaryType1").Text = ResManager.LoadKDString("－－部门营业金额分析－－", "016054000000441", SubSystemType.BOS);
                }
                else
                {
                    View.GetControl("FSummaryType").Text = ResManager.LoadKDString("－－食品类别出品数量分析－－", "016054000000442", SubSystemType.BOS);
                    View.GetControl("FSummaryType1").Text = ResManager.LoadKDString("－－食品类别营业金额分析－－", "016054000000443", SubSystemType.BOS);
                }
                // Header first, then the grids. BindSettleSummaryData has to come before
                // BindGuestData, because the guest summary row reads the amounts it leaves in the
                // fields.
                BuildReportHeader();

                // Each call below asks the service helper again for its own data with the same
                // dctFilter, then replaces the rows of its grid.
                BindBaseData();
                BindSettleSummaryData();
                BindDeptSummaryData();

                BindGuestData();
                BindBlindGiveInfo();
                BindSubscriptionInfo();
                BindBillSourceData();
            }
        }


        /// <summary>
        /// 建立报表头信息
        /// </summary>
        private void BuildReportHeader()
        {
            // The header is filled only when an organisation was chosen. Without one, the date,
            // floor, station, shift and sort-type header fields keep their previous values.
            if (this.GetDataByKey(this.dyFilter, "FOrgId").Length > 0)
            {
                // Dates are reduced to the short date form of the current culture, so any time of
                // day is dropped from the header.
                View.Model.SetValue("FBeginDate", Convert.ToDateTime(this.GetDataByKey(this.dyFilter, "FBeginDate")).ToShortDateString());
                View.Model.SetValue("FEndDate", Convert.ToDateTime(this.GetDataByKey(this.dyFilter, "FEndDate")).ToShortDateString());
                //楼层范围
                View.Model.SetValue("FFloorScope", GetMulFilterString(dyFilter, "FBeginFloorId"));
                //岗位范围       
                View.Model.SetValue("FStationScope", GetMulFilterString(dyFilter, "FBeginStationId"));
                //班次
                View.Model.SetValue("FMoreContScope", this.GetDataByKey(this.dyFilter, "FBeginMoreCont"));
                //分类汇总类型
                View.Model.SetValue("FProductSumType", GetTitleProductSumType(this.dyFilter["FProductSumTypeId"].ToString()));
                //组织过滤
                View.Model.SetValue("FOrgList", OrgNameList(Convert.ToString(this.GetDataByKey(this.dyFilter, "FOrgId"))));
            }
        }
        /// <summary>
        /// 获取多选查询的拼接字符串
        /// </summary>
        /// <param name="dyFilter"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetMulFilterString(DynamicObject dyFilter, string key)
        {
            string mulValue = "";
            if (dyFilter != null && !String.IsNullOrWhiteSpace(dyFilter[key].ToString()))
            {
                #region 处理字段不是为空
                // Each row of the collection holds the selected base-data object under the same
                // key as the collection itself, and its Name is read from there.
                DynamicObjectCollection bd = dyFilter[key] as DynamicObjectCollection;
                if (bd.Count == 0)
                {
                    mulValue += "全部";
                }
                else
                {
                    foreach (DynamicObject p in bd)
                    {
                        DynamicObject m = p[key] as DynamicObject;
                        // A separator is added only before the second and later names, so the
                        // result never starts or ends with ";".
                        if (mulValue != "")
                        {
                            mulValue = mulValue + ";";
                        }
                        mulValue = mulValue + string.Format("{0}", m["Name"]);
                    }
                }

                #endregion
            }

            return mulValue;
        }
        /// <summary>
        /// 绑定基本数据分录
        /// </summary>
        private void BindBaseData()
        {
            // The base data comes back as a list of collections. Index 0 only gates whether
            // anything is shown, index 1 supplies the bill totals, and index 2 supplies the
            // cancelled-bill count.
            this.objListBaseData = ClearMachine_NewServiceHelper.GetBaseData(this.Context, this.dctFilter);
            // BeginIniti and EndIniti bracket the model changes so the rows are added as one
            // batch. UpdateView then redraws the grid from the model.
            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntryBase);

            // When there is data, the grid becomes a vertical list of ten name/value rows. Each
            // row gets a localised caption in FColumnName and the matching value from the first
            // row of a result set.
            if (this.objListBaseData[0].Count > 0)
            {
                #region 转换为界面显示
                //序时账绑定                
                int r = this.AddNewRowToEntity(this.sEntryBase);
                // The caption is loaded as a resource string and then wrapped in a LocaleValue for
                // the user's LCID before being cast back to text.
                string cd = (string)new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000442", SubSystemType.BOS) /*结账时间*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FCheckTime"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000444", SubSystemType.BOS) /*账单数*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FBillNum"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("消单数", "016054000000445", SubSystemType.BOS) /*消单数*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                // Only this value comes from the third result set. All the others on this grid
                // come from the second.
                View.Model.SetValue("FValue", this.objListBaseData[2][0]["FCancelQty"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000447", SubSystemType.BOS) /*人数*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FPersonQty"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("食品费", "016054000000448", SubSystemType.BOS) /*食品费*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FFoodAmt"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000449", SubSystemType.BOS) /*服务费*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FServAmt"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("房费", "016054000000450", SubSystemType.BOS) /*房费*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FRoomAmt"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000451", SubSystemType.BOS) /*优惠金额*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FDiscountsAmt"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("收入金额", "016054000000453", SubSystemType.BOS) /*收入金额*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FBillAmt"], r);

                r = this.AddNewRowToEntity(this.sEntryBase);
                cd = (string)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000458", SubSystemType.BOS) /*开票金额*/, base.Context.UserLocale.LCID);
                View.Model.SetValue("FColumnName", cd, r);
                View.Model.SetValue("FValue", this.objListBaseData[1][0]["FInvAmt"], r);

                #endregion
            }
            View.Model.EndIniti();
            //更新界面
            View.UpdateView(this.sEntryBase);
        }

        /// <summary>
        /// Fills the settlement summary grid and captures the guest-account amounts that
        /// BindGuestData shows later.
        /// </summary>
        private void BindSettleSummaryData()
        {
            this.objSettle = ClearMachine_NewServiceHelper.GetSettleSummaryData(this.Context, this.dctFilter);

            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntrySettleSummary);

            #region 转换为界面显示

            // Reset before each bind, so a filter that returns no settlement rows leaves the guest
            // summary at zero rather than at the previous run's figures.
            this.aCateFPrincipalAmt = 0;
            this.aCateFPresentAmt = 0;
            if (this.objSettle.Count > 0)
            {
                for (int i = 0; i < this.objSettle.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntrySettleSummary);
                    // A null settlement type or credit is shown as an empty string. SetForecolor
                    // later reads FSettleType back from this grid to pick row colours.
                    View.Model.SetValue("FSettleType", this.objSettle[i]["FSettleType"] == null ? "" : this.objSettle[i]["FSettleType"], a);
                    View.Model.SetValue("FQty", this.objSettle[i]["FQty"], a);
                    View.Model.SetValue("FTotalAmt", this.objSettle[i]["FTotalAmt"], a);
                    View.Model.SetValue("FCredit", this.objSettle[i]["FCredit"] == null ? "" : this.objSettle[i]["FCredit"], a);
                    View.Model.SetValue("FBusinessAmt", this.objSettle[i]["FBusinessAmt"], a);
                    //赋值
                    this.aCateFPrincipalAmt = Convert.ToDecimal(objSettle[i]["FPrincipalAmt"]);
                    this.aCateFPresentAmt = Convert.ToDecimal(objSettle[i]["FPresentAmt"]);

                }
            }

            #endregion
            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntrySettleSummary);

        }

        /// <summary>
        /// One department result set feeds two grids: the first gets quantities, the second gets
        /// amounts.
        /// </summary>
        private void BindDeptSummaryData()
        {
            this.objDept = ClearMachine_NewServiceHelper.GetDeptSummaryData(this.Context, this.dctFilter);
            // Reads the OptFoodNetInCome system option for use organisation 1. ExecuteScalar
            // returns an int, and that value decides below whether FTakingAmt is filled.
            string sql = "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptFoodNetInCome' AND FUSEORGID = 1";
            int showorder = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntryDeptSummary1);

            #region 转换为界面显示
            if (this.objDept.Count > 0)
            {
                // Quantity grid: one row per department or category, holding ordered, cancelled
                // and free quantities plus the total.
                for (int i = 0; i < this.objDept.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntryDeptSummary1);

                    View.Model.SetValue("FNumber1", this.objDept[i]["FNumber"], a);
                    View.Model.SetValue("FName1", this.objDept[i]["FName"], a);
                    View.Model.SetValue("FOrderQty1", this.objDept[i]["FOrderQty"], a);
                    View.Model.SetValue("FCancelQty1", this.objDept[i]["FCancelQty"], a);
                    View.Model.SetValue("FFreeQty1", this.objDept[i]["FFreeQty"], a);
                    View.Model.SetValue("FCateTotalQty1", this.objDept[i]["FCateTotalQty"], a);
                }
            }
            #endregion
            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntryDeptSummary1);


            #region 营业金额
            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntryDeptSummary2);
            #region 转换为界面显示
            // The same rows are bound again into the amount grid, in the same order, so rows at
            // matching indexes in the two grids describe the same department.
            if (this.objDept.Count > 0)
            {
                for (int i = 0; i < this.objDept.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntryDeptSummary2);
                    View.Model.SetValue("FNumber2", this.objDept[i]["FNumber"], a);
                    View.Model.SetValue("FName2", this.objDept[i]["FName"], a);
                    View.Model.SetValue("FOrderAmt2", this.objDept[i]["FOrderAmt"], a);
                    View.Model.SetValue("FCancelAmt2", this.objDept[i]["FCancelAmt"], a);
                    View.Model.SetValue("FFreeAmt2", this.objDept[i]["FFreeAmt"], a);
                    // The grid field FDiscAmt2 takes its value from the FDiscountsAmt1 column of
                    // the result set.
                    View.Model.SetValue("FDiscAmt2", this.objDept[i]["FDiscountsAmt1"], a);
                    View.Model.SetValue("FServAmt2", this.objDept[i]["FServAmt"], a);
                    View.Model.SetValue("FIncomeAmt2", this.objDept[i]["FIncomeAmt"], a);
                    // FTakingAmt is written only when the option above equals 1. Otherwise it
                    // stays at the new row's default.
                    if (showorder == 1)
                    {
                        View.Model.SetValue("FTakingAmt", this.objDept[i]["FTakingAmt"], a);
                    }
                }
            }
            View.Model.EndIniti();
            #endregion
            //更新界面绑定
            View.UpdateView(this.sEntryDeptSummary2);
            #endregion
        }


        /// <summary>
        /// Fills the guest-account grid, then adds a single summary row in a second grid.
        /// </summary>
        private void BindGuestData()
        {
            this.objGuest = ClearMachine_NewServiceHelper.GetGuestData(this.Context, this.dctFilter);

            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntityGuestData);
            #region 转换为界面显示

            // One row per settlement type, with the actually paid amount, the present amount and
            // their total as returned by the service.
            if (this.objGuest.Count > 0)
            {
                for (int i = 0; i < this.objGuest.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntityGuestData);
                    View.Model.SetValue("FSETTLETYPENAME", this.objGuest[i]["FSETTLETYPENAME"], a);
                    View.Model.SetValue("FREALFILLINGAMOUNT", this.objGuest[i]["FREALFILLINGAMOUNT"], a);
                    View.Model.SetValue("FPRESENTAMOUNT", this.objGuest[i]["FPRESENTAMOUNT"], a);
                    View.Model.SetValue("FTOTALAMOUNT", this.objGuest[i]["FTOTALAMOUNT"], a);
                }
            }
            #endregion
            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntityGuestData);
            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntityGuestData1);

            // The summary row does not depend on objGuest. With principal 500 and present 100 left
            // by BindSettleSummaryData, it shows 500, 100 and a total of 600.
            int c = this.AddNewRowToEntity(this.sEntityGuestData1);
            View.Model.SetValue("FPrincipalAmt1", this.aCateFPrincipalAmt, c);
            View.Model.SetValue("FPresentAmt1", this.aCateFPresentAmt, c);
            View.Model.SetValue("FGuestTotalAmt1", this.aCateFPrincipalAmt + this.aCateFPresentAmt, c);

            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntityGuestData1);
        }

        /// <summary>
        /// Fills the blind-handover grid with the system amount, the entered amount, their
        /// difference field and the shift count, one row per returned record.
        /// </summary>
        private void BindBlindGiveInfo()
        {
            this.objBlindGiveInfo = ClearMachine_NewServiceHelper.GetBlindGiveInfoData(this.Context, this.dctFilter);

            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntityBlindGiveInfo);
            #region 转换为界面显示

            if (this.objBlindGiveInfo.Count > 0)
            {
                for (int i = 0; i < this.objBlindGiveInfo.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntityBlindGiveInfo);
                    View.Model.SetValue("FAmt", this.objBlindGiveInfo[i]["FAmt"], a);
                    View.Model.SetValue("FInputAmt", this.objBlindGiveInfo[i]["FInputAmt"], a);
                    View.Model.SetValue("FSubAmt", this.objBlindGiveInfo[i]["FSubAmt"], a);
                    View.Model.SetValue("FMORECOUNT", this.objBlindGiveInfo[i]["FMORECOUNT"], a);
                }
            }
            #endregion
            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntityBlindGiveInfo);
        }

        /// <summary>
        /// Fills the deposit grid. The service column FSETTLETYPENAME goes into the grid field
        /// FSETTLETYPENAME1, so it does not collide with the same-named field on the guest grid.
        /// </summary>
        private void BindSubscriptionInfo()
        {
            this.objSubscriptionInfo = ClearMachine_NewServiceHelper.GetSubscriptionInfoData(this.Context, this.dctFilter);

            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntitySubscriptionInfo);
            #region 转换为界面显示

            if (this.objSubscriptionInfo.Count > 0)
            {
                for (int i = 0; i < this.objSubscriptionInfo.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntitySubscriptionInfo);
                    View.Model.SetValue("FSETTLETYPENAME1", this.objSubscriptionInfo[i]["FSETTLETYPENAME"], a);
                    View.Model.SetValue("FSUBSTOTALAMT", this.objSubscriptionInfo[i]["FSUBSTOTALAMT"], a);
                }
            }
            #endregion
            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntitySubscriptionInfo);
        }

        /// <summary>
        /// Fills the bill-source grid with the source name, bill count and amount for each row
        /// returned.
        /// </summary>
        private void BindBillSourceData()
        {
            this.objBillSourceData = ClearMachine_NewServiceHelper.GetBillSourceData(this.Context, this.dctFilter);

            View.Model.BeginIniti();
            //汇总绑定前删除原有数据
            View.Model.DeleteEntryData(this.sEntityBillSourceData);
            #region 转换为界面显示

            if (this.objBillSourceData.Count > 0)
            {
                for (int i = 0; i < this.objBillSourceData.Count; i++)
                {
                    int a = this.AddNewRowToEntity(this.sEntityBillSourceData);
                    View.Model.SetValue("FSOURCENAME", this.objBillSourceData[i]["FSOURCENAME"], a);
                    View.Model.SetValue("FSOURCENUM", this.objBillSourceData[i]["FSOURCENUM"], a);
                    View.Model.SetValue("FSOURCEAMT", this.objBillSourceData[i]["FSOURCEAMT"], a);
                }
            }
            #endregion
            View.Model.EndIniti();
            //更新界面绑定
            View.UpdateView(this.sEntityBillSourceData);
        }

        /// <summary>
        /// Appends an empty row and returns its zero-based index. On an empty grid the first call
        /// returns 0, and on a grid with three rows it returns 3.
        /// </summary>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }
        /// <summary>
        /// 绑定表单数据完成事件
        /// </summary>
        /// <param name="e">附加参数</param>
        public override void AfterBindData(EventArgs e)
        {
            // 点击过滤调保存时，删除历史数据
            ClearMachine_NewServiceHelper.DeleteData(this.Context, this.Id);

            // Flag is 0 right after a filter is confirmed. It is set to 1 before the Refresh
            // operation, so the refresh's own AfterBindData does not trigger another refresh.
            if (this.dctFilter.Count > 0 && this.Flag == 0)
            {
                this.Flag = 1;
                View.InvokeFormOperation(FormOperationEnum.Refresh);
            }
            // 取当前记录内码Id
            DynamicObject da = View.Model.DataObject;
            this.Id = Convert.ToInt64(da["Id"]);
            base.AfterBindData(e);
            //加载结束用颜色标识
            this.SetForecolor();
        }

        /// <summary>
        /// Simplifies the columns of all nine grids, then colours the settlement summary rows
        /// according to the text in FSettleType.
        /// </summary>
        private void SetForecolor()
        {
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity(this.sEntrySettleSummary);
            DynamicObjectCollection detailEntities = View.Model.GetEntityDataObject(entryEntity);
            View.GetControl<EntryGrid>(this.sEntryBase).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntrySettleSummary).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntryDeptSummary1).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntryDeptSummary2).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntityGuestData).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntityGuestData1).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntityBlindGiveInfo).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntitySubscriptionInfo).SimplizationAllColumns();
            View.GetControl<EntryGrid>(this.sEntityBillSourceData).SimplizationAllColumns();
            // Checks every cell of every row. A row whose type is "***营业收入***" or "***非营业收入***"
            // gets one colour, "合计" another, and "小计" white. Other rows keep their default colour.
            for (int i = 0; i < detailEntities.Count; i++)
            {
                foreach (Field field in entryEntity.Fields)
                {
                    // ToString on the row value assumes FSettleType was never left null.
                    // BindSettleSummaryData stores an empty string in place of null.
                    string str = detailEntities[i]["FSettleType"].ToString();
                    if ((str == "***营业收入***" || str == "***非营业收入***"))
                    {
                        View.GetControl<EntryGrid>(entryEntity.Key).SetBackcolor(field.Key, "#A2B5CD", i);
                    }
                    else if ((str == "合计"))
                    {
                        View.GetControl<EntryGrid>(entryEntity.Key).SetBackcolor(field.Key, "#6E8B3D", i);
                    }
                    else if ((str == "小计"))
                    {
                        View.GetControl<EntryGrid>(entryEntity.Key).SetBackcolor(field.Key, "#FFFFFF", i);
                    }
                }
            }
        }

        #region 工具栏按钮事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Key comparison is case-insensitive because the key is upper-cased first, so
            // "tbFilter" and "TBFILTER" both open the filter. Unknown buttons are ignored.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBFILTER"://过滤
                    this.ShowFilter();
                    break;
                case "TBEXPORT"://导出Excel
                    this.ExportData();
                    break;
                case "TBDESC":
                    this.OpenFiledDesc(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the field description form modally. Its result is discarded through an empty
        /// callback.
        /// </summary>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter dParam = new DynamicFormShowParameter();
            dParam.FormId = "JALMEREN_ClearMachineDesc";
            dParam.OpenStyle.ShowType = ShowType.Modal;
            View.ShowForm(dParam, result => { });
        }
        #endregion
        /// <summary>
        /// Only the Save operation has its result message suppressed. All other operations show
        /// their messages as usual.
        /// </summary>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            if (e.Operation.Id.ToUpper() == "SAVE")
            {
                e.OperationResult.IsShowMessage = false;
            }
            base.AfterDoOperation(e);
        }

        #region 关闭清机转更过滤窗体，清除数据
        /// <summary>
        /// Releases the cached base, settlement, department and kind result sets before the form
        /// closes. The other collections and the filter are left as they are.
        /// </summary>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            this.objListBaseData.Clear();
            this.objSettle = null;
            this.objDept = null;
            this.objKind = null;
            base.BeforeClosed(e);
        }
        #endregion

        #region 日结单过滤条件的处理
        /// <summary>
        /// 显示清机转更过滤窗体
        /// </summary>
        private bool ShowFilter()
        {
            // The filter form is the one configured on this report's metadata, or the common
            // filter form when none is configured.
            FilterShowParameter dParam = new FilterShowParameter();
            string filterForm = View.BusinessInfo.GetForm().FilterObject;
            if (string.IsNullOrWhiteSpace(filterForm))
            {
                filterForm = "BOS_CommonFilter";
            }
            dParam.BillFormId = this.View.BusinessInfo.GetForm().Id;
            dParam.FormId = filterForm;
            dParam.ParentPageId = this.View.PageId;                                         // 父页面标识
            // The filter page id is derived from this page's id, and the same value is used as the
            // cache id.
            dParam.PageId = this.View.PageId + "_Filter";                                   // 设置过滤出界面标识
            dParam.OpenStyle.CacheId = dParam.PageId;                                       // 设置缓存对象标识
            // With SyncCallBackAction set, the delegate below receives the filter form's result
            // when that form returns.
            dParam.SyncCallBackAction = true;                                               //过滤界面返回结果
            View.ShowForm(dParam, delegate (FormResult result)
            {

                object returnData = result.ReturnData;
                // Only a FilterParameter result applies the filter. Any other result, such as
                // cancelling, leaves the current criteria and grids untouched.
                if (returnData is FilterParameter)
                {
                    // Resetting Flag lets the next AfterBindData run one extra Refresh for the new
                    // criteria.
                    this.Flag = 0;
                    FilterParameter filter = (FilterParameter)returnData;

                    this.dyFilter = filter.CustomFilter;

                    this.moreFilter = filter.FilterString;
                    this.sortString = filter.SortString;
                    this.columnFields = filter.ColumnInfo;

                    // dctFilter is rebuilt with exactly four entries: the custom filter, the
                    // advanced filter string, the sort string and the user's LCID. It is the only
                    // argument the service helper receives besides the context.
                    this.dctFilter.Clear();
                    this.dctFilter.Add("dyFilter", dyFilter);
                    this.dctFilter.Add("moreFilter", moreFilter);
                    this.dctFilter.Add("sortString", sortString);
                    this.dctFilter.Add("LCID", this.Context.UserLocale.LCID);

                    //让界面重新加载，实现数据重绑定
                    View.Refresh();
                }
            });
            return true;
        }
        #endregion

        #region 导出Excel信息
        /// <summary>
        /// Export flow: the server prepares rows for the current Id, those rows are read back as a
        /// DataTable, written to a temporary .xls file, and offered for download.
        /// </summary>
        protected void ExportData()
        {
            // 更新抓取数据
            ClearMachine_NewServiceHelper.SaveExportData(this.Context, this.Id);

            // Seventeen generic columns named Col1 to Col17 with empty captions. Their names must
            // match the columns of the DataTable returned by GetExportData.
            List<ExcelField> c = new List<ExcelField>();
            c.Add(new ExcelField { Caption = "", FieldName = "Col1" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col2" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col3" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col4" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col5" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col6" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col7" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col8" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col9" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col10" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col11" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col12" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col13" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col14" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col15" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col16" });
            c.Add(new ExcelField { Caption = "", FieldName = "Col17" });

            ExcelOperation op = new ExcelOperation(this.View);
            op.BeginExport();
            //取导出数据总行数
            string sTotal = "";
            if (sTotal.Length > 0)
            {
                View.ShowErrMessage(sTotal);
                return;
            }
            //取数据
            DataTable dt = ClearMachine_NewServiceHelper.GetExportData(this.Context, this.Id);

            // Nothing is exported when the server returns no rows. The method returns before
            // ExportToExcel and EndExport are called.
            if (dt.Rows.Count == 0)
            {
                return;
            }
            //导出数据至Excel报表
            op.ExportToExcel(c, dt, true, null);
            string url = "";
            string filePath = "";
            // The file name and paths are set after the data is written and before EndExport,
            // which saves the workbook to the physical path.
            InitializePath(out filePath, out url);
            op.EndExport(filePath, ExcelSaveFileType.Xls);//导出到excel
            //下载开始
            if (url.Length > 0)
            {
                #region 文件下载
                // The download form receives the server path, not the physical path.
                DownLoadFile(url);
                #endregion
            }
        }

        /// <summary>
        /// Shows the platform's file download form as a floating window, passing the file location
        /// in the "url" custom parameter.
        /// </summary>
        protected void DownLoadFile(string url)
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "BOS_FileDownLoad";
            showParameter.OpenStyle.ShowType = ShowType.Floating;
            showParameter.CustomParams.Add("url", url);
            this.View.ShowForm(showParameter);
        }

        protected void InitializePath(out string filePath, out string outServicePath)
        {
            // The name is the form name, an underscore, a timestamp to hundredths of a second, and
            // ".xls". Two exports in the same hundredth of a second get the same name.
            string urlName = string.Format("{0}_{1}", View.BillBusinessInfo.GetForm().Name, DateTime.Now.ToString("yyyyMMddHHmmssff") + ".xls");
            //获取文件服务器路径
            outServicePath = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, urlName);
            filePath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, urlName);
        }
        #endregion

        //字段取值
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // A null filter object, a null value or blank text all give an empty string, so
            // callers can test the result's Length instead of checking for null.
            if ((dy != null) && (dy[key] != null) && (!String.IsNullOrWhiteSpace(dy[key].ToString())))
            {
                string data = dy[key].ToString();
                // Only the shift field is reformatted: "0" becomes "全部" and, for example, "2"
                // becomes "2班". All other keys return the raw text.
                if (key == "FBeginMoreCont")
                {
                    //按班次过滤，为0显示为全部
                    switch (data)
                    {
                        case "0":
                            data = "全部";
                            break;
                        default:
                            data = string.Format("{0}班", data);
                            break;
                    }
                }
                return data;
            }
            return string.Empty;
        }

        //获取过滤范围-编码
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string scrope = string.Empty;
            //都存在值
            if ((this.GetDataByKey(from, "Number").Length > 0) &&
                (this.GetDataByKey(to, "Number").Length > 0))
            {
                scrope = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                scrope += "--";
                scrope += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else if (this.GetDataByKey(from, "Number").Length > 0)
            {
                scrope = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
                scrope += "--";
            }
            else if (this.GetDataByKey(to, "Number").Length > 0)
            {
                scrope = "--";
                scrope += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
            }
            else
                scrope = ResManager.LoadKDString("全部", "016054000000459", SubSystemType.BOS) /*全部*/;
            return scrope;
        }

        //获取过滤范围
        protected string GetTitleScropeStr(string from, string to)
        {
            string scrope = string.Empty;
            //都存在值
            if (from.ToString().Length > 0 &&
                to.ToString().Length > 0)
            {
                scrope = string.Format("{0}", from.ToString());
                scrope += "--";
                scrope += string.Format("{0}", to.ToString());
            }
            else if (from.ToString().Length > 0)
            {
                scrope = string.Format("{0}", from.ToString());
                scrope += "--";
            }
            else if (to.ToString().Length > 0)
            {
                scrope = "--";
                scrope += string.Format("{0}", to.ToString());
            }
            else
                scrope = ResManager.LoadKDString("全部", "016054000000459", SubSystemType.BOS) /*全部*/;
            return scrope;
        }

        /// <summary>
        /// 获取组织编码和名称
        /// </summary>
        /// <param name="idList">组织ID</param>
        /// <returns>编码名称显示名</returns>
        private string OrgNameList(string idList)
        {
            StringBuilder sb = new StringBuilder();
            string orgName = string.Empty;

            #region 获取组织显示名
            if (idList.Trim().Length > 0)
            {
                IQueryService querySv = ServiceFactory.GetService<IQueryService>(this.Context);

                long orgId;
                // Only parts that parse as long are kept. For example, " 100, abc,200" becomes
                // "100,200", so only numeric ids are placed into the IN clause.
                string safeIdList = string.Join(",", idList.Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out orgId)));
                if (safeIdList.Length == 0)
                {
                    // When no id survives, -1 is used so the IN list is never empty.
                    safeIdList = "-1";
                }

                QueryBuilderParemeter query = new QueryBuilderParemeter()
                {
                    FormId = "ORG_Organizations",
                    SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),
                    FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", safeIdList, this.Context.UserLocale.LCID.ToString())
                };
                // Results are appended in the order the query returns them. Each org adds
                // "[01]Name;".
                DynamicObjectCollection orgCollection = querySv.GetDynamicObjectCollection(this.Context, query, null);

                foreach (DynamicObject org in orgCollection)
                {
                    sb.Append("[");
                    sb.Append(org["FNUMBER"].ToString());
                    sb.Append("]");
                    sb.Append(org["FNAME"].ToString());
                    sb.Append(";");
                }

                orgName = sb.ToString();
                if (orgName.Length > 0)
                {
                    // Drops the trailing semicolon, so two orgs give "[01]A;[02]B". An empty input
                    // or an empty query result gives an empty string.
                    orgName = orgName.Substring(0, orgName.Length - 1);
                }

            }
            #endregion

            return orgName;

        }

        //获取报表类型
        protected string GetTitleReportType(string selItem)
        {
            string reportType = string.Empty;

            switch (selItem)
            {
                case "1":
                    reportType = (string)new LocaleValue(ResManager.LoadKDString("清机", "016054000000460", SubSystemType.BOS) /*清机*/, base.Context.UserLocale.LCID);
                    break;
                case "2":
                    reportType = (string)new LocaleValue(ResManager.LoadKDString("转更", "016054000000461", SubSystemType.BOS) /*转更*/, base.Context.UserLocale.LCID);
                    break;
                default:
                    reportType = (string)new LocaleValue(ResManager.LoadKDString("清机", "016054000000460", SubSystemType.BOS) /*清机*/, base.Context.UserLocale.LCID);
                    break;
            }

            return reportType;
        }

        //获取分类类型
        protected string GetTitleProductSumType(string selItem)
        {
            string reportType = string.Empty;

            switch (selItem)
            {
                case "1":
                    reportType = (string)new LocaleValue(ResManager.LoadKDString("部门", "016054000000462", SubSystemType.BOS) /*部门*/, base.Context.UserLocale.LCID);
                    break;
                case "2":
                    reportType = (string)new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000464", SubSystemType.BOS) /*食品类别*/, base.Context.UserLocale.LCID);
                    break;
                default:
                    reportType = (string)new LocaleValue(ResManager.LoadKDString("部门", "016054000000462", SubSystemType.BOS) /*部门*/, base.Context.UserLocale.LCID);
                    break;
            }
            return reportType;
        }

        /// <summary>
        /// Builds a SQL condition on key. A null or empty list gives "key = -1 ", and [1,2,3] gives
        /// "key IN (1,2,3)".
        /// </summary>
        private string GetInFilter(string key, List<Int64> valList)
        {
            if (valList == null || valList.Count() == 0)
            {
                return string.Format("{0} = -1 ", key);
            }
            return string.Format("{0} IN ({1})", key, string.Join<Int64>(",", valList));
        }
        #endregion
        #region 过滤条件里隐藏固定列
        private void HideFields(FilterParameter filter)
        {
        }
        #endregion
    }
}
