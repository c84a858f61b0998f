/*
 * A bill plug-in for payables. After data binding, it sets the required flags of the supplier and
 * FSendOrgId fields from the FIsFromCD flag. The FALLOTRECEIPTID lookup skips the permission check
 * and is limited to records whose FSettleOrgId matches the bill's settlement organisation. That
 * limit applies both when the lookup list is opened and when a number is typed into the field.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.DE.FIN.Business.PlugIn
{
    [Description("应付单单据插件")]
    public class PayableEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Key of the bill's settlement-organisation field; both FALLOTRECEIPTID filters are built
        /// from its id.
        /// </summary>
        public const String FSETTLEORGID = "FSETTLEORGID";

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //修改应付单是否选择关联收料单
            if (Model.GetValue("FIsFromCD").ToString() == "True")
            {
                // FIsFromCD is read as text and compared with "True"; in that case the supplier is
                // required and editable, and FSendOrgId is required too.
                View.GetControl("FSUPPLIERID").SetCustomPropertyValue("MustInput", true);
                View.GetControl("FSUPPLIERID").Enabled = true;
                View.UpdateView("FSUPPLIERID");//实现动态刷新

                View.GetControl("FSendOrgId").SetCustomPropertyValue("MustInput", true);
                View.UpdateView("FSendOrgId");//实现动态刷新
            }
            else
            {
                // Otherwise the supplier stays required but its Enabled state is left as it was,
                // while FSendOrgId becomes optional.
                View.GetControl("FSUPPLIERID").SetCustomPropertyValue("MustInput", true);
                View.UpdateView("FSUPPLIERID");//实现动态刷新

                View.GetControl("FSendOrgId").SetCustomPropertyValue("MustInput", false);
                View.UpdateView("FSendOrgId");//实现动态刷新
            }
        }

        public override void AuthPermissionBeforeF7Select(AuthPermissionBeforeF7SelectEventArgs e)
        {
            base.AuthPermissionBeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FALLOTRECEIPTID":
                    // Turning this off lists FALLOTRECEIPTID records without the platform's
                    // permission check for the current user.
                    e.IsAuthPermission = false;
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FALLOTRECEIPTID":
                    long lsettleOrgID = BillHelper.GetBaseDataID(this.View.Model, FSETTLEORGID, 0);
                    // An id of 0 or less means no settlement organisation has been chosen yet; the
                    // error is shown and the lookup is cancelled so no unfiltered list opens.
                    if (lsettleOrgID <= 0)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("请先录入结算组织的内容！", "003192000009318", SubSystemType.FIN));
                        e.Cancel = true;
                        return;
                    }
                    // Replaces any existing filter, for example an id of 100001 gives "
                    // FSettleOrgId=100001 ".
                    e.ListFilterParameter.Filter = string.Format("  FSettleOrgId={0} ",lsettleOrgID);
                    break;
            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FALLOTRECEIPTID":
                    // The same filter applies to numbers typed straight into the field, but
                    // without the empty check: an id of 0 gives "FSettleOrgId=0".
                    long lsettleOrgID = BillHelper.GetBaseDataID(this.View.Model, FSETTLEORGID, 0);
                    e.Filter = string.Format("  FSettleOrgId={0} ", lsettleOrgID);
                    break;
            }
        }
    }
}
