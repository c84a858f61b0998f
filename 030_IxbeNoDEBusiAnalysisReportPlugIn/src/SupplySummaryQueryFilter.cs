/*
 * Filter-form plug-in for a supplier supply summary report, built on DiningFilterCommon. It hides
 * tab page FTab_P21 on load and calls InitPurOrgId when a tree node is clicked. The purchase
 * organization chosen in PURCHASEORGID is stored in the inherited selOrgId. Supplier and stock
 * range lookups, by list or by typed number, are cancelled with a message while it is empty.
 * Otherwise they get the inherited GetOrgFilter text, joined to any existing filter with AND. The
 * OK button checks that the begin date is not after the end date.
 */
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("供应商供货汇总表客户端插件")]
    public class SupplySummaryQueryFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            View.StyleManager.SetVisible("FTab_P21", null, false);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // The purchase organization is initialized again each time a tree node is clicked,
            // after the base handling.
            InitPurOrgId();
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            var strFieldKey = e.Field.Key.ToUpperInvariant();
            switch (strFieldKey)
            {
                case "PURCHASEORGID":
                    // Stores the new organization before base.DataChanged runs, so base logic
                    // already sees it. A cleared value (null) becomes an empty string.
                    this.selOrgId = Convert.ToString(e.NewValue);
                    break;
                default:
                    break;
            }
            base.DataChanged(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string strWhere = string.Empty;
            // These field keys have no F prefix, so the upper-cased key must equal
            // BEGINSUPPLIERID, ENDSUPPLIERID, BEGINSTOCK or ENDSTOCK exactly.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "BEGINSUPPLIERID":
                case "ENDSUPPLIERID":
                case "BEGINSTOCK":
                case "ENDSTOCK":
                    {
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS, new object[0]));
                            e.Cancel = true;
                            return;
                        }
                        // The supplier and stock lists are narrowed with the inherited
                        // organization filter.
                        strWhere = this.GetOrgFilter();

                        break;
                    }
            }

            // Appending keeps a filter already on the list and combines it with the organization
            // condition using AND.
            if (!string.IsNullOrEmpty(strWhere))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = strWhere;
                }
                else
                {
                    e.ListFilterParameter.Filter += (" AND " + strWhere);
                }
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only base-data fields are given the organization check and filter.
            if (e.BaseDataField is BaseDataField)
            {
                string strWhere = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "BEGINSUPPLIERID":
                    case "ENDSUPPLIERID":
                    case "BEGINSTOCK":
                    case "ENDSTOCK":
                        {
                            // Values typed by number are cancelled here too. The message is shown and
                            // the item is not set without the organization filter.
                            if (selOrgId.Length == 0)
                            {
                                this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS, new object[0]));
                                e.Cancel = true;
                                return;
                            }
                            strWhere = this.GetOrgFilter();

                            break;
                        }
                }
                // A filter that is null, empty or only spaces is replaced outright instead of
                // being joined with AND.
                if (!string.IsNullOrWhiteSpace(strWhere))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = strWhere;
                    }
                    else
                    {
                        e.Filter += (" AND " + strWhere);
                    }
                }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string strButtonKey;
            switch (strButtonKey = e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    {
                        string errMsg = string.Empty;
                        // Only OK is validated. On failure an advisory message titled with the
                        // report name appears and the click is cancelled.
                        if (!this.OkValidate(out errMsg))
                        {
                            View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("供应商供货汇总表", "016054000000530", SubSystemType.HS, new object[0]), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        break;
                    }
            }
        }

        private bool OkValidate(out string errMsg)
        {
            bool isValid = true;
            System.Text.StringBuilder strMsg = new System.Text.StringBuilder();

            // Blank dates fall back to DateTime.Now, time of day included. Begin is read before
            // end, so two blank dates always pass the comparison.
            DateTime beginDate = DateTime.Now;
            if (View.Model.GetValue("FBeginDate") != null && View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = DateTime.Now;
            if (View.Model.GetValue("FEndDate") != null && View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(View.Model.GetValue("FEndDate"));
            }

            int intResult = DateTime.Compare(beginDate, endDate);
            if (intResult > 0)
            {
                // A begin date later than the end date adds this localized line and marks the
                // filter invalid.
                strMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.HS, new object[0]));
                isValid = false;
            }

            errMsg = strMsg.ToString();
            return isValid;
        }
    }

}
