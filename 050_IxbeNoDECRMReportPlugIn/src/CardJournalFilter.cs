/*
 * Filter-form plug-in for the member-card balance reports. Clicking a scheme node fills three
 * organization fields with defaults. F7 lookups and number entry for the listed department, room,
 * food, group, kind, floor and period fields are limited by the organization in FCreatorOrgId, and
 * stop with a prompt when none is chosen. On the OK button the form's UserParameterKey decides the
 * check. For Qry_CRMCardBalanceSummaryRpt at least one of FCreatorOrgId and FUseOrgId must give a
 * condition or the query is cancelled, while Qry_CRMCardBalanceDetailRpt adds no check.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    [Description("会员卡余额明细报表—查询窗体插件")]
    public class CardJournalFilter : AbstractCommonFilterPlugIn
    {
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Defaults go to the creator, done and use organization fields, in that order.
            this.InitOrgId("FCreatorOrgId"); //初始化默认组织
            this.InitOrgId("FDoneOrgId"); //初始化默认组织
            this.InitOrgId("FUseOrgId"); //初始化默认组织
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            string result = string.Empty;
            // Every listed grid key shares one condition built from FCreatorOrgId; FDoneOrgId and
            // FUseOrgId play no part here.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FUSERDEPTNO":
                case "FUSERDEPTNAME":
                case "FROOMNO":
                case "FROOMNAME":
                case "FOODNAME":
                case "FOODID":
                case "FKINDDEPTNO":
                case "FKINDDEPTNAME":
                case "FGRPNO":
                case "FGRPNAME":
                case "FFOODKINDNO":
                case "FFOODKINDNAME":
                case "FFLOORNO":
                case "FFLOORNAME":
                    result = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                    if (string.IsNullOrEmpty(result))
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
            // Keys outside the list arrive here with an empty condition.
            e.ListFilterParameter.Filter = AppendFilter(e.ListFilterParameter.Filter, result);
        }

        /// <summary>
        /// Covers the begin/end range fields, a different key set from the grid lookup above, with
        /// the same FCreatorOrgId condition and prompt.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            if (e.BaseDataField is BaseDataField)
            {
                string result = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINFLOORID":
                    case "FBEGINFOODDEPTID":
                    case "FBEGINFOODID":
                    case "FBEGINFOODKINDID":
                    case "FBEGINPERIODID":
                    case "FBEGINROOMID":
                    case "FBEGINUSERDEPTID":
                    case "FENDFLOORID":
                    case "FENDFOODDEPTID":
                    case "FENDFOODID":
                    case "FENDFOODKINDID":
                    case "FENDPERIODID":
                    case "FENDROOMID":
                    case "FENDUSERDEPTID":
                        result = this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(result))
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016029000000620", SubSystemType.REPORT));
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
                e.Filter = AppendFilter(e.Filter, result);
            }
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
        }
        /// <summary>
        /// Validation runs before base.ButtonClick, so a cancelled click returns without reaching
        /// the base handler.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // ToUpper here uses the current culture, whereas the field-key switches use
            // ToUpperInvariant.
            switch (e.Key.ToUpper())
            {
                case "FBTNOK":
                    // The detail report and any other parameter key add no condition of their own
                    // and fall through to the base handler.
                    if (this.View.UserParameterKey == "Qry_CRMCardBalanceDetailRpt")
                    {
                    }
                    else if (this.View.UserParameterKey == "Qry_CRMCardBalanceSummaryRpt")
                    {
                        // Both organization fields are read against FUSEORGID. The query is
                        // blocked only when both conditions are empty; for example, a creator
                        // organization with no use organization passes.
                        if (string.IsNullOrEmpty(this.GetOrgFilter(true, "FCreatorOrgId", "FUSEORGID"))
                            && string.IsNullOrEmpty(this.GetOrgFilter(true, "FUseOrgId", "FUSEORGID")))
                        {
                            this.View.ShowErrMessage("开卡组织和使用组织必选一个！");
                            e.Cancel = true;
                            return;
                        }
                    }
                    break;
            }
            base.ButtonClick(e);
        }
    }
}
