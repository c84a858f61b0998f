/*
 * Lists point-of-sale bills for the selected shop whose completion time falls in a chosen range,
 * and moves the ticked ones to a new business day. OnLoad runs InitOrgId, which sets the
 * organization and defaults both range dates and the target date to today. BindDataEntry then
 * queries pos_bill joined with pos_billstate through GetBillData and fills FEntityResetShopDay.
 * The query button only rebinds. The update button runs Reset, which collects the ticked bill ids
 * and hands them to ReseterrorShopday, and then rebinds. DataChanged keeps the string fields in
 * step with the form and clears isSave.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Contracts.Report;
using System.Security.Principal;
using System.Web;
using Kingdee.BOS.ServiceHelper;
using System.Text;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System.Linq;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.Operation;
using System.Data.Common;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 营业日期修正页面控件
    /// </summary>
    public class ResetShopday : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 获取或设置是否是已经保存
        /// </summary>
        bool isSave = false;

        /// <summary>
        /// On Load
        /// </summary>
        /// <param name="e">The e </param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            InitOrgId();
            BindDataEntry();
        }

        /// <summary>
        /// Occurs when [data changed].
        /// </summary>
        /// <param name="e">The <see cref="Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs"/> instance containing the event data.</param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // 有字段值修改时，置isSave
            isSave = false;

            // The string fields follow the form, but BindDataEntry and Reset read their dates from
            // the model again, so the query and update use the model's current values.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                    selOrgId = Convert.ToString(e.NewValue);
                    break;
                case "FERRORSHOPDAY":
                    errorshopday = Convert.ToString(e.NewValue);
                    break;
                case "FERRORSHOPDAYTO":
                    errorshopdayto = Convert.ToString(e.NewValue);
                    break;
                case "FRESETSHOPDAY":
                    resetshopday = Convert.ToString(e.NewValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 绑定序时簿数据
        /// </summary>
        private void BindDataEntry()
        {
            // The range is read from the model as text on every bind. GetBillData parses the upper
            // bound, so it must hold a parsable date.
            errorshopday = this.View.Model.GetValue("FErrorShopDay").ToString();
            errorshopdayto = this.View.Model.GetValue("FErrorShopDayTo").ToString();

            // Returned rows must carry billid, streamid, shopday, doneTime and note, which the
            // loop copies into the grid.
            DynamicObjectCollection dyColl = GetBillData(this.Context, selOrgId, errorshopday, errorshopdayto);

            // The grid is cleared and refilled, so ticks made before a query or update are
            // dropped.
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData("FEntityResetShopDay");

            if (dyColl.Count > 0)
            {
                for (int i = 0; i < dyColl.Count; i++)
                {
                    int rowIndex = AddNewRowToEntity("FEntityResetShopDay");
                    this.View.Model.SetValue("FBillId", dyColl[i]["billid"], rowIndex);
                    this.View.Model.SetValue("FStreamId", dyColl[i]["streamid"], rowIndex);
                    this.View.Model.SetValue("FShopDay", dyColl[i]["shopday"], rowIndex);
                    this.View.Model.SetValue("FDoneTime", dyColl[i]["doneTime"], rowIndex);
                    this.View.Model.SetValue("FNote", dyColl[i]["note"], rowIndex);
                }
            }

            this.View.Model.EndIniti();
            this.View.UpdateView("FEntityResetShopDay");
        }

        /// <summary>
        /// 新增分录行
        /// </summary>
        /// <param name="entryKey">The entry key.</param>
        /// <returns>System.Int32.</returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            // The row is appended at the end, so its index is the count minus one, e.g. 0 for the
            // first row.
            this.View.Model.CreateNewEntryRow(entryKey);
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// Buttons the click.
        /// </summary>
        /// <param name="e">The e.</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Keys are compared in upper case. After an update the grid is rebound even when Reset
            // returned early because nothing was ticked.
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNUPDATE":
                    Reset();

                    e.Cancel = true;

                    BindDataEntry();
                    break;
                case "FBTNQUERY":
                    BindDataEntry();
                    break;
            }
        }

        /// <summary>
        /// reset
        /// </summary>
        private void Reset()
        {
            object InVoidValue = null;

            string billid = "";
            int count = 0;

            Entity entity = base.View.Model.BillBusinessInfo.GetEntity("FEntityResetShopDay");
            DynamicObjectCollection entityDataObject = base.View.Model.GetEntityDataObject(entity);
            // Builds a comma-terminated id list and a count of ticked rows. With bills 11 and 12
            // ticked, billid becomes "11,12," and count 2, and the trailing comma is trimmed
            // before the update.
            for (int i = 0; i < entityDataObject.Count; i++)
            {
                //获取是否勾选了需要修正
                InVoidValue = base.View.Model.GetValue("FNeedReset", i).Equals(false) ? "0" : "1";
                // Any FNeedReset value other than boolean false counts as ticked.
                if (InVoidValue.ToString() == "1")
                {
                    billid = billid + base.View.Model.GetValue("FBillId", i).ToString() + ",";
                    count++;
                }
            }

            // With nothing ticked, a notice is shown and no empty id list reaches
            // ReseterrorShopday.
            if (billid == "")
            {
                View.ShowMessage("请选择需要修正的账单", MessageBoxType.Notice);
                return;
            }
            // The target day is read from the model at update time rather than taken from the
            // DataChanged copy.
            resetshopday = this.View.Model.GetValue("FResetShopday").ToString();

            ReseterrorShopday(this.Context, selOrgId, resetshopday, billid.TrimEnd(','));
            isSave = true;

            // The count is built into the default text passed to LoadKDString.
            string showInfo = ResManager.LoadKDString("修改完成" + count + "条营业日期！", "016115000000709", SubSystemType.GL, new object[0]);
            View.ShowMessage(showInfo, MessageBoxType.Notice);
        }

        /// <summary>
        /// 得到营业日期账单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgID"></param>
        /// <param name="errorshopdate"></param>
        /// <param name="errorshopdateto"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetBillData(Context ctx, string orgID, string errorshopdate, string errorshopdateto)
        {

            StringBuilder sbsql = new StringBuilder();
            // The upper bound is moved to 23:59:59 of its day, so the BETWEEN below includes every
            // bill finished on that day; a day D at midnight becomes D 23:59:59. The lower bound
            // is passed as read from the model.
            errorshopdateto = DateTime.Parse(errorshopdateto).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + " 23:59:59";


            // The stream id is zero-padded to five characters by adding 100000 and dropping the
            // first digit, so 42 becomes 100042 and then 00042. Each bill joins its state row with
            // the same state id and shop, and the shop id and both bounds are sent as string
            // parameters.
            sbsql.Append("select b.billid," +
                "substring(convert(char(6),100000 + BS.streamid),2,5) AS streamID," +
                "b.shopday,b.note,bs.doneTime " +
                " from pos_bill b" +
                " inner join pos_billstate bs" +
                " on b.billid=bs.billid" +
                " and b.billstateid=bs.billstateid" +
                " and b.fshopid=bs.fshopid" +
                " and b.fshopid=@ShopId" +
                " and bs.doneTime between @ErrorShopDay  and @ErrorShopDayTo ");

            DynamicObjectCollection queryDyns = DBUtils.ExecuteDynamicObject(ctx, sbsql.ToString(), null, null, CommandType.Text,
                new SqlParam("@ShopId", KDDbType.String, orgID),
                new SqlParam("@ErrorShopDay", KDDbType.String, errorshopdate),
                new SqlParam("@ErrorShopDayTo", KDDbType.String, errorshopdateto));

            return queryDyns;
        }

        /// <summary>
        /// 修正所选账单的营业日期，并在备注中记下原营业日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIDs"></param>
        /// <param name="ResetShopday"></param>
        /// <param name="billid">以逗号分隔的账单ID</param>
        public static void ReseterrorShopday(Context ctx, string orgIDs, string ResetShopday, string billid)
        {
            StringBuilder sql = new StringBuilder();

            List<SqlParam> paramList = new List<SqlParam>();
            List<string> billParams = new List<string>();
            // Each id gets its own parameter: "11,12" produces @BillId0 and @BillId1, giving the
            // list @BillId0,@BillId1 that both statements share. The ids are sent as strings.
            string[] billIds = billid.Split(',');
            for (int i = 0; i < billIds.Length; i++)
            {
                billParams.Add("@BillId" + i);
                paramList.Add(new SqlParam("@BillId" + i, KDDbType.String, billIds[i]));
            }
            string billIn = string.Join(",", billParams);
            paramList.Add(new SqlParam("@ShopId", KDDbType.String, orgIDs));
            paramList.Add(new SqlParam("@ResetShopDay", KDDbType.String, ResetShopday));

            // The note update must run first. It records the current ShopDay as yyyy-mm-dd text
            // (CONVERT style 23) after a fixed prefix, replacing any existing note, before the
            // next statement overwrites ShopDay.
            sql.AppendFormat("/*dialect*/ update pos_bill set note=('原营业日期 '+ CONVERT(nvarchar(100), ShopDay, 23)) where billid in ({0}) and fshopid=@ShopId", billIn);
            sql.AppendFormat(";");

            sql.AppendFormat("update pos_bill set ShopDay =@ResetShopDay where billid in ({0}) and fshopid=@ShopId", billIn);

            // Both statements run in one batch with the same parameter list, and only bills whose
            // fshopid equals the selected organization are changed.
            DBUtils.Execute(ctx, sql.ToString(), paramList);
        }



        private List<SqlObject> lstSql = new List<SqlObject>();
        private StringBuilder sbSql = new StringBuilder();
        protected List<long> lstOrg = new List<long>();
        protected string selOrgId = string.Empty;
        protected string errorshopday = string.Empty;
        protected string errorshopdayto = string.Empty;
        protected string resetshopday = string.Empty;
        protected Dictionary<long, string> dctSelOrg = new Dictionary<long, string>();
        protected Dictionary<long, string> dctAllOrg = new Dictionary<long, string>();

        /// <summary>
        /// 帐套和组织的初始化
        /// </summary>
        protected void InitOrgId()
        {
            // The combo is disabled, so the organization comes from the SetValue further down.
            View.StyleManager.SetEnabled("FOrgId", null, false); //只读 

            //获取当前报表的使用权限组织
            if (View.ParentFormView != null)
            {
                // A parent view is required because GetPermissionOrg reads its form and model;
                // without one, lstOrg stays empty and the combo filter falls back to -1.
                this.lstOrg = this.GetPermissionOrg(View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }
            //绑定所有的业务组织
            List<EnumItem> lstorg = GetOrganization(View.Context);
            ComboFieldEditor cfdOrgId = View.GetFieldEditor<ComboFieldEditor>("FOrgId", 0);
            cfdOrgId.SetComboItems(lstorg);

            View.Model.SetValue("FOrgId", Context.CurrentOrganizationInfo.ID);
            // Both range bounds and the target day default to today, so the first query lists
            // bills finished today.
            View.Model.SetValue("FErrorShopDay", DateTime.Now.Date);
            View.Model.SetValue("FErrorShopDayTo", DateTime.Now.Date);
            View.Model.SetValue("FResetShopday", DateTime.Now.Date);

            this.selOrgId = Context.CurrentOrganizationInfo.ID.ToString();
        }


        protected List<long> GetPermissionOrg(string formId)
        {
            // The business object takes the parent form's id, permission-control flag and
            // subsystem, and the helper returns organization ids for it.
            BusinessObject bizObject = new BusinessObject()
            {
                Id = formId,
                PermissionControl = View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = View.ParentFormView.Model.SubSytemId
            };
            //AppId
            List<long> lstOrg = PermissionServiceHelper.GetPermissionOrg(base.Context, bizObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            return lstOrg;
        }

        //从组织表中获取所有的业务组织
        protected List<EnumItem> GetOrganization(Context ctx)
        {
            List<EnumItem> cmbItems = new List<EnumItem>();
            //绑定所有组织
            List<SelectorItemInfo> lstInfo = new List<SelectorItemInfo>();
            lstInfo.Add(new SelectorItemInfo("FORGID"));
            lstInfo.Add(new SelectorItemInfo("FNUMBER"));
            lstInfo.Add(new SelectorItemInfo("FNAME"));
            // Restricts the combo to lstOrg; with [100, 200] the filter reads FORGID IN (100,200).
            string filterClauseWihtKeys = GetInFilter("FORGID", lstOrg);
            QueryBuilderParemeter qbx = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = lstInfo,
                FilterClauseWihtKey = filterClauseWihtKeys
            };

            DynamicObjectCollection dyOrg = QueryServiceHelper.GetDynamicObjectCollection(base.Context, qbx);
            EnumItem eItem;
            foreach (DynamicObject item in dyOrg)
            {
                eItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                // EnumId and Value both hold the organization id as text, which DataChanged copies
                // into selOrgId.
                eItem.EnumId = item["FORGID"].ToString();
                eItem.Value = item["FORGID"].ToString();
                eItem.Caption = new LocaleValue(item["FName"].ToString(), 2052);
                cmbItems.Add(eItem);
            }
            return cmbItems;
        }

        private string GetInFilter(string key, List<long> valList)
        {
            // An empty or null list gives a condition on -1, because an IN list with no values is
            // not valid SQL.
            if (valList == null || valList.Count() == 0)
            {
                return string.Format("{0} = -1 ", key);
            }
            else
            {
                return string.Format("{0} IN ({1})", key, string.Join<long>(",", valList));
            }
        }

        /// <summary>
        /// 保存选择的组织
        /// </summary>
        protected void SetDctSelOrgId()
        {
            // Rebuilds dctSelOrg from the comma-separated selOrgId; an empty string leaves it
            // empty.
            this.dctSelOrg.Clear();
            if (selOrgId.Length == 0)
            {
                return;
            }
            List<string> lstOrgID = selOrgId.Split(',').ToList();
            foreach (string strOrgID in lstOrgID)
            {
                // Keeps each id once, and only if it is a key of dctAllOrg: "100,200,100" with
                // only 100 known yields just 100. A non-numeric part makes Convert.ToInt64 throw
                // FormatException.
                if (!this.dctSelOrg.ContainsKey(Convert.ToInt64(strOrgID)) && this.dctAllOrg.ContainsKey(Convert.ToInt64(strOrgID)))
                {
                    this.dctSelOrg.Add(Convert.ToInt64(strOrgID), dctAllOrg[Convert.ToInt64(strOrgID)]);
                }
            }
        }
    }
}
