/*
 * Saves downloaded WeChat Pay or Alipay transaction records as original bills inside one
 * transaction. Each entity with detail lines becomes one header row, keyed by organisation, bill
 * date and payment method, plus one entry row per transaction. The entry columns come from the
 * item type's public properties by reflection. A bill whose key already exists is skipped and
 * reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 微信、支付宝原始账单：下载的交易流水按组织、账单日期、收款方式各存一张原始账单（表头与交易明细），
    /// 已存在同一组织、日期、收款方式的账单时不再重复保存
    /// </summary>
    public class WeChatOriginalBillService : IWeChatOriginalBillService
    {
        public ResponseInfo AddWeixinBill(Context ctx, List<PayWaterEntity> entityList)
        {
            // The entry table name is this table name plus "Entity", and "WX" starts each bill
            // number.
            return AddBills(ctx, entityList, "T_TALNOVEL_WeChatOriginalList", "WX");
        }

        public ResponseInfo AddAliBill(Context ctx, List<PayWaterEntity> entityList)
        {
            // Same flow as the WeChat bill, with the Alipay table and a "ZFB" bill-number prefix.
            return AddBills(ctx, entityList, "T_TALNOVEL_AlipayOriginalList", "ZFB");
        }

        private static ResponseInfo AddBills(Context ctx, List<PayWaterEntity> entityList, string table, string prefix)
        {
            ResponseInfo response = new ResponseInfo { Result = true, ReturnValue = string.Empty };
            List<string> saved = new List<string>();
            List<string> existed = new List<string>();
            // Entry column names and parameter names are the item's property names, so each
            // property must match a column in the entry table.
            PropertyInfo[] itemProperties = typeof(PayWaterEntityItem).GetProperties();
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // All bills share one transaction; an exception before Complete rolls back every bill
            // saved so far in this call.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // Entities without detail lines are skipped silently and appear in neither the
                // saved nor the existing list.
                foreach (PayWaterEntity entity in entityList.Where(p => p.payDataList != null && p.payDataList.Count > 0))
                {
                    DateTime billDate = Convert.ToDateTime(entity.billdate).Date;
                    // The bill number is the prefix, the date as yyyyMMdd, then the organisation
                    // and payment method. For example, WX with organisation 100 and method 3 gives
                    // "WX" followed by the date and "-100-3".
                    string billNo = string.Format("{0}{1:yyyyMMdd}-{2}-{3}", prefix, billDate, entity.forgid, entity.jsfsid);
                    List<SqlParam> keyParams = new List<SqlParam>
                    {
                        new SqlParam("@FORGID", KDDbType.Int32, entity.forgid),
                        new SqlParam("@FDATE", KDDbType.DateTime, billDate),
                        new SqlParam("@FPAYMENTMETHOD", KDDbType.Int32, entity.jsfsid),
                    };
                    // An existing bill with the same organisation, date and payment method blocks
                    // the save, even if its lines differ.
                    if (DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(1) FROM " + table + " WHERE FORGID=@FORGID AND FDATE=@FDATE AND FPAYMENTMETHOD=@FPAYMENTMETHOD", 0L, keyParams.ToArray()) > 0)
                    {
                        existed.Add(billNo);
                        continue;
                    }
                    // Takes the header ID from the table's own sequence.
                    long fid = dbService.GetSequenceInt64(ctx, table, 1).First();
                    List<SqlParam> headParams = new List<SqlParam>(keyParams)
                    {
                        new SqlParam("@FID", KDDbType.Int64, fid),
                        new SqlParam("@FBILLNO", KDDbType.String, billNo),
                        new SqlParam("@FACCOUNTID", KDDbType.Int32, entity.aymentAccountId),
                    };
                    // Headers are inserted with bill status 'C' and check status '0'.
                    DBUtils.Execute(ctx, "INSERT INTO " + table + " (FID, FBILLNO, FORGID, FDATE, FPAYMENTMETHOD, FACCOUNTID, FBILLSTATUS, FCHECKSTATUS) VALUES (@FID, @FBILLNO, @FORGID, @FDATE, @FPAYMENTMETHOD, @FACCOUNTID, 'C', '0')", headParams);

                    // Reserves one entry ID per detail line in a single call, indexed the same as
                    // payDataList.
                    List<long> entryIds = dbService.GetSequenceInt64(ctx, table + "Entity", entity.payDataList.Count).ToList();
                    string columns = string.Join(", ", itemProperties.Select(p => p.Name));
                    string values = string.Join(", ", itemProperties.Select(p => "@" + p.Name));
                    List<SqlObject> entrySqls = new List<SqlObject>();
                    for (int i = 0; i < entity.payDataList.Count; i++)
                    {
                        PayWaterEntityItem item = entity.payDataList[i];
                        // Decimal properties bind as Decimal, and every other property binds as a
                        // string.
                        List<SqlParam> ps = itemProperties.Select(p => new SqlParam("@" + p.Name, p.PropertyType == typeof(decimal) ? KDDbType.Decimal : KDDbType.String, p.GetValue(item))).ToList();
                        ps.Add(new SqlParam("@FEntryID", KDDbType.Int64, entryIds[i]));
                        ps.Add(new SqlParam("@FID", KDDbType.Int64, fid));
                        // FSEQ is 1-based and follows the order of the detail list.
                        ps.Add(new SqlParam("@FSEQ", KDDbType.Int32, i + 1));
                        entrySqls.Add(new SqlObject(string.Format("INSERT INTO {0}Entity (FEntryID, FID, FSEQ, FCHECKFOR, {1}) VALUES (@FEntryID, @FID, @FSEQ, '0', {2})", table, columns, values), ps));
                    }
                    // All entry inserts for one bill run as a single batch after the header
                    // insert.
                    DBUtils.ExecuteBatch(ctx, entrySqls);
                    saved.Add(billNo);
                }
                scope.Complete();
            }
            if (existed.Count > 0)
            {
                // Result becomes false only when some bills already existed and none were saved.
                // The message then lists the existing bills but not the saved ones.
                response.Result = saved.Count > 0;
                response.ReturnValue = string.Format("账单已存在：{0}", string.Join(",", existed));
            }
            else
            {
                // With nothing saved, for example when every entity lacked details, the message
                // ends right after the colon.
                response.ReturnValue = string.Format("已保存账单：{0}", string.Join(",", saved));
            }
            return response;
        }
    }
}
