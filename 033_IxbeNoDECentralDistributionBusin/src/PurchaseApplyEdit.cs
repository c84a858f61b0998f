/*
 * When the push form opens to create linked data, removes the DE_CD_EstimateGoods target from the
 * bills offered. Only the first target with that form id is removed. If there is none, Remove
 * receives null and the list is unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.PlugIn;
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class PurchaseApplyEdit : AbstractBillPlugIn
    {
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
            var convertOperation = e.ConvertOperation;
            // Other convert operations leave the offered bill list as the base built it.
            if (convertOperation == Kingdee.BOS.Core.DynamicForm.FormOperationEnum.CreateLinkDataSet)
            {
                var bills = e.Bills as List<ConvertBillElement>;
                // The cast assumes e.Bills is a List of ConvertBillElement so that it can be
                // changed in place.
                var convertBill = (from c in bills where c.FormID == "DE_CD_EstimateGoods" select c).FirstOrDefault();
                bills.Remove(convertBill);
            }
        }
    }
}
