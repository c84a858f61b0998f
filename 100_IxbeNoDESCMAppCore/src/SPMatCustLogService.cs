/*
 * Turns each food sales bill into a new record of the loaded log form, stamps it with the calling
 * user, and saves all records in one batch.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.DE.SCM.Contracts;
using IxbeNo.DE.Common.BusinessEntity;

namespace IxbeNo.DE.SCM.App.Core
{
    public class SPMatCustLogService : ISPMatCustLogService
    {
        public DynamicObject[] SaveSourceBillStatus(Context ctx, List<FoodSalesBill> foodSalesBills)
        {
            // A null or empty list returns null rather than an empty array, so callers must check
            // for null.
            if (foodSalesBills == null || foodSalesBills.Count == 0)
            {
                return null;
            }

            //加载表单元数据
            var formMetadata = MetaDataServiceHelper.Load(ctx, "JALMEREN_SPMatCustLog", true) as FormMetadata;

            List<DynamicObject> objs = new List<DynamicObject>();
            DynamicObject obj;
            foreach (var item in foodSalesBills)
            {
                // Each bill gets a fresh object built from the form's type, so every call adds new
                // rows.
                obj = new DynamicObject(formMetadata.BusinessInfo.GetDynamicObjectType());
                obj["FOrgId_Id"] = item.OrgId;
                obj["BusinessDate"] = item.ShopDay;
                obj["SourceBillId"] = item.Id;
                obj["SourceBillNO"] = item.BillNO;
                obj["SourceBillTypeId_Id"] = item.BillTypeId;
                // The user comes from the context, so all rows from one call share it.
                obj["UserId_Id"] = ctx.UserId;
                objs.Add(obj);
            }
            // All rows are saved through a single call, whose result is returned.
            return BusinessDataServiceHelper.Save(ctx, objs.ToArray());
        }
    }
}
