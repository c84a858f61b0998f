/*
 * Filters two lookups on the store mobile-order payment method bill so that a value already in its
 * grid cannot be picked again. For FApplyOrgID the excluded ids come from the FApplyScopeEntity
 * rows. For FPaymentID they come from the FEntity rows. Each case adds a not-exists clause on the
 * organisation or settlement-type table to the lookup's filter.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店移动订货支付方式表单插件")]
    public class StoreOrderPaymentEdit : AbstractBillPlugIn
    {
        #region F7过滤-申请范围
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FAPPLYORGID":
                    List<DynamicObject> approrgs = (View.Model.DataObject["FApplyScopeEntity"] as DynamicObjectCollection).ToList();
                    // With no rows there is nothing to exclude, so the filter is left unchanged.
                    if (approrgs.Count == 0)
                        return;
                    // Ids are taken from every row, including the row being edited. A row without
                    // a value gives 0. For example, ids 100 and 200 give "org.FORGID in
                    // (100,200)".
                    List<long> orgids = approrgs.Select(p => Convert.ToInt64(p["FApplyOrgID_Id"])).ToList();
                    if (e.ListFilterParameter.Filter != null && e.ListFilterParameter.Filter != "")
                    {
                        // The subquery is matched to the lookup's own FORGID, so organisations
                        // already listed are removed. An existing filter is joined with "and".
                        e.ListFilterParameter.Filter += $@" and not exists(select 1 from T_ORG_ORGANIZATIONS org where org.FORGID = FORGID and org.FORGID in ({string.Join(",", orgids)})) ";
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += $@" not exists(select 1 from T_ORG_ORGANIZATIONS org where org.FORGID = FORGID and org.FORGID in ({string.Join(",", orgids)})) ";
                    }
                    break;
                case "FPAYMENTID":
                    List<DynamicObject> rows = (View.Model.DataObject["FEntity"] as DynamicObjectCollection).ToList();
                    if (rows.Count == 0)
                        return;
                    // Same approach for payment types, using FPaymentID_Id from grid FEntity.
                    List<long> paymentIds = rows.Select(p => Convert.ToInt64(p["FPaymentID_Id"])).ToList();
                    if (e.ListFilterParameter.Filter != null && e.ListFilterParameter.Filter != "")
                    {
                        // Matched to the lookup's FID in T_BD_SETTLETYPE, so payment types already
                        // in the grid are removed.
                        e.ListFilterParameter.Filter += $@" and not exists(select 1 from T_BD_SETTLETYPE pay where pay.FID = FID and pay.FID in ({string.Join(",", paymentIds)})) ";
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += $@" not exists(select 1 from T_BD_SETTLETYPE pay where pay.FID = FID and pay.FID in ({string.Join(",", paymentIds)})) ";
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion 
    }
}
