/*
 * Bill-form plug-in for store ordering-day rules. The header rule type ("1" to "4") picks which
 * option list fills the FRule combo in the FEntity rows, which entry columns show, and the caption
 * of the effective-date column. AfterBindData fills the four option dictionaries before it calls
 * ReInitEntity, so GetSelectDic, SetRuleEnum and the batch toolbar actions only see filled lists
 * after binding. Store lookups in the FSubEntity child rows are limited to permitted organizations
 * minus stores already used in the other child rows, except in import mode. Before save, the rows
 * are checked locally, then by database queries for date overlaps of the same store, inside this
 * bill and against other saved rule bills; any failure cancels the save.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Import;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn.OutStockControl
{
    /// <summary>
    /// 门店订货日规则设置插件
    /// </summary>
    [Description("门店订货日规则设置插件")]
    public class ApplyDaysRuleSetEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 动态表单展现的当前单据模型
        /// </summary>
        private BusinessInfo _currInfo;
        /// <summary>
        /// 当前展现的呈现布局
        /// </summary>
        private LayoutInfo _currLayout;
        /// <summary>
        /// Set once in OnInitialize. It is true only when the ImportView open parameter is true and
        /// the view is an IImportView; when true, the FStore lookup filters are not applied.
        /// </summary>
        private bool isImport; //是否导入状态
        /// <summary>
        /// These four dictionaries map option ids to captions for rule types 1, 2, 3 and 4. They
        /// stay empty until AfterBindData fills them, and GetSelectDic hands out these same
        /// instances.
        /// </summary>
        protected Dictionary<string, string> cycleDic = new Dictionary<string, string>();
        protected Dictionary<string, string> singOrDoubleDic = new Dictionary<string, string>();
        protected Dictionary<string, string> weekDic = new Dictionary<string, string>();
        protected Dictionary<string, string> dayDic = new Dictionary<string, string>();

        public override void OnInitialize(InitializeEventArgs e)
        {
            // Computed before base.OnInitialize, so isImport is already known when the later
            // lookup events read it.
            this.isImport = Convert.ToBoolean(this.View.OpenParameter.GetCustomParameter("ImportView")) && this.View is IImportView;
            base.OnInitialize(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //初始化数据字典
            cycleDic.Clear();
            // Each dictionary is cleared before Add because AfterBindData can run again on the
            // same plug-in, and Dictionary.Add throws on a duplicate key.
            cycleDic.Add("1", "固定周期");
            dayDic.Clear();
            dayDic.Add("1", "固定日期");
            singOrDoubleDic.Clear();
            singOrDoubleDic.Add("1", "单数日");
            singOrDoubleDic.Add("2", "双数日");
            weekDic.Clear();
            weekDic.Add("1", "星期一");
            weekDic.Add("2", "星期二");
            weekDic.Add("3", "星期三");
            weekDic.Add("4", "星期四");
            weekDic.Add("5", "星期五");
            weekDic.Add("6", "星期六");
            weekDic.Add("7", "星期日");
            //初始化明细数据
            ReInitEntity(this.Model.GetValue("FRULETYPE").ToString());
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are upper-cased so the case labels match whatever casing the form uses.
            string key = e.Field.Key.ToUpper();
            switch (key)
            {
                case "FRULETYPE":   //改变规则类型时重凖初始化
                    {
                        // All FEntity rows are deleted when the type changes, so no row keeps an
                        // FRule value taken from the previous type's option list. ReInitEntity
                        // then rebuilds the combo and the column layout for the new type.
                        this.View.Model.DeleteEntryData("FEntity");
                        ReInitEntity(e.NewValue.ToString());
                        break;
                    }
                case "FRULE":       //规则变化时进行数据转换
                    {
                        // A cleared rule also clears FRuleText on the same row.
                        if (e.NewValue == null)
                        {
                            this.Model.SetValue("FRuleText", "", e.Row);
                            break;
                        }
                        // The value is read back from the model for this row, and that text is
                        // copied into FRuleText.
                        string rule = this.Model.GetValue("FRULE", e.Row).ToString();
                        this.Model.SetValue("FRuleText", rule, e.Row);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// 修改值之前事件
        /// </summary>
        /// <param name="e">事件参数对像</param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            // Checks a new FRule value before the model accepts it. Only rule type "2" is checked
            // here.
            base.BeforeUpdateValue(e);
            string key = e.Key.ToUpper();
            string ruleType;
            switch (key)
            {
                case "FRULE":
                    {
                        if (e.Value == null)
                        {
                            return;
                        }
                        ruleType = this.Model.GetValue("FRULETYPE").ToString();
                        // For type "2" a multi-select value arrives joined by commas. "1,2" means
                        // both odd and even days are ticked and is refused; "1" or "2" alone
                        // passes. Cancelling keeps the previous value.
                        if (ruleType == "2" && e.Value.ToString() != ""
                            && e.Value.ToString().Contains(","))
                        {
                            e.Cancel = true;
                            this.View.ShowErrMessage("单数日和双数日不可都勾选！");
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string key = e.FieldKey.ToUpperInvariant();
            switch (key)
            {
                case "FSTORE":
                    {
                        if (!this.isImport)
                        {
                            // The permission filter is joined to any existing lookup filter with
                            // AND. e.Row is passed as the child-row index, which GetOrgFilter uses
                            // to keep this row's own store selectable.
                            e.ListFilterParameter.Filter = DECommon.StringAppendAnd(e.ListFilterParameter.Filter, GetOrgFilter(e.Row));
                        }
                        break;
                    }

            }
        }

        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            string key = e.BaseDataFieldKey.ToUpperInvariant();
            switch (key)
            {
                case "FSTORE":
                    {
                        if (!this.isImport)
                        {
                            // The same filter is applied when a store is typed by number, so
                            // typing a code cannot reach a store that the lookup list would hide.
                            e.Filter = DECommon.StringAppendAnd(e.Filter, GetOrgFilter(e.Row));
                        }
                        break;
                    }
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            string itemKey = e.BarItemKey.ToUpper();
            switch (itemKey)
            {
                // Passes the parent and child entity keys, the store and rule field keys, the
                // runtime type name of the FRule field and the current type's option dictionary to
                // the shared helper. The {0} in the caption is a placeholder for the helper to
                // fill.
                case "TBBATCHADD":
                    Kingdee.BOS.Core.Metadata.FieldElement.Field field1= this.View.BusinessInfo.GetField("FRULE");
                    Dictionary<string, string> dicInfo1 = GetSelectDic(this.Model.GetValue("FRULETYPE").ToString());
                    IxbeNo.DE.ServiceHelper.SpecialService.PolicyToMoreEntrysServiceHelper.ShareStoreToMoreParentEntry(this.Context, this.View, "FEntity", "FSubEntity", "FStore", "Store", "FRULE", "RULE", field1.GetType().Name, dicInfo1, "将【{0}】的所选组织应用到行：");
         
                    break;
                    //批量删除
                case "TBBATCHDELETE":
                    Kingdee.BOS.Core.Metadata.FieldElement.Field field2 = this.View.BusinessInfo.GetField("FRULE");
                    Dictionary<string, string> dicInfo2 = GetSelectDic(this.Model.GetValue("FRULETYPE").ToString());

                    // Counterpart of the batch add, using the same keys and the current option
                    // dictionary to remove the selected stores from the chosen rows.
                    IxbeNo.DE.ServiceHelper.SpecialService.PolicyToMoreEntrysServiceHelper.BatchDeleteStore(this.Context, this.View, "FEntity", "FSubEntity", "FStore",
                             "Store", "FRULE", "RULE", field2.GetType().Name, dicInfo2, "将【{0}】的所选组织从下列行中删除：");

                    break;
                //上移
                case "TBMOVEUP":
                    // true moves the selected FEntity row up, false (below) moves it down.
                    DECommon.ExchangeEntryRow(this.View, "FEntity", true);
                    break;
                //下移
                case "TBMOVEDOWN":
                    DECommon.ExchangeEntryRow(this.View, "FEntity", false);
                    break;
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Both checks run in this order even when the first one has already cancelled. In that
            // case the overlap queries still execute and can show a second message.
            base.BeforeSave(e);
            //分录数据校验
            this.EntryDataValid(e);
            //校验数据是否和已保存的数据规则有冲突
            this.InsertDataValid(e);
        }

        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            // Only rows of the parent entity get a default rule; child store rows are left alone.
            if (e.Entity.Key.ToUpper() == "FENTITY")
            {
                // Types "1" and "4" each have a single option, so a new row is filled with it.
                // Types "2" and "3" leave FRule empty for the user to choose.
                string ruleType = this.Model.GetValue("FRULETYPE").ToString();
                if (ruleType == "1")
                {
                    this.View.Model.SetValue("FRule", "固定周期", e.Row);
                    if(e.Row == 0)
                    {
                        this.View.Model.SetValue("FRuleText", "固定周期", e.Row);
                    }
                }
                else if(ruleType == "4")
                {
                    this.View.Model.SetValue("FRule", "固定日期", e.Row);
                    if(e.Row == 0)
                    {
                        this.View.Model.SetValue("FRuleText", "固定日期", e.Row);
                    }
                }
                // Refreshes this row's FRule cell so the default value set above is shown.
                this.View.UpdateView("FRule", e.Row);
            }
        }

        /// <summary>
        /// 动态表单出事化业务模型事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnSetBusinessInfo(SetBusinessInfoArgs e)
        {
            //根据表单的布局信息复制出一份业务模型及布局信息
            FormMetadata formMeta = (FormMetadata)ObjectUtils.CreateCopy(this.View.OpenParameter.FormMetaData);
            // _currInfo and _currLayout keep the business info and layout taken from the object
            // returned by ObjectUtils.CreateCopy. SetFieldShow later renames the effective-date
            // field and caption on these objects, and this business info is handed to the view as
            // both BusinessInfo and BillBusinessInfo.
            this._currInfo = formMeta.BusinessInfo;
            this._currLayout = formMeta.GetLayoutInfo();
            e.BusinessInfo = this._currInfo;
            e.BillBusinessInfo = this._currInfo;
        }

        /// <summary>
        /// 保存时数据校验：明细数据为空 || 时间交叉
        /// </summary>
        /// <param name="e"></param>
        private void EntryDataValid(BeforeSaveEventArgs e)
        {
            // Errors are collected here so that all row problems are shown together in one batch
            // dialog.
            OperateResultCollection results = new OperateResultCollection();
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dynamicObjects = this.View.Model.GetEntityDataObject(entity);
            //1. 明细不能为空
            if (dynamicObjects.Count == 0)
            {
                // An empty grid stops at once with a plain message; no row checks are run.
                this.View.ShowErrMessage("明细不能为空!");
                e.Cancel = true;
                return;
            }

            //2. 适用门店不能为空
            foreach (DynamicObject entryObj in dynamicObjects)
            {
                // Rows without a rule are treated as blank and are not checked at all.
                if (ObjectUtils.IsNullOrEmpty(entryObj["Rule"]))
                {
                    continue;
                }
                DynamicObjectCollection children = entryObj["FSubEntity"] as DynamicObjectCollection;
                if (children.Count == 0)
                {
                    OperateResult operateResult = new OperateResult();
                    operateResult.Message = string.Format("明细第{0}行的适用门店为空，请检查后修改！", entryObj["seq"].ToString());
                    operateResult.Name = string.Format("验证适用门店必录:明细第{0}行", entryObj["seq"].ToString());
                    operateResult.SuccessStatus = false;
                    operateResult.PKValue = "Exists";
                    results.Add(operateResult);
                }
            }

            //3. 验证有效期同用户组数据规则是否满足（有效期至 - 有效期从 + 1）/周期 整除的条件
            string ruleType = this.View.Model.GetValue("FRuleType").ToString();
            // Cycle and period checks apply only to rule type "1". Other types report only the
            // missing-store errors from step 2.
            if (ruleType != "1")
            {
                if(results.Count > 0)
                { 
                    this.View.ShowOperateResult(results, "BOS_BatchTips");
                    e.Cancel = true;
                }
                return;
            }
            foreach (DynamicObject entryObj in dynamicObjects)
            {
                if (ObjectUtils.IsNullOrEmpty(entryObj["Rule"]))
                {
                    continue;
                }
                // A zero cycle is reported, and the row is skipped so the modulo below never
                // divides by zero.
                if(Convert.ToInt32(entryObj["Cycle"])  == 0)
                {
                    OperateResult operateResult = new OperateResult();
                    operateResult.Message = string.Format("明细第{0}行的不可为空，请检查后修改！", entryObj["seq"].ToString());
                    operateResult.Name = string.Format("验证有效期:明细第{0}行", entryObj["seq"].ToString());
                    operateResult.SuccessStatus = false;
                    operateResult.PKValue = "Cycle";
                    results.Add(operateResult);
                    continue;
                }
                // An expiry of DateTime.MaxValue counts as open-ended, so the divisibility check
                // is skipped for that row.
                if(Convert.ToDateTime(entryObj["ExpiryDate"]) == DateTime.MaxValue)
                {
                    continue;
                }
                var timeSpan = Convert.ToDateTime(entryObj["ExpiryDate"]) - Convert.ToDateTime(entryObj["EffectiveDate"]);
                // Example: effective day 1 and expiry day 14 give Days 13, so 13 + 1 = 14. Cycle 7
                // gives 14 % 7 = 0 and passes; cycle 5 gives 4 and fails. TimeSpan.Days drops any
                // part of a day.
                if ((timeSpan.Days + 1) % Convert.ToInt32(entryObj["Cycle"]) != 0)
                {
                    OperateResult operateResult = new OperateResult();
                    operateResult.Message = string.Format("明细第{0}行的有效期不满足（有效期至 - 有效期从 + 1）/周期 整除的条件，请检查后修改！", entryObj["seq"].ToString());
                    operateResult.Name = string.Format("验证有效期:明细第{0}行", entryObj["seq"].ToString());
                    operateResult.SuccessStatus = false;
                    operateResult.PKValue = "Days";
                    results.Add(operateResult);
                }

            }
            //4. 如果存在错误信息则弹出对话框提示
            if (results.Count > 0)
            {
                this.View.ShowOperateResult(results, "BOS_BatchTips");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 保存时数据校验：此单据数据与已保存的数据对比
        /// </summary>
        private void InsertDataValid(BeforeSaveEventArgs e)
        {
            // The current bill's id is carried into every row of the CTE, so the second query can
            // leave out rows of this same bill.
            long FID = Convert.ToInt64(this.Model.DataObject["id"]); //主键ID

            var sqlParams = new StringBuilder();
            // Seed row of zeros that fixes the CTE column types and keeps the CTE valid when no
            // entry rows are appended. Each real row is added with UNION ALL.
            sqlParams.Append("Select 0 FORGID,0 FID,0 FSEQ,GETDATE() FEFFECTIVEDATE,GETDATE() FEXPIRYDATE,0 FSTORE");
            long FORGID = Convert.ToInt64(this.Model.DataObject["OrgId_id"]); //组织ID

            //获取子单据体数据
            DynamicObjectCollection dynamicObjects = this.Model.DataObject["FEntity"] as DynamicObjectCollection;

            // Each row that has a rule and has not expired adds one CTE row per nonzero store in
            // its child grid.
            foreach (DynamicObject entryObj in dynamicObjects)
            {
                if (ObjectUtils.IsNullOrEmpty(entryObj["Rule"]))
                {
                    continue;
                }
                //跳过已经失效的分录
                int FSEQ = CommonExpand.GetDynamicValue<int>(entryObj, "seq", 0);
                DateTime FEXPIRYDATE = CommonExpand.GetDynamicValue<DateTime>(entryObj, "ExpiryDate", default(DateTime)); //有效期至
                DateTime nowDate = TimeServiceHelper.GetSystemDateTime(this.Context); //获取服务器时间
                // An entry expiring at day D 00:00 is kept until server time passes D+1 00:00, so
                // a rule is still checked on its last day.
                if (FEXPIRYDATE.AddDays(1) < nowDate)
                {
                    continue;
                }

                DateTime FEFFECTIVEDATE = CommonExpand.GetDynamicValue<DateTime>(entryObj, "EffectiveDate", default(DateTime)); //有效期从
                DynamicObjectCollection subEntry = entryObj["FSubEntity"] as DynamicObjectCollection;
                foreach (DynamicObject subEntryObj in subEntry)
                {
                    long FSTORE = CommonExpand.GetDynamicValue<long>(subEntryObj, "store_Id", 0);
                    if(FSTORE == 0)
                    {
                        continue;
                    }
                    // Values are written into the SQL text as literals; dates use DateTime's
                    // default string form inside quotes. The parameters array below is empty.
                    sqlParams.AppendFormat(" Union All Select {0},{1},{2},'{3}','{4}',{5}", FORGID, FID, FSEQ, FEFFECTIVEDATE, FEXPIRYDATE, FSTORE);
                }
            }

            SqlParam[] parameters = new SqlParam[0];

            // Pairs rows of this bill with the same org and store but different row seq whose
            // periods overlap: ST starts inside T, ST ends inside T, or ST covers T. Example: row
            // 1 runs day 1–10 and row 2 runs day 5–20 for one store. ST=row 1 matches because 10
            // lies in 5–20, and ST=row 2 matches because 5 lies in 1–10, so this pair yields two
            // messages.
            string sql = $@"/*dialect*/WITH T AS({sqlParams.ToString()}) 
            SELECT TOrgL.FNAME OrgName,ST.FSEQ SEQ,T.FSEQ,TOrgL2.FNAME ApplyOrgName
            FROM T ST          
            INNER JOIN T ON T.FORGID = ST.FORGID AND ST.FSEQ <> T.FSEQ
                AND (ST.FEFFECTIVEDATE BETWEEN T.FEFFECTIVEDATE AND T.FEXPIRYDATE 
	                OR ST.FEXPIRYDATE BETWEEN T.FEFFECTIVEDATE AND T.FEXPIRYDATE 
	                OR (ST.FEFFECTIVEDATE <= T.FEFFECTIVEDATE AND ST.FEXPIRYDATE >= T.FEXPIRYDATE))
                AND ST.FSTORE = T.FSTORE
            INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {this.Context.LogLocale.LCID}
            LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {this.Context.LogLocale.LCID}";
            var innerDts = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, parameters); //操作数据内部冲突检查

            // Compares the same CTE rows with saved rule bills whose status is 'C' and whose FID
            // differs from this bill's. Only saved entries expiring on or after today count; style
            // 111 reduces GETDATE() to the date text, so entries ending today still match. Overlap
            // uses the same three conditions as above, plus the same org and store.
            sql = $@"/*dialect*/WITH T AS({sqlParams.ToString()}) 
            SELECT TSC.FBILLNO,TSCE.FSEQ SEQ,TOrgL.FNAME OrgName,T.FSEQ,TOrgL2.FNAME ApplyOrgName
            FROM T_SCMS_ApplyRule TSC
            INNER JOIN T_SCMS_ApplyRuleEntry TSCE ON TSCE.FID = TSC.FID AND TSCE.FEXPIRYDATE >= CONVERT(varchar(100), GETDATE(), 111)
            INNER JOIN T_SCMS_ApplyRuleSubEntry TSCES ON TSCES.FEntryID = TSCE.FEntryID 
            INNER JOIN T ON T.FORGID = TSC.FORGID AND T.FID <> TSC.FID 
            AND (T.FEFFECTIVEDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                OR T.FEXPIRYDATE BETWEEN TSCE.FEFFECTIVEDATE AND TSCE.FEXPIRYDATE 
                OR (T.FEFFECTIVEDATE <= TSCE.FEFFECTIVEDATE AND T.FEXPIRYDATE >= TSCE.FEXPIRYDATE))
            AND TSCES.FSTORE = T.FSTORE
            INNER JOIN T_ORG_ORGANIZATIONS_L TOrgL ON TOrgL.FORGID = T.FORGID AND TOrgL.FLOCALEID = {this.Context.LogLocale.LCID}
            LEFT JOIN T_ORG_ORGANIZATIONS_L TOrgL2 ON TOrgL2.FORGID = T.FSTORE AND TOrgL2.FLOCALEID = {this.Context.LogLocale.LCID}
            WHERE TSC.FDOCUMENTSTATUS = 'C' ";
            var outDts = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, parameters); //操作数据与已保存数据检查
            
            // With no conflicts the method returns without touching e.Cancel, so a cancel from
            // EntryDataValid stays in place.
            if (innerDts.Count == 0 && outDts.Count == 0)
            {
                return;
            }
            StringBuilder errorInfo = new StringBuilder();
            if(innerDts.Count > 0)
            {
                errorInfo.AppendLine("操作数据内部校验：");
            }
            //操作数据内部校验
            foreach (DynamicObject bill in innerDts)
            {
                //适用门店
                string FSTORENAME = "所有门店";
                // The store name comes from a LEFT JOIN. When no name row exists for the current
                // locale, the generic "all stores" label is shown.
                if (!ObjectUtils.IsNullOrEmpty(bill["ApplyOrgName"]))
                {
                    FSTORENAME = bill["ApplyOrgName"].ToString();
                }
                errorInfo.AppendFormat("组织【{0}】行【{1}】的规则适用门店【{2}】与行【{3}】有效期重叠,请确认！", bill["OrgName"].ToString(), bill["FSEQ"].ToString(), FSTORENAME, bill["SEQ"].ToString());
                errorInfo.AppendLine("");
            }
            if (outDts.Count > 0)
            {
                errorInfo.AppendLine("操作数据与已审核本单据数据校验：");
            }
            //操作数据与已保存数据校验
            foreach (DynamicObject bill in outDts)
            { 
                //适用门店
                string FSTORENAME = "所有门店";
                if (!ObjectUtils.IsNullOrEmpty(bill["ApplyOrgName"]))
                    FSTORENAME = bill["ApplyOrgName"].ToString();
                errorInfo.AppendFormat("组织【{0}】行【{1}】的规则适用门店【{2}】与编码【{3}】行【{4}】有效期重叠，请确认！", bill["OrgName"].ToString(), bill["FSEQ"].ToString(), FSTORENAME, bill["FBILLNO"].ToString(), bill["SEQ"].ToString());
                errorInfo.AppendLine("");
            }
            // Any conflict from either query cancels the save.
            e.Cancel = true;
            if(errorInfo.Length > 0)
            {
                this.View.ShowErrMessage(errorInfo.ToString());
            }
        }

        /// <summary>
        /// 初始化明细
        /// </summary>
        /// <param name="ruleType"></param>
        private void ReInitEntity(string ruleType)
        {
            // The layout and captions are set first. The combo items are then replaced through the
            // editor obtained for row 0, and the FRule column is refreshed.
            SetFieldShow(ruleType);
            List<EnumItem> ruleEnums = SetRuleEnum(ruleType);
            ComboFieldEditor floorFieldEdit = this.View.GetFieldEditor<ComboFieldEditor>("FRule", 0);
            floorFieldEdit.SetComboItems(ruleEnums);
            this.View.UpdateView("FRule");

        }
        /// <summary>
        /// 根据不同的类型规则设置对应的下拉框
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<EnumItem> SetRuleEnum(string type)
        {
            // An unknown type returns an empty dictionary and so gives an empty list. Items keep
            // the dictionary's insertion order.
            Dictionary<string, string> dicInfo = GetSelectDic(type);

            List<Kingdee.BOS.Core.Metadata.EnumItem> enList = new List<Kingdee.BOS.Core.Metadata.EnumItem>();
            foreach (KeyValuePair<string, string> item in dicInfo)
            {
                Kingdee.BOS.Core.Metadata.EnumItem eItem = new Kingdee.BOS.Core.Metadata.EnumItem(
                    new Kingdee.BOS.Orm.DataEntity.DynamicObject(Kingdee.BOS.Core.Metadata.EnumItem.EnumItemType));
                // The dictionary key becomes EnumId, and its caption becomes both Value and the
                // caption in the user's locale.
                eItem.EnumId = item.Key;
                eItem.Value = item.Value;
                eItem.Caption = new Kingdee.BOS.LocaleValue(item.Value, this.Context.UserLocale.LCID);
                enList.Add(eItem);
            }
            return enList;
        }
        /// <summary>
        /// 根据不同的类型显示不同的字段
        /// </summary>
        /// <param name="type"></param>
        private void SetFieldShow(string type)
        {
            // The effective-date field and its appearance are taken from the working copies set in
            // OnSetBusinessInfo, so renaming them changes only this form's metadata.
            Kingdee.BOS.Core.Metadata.FieldElement.Field effectiveDate = _currInfo.GetField("FEffectiveDate");
            Appearance appearane = _currLayout.GetAppearance("FEffectiveDate");
            switch (type)
            {
                // Type "1": cycle and expiry are shown, and FRule is locked because its single
                // option is filled in automatically.
                case "1":
                    this.View.GetControl("FCycle").Visible = true;
                    this.View.GetControl("FExpiryDate").Visible = true;
                    this.View.GetControl("FRule").Enabled = false;
                    this.View.UpdateView("FEntity");
                    effectiveDate.Name = new LocaleValue("生效日");
                    appearane.Caption = new LocaleValue("生效日");
                    break;
                // Types "2" and "3" hide the cycle but keep FRule editable, so the user can pick
                // odd/even days or weekdays.
                case "2":
                case "3":
                    this.View.GetControl("FCycle").Visible = false;
                    this.View.GetControl("FExpiryDate").Visible = true;
                    this.View.GetControl("FRule").Enabled = true;
                    this.View.UpdateView("FEntity");
                    effectiveDate.Name = new LocaleValue("生效日");
                    appearane.Caption = new LocaleValue("生效日");
                    break;
                // Type "4" hides both cycle and expiry, and the date column is captioned as the
                // ordering day itself.
                case "4":
                    this.View.GetControl("FCycle").Visible = false;
                    this.View.GetControl("FExpiryDate").Visible = false;
                    this.View.GetControl("FRule").Enabled = false;
                    this.View.UpdateView("FEntity");
                    effectiveDate.Name = new LocaleValue("订货日");
                    appearane.Caption = new LocaleValue("订货日");
                    break;
            }
            // The grid is rebuilt from the layout so that renamed captions show. This also runs
            // for a type outside 1–4, which changes no visibility.
            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FEntity");
            EntityAppearance entityAppearane = _currLayout.GetEntityAppearance("FEntity");
            entryGrid.CreateDyanmicList(entityAppearane);
        }

        private Dictionary<string, string> GetSelectDic(string type)
        {
            // Types outside 1–4 get this new empty dictionary. Otherwise the shared field instance
            // is returned, not a copy.
            Dictionary<string, string> dicInfo = new Dictionary<string, string>();
            switch (type)
            {
                case "1":
                    dicInfo = cycleDic;
                    break;
                case "2":
                    dicInfo = singOrDoubleDic;
                    break;
                case "3":
                    dicInfo = weekDic;
                    break;
                case "4":
                    dicInfo = dayDic;
                    break;
            }
            return dicInfo;
        }

        /// <summary>
        /// 获取体规则可以选门店的权限
        /// </summary>
        /// <param name="subRowIndex">子单据体当前行索引</param>
        /// <returns></returns>
        private string GetOrgFilter(int subRowIndex)
        {
            List<long> orgList = new List<long>();
            try
            {
                // If this call throws, orgList stays empty and the method returns the block-all
                // filter below.
                orgList = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetPermissionOrg(this.Context, this.View);
            }
            catch (Exception) { }
            // The row index is 0-based and seq is 1-based, so index 2 matches seq 3. Leaving that
            // row out keeps its own current store selectable.
            int subRowSeq = subRowIndex + 1;
            Kingdee.BOS.Core.Metadata.EntityElement.EntryEntity childEntity = this.View.BusinessInfo.GetEntryEntity("FSubEntity");
            DynamicObjectCollection dataObjs = this.View.Model.GetEntityDataObject(childEntity); //根据实体绑定信息取得当前分录绑定的实体数据包
            // Stores already chosen in the other child rows are removed from the permitted list,
            // so one store cannot be entered twice in this child grid.
            var orgIdList = dataObjs.Where(p => CommonExpand.GetDynamicValue<long>(p, "Store_Id", 0) != 0 && Convert.ToInt32(p["seq"]) != subRowSeq).Select(x => CommonExpand.GetDynamicValue<long>(x, "Store_Id", 0)).ToList();
            if (orgIdList.Count > 0)
            {
                orgIdList.ForEach(p => orgList.Remove(p));
            }
            // An empty list returns a filter that matches nothing, which blocks every store in the
            // store lookup.
            if(orgList.Count <= 0)
            {
                return " 1 = 0";
            }
            // Example: permitted ids 101 and 205 give " FOrgId IN (101,205)".
            string filters = $" FOrgId IN ({string.Join(",", orgList)})";
            return filters;
        }
    }
}
