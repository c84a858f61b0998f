/*
 * Reconciles takeaway orders from the Meituan and Ele.me order tables against POS bills for chosen
 * organizations and a date range. A query fills two entry grids from grouped SQL. Each grid row
 * stands for one organization, channel and order number, keeps the lowest and highest FID and bill
 * number of its group, and is coloured by its check flag. CheckData pairs unflagged rows with
 * equal keys, saves account records through TakeAwayBillServiceHelper and, only when the save
 * succeeds, sets the check flags in the database. AddAccountDiffBill saves the unpaired rows as
 * discrepancies and flags only those. Both work on the rows the grids hold, so a query must run
 * first, and both re-query afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Common;
using Kingdee.BOS.Mobile.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 外卖订单对账-2.0
    /// </summary>
    [Description("外卖订单对账")]
    public class TakeAwayOrderCheck : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 数据初始化
        /// </summary>
        /// <param name="e"></param> 
        public override void OnInitialize(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {

                // The current organization pre-fills FOrgId, and both dates default to yesterday
                // with the time cut off. QueryCheckData stretches the end date to 23:59:59, so an
                // untouched query covers exactly one full day.
                this.View.Model.SetValue("FOrgid", this.Context.CurrentOrganizationInfo.ID);

                this.View.Model.SetValue("FDateFrom", Convert.ToDateTime(System.DateTime.Today.AddDays(-1).ToShortDateString()));

                this.View.Model.SetValue("FDateTo", Convert.ToDateTime(System.DateTime.Today.AddDays(-1).ToShortDateString()));

            }
            catch (Exception ex)
            {
                // An exception while setting defaults is caught here and shown as an advisory
                // message.
                View.ShowErrMessage(ex.Message, "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 数据绑定后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // FPayMethod gets its items once the data is bound. QueryCheckData later reads the
            // chosen value and looks only for the characters '3' and '4' in it.
            FillPayTypeList();
        }

        /// <summary>
        /// 菜单事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            try
            {

                // Keys are upper-cased before matching, so the comparison does not depend on how
                // the menu keys are cased.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBREFRESH":

                        // Refresh does exactly what the FBTNQUERY button does: it validates the
                        // filters and reloads both grids.
                        QueryCheckData();
                        break;

                    case "TBCHECK":

                        CheckData();
                        break;

                    case "TBACCOUNTRECORD":

                        // Opens the account record list in a new main tab. A fresh sequential GUID
                        // as PageId gives every click a page of its own, and IsIsolationOrg is set
                        // on the list.
                        ListShowParameter listParam = new ListShowParameter();
                        listParam.FormId = "JALMEREN_TakeAwayOrderAccountRecord";
                        listParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        listParam.PageId = SequentialGuid.NewGuid().ToString();
                        listParam.IsIsolationOrg = true;
                        this.View.ShowForm(listParam);
                        break;

                    case "TBADDACCOUNTDIFF":

                        // Discrepancy bills are built only when the user answers Yes; any other
                        // answer does nothing. AddAccountDiffBill runs inside the callback once
                        // the dialog is answered.
                        this.View.ShowMessage("是否确认已完成对账，剩余未对账数据生成对账差异单？",
                            MessageBoxOptions.YesNo, result =>
                            {
                                if (result == MessageBoxResult.Yes)
                                {
                                    AddAccountDiffBill();
                                }
                            });
                        break;

                    case "TBVIEWACCOUNTDIFF":

                        ListShowParameter listParam1 = new ListShowParameter();
                        // Opens the discrepancy list the same way as the record list above, with
                        // its own form id.
                        listParam1.FormId = "JALMEREN_TakeAwayOrderAccountDiff";
                        listParam1.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        listParam1.PageId = SequentialGuid.NewGuid().ToString();
                        listParam1.IsIsolationOrg = true;
                        this.View.ShowForm(listParam1);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure in the query, matching or form opening steps ends up here as an
                // advisory message.
                View.ShowErrMessage(ex.Message, "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {

                    case "FBTNQUERY":

                        QueryCheckData();
                        break;
                }
            }
            catch (Exception ex)
            {
                View.ShowErrMessage(ex.Message, "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 查询对账数据
        /// </summary>
        private void QueryCheckData()
        {
            // Each filter is checked before any SQL runs, and the first missing or wrong value
            // stops the query with its message.
            if (View.Model.GetValue("FDateFrom") == null || View.Model.GetValue("FDateTo") == null)
            {
                this.View.ShowErrMessage("起始、结束日期不能为空", "", MessageBoxType.Advise);
                return;
            }

            DateTime startDate = Convert.ToDateTime(View.Model.GetValue("FDateFrom"));

            DateTime endDate = Convert.ToDateTime(View.Model.GetValue("FDateTo"));

            // Equal dates pass this check and give a single-day range.
            if (startDate > endDate)
            {
                this.View.ShowErrMessage("起始时间不能大于结束日期", "", MessageBoxType.Advise);
                return;
            }

            // The start keeps its midnight time, written with the current culture's ToString
            // format. The end becomes the last second of the end day, so From = To = day D covers
            // D 00:00:00 up to D 23:59:59.
            string startTime = startDate.ToString();

            string endTime = endDate.ToShortDateString() + " 23:59:59";

            // FOrgId is a multi-select field, so its value is a collection whose items carry the
            // chosen id in FOrgId_id. An empty selection stops the query.
            DynamicObjectCollection orgList = View.Model.DataObject["FOrgId"] as DynamicObjectCollection;
            if (orgList == null || orgList.Count == 0)
            {
                this.View.ShowErrMessage("营业组织不能为空", "", MessageBoxType.Advise);
                return;
            }
            List<long> orgIdList = orgList.Select(p => Convert.ToInt64(p["FOrgId_id"])).ToList();
            string payType = View.Model.GetValue("FPayMethod") == null ? "" : View.Model.GetValue("FPayMethod").ToString();
            if (string.IsNullOrEmpty(payType))
            {
                this.View.ShowErrMessage("交易方式不能为空", "", MessageBoxType.Advise);
                return;
            }
            // With FIsCheck off, '0' makes both loaders add a filter that keeps only unflagged
            // rows. With it on, no flag filter is added and reconciled rows come back too.
            string displayChecked = Convert.ToBoolean(View.Model.GetValue("FIsCheck")) ? "1" : "0";
            // Orders load before POS bills and colours are set last, because SetForecolor reads
            // the rows both loaders have just written.
            GetTakeAwayOrderData(orgIdList, startTime, endTime, payType, displayChecked);

            GetPOSBillData(orgIdList, startTime, endTime, payType, displayChecked);

            SetForecolor();
        }

        /// <summary>
        /// 获取外卖订单数据
        /// </summary>
        /// <param name="orgList"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="payType"></param>
        /// <param name="displayChecked"></param>
        private void GetTakeAwayOrderData(List<long> orgList, string startTime, string endTime, string payType, string displayChecked)
        {
            // The ids are longs, so joining them with commas gives a plain numeric IN list.
            string strOrgList = string.Join<long>(",", orgList);
            StringBuilder sb = new StringBuilder();

            // Rows sharing org, channel and order number collapse into one. FID/FID2 and
            // FBillNo/FBillNo2 are the lowest and highest values of the group, FSETTLEAMOUNT is
            // its total, and the other columns take their minimum. Example: rows with FIDs 11, 14
            // and 17 and amounts 10, 5 and -3 give FID 11, FID2 17 and FSETTLEAMOUNT 12.
            sb.AppendLine("select min(FID) FID,max(FID) FID2,FOrgId,FTAKEOUTCHANNEL,FORDERNO,min(FORDERSTATUS) FORDERSTATUS,min(FORDERTIME) FORDERTIME,sum(FSETTLEAMOUNT) FSETTLEAMOUNT,");
            sb.AppendLine("min(FCheckFor) FCheckFor,min(FBillNo) FBillNo,max(FBillNo) FBillNo2,min(FSettleType) FSettleType from T_TALNOVEL_MTTakeAwayOrder ");
            // Only rows with FDOCUMENTSTATUS 'C' in the chosen orgs are read. FORDERTIME is
            // bounded inclusively at both ends.
            sb.AppendLine(string.Format(" where FDOCUMENTSTATUS='C' and FOrgId in ({0}) and FORDERTIME>='{1}' and FORDERTIME<='{2}' ", strOrgList, startTime, endTime));
            if (displayChecked == "0")
            {
                sb.AppendLine(string.Format(" and FCheckFor='{0}' ", displayChecked));
            }
            sb.AppendLine(" group by FOrgId,FTAKEOUTCHANNEL,FORDERNO ");

            string sbMT = sb.ToString();

            sb.Clear();
            // The Ele.me table is queried with the same column list and order, so both results can
            // be stacked with union all.
            sb.AppendLine("select min(FID) FID,max(FID) FID2,FOrgId,FTAKEOUTCHANNEL,FORDERNO,min(FORDERSTATUS) FORDERSTATUS,min(FORDERTIME) FORDERTIME,sum(FSETTLEAMOUNT) FSETTLEAMOUNT,");
            sb.AppendLine("min(FCheckFor) FCheckFor,min(FBillNo) FBillNo,max(FBillNo) FBillNo2,min(FSettleType) FSettleType from T_TALNOVEL_ELMTakeAwayOrder ");
            sb.AppendLine(string.Format(" where FDOCUMENTSTATUS='C' and FOrgId in ({0}) and FORDERTIME>='{1}' and FORDERTIME<='{2}' ", strOrgList, startTime, endTime));
            if (displayChecked == "0")
            {
                sb.AppendLine(string.Format(" and FCheckFor='{0}' ", displayChecked));
            }
            sb.AppendLine(" group by FOrgId,FTAKEOUTCHANNEL,FORDERNO ");

            string sbELM = sb.ToString();
            sb.Clear();

            // A value containing '3' selects the Meituan query, '4' the Ele.me query, and both
            // stack the two results.
            if (payType.Contains('3') && payType.Contains('4'))
            {
                sb.AppendLine(string.Format("{0} union all {1}", sbMT, sbELM));
            }
            else if (payType.Contains('3'))
            {
                sb.AppendLine(sbMT);
            }
            else if (payType.Contains('4'))
            {
                sb.AppendLine(sbELM);
            }


            DynamicObjectCollection orderColl = DBUtils.ExecuteDynamicObject(this.Context, sb.ToString());
            if (orderColl != null && orderColl.Count > 0)
            {
                // Old rows are cleared before refilling, so the grid holds only this query's
                // result; an empty result leaves the grid empty.
                this.View.Model.DeleteEntryData("FOrderEntity");

                int rowIndex = 0;
                foreach (DynamicObject order in orderColl)
                {
                    // Each new row is appended at the end, so rowIndex always addresses the row
                    // just created.
                    this.View.Model.CreateNewEntryRow("FOrderEntity");

                    this.View.Model.SetValue("Fseq", rowIndex + 1, rowIndex);
                    this.View.Model.SetValue("FOrgIdOrder", order["FOrgId"], rowIndex);
                    this.View.Model.SetValue("FTakeoutchannel", order["FTakeoutchannel"], rowIndex);
                    this.View.Model.SetValue("FOrderNo", order["FOrderNo"], rowIndex);
                    this.View.Model.SetValue("FOrderstatus", order["FOrderstatus"], rowIndex);
                    this.View.Model.SetValue("FOrderTime", order["FOrderTime"], rowIndex);
                    this.View.Model.SetValue("FSettleAmount", order["FSettleAmount"], rowIndex);
                    this.View.Model.SetValue("FCheckFor", order["FCheckFor"], rowIndex);
                    // Both ends of the group are kept, FOrderID/FOrderID2 and
                    // FOrderBillNo/FOrderBillNo2. The matching and discrepancy runs use them to
                    // flag every row of the group and to describe it.
                    this.View.Model.SetValue("FOrderID", order["FID"], rowIndex);
                    this.View.Model.SetValue("FOrderBillNo", order["FBillNo"], rowIndex);
                    this.View.Model.SetValue("FSettleType", order["FSettleType"], rowIndex);
                    this.View.Model.SetValue("FOrderID2", order["FID2"], rowIndex);
                    this.View.Model.SetValue("FOrderBillNo2", order["FBillNo2"], rowIndex);
                    rowIndex++;
                }
            }
            else
            {
                this.View.Model.DeleteEntryData("FOrderEntity");
            }
            // The grid is redrawn once after all rows are set.
            this.View.UpdateView("FOrderEntity");
        }

        /// <summary>
        /// 获取Pos账单数据
        /// </summary>
        /// <param name="orgList"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="payType"></param>
        /// <param name="displayChecked"></param>
        private void GetPOSBillData(List<long> orgList, string startTime, string endTime, string payType, string displayChecked)
        {
            string strOrgList = string.Join<long>(",", orgList);
            StringBuilder sb = new StringBuilder();

            // The same pay-method value picks POS bill sources. '3' maps to source number CY06,
            // '4' to CY07, and both to the pair.
            string typeCode = string.Empty;
            if (payType.Contains('3') && payType.Contains('4'))
            {
                typeCode = "'CY06','CY07'";
            }
            else if (payType.Contains('3'))
            {
                typeCode = "'CY06'";
            }
            else if (payType.Contains('4'))
            {
                typeCode = "'CY07'";
            }

            // POS bills are grouped by shop, bill source and external order id; these are the keys
            // compared with the order rows' organization, channel and order number. Min/max FID
            // and FBillNo keep the group's ends, BillAmt is summed, and the smallest balance type
            // id is taken for the group.
            sb.AppendLine("select min(b.FID) FID,max(b.FID) FID2,b.FSHOPID,b.FBILLSOURCEID,b.OutOrderID,min(b.ActionTime) ActionTime,sum(b.BillAmt) BillAmt,");
            sb.AppendLine("min(b.FCheckForOrder) FCheckForOrder,min(b.FBillNo) FBillNo,max(b.FBillNo) FBillNo2,min(b.SHOPDAY) SHOPDAY,min(bb.FBLNCTYPEID) FBLNCTYPEID ");
            sb.AppendLine("from POS_BILLInfo b ");
            // Inner joins keep only bills that have a bill source row, a balance row and a balance
            // type present in T_BD_SETTLETYPE.
            sb.AppendLine("inner join pos_billsource bs on b.billid=bs.Fbillid AND b.fshopid=bs.Fshopid ");
            sb.AppendLine("inner join POS_BILLBALANCE bb on b.billid=bb.billid AND b.fshopid=bb.Fshopid ");
            sb.AppendLine("inner join T_BD_SETTLETYPE st on bb.FBLNCTYPEID=st.FID ");
            // ActionTime must be strictly before endTime, while the order query also accepts a
            // time equal to it.
            sb.AppendLine(string.Format(" where b.FSHOPID in ({0}) and b.ActionTime >= '{1}' and b.ActionTime < '{2}' ", strOrgList, startTime, endTime));
            sb.AppendLine(string.Format(" and b.fdocumentstatus='C' and bs.fbillsourceno in ({0})", typeCode));
            if (displayChecked == "0")
            {
                sb.AppendLine(string.Format(" and b.FCheckForOrder='{0}' ", displayChecked));
            }
            sb.AppendLine(" group by b.FSHOPID,b.FBILLSOURCEID,b.OutOrderID ");

            DynamicObjectCollection POSColl = DBUtils.ExecuteDynamicObject(this.Context, sb.ToString());
            if (POSColl != null && POSColl.Count > 0)
            {
                this.View.Model.DeleteEntryData("FPOSEntity");

                int rowIndex = 0;
                foreach (DynamicObject POS in POSColl)
                {
                    this.View.Model.CreateNewEntryRow("FPOSEntity");

                    this.View.Model.SetValue("Fseq", rowIndex + 1, rowIndex);
                    this.View.Model.SetValue("FOrgIdPOS", POS["FSHOPID"], rowIndex);
                    this.View.Model.SetValue("FBillSourceID", POS["FBILLSOURCEID"], rowIndex);
                    this.View.Model.SetValue("FOutOrderId", POS["OutOrderID"], rowIndex);
                    // Every POS row shows the same fixed status text; the query reads only bills
                    // whose fdocumentstatus is 'C'.
                    this.View.Model.SetValue("FPOSStatus", "已完成", rowIndex);
                    this.View.Model.SetValue("FActionTime", POS["ActionTime"], rowIndex);
                    this.View.Model.SetValue("FBillAmt", POS["BillAmt"], rowIndex);
                    this.View.Model.SetValue("FCheckForOrder", POS["FCheckForOrder"], rowIndex);
                    this.View.Model.SetValue("FPOSID", POS["FID"], rowIndex);
                    this.View.Model.SetValue("FPOSBillNo", POS["FBillNo"], rowIndex);
                    this.View.Model.SetValue("FShopDay", POS["SHOPDAY"], rowIndex);
                    // FBlncType later becomes FPOSSettleType on a POS-side discrepancy.
                    this.View.Model.SetValue("FBlncType", POS["FBLNCTYPEID"], rowIndex);
                    this.View.Model.SetValue("FPOSID2", POS["FID2"], rowIndex);
                    this.View.Model.SetValue("FPOSBillNo2", POS["FBillNo2"], rowIndex);
                    rowIndex++;
                }
            }
            else
            {
                this.View.Model.DeleteEntryData("FPOSEntity");
            }
            this.View.UpdateView("FPOSEntity");
        }

        /// <summary>
        /// 执行对账
        /// </summary>
        private void CheckData()
        {
            // Meituan and Ele.me FIDs are gathered apart, so UpdateCheckMark can update each table
            // with its own list. POS FIDs all go to one list.
            List<long> orderIdList = new List<long>();
            List<long> elmOrderIdList = new List<long>();
            List<long> posIdList = new List<long>();

            List<TakeAwayOrderAccountRecordEntity> list = new List<TakeAwayOrderAccountRecordEntity>();

            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FOrderEntity");
            DynamicObjectCollection orderColl = View.Model.GetEntityDataObject(entryEntity);
            // Matching needs rows on both sides; an empty grid stops the run before anything is
            // written.
            if (orderColl.Count == 0)
            {
                View.ShowErrMessage("外卖订单数据为空，不能对账，请核查！", "", MessageBoxType.Advise);
                return;
            }

            EntryEntity entryEntity1 = View.BusinessInfo.GetEntryEntity("FPOSEntity");
            DynamicObjectCollection posColl = View.Model.GetEntityDataObject(entryEntity1);
            if (posColl.Count == 0)
            {
                View.ShowErrMessage("POS账单数据为空，不能对账，请核查！", "", MessageBoxType.Advise);
                return;
            }


            // Each order row walks the POS rows in grid order and stops at the first fit. The grid
            // flags stay unchanged during the loop, so a POS row already paired is still offered
            // to later order rows.
            foreach (DynamicObject order in orderColl)
            {
                foreach (DynamicObject pos in posColl)
                {
                    // A pair needs both rows unflagged and equal organization, channel and order
                    // number, all compared as strings. The order's channel id is matched against
                    // the POS bill source id.
                    if (!Convert.ToBoolean(order["FCheckFor"]) && !Convert.ToBoolean(pos["FCheckForOrder"])
                        && order["FOrgIdOrder"].ToString() == pos["FOrgIdPOS"].ToString()
                        && order["FTakeoutchannel_Id"].ToString() == pos["FBillSourceID_Id"].ToString()
                        && order["FOrderNo"].ToString() == pos["FOutOrderId"].ToString())
                    {
                        // Meituan and Ele.me orders sit in tables of their own whose FIDs can be
                        // the same, so an order's ids go to its platform's list, told by its channel.
                        List<long> idList = order["FTakeoutchannel_Id"].ToString() == TakeAwayConst.ELMTakeAwayChannel ? elmOrderIdList : orderIdList;
                        // The group's lowest FID is added, then its highest unless it is already
                        // there, as in a single-row group where both are the same.
                        idList.Add(Convert.ToInt64(order["FOrderID"]));
                        if (!idList.Contains(Convert.ToInt64(order["FOrderID2"])))
                        {
                            idList.Add(Convert.ToInt64(order["FOrderID2"]));
                        }
                        // The POS group's ends are collected the same way into the shared POS
                        // list.
                        posIdList.Add(Convert.ToInt64(pos["FPOSID"]));
                        if (!posIdList.Contains(Convert.ToInt64(pos["FPOSID2"])))
                        {
                            posIdList.Add(Convert.ToInt64(pos["FPOSID2"]));
                        }
                        // Rows of the group between its min and max FID are flagged too.
                        AddMiddleIds(idList, "select FID from T_TALNOVEL_MTTakeAwayOrder where FOrgId=@OrgId and FTAKEOUTCHANNEL=@Channel and FORDERNO=@OrderNo and FDOCUMENTSTATUS='C' and FID>@MinId and FID<@MaxId union all select FID from T_TALNOVEL_ELMTakeAwayOrder where FOrgId=@OrgId and FTAKEOUTCHANNEL=@Channel and FORDERNO=@OrderNo and FDOCUMENTSTATUS='C' and FID>@MinId and FID<@MaxId",
                            order["FOrgIdOrder_Id"], order["FTakeoutchannel_Id"], order["FOrderNo"], order["FOrderID"], order["FOrderID2"]);
                        // Example: a POS group with ends 30 and 36 and a row 33 between them has
                        // 30 and 36 added above, and this range query then adds 33.
                        AddMiddleIds(posIdList, "select FID from POS_BILLInfo where FSHOPID=@OrgId and FBILLSOURCEID=@Channel and OutOrderID=@OrderNo and FDOCUMENTSTATUS='C' and FID>@MinId and FID<@MaxId",
                            pos["FOrgIdPOS_Id"], pos["FBillSourceID_Id"], pos["FOutOrderId"], pos["FPOSID"], pos["FPOSID2"]);
                        // One record is built per matched pair, keyed by the order's organization
                        // and order number.
                        TakeAwayOrderAccountRecordEntity detail = new TakeAwayOrderAccountRecordEntity();
                        detail.FOrgID = Convert.ToInt64(order["FOrgIDOrder_Id"]);
                        detail.FOutOrderID = order["FOrderNo"].ToString();

                        // A single-row group gives one bill number. Otherwise the lowest and
                        // highest are joined, so 'A1' and 'A3' give 'A1,A3', and numbers between
                        // them are not listed.
                        if (order["FOrderBillNo"].ToString() == order["FOrderBillNo2"].ToString())
                        {
                            detail.FOrderBillNo = order["FOrderBillNo"].ToString();
                        }
                        else
                        {
                            detail.FOrderBillNo = string.Format("{0},{1}", order["FOrderBillNo"].ToString(), order["FOrderBillNo2"].ToString());
                        }
                        if (pos["FPOSBillNo"].ToString() == pos["FPOSBillNo2"].ToString())
                        {
                            detail.FPOSBillNo = pos["FPOSBillNo"].ToString();
                        }
                        else
                        {
                            detail.FPOSBillNo = string.Format("{0},{1}", pos["FPOSBillNo"].ToString(), pos["FPOSBillNo2"].ToString());
                        }

                        // The shop day comes from the POS side, and the settle type and amount
                        // from the order side. FAmount is the group's summed FSettleAmount.
                        detail.FShopDay = Convert.ToDateTime(pos["FShopDay"].ToString());
                        detail.FSettleType = Convert.ToInt32(order["FSettleType_Id"]);
                        detail.FAmount = Convert.ToDecimal(order["FSettleAmount"]);
                        list.Add(detail);
                        break;
                    }
                }
            }
            if (list.Count > 0)
            {
                ResponseInfo respInfo = null;
                // Records are saved first, and the flags are set only when the service reports
                // success. If the save fails, every row stays unflagged and the run can be
                // repeated.
                respInfo = TakeAwayBillServiceHelper.AddTakeAwayOrderAccountRecord(this.Context, list);
                if (respInfo.Result)
                {
                    UpdateCheckMark(orderIdList, elmOrderIdList, posIdList, true);

                    this.View.ShowMessage(string.Format("对账完毕！"), MessageBoxType.Notice);

                    // Re-querying reloads both grids. With FIsCheck off the newly flagged rows
                    // drop out; with it on they are shown again and coloured red.
                    QueryCheckData();
                    return;
                }
                // ReturnValue carries the service's failure text into the message, and the flags
                // stay untouched.
                this.View.ShowErrMessage(string.Format("生成外卖订单对账记录单失败！失败原因：{0}", respInfo.ReturnValue), "", MessageBoxType.Notice);
            }
            else
            {
                this.View.ShowErrMessage("对账完毕，没有数据可以匹配！", "", MessageBoxType.Advise);
                return;
            }
        }

        /// <summary>
        /// 生成对账差异单
        /// </summary>
        private void AddAccountDiffBill()
        {
            // The first three lists gather FIDs of matched pairs, used only to exclude them. The
            // lists ending in 1 gather the unmatched FIDs that are flagged after the save
            // succeeds.
            List<long> orderIdList = new List<long>();
            List<long> elmOrderIdList = new List<long>();
            List<long> posIdList = new List<long>();
            List<long> orderIdList1 = new List<long>();
            List<long> elmOrderIdList1 = new List<long>();
            List<long> posIdList1 = new List<long>();
            List<TakeAwayOrderAccountDiffEntity> list = new List<TakeAwayOrderAccountDiffEntity>();

            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FOrderEntity");
            DynamicObjectCollection orderColl = View.Model.GetEntityDataObject(entryEntity);

            EntryEntity entryEntity1 = View.BusinessInfo.GetEntryEntity("FPOSEntity");
            DynamicObjectCollection posColl = View.Model.GetEntityDataObject(entryEntity1);

            // Unlike CheckData, one empty side is allowed. With no order rows, every unflagged POS
            // row becomes a discrepancy, and the same holds the other way round.
            if (orderColl.Count == 0 && posColl.Count == 0)
            {
                View.ShowErrMessage("外卖订单数据和POS账单数据都为空，不能生成对账差异单！", "", MessageBoxType.Advise);
                return;
            }

            foreach (DynamicObject order in orderColl)
            {
                foreach (DynamicObject pos in posColl)
                {
                    // This is the pairing test of CheckData, except that organization is compared
                    // by its _Id values. Only the matched FIDs are recorded here; no records are
                    // built.
                    if (!Convert.ToBoolean(order["FCheckFor"]) && !Convert.ToBoolean(pos["FCheckForOrder"])
                        && order["FOrgIdOrder_Id"].ToString() == pos["FOrgIdPOS_Id"].ToString()
                        && order["FTakeoutchannel_Id"].ToString() == pos["FBillSourceID_Id"].ToString()
                        && order["FOrderNo"].ToString() == pos["FOutOrderId"].ToString())
                    {
                        // As in CheckData, each platform's order ids are kept in a list of their own.
                        List<long> idList = order["FTakeoutchannel_Id"].ToString() == TakeAwayConst.ELMTakeAwayChannel ? elmOrderIdList : orderIdList;
                        idList.Add(Convert.ToInt64(order["FOrderID"]));
                        if (!idList.Contains(Convert.ToInt64(order["FOrderID2"])))
                        {
                            idList.Add(Convert.ToInt64(order["FOrderID2"]));
                        }
                        posIdList.Add(Convert.ToInt64(pos["FPOSID"]));
                        if (!posIdList.Contains(Convert.ToInt64(pos["FPOSID2"])))
                        {
                            posIdList.Add(Convert.ToInt64(pos["FPOSID2"]));
                        }
                        break;
                    }
                }
            }

            foreach (DynamicObject order in orderColl)
            {
                // An order row becomes a discrepancy only if it is unchecked and its FID did not
                // take part in a match of its platform above.
                bool isELM = order["FTakeoutchannel_Id"].ToString() == TakeAwayConst.ELMTakeAwayChannel;
                // Only the group's lowest FID is looked up; every matched group had it added in
                // the first pass.
                if (!Convert.ToBoolean(order["FCheckFor"]) && !(isELM ? elmOrderIdList : orderIdList).Contains(Convert.ToInt64(order["FOrderID"])))
                {
                    List<long> idList = isELM ? elmOrderIdList1 : orderIdList1;
                    idList.Add(Convert.ToInt64(order["FOrderID"]));
                    if (!idList.Contains(Convert.ToInt64(order["FOrderID2"])))
                    {
                        idList.Add(Convert.ToInt64(order["FOrderID2"]));
                    }
                    // The rows between the group's ends go to the same unmatched list, so the
                    // whole group gets flagged.
                    AddMiddleIds(idList, "select FID from T_TALNOVEL_MTTakeAwayOrder where FOrgId=@OrgId and FTAKEOUTCHANNEL=@Channel and FORDERNO=@OrderNo and FDOCUMENTSTATUS='C' and FID>@MinId and FID<@MaxId union all select FID from T_TALNOVEL_ELMTakeAwayOrder where FOrgId=@OrgId and FTAKEOUTCHANNEL=@Channel and FORDERNO=@OrderNo and FDOCUMENTSTATUS='C' and FID>@MinId and FID<@MaxId",
                        order["FOrgIdOrder_Id"], order["FTakeoutchannel_Id"], order["FOrderNo"], order["FOrderID"], order["FOrderID2"]);

                    TakeAwayOrderAccountDiffEntity detail = new TakeAwayOrderAccountDiffEntity();
                    detail.FOrgID = Convert.ToInt64(order["FOrgIDOrder_Id"]);
                    detail.FOutOrderID = order["FOrderNo"].ToString();
                    if (order["FOrderBillNo"].ToString() == order["FOrderBillNo2"].ToString())
                    {
                        detail.FOrderBillNo = order["FOrderBillNo"].ToString();
                    }
                    else
                    {
                        detail.FOrderBillNo = string.Format("{0},{1}", order["FOrderBillNo"].ToString(), order["FOrderBillNo2"].ToString());
                    }
                    // An order-side discrepancy has no POS shop day, so FShopDay gets the fixed
                    // date 1900-01-01. The POS side below does the same with FOrderTime.
                    detail.FOrderTime = Convert.ToDateTime(order["FOrderTime"].ToString());
                    detail.FShopDay = Convert.ToDateTime("1900-01-01");
                    // Only the order-side fields (channel, settle type, amount) are filled, and
                    // FAmount repeats the order amount.
                    detail.FOrderChannel = order["FTakeoutchannel_Id"].ToString();
                    detail.FOrderSettleType = Convert.ToInt32(order["FSettleType_Id"]);
                    detail.FOrderAmount = Convert.ToDecimal(order["FSettleAmount"]);
                    detail.FAmount = Convert.ToDecimal(order["FSettleAmount"]);

                    list.Add(detail);
                }
            }

            foreach (DynamicObject pos in posColl)
            {
                // A POS row is unmatched when it is unflagged and its lowest FID was not collected
                // in the first pass.
                if (!Convert.ToBoolean(pos["FCheckForOrder"]) && !posIdList.Contains(Convert.ToInt64(pos["FPOSID"])))
                {
                    posIdList1.Add(Convert.ToInt64(pos["FPOSID"]));
                    if (!posIdList1.Contains(Convert.ToInt64(pos["FPOSID2"])))
                    {
                        posIdList1.Add(Convert.ToInt64(pos["FPOSID2"]));
                    }
                    // The POS group's middle rows are added, so all of the group's bills get
                    // flagged.
                    AddMiddleIds(posIdList1, "select FID from POS_BILLInfo where FSHOPID=@OrgId and FBILLSOURCEID=@Channel and OutOrderID=@OrderNo and FDOCUMENTSTATUS='C' and FID>@MinId and FID<@MaxId",
                        pos["FOrgIdPOS_Id"], pos["FBillSourceID_Id"], pos["FOutOrderId"], pos["FPOSID"], pos["FPOSID2"]);

                    TakeAwayOrderAccountDiffEntity detail = new TakeAwayOrderAccountDiffEntity();
                    detail.FOrgID = Convert.ToInt64(pos["FOrgIDPOS_Id"]);
                    detail.FOutOrderID = pos["FOutOrderId"].ToString();
                    if (pos["FPOSBillNo"].ToString() == pos["FPOSBillNo2"].ToString())
                    {
                        detail.FPOSBillNo = pos["FPOSBillNo"].ToString();
                    }
                    else
                    {
                        detail.FPOSBillNo = string.Format("{0},{1}", pos["FPOSBillNo"].ToString(), pos["FPOSBillNo2"].ToString());
                    }
                    detail.FOrderTime = Convert.ToDateTime("1900-01-01");
                    // FShopDay and the POS-side fields come from the POS group, and FAmount
                    // repeats its summed BillAmt.
                    detail.FShopDay = Convert.ToDateTime(pos["FShopDay"].ToString());
                    detail.FPOSChannel = pos["FBillSourceID_Id"].ToString();
                    detail.FPOSSettleType = Convert.ToInt32(pos["FBlncType_Id"]);
                    detail.FPOSAmount = Convert.ToDecimal(pos["FBillAmt"]);
                    detail.FAmount = Convert.ToDecimal(pos["FBillAmt"]);

                    list.Add(detail);
                }
            }
            if (list.Count > 0)
            {
                ResponseInfo respInfo = null;
                // All discrepancies are saved in one call. On success only the unmatched FIDs are
                // flagged, so matched pairs stay unflagged for a later CheckData.
                respInfo = TakeAwayBillServiceHelper.AddTakeAwayOrderAccountDiff(this.Context, list);
                if (respInfo.Result)
                {
                    UpdateCheckMark(orderIdList1, elmOrderIdList1, posIdList1, true);

                    this.View.ShowMessage(string.Format("生成对账差异单成功！"), MessageBoxType.Notice);

                    QueryCheckData();
                    return;
                }
                // If the save fails, no flag is changed and the grids keep their rows.
                this.View.ShowErrMessage(string.Format("生成外卖订单对账差异单失败！失败原因：{0}", respInfo.ReturnValue), "", MessageBoxType.Notice);
            }
            else
            {
                this.View.ShowErrMessage("没有差异数据，不能生成对账差异单！", "", MessageBoxType.Advise);
                return;
            }
        }

        /// <summary>
        /// 添加分组内中间行的FID
        /// </summary>
        private void AddMiddleIds(List<long> idList, string sql, object orgId, object channel, object orderNo, object minId, object maxId)
        {
            // The keys are passed as typed parameters, so the caller's SQL must use @OrgId,
            // @Channel, @OrderNo, @MinId and @MaxId. Only FIDs strictly between min and max come
            // back, so a group whose ends are equal, or adjacent like 8 and 9, adds nothing.
            DynamicObjectCollection idColl = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, System.Data.CommandType.Text,
                new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(orgId)),
                new SqlParam("@Channel", KDDbType.String, Convert.ToString(channel)),
                new SqlParam("@OrderNo", KDDbType.String, Convert.ToString(orderNo)),
                new SqlParam("@MinId", KDDbType.Int64, Convert.ToInt64(minId)),
                new SqlParam("@MaxId", KDDbType.Int64, Convert.ToInt64(maxId)));
            // Only FIDs not yet in the list are appended.
            foreach (DynamicObject item in idColl)
            {
                long id = Convert.ToInt64(item["FID"]);
                if (!idList.Contains(id))
                {
                    idList.Add(id);
                }
            }
        }

        /// <summary>
        /// 更新对账标识
        /// </summary>
        /// <param name="orderIdList">美团订单FID</param>
        /// <param name="elmOrderIdList">饿了么订单FID</param>
        /// <param name="posIdList"></param>
        /// <param name="checkMark"></param>
        private void UpdateCheckMark(List<long> orderIdList, List<long> elmOrderIdList, List<long> posIdList, bool checkMark)
        {
            // True writes '1' and false writes '0'; the loaders compare the flag columns with '0'
            // to find open rows.
            string strCheckMark = checkMark ? "1" : "0";
            string strOrderIdList = string.Join<long>(",", orderIdList.ToArray());
            string strELMOrderIdList = string.Join<long>(",", elmOrderIdList.ToArray());
            string strPOSIdList = string.Join<long>(",", posIdList.ToArray());

            StringBuilder sb = new StringBuilder();

            // A table gets its update only when its list has ids, so no statement is built with an
            // empty IN ().
            if (orderIdList.Count > 0)
            {
                //更新美团临时表
                sb.AppendLine(string.Format("update T_TALNOVEL_MTTakeAwayOrder set FCheckFor='{0}' where FID in ({1});", strCheckMark, strOrderIdList));
            }

            if (elmOrderIdList.Count > 0)
            {
                //更新饿了么临时表
                sb.AppendLine(string.Format("update T_TALNOVEL_ELMTakeAwayOrder set FCheckFor='{0}' where FID in ({1});", strCheckMark, strELMOrderIdList));
            }

            if (posIdList.Count > 0)
            {
                //更新单据POS账单数据
                sb.AppendLine(string.Format("update POS_BILLInfo set FCheckForOrder='{0}' where FID in ({1});", strCheckMark, strPOSIdList));
            }

            // All statements travel as one SQL text in a single batch item. It has no parameters,
            // because the ids are formatted into the text.
            List<SqlObject> sqlobj = new List<SqlObject>();
            sqlobj.Add(new SqlObject(sb.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(this.Context, sqlobj);
        }

        /// <summary>
        /// 设置字段突出颜色
        /// </summary>
        private void SetForecolor()
        {
            EntryEntity entryEntity = View.BusinessInfo.GetEntryEntity("FOrderEntity");
            DynamicObjectCollection orderColl = View.Model.GetEntityDataObject(entryEntity);
            // Flagged rows are drawn in red (#FF0000) and the rest in black. The colour is set
            // cell by cell for every field of the entry at that row index.
            string ForeColorL = "#000000";
            for (int i = 0; i < orderColl.Count; i++)
            {
                // The flag is read as a string and converted to a bool to choose the colour.
                if (Convert.ToBoolean(orderColl[i].GetDynamicObjectItemValue<string>("FCheckFor")))
                {
                    ForeColorL = "#FF0000";
                }
                else
                {
                    ForeColorL = "#000000";
                }
                foreach (Field item in entryEntity.Fields)
                {
                    this.View.GetControl<EntryGrid>(entryEntity.Key).SetForecolor(item.Key, ForeColorL, i);
                }
            }

            EntryEntity entryEntity1 = View.BusinessInfo.GetEntryEntity("FPOSEntity");
            DynamicObjectCollection posColl = View.Model.GetEntityDataObject(entryEntity1);
            // The colour is reset before the POS grid, which is coloured by its own flag
            // FCheckForOrder in the same way.
            ForeColorL = "#000000";
            for (int i = 0; i < posColl.Count; i++)
            {
                if (Convert.ToBoolean(posColl[i].GetDynamicObjectItemValue<string>("FCheckForOrder")))
                {
                    ForeColorL = "#FF0000";
                }
                else
                {
                    ForeColorL = "#000000";
                }
                foreach (Field item in entryEntity1.Fields)
                {
                    this.View.GetControl<EntryGrid>(entryEntity1.Key).SetForecolor(item.Key, ForeColorL, i);
                }
            }
        }

        /// <summary>
        /// 填充交易方式数据
        /// </summary>
        private void FillPayTypeList()
        {
            // Enum items are read for two fixed enum ids; when any row comes back, the combo gets
            // its items.
            string sql = @"select FVALUE,FCAPTION from T_META_FORMENUMITEM a inner join T_META_FORMENUMITEM_L b on a.FENUMID=b.FENUMID 
                   where a.FENUMID in ('6d9a8bdd-c8cb-4e3d-94f0-be14327d3bff','b87846bb-4ed1-4eda-841f-bf9073463974')";

            DynamicObjectCollection payTypeColl = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (payTypeColl != null && payTypeColl.Count > 0)
            {
                ComboFieldEditor payTypeEditor = this.View.GetControl<ComboFieldEditor>("FPayMethod");
                List<EnumItem> InitialItems = new List<EnumItem>();
                // The combo is given two fixed items, Meituan with value '3' and Ele.me with value
                // '4'. These are the characters the loaders look for in FPayMethod.
                InitialItems.Add(new EnumItem { EnumId = "1", Value = "3", Caption = new LocaleValue("美团") });
                InitialItems.Add(new EnumItem { EnumId = "2", Value = "4", Caption = new LocaleValue("饿了么") });
                payTypeEditor.SetComboItems(InitialItems);
            }
        }
    }
}
