/*
 * Builds settlement-list records on the IOS_SettleTranLst form for stock transfers between owners.
 * The data come from approved, uncancelled transfer-out and transfer-in entries that fall in one
 * accounting system, accounting org, settlement-org list and date range given by
 * CreateBalanceParams. CreateBalanceList runs an out pass when IsCreatOut is set and then an in
 * pass when IsCreatIn is set. Each pass reads entries through SQL, sorts them by settlement
 * relation, owner accounting org and direction, builds one header-plus-one-detail object per entry
 * in CreatSettleTran, saves them, and flags the source entries through UpdateIsCreate. The in pass
 * receives the objects the out pass just built, so each in-side list can be linked to its out-side
 * counterpart through SettleTranId. Entries with no settlement relation, or with no out-side list
 * to link to, come back as failed results rather than being saved.
 */
namespace IxbeNo.DE.App.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using IxbeNo.DE.Contracts;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Core.Metadata;
    using System.Text;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS;
    using IxbeNo.Core.SCM.IOS;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Resource;
    using System.Data;

    /// <summary>
    /// 生成结算清单插件
    /// </summary>
    /// <remarks>
    /// 当事业部下的货主间发生调拨的时候，需要生成结算清单
    /// 其中，上级货主发生调拨的时候，在集团下点击“按结算关系生成”，生成“调拔”的结算清单
    /// 下级货主发生调拨的时候，也在集团点击“按结算关系生成”，生成“调拔”或者用户自定义的“内部调拔”的结算清单
    /// 为保证系统正常使用，在集团额外增加一个按事业部规则生成的按钮，供该事业部使用
    /// </remarks>
    public class BalanceListService : IBalanceListService
    {
        /// <summary>
        /// 获取账簿的核算组织ID集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public List<long> GetAcctOrgIds(Context ctx)
        {
            List<long> result = new List<long>();
            // Returns each distinct FMAINORGID found in the accounting-system entry table, one per
            // org, from any accounting system and any entry type; an empty table gives an empty
            // list.
            string sql = "select DISTINCT FMAINORGID from T_ORG_ACCTSYSENTRY;";
            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (var item in data)
            {
                result.Add(Convert.ToInt64(item["FMAINORGID"]));
            }
            return result;
        }

        /// <summary>
        /// 获取上下级账簿的ID集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AcctOrgId"></param>
        /// <returns></returns>
        public List<long> GetAcctSysIds(Context ctx,List<long> AcctOrgId)
        {
            List<long> result = new List<long>();
            // The ids are joined with commas into an IN list. Only audited systems (status 'C')
            // and entries with FACOUNTTYPE 1 count. A system id can appear more than once when
            // several of the given orgs have matching entries in it, because the join yields one
            // row per matching entry.
            string sql = string.Format(
@"SELECT T1.FACCTSYSTEMID FROM T_ORG_ACCOUNTSYSTEM T1 INNER JOIN T_ORG_ACCTSYSENTRY T2
                                            ON T1.FACCTSYSTEMID = T2.FACCTSYSTEMID
                                            WHERE T2.FMAINORGID IN ({0}) AND  T1.FDOCUMENTSTATUS = 'C' AND T2.FACOUNTTYPE = 1 ", string.Join(",", AcctOrgId));
            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (var item in data)
            {
                result.Add(Convert.ToInt64(item["FACCTSYSTEMID"]));
            }
            return result;
        }


        /// <summary>
        /// 获取根据核算组织获取对应的结算组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctOrgId"></param>
        /// <param name="acctSysId"></param>
        /// <returns></returns>
        public List<long> GetSettleOrg(Context ctx, long acctOrgId,long acctSysId)
        {
            List<long> result = new List<long>();
            // Returns the sub-org ids in the detail rows under the entry where acctOrgId is the
            // main org of acctSysId. The other selected columns are not read; no match gives an
            // empty list.
            string sql = string.Format(
@"select t2.fsuborgid,t1.fmainorgid,t1.facctsystemid from T_ORG_ACCTSYSENTRY t1 
                                            inner join T_ORG_ACCTSYSDETAIL t2 on t1.fentryid = t2.fentryid 
                                            where t1.fmainorgid = {0} and t1.facctsystemid = {1}", acctOrgId,acctSysId);
            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (var item in data)
            {
                result.Add(Convert.ToInt64(item["fsuborgid"]));
            }
            return result;
        }

        /// <summary>
        /// 检测账簿组织是否为核算组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        /// <remarks>
        /// 检查 T_ORG_ORGANIZATIONS 表
        /// </remarks> 
        public bool CheckIsAcctOrg(Context ctx)
        {
            // The org checked is the one the context is currently logged into, not one passed in.
            long orgId = ctx.CurrentOrganizationInfo.ID;
            string strSql = string.Format(@"SELECT FISACCOUNTORG FROM T_ORG_ORGANIZATIONS WHERE FORGID = {0}", orgId);
            using (IDataReader data = DBUtils.ExecuteReader(ctx, strSql))
            {
                // Only the first row decides the result: FISACCOUNTORG equal to 1 gives true, and
                // any other value gives false.
                while (data.Read())
                {
                    if (Convert.ToInt64(data[0]) == 1)
                        return true;
                    else
                        return false;
                }
                data.Close();
            }
            // Reached only when the org has no row in T_ORG_ORGANIZATIONS.
            return false;
        }

        /// <summary>
        /// 获取分步免费入库单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="settleIds"></param>
        /// <returns></returns>
        public List<long> GetStkIn(Context ctx, List<long> settleIds)
        {
            // Returns a new empty list whatever settleIds holds, and reads nothing from the
            // database.
            return new List<long>();
        }

        /// <summary>
        /// 生成结算清单入口
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public IOperationResult CreateBalanceList(Context ctx, CreateBalanceParams para)
        {
            /*
             * 1.获取当天时间
             * 2.定义入参
             *      2.1. 结算日期
             *      2.2. 账套
             *      2.3  核算组织
             *      2.4  分步式调入
             *      2.5  分步式调出
             *      2.6  结算组织
             * 3.获取货主
             *      3.1  需要调拨到发生的context下的结算组织下的货主
             * 4.根据日期，获取在时间段内满足条件的调出单
             * 5.根据时间段内对应的调拨出库单，生成结算清单
             */
            IOperationResult result = new OperationResult();
            // IsSuccess is set true here and this method never changes it. The outcome of each
            // list or each rejected entry is carried by the SuccessStatus of its own OperateResult
            // in OperateResult.
            result.IsSuccess = true;
            result.OperateResult = new OperateResultCollection();
            // Both services are resolved from the same context, so the save runs under the
            // caller's user and database.
            IMetaDataService iMetaData = Kingdee.BOS.Contracts.ServiceFactory.GetService<IMetaDataService>(ctx);
            ISaveService iSaveService = Kingdee.BOS.Contracts.ServiceFactory.GetService<ISaveService>(ctx);
            // The form metadata is loaded once. Its BusinessInfo supplies the dynamic object type
            // that CreatSettleTran instantiates and the business info that Save needs.
            FormMetadata settleForm = (FormMetadata)iMetaData.Load(ctx, "IOS_SettleTranLst", true);
            //记录搜索后生成的结算清单
            List<DynamicObject> creatObjects = new List<DynamicObject>();

            // Out pass. It has to run before the in pass, because creatObjects, filled here, is
            // passed on to SettleSTKIn as the set of out-side lists built in this call. When this
            // flag is off, that set is empty.
            if (para.IsCreatOut) //描述分步式调出
            {
                List<long> upDateIds = new List<long>();
                // The returned object holds the built lists in CreatObject and, in RejectObject,
                // the entries that have no settlement relation.
                BalanceLstObject creObj = SettleSTKOut(ctx, para, settleForm);
                creatObjects = creObj.CreatObject;
                IOperationResult saveRet = null;
                if (creatObjects.Count > 0)
                {
                    // The whole batch is saved in one call. The loop below assumes result i in
                    // OperateResult belongs to creatObjects[i], so the bill number becomes each
                    // result's Name for the messages.
                    saveRet = iSaveService.Save(ctx, settleForm.BusinessInfo, creatObjects.ToArray());
                    //为了提示界面获取信息，赋值名称为单据编号的值
                    foreach (var item in saveRet.OperateResult)
                    {
                        // IndexOf finds the result's position, which is then used to index
                        // creatObjects. This runs before any reject is appended, so only saved
                        // results are indexed here.
                        item.Name = creatObjects[saveRet.OperateResult.IndexOf(item)]["BillNo"].ToString();
                    }
                }
                else
                {
                    // With nothing to save, an empty failed result still gives the reject loop
                    // below a collection to append to.
                    saveRet = new OperationResult();
                    saveRet.IsSuccess = false;
                    saveRet.OperateResult = new OperateResultCollection();
                }

                // Each rejected entry becomes a failed result that names its transfer-out bill
                // number and row sequence.
                foreach (DynamicObject item in creObj.RejectObject)
                {
                    OperateResult operate = new OperateResult();
                    operate.SuccessStatus = false;
                    operate.Message = string.Format(ResManager.LoadKDString("分步式调出单{0}第{1}行分录没有维护结算关系",
                        "016002000000780", SubSystemType.INVENTORY), item["FBILLNO"], item["FSEQ"]);
                    saveRet.OperateResult.Add(operate);
                }

                //修改传入的调拨订单的生成结算清单状态
                //因为实际的单据中有3种结算方式没有生成结算清单，所以不能根据校验是否生成结算清单
                foreach (OperateResult item in saveRet.OperateResult)
                {
                    // Rejects were added with SuccessStatus false, so only saved lists reach
                    // creatObjects[IndexOf]. Their index still matches the order of the array
                    // given to Save. PKValue is the new list's FID, which UpdateIsCreate maps back
                    // to the source entry.
                    if (item.SuccessStatus)
                    {
                        upDateIds.Add(Convert.ToInt64(item.PKValue));
                        DynamicObject tmpObject = creatObjects[saveRet.OperateResult.IndexOf(item)];
                        // CreatSettleTran always adds exactly one detail row, so objs[0] is the
                        // row that holds the source transfer bill number quoted in the message.
                        DynamicObjectCollection objs = tmpObject["T_IOS_SETTLETRANLST_D"] as DynamicObjectCollection;
                        //其实理论上只会生成1条记录，所以此处没有为多条记录考虑
                        if (objs.Count > 0)
                        {
                            tmpObject = objs[0];
                        }
                        item.Message = string.Format(ResManager.LoadKDString("分步式调出单{0}生成结算清单编号{1}，请到结算清单列表查看!",
                            "016002000000781", SubSystemType.INVENTORY), tmpObject["SrcBillNo"], item.Name);
                    }
                    // Successes and rejects alike are copied into the caller's result in the order
                    // Save and the reject loop produced them.
                    result.OperateResult.Add(item);
                }

                // Flags the transfer-out entries behind the saved lists. Entries that were
                // rejected or failed to save keep their flag, so a later run picks them up again.
                if(upDateIds.Count > 0)
                {
                    //修改传入的调拨订单的生成结算清单状态
                    UpdateIsCreate(ctx, upDateIds, "T_STK_STKTRANSFEROUTENTRY");
                }
            }

            // In pass. It repeats the out pass's save, reject and flag steps, but for transfer-in
            // entries and with its own reject wording.
            if (para.IsCreatIn)//描述分步式调入
            {
                List<long> upDateIds = new List<long>();
                // creatObjects holds the out lists built above, or an empty list when the out pass
                // did not run. SettleSTKIn reads their SrcEntryId and Id to find the out list each
                // in-side list pairs with.
                BalanceLstObject creObj = SettleSTKIn(ctx, para, settleForm, creatObjects);
                creatObjects = creObj.CreatObject;
                IOperationResult saveRet = null;
                if (creatObjects.Count > 0)
                {
                    saveRet = iSaveService.Save(ctx, settleForm.BusinessInfo, creatObjects.ToArray());
                    //为了提示界面获取信息，赋值名称为单据编号的值
                    foreach (var item in saveRet.OperateResult)
                    {
                        item.Name = creatObjects[saveRet.OperateResult.IndexOf(item)]["BillNo"].ToString();
                    }
                }
                else
                {
                    saveRet = new OperationResult();
                    saveRet.IsSuccess = false;
                    saveRet.OperateResult = new OperateResultCollection();
                }

                foreach (DynamicObject item in creObj.RejectObject)
                {
                    OperateResult operate = new OperateResult();
                    operate.SuccessStatus = false;
                    // A TR_ID of 0 means the entry had no settlement relation. A nonzero TR_ID
                    // means the relation exists but no out-side list could be found for its source
                    // transfer-out entry; such entries are added in SettleSTKIn.
                    if (Convert.ToInt64(item["TR_ID"]) == 0) //结算关系未维护
                    {
                        operate.Message = string.Format(ResManager.LoadKDString("直接调拔分步式调入单{0}第{1}行分录没有维护结算关系！",
                            "016002000000782", SubSystemType.INVENTORY), item["FBILLNO"], item["FSEQ"]);
                    }
                    else
                    {
                        operate.Message = string.Format(ResManager.LoadKDString("直接调拔分步式调入单{0}对应的分步式调出单没有结算，请先结算！",
                            "016002000000783", SubSystemType.INVENTORY), item["FBILLNO"]);
                    }
                    saveRet.OperateResult.Add(operate);
                }

                //修改传入的调拨订单的生成结算清单状态
                //因为实际的单据中有3种结算方式没有生成结算清单，所以不能根据校验是否生成结算清单
                foreach (OperateResult item in saveRet.OperateResult)
                {
                    // As in the out pass, only saved lists index creatObjects; the message quotes
                    // the transfer-in bill number from the single detail row.
                    if (item.SuccessStatus)
                    {
                        upDateIds.Add(Convert.ToInt64(item.PKValue));
                        DynamicObject tmpObject = creatObjects[saveRet.OperateResult.IndexOf(item)];
                        DynamicObjectCollection objs = tmpObject["T_IOS_SETTLETRANLST_D"] as DynamicObjectCollection;
                        //其实理论上只会生成1条记录，所以此处没有为多条记录考虑
                        if (objs.Count >  0)
                        {
                            tmpObject = objs[0];
                        }
                        item.Message = string.Format(ResManager.LoadKDString("直接调拔分步式调入单{0}生成结算清单编号{1}，请到结算清单列表查看！",
                            "016002000000784", SubSystemType.INVENTORY), tmpObject["SrcBillNo"], item.Name);
                    }
                    result.OperateResult.Add(item);
                }

                // Flags the transfer-in entries behind the lists saved in this pass.
                if(upDateIds.Count > 0)
                {
                    //修改传入的调拨订单的生成结算清单状态
                    UpdateIsCreate(ctx, upDateIds, "T_STK_STKTRANSFERINENTRY");
                }
            }
            return result;
        }

        /// <summary>
        /// 分步式调出产生结算清单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="para"></param>
        /// <param name="settleForm"></param>
        /// <returns></returns>
        /// <remarks>
        /// 区分上下级货主发生业务调拨
        /// </remarks>
        private BalanceLstObject SettleSTKOut(Context ctx, CreateBalanceParams para, FormMetadata settleForm)
        {
            BalanceLstObject result = new BalanceLstObject();
            List<DynamicObject> creatObjects = new List<DynamicObject>();

            // Book currency of the accounting org. It is used only for lists whose entry finds no
            // price-list row.
            long currencyId = GetCurrency(ctx, para);

            //准备基础数据
            //FSETTLEID为空，表示此条记录没有生成过清单；如果生成过，直接跳过，避免重复生成
            //在入参中的核算组织的集合，包含了多个账簿的核算组织，所以需要再次和对应的账簿进行匹配。
            //从对应账簿的角度出发，搜索以账簿ID符合的账簿下的单据
            var transList = GetTransferOutData(ctx, para).Where(e => Convert.ToInt64(e["FSETTLEID"]) == 0).ToList();

            //获取对应结算关系的调拨单--货主在两个不同的核算组织
            var boList = transList.Where(e => Convert.ToInt64(e["TR_ID"]) != 0).ToList();

            //没有对应结算关系的调拨单
            var boExcList = transList.Where(e => Convert.ToInt64(e["TR_ID"]) == 0).ToList();
            // RejectObject is assigned only when there is at least one entry without a relation.
            if (boExcList.Count() > 0)
            {
                result.RejectObject = boExcList;
            }

            //分步式调出 货主比较，判断所生成的清单是否都为内部结算清单
            List<DynamicObject> boInnerSettle = boList.Where(e => Convert.ToInt64(e["FOACCTORGID"]) == Convert.ToInt64(e["FIACCTORGID"])).ToList();
            List<DynamicObject> boOuterSettle = boList.Where(e => Convert.ToInt64(e["FOACCTORGID"]) != Convert.ToInt64(e["FIACCTORGID"])).ToList();

            //普通
            List<DynamicObject> boGeneralBillOutList = boOuterSettle.Where(e => e["FTRANSFERDIRECT"].ToString() == "GENERAL").ToList();
            //退货
            List<DynamicObject> boReturnBillOutList = boOuterSettle.Where(e => e["FTRANSFERDIRECT"].ToString() == "RETURN").ToList();

            // One bill number is reserved for every list about to be built, so the count must
            // match the three loops below.
            int iCutTotal = boInnerSettle.Count
                + boGeneralBillOutList.Count
                + boReturnBillOutList.Count;

            // The numbers are laid out in blocks: inner first, then general, then return. For
            // example, with 2 inner, 3 general and 1 return entries, 6 numbers are fetched; the
            // second general entry takes index 2+1=3 and the return entry takes index 5.
            List<string> lstBillNo = SettleCommon.GetCommonObject().GetBillNO(ctx, iCutTotal, "JSQD");

            //遍历分步式调出清单，生成清单
            foreach (DynamicObject innerItem in boInnerSettle)
            {
                //--重要！对于核算组域下存在多个货主的情况，差异性调拨调出单生成清单时，一个源单的单据只生成一行结算清单。
                string BillNo = lstBillNo[boInnerSettle.IndexOf(innerItem)];
                string directType = string.Empty;
                // Seen from the sending side, a normal transfer is a receivable (RECEIVE) and a
                // return is a payable (PAY); the in pass uses the opposite mapping.
                if (innerItem["FTRANSFERDIRECT"].ToString() == "GENERAL")
                {
                    //如果为“普通”，设计为“收入”（收账）
                    directType = "RECEIVE";
                }
                else
                {
                    //如果为“退货”，设计为“支出”（付款）
                    directType = "PAY";
                }
                // The last argument false stores IsShow as "0" on inner lists; outer lists keep
                // the default true.
                creatObjects.Add(CreatSettleTran(ctx, innerItem, settleForm.BusinessInfo.GetDynamicObjectType(), BillNo, currencyId, directType, false));
            }

            //循环普通
            foreach (DynamicObject outItem in boGeneralBillOutList)
            {
                // Offset by the inner block so general entries use the second block of reserved
                // numbers.
                string BillNo = lstBillNo[boInnerSettle.Count + boGeneralBillOutList.IndexOf(outItem)];
                creatObjects.Add(CreatSettleTran(ctx, outItem, settleForm.BusinessInfo.GetDynamicObjectType(), BillNo, currencyId, "RECEIVE"));
            }

            //循环退货
            foreach (DynamicObject outItem in boReturnBillOutList)
            {
                // Offset by both earlier blocks, so return entries take the last numbers.
                string BillNo = lstBillNo[boInnerSettle.Count + boGeneralBillOutList.Count + boReturnBillOutList.IndexOf(outItem)];
                creatObjects.Add(CreatSettleTran(ctx, outItem, settleForm.BusinessInfo.GetDynamicObjectType(), BillNo, currencyId, "PAY"));
            }
            result.CreatObject = creatObjects;
            return result;
        }

        /// <summary>
        /// 分布式调拨入库产生结算清单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="para"></param>
        /// <param name="settleForm"></param>
        /// <param name="srcOut">本次生成的分步式调出结算清单</param>
        /// <returns></returns>
        private BalanceLstObject SettleSTKIn(Context ctx, CreateBalanceParams para, FormMetadata settleForm, List<DynamicObject> srcOut)
        {
            BalanceLstObject result = new BalanceLstObject();
            List<DynamicObject> creatObjects = new List<DynamicObject>();


            // Fallback currency, as in the out pass.
            long currencyId = GetCurrency(ctx, para);

            //分别是需要生成结算清单的调出调入序列
            var transList = GetTransferInData(ctx, para).Where(e => Convert.ToInt64(e["FSETTLEID"]) == 0).ToList();

            //当有结算关系时
            var boList = transList.Where(e => Convert.ToInt64(e["TR_ID"]) != 0).ToList();

            //当无结算关系时
            var boExcList = transList.Where(e => Convert.ToInt64(e["TR_ID"]) == 0).ToList();

            // Entries without a relation are rejected. The outer loops below may add more to the
            // same RejectObject.
            if (boExcList.Count() > 0)
            {
                result.RejectObject = boExcList;
            }

            // Same inner and outer split as the out pass. Only outer entries need to be linked to
            // an out-side list.
            List<DynamicObject> boInnerSettle = boList.Where(e => Convert.ToInt64(e["FOACCTORGID"]) == Convert.ToInt64(e["FIACCTORGID"])).ToList();
            List<DynamicObject> boOuterSettle = boList.Where(e => Convert.ToInt64(e["FOACCTORGID"]) != Convert.ToInt64(e["FIACCTORGID"])).ToList();

            // The ids of the outer transfer-in entries are collected here to look up their source
            // transfer-out entries in one query.
            List<long> entryIds = new List<long>();
            foreach (DynamicObject item in boOuterSettle)
            {
                entryIds.Add(Convert.ToInt64(item["FENTRYID"]));
            }

            //普通
            List<DynamicObject> boGeneralBillOutList = boOuterSettle.Where(e => e["FTRANSFERDIRECT"].ToString() == "GENERAL").ToList();
            //退货
            List<DynamicObject> boReturnBillOutList = boOuterSettle.Where(e => e["FTRANSFERDIRECT"].ToString() == "RETURN").ToList();

            int iCutTotal = boInnerSettle.Count
                + boGeneralBillOutList.Count
                + boReturnBillOutList.Count;

            // Numbered in the same three blocks as SettleSTKOut: inner, then general, then return.
            List<string> lstBillNo = SettleCommon.GetCommonObject().GetBillNO(ctx, iCutTotal, "JSQD");

            //遍历分步式入库清单，生成清单
            foreach (DynamicObject innerItem in boInnerSettle)
            {
                //--重要！对于核算组域下存在多个货主的情况，差异性调拨调出单生成清单时，一个源单的单据只生成一行结算清单。
                //--存在信息不能写到结算清单的头

                string BillNo = lstBillNo[boInnerSettle.IndexOf(innerItem)];
                string directType = string.Empty;
                // Seen from the receiving side, a normal transfer is a payable and a return is a
                // receivable, the reverse of the out pass.
                if (innerItem["FTRANSFERDIRECT"].ToString() == "GENERAL")
                {
                    //如果为“普通”，设计为“支出”（付账）
                    directType = "PAY";
                }
                else
                {
                    //如果为“退货”，设计为“收入”（收款）
                    directType = "RECEIVE";
                }

                // Inner in-side lists are built without a SettleTranId link, and are hidden by
                // IsShow "0".
                creatObjects.Add(CreatSettleTran(ctx, innerItem, settleForm.BusinessInfo.GetDynamicObjectType(), BillNo, currencyId, directType, false));
            }

            //结合核算组织的分布式调拨入库，需要焦急的是源单调出和目标调入的单据和信息
            //此信息需要进一步的共用化
            //Step 一：根据 分步式调入数据 找到源单
            List<DynamicObject> stkOutEntryIdLst = GetOutStocks(ctx, entryIds);

            //循环普通
            foreach (DynamicObject inItem in boGeneralBillOutList)
            {
                // srcOutId stays 0 unless an out-side list is found. When it is 0, no list is
                // built for this entry.
                long srcOutId = 0; //源单（调出）ID
                string BillNo = lstBillNo[boInnerSettle.Count + boGeneralBillOutList.IndexOf(inItem)];
                // If several source out entries match, only the first is used. With no match, the
                // entry produces neither a list nor a reject.
                var tmp = stkOutEntryIdLst.Where(e => Convert.ToInt64(e["FINENTRYID"]) == Convert.ToInt64(inItem["FENTRYID"])).ToList();
                if (tmp.Count > 0)
                {
                    long stkOutId = Convert.ToInt64(tmp[0]["FOUTENTRYID"]);
                    // First choice is an out list built earlier in this same call, matched on the
                    // source entry id that CreatSettleTran stored.
                    var tmpO = srcOut.Where(e => Convert.ToInt64(e["SrcEntryId"]) == stkOutId).ToList();
                    if (tmpO.Count > 0)
                    {
                        srcOutId = Convert.ToInt64(tmpO[0]["Id"]);
                    }
                    else //源单上有调出的分录，两者画面不做下推
                    {
                        //如果调出没有下推，按照sqL temp【：sql销掉】的规则需要关联上调拨
                        var settleOutIds = GetSettleOutIdByStkOutId(ctx, new List<long> { stkOutId }, "RECEIVE", para.AcctSys, "GENERAL");
                        if (settleOutIds.Count > 0)
                        {
                            srcOutId = settleOutIds[0];
                        }
                        else
                        {
                            //本次还有源单，已经确定的是无结算关系
                            result.RejectObject.Add(inItem);
                        }
                    }
                }

                if (srcOutId != 0)
                {
                    DynamicObject settleTran = CreatSettleTran(ctx, inItem, settleForm.BusinessInfo.GetDynamicObjectType(), BillNo, currencyId, "PAY");
                    // SettleTranId ties this in-side list to the id of its out-side counterpart.
                    settleTran["SettleTranId"] = srcOutId;
                    creatObjects.Add(settleTran);
                }

            }

            //循环退货
            foreach (DynamicObject inItem in boReturnBillOutList)
            {
                long srcOutId = 0; //源单（调出）ID
                string BillNo = lstBillNo[boInnerSettle.Count + boGeneralBillOutList.Count + boReturnBillOutList.IndexOf(inItem)];
                var tmp = stkOutEntryIdLst.Where(e => Convert.ToInt64(e["FINENTRYID"]) == Convert.ToInt64(inItem["FENTRYID"])).ToList();
                if (tmp.Count > 0)
                {
                    // Same lookup as the general loop; only the reference type differs.
                    long stkOutId = Convert.ToInt64(tmp[0]["FOUTENTRYID"]);
                    var tmpO = srcOut.Where(e => Convert.ToInt64(e["SrcEntryId"]) == stkOutId).ToList();
                    if (tmpO.Count > 0)
                    {
                        srcOutId = Convert.ToInt64(tmpO[0]["Id"]);
                    }
                    else //源单上有调出的分录，两者画面不做下推
                    {
                        //如果调出没有下推，按照sqL temp【：sql销掉】的规则需要关联上调拨
                        var settleOutIds = GetSettleOutIdByStkOutId(ctx, new List<long> { stkOutId }, "PAY", para.AcctSys, "RETURN");
                        if (settleOutIds.Count > 0)
                        {
                            srcOutId = settleOutIds[0];
                        }
                        else
                        {
                            //本次还有源单，已经确定的是无结算关系
                            result.RejectObject.Add(inItem);
                        }
                    }
                }

                if (srcOutId != 0)
                {
                    DynamicObject settleTran = CreatSettleTran(ctx, inItem, settleForm.BusinessInfo.GetDynamicObjectType(), BillNo, currencyId, "RECEIVE");
                    settleTran["SettleTranId"] = srcOutId;
                    creatObjects.Add(settleTran);
                }
            }

            // RejectObject is not replaced here, so rejects added in the loops stay alongside
            // those from entries without a relation.
            result.CreatObject = creatObjects;
            return result;
        }

        /// <summary>
        /// 获取 调拨 出库单（分步式调出）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="para">生成结算单的数据条件</param>
        /// <returns></returns>
        private DynamicObjectCollection GetTransferOutData(Context ctx, CreateBalanceParams para)
        {
            // acctSys and acctOrg are written straight into the SQL text, while the two dates go
            // in as parameters.
            long acctSys = para.AcctSys;
            long acctOrg = para.AcctOrg;
            DateTime dtStart = para.StartDate;
            DateTime dtEnd = para.EndDate;

            List<SqlParam> sqlParams = new List<SqlParam>();
            sqlParams.Add(new SqlParam("@StartDate", DbType.DateTime, dtStart));
            sqlParams.Add(new SqlParam("@EndDate", DbType.DateTime, dtEnd));

            StringBuilder tMessage = new StringBuilder();
            // The accounting system is selected as the constant FACCTSYSTEMID so each row carries
            // it into CreatSettleTran. FSALEQTY converts the base quantity with
            // FBASEQTY*FSALEPRICEURNOM/FSALEPRICEURNUM, or gives 0 when the divisor is 0; for
            // example, base qty 12 with 1 and 12 gives 1.
            tMessage.AppendFormat(
@"SELECT 
                    {0} AS FACCTSYSTEMID,
                    TF.FID,
                    TF.FENTRYID,
                    TF.FSEQ,
                    TM.FBILLTYPEID,
                    T_BT.FBILLFORMID,
                    TM.FBILLNO,
                    TM.FSTOCKORGID,
                    TM.FOWNEROUTID,
                    TM.FSTOCKINORGID,
                    TM.FOWNERINID,
                    TM.FTRANSFERBIZTYPE,
                    TM.FTRANSFERDIRECT,
                    TM.FDATE,
                    TMA.FMASTERID,
                    TF.FMATERIALID,
                    TF.FUNITID,
                    TF.FQTY,
                    TF.FAUXPROPID,
                    TF.FBASEUNITID,
                    TF.FBASEQTY,
                    TF.FSEQ,
                    BDM.FCATEGORYID,
                    BDS.FSALEPRICEUNITID AS FSALEUNITID,
                    CASE WHEN BDS.FSALEPRICEURNUM = 0 THEN 0 ELSE TF.FBASEQTY*BDS.FSALEPRICEURNOM/BDS.FSALEPRICEURNUM END AS FSALEQTY,
                    --调拨出库单的源单信息，作为结算单的业务单据信息
                    TR.FSRCBILLTYPEID,
                    TR.FSRCBILLNAME,
                    TR.FSRCBILLDATE,
                    TR.FSRCBILLNO,
                    TLK.FSBILLID,
                    TLK.FSID,
                    --调出货主与调入货主所在的核算组织
                    TOST.FMAINORGID AS FOACCTORGID,
                    TIST.FMAINORGID AS FIACCTORGID,
                    --结算关系ID，有则匹配上结算关系，没有则此ID为NULL
                    T_IR.FENTRYID AS TR_ID,
                    --调出货主与调入货主所在核算组织的结算组织
                    T_IR.FARSETTLEORGID,
                    T_IR.FSUPPLYID,
                    T_IR.FAPSETTLEORGID,
                    T_IR.FCUSTOMERID,
                    TIOS.FID AS FSETTLEID", acctSys);
            // The join on existing lists looks only for out-side lists (RECEIVE with GENERAL, PAY
            // with RETURN) in this accounting system; a match fills FSETTLEID and the entry is
            // then skipped.
            tMessage.AppendFormat(" FROM T_STK_STKTRANSFEROUT TM " +
@"                    INNER JOIN T_STK_STKTRANSFEROUTENTRY TF ON TM.FID = TF.FID
                    LEFT JOIN T_BD_MATERIALBASE BDM ON BDM.FMATERIALID = TF.FMATERIALID
                    LEFT JOIN T_BD_MATERIAL TMA ON TMA.FMATERIALID = TF.FMATERIALID 
                    LEFT JOIN T_BD_MATERIALSALE BDS ON BDM.FMATERIALID = BDS.FMATERIALID
                    LEFT JOIN T_BAS_BILLTYPE T_BT ON T_BT.FBILLTYPEID = TM.FBILLTYPEID
                    LEFT JOIN T_STK_STKTRANSFEROUTENTRY_R TR ON TR.FENTRYID = TF.FENTRYID
                    LEFT JOIN T_STK_STKTRANSFEROUTENTRY_LK TLK ON TLK.FENTRYID = TF.FENTRYID
                    LEFT JOIN T_IOS_SETTLETRANLST TIOS ON TIOS.FSRCENTRYID = TF.FENTRYID
                    AND ((TIOS.FREFERTYPE='RECEIVE' AND TIOS.FTRANSFERDIRECT = 'GENERAL')
                    OR (TIOS.FREFERTYPE='PAY' AND TIOS.FTRANSFERDIRECT = 'RETURN'))
                    AND TIOS.FACCTSYSTEMID = {0}", acctSys);
            // TOST maps the entry's owner FOWNERID, and TIST maps the in owner FOWNERINID, to
            // their accounting orgs. The relation join lines up the out and receiving accounting
            // orgs for GENERAL and swaps them for RETURN. If several relation rows match, the
            // entry comes back once per match.
            tMessage.AppendFormat(
@"  LEFT JOIN (SELECT T1.FACCTSYSTEMID,T1.FMAINORGID,T2.FSUBORGID FROM T_ORG_ACCTSYSENTRY T1 
                    INNER JOIN T_ORG_ACCTSYSDETAIL T2 ON T1.FENTRYID = T2.FENTRYID AND T1.FACCTSYSTEMID = {0} AND T1.FACOUNTTYPE = 1) TOST ON TOST.FSUBORGID = TF.FOWNERID 
                    LEFT JOIN (SELECT T1.FACCTSYSTEMID,T1.FMAINORGID,T2.FSUBORGID FROM T_ORG_ACCTSYSENTRY T1 
                    INNER JOIN T_ORG_ACCTSYSDETAIL T2 ON T1.FENTRYID = T2.FENTRYID AND T1.FACCTSYSTEMID = {0} AND T1.FACOUNTTYPE = 1) TIST ON TIST.FSUBORGID = TF.FOWNERINID 
                    LEFT JOIN 
                    (select T1.FACCTSYSID,T2.* from T_IOS_SETTLERELATION T1 
                    INNER JOIN T_IOS_SETTLERELATIONSET T2 
                    ON T1.FID = T2.FID WHERE T1.FACCTSYSID = {0} AND T1.FDOCUMENTSTATUS = 'C' ) T_IR 
                    ON (T_IR.FOUTACCTORGID = TOST.FMAINORGID AND T_IR.FRECEACCTORGID = TIST.FMAINORGID AND TM.FTRANSFERDIRECT = 'GENERAL') 
                    OR (T_IR.FOUTACCTORGID = TIST.FMAINORGID AND T_IR.FRECEACCTORGID = TOST.FMAINORGID AND TM.FTRANSFERDIRECT = 'RETURN') ", acctSys);
            // Keeps only transfers whose header out owner is a sub-org of acctOrg in this
            // accounting system.
            tMessage.AppendFormat(
@" WHERE
                    EXISTS (SELECT TOP 1 1 FROM T_ORG_ACCTSYSENTRY TO1 
                    INNER JOIN T_ORG_ACCTSYSDETAIL TO2 ON TO2.FENTRYID = TO1.FENTRYID
                    WHERE TO1.FACCTSYSTEMID = {0} AND TO1.FMAINORGID = {1} AND TM.FOWNEROUTID = TO2.FSUBORGID)", acctSys, acctOrg);

            // The bill must be audited, not cancelled, and of one of the three cross-org business
            // types, and the entry owner must be in SettleOrgList. That list is joined with commas
            // into the IN clause.
            tMessage.AppendFormat(
@" AND TM.FDOCUMENTSTATUS = 'C' AND TM.FTRANSFERBIZTYPE IN {0} AND TM.FCANCELSTATUS = 'A' 
                    AND TF.FOWNERID IN ({1}) ", string.Format("('{0}','{1}','{2}')", IOSConst.EnumConstBizType.OverOrg_Purchase, IOSConst.EnumConstBizType.OverOrg_Sale, IOSConst.EnumConstBizType.OverOrg_Transfer), string.Join(",", para.SettleOrgList));
            // Both date bounds are inclusive.
            tMessage.AppendLine(" AND TM.FDATE >= @StartDate "
                                + " AND TM.FDATE <= @EndDate");

            // Runs the SQL built above with the two date parameters.
            return DBUtils.ExecuteDynamicObject(ctx, tMessage.ToString(), null, null, CommandType.Text, sqlParams.ToArray());
        }

        /// <summary>
        /// 获取 分步式调入 结算需要的数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="para">生成结算单的筛选条件</param>
        /// <returns>分步式调入单集合</returns>
        private DynamicObjectCollection GetTransferInData(Context ctx, CreateBalanceParams para)
        {
            long acctSys = para.AcctSys;
            long acctOrg = para.AcctOrg;

            List<SqlParam> sqlParams = new List<SqlParam>();
            sqlParams.Add(new SqlParam("@StartDate", DbType.DateTime, para.StartDate));
            sqlParams.Add(new SqlParam("@EndDate", DbType.DateTime, para.EndDate));

            StringBuilder tMessage = new StringBuilder();
            // Same column set as the out query, but here FSTOCKORGID is the receiving stock org
            // and FSTOCKOUTORGID the sending one. CreatSettleTran relies on that in its PAY-side
            // branch.
            tMessage.AppendFormat(
@"SELECT 
                                {0} AS FACCTSYSTEMID,
                                TF.FID,
                                TF.FENTRYID,
                                TF.FSEQ,
                                TM.FSTOCKOUTORGID,
                                TM.FOWNEROUTID,
                                TM.FSTOCKORGID,
                                TM.FOWNERINID,
                                TM.FTRANSFERBIZTYPE,
                                TM.FTRANSFERDIRECT,
                                TM.FDATE,
                                TF.FMATERIALID,
                                TMA.FMASTERID,
                                TF.FUNITID,
                                TF.FQTY,
                                TF.FAUXPROPID,
                                TF.FBASEUNITID,
                                TF.FBASEQTY,
                                TF.FSEQ,
                                TM.FBILLTYPEID,
                                T_BT.FBILLFORMID,
                                TM.FBILLNO,
                                BDM.FCATEGORYID,
                                BDS.FSALEPRICEUNITID AS FSALEUNITID,
                                CASE WHEN BDS.FSALEPRICEURNUM = 0 THEN 0 ELSE TF.FBASEQTY*BDS.FSALEPRICEURNOM/BDS.FSALEPRICEURNUM END AS FSALEQTY,
                                --调拨出库单的源单信息，作为结算单的业务单据信息
                                TR.FSRCBILLTYPEID,
                                TR.FSRCBILLNAME,
                                TR.FSRCBILLNO,
                                TR.FSRCBILLDATE,
                                TLK.FSBILLID,
                                TLK.FSID,
                                --调出货主与调入货主所在的核算组织
                                TOST.FMAINORGID AS FOACCTORGID,
                                TIST.FMAINORGID AS FIACCTORGID,
                                --结算关系ID，有则匹配上结算关系，没有则此ID为NULL
                                T_IR.FENTRYID AS TR_ID,
                                --对应结算关系中的应收结算组织                                
                                T_IR.FARSETTLEORGID,                              
                                T_IR.FSUPPLYID,
                                --对应结算关系中的应付结算组织                    
                                T_IR.FAPSETTLEORGID,
                                T_IR.FCUSTOMERID,
                                TIOS.FID AS FSETTLEID ", para.AcctSys);
            // The existing-list join looks for in-side lists (PAY with GENERAL, RECEIVE with
            // RETURN), the reverse of the out query.
            tMessage.AppendFormat(
@" FROM T_STK_STKTRANSFERIN TM 
                                INNER JOIN T_STK_STKTRANSFERINENTRY TF ON TM.FID = TF.FID
                                LEFT JOIN T_BD_MATERIALBASE BDM ON BDM.FMATERIALID = TF.FMATERIALID
                                LEFT JOIN T_BD_MATERIAL TMA ON TMA.FMATERIALID = TF.FMATERIALID 
                                LEFT JOIN T_BD_MATERIALSALE BDS ON BDM.FMATERIALID = BDS.FMATERIALID
                                LEFT JOIN T_BAS_BILLTYPE T_BT ON T_BT.FBILLTYPEID = TM.FBILLTYPEID
                                LEFT JOIN T_STK_STKTRANSFERINENTRY_R TR ON TR.FENTRYID = TF.FENTRYID
                                LEFT JOIN T_STK_STKTRANSFERINENTRY_LK TLK ON TLK.FENTRYID = TF.FENTRYID
                                LEFT JOIN T_IOS_SETTLETRANLST TIOS ON TIOS.FSRCENTRYID = TF.FENTRYID 
                                AND ((TIOS.FREFERTYPE='PAY' AND TIOS.FTRANSFERDIRECT = 'GENERAL')
                                OR (TIOS.FREFERTYPE='RECEIVE' AND TIOS.FTRANSFERDIRECT = 'RETURN'))
                                AND TIOS.FACCTSYSTEMID = {0}", acctSys);
            // Unlike the out query, TOST is keyed on the header's FOWNEROUTID. The relation join
            // uses the same GENERAL and RETURN role swap.
            tMessage.AppendFormat(
@"  LEFT JOIN (SELECT T1.FACCTSYSTEMID,T1.FMAINORGID,T2.FSUBORGID FROM T_ORG_ACCTSYSENTRY T1 
                    INNER JOIN T_ORG_ACCTSYSDETAIL T2 ON T1.FENTRYID = T2.FENTRYID AND T1.FACCTSYSTEMID = {0} AND T1.FACOUNTTYPE = 1) TOST ON TOST.FSUBORGID = TM.FOWNEROUTID 
                    LEFT JOIN (SELECT T1.FACCTSYSTEMID,T1.FMAINORGID,T2.FSUBORGID FROM T_ORG_ACCTSYSENTRY T1 
                    INNER JOIN T_ORG_ACCTSYSDETAIL T2 ON T1.FENTRYID = T2.FENTRYID AND T1.FACCTSYSTEMID = {0} AND T1.FACOUNTTYPE = 1) TIST ON TIST.FSUBORGID = TM.FOWNERINID  
                    LEFT JOIN 
                    (select T1.FACCTSYSID,T2.* from T_IOS_SETTLERELATION T1 
                    INNER JOIN T_IOS_SETTLERELATIONSET T2 
                    ON T1.FID = T2.FID WHERE T1.FACCTSYSID = {0} AND T1.FDOCUMENTSTATUS = 'C') T_IR 
ON (T_IR.FOUTACCTORGID = TOST.FMAINORGID AND T_IR.FRECEACCTORGID = TIST.FMAINORGID AND TM.FTRANSFERDIRECT = 'GENERAL') 
OR (T_IR.FOUTACCTORGID = TIST.FMAINORGID AND T_IR.FRECEACCTORGID = TOST.FMAINORGID AND TM.FTRANSFERDIRECT = 'RETURN') ", acctSys);

            // Keeps only transfers whose in owner is a sub-org of acctOrg, so the receiving side's
            // accounting org drives this pass.
            tMessage.AppendFormat(
@" WHERE
                                --当前调拨入库单的调入货主
                                EXISTS (SELECT TOP 1 1 FROM T_ORG_ACCTSYSENTRY TI1 
                                INNER JOIN T_ORG_ACCTSYSDETAIL TI2 ON TI2.FENTRYID = TI1.FENTRYID
                                WHERE TI1.FACCTSYSTEMID = {0} AND TI1.FMAINORGID = {1} AND TM.FOWNERINID = TI2.FSUBORGID)", acctSys, acctOrg);

            // Same status and business-type filter as the out query, but the settlement-org list
            // is checked against the header in owner.
            tMessage.AppendFormat(
@" AND TM.FDOCUMENTSTATUS = 'C' AND TM.FTRANSFERBIZTYPE IN {0} AND TM.FCANCELSTATUS = 'A' 
                             AND TM.FOWNERINID IN ({1})  ", string.Format("('{0}','{1}','{2}')", IOSConst.EnumConstBizType.OverOrg_Purchase, IOSConst.EnumConstBizType.OverOrg_Sale, IOSConst.EnumConstBizType.OverOrg_Transfer), string.Join(",", para.SettleOrgList));
            tMessage.AppendLine(@" AND TM.FDATE >= @StartDate AND TM.FDATE <= @EndDate");

            // Date bounds are inclusive and passed as parameters.
            return DBUtils.ExecuteDynamicObject(ctx, tMessage.ToString(), null, null, CommandType.Text, sqlParams.ToArray());
        }

        /// <summary>
        /// 组结算单动态对象
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="transItem">调拨单分录数据，定义为Out的调拨出库单；定义为In的调拨入库单</param>
        /// <param name="objType">平台系统定义的动态对象类型</param>
        /// <param name="billId">结算清单编号</param>
        /// <param name="currencyId">结算币别</param>
        /// <param name="directType">收款；支付</param>
        /// <param name="isShow">是否显示</param>
        private DynamicObject CreatSettleTran(Context ctx, DynamicObject transItem,
            DynamicObjectType objType, string billId, long currencyId, string directType, bool isShow = true
        )
        {
            //价格单
            DynamicObject priceListItem = GetPriceLst(ctx, Convert.ToInt64(transItem["FMASTERID"])
                                , Convert.ToInt64(transItem["FCATEGORYID"])
                                , transItem["FTRANSFERBIZTYPE"].ToString(), Convert.ToDateTime(transItem["FDATE"]), Convert.ToInt64(transItem["TR_ID"]));

            // The price row is looked up first from the price lists tied to the entry's relation,
            // TR_ID. A new header is then built from the form type, and a single detail row is
            // created from its T_IOS_SETTLETRANLST_D collection type. It is added to the header
            // only at the end.
            DynamicObject creatData = new DynamicObject(objType);
            DynamicObjectCollection detail = creatData["T_IOS_SETTLETRANLST_D"] as DynamicObjectCollection;
            DynamicObject dtItem = new DynamicObject(detail.DynamicCollectionItemPropertyType);

            //创建清单
            creatData["FCreatorId_Id"] = ctx.UserId;
            // The bill number is the one SettleSTKOut or SettleSTKIn reserved for this entry.
            creatData["BillNo"] = billId;
            //定义： 收款；支付
            creatData["ReferType"] = directType;
            // The list date and creation date are the current time, not the transfer date.
            creatData["Date"] = DateTime.Now;
            creatData["AcctSysTemId_Id"] = transItem["facctsystemid"];
            // Lists start in status "A" with no approver or modifier.
            creatData["DocumentStatus"] = "A";
            creatData["ApproveId_Id"] = 0;
            creatData["FCreateDate"] = DateTime.Now;
            creatData["FModifierId_Id"] = 0;
            creatData["TransferDirect"] = transItem["FTRANSFERDIRECT"].ToString();
            // Stored as the string "1" or "0".
            creatData["IsShow"] = isShow ? "1" : "0";

            // Out-pass entries always land in this branch, because SettleSTKOut pairs GENERAL only
            // with RECEIVE and RETURN only with PAY. The header belongs to the out owner's
            // accounting org: AR settlement org for GENERAL, AP for RETURN.
            if ((transItem["FTRANSFERDIRECT"].ToString() == "GENERAL" && directType == "RECEIVE")
                    || (transItem["FTRANSFERDIRECT"].ToString() == "RETURN" && directType == "PAY"))
            {
                // Uses FSTOCKORGID and FSTOCKINORGID, the column names from the transfer-out
                // query.
                creatData["AcctOrgId_Id"] = transItem["foacctorgid"];
                if (transItem["FTRANSFERDIRECT"].ToString() == "GENERAL")
                {
                    creatData["SettleOrgId_Id"] = transItem["FARSETTLEORGID"];
                }
                else
                {
                    creatData["SettleOrgId_Id"] = transItem["FAPSETTLEORGID"];
                }

                creatData["StockOrgId_Id"] = transItem["FSTOCKORGID"];
                creatData["OwnerId_Id"] = transItem["FOWNEROUTID"];
                creatData["AimOrgId_Id"] = transItem["FSTOCKINORGID"];
                creatData["AimOwnerId_Id"] = transItem["FOWNERINID"];
            }
            else if ((transItem["FTRANSFERDIRECT"].ToString() == "GENERAL" && directType == "PAY")
                    || (transItem["FTRANSFERDIRECT"].ToString() == "RETURN" && directType == "RECEIVE"))
            {
                // In-pass entries land here. The header belongs to the in owner's accounting org:
                // AP settlement org for GENERAL, AR for RETURN.
                creatData["AcctOrgId_Id"] = transItem["fiacctorgid"];
                if (transItem["FTRANSFERDIRECT"].ToString() == "GENERAL")
                {
                    creatData["SettleOrgId_Id"] = transItem["FAPSETTLEORGID"];
                }
                else
                {
                    creatData["SettleOrgId_Id"] = transItem["FARSETTLEORGID"];
                }

                // FSTOCKOUTORGID and FSTOCKORGID are the sending and receiving stock orgs in the
                // transfer-in query's columns.
                creatData["StockOrgId_Id"] = transItem["FSTOCKOUTORGID"];
                creatData["OwnerId_Id"] = transItem["FOWNEROUTID"];
                creatData["AimOrgId_Id"] = transItem["FSTOCKORGID"];
                creatData["AimOwnerId_Id"] = transItem["FOWNERINID"];
            }

            // SrcEntryId is the value SettleSTKIn compares with a transfer-out entry id when
            // pairing lists.
            creatData["SrcEntryId"] = transItem["FENTRYID"];
            creatData["SrcBillId"] = transItem["FID"];

            //明细赋值
            if (priceListItem != null)
            {
                // The price, price base and sale quantity are read from the price row and the
                // entry so the amount can be computed.
                Decimal Price = Convert.ToDecimal(priceListItem["FPRICE"]);
                Decimal PriceBase = Convert.ToDecimal(priceListItem["FPRICEBASE"]);
                Decimal SaleQty = Convert.ToDecimal(transItem["FSALEQTY"]);

                dtItem["PriceBase"] = priceListItem["FPRICEBASE"];
                dtItem["Price"] = priceListItem["FPRICE"];
                // Amount = sale quantity × price ÷ price base; for example, 10 units at price 50
                // per base 100 give 10 × 0.5 = 5.
                dtItem["Amount"] = SaleQty * (Price / PriceBase);
                // With a price row, the list takes that price list's currency instead of the book
                // currency.
                creatData["CurrencyId_Id"] = priceListItem["FCURRENCYID"];
            }
            else
            {
                // Without a price row the list is still built, with base 1, price 0, amount 0 and
                // the book currency.
                dtItem["PriceBase"] = 1;
                dtItem["Price"] = 0;
                dtItem["Amount"] = 0;
                creatData["CurrencyId_Id"] = currencyId;
            }

            dtItem["TransferBizType"] = transItem["FTRANSFERBIZTYPE"].ToString();
            dtItem["MaterialId_Id"] = transItem["FMATERIALID"];
            dtItem["UnitId_Id"] = transItem["FUNITID"];
            dtItem["Qty"] = transItem["FQTY"];
            dtItem["BaseUnitId_Id"] = transItem["FBASEUNITID"];
            dtItem["BaseQty"] = transItem["FBASEQTY"];

            // The price unit and quantity are the sale price unit and the converted FSALEQTY from
            // the query.
            dtItem["PriceUnitId_Id"] = transItem["fsaleunitid"];
            dtItem["PriceQty"] = transItem["fsaleqty"];

            // For GENERAL the out owner's accounting org is the providing side and the in owner's
            // is the receiving side; RETURN swaps them.
            if (transItem["FTRANSFERDIRECT"].ToString() == "GENERAL")
            {
                dtItem["ProveSettleOrgId_Id"] = transItem["foacctorgid"];
                dtItem["ReceSettleOrgId_Id"] = transItem["fiacctorgid"];
            }
            else
            {
                dtItem["ReceSettleOrgId_Id"] = transItem["foacctorgid"];
                dtItem["ProveSettleOrgId_Id"] = transItem["fiacctorgid"];
            }

            // The relation's AP and AR orgs, customer and supplier are copied as they are,
            // whatever the direction.
            dtItem["ApOrgId_Id"] = transItem["FAPSETTLEORGID"];
            dtItem["CustId_Id"] = transItem["FCUSTOMERID"];
            dtItem["ArOrgId_Id"] = transItem["FARSETTLEORGID"];
            dtItem["SupplyId_Id"] = transItem["FSUPPLYID"];

            dtItem["SrcFormId_Id"] = transItem["FBILLFORMID"];
            dtItem["SrcBillTypeId_Id"] = transItem["FBILLTYPEID"];
            dtItem["SrcBillNo"] = transItem["FBILLNO"];

            // Decides whether the transfer itself or the bill it was pushed from is shown as the
            // business document.
            string srcBillType = transItem["FSRCBILLTYPEID"].ToString();

            // With no upstream bill, or when the upstream is another transfer, the transfer bill
            // itself is the business document.
            if (srcBillType == "STK_TRANSFEROUT" || srcBillType == "STK_TRANSFERIN" || string.IsNullOrWhiteSpace(srcBillType))
            {
                dtItem["BizFormId_Id"] = transItem["FBILLFORMID"];
                dtItem["BizBillTypeId_Id"] = transItem["FBILLTYPEID"];
                dtItem["BizBillNo"] = transItem["FBILLNO"];
                dtItem["BizDate"] = transItem["FDATE"];
            }
            else
            {
                // Otherwise the upstream bill's name, type, number and date from the entry's _R
                // table are used.
                dtItem["BizBillTypeId_Id"] = transItem["FSRCBILLNAME"];
                dtItem["BizFormId_Id"] = transItem["FSRCBILLTYPEID"];
                dtItem["BizBillNo"] = transItem["FSRCBILLNO"];
                dtItem["BizDate"] = transItem["FSRCBILLDATE"];
            }

            // Referenced quantities start at zero on a new list.
            dtItem["BaseReferQty"] = 0;
            dtItem["ReferQty"] = 0;

            // The single detail row is attached last, after all its fields are set.
            detail.Add(dtItem);
            return creatData;
        }

        /// <summary>
        /// 获取结算币
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        private long GetCurrency(Context ctx, CreateBalanceParams para)
        {
            // Only the currency field is queried.
            List<SelectorItemInfo> sel = new List<SelectorItemInfo>();
            sel.Add(new SelectorItemInfo("FCURRENCYID"));

            IQueryService qService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IQueryService>(ctx);
            QueryBuilderParemeter builderParemeter = new QueryBuilderParemeter();
            // Looks up the account book of the given accounting system and org with book type 1.
            builderParemeter.FormId = "BD_AccountBook";
            //当前核算组织和当前账套
            builderParemeter.FilterClauseWihtKey =
                string.Format("FACCTSYSTEMID = {0} AND FACCOUNTORGID = {1} AND FBOOKTYPE = {2}", para.AcctSys, para.AcctOrg, 1);
            builderParemeter.SelectItems = sel;
            DynamicObjectCollection itemCol =
                qService.GetDynamicObjectCollection(ctx, builderParemeter, null);
            // The first matching book's currency is used.
            if (itemCol.Count > 0)
            {
                return Convert.ToInt64(itemCol[0]["FCURRENCYID"]);
            }

            // 0 when no such book exists; lists without a price row then carry currency 0.
            return 0;
        }

        /// <summary>
        /// 更改源单的生成状态为已生成
        /// </summary>
        /// <param name="entryIds"></param>
        /// <returns></returns>
        private bool UpdateIsCreate(Context ctx, List<long> entryIds, string tableName)
        {
            // The list FIDs are mapped back to their source entries through FSRCENTRYID. tableName
            // chooses whether transfer-out or transfer-in entries get FISGENIOSSETTLELST = 1.
            string strUpdateSql = string.Format("UPDATE {0} SET FISGENIOSSETTLELST = 1 WHERE FENTRYID "
                + " IN (SELECT FSRCENTRYID "
                + " FROM T_IOS_SETTLETRANLST WHERE FID IN ({1}))", tableName, string.Join(",", entryIds));

            int result = DBUtils.Execute(ctx, strUpdateSql);
            // Returns true only when the update touches exactly one row.
            if (result == 1) return true;
            return false;
        }

        /// <summary>
        /// 获取价格
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="masterid">物料规格型号ID</param>
        /// <param name="materialType">物料分类ID</param>
        /// <param name="bizType">调拨业务类型</param>
        /// <returns>如果没有，返回null</returns>
        private DynamicObject GetPriceLst(Context ctx, long masterid, long materialType, string bizType, DateTime billDate, long trid)
        {
            // The bill date and business type go in as parameters; the ids are formatted into the
            // text.
            StringBuilder tMessage = new StringBuilder();
            List<SqlParam> sqlParams = new List<SqlParam>();
            sqlParams.Add(new SqlParam("@BillDate", DbType.DateTime, billDate));
            sqlParams.Add(new SqlParam("@BizType", DbType.String, bizType));

            // Candidates come from the price lists attached to relation entry trid. The entry must
            // not be forbidden ('0') and its header must be 'A'. The business type must equal
            // bizType or be a single blank, and the bill date must satisfy effective <= date <
            // expiry. 'Material' prices match on master id; other price types match on the
            // material category.
            tMessage.AppendFormat(
@"SELECT TP.FENTRYID,TP.FMATERIALID,TP.FMATERIALTYPEID,TP.FBUSINESSTYPE,TMA.FMASTERID,
                                 TP.FEFFECTIVEDATE,TP.FEXPRIYDATE,TP.FCURRENCYID,
                                 TP.FPRICEUNITID,TP.FPRICEBASE,TP.FPRICE,
                                 TP.FID,TP.FPRICETYPE,TSP.FLEVEL 
                                 FROM T_IOS_SETTLERELATIONPRICE TSP 
                                 LEFT JOIN
                                 ( select TPM.FCURRENCYID,TPE.FENTRYID,TPE.FMATERIALID,TPE.FMATERIALTYPEID,TPE.FBUSINESSTYPE,
                                 TPE.FEFFECTIVEDATE,TPE.FEXPRIYDATE,
                                 TPE.FPRICEUNITID,TPE.FPRICEBASE,TPE.FPRICE,
                                 TPE.FID,TPM.FPRICETYPE,TPE.FFORBIDSTATUS AS EFORBID,TPM.FFORBIDSTATUS AS MFORBID  from
                                  T_IOS_PRICELIST TPM INNER JOIN T_IOS_PRICELISTENTRY TPE 
                                 ON TPM.FID = TPE.FID ) TP ON TP.FID = TSP.FPRICELISTID
                                 LEFT JOIN T_BD_MATERIAL TMA ON TP.FMATERIALID = TMA.FMATERIALID 
                                 WHERE TSP.FENTRYID = {3} AND TP.EFORBID = '0' AND TP.MFORBID = 'A' AND (TP.FBUSINESSTYPE = @BizType OR TP.FBUSINESSTYPE=' ')
                                 AND TP.FEFFECTIVEDATE<= @BillDate AND TP.FEXPRIYDATE> @BillDate
                                 AND((TP.FPRICETYPE = 'Material' AND TMA.FMASTERID = {0})
                                 OR(TP.FPRICETYPE <> 'Material' AND TP.FMATERIALTYPEID = {1}))
                                 ORDER BY TSP.FLEVEL ASC,TP.FEFFECTIVEDATE DESC", masterid, materialType, bizType, trid);
            // Candidates are sorted by relation level ascending, then newest effective date first.
            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(ctx, tMessage.ToString(), null, null, CommandType.Text, sqlParams.ToArray());
            // Only the first, highest-priority row is used; no candidate gives null, and
            // CreatSettleTran then falls back to zero price.
            if (data.Count > 0)
            {
                return data[0];
            }
            return null;
        }

        /// <summary>
        /// 根据目标调入ID，找到源单调出的信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstInIds"></param>
        /// <returns></returns>
        private List<DynamicObject> GetOutStocks(Context ctx, List<long> lstInIds)
        {
            // Stays null when no ids are given.
            List<DynamicObject> results = null;
            if (lstInIds.Count <= 0) return results;

            // Pairs transfer-in entries with transfer-out entries in two ways. If the out entry
            // was pushed from an upstream bill other than a transfer-in, the in entry must link to
            // that same upstream row. If the out entry has no upstream link, or came from a
            // transfer-in, the in entry must link directly to the out entry. DISTINCT removes
            // repeated pairs.
            StringBuilder tMessage = new StringBuilder();
            //分布式结算单 
            tMessage.AppendFormat(
@"SELECT DISTINCT VOE.FENTRYID AS FOUTENTRYID, 
                              VOUT.FSTABLEID,VON.FTABLENAME, 
                              VIN.FENTRYID AS FINENTRYID,
                              VOE.FISGENIOSSETTLELST 
                              FROM T_STK_STKTRANSFEROUT VOM 
                              INNER JOIN T_STK_STKTRANSFEROUTENTRY VOE ON VOM.FID = VOE.FID 
                              LEFT JOIN T_STK_STKTRANSFEROUTENTRY_LK VOUT ON VOE.FENTRYID = VOUT.FENTRYID 
                              LEFT JOIN T_META_TRACKERBILLTABLE VON ON VON.FTABLEID = VOUT.FSTABLEID 
                              INNER JOIN (
                              SELECT I0.FENTRYID,I1.FSBILLID,I1.FSID,I1.FSTABLEID,I2.FTABLENAME FROM
                              T_STK_STKTRANSFERINENTRY I0 
                              LEFT JOIN T_STK_STKTRANSFERINENTRY_LK I1 ON I0.FENTRYID = I1.FENTRYID 
                              LEFT JOIN T_META_TRACKERBILLTABLE I2 ON I1.FSTABLEID = I2.FTABLEID 
                              ) VIN 
                              ON ((VOUT.FSID IS NOT NULL AND VON.FTABLENAME <> 'T_STK_STKTRANSFERINENTRY' AND VON.FTABLENAME IS NOT NULL) 
                              AND VIN.FSID = VOUT.FSID AND VIN.FSBILLID = VOUT.FSBILLID AND VIN.FSTABLEID = VOUT.FSTABLEID) 
                              OR ((VOUT.FSID IS NULL OR VON.FTABLENAME = 'T_STK_STKTRANSFERINENTRY') 
                              AND VIN.FSID = VOE.FENTRYID AND VIN.FSBILLID = VOE.FID AND VIN.FTABLENAME = 'T_STK_STKTRANSFEROUTENTRY') 
                              WHERE VIN.FENTRYID IN ({0})", string.Join(",", lstInIds));
            // The rows are copied into a list so callers can filter them with LINQ.
            results = DBUtils.ExecuteDynamicObject(ctx, tMessage.ToString()).ToList();
            return results;
        }

        /// <summary>
        /// 根据调出ID获取结算清单ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="stkOutId"></param>
        /// <returns></returns>
        private List<long> GetSettleOutIdByStkOutId(Context ctx, List<long> stkOutId, string referType, long acctSysId, string transferType)
        {
            List<long> results = new List<long>();

            // Finds lists already saved for the given transfer-out entries, filtered by reference
            // type, accounting system and direction. Text values are quoted into the SQL.
            string strSql = string.Format(
@"SELECT FID FROM T_IOS_SETTLETRANLST WHERE  FREFERTYPE='{0}' AND FSRCENTRYID IN ({1}) AND FACCTSYSTEMID = {2} AND FTRANSFERDIRECT = '{3}'"
         , referType, string.Join(",", stkOutId), acctSysId, transferType);
            // Every matching FID is collected, and the reader is closed after the loop.
            IDataReader reader = DBUtils.ExecuteReader(ctx, strSql);
            while (reader.Read())
            {
                results.Add(Convert.ToInt64(reader["FID"]));
            }
            reader.Close();

            // Can hold several ids; SettleSTKIn takes the first.
            return results;
        }
    }
}
