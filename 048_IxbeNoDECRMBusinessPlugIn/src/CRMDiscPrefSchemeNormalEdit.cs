/*
 * Drives the edit form for discount schemes for non-members. Before saving, it checks that
 * discount entries are present, that automatic mode has exactly one discount row, and that amount
 * bands do not overlap. When the cloud-store option is checked, it also validates the dates, the
 * applicable organizations, reuse of the scheme number, and time overlap with other audited,
 * enabled cloud-store schemes in the database. Toggling that option shows or hides the date and
 * organization controls through SetControl, which also discards the applicable-organization
 * entries when the option is turned off. Changing the discount type clears the entries that belong
 * to the other type.
 */
using Kingdee.BOS.Util;
using System.Linq;
using Kingdee.BOS;
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using System.ComponentModel;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.ServiceHelper.CRM;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.Data;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [System.ComponentModel.Description("非会员折扣优惠方案资料插件")]
    [HotUpdate]
    public class CRMDiscPrefSchemeNormalEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Key of the tab that holds the applicable-organization entries. Its visibility follows
        /// the cloud-store checkbox.
        /// </summary>
        private string applyOrgControlName = "FTab_JALMEREN_P1";

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Applies the control layout for the stored checkbox value on every bind. An unchecked
            // record therefore also has its applicable-organization entries cleared.
            this.SetControl(Convert.ToBoolean(this.View.Model.GetValue("FCbYunDT")));
        }
        
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // FDiscMode "1" is the automatic-discount case checked below.
            string _strDiscMode = this.Model.GetValue("FDiscMode").ToString();
            DynamicObjectCollection discPrefSchemeEntItems = this.GetEntryItems("FEntity");//折扣明细行
            // The empty-entry results are combined into e.Cancel, so a failed
            // empty-entry check is not reset to false by a later check that passes.
            e.Cancel = this.CheckSubEntryNull(discPrefSchemeEntItems, "CRM_BillDiscPrefSchemeDetail", ResManager.LoadKDString("整单折扣下，折扣明细必须输入", "016108000000556",
                SubSystemType.CRM, new object[0]));//判空
            DynamicObjectCollection foodDiscPrefSchemeEntItems = this.GetEntryItems("FFoodEntity");//食品折扣分录
            // The food-entry check is ORed into Cancel, so an empty-entry result can only add a
            // cancellation, never remove one.
            e.Cancel |= this.CheckSubEntryNull(foodDiscPrefSchemeEntItems, "CRM_FoodDiscPrefSchemeDetail", ResManager.LoadKDString("食品折扣下，折扣明细必须输入", "016108000000557",
                SubSystemType.CRM, new object[0]));//判空
            // In automatic mode, the whole-bill rows and the food rows together must number
            // exactly one. For example, one row of each gives 2 and is rejected.
            if (_strDiscMode == "1" && (discPrefSchemeEntItems.Count + foodDiscPrefSchemeEntItems.Count) != 1)
            {
                e.Cancel = true;
                this.View.ShowErrMessage(ResManager.LoadKDString("自动折扣下，整单折扣或食品折扣的折扣名称只能存在一条分录.", "016108000000558",
                SubSystemType.CRM, new object[0]));
            }
            #region 重叠性判断
            //1、查询所有子分录数据
            DynamicObjectCollection subEntities = this.GetEntryItems("FSubEntity");
            // Sub-entry rows are grouped by their lower and upper amounts, formatted as currency
            // with six decimals. Rows with identical bounds fall into one group, and each distinct
            // band is then compared once.
            IGrouping<string, DynamicObject>[] groups = subEntities.ToLookup(obj => string.Format("{0:C6}" + "-" + "{1:C6}", obj["FLowerAmt"], obj["FUpperAmt"])).ToArray();
            int count = groups.Length;
            for (int i = 0; i < count; i++)
            {
                //比较上、下限是否重叠
                DynamicObject row1 = groups[i].First();
                decimal val1 = (decimal)row1["FLowerAmt"];//值
                decimal val2 = (decimal)row1["FUpperAmt"];//值
                for (int j = i + 1; j < count; j++)
                {
                    DynamicObject row2 = groups[j].First();
                    decimal val3 = (decimal)row2["FLowerAmt"];//值
                    decimal val4 = (decimal)row2["FUpperAmt"];//值
                    // Two bands overlap when the other band covers this band's lower bound, lies
                    // inside it, or crosses its upper bound. For example, 0–100 against 50–150
                    // matches the third test. Bands 0–100 and 100–200 match none of the tests, so
                    // a shared endpoint is allowed.
                    if (val3 <= val1 && val4 > val1 || (val3 >= val1 && val4 < val2) || (val3 < val2 && val4 >= val2))
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("食品费上限、食品费下限重叠.", "016108000000554", SubSystemType.CRM), "", MessageBoxType.Notice);
                        e.Cancel = true;
                        // On the first overlap, the save is cancelled, the base handler still
                        // runs, and the remaining checks are skipped.
                        base.BeforeSave(e);
                        return;
                    }
                }
                //相同上、下限的比较餐段、房型
                if (groups[i].Count() > 1)
                {
                    string Conditions = string.Format("{0}-{1}", val1, val2);
                    // Rows that share the same band are passed, together with the meal-period and
                    // room-type name fields, to IsNullMutex. Its result is ORed into Cancel, and
                    // the band text is given as the description.
                    e.Cancel |= this.IsNullMutex(groups[i], new List<string>() { "FBillTimeName", "FBillRoomTypeName" }, Conditions);
                }
            }
            //2、查询所有食品子分录数据
            DynamicObjectCollection foodsubEntities = this.GetEntryItems("FFoodSubEntity");
            // Food sub-rows are grouped by food-kind Id and food Id. Only groups with more than
            // one row are checked further.
            var foodGrpSubLookup = foodsubEntities.ToLookup(obj => string.Format("{0}-{1}", obj["FFoodKindNo_Id"], obj["FFoodNo_Id"]));
            foreach (IGrouping<string, DynamicObject> group in foodGrpSubLookup)
            {
                if (group.Count() > 1)
                {
                    DynamicObject row1 = group.First();
                    // The description passed on is the food-kind name followed by the food name.
                    string foodKindFoodNo = string.Format("{0}{1}", this.GetPropertyValue(row1["FFoodKindNo"], "Name"),
                        this.GetPropertyValue(row1["FFoodNo"], "Name"));
                    e.Cancel |= this.IsNullMutex(group, new List<string>() { "FFoodTimeName", "FFoodRoomTypeName" }, foodKindFoodNo);
                }
            }
            #endregion
            #region 判断规则

            // The remaining rules apply only when the cloud-store option is checked.
            bool isChkYunDT = Convert.ToBoolean(this.View.Model.GetValue("FCbYunDT"));
            if (isChkYunDT)
            {
                // 获取方案主键ID
                int id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                // 编码
                string number = "";
                if (this.View.Model.DataObject["Number"] != null)
                {
                    number = this.View.Model.DataObject["Number"].ToString();
                }
                // 开始日期
                DateTime startDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                // 结束日期
                DateTime endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
                //当前日期 .Date 获取当日的年月日(00:00:00)时间 如果与 结束日期比较 会判断错误
                DateTime nowDate = System.DateTime.Now.Date;

                // The two date checks are independent, so both warnings can appear on one save.
                if (endDate < startDate)
                {
                    this.View.ShowWarnningMessage("结束日期不能小于开始日期!");
                    e.Cancel = true;
                }
                if (endDate < nowDate)
                {
                    this.View.ShowWarnningMessage("结束日期不能小于当前日期!");
                    e.Cancel = true;
                }

                Entity lockEntity = this.Model.BusinessInfo.GetEntity("F_ApplyOrg_Entity");
                DynamicObjectCollection entityObjs = Model.GetEntityDataObject(lockEntity);
                if(entityObjs.Count <= 0)
                {
                    this.View.ShowWarnningMessage("勾选适用云店通时,适用组织为必填项!");
                    e.Cancel = true;
                }

                // Every pair of organization rows is compared. The break leaves only the inner
                // loop, so several duplicate pairs can each produce a warning.
                for (int i = 0; i < entityObjs.Count; i++)
                {
                    string idr = entityObjs[i]["ApplyOrgId_Id"].ToString();
                    string indexr = entityObjs[i]["Seq"].ToString();
                    
                    for (int j = i + 1; j < entityObjs.Count; j++)
                    {
                        if (idr == entityObjs[j]["ApplyOrgId_Id"].ToString())
                        {
                            string indexj = entityObjs[j]["Seq"].ToString();
                            this.View.ShowWarnningMessage(string.Format("适用组织不能重复,第 {0} 和第 {1} 行重复!", indexr, indexj));
                            e.Cancel = true;
                            break;
                        }
                    }
                }

                // Counts other records, meaning a different FID, that carry the same number. Any
                // match means the number is already in use, and the cloud-store option is refused.
                string strWhere = string.Format(" select count(1) from T_CRM_Normal_DiscPrefScheme where FNUMBER=@FNUMBER and FID!={0}", id);
                int flagCheckCnt = DBUtils.ExecuteScalar<int>(this.Context, strWhere, 0, new SqlParam("@FNUMBER", KDDbType.String, number));

                if (flagCheckCnt > 0)
                {
                    this.View.ShowWarnningMessage("该方案已经分配,不能再勾选适用云店通!");
                    e.Cancel = true;
                }

                // Lists the applicable organizations of audited, enabled schemes that have the
                // cloud-store option set, with each scheme's date range.
                var sql = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_Normal_DiscPrefScheme t
right join T_CRM_KhzkyhApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'";
                DynamicObjectCollection out_list = DBUtils.ExecuteDynamicObject(this.Context, sql);
                for (int i = 0; i < entityObjs.Count; i++)
                {
                    string idStr = entityObjs[i]["ApplyOrgId_Id"].ToString();

                    var j = out_list.Where(m =>
                    {
                        bool isSameOrg = m["FAPPLYORGID"].ToString() == idStr;
                        if (isSameOrg)
                        {
                            // Ranges overlap when the existing range contains the new start,
                            // contains the new end, or lies entirely within the new range. For
                            // example, an existing range from day 1 to day 10 overlaps a new range
                            // from day 5 to day 20 through the first test.
                            if ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate && Convert.ToDateTime(m["FENDDATE"]) >= startDate) ||
                                (Convert.ToDateTime(m["FSTARTDATE"]) <= endDate && Convert.ToDateTime(m["FENDDATE"]) >= endDate)
                                || (Convert.ToDateTime(m["FSTARTDATE"]) >= startDate && Convert.ToDateTime(m["FENDDATE"]) <= endDate))
                            {
                                return true;
                            }
                        }
                        return false;

                    }).ToList();

                    if (j.Count > 0)
                    {
                        string numberfirst = j[0]["FNUMBER"].ToString();
                        string orgnamefirst = (entityObjs[i]["ApplyOrgId"] as DynamicObject)["Name"].ToString();
                        this.View.ShowWarnningMessage(string.Format("与方案编码:{0}中的适用组织({1})存在重叠的时间范围!", numberfirst, orgnamefirst));
                        e.Cancel = true;
                        // Only the first conflicting organization is reported.
                        break;
                    }
                }
            }
            #endregion
            // The base handler runs last, after all checks have set Cancel.
            base.BeforeSave(e);
        }

        /// <summary>
        /// 表单工具栏以及菜单点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                //禁用方案
                case "TBFORBID":
                    {
                        // The helper's result becomes Cancel, so forbidding is blocked when it
                        // returns true.
                        e.Cancel = this.ValidateSchemaInBill("T_CRM_Normal_DiscPrefScheme", "FNORMALDISCPREFSCHEME", "客户折扣优惠方案");
                        break;
                    }
            };
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                //折扣方式
                case "FDISCTYPE":
                    {
                        // Switching to the meal-period discount (1) deletes the food entries.
                        // Switching to the food discount (2) deletes the whole-bill, sub and
                        // condition entries, so only one discount type's data is kept.
                        if (e.NewValue.ToString() == "1")//餐段折扣
                        {
                            this.View.Model.DeleteEntryData("FFoodSubEntity");//删除食品明细
                            this.View.Model.DeleteEntryData("FFoodEntity");//删除食品折扣
                        }
                        if (e.NewValue.ToString() == "2")//食品折扣
                        {
                            this.View.Model.DeleteEntryData("FSubEntity");//删除子分录
                            this.View.Model.DeleteEntryData("FEntity");//删除父分录
                            this.View.Model.DeleteEntryData("FConditionEntity");//删除限制条件分录
                        }
                    }
                    break;
                case "FCBYUNDT":
                    {
                        bool isCheckYunDT = Convert.ToBoolean(this.View.Model.GetValue("FCbYunDT"));
                        if(isCheckYunDT)
                        {
                            this.SetControl(true);
                            // 获取方案主键ID
                            int id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                            // 编码
                            string number = "";
                            if(this.View.Model.DataObject["Number"] != null)
                            {
                                number = this.View.Model.DataObject["Number"].ToString();
                            }
                            string strWhere = string.Format(" select count(1) from T_CRM_Normal_DiscPrefScheme where FNUMBER=@FNUMBER and FID!={0}", id);
                            // This is the same number-reuse query that is used at save time.
                            int flagCheckCnt = DBUtils.ExecuteScalar<int>(this.Context, strWhere, 0, new SqlParam("@FNUMBER", KDDbType.String, number));
                            if (flagCheckCnt > 0)
                            {
                                this.View.ShowWarnningMessage("该方案已经分配,不能再勾选适用云店通!");
                                // The checkbox is cleared, its field update is run, and the view
                                // is refreshed before the controls are hidden. SetControl(false)
                                // also deletes the applicable-organization entries.
                                this.View.Model.SetValue("FCbYunDT", false);
                                this.View.InvokeFieldUpdateService("FCbYunDT", 0);
                                this.View.Refresh();
                                this.SetControl(false);
                                break;
                            }
                        }
                        else
                        {
                            this.SetControl(false);
                        }                         
                    }     
                    break;
                default:
                    {

                        break;
                    }
            }
        }
        
        // 切换是否勾选云店通时的控件显示
        private void SetControl(bool isYunDT)
        {
            // Cloud-store mode hides the using organization and shows the dates and the
            // organization tab. The other mode reverses this and clears the organization entries,
            // so unchecking discards them.
            if(isYunDT)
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

                this.Model.DeleteEntryData("F_ApplyOrg_Entity");
            }
        }
    }
}
