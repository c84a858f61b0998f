/*
 * Lets the user edit, for each settle type, how many days its takings need to arrive. On load,
 * every settle type is read with its current day count, and a copy of each count is kept in a
 * second column. Save sends only rows whose count differs from that copy to IncomeCheckHelper,
 * then reloads the grid from the database. The reload makes the copies match the stored values
 * again, so a repeated save sends nothing.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using IxbeNo.Core.MFG.EntityHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店收银到账天数设置
    /// </summary>
    [Description("门店收银到账天数设置")]
    public class ShopIncomeReceivedDaySetting : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Key of the entry grid that every grid operation on this form targets.
        /// </summary>
        private string EntityName = "FEntity";
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpper())
            {
                case "TBN_SAVE":
                    this.Save();
                    break;
                default:
                    break;
            }
            base.BarItemClick(e);
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The grid is filled in OnLoad, because this form binds no bill data of its own.
            this.SetBillBodyData();
        }

        public void Save()
        {
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(this.EntityName);
            DynamicObjectCollection data = this.View.Model.GetEntityDataObject(entryEntity);
            // Compares the current day count with the copy loaded with the row. Editing 2 to 3
            // sends the row; editing 2 to 3 and back to 2 does not.
            List<DynamicObject> changeRows = data.Where(s => s.GetDynamicValue<decimal>("DayCount", 0) != s.GetDynamicValue<decimal>("OldDayCount", 0)).ToList();
            // The helper gets false as its second argument here. The check bill form passes true.
            IncomeCheckHelper incomeCheckHelper = new IncomeCheckHelper(this.Context, false);
            incomeCheckHelper.SaveReceivedDay(changeRows);
            // Reloading replaces the grid with the stored settings and resets the copy column
            // before the message is shown.
            this.ClearBillBodyData();
            this.SetBillBodyData();
            this.View.ShowMessage("保存成功!");
        }

        public void ClearBillBodyData()
        {
            this.View.Model.DeleteEntryData(this.EntityName);
        }
        public void SetBillBodyData()
        {
            this.View.Model.BeginIniti();
            // Drops the row at index 0 before the query rows are appended.
            this.View.Model.DeleteEntryRow(this.EntityName, 0);
            int rowIndex;
            DynamicObjectCollection shopDayBusDetails = this.GetShopDayBusDetails();
            foreach (var item in shopDayBusDetails)
            {
                rowIndex = this.AddNewRowToEntity(this.EntityName);
                this.View.Model.SetValue("FBlncType", item["BlncType"], rowIndex);
                this.View.Model.SetValue("FBlncName", item["BlncName"], rowIndex);
                this.View.Model.SetValue("FDayCount", item["DayCount"], rowIndex);
                // Copy of the loaded count, used by Save to detect edits.
                this.View.Model.SetValue("FOldDayCount", item["DayCount"], rowIndex);
                // Receive-day record id; the query returns 0 when the settle type has no record
                // yet.
                this.View.Model.SetValue("FID", item["FID"], rowIndex);
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(this.EntityName);
        }
        /// <summary>
        /// 获取结算方式的到账天数
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetShopDayBusDetails()
        {
            // Every settle type is listed; a type without a receive-day row shows 0 days and FID
            // 0. The name is taken in the user's language, so each settle type appears once.
            string sql = string.Format(@"/*dialect*/select tbs.FID as BlncId,tbs.FNumber as BlncType,tbsl.Fname as BlncName,isnull(r.DayCount,0) as DayCount ,isnull(r.FID,0) as FID
            from T_BD_SETTLETYPE tbs 
            LEFT JOIN T_BD_SETTLETYPE_L tbsl on tbsl.fid=tbs.fid and tbsl.FLOCALEID={0}
            left join POS_BILL_IncomeChk_ReceiveDay r on r.BlncType=tbs.FNumber
            ", this.Context.UserLocale.LCID);
            DynamicObjectCollection settleTypeRows = DBUtils.ExecuteDynamicObject(this.Context, sql);
            return settleTypeRows;
        }



        /// <summary>
        /// 添加一行数据到指定分录
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        private int AddNewRowToEntity(string entryKey)
        {
            this.View.Model.CreateNewEntryRow(entryKey);
            // Assumes the new row is appended last, so its index is the row count minus one.
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

    }
}
