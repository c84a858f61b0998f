/*
 * Returns the row count of one document table, chosen by form ID, as a Web API service.
 * ExecuteService deserializes a BillCountArg, runs GetBillCount with the session context and turns
 * any exception into a CommonError response. GetBillCount maps the form ID to a fixed count query,
 * runs it once and wraps the number as the single element of the data array.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.WebApi.ServicesStub;
using System;
using System.Linq;
using JSON = Kingdee.BOS.JSON;

namespace IxbeNo.DE.SCM.App.Core
{
    public class GetBillCountService : AbstractWebApiBusinessService
    {
        public GetBillCountService(KDServiceContext context) :
            base(context)
        {
        }

        /// <summary>
        /// A null argument object throws on FFormID; the exception is caught here and reported with
        /// its message and stack trace.
        /// </summary>
        public JSON.JSONObject ExecuteService(string parameter)
        {
            JSON.JSONObject retVal = new JSON.JSONObject();
            Context ctx = this.KDContext.Session.AppContext;
            try
            {
                 BillCountArg lstArgs = JSON.KDObjectConverter.DeserializeObject<BillCountArg>(parameter);

                retVal = GetBillCount(ctx, lstArgs);
            }
            catch (Exception ex)
            {
                retVal = Common.BaseFunc.GetCommonResponse(Common.ResponseCode.CommonError, new JSON.JSONArray(), Common.ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return retVal;
        }

        private JSON.JSONObject GetBillCount(Context ctx, BillCountArg billCountArg)
        {
            JSON.JSONObject retVal = new JSON.JSONObject();
            string sql = string.Empty;
            // Counts cover the whole table, with no organization or date filter. Form IDs are
            // matched exactly and case-sensitively.
            switch (billCountArg.FFormID)
            {
                case "DE_SCMS_ALLOTRECEIPT":
                    sql = " select count(*) from T_SCMS_ALLOTRECEIPT ";
                    break;
                case "DE_SCMH_ApplyGoodsSum":
                    sql = " select count(*) from T_SCMH_ApplyGoolsSum ";
                    break;
                case "JALMEREN_ProductProcess":
                    sql = " select count(*) from T_PRD_ProductProcess ";
                    break;
                // Two form IDs read T_SAL_OUTSTOCK and are told apart only by their bill type
                // filter.
                case "SAL_OUTSTOCK":
                    sql = " select count(*) from T_SAL_OUTSTOCK where FBillTypeID = 'ad0779a4685a43a08f08d2e42d7bf3e9' ";//出库通知单
                    break;
                case "PUR_PurchaseOrder":
                    sql = " select count(*) from T_PUR_POOrder ";
                    break;
                case "STK_InStock":
                    sql = " select count(*) from T_STK_InStock ";
                    break;
                case "DE_CD_OutStock":
                    sql = " select count(*) from T_SAL_OUTSTOCK where FBillTypeID = 'ee5d5daffb2b424a9fa831a46fac2d5a' ";
                    break;
                case "PRD_INSTOCK":
                    sql = " select count(*) from T_PRD_INSTOCK ";
                    break;
                case "PRD_PickMtrl":
                    sql = " select count(*) from T_PRD_PICKMTRL ";
                    break;
                case "PRD_MO":
                    sql = " select count(*) from T_PRD_MO ";
                    break;
                // An unknown form ID leaves sql empty, so no query runs.
                default:
                    break;
            }
            int iCount = 0;
            // An unmatched form ID still returns Success with a count of 0, which looks the same
            // as an empty table.
            if (sql != string.Empty)
            {
                iCount = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
            }


            int retCode = Common.ResponseCode.Success;
            JSON.JSONArray retArr = new JSON.JSONArray();
            // The data is a one-element array that holds the count.
            retArr.Add(iCount);

            retVal = Common.BaseFunc.GetCommonResponse(retCode, retArr, Common.ResponseMessage.Success, "");

            return retVal;
        }

    }
}
