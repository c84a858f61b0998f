/*
 * Limits the organization picker for FItemOrgId so it leaves out organizations that are already
 * taken. Before the lookup opens, it gathers the organization ids the service helper returns for
 * the header settlement type, plus the ids already chosen in the FEntityUsedOrg rows. It then sets
 * a "not in" filter on the lookup list and calls the base handler.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("总部收款账户插件")]
    public class HQReceiptAccount : AbstractDynamicFormPlugIn
    {


        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string fieldId = e.FieldKey.ToUpper();
            switch (fieldId)
            {
                case "FITEMORGID":
                    // 设置 只有当前结算方式所对应的结算组织不是可选的 且 明细单据体适用于表头组织不是可选的
                    List<long> filter = new List<long>();
                    // 得到单据头结算方式的结算组织，且是这些的下级组织
                    int iSettleId = (this.View.Model.GetValue("FSettleTypeId") == null ? 0 : Convert.ToInt32((this.View.Model.GetValue("FSettleTypeId") as DynamicObject)["Id"]));
                    if (iSettleId > 0)
                    {
                        DynamicObjectCollection orgs = HQReceiptAccountServiceHelper.GetSamePayWayOrgId(this.Context, iSettleId);
                        foreach (DynamicObject dyt in orgs)
                        {
                            long FItemOrgId = Convert.ToInt64(dyt["FItemOrgId"]);
                            filter.Add(FItemOrgId);
                        }
                    }
                    // 得到单据明细适用组织，
                    DynamicObjectCollection usedOrg = this.View.Model.GetEntityDataObject(this.View.Model.BillBusinessInfo.GetEntity("FEntityUsedOrg"));

                    foreach (DynamicObject dyt in usedOrg)
                    {
                        // Reads the raw id field; empty rows give 0 and are skipped so 0 never
                        // enters the list.
                        long FItemOrgId = Convert.ToInt64(dyt["FItemOrgId_Id"]);
                        if (FItemOrgId > 0)
                        {
                            filter.Add(FItemOrgId);
                        }
                    }
                    // With an empty list no filter is set. Otherwise ids 101 and 205 become
                    // "FORGID not in (101,205)", replacing any filter set before; duplicate ids do
                    // no harm.
                    if (filter.Count > 0)
                    {
                        e.ListFilterParameter.Filter = string.Format("FORGID not in ({0})", string.Join(",", filter));
                    }
                    break;
            }

            // The base handler runs after the filter has been set.
            base.BeforeF7Select(e);
        }
    }
}
