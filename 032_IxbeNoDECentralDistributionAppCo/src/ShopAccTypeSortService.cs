/*
 * Keeps each store's priority order of balance account types, one row per org, dept and account
 * type in T_SCMS_ACCOUNTTYPESORT. Select reads the stored rows for all requested stores in one
 * locked query and keeps only the types the store's payment setup enables. It then appends newly
 * enabled types after the highest FSEQ and deletes stored rows whose type is no longer enabled.
 * Update writes a caller's sequences back with an insert-or-update per detail. Both write batches
 * run inside a KDTransactionScope, and Select returns the appended types without writing them.
 */
namespace IxbeNo.DE.CentralDistribution.App.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Kingdee.BOS;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Orm.DataEntity;
    using IxbeNo.DE.CentralDistribution.Contracts;
    using IxbeNo.DE.Common.BusinessEntity.CD;
    using IxbeNo.DE.Core.Mobile;
    using IxbeNo.DE.SCM.Contracts;
    using System.Transactions;

    /// <summary>
    /// 门店账户类型排序
    /// </summary>
    public class ShopAccTypeSortService : IShopAccTypeSortService
    {
        /// <summary>
        /// 数据表
        /// </summary>
        static string ENTITY = "T_SCMS_ACCOUNTTYPESORT";

        /// <summary>
        /// 查询门店账户类型优先级
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="lstArgs">参数</param>
        /// <returns>结果集</returns>
        public List<ShopAccTypeExchangeSeq> Select(Context ctx, List<ShopAccTypeSortEntity> lstArgs)
        {
            // Rows for every requested store come back in one result, sorted by FSEQ ascending.
            // The loop below filters them per store, so each store's details stay in FSEQ order.
            DynamicObjectCollection resSort = this.GetAccountTypeSort(ctx, lstArgs);

            List<ShopAccTypeExchangeSeq> lstResult = new List<ShopAccTypeExchangeSeq>();
            List<string> lstClearData = new List<string>();
            IStoreOrderPaymentService service = IxbeNo.DE.SCM.Contracts.ServiceFactory.GetService<IStoreOrderPaymentService>(ctx);

            foreach (ShopAccTypeSortEntity item in lstArgs)
            {
                ShopAccTypeExchangeSeq rstItem = new ShopAccTypeExchangeSeq();
                rstItem.FOrgId = item.FOrgId;
                rstItem.FDeptId = item.FDeptId;

                List<ShopAccTypeExchangeSeqDetail> lstDetail = new List<ShopAccTypeExchangeSeqDetail>();
                List<int> enableAccountTypes = new List<int>();
                // Looked up by org only, so all depts of one org share the same enabled account
                // types.
                DynamicObjectCollection paymentCollection = service.GetStoreOrderPayment(ctx, item.FOrgId);
                if (paymentCollection != null)
                {
                    // Each payment record's FMASTERID is mapped to an account type, and results of
                    // -1 are dropped as having no account type.
                    enableAccountTypes = paymentCollection.Select(t => BalanceAccountTypeHelper.GetAccountType(Convert.ToInt32(t["FMASTERID"]))).Where(a => a != -1).ToList();
                }
                foreach (DynamicObject detailItem in resSort)
                {
                    int accountType = Convert.ToInt32(detailItem["FACCOUNTTYPEID"]);
                    // A stored row whose type is not enabled for this org is left out of the
                    // result.
                    bool enable = enableAccountTypes.IndexOf(accountType) == -1 ? false : true;
                    if (item.FOrgId == Convert.ToInt32(detailItem["FORGID"])
                        && item.FDeptId == Convert.ToInt32(detailItem["FDEPTID"]) && enable)
                    {
                        #region 每条记录
                        ShopAccTypeExchangeSeqDetail subDetail = new ShopAccTypeExchangeSeqDetail();
                        subDetail.FAccountType = Convert.ToInt32(accountType);
                        subDetail.FSeq = Convert.ToInt32(detailItem["FSEQ"]);
                        lstDetail.Add(subDetail);
                        #endregion
                    }
                }
                // Enabled types with no stored row are added after the current highest FSEQ. They
                // exist only in the returned list, not in the table.
                this.AddNewEnableAccountType(lstDetail, enableAccountTypes);  //新增付款方式
                // With no enabled types, no DELETE is built, so the store's stored rows stay as
                // they are.
                if (enableAccountTypes.Count > 0)    //删除付款方式
                {
                    // Types are quoted, e.g. enabled 2 and 5 give "'2','5'".
                    string enableAccountTypeStr = string.Join(",", enableAccountTypes.Select(type => "'" + type + "'"));
                    // Removes only this store's rows whose type is not in the enabled list.
                    string delSql = string.Format(@"DELETE FROM {0} WHERE FORGID={1} AND FDEPTID={2} AND FACCOUNTTYPEID NOT IN ({3})", ENTITY, item.FOrgId, item.FDeptId, enableAccountTypeStr);
                    lstClearData.Add(delSql);
                }
                rstItem.FExchangeSeq = lstDetail;
                lstResult.Add(rstItem);
            }
            // All collected DELETEs run as one batch in a single transaction after every store has
            // been processed.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                DBUtils.ExecuteBatch(ctx, lstClearData, lstClearData.Count);
                scope.Complete();
            }

            return lstResult;
        }

        /// <summary>
        /// 更新门店账户类型优先级
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="lstArgs">参数</param>
        /// <returns>是否更新成功</returns>
        public bool Update(Context ctx, List<ShopAccTypeExchangeSeq> lstArgs)
        {
            bool bUpdateSucc = false;
            List<SqlObject> lstSql = new List<SqlObject>();
            foreach (ShopAccTypeExchangeSeq item in lstArgs)
            {
                // Entries with FOrgId 0 are skipped entirely.
                if (item.FOrgId != 0)
                {
                    foreach (ShopAccTypeExchangeSeqDetail detailItem in item.FExchangeSeq)
                    {
                        StringBuilder sbSql = new StringBuilder();
                        List<SqlParam> lstSqlParam = new List<SqlParam>();

                        // The T-SQL IF NOT EXISTS block inserts a new row or updates FSEQ on the
                        // existing one, so calling Update twice with the same data gives the same
                        // table.
                        sbSql.AppendLine(string.Format(@"/*dialect*/IF NOT EXISTS(SELECT 1 FROM {0} WHERE FORGID=@FORGID AND FDEPTID=@FDEPTID AND FACCOUNTTYPEID=@FACCOUNTTYPEID) ", ENTITY));
                        sbSql.AppendLine("BEGIN ");
                        sbSql.AppendLine(string.Format(@"INSERT INTO {0} (FORGID,FDEPTID,FACCOUNTTYPEID,FSEQ) VALUES (@FORGID,@FDEPTID,@FACCOUNTTYPEID,@FSEQ) ", ENTITY));
                        sbSql.AppendLine("END ");
                        sbSql.AppendLine("ELSE ");
                        sbSql.AppendLine("BEGIN ");
                        sbSql.AppendLine(string.Format(@"UPDATE {0} SET FSEQ=@FSEQ WHERE FORGID=@FORGID AND FDEPTID=@FDEPTID AND FACCOUNTTYPEID=@FACCOUNTTYPEID ", ENTITY));
                        sbSql.AppendLine("END ");

                        // Values go in as typed parameters, and the same four parameters serve
                        // both the INSERT and the UPDATE branch.
                        lstSqlParam.Add(new SqlParam("@FORGID", KDDbType.Int32, item.FOrgId));
                        lstSqlParam.Add(new SqlParam("@FDEPTID", KDDbType.Int32, item.FDeptId));
                        lstSqlParam.Add(new SqlParam("@FACCOUNTTYPEID", KDDbType.Int32, detailItem.FAccountType));
                        lstSqlParam.Add(new SqlParam("@FSEQ", KDDbType.Int32, detailItem.FSeq));
                        lstSql.Add(new SqlObject(sbSql.ToString(), lstSqlParam));
                    }
                }
            }
            // All upserts for all stores commit together, or none do.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                DBUtils.ExecuteBatch(ctx, lstSql);
                scope.Complete();
            }
            // Reached only if the batch returned without throwing, so this method never returns
            // false.
            bUpdateSucc = true;
            return bUpdateSucc;
        }

        #region 私有方法

        /// <summary>
        /// 获取门店账户类型优先级
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="lstArgs">参数</param>
        /// <returns>查询管理单优先级</returns>
        private DynamicObjectCollection GetAccountTypeSort(Context ctx, List<ShopAccTypeSortEntity> lstArgs)
        {
            StringBuilder sbSql = new StringBuilder();
            // One filter per arg with a non-zero FOrgId. Each becomes its own SELECT joined by
            // UNION.
            List<string> lstWhereValue = this.GetOrgDeptWhereValue(lstArgs);
            foreach (string item in lstWhereValue)
            {
                if (sbSql.Length > 0)
                {
                    sbSql.AppendLine(" UNION ");
                }
                sbSql.AppendLine(@"/*dialect*/SELECT FID,FORGID,FDEPTID,FACCOUNTTYPEID,FSEQ ");
                // UPDLOCK and ROWLOCK take update locks on the rows read.
                sbSql.AppendLine(string.Format(@"FROM {0} WITH (UPDLOCK,ROWLOCK) ", ENTITY));
                // Each filter starts with " AND", which is why it follows the constant WHERE 1=1.
                sbSql.AppendLine(string.Format(@"WHERE 1=1 {0} ", item));
            }
            // The ORDER BY is added only when at least one SELECT was built, and it sorts the
            // whole UNION.
            if (sbSql.Length > 0)
            {
                sbSql.AppendLine("ORDER BY FSEQ ASC ");
            }
            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        /// <summary>
        /// 获取门店账户类型默认优先级
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="lstArgs">参数</param>
        /// <returns>查询管理单优先级</returns>
        private DynamicObjectCollection GetAccountTypeAutoSort(Context ctx, List<ShopAccTypeSortEntity> lstArgs)
        {
            StringBuilder sbSql = new StringBuilder();

            // Four fixed enum items, each given a constant FSEQ from 1 to 4. UNION ALL keeps their
            // rows in that order without removing duplicates.
            sbSql.AppendLine("SELECT FID,FENUMID,FVALUE FACCOUNTTYPEID,1 FSEQ FROM T_META_FORMENUMITEM ");
            sbSql.AppendLine("WHERE FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' AND FENUMID ='3f345175-107a-4b22-97ab-996a2587362c' AND FINVALID='0' ");
            sbSql.AppendLine("UNION ALL ");
            sbSql.AppendLine("SELECT FID,FENUMID,FVALUE FACCOUNTTYPEID,2 FSEQ FROM T_META_FORMENUMITEM ");
            sbSql.AppendLine("WHERE FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' AND FENUMID ='c667bc1f-24ef-4372-9127-515f2c23e36d' AND FINVALID='0' ");
            sbSql.AppendLine("UNION ALL ");
            sbSql.AppendLine("SELECT FID,FENUMID,FVALUE FACCOUNTTYPEID,3 FSEQ FROM T_META_FORMENUMITEM ");
            sbSql.AppendLine("WHERE FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' AND FENUMID ='1a69c6c9-1338-45fe-b2ad-dcda55a7df98' AND FINVALID='0' ");
            sbSql.AppendLine("UNION ALL ");
            sbSql.AppendLine("SELECT FID,FENUMID,FVALUE FACCOUNTTYPEID,4 FSEQ FROM T_META_FORMENUMITEM ");
            sbSql.AppendLine("WHERE FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' AND FENUMID ='20c345e3-fb84-4fee-9084-a0472e3632c5' AND FINVALID='0' ");

            return DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
        }

        /// <summary>
        /// 组装数组查询SQL WHERE值
        /// </summary>
        /// <param name="lstArgs">参数</param>
        /// <returns>WHERE值</returns>
        private List<string> GetOrgDeptWhereValue(List<ShopAccTypeSortEntity> lstArgs)
        {
            List<string> whereValue = new List<string>();
            StringBuilder sbSql = new StringBuilder();
            foreach (ShopAccTypeSortEntity item in lstArgs)
            {
                // The single builder is cleared for each arg, so each entry holds only that
                // store's condition.
                if (item.FOrgId != 0)
                {
                    sbSql.Clear();
                    sbSql.Append(string.Format(" AND FORGID={0} AND FDEPTID={1}", item.FOrgId, item.FDeptId));
                    whereValue.Add(sbSql.ToString());
                }
            }
            return whereValue;
        }

        /// <summary>
        /// 增加新的启用的付款方式
        /// </summary>
        /// <param name="lstDetail">老的启用的付款方式</param>
        /// <param name="enableAccountTypes">启用的付款方式</param>
        private void AddNewEnableAccountType(List<ShopAccTypeExchangeSeqDetail> lstDetail, List<int> enableAccountTypes)
        {
            List<int> needAdd = new List<int>();
            foreach (var enableAccountType in enableAccountTypes)
            {
                // A type counts as new when no detail already carries it, so types already present
                // keep their stored FSEQ.
                bool isAdd = lstDetail.FindIndex(item => item.FAccountType == enableAccountType) == -1;
                if (isAdd)
                {
                    needAdd.Add(enableAccountType);
                }
            }
            // If no stored details survived, numbering starts at 1.
            int maxSeq = 0;
            if (lstDetail.Count > 0)
            {
                maxSeq = lstDetail.Max(item => item.FSeq);
            }
            // New types get consecutive FSEQ values in the order of the enabled list. Example:
            // stored FSEQ values 1 and 3 with new types 5 and 7 give 5 → 4 and 7 → 5.
            foreach (int item in needAdd)
            {
                maxSeq++;
                ShopAccTypeExchangeSeqDetail detail = new ShopAccTypeExchangeSeqDetail();
                detail.FAccountType = item;
                detail.FSeq = maxSeq;
                lstDetail.Add(detail);
            }
        }
        #endregion
    }
}
