/*
 * Deducts store platform fees when the bill is audited. Lines not yet deducted are kept only if
 * their organization and department match a share-rule row with FRULEID 1. That row's header must
 * be in effect today and have status 'C'. Kept lines are grouped per organization, charged against
 * that group's Balance account, logged as pay flow records and marked deducted. Audit filters the
 * bills, calls GetStorePlatShareRule for each one, passes the result to GroupEntitysByDetail and
 * loads the accounts. The flow records, the account groups and the entry flags are written only
 * after every group is processed, so an exception thrown earlier prevents all three writes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.SCM.Common.BusinessEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    /// <summary>
    /// 门店平台费用单-执行扣款插件
    /// </summary>
    [Description("门店平台费用单-执行扣款插件")]
    public class PlatFeeDeductRecords : AbstractFlowRecords
    {
        /// <summary>
        /// Key of the entry collection on each bill; each entry carries FIsDeduct, FFEEAMOUNT and
        /// references to an organization and a department.
        /// </summary>
        const string ENTITY = "FEntity";
        //门店账款分成规则(表头)
        const string TABLE_STOREPLATSHARERULE = "T_SCMS_StorePlatShareRule";

        /// <summary>
        /// Entry table of the share rule; its rows link to the header by FID and hold FORGID,
        /// FDEPTID and FRULEID.
        /// </summary>
        const string TABLE_STOREPLATSHARERULED = "T_SCMS_StorePlatShareRuleD";

        public PlatFeeDeductRecords()
        {
            // Registers the Balance account type in the base class list; Audit also subtracts only
            // from AccountType.Balance.
            accountTypes.Add(AccountType.Balance);
        }

        #region FlowRecordsResvoler 会调用的方法.
        /// <summary>
        /// Audit also passes this key as the idKey of GroupEntitysByDetail, which then reads
        /// FOrgId_Id for the id and the Name of the FOrgId object.
        /// </summary>
        public override string OrgIdKey
        {
            get { return "FOrgId"; }
        }
        public override string CreateDateKey
        {
            get { return "FCreateDate"; }
        }
        #endregion

        /// <summary>
        ///按销售明细分组账款对象
        /// </summary>
        /// <param name="lstEntitys"></param>
        /// <returns></returns>
        protected List<StoreOrderAccount> GroupEntitysByDetail(List<Tuple<DynamicObject, DynamicObjectCollection>> lstEntitys, string idKey)
        {
            List<StoreOrderAccount> groupEntitys = new List<StoreOrderAccount>();
            foreach (Tuple<DynamicObject, DynamicObjectCollection> item in lstEntitys)
            {
                DynamicObject data = item.Item1;//单据头
                DynamicObjectCollection entitys = item.Item2;//分录
                if (entitys != null && entitys.Count > 0)
                {
                    // Lines already deducted are skipped here too, even after
                    // GetStorePlatShareRule has filtered the entries.
                    DynamicObject[] detailEntitys = entitys.Where(e => !Convert.ToBoolean(e["FIsDeduct"])).ToArray();
                    if (detailEntitys != null && detailEntitys.Length > 0)
                    {
                        foreach (DynamicObject detail in detailEntitys)
                        {
                            int orgId = Convert.ToInt32(detail[idKey + "_Id"]);
                            string orgName = ((detail[idKey] as DynamicObject)["Name"]).ToString();
                            // Linear lookup by organization id: entries with org ids 5, 7, 5 give
                            // two groups in first-seen order, group 5 with two entries and group 7
                            // with one; each name comes from the group's first entry.
                            StoreOrderAccount groupEntity = groupEntitys.Find(b => b.OrgId == orgId);
                            if (groupEntity == null)
                            {
                                groupEntity = new StoreOrderAccount();
                                groupEntity.OrgId = orgId;
                                groupEntity.OrgName = orgName;
                                groupEntity.Entitys = new List<DynamicObject>();
                                groupEntitys.Add(groupEntity);//新建原子账款列表(销售/采购/补贴款一个账户)
                            }
                            groupEntity.Entitys.Add(detail);//累加数据
                        }//foreach
                    }
                }
            }
            return groupEntitys;
        }

        /// <summary>
        /// Returns the undeducted entries whose organization and department pair has a rule row
        /// with FRULEID 1 under a header valid on dt with status 'C'. One query covers every
        /// pending entry: each adds an (org, dept) condition joined by OR, so two entries give "(A)
        /// OR (B)". Audit passes only bills that hold at least one undeducted line, so the OR list
        /// it builds is not empty.
        /// </summary>
        private DynamicObjectCollection GetStorePlatShareRule(Context ctx, DynamicObjectCollection entities, DateTime dt)
        {
            // The result collection uses the same item type as the source entries and gets only
            // the matching entries.
            var dataCol = new DynamicObjectCollection(entities.DynamicCollectionItemPropertyType, null);
            var sb = new StringBuilder();
            foreach (DynamicObject dataEntity in entities)
            {
                //未扣款才能执行扣款
                if (!Convert.ToBoolean(dataEntity["FIsDeduct"]))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" OR ");
                    }
                    //获取分成规则
                    sb.Append($" (ENTD.FORGID={Convert.ToInt64(dataEntity["FOrgId_Id"])} AND ENTD.FDEPTID={Convert.ToInt64(dataEntity["FDeptId_Id"])}) ");
                }
            }

            // dt is inserted in its default string form; both date bounds are inclusive, so a rule
            // whose end date equals dt still applies.
            string sql = $@"
SELECT ENTD.FORGID,ENTD.FDEPTID,ENTD.FRULEID FROM {TABLE_STOREPLATSHARERULED} ENTD 
LEFT JOIN {TABLE_STOREPLATSHARERULE} ENT ON ENTD.FID=ENT.FID 
WHERE ENT.FBEGINDATE<='{dt}' AND ENT.FENDDATE>='{dt}' AND ENT.FDOCUMENTSTATUS='C' AND ({sb.ToString()})
";
            var sourceEntry = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);
            //方案能执行
            foreach (DynamicObject dataEntity in entities)
            {
                if (!Convert.ToBoolean(dataEntity["FIsDeduct"]))
                {
                    // A line matching several rule rows that each have FRULEID 1 is added once, at
                    // the first such row.
                    foreach (var item in sourceEntry)
                    {
                        // Compares the entry's org and department ids with each returned row; rows
                        // with another rule id are passed over and the search continues.
                        if (Convert.ToInt32(dataEntity["FORGID_ID"]) == Convert.ToInt32(item["FORGID"]) && Convert.ToInt32(dataEntity["FDEPTID_ID"]) == Convert.ToInt32(item["FDEPTID"]))
                        {
                            //规则二
                            if (Convert.ToInt32(item["FRULEID"]) == 1)
                            {
                                dataCol.Add(dataEntity);
                                break;
                            }
                        }
                    }
                }
            }
            return dataCol;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billDatas"></param>
        /// <param name="formId"></param>
        /// <param name="operationId"></param>
        public override void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            // Base auditing runs first; dt is today's date without time and is used for every
            // bill's rule lookup.
            base.Audit(ctx, billDatas, formId, operationId);
            DateTime dt = DateTime.Now.Date;
            // Keeps only bills with at least one undeducted entry; if none remain, the whole audit
            // fails.
            billDatas = billDatas.Where(e =>
            {
                var entitys = e[ENTITY] as DynamicObjectCollection;
                if (entitys == null || entitys.Count == 0)
                {
                    return false;
                }
                return entitys.Any(p => !Convert.ToBoolean(p["FIsDeduct"]));
            }).ToArray();
            if (billDatas == null || billDatas.Length == 0)
            {
                throw new KDException("NotFoundData", "没有可以执行扣款的数据！");
            }
            List<Tuple<DynamicObject, DynamicObjectCollection>> lst = new List<Tuple<DynamicObject, DynamicObjectCollection>>();
            // If the pending lines of any bill match no rule, the audit aborts with that bill's
            // number, before any account is loaded or changed and without writing bills already
            // checked.
            foreach (DynamicObject data in billDatas)
            {
                var entitys = data[ENTITY] as DynamicObjectCollection;
                DynamicObjectCollection temp = null;
                if (entitys != null && entitys.Count != 0)
                {
                    //获取分成规则
                    temp = GetStorePlatShareRule(ctx, entitys, dt);
                    if (temp != null && temp.Count > 0)
                    {
                        lst.Add(Tuple.Create(data, temp));
                    }
                }
                if (temp == null || temp.Count == 0)
                {
                    throw new KDException("NotFoundData", $"编号为[{data["BillNo"]}]的门店平台费用单，没有符合扣款规则的记录：组织和部门在[门店平台账款分成规则]中，有效期内，[适用规则]为规则二，才允许执行扣款！");
                }
            }

            List<StoreOrderAccount> groups = GroupEntitysByDetail(lst, OrgIdKey);//里面已经过滤掉没有满足扣款条件的账款单;
            StoreOrderAccountService accountService = new StoreOrderAccountService();
            // Loads account data into the groups before any subtraction and before
            // GetAvailableAmount is read for the flow records.
            accountService.LoadAccount(ctx, groups);

            List<FlowRecords> lstFlow = new List<FlowRecords>();
            List<int> needUpdateEntrys = new List<int>();
            foreach (StoreOrderAccount group in groups)
            {
                foreach (DynamicObject dataEntity in group.Entitys)
                {
                    //仅仅扣减已开发票账户账面余额
                    AccountType accountType = AccountType.Balance;
                    decimal dExpense = Convert.ToDecimal(dataEntity["FFEEAMOUNT"]);
                    // Zero or negative fees are left alone: no subtraction, no flow record, and
                    // FIsDeduct stays false, so such lines are picked up again on the next audit.
                    if (dExpense > 0)
                    {
                        group.SubtractAvailableValue(accountType, dExpense);
                        group.SetChangedStatus(accountType);
                        var Parent = dataEntity.Parent as DynamicObject;
                        FlowRecords flowRecords = new FlowRecords();
                        flowRecords.OrgId = group.OrgId;
                        flowRecords.FlowRecordsType = FlowRecordsType.Pay;
                        flowRecords.AccountType = accountType;
                        flowRecords.CurrencyId = 0;
                        flowRecords.PayAmount = dExpense;
                        // Read after this line's subtraction, so successive records of one group
                        // show the running amount.
                        flowRecords.AvailableAmount = group.GetAvailableAmount(accountType);
                        // The entry's Parent is the bill head, which supplies the bill type and
                        // the bill number.
                        flowRecords.BillTypeId = Convert.ToString(Parent["FBillTypeID_Id"]);
                        flowRecords.BillNO = Convert.ToString(Parent["BillNo"]);
                        flowRecords.FormOperationTypeId = 0;
                        lstFlow.Add(flowRecords);

                        //赋值上需扣款状态
                        dataEntity["FIsDeduct"] = 1;
                        needUpdateEntrys.Add(Convert.ToInt32(dataEntity["ID"]));
                    }
                }
                // Runs once per group, after all its lines have been subtracted.
                ValidateAccount(group);
            }
            FlowRecordsService service = new FlowRecordsService();
            // Flow records are saved first, then the account groups, then the entry flags.
            service.Save(ctx, lstFlow);
            accountService.Save(ctx, groups);
            UpdateStatus(ctx, needUpdateEntrys);
        }

        /// <summary>
        /// Builds one UPDATE from the queued entry ids joined by commas, so ids 11 and 12 give
        /// IN(11,12); with no ids, nothing is executed.
        /// </summary>
        private void UpdateStatus(Context ctx, List<int> needUpdateEntrys)
        {
            if (needUpdateEntrys.Count > 0)
            {
                var sql = string.Format("UPDATE T_SCMS_SHOPPLATFEED SET FISDEDUCT='1' WHERE FENTRYID IN({0}) ", string.Join(",", needUpdateEntrys));
                DBUtils.Execute(ctx, sql);
            }
        }
    }
}
