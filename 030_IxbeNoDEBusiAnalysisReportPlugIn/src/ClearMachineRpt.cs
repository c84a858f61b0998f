/*
 * Builds a multi-grid clear-machine / shift-change report inside a dynamic form: a filter dialog
 * collects the conditions, and the bind methods fill each grid from ClearMachineServiceHelper.
 * OnInitialize opens the filter, whose callback stores the chosen conditions in dctFilter and
 * refreshes the view. BindReportData does nothing until dctFilter has entries; after that it
 * writes the header fields and rebuilds every grid from a fresh service call. The principal and
 * present totals captured while binding the settle summary feed the guest subtotal grid, so the
 * settle grid must be bound first. AfterBindData tracks the model's Id, which is the key for the
 * server-side rows that the Excel export saves, reads and deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ExcelToolHelper;

using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 清机转更报表插件
    /// </summary>
    [Description("清机转更报表客户端插件")]
    public class ClearMachineRpt : AbstractCYDynamicFormPlugIn
    {
        /// <summary>
        /// Rows from the settle summary service call; the aCate principal and present amounts are
        /// taken from them.
        /// </summary>
        private DynamicObjectCollection objSettle = null;
        /// <summary>
        /// Department summary rows; both department grids are filled from this one collection.
        /// </summary>
        private DynamicObjectCollection objDept = null;
        private DynamicObjectCollection objKind = null;
        private DynamicObjectCollection objGuest = null;
        /// <summary>
        /// The four collections here each hold the rows last loaded into the grid of the same name.
        /// </summary>
        private DynamicObjectCollection objBlindGiveInfo = null;//盲账赠送信息
        private DynamicObjectCollection objSubscriptionInfo = null;//认购信息
        private DynamicObjectCollection objBillSourceData = null;//账单渠道

        /// <summary>
        /// Set from the model's DataObject in AfterBindData; it keys the export rows saved by
        /// SaveExportData and removed by DeleteData.
        /// </summary>
        private long Id = 0;        //预写入数据库数据的Id
        /// <summary>
        /// 0 means the next AfterBindData should fire one Refresh; AfterBindData sets it to 1 and
        /// ShowFilter resets it to 0 when a new filter is confirmed.
        /// </summary>
        private long Flag = 0;      //临时过滤标记

        private decimal aCateTotalAmt;  //临时，出品类别小计－营业额合计

        #region 查询参数
        protected List<long> lstOrg = new List<long>();               //选中的门店

        /// <summary>
        /// Custom filter object returned by the filter dialog; the header and caption code read its
        /// keys directly, so it must be set before BindReportData does any work.
        /// </summary>
        private DynamicObject dyFilter;
        private string moreFilter;
        private string sortString;
        List<ColumnField> columnFields;
        #endregion

        /// <summary>
        /// Keys of the grid entities on the form; each Bind method clears and refills one or two of
        /// these, and SetForecolor reformats all nine.
        /// </summary>
        private string sEntryBase = "FEntityBase";                      //营业基础数据
        private string sEntrySettleSummary = "FEntitySettleSummary";    //结算汇总
        private string sEntryDeptSummary1 = "FEntityDeptSummary1";      //部门汇总-营业额
        private string sEntryDeptSummary2 = "FEntityDeptSummary2";      //部门汇总-部门汇总明细
        private string sEntryDeptKindSummary = "FEntityDeptKindSummary";//部门出品分类汇总

        private string sEntityGuestData = "FEntityGuestData";           //结算方式
        private string sEntityGuestData1 = "FEntityGuestData1";         //结算汇总小计

        private string sEntityBlindGiveInfo = "FEntityBlindGiveInfo";           //盲账赠送信息
        private string sEntitySubscriptionInfo = "FEntitySubscriptionInfo";     //认购信息
        private string sEntityBillSourceData = "FEntityBillSourceData";         //账单渠道

        /// <summary>
        /// Holds "dyFilter", "moreFilter", "sortString" and "LCID" once a filter is confirmed; an
        /// empty dictionary means no report has been requested yet, and every service call receives
        /// it as is.
        /// </summary>
        private Dictionary<string, object> dctFilter = new Dictionary<string, object>();//过滤条件
        /// <summary>
        /// Three result sets from GetBaseData: index 0 is only checked for rows, index 1 supplies
        /// most base values, index 2 supplies the cancel count.
        /// </summary>
        private List<DynamicObjectCollection> objListBaseData = new List<DynamicObjectCollection>();

        /// <summary>
        /// Reset to 0 at the start of each settle summary bind; read by BindGuestData for the
        /// subtotal row.
        /// </summary>
        private decimal aCateFPrincipalAmt;
        private decimal aCateFPresentAmt;

        #region 系统预置方法
        public override void OnLoad(EventArgs e)
        {
            // Binding only happens when the filter callback has already filled dctFilter; before
            // that the form loads with empty grids.
            BindReportData();
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            // Opening the filter during initialization means the first report shows only after the
            // user confirms conditions.
            ShowFilter();
        }
        #endregion

        protected void BindReportData()
        {
            // An empty dctFilter means no filter was confirmed, so every grid keeps its previous
            // contents.
            if (dctFilter.Count > 0)
            {
                // "1" selects the department captions; any other value, including "2", falls
                // through to the food category captions.
                if (dyFilter["FProductSumTypeId"].ToString().ToUpper() == "1")
                {
                    base.View.GetControl("FSummaryType").Text = ResManager.LoadKDString("－－部门出品数量分析－－", "016054000000440", SubSystemType.BD, new object[0]);
                    base.View.GetControl("FSummaryType1").Text = ResManager.LoadKDString("－－部门营业金额分析－－", "016054000000441", SubSystemType.BD, new object[0]);
                }
                else
                {
                    base.View.GetControl("FSummaryType").Text = ResManager.LoadKDString("－－食品类别出品数量分析－－", "016054000000442", SubSystemType.BD, new object[0]);
                    base.View.GetControl("FSummaryType1").Text = ResManager.LoadKDString("－－食品类别营业金额分析－－", "016054000000443", SubSystemType.BD, new object[0]);
                }
                // Order matters: BindSettleSummaryData sets aCateFPrincipalAmt and
                // aCateFPresentAmt, which BindGuestData then writes into its subtotal row.
                BuildReportHeader();
                BindBaseData();
                BindSettleSummaryData();
                BindDeptSummaryData();
                BindGuestData();
                BindBlindGiveInfo();//盲账赠送信息
                BindSubscriptionInfo();//认购信息
                BindBillSourceData();//账单渠道
            }
        }

        #region 标题信息
        /// <summary>
        /// 构造报表列头
        /// </summary>
        private void BuildReportHeader()
        {
            //绑定标题
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0)
            {
                // Convert.ToDateTime on the empty string that GetDataByKey returns for a missing
                // date would throw, so both dates must be present whenever an organization is
                // chosen.
                this.View.Model.SetValue("FBeginDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
                this.View.Model.SetValue("FEndDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
                // Floor and station ranges are base-data objects; GetTitleScrope turns them into
                // "number(name)--number(name)" text or the "all" caption.
                this.View.Model.SetValue("FFloorScope", GetTitleScrope(dyFilter["FBeginFloorId"] as DynamicObject, dyFilter["FEndFloorId"] as DynamicObject));
                this.View.Model.SetValue("FStationScope", GetTitleScrope(dyFilter["FBeginStationId"] as DynamicObject, dyFilter["FEndStationId"] as DynamicObject));
                // Unlike the floor and station ranges, these bounds are plain strings, so ToString
                // is called on the raw values and the string variant formats them.
                this.View.Model.SetValue("FMoreContScope", GetTitleScropeStr(dyFilter["FBeginMoreCont"].ToString(), dyFilter["FEndMoreCont"].ToString()));
                this.View.Model.SetValue("FReportType", GetTitleReportType(dyFilter["FReportTypeId"].ToString()));
                this.View.Model.SetValue("FProductSumType", GetTitleProductSumType(dyFilter["FProductSumTypeId"].ToString()));
                // FOrgId is a comma-separated id string; OrgNameList resolves it to "[number]name"
                // entries separated by semicolons.
                this.View.Model.SetValue("FOrgList", OrgNameList(Convert.ToString(GetDataByKey(dyFilter, "FOrgId"))));
            }
        }
        #endregion

        #region 基础信息
        private void BindBaseData()
        {
            // Returns a list of three collections; the indexes used below assume that order.
            objListBaseData = ClearMachineServiceHelper.GetBaseData(this.Context, dctFilter);

            // The grid is rebuilt between BeginIniti and EndIniti and cleared first, so binding
            // again replaces the old rows instead of appending to them.
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(this.sEntryBase);
            // Only collection 0 is tested, yet collections 1 and 2 are read at row 0, so whenever
            // collection 0 has rows both of them must hold at least one row or the indexer throws.
            if (objListBaseData[0].Count > 0)
            {
                //结账时间;账单数;消单数;人数;食品费;服务费;房费;优惠金额;收入金额;开票金额
                int nRow = AddNewRowToEntity(this.sEntryBase);
                // Each base value becomes one name/value row; the label is loaded as a resource
                // string and localized to the user's LCID.
                string sColumnName = new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000442", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FCheckTime"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("账单数", "016054000000444", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FBillNum"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("消单数", "016054000000445", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                // The cancel count is the one value taken from collection 2; every other base row
                // reads collection 1.
                this.View.Model.SetValue("FValue", objListBaseData[2][0]["FCancelQty"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("人数", "016054000000447", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FPersonQty"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("食品费", "016054000000448", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FFoodAmt"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("服务费", "016054000000449", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FServAmt"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("房费", "016054000000450", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FRoomAmt"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000451", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FDiscountsAmt"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("收入金额", "016054000000453", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FBillAmt"], nRow);

                nRow = AddNewRowToEntity(this.sEntryBase);
                sColumnName = new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000458", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);
                this.View.Model.SetValue("FColumnName", sColumnName, nRow);
                this.View.Model.SetValue("FValue", objListBaseData[1][0]["FInvAmt"], nRow);
            }
            this.View.Model.EndIniti();
            // UpdateView pushes the rebuilt entry rows to the client grid after EndIniti.
            this.View.UpdateView(this.sEntryBase);
        }
        #endregion

        #region 结算汇总
        private void BindSettleSummaryData()
        {
            objSettle = ClearMachineServiceHelper.GetSettleSummaryData(this.Context, dctFilter);
            // Cleared before the rows are read so that an empty result leaves the guest subtotal
            // at 0, not at the previous run's amounts.
            this.aCateFPrincipalAmt = 0;
            this.aCateFPresentAmt = 0;
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(this.sEntrySettleSummary);
            if (objSettle.Count > 0)
            {                
                for (int i = 0; i < objSettle.Count; i++)
                {
                    int nRow = AddNewRowToEntity(this.sEntrySettleSummary);
                    // Null settle type and credit values are written as empty strings; the numeric
                    // columns are passed through unchanged.
                    this.View.Model.SetValue("FSettleType", objSettle[i]["FSettleType"] == null ? "" : objSettle[i]["FSettleType"], nRow);
                    this.View.Model.SetValue("FQty", objSettle[i]["FQty"], nRow);
                    this.View.Model.SetValue("FTotalAmt", objSettle[i]["FTotalAmt"], nRow);
                    this.View.Model.SetValue("FCredit", objSettle[i]["FCredit"] == null ? "" : objSettle[i]["FCredit"], nRow);
                    this.View.Model.SetValue("FBusinessAmt", objSettle[i]["FBusinessAmt"], nRow);
                    // These fields are overwritten on every row, so the last settle row (the total,
                    // which the service orders last) gives the principal and present amounts for
                    // the subtotal grid. With no rows they stay 0.
                    this.aCateFPrincipalAmt = Convert.ToDecimal(objSettle[i]["FPrincipalAmt"]);
                    this.aCateFPresentAmt = Convert.ToDecimal(objSettle[i]["FPresentAmt"]);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(this.sEntrySettleSummary);
        }
        #endregion

        #region 部门汇总
        private void BindDeptSummaryData()
        {
            objDept = ClearMachineServiceHelper.GetDeptSummaryData(this.Context, dctFilter);

            //新增取开关
            int result = DBUtils.ExecuteScalar<int>(this.Context, "SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptFoodNetInCome' AND FUSEORGID = 1", 0, new SqlParam[0]);//读取实际消费金额(null不统计)

            // result is the option value read just above; ExecuteScalar falls back to 0, and only
            // a value of 1 makes the department amount grid include FTakingAmt.
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(sEntryDeptSummary1);
            // First grid: order, cancel, free and total quantities per department, one row for
            // each department row.
            if (objDept.Count > 0)
            {
                for (int i = 0; i < objDept.Count; i++)
                {
                    int nRow = AddNewRowToEntity(sEntryDeptSummary1);
                    this.View.Model.SetValue("FNumber1", objDept[i]["FNumber"], nRow);
                    this.View.Model.SetValue("FName1", objDept[i]["FName"], nRow);
                    this.View.Model.SetValue("FOrderQty1", objDept[i]["FOrderQty"], nRow);
                    this.View.Model.SetValue("FCancelQty1", objDept[i]["FCancelQty"], nRow);
                    this.View.Model.SetValue("FFreeQty1", objDept[i]["FFreeQty"], nRow);
                    this.View.Model.SetValue("FCateTotalQty1", objDept[i]["FCateTotalQty"], nRow);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntryDeptSummary1);

            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(sEntryDeptSummary2);
            // Second grid reuses the same department rows for amounts; note the discount column is
            // fed from FDiscountsAmt1.
            if (objDept.Count > 0)
            {
                for (int i = 0; i < objDept.Count; i++)
                {
                    int nRow = AddNewRowToEntity(sEntryDeptSummary2);
                    this.View.Model.SetValue("FNumber2", objDept[i]["FNumber"], nRow);
                    this.View.Model.SetValue("FName2", objDept[i]["FName"], nRow);
                    this.View.Model.SetValue("FOrderAmt2", objDept[i]["FOrderAmt"], nRow);
                    this.View.Model.SetValue("FCancelAmt2", objDept[i]["FCancelAmt"], nRow);
                    this.View.Model.SetValue("FFreeAmt2", objDept[i]["FFreeAmt"], nRow);
                    this.View.Model.SetValue("FDiscAmt2", objDept[i]["FDiscountsAmt1"], nRow);
                    this.View.Model.SetValue("FServAmt2", objDept[i]["FServAmt"], nRow);
                    this.View.Model.SetValue("FIncomeAmt2", objDept[i]["FIncomeAmt"], nRow);
                    // With the option off, FTakingAmt is simply left at its default value in each
                    // new row.
                    if (result == 1)
                    {//列值设置                        
                        this.View.Model.SetValue("FTakingAmt", objDept[i]["FTakingAmt"], nRow);//实际成本                        
                    }
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntryDeptSummary2);
        }
        #endregion

        #region 结算汇总
        private void BindGuestData()
        {
            // Fills the settle type grid row by row, then writes a one-row subtotal grid from
            // values kept by BindSettleSummaryData.
            objGuest = ClearMachineServiceHelper.GetGuestData(this.Context, dctFilter);
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(sEntityGuestData);
            if (objGuest.Count > 0)
            {
                for (int i = 0; i < objGuest.Count; i++)
                {
                    int nRow = AddNewRowToEntity(sEntityGuestData);
                    this.View.Model.SetValue("FSETTLETYPENAME", objGuest[i]["FSETTLETYPENAME"], nRow);
                    this.View.Model.SetValue("FREALFILLINGAMOUNT", objGuest[i]["FREALFILLINGAMOUNT"], nRow);
                    this.View.Model.SetValue("FPRESENTAMOUNT", objGuest[i]["FPRESENTAMOUNT"], nRow);
                    this.View.Model.SetValue("FTOTALAMOUNT", objGuest[i]["FTOTALAMOUNT"], nRow);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntityGuestData);
            this.View.Model.BeginIniti();
            // The subtotal grid always gets exactly one row, even when the guest query and the
            // settle summary returned nothing.
            this.View.Model.DeleteEntryData(sEntityGuestData1);
            int n = AddNewRowToEntity(sEntityGuestData1);
            this.View.Model.SetValue("FPrincipalAmt1", this.aCateFPrincipalAmt, n);
            this.View.Model.SetValue("FPresentAmt1", this.aCateFPresentAmt, n);
            // The total is the sum of the two kept amounts; for example a principal of 100 and a
            // present of 20 give 120.
            this.View.Model.SetValue("FGuestTotalAmt1", this.aCateFPrincipalAmt + this.aCateFPresentAmt, n);
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntityGuestData1);
        }
        #endregion

        #region 盲账赠送信息
        private void BindBlindGiveInfo()
        {
            // Each blind-account row maps four amount/count columns straight into the grid.
            objBlindGiveInfo = ClearMachineServiceHelper.GetBlindGiveInfoData(this.Context, dctFilter);
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(sEntityBlindGiveInfo);
            if (objBlindGiveInfo.Count > 0)
            {
                for (int i = 0; i < objBlindGiveInfo.Count; i++)
                {
                    int nRow = AddNewRowToEntity(sEntityBlindGiveInfo);
                    this.View.Model.SetValue("FAmt", objBlindGiveInfo[i]["FAmt"], nRow);
                    this.View.Model.SetValue("FInputAmt", objBlindGiveInfo[i]["FInputAmt"], nRow);
                    this.View.Model.SetValue("FSubAmt", objBlindGiveInfo[i]["FSubAmt"], nRow);
                    this.View.Model.SetValue("FMORECOUNT", objBlindGiveInfo[i]["FMORECOUNT"], nRow);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntityBlindGiveInfo);
        }
        #endregion

        #region 认购信息
        private void BindSubscriptionInfo()
        {
            // The service column FSETTLETYPENAME lands in the grid field FSETTLETYPENAME1, because
            // that field name is already taken by the guest grid.
            objSubscriptionInfo = ClearMachineServiceHelper.GetSubscriptionInfoData(this.Context, dctFilter);
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(sEntitySubscriptionInfo);
            if (objSubscriptionInfo.Count > 0)
            {
                for (int i = 0; i < objSubscriptionInfo.Count; i++)
                {
                    int nRow = AddNewRowToEntity(sEntitySubscriptionInfo);
                    this.View.Model.SetValue("FSETTLETYPENAME1", objSubscriptionInfo[i]["FSETTLETYPENAME"], nRow);
                    this.View.Model.SetValue("FSUBSTOTALAMT", objSubscriptionInfo[i]["FSUBSTOTALAMT"], nRow);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntitySubscriptionInfo);
        }
        #endregion

        #region 账单渠道数据
        private void BindBillSourceData()
        {
            // One grid row per bill source, with name, bill count and amount.
            objBillSourceData = ClearMachineServiceHelper.GetBillSourceData(this.Context, dctFilter);
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(sEntityBillSourceData);
            if (objBillSourceData.Count > 0)
            {
                for (int i = 0; i < objBillSourceData.Count; i++)
                {
                    int nRow = AddNewRowToEntity(sEntityBillSourceData);
                    this.View.Model.SetValue("FSOURCENAME", objBillSourceData[i]["FSOURCENAME"], nRow);
                    this.View.Model.SetValue("FSOURCENUM", objBillSourceData[i]["FSOURCENUM"], nRow);
                    this.View.Model.SetValue("FSOURCEAMT", objBillSourceData[i]["FSOURCEAMT"], nRow);
                }
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(sEntityBillSourceData);
        }
        #endregion

        /// <summary>
        /// 添加新行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The index is derived as row count minus one, which assumes the new row is appended
            // at the end; on an empty grid this returns 0.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }
        #region 事件
        public override void AfterBindData(EventArgs e)
        {
            // Removes the export rows stored under the previous Id before Id is replaced below, so
            // each bind leaves at most one saved set for this form.
            ClearMachineServiceHelper.DeleteData(this.Context, Id);
            // Refresh is invoked only once per confirmed filter: Flag becomes 1 here and is reset
            // only by the filter callback, so the Refresh's own AfterBindData does not trigger
            // another.
            if (dctFilter.Count > 0 && Flag == 0)
            {
                Flag = 1;
                this.View.InvokeFormOperation(FormOperationEnum.Refresh);
            }
            DynamicObject dyModel = this.View.Model.DataObject;
            // The Id read after the refresh request is the one ExportData and the next
            // AfterBindData use.
            Id = Convert.ToInt64(dyModel["Id"]);
            base.AfterBindData(e);

            // Formatting runs last so it applies to the grids that have just been bound.
            SetForecolor();
        }        

        private void SetForecolor()
        {
            // Only the settle summary rows get coloured; the other grids are just simplified
            // below.
            EntryEntity entryentity = this.View.BusinessInfo.GetEntryEntity(this.sEntrySettleSummary); 
            DynamicObjectCollection entryrows = this.View.Model.GetEntityDataObject(entryentity);
            this.View.GetControl<EntryGrid>(this.sEntryBase).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntrySettleSummary).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntryDeptSummary1).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntryDeptSummary2).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntityGuestData).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntityGuestData1).SimplizationAllColumns();

            this.View.GetControl<EntryGrid>(this.sEntityBlindGiveInfo).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntitySubscriptionInfo).SimplizationAllColumns();
            this.View.GetControl<EntryGrid>(this.sEntityBillSourceData).SimplizationAllColumns();
            // The loop goes through each row and each field, so a marker row gets every cell
            // coloured, not just the settle type cell.
            for (int i = 0; i < entryrows.Count; i++)
            {
                foreach (Field field in entryentity.Fields)
                {
                    // Rows are matched by their displayed settle type text; rows with any other
                    // text keep their existing colour.
                    string s = entryrows[i]["FSettleType"].ToString();
                    if (s == "***营业收入***" || s == "***非营业收入***")
                    {
                        this.View.GetControl<EntryGrid>(entryentity.Key).SetBackcolor(field.Key, @"#A2B5CD", i);
                    }
                    else if (s == "合计")
                    {
                        this.View.GetControl<EntryGrid>(entryentity.Key).SetBackcolor(field.Key, @"#6E8B3D", i);
                    }
                    else if (s == "小计")
                    {
                        this.View.GetControl<EntryGrid>(entryentity.Key).SetBackcolor(field.Key, @"#FFFFFF", i);
                    }
                }              
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Toolbar keys are upper-cased first, so the match ignores the case used in the form
            // metadata.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBFILTER":
                    this.ShowFilter();
                    break;
                case "TBEXPORT":
                    ExportData();
                    break;
                case "TBDESC"://字段说明
                    OpenFiledDesc(e);break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 字段说明
        /// </summary>
        /// <param name="e"></param>
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            // Opens the field description form in a new main tab; the callback does nothing with
            // its result.
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_ClearMachineDesc1";
            showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
            this.View.ShowForm(showParameter, delegate(FormResult result)
            {
            });
        }

        /// <summary>
        /// 执行操作后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            // The operation id is compared upper-cased, so any casing of "save" suppresses the
            // message.
            if (e.Operation.Id.ToUpper() == "SAVE")
            {//不需要操作后提示，unsave后再弹出在加载页面时报错
                e.OperationResult.IsShowMessage = false;
            }
            base.AfterDoOperation(e);
        }

        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Releases the cached result sets before the base close handling runs.
            objListBaseData.Clear();
            objSettle = null;
            objDept = null;
            objKind = null;
            //关闭清空参数信息
            base.BeforeClosed(e);
        }

        /// <summary>
        /// 显示过滤条件
        /// </summary>
        /// <returns></returns>
        private bool ShowFilter()
        {
            FilterShowParameter showPara = new FilterShowParameter();
            showPara.BillFormId = this.View.BusinessInfo.GetForm().Id;
            // A form without its own filter object falls back to the common filter form.
            string filterKey = this.View.BusinessInfo.GetForm().FilterObject;
            if (string.IsNullOrWhiteSpace(filterKey))
            {
                filterKey = "BOS_CommonFilter";
            }
            showPara.FormId = filterKey;

            showPara.ParentPageId = this.View.PageId;
            // The filter page id is derived from this page's id, and the same id is used as the
            // cache id, so reopening the filter finds the same cached page.
            showPara.PageId = this.View.PageId + "_Filter";

            showPara.OpenStyle.CacheId = showPara.PageId;
            showPara.SyncCallBackAction = true;

            this.View.ShowForm(showPara, delegate(FormResult result)
            {
                object returnData = result.ReturnData;
                // Any result that is not a FilterParameter, such as a cancelled dialog, leaves the
                // current filter and grids as they were.
                if (returnData is FilterParameter)
                {
                    // Resetting Flag lets the next AfterBindData issue its single Refresh for the
                    // new conditions.
                    Flag = 0; 
                    FilterParameter filter = (FilterParameter)returnData;
                    dyFilter = filter.CustomFilter;
                    moreFilter = filter.FilterString;
                    sortString = filter.SortString;
                    columnFields = filter.ColumnInfo;
                    // The dictionary is rebuilt from scratch because Add would throw on keys left
                    // over from an earlier filter.
                    dctFilter.Clear();
                    dctFilter.Add("dyFilter", dyFilter);
                    dctFilter.Add("moreFilter", moreFilter);
                    dctFilter.Add("sortString", sortString);
                    //获取登录语言
                    dctFilter.Add("LCID", this.Context.UserLocale.LCID);
                    //按携带的数据显示
                    HideFields(filter);

                    this.View.Refresh();
                }
            });
            // Always returns true; the filter is applied later, in the callback.
            return true;
        }

        /// <summary>
        /// 导出数据到Excel
        /// </summary>
        protected void ExportData()
        {
            // The server first stores the report under Id, then GetExportData reads it back as a
            // table, so the export depends on the Id set in AfterBindData.
            ClearMachineServiceHelper.SaveExportData(this.Context, Id);

            //1.表头字段信息
            List<ExcelField> exportFields = new List<ExcelField>();
            // Seventeen positional columns, Col1 to Col17, with blank captions; the data table's
            // column names must match these field names.
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col1" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col2" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col3" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col4" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col5" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col6" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col7" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col8" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col9" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col10" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col11" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col12" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col13" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col14" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col15" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col16" });
            exportFields.Add(new ExcelField() { Caption = "", FieldName = "Col17" });
            //2.导出Excel格式报表
            ExcelOperation excelOp = new ExcelOperation(this.View);
            excelOp.BeginExport();
            string sErrMsg = "";
            if (sErrMsg.Length > 0)
            {
                this.View.ShowErrMessage(sErrMsg);
                return;
            }
            //数据来源
            System.Data.DataTable dtInputData = ClearMachineServiceHelper.GetExportData(this.Context, Id);
            // With no exported rows the method returns after BeginExport without writing or
            // offering any file.
            if (dtInputData.Rows.Count == 0) return;
            excelOp.ExportToExcel(exportFields, dtInputData);

            string downLoadUrl = "";
            string filePath = "";
            // The physical path is where the workbook is saved; the server path is the URL handed
            // to the download form.
            InitializePath(out filePath, out downLoadUrl);
            excelOp.EndExport(filePath, ExcelSaveFileType.xls);

            // The download form opens only when a URL was produced.
            if (downLoadUrl.Length > 0)
            {
                DownLoadFile(downLoadUrl);
            }            
        }

        /// <summary>
        /// 访问文档
        /// </summary>
        /// <param name="url"></param>
        protected void DownLoadFile(string url)
        {
            // Shows the platform download form as a modal dialog, passing the file URL as the
            // "url" custom parameter.
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "BOS_FileDownLoad";
            showParameter.OpenStyle.ShowType = ShowType.Modal;//模态框
            showParameter.CustomParams.Add("url", url);
            this.View.ShowForm(showParameter);
        }

        /// <summary>
        /// 初始化文件路径
        /// </summary>
        /// <param name="filePath">文件物理路径</param>
        /// <param name="outServicePath"></param>
        protected void InitializePath(out string filePath, out string outServicePath)
        {
            // The file name is the form name plus a timestamp down to hundredths of a second, for
            // example "Name_" followed by 16 digits and ".xls".
            string tempFileName = string.Format("{0}_{1}", this.View.BillBusinessInfo.GetForm().Name, DateTime.Now.ToString("yyyyMMddHHmmssff") + ".xls");
            outServicePath = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, tempFileName);
            filePath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, tempFileName);
        }
        #endregion

        #region 内部函数
        /// <summary>
        /// 从动态对象中取KEY
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Null objects, missing values and whitespace-only values all give string.Empty, so
            // callers can test Length instead of checking for null.
            if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
            {
                return dy[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 门店范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            string titleBitch = string.Empty;
            // Four cases by which bounds have a number: both gives "01(A)--09(B)", only from gives
            // "01(A)--", only to gives "--09(B)", neither gives the localized "all" text.
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                titleBitch = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                titleBitch += "--";
                titleBitch += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                titleBitch = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                titleBitch += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                titleBitch = "--";
                titleBitch += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                titleBitch = ResManager.LoadKDString("全部", "016054000000459", SubSystemType.BD, new object[0]);
            }
            return titleBitch;
        }

        /// <summary>
        /// 门店范围
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected string GetTitleScropeStr(string from, string to)
        {
            string titleBitch = string.Empty;
            // Same four cases as GetTitleScrope but using the raw strings; both arguments must be
            // non-null because their Length is read directly.
            if (from.ToString().Length > 0 && to.ToString().Length > 0)
            {
                titleBitch = string.Format("{0}", from.ToString());
                titleBitch += "--";
                titleBitch += string.Format("{0}", to.ToString());
            }
            else if (from.ToString().Length > 0)
            {
                titleBitch = string.Format("{0}", from.ToString());
                titleBitch += "--";
            }
            else if (to.ToString().Length > 0)
            {
                titleBitch = "--";
                titleBitch += string.Format("{0}", to.ToString());
            }
            else
            {
                titleBitch = ResManager.LoadKDString("全部", "016054000000459", SubSystemType.BD, new object[0]);
            }
            return titleBitch;
        }

        /// <summary>
        /// 门店范围
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        private string OrgNameList(string idList)
        {
            StringBuilder sbOrgs = new StringBuilder();
            string titleBitch = string.Empty;
            // Blank input returns an empty string without querying.
            if (idList.Trim().Length > 0)
            {
                // Only entries that parse as long are kept, so "3, 7,x" becomes "3,7" before it is
                // placed in the IN clause; if none parse, the method returns empty.
                string safeIdList = string.Join(",", idList.Split(',').Select(s => s.Trim()).Where(s => { long v; return long.TryParse(s, out v); }));
                if (safeIdList.Length == 0)
                {
                    return titleBitch;
                }
                IQueryService queryService = ServiceFactory.GetService<IQueryService>(this.Context);
                // Organization names are queried in the user's locale, so an organization with no
                // name in that locale does not appear in the list.
                QueryBuilderParemeter para = new QueryBuilderParemeter
                {
                    FormId = "ORG_Organizations",
                    SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),   //指定要选择的字段
                    FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", safeIdList, this.Context.UserLocale.LCID.ToString())
                };
                DynamicObjectCollection dyOrgs = queryService.GetDynamicObjectCollection(this.Context, para);
                //内存做处理
                foreach (DynamicObject dy in dyOrgs)
                {
                    // Each organization is written as "[number]name;" in the order the query
                    // returns them.
                    sbOrgs.Append("[");
                    sbOrgs.Append(dy["FNUMBER"].ToString());
                    sbOrgs.Append("]");
                    sbOrgs.Append(dy["FNAME"].ToString());
                    sbOrgs.Append(";");
                }
                titleBitch = sbOrgs.ToString();
                if (titleBitch.Length > 0)
                {
                    // Drops the trailing semicolon, so "[01]A;[02]B;" becomes "[01]A;[02]B".
                    titleBitch = titleBitch.Substring(0, titleBitch.Length - 1);
                }
            }
            return titleBitch;
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        /// <param name="selItem"></param>
        /// <returns></returns>
        protected string GetTitleReportType(string selItem)
        {
            string reportType = string.Empty;
            // "2" gives the shift-change caption; "1" and every other value give the clear-machine
            // caption. The assignment relies on LocaleValue converting to string.
            switch (selItem)
            {
                case "1":
                    reportType = new LocaleValue(ResManager.LoadKDString("清机", "016054000000460", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);  
                    break;
                case "2":
                    reportType = new LocaleValue(ResManager.LoadKDString("转更", "016054000000461", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);  
                    break;
                default:
                    reportType = new LocaleValue(ResManager.LoadKDString("清机", "016054000000460", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);  
                    break;
            }    
            return reportType;
        }

        /// <summary>
        /// 统计项目性质
        /// </summary>
        /// <param name="selItem"></param>
        /// <returns></returns>
        protected string GetTitleProductSumType(string selItem)
        {
            string productSumType = string.Empty;
            // "2" gives the food category caption; "1" and any other value give the department
            // caption, matching the caption choice in BindReportData.
            switch (selItem)
            {
                case "1":
                    productSumType = new LocaleValue(ResManager.LoadKDString("部门", "016054000000462", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);  
                    break;
                case "2":
                    productSumType = new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000464", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);  
                    break;
                default:
                    productSumType = new LocaleValue(ResManager.LoadKDString("部门", "016054000000462", SubSystemType.BD, new object[0]), this.Context.UserLocale.LCID);  
                    break;
            }    
            return productSumType;
        }

        private string GetInFilter(string key, List<long> valList)
        {
            // A null or empty list gives "key = -1 " instead of an empty IN list, which would not
            // be valid SQL; for example ("FOrgId", [3,7]) gives "FOrgId IN (3,7)".
            if (valList == null || valList.Count() == 0)
                return string.Format("{0} = -1 ", key);
            return string.Format("{0} IN ({1})", key, string.Join(",", valList));
        }

        /// <summary>
        /// 按过滤条件设置列显示/隐藏
        /// </summary>
        /// <param name="filter"></param>
        private void HideFields(FilterParameter filter)
        {
            // These thirteen controls all get Visible = 29 first; the loop below then sets each
            // column chosen in the filter to int.MaxValue.
            this.View.GetControl("FSettleType").ControlAppearance.Visible = 29;
            this.View.GetControl("FQty").ControlAppearance.Visible = 29;
            this.View.GetControl("FTotalAmt").ControlAppearance.Visible = 29;
            this.View.GetControl("FCredit").ControlAppearance.Visible = 29;
            this.View.GetControl("FBusinessAmt").ControlAppearance.Visible = 29;
            this.View.GetControl("FFoodKindAmt").ControlAppearance.Visible = 29;
            this.View.GetControl("FDiscPrice").ControlAppearance.Visible = 29;
            this.View.GetControl("FRoomAmt").ControlAppearance.Visible = 29;
            this.View.GetControl("FFoodCap").ControlAppearance.Visible = 29;
            this.View.GetControl("FDiscCap").ControlAppearance.Visible = 29;
            this.View.GetControl("FServAmtCap").ControlAppearance.Visible = 29;
            this.View.GetControl("FBillCap").ControlAppearance.Visible = 29;
            this.View.GetControl("FIncome").ControlAppearance.Visible = 29;
            // A filter with no column info leaves all thirteen controls at 29; each key in
            // ColumnInfo must name a control on this view.
            if (filter.ColumnInfo != null && filter.ColumnInfo.Count > 0)
            {
                foreach (var colInfo in filter.ColumnInfo)
                {
                    this.View.GetControl(colInfo.Key).ControlAppearance.Visible = int.MaxValue;
                }
            }
        }
        #endregion
    }
}
