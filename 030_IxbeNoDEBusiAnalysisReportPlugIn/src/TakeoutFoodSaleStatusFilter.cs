/*
 * Client plug-in for the takeout food list report's filter form, built on DiningFilterCommon and
 * sharing its inherited organisation state across the handlers. Organisation choices in FOrgIdMul
 * set selOrgId and are copied into FOrgId as comma-joined ids. Date, department and category range
 * fields are refused until an organisation is chosen. Typed-in values for those fields also get
 * the inherited org filter, while their lookups get no extra clause. OK runs OkValidate, which can
 * restore the selection from FOrgId and rejects an end date earlier than the begin date.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("外卖食品一览表过滤客户端插件")]
    public class TakeoutFoodSaleStatusFilter: DiningFilterCommon
    {

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key = e.Field.Key.ToUpperInvariant();
            switch (key)
            {
                case "FORGIDMUL":
                    // An id array such as {"5","7"} becomes "5,7", and null becomes an empty
                    // string, which the range handlers read as no organisation selected.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[]) e.NewValue) : e.NewValue.ToString());
                    SetDctSelOrgId();
                    // 汇总字段设值
                    DynamicObjectCollection dyOrgids = (DynamicObjectCollection) View.Model.GetValue("FOrgIdMul");
                    // FOrgId receives the FOrgIdMul_Id of every collection row. OkValidate falls
                    // back to it when selOrgId is empty.
                    View.Model.SetValue("FOrgId", string.Join(",", dyOrgids.Select(x => x["FOrgIdMul_Id"])));
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // With a single organisation there is nothing to choose, so the multi-org field is
            // disabled.
            if (!Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitMultOrgId(true);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // The organisation picker only lists ids in lstOrg; " AND " is inserted only
                    // when a filter is already present.
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter += " AND ";
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join<long>(",", lstOrg));
                    break;
                // 起止开始日期
                // 起止截止日期
                // 起止部门
                // 起止类别
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINFOODDEPTID":
                case "FENDFOODDEPTID":
                case "FBEGINFOODKINDID":
                case "FENDFOODKINGID":
                    // A lookup that passes this check gets no organisation clause here; the check
                    // only ensures an organisation has been chosen.
                    if (selOrgId.Length == 0)
                    {
                        View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.SolMgr), MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Non-base-data fields bypass the check and keep the base handler's result.
            if (e.BaseDataField is BaseDataField)
            {
                var strOrgFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    // 起止开始日期
                    // 起止截止日期
                    // 起止部门
                    // 起止类别
                    case "FBEGINDATE":
                    case "FENDDATE":
                    case "FBEGINFOODDEPTID":
                    case "FENDFOODDEPTID":
                    case "FBEGINFOODKINDID":
                    case "FENDFOODKINGID":
                        // Typed-in range values also need an organisation; if none is chosen, a
                        // message is shown and the entry is cancelled.
                        if (selOrgId.Length == 0)
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.SolMgr), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        strOrgFilter = GetOrgFilter();
                        break;
                }

                // The org clause replaces an empty or whitespace-only filter and is otherwise
                // ANDed on.
                if (!string.IsNullOrWhiteSpace(strOrgFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = strOrgFilter;
                    }
                    else
                    {
                        e.Filter += " AND " + strOrgFilter;
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    var VerResult = string.Empty;
                    // On failure the messages are shown under the report's title and the OK action
                    // is cancelled.
                    if (!OkValidate(out VerResult))
                    {
                        View.ShowMessage(VerResult,
                            MessageBoxOptions.OK, ResManager.LoadKDString("外卖食品一览表", "", SubSystemType.SolMgr),
                            MessageBoxType.Advise);
                        e.Cancel = true;
                    }
                    break;
            }
        }


        /// <summary>
        /// Returns false with one message line per failed check, or true with an empty errMsg.
        /// </summary>
        private bool OkValidate(out string errMsg)
        {
            var IsSure = true;
            var strMsg = new StringBuilder();
            // With selOrgId empty but FOrgId filled, the ids are split on commas and added to
            // dctSelOrg from dctAllOrg, skipping ids already present.
            if (selOrgId.Length == 0 && View.Model.GetValue("FOrgId") != null && View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = View.Model.GetValue("FOrgId").ToString();
                var orgIdArr = selOrgId.Split(',').ToList();
                foreach (var orgId in orgIdArr)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(orgId)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(orgId), dctAllOrg[Convert.ToInt64(orgId)]);
                    }
                }
            }
            // —————————————————————————————————————校验数据—————————————————————————————————————
            // 1.截止日期是否大于等于开始日期
            var dDate = DateTime.Today;
            // A missing or blank begin date counts as today, and so does the end date. If only the
            // begin date is set and it lies after today, the check fails.
            if (View.Model.GetValue("FBeginDate") != null && View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                dDate = Convert.ToDateTime(View.Model.GetValue("FBeginDate"));
            }
            var dEndDate = DateTime.Today;
            if (View.Model.GetValue("FEndDate") != null && View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dEndDate = Convert.ToDateTime(View.Model.GetValue("FEndDate"));
            }
            // Compare > 0 means the begin date is later than the end date; equal dates pass.
            if (DateTime.Compare(dDate, dEndDate) > 0)
            {
                // The message lists the end date first and the begin date second, both in the
                // current culture's short date format.
                strMsg.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.BOS), dEndDate.ToShortDateString(), dDate.ToShortDateString()));
                IsSure = false;
            }
            errMsg = strMsg.ToString();
            return IsSure;
        }
    }
}
