/*
 * Updates the goods status of store requisition requests in T_SCMS_ApplyGools after delivery
 * outbound bills or store receipt bills finish an audit or unaudit operation.
 * EndOperationTransaction reads the first bill's document status and form id and chooses a path
 * from them. It collects the linked request ids by following each entry's source links, either
 * directly or through a summary bill's link table. It then loads each request's entry rows and
 * compares each requested base quantity with the summed base quantity on the linked outbound or
 * receipt lines. Matching materials across stock organizations goes through the material master
 * id, and the resulting status updates are sent as one batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
/// 描述：配送出库单和门店收货单审核/反审核时更新门店要货申请单要货状态审核/反审核操作服务插件——Audit/UnAudit<br/>
/// </summary>
    [Description("配送出库单和门店收货单审核/反审核时更新门店要货申请单要货状态审核/反审核操作服务插件——Audit/UnAudit")]
    public class CDBillAuditUpdateAskGoodsStatus : AbstractOperationServicePlugIn
    {
        #region 配送出库单、门店收货单审核更改门店要货申请单子订货状态
        /// <summary>
        /// 子类重写此方法，完成后续的业务操作
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // Runs after the operation's transaction work; the base call comes first. Only the
            // first bill decides the path, so every bill in the batch is handled as if it had the
            // first bill's status and form id.
            base.EndOperationTransaction(e);
            try
            {
                // A null or empty DataEntitys array does nothing and raises nothing.
                if (e.DataEntitys != null && e.DataEntitys.Count() > 0)
                {
                    DynamicObject firstEntity = e.DataEntitys[0];
                    HashSet<long> askGoodsBillIds = null;

                    // Status "C" takes the audit path; any other status takes the unaudit path.
                    if (firstEntity["DocumentStatus"].ToString() == "C")
                    {
                        // Outbound audit: request ids come from the outbound rows' links, and the
                        // requests are re-evaluated against approved outbound quantities, which
                        // yields status B or C.
                        if (firstEntity["FFormId"].ToString().ToUpper() == "SAL_OUTSTOCK")
                        {
                            askGoodsBillIds = GetAskGoodsBillIDFromOutStock(e.DataEntitys);
                            // An empty id set returns early, so no request rows are loaded and no
                            // update statement runs.
                            if (askGoodsBillIds == null || (askGoodsBillIds != null && askGoodsBillIds.Count == 0)) return;
                            Dictionary<long, DynamicObjectCollection> dicAskGoodsEntry = GetAskGoodBill(askGoodsBillIds);
                            UpdateAskGoodsBillStatusFromOutStock(askGoodsBillIds, dicAskGoodsEntry);
                        }
                        else if (firstEntity["FFormId"].ToString().ToUpper() == "DE_SCMS_ALLOTRECEIPT")
                        {
                            // Receipt audit: request ids are reached through the receipts'
                            // outbound sources, and the requests are re-evaluated against receipt
                            // quantities, which yields status D or E.
                            askGoodsBillIds = GetAskGoodsBillIDFromAllotReceipt(e.DataEntitys);
                            if (askGoodsBillIds == null || (askGoodsBillIds != null && askGoodsBillIds.Count == 0)) return;
                            // Only requests with at least one entry row get into this dictionary,
                            // and the update step skips the others.
                            Dictionary<long, DynamicObjectCollection> dicAskGoodsEntry = GetAskGoodBill(askGoodsBillIds);
                            UpdateAskGoodsBillStatusFromAllotReceipt(askGoodsBillIds, dicAskGoodsEntry);
                        }
                    }
                    else
                    {
                       
                        // Unaudit path: unlike the audit path, the form id is compared here
                        // without ToUpper.
                        if (firstEntity["FFormId"].ToString() == "SAL_OUTSTOCK")
                        {
                            // The ids are taken from the bills being unaudited, so every request
                            // they link to is reset and re-evaluated.
                            askGoodsBillIds = GetAskGoodsBillIDFromOutStock(e.DataEntitys);
                            if (askGoodsBillIds == null || (askGoodsBillIds != null && askGoodsBillIds.Count == 0)) return;
                            // Unapproving an outbound delivery sets every linked request back to
                            // "A", then recalculates it from the approved outbound deliveries that
                            // still point to the same request.
                            UpdateAskGoodsBillStatusFromOutStockUnAudit(askGoodsBillIds);
                            UpdateAskGoodsBillStatusFromOutStock(askGoodsBillIds, GetAskGoodBill(askGoodsBillIds));
                        }
                        else if (firstEntity["FFormId"].ToString() == "DE_SCMS_ALLOTRECEIPT")
                        {
                            // Receipt unaudit: the request ids are found through the receipts'
                            // outbound sources and re-evaluated with the outbound-quantity
                            // calculation. They can therefore land on B or C, and a request with
                            // no approved outbound lines keeps its current status.
                            askGoodsBillIds = GetAskGoodsBillIDFromAllotReceipt(e.DataEntitys);
                            if (askGoodsBillIds == null || (askGoodsBillIds != null && askGoodsBillIds.Count == 0)) return;
                            Dictionary<long, DynamicObjectCollection> dicAskGoodsEntry = GetAskGoodBill(askGoodsBillIds);
                            UpdateAskGoodsBillStatusFromOutStock(askGoodsBillIds, dicAskGoodsEntry);
                        }
                        

                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure from the steps above is rethrown as KDExceptionValidate. Only the
                // original exception's message text is carried over.
                throw new KDExceptionValidate("EndOperationTransaction", "更新门店要货申请单要货状态错误：", ex.Message);
            }

        }
        #endregion

        /// <summary>
        /// 获取出库单对应的要货申请单ID
        /// </summary>
        /// <param name="objEntity">出库单实体</param>
        /// <returns></returns>
        private HashSet<long> GetAskGoodsBillIDFromOutStock(DynamicObject[] objEntity)         
        {
            // Walks every outbound bill, each SAL_OUTSTOCKENTRY row and each FEntity_Link link,
            // and the row's SrcType decides how a link is resolved. Rows with any other source
            // type add nothing. The set removes duplicates, so two rows that both link SBillId 10
            // give {10}.
            HashSet<long> askGoodsBillIds = new HashSet<long>();

            foreach (var entity in objEntity)
            {
                var goodsEntity = entity["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                foreach (var item in goodsEntity)
                {
                    string srcType = item["SrcType"].ToString();
                    var source = item["FEntity_Link"] as DynamicObjectCollection;
                    foreach (var link in source)
                    {
                        long sid = Convert.ToInt64(link["SBillId"]);
                        // For a request source, the link's SBillId is already the request's FID.
                        if (srcType == "DE_SCMS_ApplyGools")
                        {
                            if (!askGoodsBillIds.Contains(sid)) askGoodsBillIds.Add(sid);
                        }
                        else if (srcType == "DE_SCMH_ApplyGoodsSum")
                        {
                             // For summary sources, the link's entry id is used to find the
                             // request through the summary's link table. Every matching row is
                             // used, so one summary entry can yield several request ids.
                             long supid = Convert.ToInt64(link["SId"]);
                            // Only summary link rows whose source table is the request entry table
                            // are read, so the FSBillId values returned are request FIDs.
                            string summaryLinkSql = string.Format("select FSBillId from T_SCMH_APPLYGOOLSSUMENTRY_LK where FSTABLENAME='T_SCMS_ApplyGoolsEntry' and FEntryID={0}", supid);
                            DynamicObjectCollection summaryLinkRows = DBUtils.ExecuteDynamicObject(this.Context, summaryLinkSql);
                            if (summaryLinkRows != null && summaryLinkRows.Count>0)
                            {
                                foreach (DynamicObject summaryLinkRow in summaryLinkRows)
                                {
                                    if (!askGoodsBillIds.Contains(Convert.ToInt64(summaryLinkRow["FSBillId"])))
                                    {
                                        askGoodsBillIds.Add(Convert.ToInt64(summaryLinkRow["FSBillId"]));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return askGoodsBillIds;
        }

        /// <summary>
        /// 获取要货申请单信息
        /// </summary>
        /// <param name="askGoodsBillIds">要货申请单ID</param>
        /// <returns></returns>
        private Dictionary<long, DynamicObjectCollection> GetAskGoodBill(HashSet<long> askGoodsBillIds)
        {
            // Runs one query per request id. Ids that have no entry rows are left out of the
            // dictionary. For example, ids {10, 11} where 11 has no rows give a map with key 10
            // only.
            Dictionary<long, DynamicObjectCollection> dicAskGoodsEntry = new Dictionary<long, DynamicObjectCollection>();

            foreach (long id in askGoodsBillIds)
            {
                string sql = string.Format(@"select * from T_SCMS_ApplyGoolsEntry where FID={0}", id);
                DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                if (dTable != null && dTable.Count>0) dicAskGoodsEntry.Add(id, dTable);
            }
            return dicAskGoodsEntry;
        }

        /// <summary>
        /// 获取要货申请单对应的出库单行ID
        /// </summary>
        /// <param name="billId">要货申请单ID</param>
        /// <returns></returns>
        private HashSet<long> GetOutStockEntryID(long billId)
        {
            // Gathers every outbound entry linked to request billId along two paths: a direct link
            // from the request's entries, and a link through summary entries built from the
            // request. Entries are taken whatever their bill's status, and callers filter them
            // afterwards when they need to.
            HashSet<long> outStockEntryIds = new HashSet<long>();

            // Direct path: outbound entries whose link row points back to this request.
            string sql = string.Format(@"select FEntryID from T_SAL_OUTSTOCKENTRY_LK where FSTABLENAME='T_SCMS_ApplyGoolsEntry'
                                              and FSBillId={0}", billId);
            DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dTable != null && dTable.Count > 0) { 
                foreach(DynamicObject item in dTable)
                {
                    if (!outStockEntryIds.Contains(Convert.ToInt64(item["FEntryID"]))) outStockEntryIds.Add(Convert.ToInt64(item["FEntryID"]));
                }
            }
            // Summary path, first step: the summary entries whose link rows were sourced from this
            // request's entries.
            sql = string.Format(@"select FEntryID from T_SCMH_ApplyGoolsSumEntry_LK where FSTABLENAME='T_SCMS_ApplyGoolsEntry'
                                              and FSBillId={0}", billId);
            dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if(dTable != null && dTable.Count > 0)
            {
                HashSet<long> calMorderEntys = new HashSet<long>();
                foreach (DynamicObject item in dTable)
                {
                    if (!calMorderEntys.Contains(Convert.ToInt64(item["FEntryID"]))) calMorderEntys.Add(Convert.ToInt64(item["FEntryID"]));
                }
                if (calMorderEntys.Count > 0)
                {
                    // The summary entry ids become an in list. For example, entries 5 and 7 give
                    // "5,7", and the set guarantees the list is never empty here.
                    string sIDs = string.Join(",", calMorderEntys.ToArray());
                    // Summary path, second step: outbound entries whose link row source is one of
                    // those summary entries, joined into the same result set.
                    sql = string.Format(@"select FEntryID from T_SAL_OUTSTOCKENTRY_LK where FSTABLENAME='T_SCMH_ApplyGoolsSumEntry'
                                              and FSID in ({0})", sIDs);
                    dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    if (dTable != null && dTable.Count > 0)
                    {
                        foreach (DynamicObject item in dTable)
                        {
                            if (!outStockEntryIds.Contains(Convert.ToInt64(item["FEntryID"]))) outStockEntryIds.Add(Convert.ToInt64(item["FEntryID"]));
                        }
                    }
                }
            }

            return outStockEntryIds;
        }

        /// <summary>
        /// 更新要货申请单订货状态2
        /// </summary>
        /// <param name="askGoodsBillIds">要货申请单ID</param>
        /// <param name="askGoodsBill">要货申请单信息</param>
        private void UpdateAskGoodsBillStatusFromOutStock(HashSet<long> askGoodsBillIds,
            Dictionary<long, DynamicObjectCollection> askGoodsBill)
        {
            // A request goes into portionConform (status B) when some material falls short, or
            // into allConform (status C) when every entry row is covered. A request goes into at
            // most one of the two sets, and one that fits neither keeps its current status.
            HashSet<long> allConform = new HashSet<long>();
            HashSet<long> portionConform = new HashSet<long>();
            foreach (long billid in askGoodsBillIds)
            { 
                 //获取出库单对应要货申请单的行ID
                HashSet<long> outstockEntryIds = GetApprovedOutStockEntryID(GetOutStockEntryID(billid));
                // A request with no approved outbound lines is skipped. Its status stays as it was, and
                // this also avoids an empty "in ()" list.
                if (outstockEntryIds == null || (outstockEntryIds != null && outstockEntryIds.Count == 0)) continue;
            // The same id list limits both the stock-organization lookup and the quantity sum to
            // this request's approved outbound lines.
            string sIDs = string.Join(",", outstockEntryIds.ToArray());
            if (askGoodsBill.ContainsKey(billid))
            {
                DynamicObjectCollection dt = null;
                 if (askGoodsBill.TryGetValue(billid, out dt))
                {
                    bool blnE = true;
                    // The rows are checked in order, and the first row that is not covered ends
                    // the check for this request.
                    foreach (DynamicObject row in dt)
                    {
                        string materialID = row["FMaterialID"].ToString();
                        // The request's material is turned into the material ids used by the stock
                        // organizations of these outbound lines, so a line booked under another
                        // organization's copy of the material still counts.
                        string sRealMaterialID = GetMaterialID("SAL_OUTSTOCK", materialID, sIDs);
                        // An empty mapping stops the check without marking the request partial, so
                        // it joins neither set.
                        if (sRealMaterialID == string.Empty) { blnE = false; break; }
                        decimal applyBaseQty = Convert.ToDecimal(row["FApplyBaseQty"]);

                        // Sums the base-unit quantity over all these outbound lines for the mapped
                        // materials. A material that appears on several request rows is compared
                        // against the same total each time.
                        string sql = string.Format(@"select sum(FBASEUNITQTY) FQty from T_SAL_OUTSTOCKENTRY where FEntryID in ({0}) and FMaterialID in ({1}) ",
                                                                                                               sIDs, sRealMaterialID);
                        DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        // A row fails when no sum row comes back or when the sum is below the
                        // requested base quantity. For example, requested 10 and summed 6 fails as
                        // partial, while a sum of 10 or 12 passes.
                        if (dTable == null || (dTable != null && dTable.Count == 0) || (dTable != null && dTable.Count > 0 && Convert.ToDecimal(dTable[0]["FQty"] )< applyBaseQty))
                        {
                            blnE = false;
                            // Only a real shortfall against a returned sum marks the request
                            // partial; a missing result leaves it out of both sets.
                            if (dTable != null && dTable.Count > 0 && Convert.ToDecimal(dTable[0]["FQty"]) < applyBaseQty) portionConform.Add(billid);
                            break;
                        }
                    }

                    // Every row reached the applied quantity, so the request is fully covered.
                    if (blnE) allConform.Add(billid);
                }
            }
           }
          

            // The partial and full updates are collected into one list and run together in a
            // single ExecuteBatch call.
            List<SqlObject> dynSQLs = new List<SqlObject>();
            if (portionConform.Count > 0)
            {
                string arrIds = string.Join(",", portionConform.ToArray());
                string sqlp = String.Format(@"update T_SCMS_ApplyGools set FGoodsStatus='B' where FID in ({0})", arrIds);

                SqlObject dynSQLp = new SqlObject(sqlp, new List<SqlParam>());
                dynSQLs.Add(dynSQLp);
            }
 
            if (allConform.Count > 0)
            {
                string arrIdSt = string.Join(",", allConform.ToArray());
                string sqlste = String.Format(@"update T_SCMS_ApplyGools set FGoodsStatus='C' where FID in ({0})", arrIdSt);

                SqlObject dynSQLst = new SqlObject(sqlste, new List<SqlParam>());
                dynSQLs.Add(dynSQLst);
            }
            

            // When both sets are empty, no statement is sent.
            if(dynSQLs.Count>0) DBUtils.ExecuteBatch(this.Context, dynSQLs);
        }

 

        /// <summary>
        /// Keeps only the entry ids whose outbound bill header has FDOCUMENTSTATUS "C". Empty input
        /// returns an empty set without a query, which avoids an empty in list.
        /// </summary>
        private HashSet<long> GetApprovedOutStockEntryID(HashSet<long> entryIds)
        {
            HashSet<long> approvedIds = new HashSet<long>();
            if (entryIds == null || entryIds.Count == 0) return approvedIds;
            string sql = string.Format(@"select a.FEntryID from T_SAL_OUTSTOCKENTRY a inner join T_SAL_OUTSTOCK b on a.FID=b.FID where a.FEntryID in ({0}) and b.FDOCUMENTSTATUS='C'", string.Join(",", entryIds.ToArray()));
            DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dTable != null)
            {
                foreach (DynamicObject item in dTable) approvedIds.Add(Convert.ToInt64(item["FEntryID"]));
            }
            return approvedIds;
        }

        /// <summary>
        /// 获取门店收货单对应的要货申请单ID
        /// </summary>
        /// <param name="objEntity">收货单实体</param>
        /// <returns></returns>
        private HashSet<long> GetAskGoodsBillIDFromAllotReceipt(DynamicObject[] objEntity)
        {
            // Walks each receipt, each InStockEntry row and each FEntity_Link link. Only rows
            // whose SRCBillTypeId is SAL_OUTSTOCK are followed, and for those the link's SId is
            // the outbound entry id.
            HashSet<long> askGoodsBillIds = new HashSet<long>();

            foreach (var entity in objEntity)
            {
                var goodsEntity = entity["InStockEntry"] as DynamicObjectCollection;
                foreach (var item in goodsEntity)
                {
                    string srcType = item["SRCBillTypeId"].ToString();
                    var source = item["FEntity_Link"] as DynamicObjectCollection;
                    foreach (var link in source)
                    {
                        long sid = Convert.ToInt64(link["SBillId"]);
                        long supid = Convert.ToInt64(link["SId"]);

                        if (srcType == "SAL_OUTSTOCK")
                        {
                            // Direct path: the outbound entry's link to a request entry. Only the
                            // first returned row's FSBillId is used.
                            string sql = string.Format(@"select FSBillId from T_SAL_OUTSTOCKENTRY_LK where FSTABLENAME='T_SCMS_ApplyGoolsEntry'
                                              and FEntryID={0}", supid);
                            DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                            if (dTable != null && dTable.Count>0)
                            {
                                if (!askGoodsBillIds.Contains(Convert.ToInt64(dTable[0]["FSBillId"])))
                                {
                                    askGoodsBillIds.Add(Convert.ToInt64(dTable[0]["FSBillId"]));
                                }
                            }
                            // Built fresh for each link, and it holds at most one summary entry id
                            // because only the first row of the next query is read.
                            HashSet<long> calMorderEntys = new HashSet<long>();
                            // Summary path: the summary entry that this outbound entry was sourced
                            // from.
                            sql = string.Format(@"select FSId from T_SAL_OUTSTOCKENTRY_LK where FSTABLENAME='T_SCMH_ApplyGoolsSumEntry'
                                              and FEntryID={0}", supid);
                             dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                            if(dTable != null && dTable.Count>0)
                            {
                                if (!calMorderEntys.Contains(Convert.ToInt64(dTable[0]["FSId"]))) calMorderEntys.Add(Convert.ToInt64(dTable[0]["FSId"]));
                            }
                            if (calMorderEntys.Count > 0)
                            {
                                string sIDs = string.Join(",", calMorderEntys.ToArray());
                                // Every request the summary entry was built from is taken, so a
                                // receipt link can add several request ids through the summary path.
                                sql = string.Format(@"select FSBillId from T_SCMH_ApplyGoolsSumEntry_LK where FSTABLENAME='T_SCMS_ApplyGoolsEntry'
                                              and FEntryID in ({0})", sIDs);
                                dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                                if (dTable != null && dTable.Count>0)
                                {
                                    foreach (DynamicObject summaryLinkRow in dTable)
                                    {
                                        if (!askGoodsBillIds.Contains(Convert.ToInt64(summaryLinkRow["FSBillId"]))) askGoodsBillIds.Add(Convert.ToInt64(summaryLinkRow["FSBillId"]));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return askGoodsBillIds;
        }

        /// <summary>
        /// 获取要货申请单对应的门店收货单行ID
        /// </summary>
        /// <param name="billId">要货申请单ID</param>
        /// <returns></returns>
        private HashSet<long> GetAllotReceiptEntryID(long billId)
        {
            // Chains request, then outbound entries of any status, then the receipt entries whose
            // link source is one of those outbound entries. With no outbound entries, the result
            // is an empty set and no receipt query runs.
            HashSet<long> allotReceiptEntryIds = new HashSet<long>();
            HashSet<long> outstockEntryIds = GetOutStockEntryID(billId);

            if (outstockEntryIds != null && outstockEntryIds.Count > 0)
            {
                string sIDs = string.Join(",", outstockEntryIds.ToArray());
                // The receipt link rows are matched on the outbound entry table name and on FSID,
                // which holds the outbound entry id.
                string sql = string.Format(@"select FEntryID from T_SCMS_ALLOTRECEIPTENTRY_LK where FSTABLENAME='T_SAL_OUTSTOCKENTRY'
                                              and FSID in ({0})", sIDs);
                DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                if (dTable != null && dTable.Count>0)
                {
                    foreach (DynamicObject item in dTable)
                    {
                        if (!allotReceiptEntryIds.Contains(Convert.ToInt64(item["FEntryID"]))) allotReceiptEntryIds.Add(Convert.ToInt64(item["FEntryID"]));
                    }
                }
            }
            return allotReceiptEntryIds;
        }



        /// <summary>
        /// 更新要货申请单订货状态2
        /// </summary>
        /// <param name="askGoodsBillIds">要货申请单ID</param>
        /// <param name="askGoodsBill">要货申请单信息</param>
        private void UpdateAskGoodsBillStatusFromAllotReceipt(HashSet<long> askGoodsBillIds,
            Dictionary<long, DynamicObjectCollection> askGoodsBill)
        {
            // Follows the same coverage check as the outbound version, but uses receipt lines and
            // receipt quantities. Partial requests are set to D and fully covered ones to E.
            HashSet<long> allConform = new HashSet<long>();
            HashSet<long> portionConform = new HashSet<long>();

            foreach (long billid in askGoodsBillIds)
            {
                HashSet<long> outstockEntryIds = GetAllotReceiptEntryID(billid);
                // A request with no linked receipt lines is skipped and keeps its status, which
                // also keeps an empty in list out of the SQL.
                if (outstockEntryIds == null || (outstockEntryIds != null && outstockEntryIds.Count == 0)) continue;
                string sIDs = string.Join(",", outstockEntryIds.ToArray());
                if (askGoodsBill.ContainsKey(billid))
                {
                    DynamicObjectCollection dt = null;
                    if (askGoodsBill.TryGetValue(billid, out dt))
                    {
                        bool blnE = true;
                        foreach (DynamicObject row in dt)
                        {
                            string materialID = row["FMaterialID"].ToString();
                            // The stock organizations here come from the receipt headers, so the
                            // material is mapped to the receiving organizations' copies of it.
                            string sRealMaterialID=GetMaterialID("DE_SCMS_ALLOTRECEIPT", materialID, sIDs);
                            if (sRealMaterialID == string.Empty) { blnE = false; break; }
                            decimal applyBaseQty = Convert.ToDecimal(row["FApplyBaseQty"]);

                            // Sums the receipt base-unit quantity for the mapped materials across
                            // all of this request's receipt lines.
                            string sql = string.Format(@"select sum(FBaseUnitQty) FQty from T_SCMS_ALLOTRECEIPTENTRY where FEntryID in ({0}) and FMaterialID in ({1}) ",
                                                                                                                   sIDs, sRealMaterialID);
                            DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                            // The rule matches the outbound version. For example, requested 8 and
                            // received 5 fails as partial D, and received 8 passes.
                            if (dTable == null || (dTable != null && dTable.Count == 0) || (dTable != null && dTable.Count > 0 && Convert.ToDecimal(dTable[0]["FQty"]) < applyBaseQty))
                            {
                                blnE = false;
                                if(dTable != null && dTable.Count > 0 && Convert.ToDecimal(dTable[0]["FQty"]) < applyBaseQty) portionConform.Add(billid);
                                break;
                            }
                        }

                        if (blnE) allConform.Add(billid);
                    }
                }
            }

            // Both status updates go out together in one batch, and nothing is sent when both sets
            // are empty.
            List<SqlObject> dynSQLs = new List<SqlObject>();
            if (portionConform.Count > 0)
            {
                string arrIds = string.Join(",", portionConform.ToArray());
                string sqlp = String.Format(@"update T_SCMS_ApplyGools set FGoodsStatus='D' where FID in ({0})", arrIds);

                SqlObject dynSQLp = new SqlObject(sqlp, new List<SqlParam>());
                dynSQLs.Add(dynSQLp);
            }

            if (allConform.Count > 0)
            {
                string arrIdSt = string.Join(",", allConform.ToArray());
                string sqlste = String.Format(@"update T_SCMS_ApplyGools set FGoodsStatus='E' where FID in ({0})", arrIdSt);

                SqlObject dynSQLst = new SqlObject(sqlste, new List<SqlParam>());
                dynSQLs.Add(dynSQLst);
            }

            if (dynSQLs.Count > 0) DBUtils.ExecuteBatch(this.Context, dynSQLs);
        }



        /// <summary>
        /// 更新要货申请单订货状态A，未订货(反审核出库单)
        /// </summary>
        /// <param name="askGoodsBillIds">要货申请单ID</param>
        private void UpdateAskGoodsBillStatusFromOutStockUnAudit(HashSet<long> askGoodsBillIds)
        {
            // The caller returns early on an empty set, so the in list always has at least one id.
            // The reset runs at once, before the recalculation that follows it.
            string arrIds = string.Join(",", askGoodsBillIds.ToArray());
            string sql = String.Format(@"update T_SCMS_ApplyGools set FGoodsStatus='A' where FID in ({0})", arrIds);
            DBUtils.Execute(this.Context, sql);
        }

        /// <summary>
        /// 获取单据物料内码
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="materialID"></param>
        /// <param name="entryIds"></param>
        /// <returns></returns>
        private string GetMaterialID(string formId,string materialID, string entryIds)
        {
            // Returns a comma-separated list of material ids that share the given material's
            // master id and belong to the stock organizations of the given lines. For example,
            // material 100 with master 90 and organizations 1 and 2, where the copies are 100 and
            // 205, gives "100,205".
            string sMaterialIDs = string.Empty;
            HashSet<long> materialIDs = new HashSet<long>();
            HashSet<long> stockOrgIDs = new HashSet<long>();
            string sql = string.Empty;
            // formId chooses whether the stock organizations are read from outbound headers or
            // from receipt headers, and group by returns each organization once.
            if (formId.ToUpper() == "SAL_OUTSTOCK")
            {
                sql = string.Format(@"select b.FStockOrgId from T_SAL_OUTSTOCKENTRY a inner join T_SAL_OUTSTOCK b on a.FID=b.FID where a.FEntryID in ({0}) group by b.FStockOrgId", entryIds);
            }
            else if (formId.ToUpper() == "DE_SCMS_ALLOTRECEIPT")
            {
                sql = string.Format(@"select b.FStockOrgId from T_SCMS_ALLOTRECEIPTENTRY a inner join T_SCMS_ALLOTRECEIPT b on a.FID=b.FID where a.FEntryID in ({0}) group by b.FStockOrgId", entryIds);            
            }

            DynamicObjectCollection dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dTable != null && dTable.Count > 0)
            {
                foreach (DynamicObject item in dTable)
                {
                    if (!stockOrgIDs.Contains(Convert.ToInt64(item["FStockOrgId"]))) { stockOrgIDs.Add(Convert.ToInt64(item["FStockOrgId"])); } 
                }
            }

            // With no organization found, the original material id is returned as it is, so the
            // quantity sum still filters by the request's own material.
            if (stockOrgIDs != null && stockOrgIDs.Count > 0)
            {
                string sStockOrgIDs = string.Join(",", stockOrgIDs.ToArray());
                // If the material row is missing, MasterID stays 0 and the next query searches for
                // master 0.
                long MasterID = 0;
                sql = string.Format(@"select FMASTERID from T_BD_Material where FMaterialID = {0}",materialID);
                dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                if (dTable != null && dTable.Count > 0)
                {
                    MasterID = Convert.ToInt64(dTable[0]["FMASTERID"]);
                }
                // Each organization keeps its own material row under the same master, so this
                // query collects one copy per organization that has one.
                sql = string.Format(@"select FMaterialID from T_BD_Material where FMASTERID = {0} and FUSEORGID in ({1}) ",MasterID, sStockOrgIDs);
                dTable = DBUtils.ExecuteDynamicObject(this.Context, sql);
                if (dTable != null && dTable.Count > 0)
                {
                    foreach (DynamicObject item in dTable)
                    {
                        if (!materialIDs.Contains(Convert.ToInt64(item["FMaterialID"]))) { materialIDs.Add(Convert.ToInt64(item["FMaterialID"])); } 
                    }
                    
                }

                // When no copy exists in those organizations, an empty string is returned, and
                // callers treat that as not fully covered.
                if (materialIDs != null && materialIDs.Count > 0)
                {
                    sMaterialIDs = string.Join(",", materialIDs.ToArray());
                }
            }
            else
            {
                return materialID;
            }
            return sMaterialIDs;
        }

    }
}
