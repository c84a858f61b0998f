/*
 * Narrows the pick lists of a bill's stock fields. Before an F7 list opens, the bill type and
 * field key are sent to a service, and when it answers false the list is limited to stock whose
 * FSTOCKPROPERTY is not '5'.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class FilterDeptStock : AbstractBillPlugIn
    {
        /// <summary>
        /// 过滤查出开放范围的仓库
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string sFilter;
            // The bill type is read through its Id, so it must be set before a list is opened.
            string sBillType = ((DynamicObject)this.Model.GetValue("FBillTypeID"))["Id"].ToString();
            if (GetStockFieldFilter(sBillType, e.FieldKey, out sFilter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = sFilter;
                }
                else
                {
                    // An existing filter is kept and the stock condition is ANDed onto it; for
                    // example, "A" becomes "A AND  FSTOCKPROPERTY<>'5' ".
                    e.ListFilterParameter.Filter = e.ListFilterParameter.Filter + " AND " + sFilter;
                }
            }
        }

        private bool GetStockFieldFilter(string sBillType, string fieldKey, out string filter)
        {
            filter = "";
            // Without a field key, no service call is made and no filter is added.
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }          
            bool isExists = CommonServiceHelper.GetStockFieldFilter(this.Context, sBillType, fieldKey);
            if (!isExists)
            {
                // The service answers false when an audited setting exists for this bill type and
                // field; stock with property '5' is then left out.
                filter = " FSTOCKPROPERTY<>'5' ";
            }
            // Returns true only when a filter was built, so the caller changes nothing when the
            // service answers true.
            return !filter.IsNullOrEmptyOrWhiteSpace();
        }
    }
}
