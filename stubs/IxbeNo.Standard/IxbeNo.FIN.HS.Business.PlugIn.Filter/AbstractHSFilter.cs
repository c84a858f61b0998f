// Stand-in for the platform maker's standard modules: the base of the cost accounting reports' filter
// forms: the chosen accounting system, organisation and policy (base data fields FACCTGSYSTEMID,
// FACCTGORGID, FACCTPOLICYID), the year and period drop-downs a subclass fills (SetYearNPeriod), an
// end period kept from before the begin period, and the expense option (FExpenChx) shown once a
// policy is chosen.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter.PlugIn;

namespace IxbeNo.FIN.HS.Business.PlugIn.Filter
{
    public abstract class AbstractHSFilter : AbstractCommonFilterPlugIn
    {
        protected virtual long AcctSysID
        {
            get { return this.View.Model.GetBaseDataID("FACCTGSYSTEMID", 0); }
        }

        protected virtual long AcctOrgID
        {
            get { return this.View.Model.GetBaseDataID("FACCTGORGID", 0); }
        }

        protected virtual long AcctPolicyID
        {
            get { return this.View.Model.GetBaseDataID("FACCTPOLICYID", 0); }
        }

        protected virtual void SetYearNPeriod(string yearKey, string periodKey)
        {
        }

        protected void BindComboxByKey(List<string> values, string key)
        {
            CommonBusinessUtils.BindComboxByKey(this.Context, this.View, values, key);
        }

        /// <summary>An end year and period before the begin ones take the begin's.</summary>
        protected void SetEndYearPeriod()
        {
            int beginYear = Convert.ToInt32(this.View.Model.GetValue("FBeginYear") ?? 0), beginPeriod = Convert.ToInt32(this.View.Model.GetValue("FBeginPeriod") ?? 0);
            int endYear = Convert.ToInt32(this.View.Model.GetValue("FEndYear") ?? 0), endPeriod = Convert.ToInt32(this.View.Model.GetValue("FEndPeriod") ?? 0);
            if (endYear * 100 + endPeriod >= beginYear * 100 + beginPeriod) return;
            this.View.Model.SetValue("FEndYear", beginYear);
            this.View.Model.SetValue("FEndPeriod", beginPeriod);
        }

        protected void DisplayExpenChx(long acctPolicyId)
        {
            this.View.StyleManager.SetVisible("FExpenChx", null, acctPolicyId != 0);
        }
    }
}
