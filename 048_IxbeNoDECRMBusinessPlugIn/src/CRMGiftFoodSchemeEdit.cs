/*
 * Runs the edit form of a whole-order gift food scheme. A static map of four nested-entry fields
 * narrows their F7 lookup filters, and the FCbYunDT checkbox switches between showing the use-org
 * field and showing start/end dates plus the apply-org tab. BeforeSave chains many checks:
 * required sub-entries, entries required by FCacuFound, non-overlapping fee ranges, all-or-none
 * time and room-type choices, and, when FCbYunDT is checked, date rules, apply-org rows and date
 * overlaps with other stored schemes. BeforeUpdateValue keeps each gift quantity within the total,
 * and the forbid button first calls ValidateSchemaInBill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Kingdee.BOS.Util.HotUpdate]
    [Description("整单送食品方案资料插件")]
    public class CRMGiftFoodSchemeEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Static map from upper-cased field key to its lookup settings (primary key, map key, host
        /// entry). It is shared by every form instance and is only read after the static
        /// constructor fills it.
        /// </summary>
        private static Dictionary<string, NestedEntryEventArgs> dict;

        /// <summary>
        /// A static constructor runs once per type, so dict is still null here and the four entries
        /// are added exactly once.
        /// </summary>
        static CRMGiftFoodSchemeEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                dict.Add("FGIFTFOODID", new NestedEntryEventArgs { Name = "FGIFTFOODID", PrimaryKey = "FoodID", MapObjKey = "GiftFoodID", HostEntry = "FSubEntity" });
                dict.Add("FMULTIPLEGIFTFOODID", new NestedEntryEventArgs { Name = "FMULTIPLEGIFTFOODID", PrimaryKey = "FoodID", MapObjKey = "MultipleGiftFoodID", HostEntry = "FSubEntity1" });
                // FFOODKINDID and FFOODID both live in FEntity2, so they differ only in primary
                // key and map key.
                dict.Add("FFOODKINDID", new NestedEntryEventArgs { Name = "FFOODKINDID", PrimaryKey = "FID", MapObjKey = "FoodKindID", HostEntry = "FEntity2" });
                dict.Add("FFOODID", new NestedEntryEventArgs { Name = "FFOODID", PrimaryKey = "FoodID", MapObjKey = "FoodID", HostEntry = "FEntity2" });
            }
        }
        /// <summary>
        /// For the four mapped fields, GetSubEntityFilter builds a condition from the clicked row,
        /// which is then joined to any existing list filter. Other fields are left untouched.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string filter;
            IRegularFilterParameter para;
            // The key is upper-cased so it matches both the case labels and the dict keys,
            // whatever casing the form sends.
            switch (e.FieldKey.ToUpper())
            {
                case "FGIFTFOODID":
                case "FMULTIPLEGIFTFOODID":
                case "FFOODKINDID":
                case "FFOODID":
                    //处理单据体表格里过滤表格
                    filter = this.GetSubEntityFilter(dict[e.FieldKey.ToUpper()], e.Row);
                    para = e.ListFilterParameter;
                    // Joins with AND only when a filter already exists: "FA=1" plus "X" becomes
                    // "FA=1 AND X", while an empty filter becomes just "X".
                    para.Filter = string.Format("{0}{1}{2}", para.Filter, (string.IsNullOrEmpty(para.Filter) ? string.Empty : " AND "),
                        filter);
                    break;
                default:
                    break;
            }
        }

        #region "事件相关"

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Applies the stored checkbox state after load. When it is false, SetControl also
            // deletes all apply-org rows.
            SetControl(Convert.ToBoolean(this.View.Model.GetValue("FCbYunDT")));
        }

        /// <summary>
        /// Key of the apply-org tab that SetControl shows or hides together with the date fields.
        /// </summary>
        private string applyOrgControlName = "FTab_JALMEREN_P";

        /// <summary>
        /// Only FCbYunDT changes are handled. Checking it is refused when another scheme record
        /// with the same number exists.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FCBYUNDT":
                    var cb_value = Convert.ToBoolean(this.View.Model.GetValue("FCbYunDT"));
                    if (cb_value)
                    {
                        SetControl(true);
                        int Id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                        string Number = "";
                        if (this.View.Model.DataObject["Number"] != null)
                        {
                            Number = this.View.Model.DataObject["Number"].ToString();
                        }
                        // Counts records with this number whose FID differs from the current Id.
                        // The number is passed as a parameter, while Id is an int formatted into
                        // the text.
                        var sql = string.Format(" select count(1) from T_CRM_GiftFoodScheme where FNUMBER=@FNUMBER and FID!={0}", Id);
                        var isFoodEffective = DBUtils.ExecuteScalar<int>(Context, sql, 0, new SqlParam("@FNUMBER", KDDbType.String, Number));
                        // On a match the checkbox is set back to false and field update is invoked
                        // for row 0. SetControl(false) then hides the fields and clears the
                        // apply-org rows.
                        if (isFoodEffective > 0)
                        {
                            this.View.ShowWarnningMessage("该方案已经分配,不能再勾选适用云店通!");
                            this.View.Model.SetValue("FCbYunDT", false);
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
            }
        }

        /// <summary>
        /// Each failed check sets e.Cancel but keeps going, so several messages can appear in one
        /// save. Only the fee-range overlap jumps straight to the end.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            var entitys = this.GetEntryItems("FEntity");
            if (entitys.Count > 0)  
            {
                if (this.CheckSubEntryNull(entitys, "SubEntity", ResManager.LoadKDString("食品（区间）下，赠送食品明细必须输入", "016108000000559", SubSystemType.CRM)))
                {
                    e.Cancel = true;
                }
            }

            DynamicObjectCollection vis = this.GetEntryItems("FEntity1");
            if (vis.Count > 0)
            {
                if (this.CheckSubEntryNull(vis, "SubEntity1", ResManager.LoadKDString("食品（倍数）下，赠送食品明细必须输入", "016108000000560", SubSystemType.CRM)))
                {
                    e.Cancel = true;
                }
            }

            // FCacuFound "Range" requires at least one FEntity row, and "Multiple" requires at
            // least one FEntity1 row.
            if (entitys.Count < 1)
            {
                if (View.Model.GetValue("FCacuFound").ToString()=="Range")
                {
                    e.Cancel = true;
                    this.View.ShowErrMessage(ResManager.LoadKDString("食品（区间）不能为空！", "016108000000561", SubSystemType.CRM), "", MessageBoxType.Advise);
                }
            }

            if (vis.Count < 1)
            {
                if (View.Model.GetValue("FCacuFound").ToString() == "Multiple")
                {
                    e.Cancel = true;
                    this.View.ShowErrMessage(ResManager.LoadKDString("食品（倍数）不能为空！", "016108000000562", SubSystemType.CRM), "", MessageBoxType.Advise);
                }
            }

            var Entrys = this.GetEntryItems("FEntity");
            // Groups FEntity rows by their lower-upper fee pair. Rows (0,100), (0,100) and
            // (100,200) give two groups, and only the first row of each group is compared with the
            // others.
            var data = Entrys.ToLookup(obj => string.Format("{0:C6}-{1:C6}", obj["LFoodFee"], obj["HFoodFee"])).ToArray();
            int length = data.Length;
            for (int i = 0; i < length; i++)
            {
                var first = data[i].First();
                decimal LimLower = (decimal)first["LFoodFee"];
                decimal LimHigh = (decimal)first["HFoodFee"];

                for (int j = i+1; j < length; j++)
                {
                    var second = data[j].First();
                    decimal LimLower2 = (decimal)second["LFoodFee"];
                    decimal LimHigh2 = (decimal)second["HFoodFee"];

                    // Checks the later group against the earlier one. Earlier 0–100 with later
                    // 100–200: 100<=0 false, 200<100 false, 100<100 false, so touching bounds
                    // pass. Later 50–150: 50<100 and 150>=100, so it overlaps.
                    if (LimLower2 <= LimLower && LimHigh2 > LimLower || LimLower2 >= LimLower && LimHigh2 < LimHigh || LimLower2 < LimHigh && LimHigh2 >= LimHigh)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("食品费上限、食品费下限重叠.", "016108000000554", SubSystemType.CRM), "", MessageBoxType.Advise);
                        e.Cancel = true;
                        // Skips every remaining check, including the cloud-store ones, and goes
                        // straight to base.BeforeSave.
                        goto toend;
                    }
                }

                // Rows sharing the same bounds go to IsNullMutex, which gets the time and
                // room-type fields and "lower-upper" as the key for its message.
                if (data[i].Count() > 1)
                {
                    string primaryKeyValue = string.Format("{0}-{1}", LimLower, LimHigh);
                    if (this.IsNullMutex(data[i], new List<string> { "FTimeName", "FRoomTypeName" }, primaryKeyValue))
                    {
                        e.Cancel = true;
                    }
                }

            }

            //倍数
            //验证必录项
            var vis1 = this.GetEntryItems("FEntity1");

            // All-or-none rule for FEntity1. If one row has a time period and another has none,
            // the save is cancelled. Leaving it empty on every row means all periods.
            if (vis1.Any(obj => (obj[View.BusinessInfo.GetField("FMultipleTimeName").PropertyName] != null)) &&
                    vis1.Any(obj => (obj[View.BusinessInfo.GetField("FMultipleTimeName").PropertyName] == null)))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("请对食品（倍数）中数据选择时段，其所有分录下不选择时段代表全部有效!", "016108000000563", SubSystemType.CRM), "", MessageBoxType.Advise);
                e.Cancel = true;
            }

            // The same all-or-none rule, applied to room type.
            if (vis1.Any(obj => (obj[View.BusinessInfo.GetField("FMultipleRoomTypeName").PropertyName] != null)) &&
                    vis1.Any(obj => (obj[View.BusinessInfo.GetField("FMultipleRoomTypeName").PropertyName] == null)))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("请对食品（倍数）中数据选择房台类型，其所有分录下不选择房台类型代表全部有效!", "016108000000564", SubSystemType.CRM), "", MessageBoxType.Advise);
                e.Cancel = true;
            }

            // The remaining checks run only when the scheme is marked for cloud store use.
            var cb_value = Convert.ToBoolean(this.View.Model.GetValue("FCbYunDT"));
            if (cb_value)
            {
                int Id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                string Number = "";
                if (this.View.Model.DataObject["Number"] != null)
                {
                    Number = this.View.Model.DataObject["Number"].ToString();
                }
                DateTime startDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                DateTime endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
                // Today's date without time, so an end date of today is still accepted.
                DateTime now = DateTime.Now.Date;
                if (endDate < startDate)
                {
                    this.View.ShowWarnningMessage("结束日期不能小于开始日期!");
                    e.Cancel = true;
                }

                if (endDate < now)
                {
                    this.View.ShowWarnningMessage("结束日期不能小于当前日期!");
                    e.Cancel = true;
                }

                //检查适用组织是否存在
                var applyOrgEntity = Model.BusinessInfo.GetEntity("F_ApplyOrg_Entity");
                var applyOrgRows = Model.GetEntityDataObject(applyOrgEntity);
                // At least one apply-org row is required when the checkbox is set.
                if (applyOrgRows.Count <= 0)
                {
                    this.View.ShowWarnningMessage("勾选适用云店通时,适用组织为必填项!");
                    e.Cancel = true;
                }

                // Pairwise duplicate search. The inner break only stops at the first duplicate for
                // row i, so several pairs can be reported.
                for (int i = 0; i < applyOrgRows.Count; i++)
                {
                    var ApplyOrgId_Id = applyOrgRows[i]["ApplyOrgId_Id"].ToString();
                    var Seq = applyOrgRows[i]["Seq"].ToString();
                    for (int j = i + 1; j < applyOrgRows.Count; j++)
                    {
                        if (ApplyOrgId_Id == applyOrgRows[j]["ApplyOrgId_Id"].ToString())
                        {
                            var row = applyOrgRows[j]["Seq"].ToString();
                            this.View.ShowWarnningMessage(string.Format("适用组织不能重复,第 {0} 和第 {1} 行重复!", Seq, row));
                            e.Cancel = true;
                            break;
                        }
                    }
                }

                // Same number-uniqueness query as in DataChanged.
                var sql = string.Format(" select count(1) from T_CRM_GiftFoodScheme where FNUMBER=@FNUMBER and FID!={0}", Id);
                var isFoodEffective = DBUtils.ExecuteScalar<int>(Context, sql, 0, new SqlParam("@FNUMBER", KDDbType.String, Number));
                if (isFoodEffective > 0)
                {
                    this.View.ShowWarnningMessage("该方案已经分配,不能再勾选适用云店通!");
                    e.Cancel = true;
                }


                // Loads the org and date rows of every scheme with FCBYUNDT '1', FDOCUMENTSTATUS
                // 'C' and FFORBIDSTATUS 'A', joined to their apply-org entries. The filtering is
                // then done in memory for each org.
                var sqlstr = "select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_GiftFoodScheme t\r\nright join T_CRM_ZdsspApplyOrgEntity a on a.FID= t.FID \r\nwhere   t.FCBYUNDT='1' \r\nand t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'";
                DynamicObjectCollection alldata = DBUtils.ExecuteDynamicObject(Context, sqlstr);

                for (int i = 0; i < applyOrgRows.Count; i++)
                {
                    var idStr = applyOrgRows[i]["ApplyOrgId_Id"].ToString();
                    List<DynamicObject> orgdata = alldata.Where(m =>
                    {
                        if (m["FAPPLYORGID"].ToString() == idStr)
                        {
                            // A stored range clashes if it contains the new start, contains the
                            // new end, or lies inside the new range. Stored 1–10 against new 5–20
                            // matches the first test, because 1<=5 and 10>=5.
                            if ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate && Convert.ToDateTime(m["FENDDATE"]) >= startDate)
                                || (Convert.ToDateTime(m["FSTARTDATE"]) <= endDate && Convert.ToDateTime(m["FENDDATE"]) >= endDate)
                                || (Convert.ToDateTime(m["FSTARTDATE"]) >= startDate && Convert.ToDateTime(m["FENDDATE"]) <= endDate))
                            {
                                return true;
                            }
                        }
                        return false;
                    }).ToList();

                    if (orgdata.Count > 0)
                    {
                        var FNUMBER = orgdata[0]["FNUMBER"].ToString();
                        var Name = ((applyOrgRows[i]["ApplyOrgId"]) as DynamicObject)["Name"].ToString();
                        this.View.ShowWarnningMessage(string.Format("与方案编码:{0}中的适用组织({1})存在重叠的时间范围!", FNUMBER, Name));
                        e.Cancel = true;
                        // Stops after the first org that clashes, and reports only the first
                        // matching scheme number.
                        break;
                    }
                }
            }


            // Target of the goto. Every path ends in base.BeforeSave.
            toend:
            base.BeforeSave(e);
        }

        /// <summary>
        /// Keeps each gift food quantity in FSubEntity no greater than the total FSGiftQty of its
        /// FEntity row. The check runs from both sides of the relation.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            if (e.Key == "FSGiftQty")
            {
                long value = Convert.ToInt64(e.Value);
                DynamicObjectCollection Entry1 = this.GetEntryItems("FSubEntity");
                // When the total changes, each sub-row is compared with it. With total 5 and rows
                // 3 and 6, the change is refused at index 1.
                for (int i = 0; i < Entry1.Count; i++)
                {
                    long giftfoodqty = Convert.ToInt64(this.View.Model.GetValue("FGiftFoodQty", i));

                    if (giftfoodqty > value)
                    {
                        // e.Row is the FEntity row being edited, and i is the offending sub-row.
                        ShowErrorMessage(e.Row, i);
                        e.Cancel = true;
                        break;
                    }
                }
            }

            if (e.Key == "FGiftFoodQty")
            {
                // When a sub-row quantity changes, the total is read from the FEntity row that is
                // current.
                int entryId = this.Model.GetEntryCurrentRowIndex("FEntity");
                long sfoodQty = Convert.ToInt64(this.Model.GetValue("FSGiftQty", entryId));
                long giftfoodqty = Convert.ToInt64(e.Value);

                if (giftfoodqty > sfoodQty)
                {
                    ShowErrorMessage(entryId, e.Row);
                    e.Cancel = true;
                }
            }

            base.BeforeUpdateValue(e);
        }

        /// <param name="entryIndx">主单分录索引</param>
        private void ShowErrorMessage(int entryIndx, int subEntryIndex)
        {
            this.Model.GetValue("FFoodKindNo", entryIndx);
            this.Model.GetValue("FFoodNo", entryIndx);
            this.Model.GetValue("FSendFoodNo", subEntryIndex);

            
            // The message shows entryIndx as a one-based row number, so index 0 is reported as row
            // 1.
            this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("第【{0}】行总赠送数量不能小于对应的食品最大赠送数量", "016108000000565", SubSystemType.CRM), entryIndx + 1));
        }


        #endregion

        /// <summary>
        /// 菜单点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                // The forbid action is cancelled when ValidateSchemaInBill returns true. It is
                // given the scheme table, field key and display name.
                case "TBFORBID":
                    e.Cancel = this.ValidateSchemaInBill(
                       "T_CRM_GiftFoodScheme",
                        "FGIFTFOODSCHEME", "整单送食品方案");
                    break;
            }
        }

        /// <summary>
        /// Switches between the use-org field and the cloud-store fields (start date, end date,
        /// apply-org tab).
        /// </summary>
        private void SetControl(bool isYunDT)
        {
            if (isYunDT)
            {
                this.View.GetControl("FUseOrgId").Visible = false;
                this.View.GetControl("FStartDate").Visible = true;
                this.View.GetControl("FEndDate").Visible = true;
                this.View.GetControl(applyOrgControlName).Visible = true;
            }
            else
            {
                this.View.GetControl("FUseOrgId").Visible = true;
                this.View.GetControl("FStartDate").Visible = false;
                this.View.GetControl("FEndDate").Visible = false;
                this.View.GetControl(applyOrgControlName).Visible = false;

                // Hiding the apply-org tab also removes its rows, so no hidden org rows are saved
                // or checked.
                this.Model.DeleteEntryData("F_ApplyOrg_Entity");
            }
        }

    }
}
