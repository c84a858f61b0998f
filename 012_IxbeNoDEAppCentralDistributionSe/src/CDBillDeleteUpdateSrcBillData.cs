/*
 * At the end of the operation's transaction, this traces the processed bills back to the
 * SAL_OUTSTOCK bills they were pushed from. It then follows link tables to distribution exception
 * notices and resets each notice's handling status. EndOperationTransaction chains three steps:
 * GetOutStockBillIds, then GetDistUnusualNoticeIds, then UpdateDistUnusualNoticeHandleStatus. Each
 * step feeds the next, and a null or empty result ends the chain, so no SQL runs with an empty IN
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.Core.MFG;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("异常处理时配送出库单下推的配送退货单/配送补货单删除时更新配送异常通知单状态删除操作服务插件——delete")]
    public class CDBillDeleteUpdateSrcBillData : AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if (e.DataEntitys == null || e.DataEntitys.Count() == 0)
            {
                return;
            }
            //删除单据上下游，对应的异常通知单异常处理状态
            //现有情况，删除配送退货单，上游是配送出库单
            //删除配送补货单，上游是配送出库单
            //查询配送出库单
            HashSet<long> setOutStockIds = GetOutStockBillIds(e.DataEntitys);
            // Stop when no entry links back to a SAL_OUTSTOCK bill, because the ID set is joined
            // straight into an IN clause.
            if (setOutStockIds == null || setOutStockIds.Count == 0)
            {
                return;
            }
            //查询通知单
            HashSet<long> setNoticeIds = GetDistUnusualNoticeIds(setOutStockIds);
            // GetDistUnusualNoticeIds returns null when its first lookup finds nothing and an
            // empty set when no notice matches; both cases end here.
            if (setNoticeIds == null || setNoticeIds.Count == 0)
            {
                return;
            }
            //更新通知单的异常处理状态为未处理
            UpdateDistUnusualNoticeHandleStatus(setNoticeIds);
        }
        //查询配送出库单的单据内码
        private HashSet<long> GetOutStockBillIds(DynamicObject[] objEntity)
        {
            // Bills whose FFormId is SAL_OUTSTOCK are read through SAL_OUTSTOCKENTRY, with the
            // source type in SrcType. Every other form is read through SAL_RETURNSTOCKENTRY, with
            // the source type in SrcBillTypeID. For example, a return bill with two entries both
            // linked to bill 1001 yields {1001}.
            HashSet<long> setOutStockIds = new HashSet<long>();
            DynamicObjectCollection dycEntry = null;
            string formid = string.Empty;
            foreach (var dyo in objEntity)
            {
                // The bill's own form id is upper-cased before comparing, while the source type
                // checked below must match exactly.
                if (dyo["FFormId"].ToString().ToUpper() == "SAL_OUTSTOCK")
                {
                    dycEntry = dyo["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                }
                else
                {
                    dycEntry = dyo["SAL_RETURNSTOCKENTRY"] as DynamicObjectCollection;
                }
                foreach (var dycEntryOne in dycEntry)
                {
                    if (dyo["FFormId"].ToString().ToUpper() == "SAL_OUTSTOCK")
                    {
                        formid = dycEntryOne["SrcType"].ToString();
                    }
                    else
                    {
                        formid = dycEntryOne["SrcBillTypeID"].ToString();
                    }
                    DynamicObjectCollection entryLink = dycEntryOne["FEntity_Link"] as DynamicObjectCollection;
                    foreach (var entryrow in entryLink)
                    {
                        long sbillid = Convert.ToInt64(entryrow["SBillId"]);
                        // Link rows count only when the entry's source type is SAL_OUTSTOCK, so
                        // entries sourced from other bill types add nothing.
                        if (formid == "SAL_OUTSTOCK" && !setOutStockIds.Contains(sbillid))
                        {
                            setOutStockIds.Add(sbillid);
                        }
                    }
                }
            }
            return setOutStockIds;
        }
        //查询配送异常通知单
        private HashSet<long> GetDistUnusualNoticeIds(HashSet<long> outStockIds)
        {
            // Two hops are made. First, rows in T_SCMS_ALLOTRECEIPTENTRY_LK with source table
            // T_SAL_OUTSTOCKENTRY and a source bill in the given set give entry IDs. Second,
            // notice link rows with source table T_SCMS_ALLOTRECEIPTENTRY and FSId among those IDs
            // are joined to T_SCMS_DistUnusualNoticeEntry to give notice header FIDs.
            HashSet<long> noticebillids = new HashSet<long>();
            HashSet<long> outstockentryids = new HashSet<long>();
            string outStockIdsstr = string.Join(",", outStockIds.ToArray());
            //先获取配送出库单的分录内码
            string sql = string.Format(@"select distinct FEntryID from T_SCMS_ALLOTRECEIPTENTRY_LK " +
                "where FSTABLENAME='T_SAL_OUTSTOCKENTRY' " +
                "and FSBillId in ({0})", outStockIdsstr);
            DynamicObjectCollection dycEntryId = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dycEntryId != null && dycEntryId.Count > 0)
            {
                foreach (var row in dycEntryId)
                {
                    outstockentryids.Add(Convert.ToInt64(row["FEntryID"]));
                }
            }
            // Returning null here keeps the second query from running with an empty IN list.
            if (outstockentryids.Count == 0)
            {
                return null;
            }
            string outStockentryIdsstr = string.Join(",", outstockentryids.ToArray());
            sql = string.Format(@"select distinct b.FID from T_SCMS_CNUNoticeEntry_LK a inner join T_SCMS_DistUnusualNoticeEntry b on a.FEntryID=b.FEntryID 
            where a.FSTABLENAME='T_SCMS_ALLOTRECEIPTENTRY' and a.FSId in ({0})", outStockentryIdsstr);
            DynamicObjectCollection dycEntry = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (dycEntry != null && dycEntry.Count > 0)
            {
                foreach (var row in dycEntry)
                {
                    noticebillids.Add(Convert.ToInt64(row["FID"]));
                }
            }
            return noticebillids;
        }
        //更新异常通知单的异常处理状态
        private void UpdateDistUnusualNoticeHandleStatus(HashSet<long> noticeBillIds)
        {
            string noticeBillIdsstr = string.Join(",", noticeBillIds.ToArray());
            // IDs are comma-joined into the statement, so {7, 9} gives FID in (7,9).
            string sql = string.Format(@"update T_SCMS_DistUnusualNotice set FHandleStatus='A' where FID in ({0})",
                noticeBillIdsstr);
            DBUtils.Execute(this.Context, sql);
        }
    }
}
