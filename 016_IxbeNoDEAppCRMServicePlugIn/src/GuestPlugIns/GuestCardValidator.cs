/*
 * Blocks disabling a customer while any of its enabled member cards is in use. For each customer
 * it selects the ids of cards with FForbidStatus A from T_CRM_GuestCard and passes them to the
 * network control service. It records one error per customer, listing the cards that service
 * returns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestPlugIns
{
    class GuestCardValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                long customerId = Convert.ToInt64(dataEntity["Id"]);
                string whereStr = string.Format("FForbidStatus='A' AND FGUESTID in ({0}) ", customerId);
                DataSet dsResult = DBUtils.ExecuteDataSet(this.Context, string.Format("SELECT FId FROM T_CRM_GuestCard where {0}", whereStr));
                // Card ids are passed as strings; a customer with no enabled cards gives an empty
                // list.
                List<string> cardIds = dsResult.Tables[0].AsEnumerable().Select(row => row["FId"].ToString()).ToList();

                var strList = ServiceFactory.GetService<INetWorkCtrlService>(ctx).GetNetworkCtrl(this.Context, cardIds, "44dde5a4-9555-4063-a294-52b87ee1f0e5");
                // An empty result means no card was reported in use, so the customer passes.
                if (strList.Count > 0)
                {
                    string errText = string.Format(ResManager.LoadKDString("客户编码为“{0}”的客户下属会员卡{1}正在使用，禁用失败！",
                       "016025000000409", SubSystemType.CRM), dataEntity["GuestId"], string.Join(",", strList));
                    // The customer code from GuestId is the error's key and the numeric id its
                    // primary value, tied to the entity's index and row.
                    ValidationErrorInfo info = new ValidationErrorInfo(
                        dataEntity["GuestId"].ToString(),
                        customerId.ToString(),
                        dataEntity.DataEntityIndex,
                        dataEntity.RowIndex,
                        customerId.ToString(),
                        errText,
                        errText,
                        ErrorLevel.Error);
                    validateContext.AddError(dataEntity.DataEntity, info);
                }
            }
        }
    }
}
