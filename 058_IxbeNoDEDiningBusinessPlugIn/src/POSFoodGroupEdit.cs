/*
 * Extends the food group bill form, whose grid FEntity lists the group's foods. Food lookups are
 * limited to the chosen food kind, and the kind cannot be changed while foods are in the grid,
 * unless a row in T_DE_FOODKINDCTRL has a positive FCTRLID. Rows whose FHidField equals "B" are
 * taken out of the grid after binding and kept in hideDynamicObjectList. BeforeSave validates the
 * visible rows against the organisations the group is allocated to, then appends the held rows
 * back so they are saved, and AfterSave hides them again. The static dict holds the nested-entry
 * settings used by row clicks and the food lookup filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("食品子类表单插件")]
    public class POSFoodGroupEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Maps an upper-case field key to the nested-entry settings for that field; only "FFOOD"
        /// is registered, and the map is shared by every form instance.
        /// </summary>
        private static Dictionary<string, NestedEntryEventArgs> dict;

        /// <summary>
        /// A static constructor runs once per type, so the map is filled before any instance
        /// handles an event.
        /// </summary>
        static POSFoodGroupEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                dict.Add("FFOOD", new NestedEntryEventArgs()
                {
                    Name = "FFOOD",
                    PrimaryKey = "FoodID",
                    ForeignKey = string.Empty,
                    MapObjKey = "Food",
                    HostEntry = "FENTITY"
                });
            }
        }

        /// <summary>
        /// Upper-cases the grid key so the match does not depend on case. A click on a FENTITY row
        /// passes the FFOOD settings to SetCurrentRowKey; clicks on other grids do nothing extra.
        /// </summary>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            string entryKey = e.Key.ToUpper();

            switch (entryKey)
            {
                case "FENTITY":
                    this.SetCurrentRowKey(e, dict["FFOOD"]);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both branches work on the upper-cased field key; fields other than FFOOD and FFOODKIND
        /// fall through the switch and the lookup opens unchanged.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string fieldKey = e.FieldKey.ToUpper();
            switch (fieldKey)
            {
                case "FFOOD":
                    // A food lookup without a kind is cancelled, because the kind filter below
                    // needs the kind's Id.
                    if (this.View.Model.GetValue("FFoodKind") == null)
                    {
                        this.View.ShowWarnningMessage("请先选择食品类别！");
                        e.Cancel = true;
                        return;
                    }
                    // Starts from the sub-entry filter built from the FFOOD settings for the row
                    // being edited.
                    string baseFilter = this.GetSubEntityFilter(dict[fieldKey], e.Row);
                    // The first FCTRLID of T_DE_FOODKINDCTRL decides the mode. When it is 0, or
                    // the query returns nothing (0 is the default), foods are further limited to
                    // the selected kind's Id.
                    if (DBUtils.ExecuteScalar<int>(this.Context, "SELECT FCTRLID FROM T_DE_FOODKINDCTRL", 0) == 0)
                    {
                        DynamicObject itemData = this.View.Model.GetValue("FFoodKind") as DynamicObject;
                        baseFilter = baseFilter + " AND KINDNO = " + Convert.ToInt64(itemData["Id"]);
                    }
                    // An empty list filter takes the built filter as it is; otherwise the two are
                    // joined with AND so that any existing condition still applies.
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += baseFilter;
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += " AND " + baseFilter;
                    }
                    break;
                // When FCTRLID is positive the kind can change freely. Otherwise the change is
                // refused while the grid holds foods. For example, one row with Food_Id "0" is
                // still allowed, but two rows, or one row with a real food, are not.
                case "FFOODKIND":
                    if (DBUtils.ExecuteScalar<int>(this.Context, "SELECT FCTRLID FROM T_DE_FOODKINDCTRL", 0) > 0)
                    {
                        return;
                    }
                    var entryCollection = this.GetEntryItems("FEntity");
                    if (entryCollection.Count > 1 || (entryCollection.Count == 1 && entryCollection[0]["Food_Id"].ToString() != "0"))
                    {
                        this.View.ShowWarnningMessage("需要将组内食品清空后，才能修改食品类别！");
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Validation and the hidden-row restore both happen here, so a cancelled save leaves the
        /// held rows out of the grid. Only the visible rows are checked, because the hidden ones
        /// are appended afterwards.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            var dataObjectCollection = this.GetEntryItems("FEntity");
            OperateResultCollection results = new OperateResultCollection();
            // With no visible rows the three checks, the message display and the FHidField refresh
            // are all skipped.
            if (dataObjectCollection.Count > 0)
            {
                //检查POS食品类别有效性、分录食品分配策略、使用组织中重复食品
                if (this.CheckPosFoodKindEffectiveness(results)
                    || this.CheckPosFoodIsAllocate(dataObjectCollection, results)
                    || this.CheckUseOrgExistsSameFoods(dataObjectCollection, results))
                {
                    // The checks are joined with ||, so the first one that fails stops the rest.
                    // The results then hold only that check's messages.
                    e.Cancel = true;
                }
                // A single result is shown as a plain or an error message according to its
                // SuccessStatus; two or more go to the combined operation-result view.
                if (results.Count == 1)
                {
                    if (results[0].SuccessStatus)
                    {
                        this.View.ShowMessage(results[0].Message);
                    }
                    else
                    {
                        this.View.ShowErrMessage(results[0].Message);
                    }
                }
                else if (results.Count >= 1)
                {
                    this.View.ShowOperateResult(results);
                }
                // Copies each visible row's current FFORBIDSTATUS from POS_FOODDEF into FHidField.
                // The row index moves in step with the foreach, so each value lands on its own
                // row.
                int rowCountIndex = 0;
                foreach (var row in dataObjectCollection)
                {
                    var sql = "SELECT FFORBIDSTATUS FROM POS_FOODDEF WHERE FOODID = " + Convert.ToInt64(row["Food_Id"]);
                    // "B" is passed as the default value when the query gives no result, for
                    // example for a row whose Food_Id has no POS_FOODDEF record.
                    var status = DBUtils.ExecuteScalar<string>(this.Context, sql, "B");
                    this.View.Model.SetValue("FHidField", status, rowCountIndex);
                    rowCountIndex++;
                }
            }
            // The held rows are put back only on a save that goes ahead, so they are stored with
            // the bill even though the user never saw them.
            if (!e.Cancel && hideDynamicObjectList.Count > 0)
            {
                int rowCount = this.View.Model.GetEntryRowCount("FEntity");
                Entity entity = this.View.BusinessInfo.GetEntity("FEntity");
                for (var i = 0; i < hideDynamicObjectList.Count; i++)
                {
                    // New rows go after the visible ones. For example, with 3 visible rows and 2
                    // held rows, the held rows are created at indexes 3 and 4, and each gets its
                    // status refreshed at the same index.
                    this.View.Model.CreateNewEntryRow(entity, rowCount + i, hideDynamicObjectList[i]);
                    var hidSql = "SELECT FFORBIDSTATUS FROM POS_FOODDEF WHERE FOODID = " + Convert.ToInt64(hideDynamicObjectList[i]["Food_Id"]);
                    this.View.Model.SetValue("FHidField", DBUtils.ExecuteScalar<string>(this.Context, hidSql, "B"), rowCount + i);
                }
            }
        }

        /// <summary>
        /// Clearing the list before re-hiding lets HideTheForbidenFood rebuild it from the rows
        /// just saved. This only happens when rows were held before the save.
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            if (hideDynamicObjectList.Count > 0)
            {
                hideDynamicObjectList.Clear();
                HideTheForbidenFood();
            }
        }

        /// <summary>
        /// Runs on every data bind, so rows with FHidField "B" are removed from view as soon as the
        /// bill is shown.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            HideTheForbidenFood();
        }

        /// <summary>
        /// Moves each grid row with FHidField "B" into hideDynamicObjectList and deletes it from
        /// the model, then refreshes the grid once at the end.
        /// </summary>
        private void HideTheForbidenFood()
        {
            var sourceCollection = this.GetEntryItems("FEntity");
            if (sourceCollection.Count > 0)
            {
                // The loop walks backwards so that deleting row i does not shift the indexes of
                // rows not yet visited.
                for (var i = sourceCollection.Count - 1; i >= 0; i--)
                {
                    var hidField = sourceCollection[i]["FHidField"];
                    if ((hidField != null) && (hidField.ToString() == "B"))
                    {
                        // Matches on the row's Id, so a row already held from an earlier bind is
                        // not added twice.
                        if (!(hideDynamicObjectList.Where(x => x["Id"].ToString() == sourceCollection[i]["Id"].ToString()).Count() > 0))
                        {
                            hideDynamicObjectList.Add(sourceCollection[i]);
                        }
                        this.View.Model.DeleteEntryRow("FEntity", i);
                    }
                }
                this.View.UpdateView("FEntity");
            }
        }

        /// <summary>
        /// Holds the removed rows for this form instance between AfterBindData or AfterSave and the
        /// next BeforeSave.
        /// </summary>
        private List<DynamicObject> hideDynamicObjectList = new List<DynamicObject>();

        #region 检查POS食品类别有效性
        /// <summary>
        /// 检查POS食品类别有效性
        /// </summary>
        /// <param name="results">错误信息</param>
        /// <returns></returns>
        private bool CheckPosFoodKindEffectiveness(OperateResultCollection results)
        {
            // Runs only when the form is opened for editing; in any other status the check passes.
            // Compares the group's allocation targets with the food kind chosen on the header.
            if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.EDIT)
            {
                var masterId = Convert.ToInt64(View.Model.DataObject["Id"]);
                // KindNo_Id is the selected kind, matched against the FMASTERID of POS_FOODKIND
                // rows.
                var kindNo = Convert.ToInt64(View.Model.DataObject["KindNo_Id"]);
                //查询分配到当前组织下的没有食品类别
                var sql = string.Format(
                                       @"SELECT  ORGL.FNAME
FROM    T_ORG_BASEDATAALLOCATEENTRY TOBA
        INNER JOIN dbo.T_ORG_ORGANIZATIONS_L ORGL ON TOBA.FDESTORGID = ORGL.FORGID
        INNER JOIN ( SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
                     FROM   T_ORG_BDCtrlPolicy TOB
                            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
                            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                              AND FKEY = 'FFoodKind'
                                                              AND FCONTROLTYPEID = 1
                                                              AND FLOCKED = 1
                     WHERE  FBASEDATATYPEID = 'DE_TALNOVEL_POSFoodGroup'
                   ) a ON a.FTARGETORGID = toba.FDESTORGID
WHERE   NOT EXISTS ( SELECT 1
                     FROM   POS_FOODKIND P
                     WHERE  P.FUSEORGID = TOBA.FDESTORGID
                            AND P.FDOCUMENTSTATUS = 'C'
                            AND P.FFORBIDSTATUS = 'A'
                            AND P.FMASTERID = {0} )
        AND FFORMID = 'DE_TALNOVEL_POSFoodGroup'
        AND TOBA.FSOURCEID = {1}", kindNo, masterId);
                // Each name returned is an organisation the group is allocated to, under a locked
                // FFoodKind control policy of type 1, that has no POS_FOODKIND row for this kind
                // with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'.
                var checkOrgs = DBUtils.ExecuteEnumerable(this.Context, sql).Select(x => x[0].ToString()).ToArray();
                if (checkOrgs.Length > 0)
                {
                    foreach (var item in checkOrgs)
                    {
                        OperateResult result = new OperateResult()
                        {
                            PKValue = "0",
                            Name = "食品类别分配异常",
                            SuccessStatus = false,
                            Message = $"食品类别未分配至组织【{item}】，或已分配的食品类别未审核或被禁用！"
                        };
                        results.Add(result);
                    }
                    // Returns true after adding one failed result for each organisation found,
                    // which makes BeforeSave cancel.
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 检查分录食品分配策略
        /// <summary>
        /// 检查分录食品分配策略
        /// </summary>
        /// <param name="dataObjectCollection">分录</param>
        /// <param name="results">错误信息</param>
        /// <returns></returns>
        private bool CheckPosFoodIsAllocate(DynamicObjectCollection dataObjectCollection, OperateResultCollection results)
        {
            var isCanceled = false;
            // Runs only in edit status and returns true when at least one food is missing from at
            // least one target organisation. All gaps are collected rather than stopping at the
            // first one.
            if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.EDIT)
            {
                var masterId = Convert.ToInt64(View.Model.DataObject["Id"]);
                //查询分配到当前组织下的没有食品
                var sql = string.Format(@"SELECT  ORGL.FORGID, ORGL.FNAME
FROM    T_ORG_BASEDATAALLOCATEENTRY TOBA
        INNER JOIN dbo.T_ORG_ORGANIZATIONS_L ORGL ON TOBA.FDESTORGID = ORGL.FORGID
        INNER JOIN ( SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
                     FROM   T_ORG_BDCtrlPolicy TOB
                            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
                            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                              AND FKEY = 'FFood'
                                                              AND FCONTROLTYPEID = 1
                                                              AND FLOCKED = 1
                     WHERE  FBASEDATATYPEID = 'DE_TALNOVEL_POSFoodGroup'
                   ) a ON a.FTARGETORGID = toba.FDESTORGID
WHERE   FFORMID = 'DE_TALNOVEL_POSFoodGroup'
        AND TOBA.FSOURCEID = {0}", masterId);
                // Target organisations (FORGID, FNAME) that the group is allocated to under a
                // locked FFood control policy of type 1.
                var orgs = DBUtils.ExecuteDynamicObject(this.Context, sql);
                foreach (var row in dataObjectCollection)
                {
                    // Rows without a food are skipped, so blank grid lines never produce errors.
                    if (row["Food"] == null)
                    {
                        continue;
                    }
                    // The use organisations that have this food with FDOCUMENTSTATUS 'C' and
                    // FFORBIDSTATUS 'A'.
                    sql = string.Format(@"SELECT  FUSEORGID
FROM    POS_FOODDEF P
WHERE   P.FDOCUMENTSTATUS = 'C'
        AND P.FFORBIDSTATUS = 'A'
        AND P.FMASTERID = {0}", Convert.ToInt64(row["Food_Id"]));
                    var foods = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    // Checks each target organisation for a matching use organisation. For
                    // example, with targets {101, 102} and food use organisations {101}, one error
                    // is added, for 102.
                    foreach (var org in orgs)
                    {
                        var isAllocated = false;
                        foreach (var food in foods)
                        {
                            if (org["FORGID"].ToString() == food["FUSEORGID"].ToString())
                            {
                                isAllocated = true;
                                break;
                            }
                        }
                        if (!isAllocated)
                        {
                            OperateResult result = new OperateResult()
                            {
                                PKValue = "0",
                                Name = "食品分配异常",
                                SuccessStatus = false,
                                Message = $"食品【{((DynamicObject)row["Food"])["Name"]}】未分配至组织【{org["FNAME"]}】，或已分配的食品未审核或被禁用！"
                            };
                            results.Add(result);
                            isCanceled = true;
                        }
                    }
                }
            }
            return isCanceled;
        }

        /// <summary>
        /// Builds one line naming an organisation and a food, ending in a newline.
        /// </summary>
        private string SetMsg(string dept, string foodName)
        {
            return string.Format("组织【{0}】下未分配食品【{1}】！\n", dept, foodName);
        }
        #endregion

        #region 检查使用组织中重复食品
        public bool CheckUseOrgExistsSameFoods(DynamicObjectCollection sourceCollection, OperateResultCollection results)
        {
            // Runs only in edit status. It looks in the groups allocated from this one for foods
            // that the current grid would duplicate.
            if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.EDIT)
            {
                var masterId = Convert.ToInt64(View.Model.DataObject["Id"]);
                var sql = string.Format(
                                        @"/*dialect*/ if exists(select 1 from SysColumns where name='FMasterId' and ID=Object_ID('POS_FoodGroupFood'))
                BEGIN SELECT FEntryId FROM POS_FoodGroupFood WHERE FID = {0} END;", masterId); //特殊处理，防止在单据处于保存状态

                var listOldFoods = DBUtils.ExecuteDynamicObject(this.Context, sql);
                // The query returns rows only when POS_FoodGroupFood has an FMasterId column and
                // this group has stored food entries. With no rows the check passes.
                if (listOldFoods.Count() == 0)
                {
                    return false;
                }
                // Entry ids already stored and food ids of all visible rows. Rows whose entry Id
                // is not stored yet, that is rows added since the last save, give
                // listRepeatFoodIds.
                var listOldFoodIds = listOldFoods.Select(x => Convert.ToInt64(x["FEntryId"])).ToList();
                var listNewFoodIds = sourceCollection.Select(x => Convert.ToInt64(x["Food_Id"])).ToList();
                var listRepeatFoodIds = sourceCollection.Where(x => !listOldFoodIds.Contains(Convert.ToInt64(x["Id"]))).Select(s => Convert.ToInt64(s["Food_Id"])).ToList();
                // CTE A lists active target organisations of the FFood policy together with their
                // lock flag. The first SELECT finds, in groups allocated from this one to locked
                // organisations, entries with FMASTERID 0 whose food master is in the grid. Names
                // come in the user's locale. BeforeSave only calls this with a non-empty grid, so
                // the IN list has values.
                sql = string.Format(@"/*dialect*/ WITH A AS(
SELECT TOBT.FTARGETORGID, FLOCKED  from T_ORG_BDCtrlPolicy TOB
INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND TOBP.FKEY = 'FFood' AND TOBP.FCONTROLTYPEID = 1 
INNER JOIN dbo.T_ORG_ORGANIZATIONS ORG ON TOBT.FTARGETORGID = ORG.FORGID AND ORG.FDOCUMENTSTATUS = 'C' AND ORG.FFORBIDSTATUS = 'A'
WHERE TOB.FBASEDATATYPEID = 'DE_TALNOVEL_POSFoodGroup')--食品分组的食品需要携带的部门
SELECT TOO_L.FNAME ORGNAME, DEFL.FNAME FOODNAME FROM POS_FOODGROUPFOOD FGF
INNER JOIN POS_FOODDEF DEF ON FGF.FOODID = DEF.FOODID
INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON FGF.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_POSFoodGroup' AND FSOURCEID = {0}
INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND A.FLOCKED = 1
LEFT JOIN POS_FOODDEF_L DEFL ON DEF.FOODID = DEFL.FOODID AND DEFL.FLOCALEID = {1}
LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON A.FTARGETORGID = TOO_L.FORGID AND TOO_L.FLOCALEID = {1}
WHERE FGF.FMASTERID = 0 AND DEF.FMASTERID IN ({2})", masterId, this.Context.UserLocale.LCID, string.Join(",", listNewFoodIds));
                // Newly added foods are also checked against unlocked target organisations, with
                // no FMASTERID filter, through a UNION ALL on the same CTE.
                if (listRepeatFoodIds.Count > 0)
                {
                    sql += string.Format(@"UNION ALL SELECT TOO_L.FNAME ORGNAME, DEFL.FNAME FOODNAME FROM POS_FOODGROUPFOOD FGF
INNER JOIN POS_FOODDEF DEF ON FGF.FOODID = DEF.FOODID
INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON FGF.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_POSFoodGroup' AND FSOURCEID = {0}
INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND A.FLOCKED = 0
LEFT JOIN POS_FOODDEF_L DEFL ON DEF.FOODID = DEFL.FOODID AND DEFL.FLOCALEID = {1}
LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON A.FTARGETORGID = TOO_L.FORGID AND TOO_L.FLOCALEID = {1}
WHERE DEF.FMASTERID IN ({2})", masterId, this.Context.UserLocale.LCID, string.Join(",", listRepeatFoodIds));
                }
                var resultCheckout = DBUtils.ExecuteDynamicObject(this.Context, sql);
                // No clashes means the check passes; otherwise each returned row becomes one
                // failed result naming its organisation and food, and the method returns true.
                if (resultCheckout.Count() == 0)
                {
                    return false;
                }
                foreach (var row in resultCheckout)
                {
                    OperateResult result = new OperateResult()
                    {
                        PKValue = "0",
                        Name = "食品携带异常",
                        SuccessStatus = false,
                        Message = $"使用组织【{row["ORGNAME"]}】中已存在食品【{row["FOODNAME"]}】"
                    };
                    results.Add(result);
                }
                return true;
            }
            return false;
        }
        #endregion

        #region
        /// <summary>
        /// Brings this group's stored food entries into line with the POS_FOODDEF_POSGROUP links,
        /// inside a single transaction scope.
        /// </summary>
        private void SyncFoodGroupFood()
        {
            var posGroupId = Convert.ToInt64(((DynamicObject)this.View.Model.DataObject)["Id"]);
            IDBService dBService = ServiceFactory.GetService<IDBService>(this.Context);
            using (var tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                try
                {
                    var entryids = "";
                    // Finds entries of this group that have no POS_FOODDEF_POSGROUP link to a food
                    // with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'.
                    var sql = "SELECT FG.FENTRYID FROM POS_FOODGROUPFOOD FG WHERE NOT EXISTS( \r\n" +
                        "SELECT * FROM POS_FOODDEF_POSGROUP PG \r\n" +
                        "INNER JOIN POS_FOODDEF FOOD ON PG.FOODID = FOOD.FOODID AND FOOD.FDOCUMENTSTATUS = 'C' AND FOOD.FFORBIDSTATUS = 'A'\r\n" +
                        "WHERE PG.FoodID = FG.FOODID AND PG.FPOSFOODGROUP = FG.FID)\r\n" +
                        "AND FG.FID = " + posGroupId;

                    var deleteEntries = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    if (deleteEntries.Count > 0)
                    {
                        foreach (var del in deleteEntries)
                        {
                            entryids += del["FENTRYID"].ToString() + ",";
                        }
                        // Entry ids are joined with commas and the trailing comma is removed. For
                        // example, entries 5 and 9 give "5,9", ready for the IN lists below.
                        entryids = entryids.TrimEnd(',');
                        // Logs each entry being removed in POS_FOODGROUPFOOD_Del, with a new GUID,
                        // the time and the group's use organisation, in the same batch that
                        // deletes the entries.
                        sql = string.Format(@"/*dialect*/ INSERT POS_FOODGROUPFOOD_Del(FGUIID,FID,FMODIFYDATE,FSHOPID)
SELECT NEWID(), FENTRYID, GETDATE(), HA.FUSEORGID FROM POS_FOODGROUPFOOD D
INNER JOIN POS_FoodGroup HA ON HA.FID = D.FID
WHERE D.FENTRYID IN ({0})
AND HA.FID = {1}
DELETE FROM POS_FOODGROUPFOOD WHERE FENTRYID IN ({0}) AND FID = {1}", entryids, posGroupId);
                        DBUtils.Execute(this.Context, sql);
                    }
                    // Finds foods linked to this group in POS_FOODDEF_POSGROUP that have no entry
                    // tied to a food with status 'C' and 'A'.
                    sql = string.Format(@"SELECT PG.FOODID FROM POS_FOODDEF_POSGROUP PG 
WHERE NOT EXISTS (SELECT * FROM POS_FOODGROUPFOOD FGF 
INNER JOIN POS_FOODDEF FOOD ON FGF.FOODID = FOOD.FOODID AND FOOD.FDOCUMENTSTATUS = 'C' AND FOOD.FFORBIDSTATUS = 'A'
WHERE PG.FOODID = FGF.FOODID AND PG.FPOSFOODGROUP = FGF.FID ) AND PG.FPOSFOODGROUP = {0}", posGroupId);
                    var newEntries = DBUtils.ExecuteDynamicObject(this.Context, sql);

                    foreach (var data in newEntries)
                    {
                        // Requests one id from the POS_FOODGROUPFOOD sequence for each new entry.
                        var entryid = dBService.GetSequenceInt64(this.Context, "POS_FOODGROUPFOOD", 1).First();
                        // The IF NOT EXISTS guard on FID and FOODID stops a second entry for a
                        // food the group already holds.
                        sql = string.Format(@"/*dialect*/ IF NOT EXISTS (SELECT 1 FROM POS_FOODGROUPFOOD WHERE FID = {0} AND FOODID = {2})
INSERT INTO POS_FOODGROUPFOOD ( FID , FENTRYID , FOODID )VALUES ( {0} , {1} , {2} )", posGroupId, entryid, data["FOODID"]);
                        DBUtils.Execute(this.Context, sql);
                    }

                    // Complete is reached only when every statement above has run without an
                    // exception.
                    tran.Complete();
                }
                catch
                {
                    tran.Dispose();
                }
            }
        }
        #endregion
    }
}
