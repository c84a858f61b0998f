/*
 * Drives the edit form of a bill whose entry rows pair a food with an effective and expiry date
 * range, and whose sub-rows list the stores each entry applies to. When the bill is opened under a
 * using organization other than the one that created it, AfterBindData trims the entries down to
 * those that apply to that organization, then renumbers and saves the bill. Store lookups, by list
 * and by typed number, are limited through GetOrgFilter to permitted organizations not already
 * picked in other sub-rows. The save and row-audit buttons call SaveInValid, which cancels the
 * click when date ranges overlap, either within the bill or against saved bills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.SpecialService;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.ServiceHelper.Excel;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.SqlBuilder;

namespace IxbeNo.DE.Dining.Business.PlugIn.Forecast
{
    [Description("自定义万元销量插件")]
    public class CustomWYUsageEdit: AbstractBillPlugIn
    {
        #region 界面

        /// <summary>
        /// Handles the AfterBindData event of the AbstractBillPlugIn control.
        /// 数据绑定后
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // An unset organization yields id 0. Pruning only runs when the two ids differ, so a
            // bill opened by its creating organization is left whole.
            long lRealUseOrgId = CommonExpand.GetDynamicValue<long>(this.Model.GetValue("FUseOrgId") as DynamicObject, "Id", 0);
            long lCreateOrgId = CommonExpand.GetDynamicValue<long>(this.Model.GetValue("FCreateOrgId") as DynamicObject, "Id", 0);
            if (lRealUseOrgId != lCreateOrgId)
            {
                DynamicObjectCollection docEntrys = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
                // Walks backwards so that RemoveAt on the current entry does not shift entries
                // that have not been visited yet.
                for (int iEntryIndex = docEntrys.Count - 1; iEntryIndex >= 0; iEntryIndex--)
                {
                    DynamicObjectCollection docSubEntrys = docEntrys[iEntryIndex]["FSubEntity"] as DynamicObjectCollection;
                    // An entry with no sub-rows is kept unchanged.
                    if (docSubEntrys.Count == 0)
                    {
                        continue;
                    }
                    //只有一个子分录且门店为0时
                    if (docSubEntrys.Count == 1
                        && CommonExpand.GetDynamicValue<long>(docSubEntrys.First(), "Store_id", 0) == 0)
                    {
                        // The entry itself stays; only its placeholder sub-row with store 0 is
                        // dropped.
                        docSubEntrys.RemoveAt(0);
                        continue;
                    }
                    List<long> lstStore = docSubEntrys.Select(p => CommonExpand.GetDynamicValue<long>(p, "Store_id", 0)).ToList();
                    //当门店类型为指定门店时判断指定门店中是否存在当前组织,进行子分录的筛选,反之只保留操作组织分录
                    if (lstStore.Contains(lRealUseOrgId))
                    {
                        // Also walks backwards. For example, sub-rows with stores 7, 12 and 7
                        // under using organization 7 leave just the two rows for 7.
                        for (int iSubEntryIndex = docSubEntrys.Count - 1; iSubEntryIndex >= 0; iSubEntryIndex--)
                        {
                            if (lRealUseOrgId != CommonExpand.GetDynamicValue<long>(docSubEntrys[iSubEntryIndex], "Store_id", 0))
                            {
                                docSubEntrys.RemoveAt(iSubEntryIndex);
                            }
                        }
                    }
                    else
                    {
                        // No sub-row names the using organization, so the whole entry is removed
                        // from this organization's view.
                        docEntrys.RemoveAt(iEntryIndex);
                    }
                }
                // Removals leave gaps in Seq. Renumbering before the refresh and save makes the
                // grids and the stored bill run 1..n.
                InitEntrySeq();
                this.View.UpdateView("FEntity");
                this.View.UpdateView("FSubEntity");
                //解决使用组织变更后再保存仍然显示使用组织为单据创建组织问题
                this.View.Model.Save();
            }
        }

        /// <summary>
        /// Befores the F7 select.
        /// </summary>
        /// <param name="e">The <see cref="Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeF7SelectEventArgs"/> instance containing the event data.</param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // The key is upper-cased so that a field key in any letter case matches.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FSTORE":
                    // e.Row is the zero-based sub-row being edited; its own store is not excluded
                    // from the choices.
                    e.ListFilterParameter.Filter = DECommon.StringAppendAnd(e.ListFilterParameter.Filter, GetOrgFilter(e.Row));
                    break;
            }
        }

        /// <summary>
        /// Befores the set item value by number.
        /// </summary>
        /// <param name="e">The <see cref="Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeSetItemValueByNumberArgs"/> instance containing the event data.</param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FSTORE":
                    // The same filter applies when a store is typed in by number, so both ways of
                    // entering a store offer the same organizations.
                    e.Filter = DECommon.StringAppendAnd(e.Filter, GetOrgFilter(e.Row));
                    break;
            }
        }

        #endregion

        #region BarItemClick
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSPLITSAVE":
                case "TBSAVE":
                    StringBuilder sr = new StringBuilder();
                    // An empty row array makes SaveInValid check every entry row; a true result
                    // cancels the save.
                    e.Cancel = SaveInValid(new int[] { }, ref sr);
                    if (sr.Length > 0)
                    {
                        this.View.ShowErrMessage(sr.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// 分录上条形按钮操作
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBBATCHADD":
                    //将当前行的pos门店批量应用到其他没有此门店的行的pos门店
                    PolicyToMoreEntrysServiceHelper.ShareStoreToMoreParentEntry(
                        Context,
                        this.View,
                        "FEntity",
                        "FSubEntity",
                        "FStore",
                        "Store",
                        "FFoodId",
                        "FoodId",
                        "BaseDataField",
                        null,
                        "将行【{0}】的所选组织应用到食品行："
                        );
                    break;
                case "TBBATCHDELETE":
                    //将当前行的pos门店从其他有此门店的行的pos门店删除
                    PolicyToMoreEntrysServiceHelper.BatchDeleteStore(
                        Context,
                        this.View,
                        "FEntity",
                        "FSubEntity",
                        "FStore",
                        "Store",
                        "FFoodId",
                        "FoodId",
                        "BaseDataField",
                        null,
                        "将行【{0}】的所选组织从下列食品行中删除：");
                    break;
                case "TBROWAUDIT":
                case "TBUNROWCANCEL":
                    // GetSelectedRows returns zero-based grid indexes, which SaveInValid compares
                    // against Seq minus 1.
                    int[] selectRows = View.GetControl<EntryGrid>("FEntity").GetSelectedRows();
                    if (selectRows.Count() == 0)
                    {
                        this.View.ShowErrMessage("未选中行！");
                    }
                    StringBuilder sr = new StringBuilder();
                    // Only the selected rows are checked; any overlap cancels the audit or cancel
                    // action.
                    e.Cancel = SaveInValid(selectRows,ref sr);
                    if (sr.Length > 0)
                    {
                        this.View.ShowErrMessage(sr.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// 校验当前保存数据的组织/失效期是否重叠
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns>true -提示，false-继续保存操作</returns>
        private bool SaveInValid(int[] selectRows, ref StringBuilder errMsg)
        {
            //当前单据内部校验
            long ID = Convert.ToInt64(this.Model.DataObject["id"]);
            // Builds an inline table T with one row per (entry, store) to check, runs two overlap
            // queries on it, and writes one message line per conflict into errMsg.
            StringBuilder sb = new StringBuilder();
            // The seed row gives T a body even when no row qualifies, and lets each added row
            // start with Union All. Its food id 0 never meets a real row, because rows with food
            // id 0 are skipped.
            sb.Append(@"Select 0 FUSEORGID,0 FID,0 FSEQ,0 FFOODID,GETDATE() FEFFECTIVEDATE,GETDATE() FEXPIRYDATE,0 FSTORE");
            long lUseOrgId = Convert.ToInt64(this.Model.DataObject["UseOrgId_id"]);
            DynamicObjectCollection FEntity = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
            foreach (DynamicObject rowEntry in FEntity)
            {
                int seq = CommonExpand.GetDynamicValue<int>(rowEntry, "seq");
                // Seq is one-based and selectRows are grid indexes, hence seq - 1. With an empty
                // selection no row is skipped.
                if(selectRows.Count() >0 && ! selectRows.Contains(seq - 1))
                {
                    continue;
                }
                DateTime ExpiryDate = CommonExpand.GetDynamicValue<DateTime>(rowEntry, "ExpiryDate");
                //如果行失效期小于当前日期-不参与任何校验
                DateTime systemDateTime = TimeServiceHelper.GetSystemDateTime(this.Context);
                // A row expiring today passes, since expiry plus one day is still ahead. A row
                // that expired yesterday is skipped once the current day has begun.
                if (ExpiryDate.AddDays(1) < systemDateTime)
                    continue;
                long lFoodId = CommonExpand.GetDynamicValue<long>(rowEntry, "foodId_Id");
                // Rows without a food take no part in either check.
                if (lFoodId == 0)
                    continue;
                DateTime EffectiveDate = CommonExpand.GetDynamicValue<DateTime>(rowEntry, "EffectiveDate");
                DynamicObjectCollection FSubEntity = rowEntry["FSubEntity"] as DynamicObjectCollection;
                //如果指定了门店-循环操作门店
                if (FSubEntity.Any(p => CommonExpand.GetDynamicValue<long>(p, "store_Id", 0) != 0))
                {
                    foreach (DynamicObject storeEntry in FSubEntity)
                    {
                        long storeId = CommonExpand.GetDynamicValue<long>(storeEntry, "store_Id", 0);
                        if (storeId == 0)
                            continue;
                        // The dates are written into quoted SQL literals using DateTime's default
                        // string form.
                        sb.AppendFormat(@" Union All Select {0},{1},{2},{3},'{4}','{5}',{6}",
                            lUseOrgId, ID, seq, lFoodId, EffectiveDate, ExpiryDate, storeId);
                    }
                    // Skips the all-stores row below, so an entry with stores never also produces
                    // a store-0 row.
                    continue;
                }
                //如果是所有门店 门店记为0
                sb.AppendFormat(@" Union All Select {0},{1},{2},{3},'{4}','{5}',0",
                    lUseOrgId, ID, seq, lFoodId, EffectiveDate, ExpiryDate);
            }
            // Self-joins T to find pairs with a different Seq, the same food, an equal store value
            // and overlapping ranges. Each clashing pair comes back twice, once from each side.
            // Store 0 only meets store 0, and rows whose organization or food lacks a name in the
            // log locale drop out of the inner joins.
            string sql = string.Format(@"/*dialect*/WITH T AS({0}) 
            SELECT TOrgL.FNAME OrgName,ST.FSEQ SEQ,T.FSEQ,TFoodL.FNAME FoodName,TOrgL2.FNAME ApplyOrgName
            FROM T ST            
            INNER JOIN T ON ST.FSEQ <> T.FSEQ AND ST.FFOODID = T.FFOODID 
                AND (ST.FEFFECTIVEDATE BETWEEN T.FEFFECTIVEDATE AND T.FEXPIRYDATE 
	                OR ST.FEXPIRYDATE BETWEEN T.FEFFECTIVEDATE AND T.FEXPIRYDATE 
	                OR (ST.FEFFECTIVEDATE <= T.FEFFECTIVEDATE AND ST.FEXPIRYDATE >= T.FEXPIRYDATE))
                AND ST.FSTORE = T.FSTORE
            INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FUSEORGID AND TOrgL.FLOCALEID = {1}
            INNER JOIN POS_FoodDEF_L TFoodL ON TFoodL.FOODID = T.FFOODID AND TFoodL.FLOCALEID = {1}
            LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}"
            , sb.ToString(), this.Context.LogLocale.LCID);
            
            DynamicObjectCollection docNoteInValid = DBUtils.ExecuteDynamicObject(this.Context, sql);

            //与数据库的重新校验
            sql = string.Format(@"/*dialect*/WITH T AS({0}) 
            SELECT TSC.FNUMBER,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TFoodL.FNAME FoodName,TOrgL2.FNAME ApplyOrgName
            FROM  T_SCMS_CustWYUsage TSC
            INNER JOIN T_SCMS_CustWYUsageEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
            LEFT JOIN T_SCMS_CustWYUsageSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
            INNER JOIN T ON T.FUSEORGID = TSC.FUSEORGID AND T.FFOODID = TSCE.FFOODID AND T.FID <> TSC.FID 
            AND (T.FEFFECTIVEDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                OR T.FEXPIRYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                OR (T.FEFFECTIVEDATE <= TSCE.FEFFECTIVEDATE AND T.FEXPIRYDATE >= TSCE.FEXPIRYDATE))
            AND ((TSCES.FSTORE IS NULL AND T.FSTORE = 0)
                OR (TSCES.FSTORE = T.FSTORE))
            INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FUSEORGID AND TOrgL.FLOCALEID = {1}
            INNER JOIN POS_FoodDEF_L TFoodL ON TFoodL.FOODID = T.FFOODID AND TFoodL.FLOCALEID = {1}
            LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {1}
            WHERE TSC.FDOCUMENTSTATUS = 'C' AND TSC.FFORBIDSTATUS = 'A' ", sb.ToString(), this.Context.LogLocale.LCID);
            // The query just built matches T against saved bills in document status 'C' and forbid
            // status 'A' that share the using organization and food. The current bill is left out
            // through FID; saved entries expiring before today are ignored. A saved entry with no
            // sub-row pairs with T's store 0, and otherwise stores must be equal.
            DynamicObjectCollection docValid = DBUtils.ExecuteDynamicObject(this.Context, sql);

            // Returning false leaves errMsg empty and lets the operation go on.
            if (docNoteInValid.Count == 0 && docValid.Count == 0) { return false; }

            if (docNoteInValid.Count > 0)
            {
                errMsg.AppendLine("操作数据内部校验：");
            }
            foreach (DynamicObject dyO in docNoteInValid)
            {
                // A null store name comes from store 0 via the left join and is shown as the
                // all-stores text.
                string OrgName = "所有门店";
                if (!ObjectUtils.IsNullOrEmpty(dyO["ApplyOrgName"]))
                {
                    OrgName = dyO["ApplyOrgName"].ToString();
                }

                // FSEQ is the row of T being checked, and SEQ is the row it clashes with.
                errMsg.AppendFormat("组织【{0}】行【{1}】食品【{2}】适用门店【{3}】与行【{4}】有效期重叠，请确认！",
                    dyO["OrgName"].ToString(),
                    dyO["FSEQ"].ToString(),
                    dyO["FoodName"].ToString(),
                    OrgName,
                    dyO["SEQ"].ToString());
                errMsg.AppendLine("");
            }

            if (docValid.Count > 0)
            {
                errMsg.AppendLine("操作数据与已审核未禁用数据校验：");
            }
            foreach (DynamicObject dyN in docValid)
            {
                string OrgName = "所有门店";
                if (!ObjectUtils.IsNullOrEmpty(dyN["ApplyOrgName"]))
                {
                    OrgName = dyN["ApplyOrgName"].ToString();
                }
                // FNUMBER and SEQ name the saved bill and the entry row of that bill that
                // overlaps.
                errMsg.AppendFormat("组织【{0}】行【{1}】食品【{2}】适用门店【{3}】与编码【{4}】行【{5}】有效期重叠，请确认！",
                    dyN["OrgName"].ToString(),
                    dyN["FSEQ"].ToString(),
                    dyN["FoodName"].ToString(),
                    OrgName,
                    dyN["FNUMBER"].ToString(),
                    dyN["SEQ"].ToString());
                errMsg.AppendLine("");
            }
            return true;
        }
        #endregion

        /// <summary>
        /// POS门店基础资料过滤
        /// </summary>
        /// <returns></returns>
        private string GetOrgFilter(int subRowIndex)
        {
            // Returns an SQL condition on FOrgId: the organizations from GetPermissionOrg, minus
            // the stores already chosen in the other sub-rows.
            List<long> orgList = CommonServiceHelper.GetPermissionOrg(this.Context, this.View);
            // Seq is one-based, so the edited sub-row is the one whose seq equals index + 1.
            int subRowSeq = subRowIndex + 1;
            EntryEntity esEntity = this.View.BusinessInfo.GetEntryEntity("FSubEntity");
            DynamicObjectCollection esCollection = this.View.Model.GetEntityDataObject(esEntity) as DynamicObjectCollection;
            //获取当前分录下其他行POS门店
            List<long> lstStore = esCollection.Where(p => Convert.ToInt32(p["seq"]) != subRowSeq
                && CommonExpand.GetDynamicValue<long>(p, "Store_Id") != 0)
                .Select(x => CommonExpand.GetDynamicValue<long>(x, "Store_Id")).ToList();
            if (lstStore.Count > 0)
            {
                // Only the first match is removed from orgList. For example, permitted
                // organizations 101, 102 and 103 with 102 used elsewhere give " FOrgId IN
                // (101,103)".
                lstStore.ForEach(p => orgList.Remove(p));
            }
            if (orgList.Count <= 0)
            {
                // An empty result gives a filter that matches nothing.
                return " 1 = 0";
            }
            return string.Format(" FOrgId IN ({0})", string.Join(",", orgList));
        }

        /// <summary>
        /// 初始化行号
        /// </summary>
        private void InitEntrySeq()
        {
            DynamicObjectCollection docEntrys = this.Model.DataObject["FEntity"] as DynamicObjectCollection;
            for (int iEntryIndex = 0; iEntryIndex < docEntrys.Count; iEntryIndex++)
            {
                // Writes 1..n in the current collection order.
                docEntrys[iEntryIndex]["Seq"] = iEntryIndex + 1;
            }
        }

    }
}
