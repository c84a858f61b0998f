/*
 * Edits a scheme-centre bill whose entry rows hold calendar rules with a rule type, priority,
 * month and day. A new bill gets validity from today to the end of the year, and changing the
 * effective date moves the expiry to that year's end. A new or copied row that is not a week rule
 * gets a priority one above the current maximum. An edited priority is copied to every week row,
 * or else checked against the other rows for duplicates. Saving checks each row's month and day
 * and rejects validity that overlaps another scheme of the same use organisation, and the create
 * and update calendar buttons are switched after binding, after creating a calendar and after
 * auditing.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 方案中心单据插件
    /// </summary>
    [Description("方案中心单据插件")]
    public class CRMSchemeCenterEdit : AbstractBillPlugIn
    {
        const int DAYCOUNT_WEEK = 7;                            //方案规则类型值为7（周）时的日历日期数
        /// <summary>
        /// Rule type value that marks week rules; these rows share one priority and keep their
        /// priority when added or copied.
        /// </summary>
        const int RULETYPE_WEEK = 1;                            //方案规则类型值为1（周）时

        #region 常量的定义 

        /// <summary>
        /// Property name of the entry collection on the data object, used with DataObject[...];
        /// ENTITYKEY_RULEDATA is the entity key that the model and grid calls use for the same
        /// entry.
        /// </summary>
        const string ORMENTITYKEY_RULEDATA = "SchemeCenterEntry";  //单据体标识
        const string ORMENTITYKEY_RULETYPE = "RuleType";           //规则类型标识

        const string ENTITYKEY_RULEDATA = "FEntity";           //单据体标识

        const string FIELDKEY_RULETYPE = "FRuleType";           //规则类型列标识
        const string FIELDKEY_PRIORITYID = "FPriorityId";       //优先级编号列标识
        const string FIELDKEY_WEEKID = "FWeekId";               //周序号列标识
        const string FIELDKEY_DAYID = "FDayId";                 //日期列标识
        const string FIELDKEY_MONTHID = "FMonthId";             //月份列标识
        const string FIELDKEY_TEAMTIMEID = "FTeamTimeID";       //时间段规则时间段列标识
        const string FIELDKEY_DATESTYLE = "FDateStyle";         //日期类型列标识
        #endregion
        #region  控制事件     
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        /// <summary>
        /// 新增单据
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            // Sets validity from today to 31 December of the current year; the year end is passed
            // as text for the model to convert.
            this.View.Model.SetValue("FEffectDate", DateTime.Now.Date);
            this.View.Model.SetValue("FExpireDate", DateTime.Now.Year + "-12-31");
            this.View.UpdateView("FEffectDate");
            this.View.UpdateView("FExpireDate");
            base.AfterCreateNewData(e);
        }

        /// <summary>
        /// 数据变化
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Skips events that leave a non-null value unchanged; a change to null always goes on.
            if (e.NewValue != null && e.NewValue.Equals(e.OldValue)) return;
            int iRuleType = 0;
            // The rule type is read only for entry events; header fields such as FEffectDate have
            // no row and leave it 0.
            if (e.Row >= 0)
                iRuleType = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_RULETYPE, e.Row));
            switch (e.Field.Key.ToUpper())
            {
                case "FEFFECTDATE":
                    // A cleared effective date leaves the expiry date as it is.
                    if (this.Model.GetValue("FEffectDate") == null) break;
                    // Moving the effect date to a new date resets expiry to the 31st of December of that
                    // year and overwrites any manual expiry date.
                    this.View.Model.SetValue("FExpireDate", ((DateTime)this.Model.GetValue("FEffectDate")).Year + "-12-31");
                    this.View.UpdateView("FExpireDate");
                    break;
                case "FPRIORITYID":
                    // For a week row, the new priority is first copied to every week row, and then
                    // the duplicate check runs.
                    if (iRuleType == RULETYPE_WEEK)
                    {
                        SyncPriorityIdByRuleType(Convert.ToInt64(e.NewValue), iRuleType);
                    }
                    // The previous value is passed so that the check can restore it on a clash.
                    CheckPriorityId(Convert.ToInt64(e.NewValue), e.Row, Convert.ToInt64(e.OldValue));
                    break;
                case "FMONTHID":
                    //校验月份
                    this.IsDayMonthOk(true, this.View.Model.GetValue(FIELDKEY_MONTHID, e.Row), e.Row);
                    break;
                case "FDAYID":
                    //校验日期
                    this.IsDayMonthOk(false, this.View.Model.GetValue(FIELDKEY_DAYID, e.Row), e.Row);
                    break;
            }
        }

        /// <summary>
        /// 添加单据行
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            switch (e.Entity.Key)
            {
                case ENTITYKEY_RULEDATA:
                    SetPriorityId(e.Row);
                    break;
            }
        }
        
        /// <summary>
        /// 赋值优先级编号
        /// </summary>
        /// <param name="iRow"></param>
        private void SetPriorityId(int iRow)
        {
            int iRuleType = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_RULETYPE, iRow));

            // Week rows are left unchanged; any other row gets one more than the highest
            // PriorityId in the entry, so existing 1, 2 and 5 give 6. The new row is part of the
            // collection, so its current value also counts toward the maximum.
            if (iRuleType != RULETYPE_WEEK)
            {
                var dycEntry = (DynamicObjectCollection)this.Model.DataObject[ORMENTITYKEY_RULEDATA];
                var reduit = dycEntry.AsEnumerable().Select(p => p["PriorityId"]);
                //获取最大值并加一
                this.View.Model.SetValue(FIELDKEY_PRIORITYID, Convert.ToInt32(reduit.Max()) + 1, iRow);
            }
        }

        #endregion 实现

        #region 逻辑

        /// <summary>
        /// 复制行
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCopyRow(AfterCopyRowEventArgs e)
        {
            base.AfterCopyRow(e);
            switch (e.EntityKey)
            {
                case ENTITYKEY_RULEDATA:
                    // Renumbering gives a copied non-week row a priority above every existing one,
                    // so it never keeps the priority of the row it was copied from.
                    SetPriorityId(e.Row);
                    break;
            }
        }

        /// <summary>
        /// 单据一旦生成日历后，就不能再生成日历了，并且也不能新增行
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            DynamicObjectCollection dycEntry = (DynamicObjectCollection)this.Model.DataObject[ORMENTITYKEY_RULEDATA];
            // Indices of the selected grid rows, counted from 0.
            int[] iRow = this.View.GetControl<EntryGrid>(ENTITYKEY_RULEDATA).GetSelectedRows();
            switch (e.Operation.FormOperation.Operation.ToUpperInvariant())
            {                
                case "CREATECALENDAR":                    
                    // Only the first id of the operation is checked for an existing calendar.
                    if (SchemeServiceHelper.IsCreatedCalendar(this.Context, long.Parse(((object[])e.Ids)[0].ToString())))
                    {
                        e.Cancel = true;
                        this.View.ShowMessage(ResManager.LoadKDString("该方案已经生成日历,不能重复生成！", "016028000000578", SubSystemType.K3CLOUD), MessageBoxType.Notice);
                        return;
                    }
                    break;

                case "COPYENTRYROW":
                    // Copying needs at least one entry row and at least one selected row.
                    if (dycEntry == null || dycEntry.Count() <= 0 || iRow == null || iRow.Count() <= 0)
                    {
                        e.Cancel = true;
                        this.View.ShowMessage(ResManager.LoadKDString("表体数据为空，不能进行复制行操作！", "016028000000579", SubSystemType.K3CLOUD), MessageBoxType.Notice);
                        return;
                    }
                    break;
                case "INSERTENTRY":               
                    // Rows 0 to 6, the first seven, are treated as built-in rules, so inserting at
                    // any of them is refused; only the first selected row is looked at.
                    if (iRow.Count() > 0 && iRow[0] <= 6)
                    {
                        e.Cancel = true;
                        this.View.ShowMessage(ResManager.LoadKDString("内置规则内不得插入行！", "016028000000580", SubSystemType.K3CLOUD), MessageBoxType.Notice);
                        return;
                    }
                    break;
          
            }
        }

        #endregion  逻辑

        
        /// <summary>
        /// 保存前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            int entryCount = this.View.Model.GetEntryRowCount(ENTITYKEY_RULEDATA);
            for (int i = 0; i < entryCount; i++)
            {
                //保存时学校月份日期
                if (!IsDayMonthOk(true, this.View.Model.GetValue(FIELDKEY_MONTHID, i), i))
                {
                    e.Cancel = true;
                    break;
                }
            }
            //保存时校验日期重叠性
            if (SchemeServiceHelper.IsExistCenter(base.Context, Convert.ToInt32(this.View.Model.GetPKValue()), Convert.ToInt32(((DynamicObject)this.View.Model.GetValue("FUseOrgId"))["Id"]), this.View.Model.GetValue("FEffectDate").ToString(), this.View.Model.GetValue("FExpireDate").ToString()))
            {
                e.Cancel = true;
                View.ShowErrMessage(ResManager.LoadKDString("当前方案模板日期不能与已存在的方案模板日期重叠。", "016028000000581", SubSystemType.K3CLOUD));
            }
        }

        /// <summary>
        /// 绑定数据后，根据是否已生成日历控制生成日历与更新日历按钮
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The buttons are set only when FDocumentStatus is C and FForbidStatus is A; otherwise
            // they keep their state.
            if (this.View.Model.GetValue("FDocumentStatus").ToString() == "C" && this.View.Model.GetValue("FForbidStatus").ToString() == "A")
            {
                // When a calendar exists, only updating is enabled; when none exists, only
                // creating is enabled.
                if (SchemeServiceHelper.IsCreatedCalendar(this.Context, Convert.ToInt32(this.View.Model.GetPKValue())))
                {
                    this.View.GetMainBarItem("tbCreateCalendar").Enabled = false;
                    this.View.GetMainBarItem("tbUpdateCalendar").Enabled = true;
                    return;
                }
                this.View.GetMainBarItem("tbCreateCalendar").Enabled = true;
                this.View.GetMainBarItem("tbUpdateCalendar").Enabled = false;
            }
        }

        /// <summary>
        /// 生成日历或审核后，刷新生成日历与更新日历按钮状态
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Applies the same button rule as AfterBindData, after a successful calendar creation
            // or audit while the status is C, but without the forbid-status test.
            if (e.Operation.Operation.ToUpper() == "CREATECALENDAR" || e.Operation.Operation.ToUpper() == "AUDIT")
            {
                if (this.View.Model.GetValue("FDocumentStatus").ToString() == "C" && e.OperationResult.IsSuccess)
                {
                    if (SchemeServiceHelper.IsCreatedCalendar(this.Context, Convert.ToInt32(this.View.Model.GetPKValue())))
                    {
                        this.View.GetMainBarItem("tbCreateCalendar").Enabled = false;
                        this.View.GetMainBarItem("tbUpdateCalendar").Enabled = true;
                        return;
                    }
                    this.View.GetMainBarItem("tbCreateCalendar").Enabled = true;
                    this.View.GetMainBarItem("tbUpdateCalendar").Enabled = false;
                }
            }
        }

        /// <summary>
        /// 校验 day 和 month
        /// isMonth:判断是否是月份的校验（如果为false则是日期的校验）
        /// newVal：月份的新值
        /// row：月份的行值
        /// </summary>
        /// <param name="isMonth"></param>
        /// <param name="newVal"></param>
        private bool IsDayMonthOk(bool isMonth, object newVal, int row)
        {
            if (newVal == null) return true;
            // February allows 29 days, so a rule for the 29th passes in any year.
            int[] dayCountOfMonth = { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            int iDay = 0;
            int iMonth = 0;
            // The changed value is parsed, and its partner is read from the same row; a value that
            // cannot be parsed or an empty partner leaves that part 0, and the row passes.
            if (isMonth)//如果是月份校验
            {
                if (int.TryParse(newVal.ToString(), out iMonth))
                {
                    // A null day is read as an empty string, so only a filled day is
                    // converted.
                    if (Convert.ToString(this.View.Model.GetValue(FIELDKEY_DAYID, row)).Trim() != "")
                        iDay = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_DAYID, row));//查看此行中的月对应的日
                }
            }
            else//日期校验
            {
                if (int.TryParse(newVal.ToString(), out iDay))
                {
                    if (Convert.ToString(this.View.Model.GetValue(FIELDKEY_MONTHID, row)).Trim() != "")
                        iMonth = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_MONTHID, row).ToString().Trim());//找此行的月份                    
                }
            }

            // Only a month from 1 to 12 with a positive day is judged: month 2 with day 31 gives
            // 31 > 29 and fails, while day 30 in month 4 passes.
            if (iMonth > 0 && iMonth <= 12 && iDay > 0 && iDay > dayCountOfMonth[iMonth - 1])//例如2月份31
            {
                // Clears whichever field was just validated, the month or the day, and keeps the
                // other.
                this.View.Model.SetValue(isMonth ? FIELDKEY_MONTHID : FIELDKEY_DAYID, null, row);
                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("{0} 月份最多有 {1} 天，请重新选择月或日！", "016028000000582", SubSystemType.K3CLOUD), iMonth, dayCountOfMonth[iMonth - 1]));
                return false;
            }
            return true;
        }  

        /// <summary>
        /// 通过规则类型值批量赋基础量值
        /// </summary>
        /// <param name="iPriorityId">基础量值</param>
        /// <param name="iRuleType">規則类型值</param>
        private void SyncPriorityIdByRuleType(long iPriorityId, long iRuleType)
        {
            int iRows = this.Model.GetEntryRowCount(ENTITYKEY_RULEDATA);
            // The writes below are placed between BeginIniti and EndIniti on the model.
            this.Model.BeginIniti();
            foreach (int iRow in Enumerable.Range(0, iRows))
            {
                int iCurRuleType = Convert.ToInt32(this.Model.GetValue(FIELDKEY_RULETYPE, iRow));

                // Every row of the given rule type, including the edited row, receives the value;
                // setting 3 on one week row sets 3 on all week rows.
                if (iCurRuleType == iRuleType)
                {
                    this.View.Model.SetValue(FIELDKEY_PRIORITYID, iPriorityId, iRow);
                }
            }
            this.Model.EndIniti();
        }

        //检查基础量不能有相同的
        private bool CheckPriorityId(long iPriorityId, int iRow, long iOldPriorityId = 999)
        {
            bool bCheckSucc = true;
            //找表体总行数
            int iRows = this.Model.GetEntryRowCount(ENTITYKEY_RULEDATA);
            int iOldPriority = 0;
            int iRuleType = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_RULETYPE, iRow));
            int iCurruletype = 0;
            // The rule type is read a second time here, and this parsed value is the one used; it
            // becomes 0 when it cannot be parsed.
            int.TryParse(Convert.ToString(this.Model.GetValue(FIELDKEY_RULETYPE, iRow)), out iRuleType);
            foreach (int itrow in Enumerable.Range(0, iRows))
            {
                iOldPriority = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_PRIORITYID, itrow));
                iCurruletype = Convert.ToInt32(this.View.Model.GetValue(FIELDKEY_RULETYPE, itrow));
                // A week row (type 1) never enters this branch, so only non-week rows are checked,
                // against every other row of any type; once inside, the inner test always holds.
                if (iOldPriority == iPriorityId && itrow != iRow && iRuleType != 1)//在表体逐一判断行是相等但行号不能相等
                {
                    if (iRuleType != 1 || (iRuleType == 1 && iCurruletype != 1))//周模式只能有一次了
                    {
                        this.View.ShowMessage(string.Format(ResManager.LoadKDString("优先级编号【{0}】已被使用！", "016028000000583", SubSystemType.K3CLOUD), iPriorityId), MessageBoxOptions.OK, ResManager.LoadKDString("编号无效！", "016028000000584", SubSystemType.K3CLOUD), MessageBoxType.Notice);
                        // The clash is undone by writing back the previous value, or 999 when the
                        // caller passes none, and the scan stops at the first match.
                        this.View.Model.SetValue(FIELDKEY_PRIORITYID, iOldPriorityId, iRow);
                        bCheckSucc = false;
                        break;

                    }
                }
            }

            return bCheckSucc;
        }        
    }
}
