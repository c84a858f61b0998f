/*
 * Filter-form plug-in for a requisition detail report by classification, built on
 * DiningFilterCommon. Changing FOrgId stores the value in the inherited selOrgId and calls
 * SetDctSelOrgId. The department, warehouse, material group and material range fields then refuse
 * both list selection and typed-number entry while selOrgId is empty. Otherwise they receive the
 * inherited GetOrgFilter text, joined to any existing filter with AND. List selection for those
 * fields also turns off organization isolation. The OK button checks that the begin date is not
 * after the end date.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("分类领料明细报表过滤框插件")]
    public class MaterialClassificationFilter_YH : DiningFilterCommon
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased first, so FOrgId on the form matches the FORGID label.
            var strFieldKey = e.Field.Key.ToUpperInvariant();
            switch (strFieldKey)
            {
                case "FORGID":
                    // A cleared organization gives null, and Convert.ToString turns it into an
                    // empty string; the range lookups treat that as no organization chosen.
                    selOrgId = Convert.ToString(e.NewValue);
                    SetDctSelOrgId();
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
            // With a single organization, the organization field is disabled after binding.
            if (!Context.IsMultiOrg)
            {
                View.StyleManager.SetEnabled("FOrgId", null, false);
            }
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Unlike the other filters, InitOrgId is called here without arguments.
            InitOrgId();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            string strWhere = string.Empty;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINDEPTNUMBER":
                case "FENDDEPTNUMBER":
                case "FBEGINWAREHOUSENUMBER":
                case "FENDWAREHOUSENUMBER":
                case "FBEGINMATERIALGROUPNUMBER":
                case "FENDMATERIALGROUPNUMBER":
                case "FBEGINMATERIALNUMBER":
                case "FENDMATERIALNUMBER":
                    #region 非隔离组织
                    // The cast expects the show parameter of these range fields to be a list
                    // parameter. Isolation is switched off before the organization check, so it is
                    // already off even when the selection is then cancelled.
                    ListShowParameter listShowPar = (ListShowParameter)e.DynamicFormShowParameter;
                    listShowPar.IsIsolationOrg = false;
                    #endregion
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.MFG, new object[0]));
                        e.Cancel = true;
                        return;
                    }

                    // The inherited organization filter narrows the list to the chosen
                    // organization.
                    strWhere = this.GetOrgFilter();

                    break;
            }

            // Only the range fields set strWhere, so other F7 fields keep their filter untouched.
            // An existing filter A becomes A AND followed by the organization filter.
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

            // Only base-data fields reach the organization check.
            if (e.BaseDataField is BaseDataField)
            {
                string strWhere = string.Empty;

                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDEPTNUMBER":
                    case "FENDDEPTNUMBER":
                    case "FBEGINWAREHOUSENUMBER":
                    case "FENDWAREHOUSENUMBER":
                    case "FBEGINMATERIALGROUPNUMBER":
                    case "FENDMATERIALGROUPNUMBER":
                    case "FBEGINMATERIALNUMBER":
                    case "FENDMATERIALNUMBER":
                        // Values typed by number are cancelled. The message is shown and no
                        // organization filter is added.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.SCM, new object[0]));
                            e.Cancel = true;
                            return;
                        }

                        strWhere = this.GetOrgFilter();
                        break;
                }
                // IsNullOrWhiteSpace, unlike IsNullOrEmpty in the F7 path, also treats a filter
                // made only of spaces as empty and replaces it.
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
                        // Only OK is validated, and a failed check keeps the form open with a
                        // fixed title text.
                        if (!this.OkValidate(out errMsg))
                        {
                            View.ShowMessage(errMsg, MessageBoxOptions.OK, "分类领料明细报表过滤框，过滤条件校验不通过！", MessageBoxType.Advise);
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

            // Blank dates default to DateTime.Now, time of day included. If both are blank,
            // beginDate is read first and so is never later than endDate, and the check passes.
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
                // Equal dates pass; only a begin date strictly after the end date adds this
                // message.
                strMsg.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "004024030000919", SubSystemType.MFG, new object[0]));
                isValid = false;
            }

            errMsg = strMsg.ToString();

            return isValid;
        }
    }
}
