/*
 * Supplies the filter-form plug-in for a report on price differences between purchase
 * (direct-transfer) receipts and payables, plus an empty client plug-in for the report itself. The
 * filter builds on DiningFilterCommon. It keeps the inherited selOrgId in step with whichever of
 * the receiving or settlement organization fields changed last, and calls SetDctSelOrgId after
 * each change. Material lookups, by list or by typed number, are cancelled with a message while
 * selOrgId is empty. A lookup by typed number then gets the inherited GetOrgFilter text, joined to
 * any existing filter with AND. In single-organization mode both organization fields are disabled
 * after binding.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [DisplayName("外购（直拨）入库单与应付价格差异表")]
    [Description("外购（直拨）入库单与应付价格差异表过滤框插件")]
    public class DE_SCMH_InStockPayableDifRptFilter : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keys are upper-cased before matching, so the case labels must be upper case; a key
            // such as FRecOrgId matches FRECORGID.
            var strFieldKey = e.Field.Key.ToUpperInvariant();
            switch (strFieldKey)
            {
                case "FRECORGID":
                    // Both organization fields write the same selOrgId, so later lookups check
                    // whichever was edited last. Convert.ToString turns a null new value into an
                    // empty string, which the material lookups treat as no organization chosen.
                    this.selOrgId = Convert.ToString(e.NewValue);
                    this.SetDctSelOrgId();
                    break;
                case "FSETTLEORGID":
                    this.selOrgId = Convert.ToString(e.NewValue);
                    this.SetDctSelOrgId();
                    break;
                default:
                    break;
            }
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Outside multi-organization mode the user cannot change either organization field.
            // The keys here use the form's own casing, not the upper-case switch labels.
            bool isMultiOrg = Context.IsMultiOrg;
            IDynamicFormView view = this.View;
            if (!isMultiOrg)
            {
                view.StyleManager.SetEnabled("FRecOrgId", null, false);
                view.StyleManager.SetEnabled("FSettleOrgId", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Both organization field keys are passed to the inherited InitOrgId with an empty
            // first argument, one field at a time.
            this.InitOrgId("", "FRecOrgId");
            this.InitOrgId("", "FSettleOrgId");
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            string strWhere = string.Empty;

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                    {
                        // An empty selOrgId cancels the list for both the begin and end material
                        // fields, so the list does not open until an organization is set.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS, new object[0]));
                            e.Cancel = true;
                            return;
                        }
                        break;
                    }
            }

            // An existing list filter is kept and the new condition is appended with AND instead
            // of replacing it.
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

            // Only base-data fields are handled; other field types pass through unchanged.
            if (e.BaseDataField is BaseDataField)
            {
                string strWhere = string.Empty;

                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                        {
                            if (selOrgId.Length == 0)
                            {
                                this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016054000000403", SubSystemType.HS, new object[0]));
                                e.Cancel = true;
                                return;
                            }
                            // The inherited organization filter limits which materials a typed
                            // number can resolve to.
                            strWhere = this.GetOrgFilter();
                            break;
                        }
                }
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
                // Validation runs only for the OK button. A failed check cancels the click, so the
                // filter form stays open and shows the collected message in an advisory box.
                case "FBTNOK":
                    {
                        string errMsg = string.Empty;
                        if (!this.OkValidate(out errMsg))
                        {
                            View.ShowMessage(errMsg, MessageBoxOptions.OK, 
                              ResManager.LoadKDString("外购（直拨）入库单与应付价格差异表！", "016054000000467", SubSystemType.HS, new object[0]), MessageBoxType.Advise);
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
            errMsg = strMsg.ToString();
            return isValid;
        }
    }
    /// <summary>
    /// Report-side plug-in that adds no behavior to AbstractSysReportPlugIn.
    /// </summary>
    [Description("外购（直拨）入库单与应付价格差异表客户端插件")]
    public class DE_SCMH_InStockPayableDifRpt : AbstractSysReportPlugIn
    {
        public DE_SCMH_InStockPayableDifRpt()
        {
        }
    }
}
