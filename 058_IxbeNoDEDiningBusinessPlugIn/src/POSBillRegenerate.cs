/*
 * Dynamic-form plug-in that rebuilds POS sales bills and POS revenue bills for chosen
 * organizations over a business-date range. OnLoad fills the organization combo from the parent
 * form's permission list and selects the current organization; DataChanged keeps selOrgId in step
 * with the combo. Clicking tbBtnGenerate clears the result grid, validates the inputs and then
 * handles each organization in turn. For each one it checks for history, pushed and voucher bills,
 * deletes bills and sets regenerate flags in one transaction, then regenerates. The messages
 * collected along the way are written into the FEntity grid as rows.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 重新生成界面插件
    /// 主要功能：重新生成POS销售单和POS营收帐单
    /// </summary>
    [Description("POS销售单、POS营收帐单重新生成,按门店的营业日期重新生成")]
    public class POSBillRegenerate : AbstractDynamicFormPlugIn
    {

        /// <summary>
        /// Organization ids the user may see; stays empty unless the form has a parent view, and
        /// feeds the IN filter in GetOrganization.
        /// </summary>
        protected List<long> lstOrg = new List<long>();
        /// <summary>
        /// Comma-separated organization ids taken from the combo; Regenerate and SetDctSelOrgId
        /// split it on ',', and both return early when it is empty.
        /// </summary>
        protected string selOrgId = string.Empty;//当前选中组织
        /// <summary>
        /// Rebuilt by SetDctSelOrgId from selOrgId, holding only ids that are also keys of
        /// dctAllOrg.
        /// </summary>
        protected Dictionary<long, string> dctSelOrg = new Dictionary<long, string>();
        protected Dictionary<long, string> dctAllOrg = new Dictionary<long, string>();

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitOrgId();
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);                      

            // The key is upper-cased before matching, so FOrgId and FORGID both reach the same
            // case.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                    selOrgId = Convert.ToString(e.NewValue);
                    break;
            }
  
        }
      
        /// <summary>
        /// 添加明细信息
        /// </summary>
        /// <param name="infos"></param>
        private void BindDataEntry(List<string> infos)
        {
            // Each message becomes its own FEntity row; with no messages only the refresh on the
            // last line runs.
            if (infos.Count > 0)
            {
                for (int i = 0; i < infos.Count; i++)
                {
                    int row = AddNewRowToEntity("FEntity");
                    View.Model.SetValue("FINFO", infos[i], row);
                }
            }            
            View.UpdateView("FEntity");
        }

        /// <summary>
        /// 增加空行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            // Takes the new row's index to be the last one, count minus one; this holds only if
            // CreateNewEntryRow appends at the end.
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 工具栏按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            var barKey = e.BarItemKey;
            switch (barKey)
            {
                case "tbBtnGenerate":

                    this.Regenerate();
                    // The event is marked cancelled after regeneration finishes, and
                    // base.BarItemClick is still called afterwards.
                    e.Cancel = true;
                    break;
            }

            base.BarItemClick(e);
        }

        const string POSSALESBILLNAME = "食品销售清单";
        const string POSBUSINESSBILLNAME = "营业与财务对帐单";
        bool isSave = false; //不保存

        /// <summary>
        /// 重新生成
        /// </summary>
        private void Regenerate()
        {
            //清空结果集
            this.View.Model.DeleteEntryData("FEntity");

            // The grid is already cleared at this point, so a failed check leaves an empty grid
            // plus the notice that CheckInput shows.
            if (!CheckInput())
            {
                return;
            }
            if (selOrgId.Length == 0) return; //未选择组织

            // For example, "100,200" gives two organizations handled one after another; a part
            // that is not an integer makes Convert.ToInt32 throw.
            List<string> lstSelOrgId = selOrgId.Split(',').ToList();

            List<string> strInfos = new List<string>();
            //组织、营业日期

            DateTime begDate = Convert.ToDateTime(this.View.Model.GetValue("FSHOPDAYBEGIN"));//开始营业日期
            DateTime endDate = Convert.ToDateTime(this.View.Model.GetValue("FSHOPDAYEND"));//结束营业日期

            foreach (var str in lstSelOrgId)
            {
                int orgId = Convert.ToInt32(str);

                //是否存在历史月结记录
                if (POSBusinessBillServiceHelper.HasHistoryBill(this.Context, orgId, begDate, endDate))
                {
                    // An organization with history records is skipped completely: nothing is
                    // deleted or regenerated for it, and only this message is kept.
                    strInfos.Add($"组织【{orgId}】存在历史记录，不允许重新生成！");
                    continue;
                }

                //是否存在已下推/生成凭证的数据
                var pushBillInfo = POSBusinessBillServiceHelper.IsPushBills(this.Context, orgId, begDate, endDate);
                var vchBillInfo = POSBusinessBillServiceHelper.HasVchBills(this.Context, orgId, begDate, endDate);

                // Union of the keys of pushed bills and voucher bills, with no duplicates, so a
                // bill that is both pushed and has a voucher appears once.
                var lstExistKeys = pushBillInfo.Keys.ToList();

                foreach (var item in vchBillInfo.Keys.ToList())
                {
                    if (!lstExistKeys.Contains(item))
                        lstExistKeys.Add(item);
                }

                var lstDelBillKeys = new List<long>();//待重新生成的POS营收账单FID

                //获取已生成账单的源头账单信息
                var yHData = POSBusinessBillServiceHelper.GetSourceBillIds(this.Context, orgId, lstExistKeys);

                if (yHData != null)
                {
                    foreach (DynamicObject dy in yHData)
                    {
                        lstDelBillKeys.Add(Convert.ToInt64(dy["FBILLID"]));
                    }
                }

                // Deletion and flag setting share one transaction scope, so they are committed
                // together only when Complete is reached. POSBillGenerate runs after the scope
                // closes, outside that transaction.
                using (var trans = new KDTransactionScope(TransactionScopeOption.Required))
                {
                    //删除重新生成的POS营收帐单数据
                    POSBusinessBillServiceHelper.DelteBills(this.Context, orgId, begDate, endDate, lstDelBillKeys);
                    POSSalesBillServiceHelper.SetRegenerateFlag(this.Context, orgId, begDate, endDate, lstDelBillKeys);

                    trans.Complete();
                }
                //生成POS销售单
                POSSalesBillServiceHelper.POSBillGenerate(this.Context, orgId);
              
                //是否生成已下推的下游单据提示信息
                foreach (var val in pushBillInfo.Values)
                    strInfos.Add($"{POSBUSINESSBILLNAME}【{val}】已下推其他单据，不重新生成该记录。");

                //生成凭证的提示信息
                foreach (var val in vchBillInfo.Values)
                    strInfos.Add($"{POSBUSINESSBILLNAME}【{val}】已生成凭证，不重新生成该记录。");
            }
            //提示执行结果
            this.View.ShowMessage(ResManager.LoadKDString("操作成功执行！", "003192000020030", SubSystemType.POS));
            
            // Messages from every organization, including the history-record skips, are shown in
            // the grid after the success message.
            BindDataEntry(strInfos);
        }

        /// <summary>
        /// 验证前台输入
        /// </summary>
        /// <returns></returns>
        protected bool CheckInput()
        {
            //组织必录
            if (this.View.Model.GetValue("FORGID") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("组织必录！", "003192000020030", SubSystemType.POS), MessageBoxType.Notice);
                return false;
            }

            //营业日期开始时间必录
            if (this.View.Model.GetValue("FSHOPDAYBEGIN") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业日期开始时间必录！", "003192000020026", SubSystemType.POS), MessageBoxType.Notice);
                return false;
            }

            //营业日期结束时间必录
            if (this.View.Model.GetValue("FSHOPDAYEND") == null)
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业日期结束时间必录！", "003192000020027", SubSystemType.POS), MessageBoxType.Notice);
                return false;
            }

            //营业日期结束时间必须大于开始时间
            if (Convert.ToDateTime(this.View.Model.GetValue("FSHOPDAYBEGIN")) > Convert.ToDateTime(this.View.Model.GetValue("FSHOPDAYEND")))
            {
                this.View.ShowMessage(ResManager.LoadKDString("营业日期结束时间必须大于开始时间！", "003192000020028", SubSystemType.POS), MessageBoxType.Notice);
                return false;
            }

            DateTime beginDate = Convert.ToDateTime(this.View.Model.GetValue("FSHOPDAYBEGIN"));
            // A range fails once its end reaches the same day in the next month. For example,
            // start on day 10 and end on day 10 of the next month fails, while ending on day 9
            // passes.
            if (beginDate.Date.AddMonths(1) <= Convert.ToDateTime(this.View.Model.GetValue("FSHOPDAYEND")).Date)
            {
                this.View.ShowMessage(ResManager.LoadKDString("重新生成时间间隔不能大于一个月！", "003192000020029", SubSystemType.POS), MessageBoxType.Notice);
                return false;
            }

            return true;
        }

        protected void InitOrgId()
        {
            // The organization combo is shown disabled, so its value normally stays as the current
            // organization set below.
            this.View.StyleManager.SetEnabled("FOrgId", null, false);
            //获取当前组织的权限信息   
            if (this.View.ParentFormView != null)
            {
                //获取主界面centrolist的服务端权限控制列表
                lstOrg = this.GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
            }
            // Without a parent view lstOrg stays empty, so the query filters on FORGID = -1.
            var lstEnumItem = GetOrganization(this.View.Context);
            

            ComboFieldEditor combobxEditor = this.View.GetFieldEditor<ComboFieldEditor>("FOrgId", 0);

            combobxEditor.SetComboItems(lstEnumItem);

            // selOrgId is also assigned directly, so Regenerate has a value even if the user never
            // changes the combo.
            this.View.Model.SetValue("FOrgId", this.Context.CurrentOrganizationInfo.ID);
            selOrgId = this.Context.CurrentOrganizationInfo.ID.ToString();

        }

        /// <summary>
        /// 获取有查看权限的组织
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        protected List<long> GetPermissionOrg(string formId)
        {
            // Built from the parent form's id, permission-control flag and subsystem. It
            // dereferences ParentFormView, so it is only safe to call when a parent view exists,
            // which is the only case InitOrgId uses it.
            BusinessObject bizObject = new BusinessObject
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            List<long> permissionOrgs = PermissionServiceHelper.GetPermissionOrg(this.Context, bizObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            return permissionOrgs;
        }

        /// <summary>
        /// 获取有权限的组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        protected List<Kingdee.BOS.Core.Metadata.EnumItem> GetOrganization(Kingdee.BOS.Context ctx)
        {

            List<EnumItem> listEnum = new List<EnumItem>();
            var selectInfo = new List<SelectorItemInfo>
                             {
                                 new SelectorItemInfo("FORGID"),
                                 new SelectorItemInfo("FNUMBER"),
                                 new SelectorItemInfo("FNAME")
                             };
            string filter = GetInFilter("FORGID", lstOrg);
            var builder = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = selectInfo,
                FilterClauseWihtKey = filter
            };

            // One combo item per organization row: both EnumId and Value hold the id as a string,
            // matching what DataChanged later reads into selOrgId.
            DynamicObjectCollection orgDataSetCol = QueryServiceHelper.GetDynamicObjectCollection(this.Context, builder);

            foreach (var row in orgDataSetCol)
            {

                EnumItem orgItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
                orgItem.EnumId = row["FORGID"].ToString();

                orgItem.Value = row["FORGID"].ToString();
                // 2052 is the Windows locale id for Simplified Chinese, so the caption is stored
                // for that language only.
                orgItem.Caption = new LocaleValue(row["FName"].ToString(), 2052);
                listEnum.Add(orgItem);
            }

            return listEnum;
        }
        private string GetInFilter(string key, List<long> valList)
        {
            if (valList == null || valList.Count() == 0)
            {
                // An empty or null list yields "FORGID = -1 " instead of an empty IN list.
                return String.Format("{0} = -1 ", key); //没有权限时返回一个不为任何值的过滤条件
            }

            // For example, key FORGID with [100, 200] gives "FORGID IN (100,200)".
            return String.Format("{0} IN ({1})", key,
                string.Join(",", valList));


        }

        /// <summary>
        /// 设置选择组织
        /// </summary>
        protected void SetDctSelOrgId()
        {
            dctSelOrg.Clear();
            if (selOrgId.Length == 0) return;//当没有选择组织

            List<string> lstSelOrgId = selOrgId.Split(',').ToList();
            foreach (string str in lstSelOrgId)
            {
                // Duplicate ids in selOrgId are added once, and ids not in dctAllOrg are dropped.
                // For example, with selOrgId "1,1,2" and dctAllOrg holding only 1, the result has
                // the single key 1.
                if (!dctSelOrg.ContainsKey(Convert.ToInt64(str))
                    && dctAllOrg.ContainsKey(Convert.ToInt64(str)))
                {
                    dctSelOrg.Add(Convert.ToInt64(str), dctAllOrg[Convert.ToInt64(str)]);
                }
            }
        }
    }
}
