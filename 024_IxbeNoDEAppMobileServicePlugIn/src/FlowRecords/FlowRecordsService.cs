/*
 * Writes payment and return flow records as rows of T_MOB_BalanceDetail in one database batch.
 * Their FID values come from a sequence of the same name, requested in a single call before the
 * inserts are built.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    /// <summary>
    /// 流水记录。
    /// </summary>
    public class FlowRecordsService
    {
        /// <summary>
        /// 保存流水记录，调用此方法前，必须先确保储值账户流水记录单已创建。
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="flowReordsList"></param>
        public void Save(Context ctx, List<FlowRecords> flowReordsList)
        {
            // Null or empty input returns before any sequence values are requested.
            if (flowReordsList == null || flowReordsList.Count <= 0)
            {
                return;
            }
            // Exactly one id per record is reserved up front; index hands them out in list order,
            // so ids[i] goes to the i-th record.
            List<long> ids = GenIds(ctx, flowReordsList.Count);
            List<SqlObject> sqlParamsList = new List<SqlObject>();
            int index = 0;
            foreach (var flowRecord in flowReordsList)
            {
                // FDATE comes from the database clock via GETDATE(), not from the record.
                string sqlText = @"INSERT INTO T_MOB_BalanceDetail( FID , FORGID ,FDATE ,FPAYMENTTYPE ,FCURRENCYID ,FPAYAMOUNT ,FBALANCE ,FBILLTYPEID ,FBILLNO ,FFORMOPERATIONTYPEID ,FDEPTID ,FACCOUNTTYPE) VALUES(@FID,@FORGID ,GETDATE() ,@FPAYMENTTYPE ,@FCURRENCYID ,@FPAYAMOUNT ,@FBALANCE ,@FBILLTYPEID ,@FBILLNO ,@FFORMOPERATIONTYPEID ,@FDEPTID ,@FACCOUNTTYPE)";
                var sqlParams = new List<SqlParam>() {
                    new SqlParam("@FID", KDDbType.Int64, ids[index]),
                    new SqlParam("@FORGID", KDDbType.Int32, flowRecord.OrgId),
                    new SqlParam("@FPAYMENTTYPE", KDDbType.String, (char)flowRecord.FlowRecordsType),
                    new SqlParam("FCURRENCYID", KDDbType.Int32, flowRecord.CurrencyId),
                    new SqlParam("@FPAYAMOUNT", KDDbType.Decimal, flowRecord.PayAmount),
                    new SqlParam("@FBALANCE", KDDbType.Decimal, flowRecord.AvailableAmount),
                    new SqlParam("@FBILLTYPEID", KDDbType.AnsiString, flowRecord.BillTypeId),
                    new SqlParam("@FBILLNO", KDDbType.String, flowRecord.BillNO),
                    new SqlParam("@FFORMOPERATIONTYPEID", KDDbType.Int64, flowRecord.FormOperationTypeId),
                    new SqlParam("@FDEPTID", KDDbType.Int32, flowRecord.DeptId),
                    new SqlParam("@FACCOUNTTYPE", KDDbType.String, ((int)flowRecord.AccountType).ToString())
                };
                index++;
                sqlParamsList.Add(new SqlObject(sqlText, sqlParams));
            }
            // Nothing reaches the database until every statement has been built; all inserts then
            // go in this one call.
            DBUtils.ExecuteBatch(ctx, sqlParamsList);
        }

        /// <summary>
        /// 申请批量生成内码值。
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<long> GenIds(Context ctx, int count)
        {
            // Asks for count new Int64 values from the sequence keyed by the table name, turned
            // into a list so Save can index them.
            IDBService service = ServiceFactory.GetService<IDBService>(ctx);
            return service.GetSequenceInt64(ctx, "T_MOB_BalanceDetail", count).ToList();
        }
    }
}
