/*
 * Defaults the date of a new outlet parameter bill to the last day of the current month, and
 * restricts the reference outlet lookup to organisations other than the bill's own.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("新增网点参数表单插件")]
    public class NewOrgidParamEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                //日期默认取当月最后一天作日期
                DateTime now = TimeServiceHelper.GetUserDateTime(Context);
                // Taking the first day of the user's current month, adding one month and
                // subtracting one day gives that month's last day whatever its length, including a
                // leap-year February.
                this.View.Model.SetValue("FDate", new DateTime(now.Year, now.Month, 1).AddMonths(1).AddDays(-1));
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                // 限制参考网点选择自己所在的组织机构
                case "FREFERORGID":
                    // The exclusion needs the bill's organisation, so the lookup is blocked until
                    // one is entered.
                    if (this.View.Model.GetValue("FOrgid") == null)
                    {
                        this.View.ShowErrMessage("请先录入基本信息中的组织信息！");
                        e.Cancel = true;
                        return;
                    }

                    var orgId = Convert.ToInt32(((DynamicObject)this.View.Model.GetValue("FOrgid"))["Id"]);
                    // An existing filter is extended with "and" rather than replaced, so any
                    // restriction already set stays in effect.
                    if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter = $@"FORGID <> {orgId}";
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += $@" and FORGID <> {orgId}";
                    }
                    break;

            }
        }
    }
}
