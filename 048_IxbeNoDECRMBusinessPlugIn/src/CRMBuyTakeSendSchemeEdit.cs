/*
 * Form plug-in for a non-member buy-and-send scheme. It narrows the send-food picker by the
 * current sub-entry row and shows the date and applicable-organization controls only when the
 * FCbYunDT flag is ticked. While the flag is on, it checks that no other scheme row shares this
 * number. On save it rejects an empty send detail and conflicting duplicate food rows. With the
 * flag on, save also rejects bad dates, missing or duplicate organizations, and date overlaps with
 * other active flagged schemes. It also keeps each row's FMaxQty no greater than FSendQty, and
 * lets the forbid button run the shared scheme-in-bill check.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 非会员买送方案资料插件
    /// </summary>
    [Description("非会员买送方案资料插件"), HotUpdate]
    public class CRMBuyTakeSendSchemeEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Key of the tab control that holds the applicable organizations. SetControl shows or
        /// hides it together with the start and end date fields.
        /// </summary>
        private String applyOrgControlName = "FTab_JALMEREN_P";
        /// <summary>
        /// Static map from an upper-case field key to its nested-entry settings. BeforeF7Select
        /// looks it up by that key, so keys must be stored in upper case.
        /// </summary>
        private static Dictionary<string, NestedEntryEventArgs> dict;
        static CRMBuyTakeSendSchemeEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                dict.Add(
                    "FSENDFOODNO",
                    new NestedEntryEventArgs
                    {
                        Name = "FSENDFOODNO",
                        PrimaryKey = "FoodID",
                        MapObjKey = "FSendFoodNo",
                        HostEntry = "FSubEntity"
                    }
                );
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Upper-casing makes the match case-insensitive, and the key then matches the
            // upper-case dictionary key used in the lookup below.
            string fieldKey = e.FieldKey.ToUpper();

            if (fieldKey == "FSENDFOODNO")
            {
                var filter = this.GetSubEntityFilter(dict[fieldKey], e.Row);
                var filterParameter = e.ListFilterParameter;
                // The sub-entry filter is joined with " AND " only when a filter already exists.
                // For example "A" with filter F gives "A AND F", while an empty filter gives just
                // "F".
                filterParameter.Filter = string.Format("{0}{1}{2}",
                    filterParameter.Filter,
                    string.IsNullOrEmpty(filterParameter.Filter) ? string.Empty : " AND ",
                    filter);

            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Sets control visibility from the loaded FCbYunDT value, so a stored scheme opens
            // with the matching layout.
            SetControl(Convert.ToBoolean(this.Model.GetValue("FCbYunDT")));
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            switch (e.Field.Key.ToUpper())
            {
                case "FCBYUNDT":

                    var isYunDT = Convert.ToBoolean(this.Model.GetValue("FCbYunDT"));
                    if (isYunDT)
                    {
                        SetControl(true);

                        var id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                        var number = "";
                        if (this.View.Model.DataObject["Number"] != null)
                        {
                            number = this.View.Model.DataObject["Number"].ToString();
                        }
                        // Counts other rows in T_CRM_BuySendScheme with the same number, leaving
                        // out this record's FID. If the count is above zero, the flag is turned
                        // back off and the view is updated to match.
                        var sql = string.Format(" select count(1) from T_CRM_BuySendScheme where FNUMBER=@FNumber and FID!={0}", id);
                        var ret = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, new SqlParam("@FNumber", KDDbType.String, number));
                        if (ret > 0)
                        {
                            this.View.ShowWarnningMessage("该方案已经分配,不能再勾选适用云店通!");
                            this.Model.SetValue("FCbYunDT", false);
                            // Runs the field update for the reverted FCbYunDT value. The refresh
                            // and SetControl(false) that follow then hide the flag-only controls
                            // and clear the organization rows.
                            this.View.InvokeFieldUpdateService("FCbYunDT", 0);
                            this.View.Refresh();
                            SetControl(false);
                        }
                    }
                    else
                    {
                        SetControl(false);
                    }
                    break;
                default: return;
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            var entryItems = this.GetEntryItems("FEntity");
            // This is a plain assignment, the first check on e.Cancel. Every later check only sets
            // it to true or ORs into it, so one failure is enough to block the save.
            e.Cancel = this.CheckSubEntryNull(entryItems, "CRM_BuySendSchemeSendDetail", ResManager.LoadKDString("买入规则下，赠送明细必须输入", "016108000000544", SubSystemType.HTM));

            // Groups rows by the food kind and food id pair. For example, two rows keyed "12-305"
            // fall into one group, which is then checked by IsNullMutex.
            var lookup = entryItems.ToLookup(obj => string.Format("{0}-{1}", obj["FFoodKindNo_Id"], obj["FFoodNo_Id"]));
            foreach (var items in lookup)
            {
                if (items.Count() > 1)
                {
                    var item = items.First();

                    var foodName = string.Format("{0}{1}", this.GetPropertyValue(item["FFoodKindNo"], "Name"), this.GetPropertyValue(item["FFoodNo"], "Name"));
                    // The non-short-circuit | makes IsNullMutex run for every duplicate group, so
                    // each group gets its check and any earlier cancel is kept.
                    e.Cancel = this.IsNullMutex(items, new List<string> { "FTimeName", "FRoomTypeName" }, foodName) | e.Cancel;
                }
            }

            var isYunDT = Convert.ToBoolean(this.Model.GetValue("FCbYunDT"));
            if (isYunDT)
            {
                var id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                var number = "";
                if (this.View.Model.DataObject["Number"] != null)
                {
                    number = this.View.Model.DataObject["Number"].ToString();
                }
                var startDate = Convert.ToDateTime(this.Model.GetValue("FStartDate"));
                var endDate = Convert.ToDateTime(this.Model.GetValue("FEndDate"));
                // The time part is removed, so an end date equal to today passes and only dates
                // before today fail.
                var dateNow = DateTime.Now.Date;
                if (endDate < startDate)
                {
                    this.View.ShowWarnningMessage("结束日期不能小于开始日期!");
                    e.Cancel = true;
                }
                if (endDate < dateNow)
                {
                    this.View.ShowWarnningMessage("结束日期不能小于当前日期!");
                    e.Cancel = true;
                }
                var entity = this.Model.BusinessInfo.GetEntity("F_ApplyOrg_Entity");
                var items = this.Model.GetEntityDataObject(entity);
                if (items.Count <= 0)
                {
                    this.View.ShowWarnningMessage("勾选适用云店通时,适用组织为必填项!");
                    e.Cancel = true;
                }
                // Compares every pair of organization rows. The break only leaves the inner loop,
                // so each row that has a later duplicate can raise its own warning.
                for (int i = 0; i < items.Count; i++)
                {
                    var orgId = items[i]["ApplyOrgId_Id"].ToString();
                    var seq = items[i]["Seq"].ToString();
                    for (int j = i + 1; j < items.Count; j++)
                    {
                        if (orgId == items[j]["ApplyOrgId_Id"].ToString())
                        {
                            var seq1 = items[j]["Seq"].ToString();
                            this.View.ShowWarnningMessage(string.Format("适用组织不能重复,第 {0} 和第 {1} 行重复!", seq, seq1));
                            e.Cancel = true;
                            break;
                        }
                    }
                }
                var sql = string.Format(" select count(1) from T_CRM_BuySendScheme where FNUMBER=@FNumber and FID!={0}", id);
                var ret = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, new SqlParam("@FNumber", KDDbType.String, number));
                if (ret>0)
                {
                    this.View.ShowWarnningMessage("该方案已经分配,不能再勾选适用云店通!");
                    e.Cancel = true;
                }
                // Loads every flagged scheme with document status 'C' and forbid status 'A', one
                // row per applicable organization, for the overlap check below.
                var sqlTmp = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_BuySendScheme t
right join T_CRM_SpmsApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'";
                var dycFreezeInfo = DBUtils.ExecuteDynamicObject(this.Context, sqlTmp);

                for (int i = 0; i < items.Count; i++)
                {
                    var orgId = items[i]["ApplyOrgId_Id"].ToString();
                    var listFreeze = dycFreezeInfo.Where(m =>
                    {
                        if (m["FAPPLYORGID"].ToString() == orgId)
                        {
                            // Two ranges overlap when the new start falls inside an existing
                            // range, the new end falls inside it, or the existing range lies
                            // wholly inside the new one. For example, existing 1–10 against new
                            // 5–15 matches the first test, and existing 3–4 against new 1–10
                            // matches the third.
                            if ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate && Convert.ToDateTime(m["FENDDATE"]) >= startDate)
                                         || (Convert.ToDateTime(m["FSTARTDATE"]) <= endDate && Convert.ToDateTime(m["FENDDATE"]) >= endDate)
                                         || (Convert.ToDateTime(m["FSTARTDATE"]) >= startDate && Convert.ToDateTime(m["FENDDATE"]) <= endDate))
                            {
                                return true;
                            }
                        }
                        return false;
                    }).ToList();
                    // Reports only the first clashing scheme for the first organization that has
                    // one, then stops checking the others.
                    if (listFreeze.Count > 0)
                    {
                        var number1 = listFreeze[0]["FNUMBER"].ToString();
                        var orgName = (items[i]["ApplyOrgId"] as DynamicObject)["Name"].ToString();
                        this.View.ShowWarnningMessage(string.Format("与方案编码:{0}中的适用组织({1})存在重叠的时间范围!", number1, orgName));
                        e.Cancel = true;
                        break;
                    }
                }
            }
            // The base handler runs after all checks, with e.Cancel already holding their result.
            base.BeforeSave(e);

        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    // On forbid, the result of ValidateSchemaInBill decides whether the click is
                    // cancelled. It is called with the scheme table, the bill field key and the
                    // display name.
                    e.Cancel = this.ValidateSchemaInBill("T_CRM_BuySendScheme", "FBUYTAKESENDSCHEME", "食品买送方案");
                    break;
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            //防止最大赠送数量大于总赠送数量
            if (e.Key == "FSendQty")
            {
                // A new total send quantity is checked against FMaxQty on every sub-entry row. For
                // example, a new total of 5 with any row holding 8 cancels the edit and shows the
                // error for that row.
                long sendQty = Convert.ToInt64(e.Value);
                var entries = this.GetEntryItems("FSubEntity");
                for (int i = 0; i < entries.Count; i++)
                {
                    long rowMaxQty = Convert.ToInt64(this.View.Model.GetValue("FMaxQty", i));
                    if (rowMaxQty > sendQty)
                    {
                        ShowErrorMessage(e.Row, i);
                        e.Cancel = true;
                        break;
                    }
                }
            }

            if (e.Key == "FMaxQty")
            {
                // A new FMaxQty is compared with FSendQty on the current FEntity row, so an edit
                // such as 8 against a total of 5 is cancelled.
                var entryIndx = Model.GetEntryCurrentRowIndex("FEntity");
                long sendQty = Convert.ToInt64(Model.GetValue("FSendQty", entryIndx));
                long rowMaxQty = Convert.ToInt64(e.Value);
                if (rowMaxQty > sendQty)
                {
                    ShowErrorMessage(entryIndx, e.Row);
                    e.Cancel = true;
                }
            }
            base.BeforeUpdateValue(e);
        }
        /// <summary>
        /// Builds the error text from the parent row's food kind and food names and the sub-entry
        /// row's send-food name, each read through GetPropertyValue.
        /// </summary>
        private void ShowErrorMessage(int entryIndx, int subEntryIndex)
        {
            var foodKindNo = Model.GetValue("FFoodKindNo", entryIndx);
            var foodNo = Model.GetValue("FFoodNo", entryIndx);
            var FSendFoodNo = Model.GetValue("FSendFoodNo", subEntryIndex);
            View.ShowErrMessage(string.Format(ResManager.LoadKDString("食品【{0}】的最大赠送数量不能大于【{1}{2}】总赠送数量", "016108000000545", SubSystemType.HTM)
                , this.GetPropertyValue(FSendFoodNo, "Name"), this.GetPropertyValue(foodKindNo, "Name"), this.GetPropertyValue(foodNo, "Name")));

        }

        #region Enhance Method
        /// <summary>
        /// Called on load and whenever FCbYunDT changes. When the flag is on, the date fields and
        /// organization tab are shown and FUseOrgId is hidden.
        /// </summary>
        private void SetControl(bool isYunDT)
        {
            if (isYunDT)
            {
                this.View.GetControl("FUseOrgId").Visible = false;
                var startDate = this.View.GetControl("FStartDate");
                startDate.Visible = true;
                var endDate = this.View.GetControl("FEndDate");
                endDate.Visible = true;
                var applyOrg = this.View.GetControl(applyOrgControlName);
                applyOrg.Visible = true;
            }
            else
            {
                this.View.GetControl("FUseOrgId").Visible = true;
                var startDate = this.View.GetControl("FStartDate");
                startDate.Visible = false;
                var endDate = this.View.GetControl("FEndDate");
                endDate.Visible = false;
                var applyOrg = this.View.GetControl(applyOrgControlName);
                applyOrg.Visible = false;
                // Turning the flag off deletes all applicable-organization rows, so they are not
                // kept with the hidden tab.
                this.Model.DeleteEntryData("F_ApplyOrg_Entity");

            }
        }
        #endregion
    }
}
