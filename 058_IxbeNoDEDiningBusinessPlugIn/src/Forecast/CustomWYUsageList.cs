/*
 * Adds a row filter to the bill list so that a bill created by another organization is shown only
 * where its sub-rows allow the using organization. The SQL differs by how many entities the list
 * query selects: the header alone, the header with the entry table t1, or the header with entries
 * and the sub-entry table t2. Any other count adds no filter.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn.Forecast
{
    public class CustomWYUsageList: AbstractListPlugIn
    {
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            switch(e.SelectedEntities.Count)
            {
                case 1:
                    // A bill is shown when it was created by its using organization, when the NOT
                    // EXISTS test finds no sub-entry with a store (0 is all stores), or when a
                    // sub-entry names the using organization.
                    e.AppendQueryFilter(
                    string.Format(@" (t0.fuseOrgid = t0.FCREATEORGID  
                      OR NOT EXISTS(SELECT 1 FROM T_SCMS_CustWYUsageEntry t1
                      LEFT JOIN T_SCMS_CustWYUsageSubEntry t2 ON t2.FEntryID = t1.FEntryID 
                      WHERE t1.FID = t0.FID AND (t2.FSTORE IS NOT NULL AND t2.FSTORE <> 0))
                      OR EXISTS (SELECT 1 FROM T_SCMS_CustWYUsageEntry t1
                      LEFT JOIN T_SCMS_CustWYUsageSubEntry t2 ON t2.FEntryID = t1.FEntryID 
                      WHERE t1.FID = t0.FID AND t2.FSTORE = t0.FUSEORGID))"
                    ));
                    break;
                // The outer query already includes entry rows as t1, so the test is made per entry
                // row rather than per bill.
                case 2:
                    e.AppendQueryFilter(
                    string.Format(@" (t0.fuseOrgid = t0.FCREATEORGID 
                    OR NOT EXISTS(SELECT 1 FROM T_SCMS_CustWYUsageSubEntry t2 
                      WHERE t2.FEntryID = t1.FEntryID AND (t2.FSTORE IS NOT NULL AND t2.FSTORE <> 0))
                      OR EXISTS (SELECT 1 FROM T_SCMS_CustWYUsageSubEntry t2 
                      WHERE t2.FEntryID = t1.FEntryID AND t2.FSTORE = t0.FUSEORGID))"
                    ));
                    break;
                // The sub-row t2 is already in the outer query, so its store is compared directly,
                // and the NOT EXISTS check uses the alias t3.
                case 3:
                    e.AppendQueryFilter(
                    string.Format(@" (t0.fuseOrgid = t0.FCREATEORGID 
                    OR NOT EXISTS(SELECT 1 FROM T_SCMS_CustWYUsageSubEntry t3 
                      WHERE t3.FEntryID = t1.FEntryID AND (t3.FSTORE IS NOT NULL AND t3.FSTORE <> 0))
                      OR t2.FSTORE = t0.FUSEORGID)"
                    ));
                    break;
                default:
                    break;

            }
        }
    }
}
