/*
 * Runs the edit form of a stock count scheme template. Its filter grid's conditions are saved
 * three ways: as a setting string, as an SQL filter string, and as rows of a filter entry. It also
 * loads the split-bill rule combo from items fetched once per form instance and cached. Filter
 * metadata and the grid's compare and logic options are loaded on initialize, and the list filter
 * model is built lazily after binding and then refilled from the saved setting. Toolbar buttons
 * start or stop the auto plan by a direct table update, generate a count input sheet, or open the
 * count input list.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Model;
using Kingdee.BOS.Model.CommonFilter;
using Kingdee.BOS.Model.ListFilter;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SCMCommon = IxbeNo.Core.SCM.Common;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("库存盘点方案模板表单插件")]
    public class StockCountSchemeTempletEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Template type value passed to the count input lookups in CanGenerateStockCountInput; it
        /// equals the type 4 tested there and in StartAutoPlan.
        /// </summary>
        private static readonly string CountSchemeTemplet = "4";   //临时盘点方案模板id
        /// <summary>
        /// Fetched in OnBillInitialize and again in AfterUpdateViewState; AfterBindData uses
        /// whichever instance was fetched last.
        /// </summary>
        private FilterGrid filterGrid;
        /// <summary>
        /// Built once by FillFilterGridData; until then AnalyzeFilterSetting does nothing, and
        /// RebuildFilterItems only clears the filter entry.
        /// </summary>
        private ListFilterModel _listFilterModel;
        private FilterMetaData _filterMetaData;
        /// <summary>
        /// Compare types and logic options read from the filter metadata JSON; each stays null if
        /// its key is missing, and both are handed to the grid by InitialFilterGrid.
        /// </summary>
        private object _compareTypes;
        private object _logicData;

        /// <summary>
        /// Split-bill rule items cached after the first fetch in AfterBindData or
        /// AfterCreateNewEntryRow; DataChanged looks values up in this cache.
        /// </summary>
        DynamicObjectCollection dycSepBillItem;

        public override void OnBillInitialize(BillInitializeEventArgs e)
        {
            // The grid control must be fetched before InitialFilterGrid pushes options to it, and
            // InitialFilterMetaData must run first so those options exist.
            filterGrid = this.View.GetControl<FilterGrid>("FFilterGrid");
            InitialFilterMetaData();
            InitialFilterGrid();
        }

        public override void AfterBindData(EventArgs e)
        {
            // Needs _filterMetaData from OnBillInitialize when it builds the list filter model for
            // the first time.
            FillFilterGridData();
            Control FPanelHide = this.View.GetControl("FPanelHide");
            FPanelHide.Visible = false;
            if (dycSepBillItem == null)
            {
                dycSepBillItem = StockServiceHelper.GetCountSepBillItem(this.Context, "Table");
            }


            // The combo items are set again on every bind, even when the cache was already filled.
            InitiaSepBillItem(dycSepBillItem);
            var DocumentStatus = Convert.ToString(this.View.Model.GetValue("FDocumentStatus"));
            // Disables the filter grid while the status is B or C, so conditions can't be edited
            // in those states.
            filterGrid.Enabled = DocumentStatus != "B" && DocumentStatus != "C";
            SetBackDateDisplayStatus();
        }

        public override void AfterUpdateViewState(EventArgs e)
        {
            base.AfterUpdateViewState(e);
            filterGrid = this.View.GetControl<FilterGrid>("FFilterGrid");
            //流程控制
            var DocumentStatus = Convert.ToString(this.View.Model.GetValue("FDocumentStatus"));
            // A null status becomes an empty string, which keeps the grid enabled; upper-casing
            // lets a lowercase b or c lock it too.
            DocumentStatus = DocumentStatus == null ? "" : DocumentStatus.ToUpper();
            filterGrid.Enabled = DocumentStatus != "B" && DocumentStatus != "C";

        }

        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            if (dycSepBillItem == null)
            {
                dycSepBillItem = StockServiceHelper.GetCountSepBillItem(this.Context, "Table");
            }
            // New entry rows get the combo list from the cache, fetching it first if AfterBindData
            // has not already done so.
            InitiaSepBillItem(dycSepBillItem);

        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are compared upper-cased; any other button goes to the base handler.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSTARTAUTOPLAN":
                    StartAutoPlan(true);
                    break;
                case "TBSTOPAUTOPLAN":
                    StartAutoPlan(false);
                    break;
                case "TBGENERATECOUNTINPUT":
                    GenerateStockCountInput();
                    break;
                case "TBQUERYCOUNTINPUT":
                    QueryCountInput();
                    break;
                default:
                    base.BarItemClick(e);
                    break;
            }
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            // Lookups from the filter grid list used and approved data, and use the same list
            // filter model as the grid so the field can be resolved by key.
            e.IsShowUsed = true;
            e.IsShowApproved = true;
            e.CommonFilterModel = _listFilterModel;
            IFilterLookUpField filterLookUpField = e.CommonFilterModel.GetFilterField(e.Key) as IFilterLookUpField;
            if (filterLookUpField == null)
            {
                return;
            }
            // For flex value lookups, the flex id is taken from the key's second dot-separated
            // part with every "FF" removed; for example, key "x.FF25" gives 25, and " FID=25 " is
            // added, joined with "and" when a filter already exists.
            if (filterLookUpField.LookUpField.LookUpObject.FormId == "BOS_FLEXVALUE_SELECT")
            {
                string flexId = e.Key.Split(new char[] { '.' })[1].Replace("FF", "");
                if (e.ListFilterParameter.Filter.Trim().Length > 0)
                {
                    e.ListFilterParameter.Filter += " and ";
                }
                // Convert.ToInt64 throws if what remains of the key is not a number.
                e.ListFilterParameter.Filter += string.Format(" FID={0} ", Convert.ToInt64(flexId));
            }

        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            e.IsShowUsed = true;
            e.IsShowApproved = true;
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            // A null value is treated as an empty string, so an emptied rule cell skips the
            // duplicate check.
            string val = e.Value != null ? e.Value.ToString() : "";
            switch (e.Key.ToLowerInvariant())
            {

                case "ffiltergrid":
                    // The setting must be applied to the filter object before RebuildFilterItems
                    // reads its FilterRows.
                    AnalyzeFilterSetting(val);
                    RebuildFilterItems();
                    break;
                case "fsepbillitemid":
                    // Rejects a rule already present on any row of the split-bill entry: it shows
                    // an error, cancels the change and redraws the cell so it shows the previous
                    // value again.
                    DynamicObjectCollection dycOln = this.Model.DataObject["STK_STKCOUNTSCHEMESEPB"] as DynamicObjectCollection;
                    DynamicObject sameSepBillItem = string.IsNullOrEmpty(val) ? null : dycOln.Where(d => Convert.ToString(d["SepBillItemId"]) == val).FirstOrDefault();
                    if (sameSepBillItem != null)
                    {
                        this.View.ShowErrMessage("不允许添加重复的规则选项！");
                        e.Cancel = true;
                        this.View.UpdateView("FSepBillItemId", e.Row);
                    }

                    break;

            }

            // The base handler runs even when the change was cancelled above.
            base.BeforeUpdateValue(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            if (e.Field.Key.ToUpperInvariant() == "FSEPBILLITEMID")
            {
                // Copies the source field, table and table relation of the chosen rule onto the
                // row, or clears them when the rule is cleared. If the value matches no cached
                // item, the row is left as it is.
                string newVal = Convert.ToString(e.NewValue);
                DynamicObject sepBillItem = newVal.Length == 0 ? null : dycSepBillItem.Where(d => Convert.ToString(d["Value"]) == newVal).FirstOrDefault();
                // An empty value clears the three fields, because the null-conditional reads give
                // null.
                if (sepBillItem != null || newVal.Length == 0)
                {
                    this.Model.SetValue("FSrcFieldName", sepBillItem?["FSRCFIELDNAME"], e.Row);
                    this.Model.SetValue("FTableName", sepBillItem?["FTableName"], e.Row);
                    this.Model.SetValue("FTableRelation", sepBillItem?["FTABLERELATION"], e.Row);

                }
            }

            if (e.Field.Key.EqualsIgnoreCase("FTempletType"))
            {
                // Changing the template type shows or hides the cut-off date options.
                SetBackDateDisplayStatus();
            }
        }

        /// <summary>
        /// Applies a grid setting string to the filter object, then writes the setting as the
        /// filter object holds it to FFilterSetting and the generated SQL to FFilterString. It
        /// returns without changes if the string is empty, the model is not built, or the model has
        /// no field list.
        /// </summary>
        private void AnalyzeFilterSetting(string strFilterSetting)
        {
            if (strFilterSetting.IsEmpty())
            {
                return;
            }
            if (_listFilterModel == null)
            {
                return;
            }
            if (_listFilterModel.FilterObject.AllFilterFieldList == null)
            {
                return;
            }
            _listFilterModel.FilterObject.Setting = strFilterSetting;
            // The user's current time is passed only when a date-typed condition exists; see
            // GetUserNow.
            string fillterStr = _listFilterModel.FilterObject.GetFilterSQLString(base.Context, this.GetUserNow(_listFilterModel.FilterObject));
            this.Model.SetValue("FFilterSetting", _listFilterModel.FilterObject.Setting);
            this.Model.SetValue("FFilterString", fillterStr);

        }
        /// <summary>
        /// The filter model is built once, from the metadata form STK_StkCountSchemeFilterFileds,
        /// with only the header entity FBILLHEAD selected. Every call resets the grid fields,
        /// entity choices, isolation organization and rows from the current data.
        /// </summary>
        private void FillFilterGridData()
        {
            if (_listFilterModel == null)
            {

                _listFilterModel = new ListFilterModel();
                FormMetadata metaData = MetaDataServiceHelper.GetFormMetaData(this.Context, "STK_StkCountSchemeFilterFileds");
                _listFilterModel.FilterObject.FilterMetaData = _filterMetaData;
                _listFilterModel.SetContext(this.Context, metaData.BusinessInfo, metaData.BusinessInfo.GetForm().GetFormServiceProvider(false));
                _listFilterModel.InitFieldList(metaData, null);
                _listFilterModel.FilterObject.SetSelectEntity(",FBILLHEAD,");
            }
            filterGrid.SetFilterFields(_listFilterModel.FilterObject.GetAllFilterFieldList());
            EntitySelect entitySelect = this.View.GetControl<EntitySelect>(CommonFilterConst.ControlKey_EntitySelect);
            entitySelect.SetEntities(_listFilterModel.EntityObject.GetAllEntities());
            entitySelect.SetSelectEntities(",FBILLHEAD,");

            //找到要隔离的组织id
            DynamicObject useOrgObj = this.Model.GetValue("FUseOrgId") as DynamicObject;
            // With no use organization selected, isolation is set to organization 0.
            long _useOrgId = 0;
            if (useOrgObj != null)
            {
                _useOrgId = Convert.ToInt64(useOrgObj["Id"]);
            }

            _listFilterModel.IsolationOrgId = _useOrgId;
            List<long> listIsolationOrg = new List<long>();
            listIsolationOrg.Add(_useOrgId);
            _listFilterModel.IsolationOrgList = listIsolationOrg;

            var res = this.Model.GetValue("FFilterSetting");
            // A null or blank saved setting becomes "[]", an empty JSON array, so the grid shows
            // no rows.
            string filterSetting = res != null && !String.IsNullOrWhiteSpace(res.ToString()) ? res.ToString() : "[]";

            _listFilterModel.FilterObject.Setting = filterSetting;
            filterGrid.SetFilterRows(_listFilterModel.FilterObject.GetFilterRows());
        }


        /// <summary>
        /// Returns the user's current time only when some filter row has a smalldatetime, timestamp
        /// or datetime field, stopping at the first such row; otherwise it returns null.
        /// </summary>
        private DateTime? GetUserNow(FilterObject filter)
        {
            bool hasDateField = false;
            foreach (FilterRow row in filter.FilterRows)
            {
                hasDateField = (row.FilterField.FieldType == (SqlStorageType.Sqlsmalldatetime)) || (row.FilterField.FieldType == (SqlStorageType.SqlTimestamp)) || (row.FilterField.FieldType == (SqlStorageType.SqlDatetime));
                if (hasDateField)
                {
                    break;
                }
            }
            if (hasDateField)
            {
                return new DateTime?(TimeServiceHelper.GetUserDateTime(base.Context));
            }
            return null;
        }

        private void InitialFilterMetaData()
        {
            // Loaded once per plugin instance, with an empty form id.
            if (_filterMetaData == null)
            {
                _filterMetaData = CommonFilterServiceHelper.GetFilterMetaData(this.Context, "");
                // The JSON object is read as a dictionary; a missing key leaves the field null,
                // not an error.
                JSONObject o = _filterMetaData.ToJSONObject();
                (o as Dictionary<string, object>).TryGetValue(CommonFilterConst.JSONKey_CompareTypes, out _compareTypes);
                (o as Dictionary<string, object>).TryGetValue(CommonFilterConst.JSONKey_Logics, out _logicData);
            }
        }


        private void InitialFilterGrid()
        {
            filterGrid.SetCompareTypes(_compareTypes);
            filterGrid.SetLogicData(_logicData);
        }


        /// <summary>
        /// Builds the rule combo from the items. The item whose FKey is T_STK_INVENTORY.FAUXPROPID
        /// is not offered; its caption becomes the prefix for later items whose table is
        /// T_BD_FLEXSITEMDETAILV. For example, prefix "A" and caption "B" give "A.B". A flex item
        /// listed before that row gets an empty prefix, giving ".B".
        /// </summary>
        private void InitiaSepBillItem(DynamicObjectCollection dyc)
        {

            ComboFieldEditor editor = this.View.GetControl("FSepBillItemId") as ComboFieldEditor;

            List<EnumItem> list = new List<EnumItem>();
            EnumItem cItem = null;
            String strfauxpropCaption = String.Empty;
            for (int n = 0; n < dyc.Count; n++)
            {

                // ToString on any of these columns throws if the item lacks the value.
                if (dyc[n]["FKey"].ToString() == "T_STK_INVENTORY.FAUXPROPID")
                {
                    strfauxpropCaption = dyc[n]["Caption"].ToString();
                    continue;
                }


                cItem = new EnumItem();
                cItem.EnumId = dyc[n]["EnumId"].ToString();
                cItem.Value = dyc[n]["Value"].ToString();

                if (dyc[n]["FTableName"].ToString() == "T_BD_FLEXSITEMDETAILV")
                {

                    cItem.Caption = new LocaleValue(strfauxpropCaption + "." + dyc[n]["Caption"].ToString(), base.Context.UserLocale.LCID);
                }
                else
                {
                    cItem.Caption = new LocaleValue(dyc[n]["Caption"].ToString(), base.Context.UserLocale.LCID);
                }


                cItem.Seq = Convert.ToInt32(dyc[n]["Seq"]);
                list.Add(cItem);
            }


            editor.SetComboItems(list);
        }

        private void RebuildFilterItems()
        {
            // The entry holding FFilterField is where the filter rows are stored.
            Entity entityType = this.View.BusinessInfo.GetField("FFilterField").Entity;
            var objectType = entityType.DynamicObjectType;


            var dyc = entityType.DynamicProperty.GetValue<DynamicObjectCollection>(this.Model.DataObject);
            if (dyc == null)
            {
                dyc = new DynamicObjectCollection(objectType, null);
            }
            // Cleared before the early return, so having no filter rows empties the entry.
            dyc.Clear();
            if (_listFilterModel == null || _listFilterModel.FilterObject == null || _listFilterModel.FilterObject.FilterRows == null || _listFilterModel.FilterObject.FilterRows.Count < 1)
            {
                return;
            }
            foreach (FilterRow fRow in _listFilterModel.FilterObject.FilterRows)
            {
                DynamicObject aldyn = new DynamicObject(objectType);
                // Each grid row becomes one entry row, keeping its index, field, compare type id,
                // brackets, logic and value.
                aldyn["Seq"] = fRow.RowIndex;
                aldyn["FilterField"] = fRow.FilterField.FieldName;
                aldyn["FilterKey"] = fRow.FilterField.Key;
                aldyn["CompareType"] = fRow.CompareType.Id;
                aldyn["LeftBracket"] = fRow.LeftBracket;
                aldyn["Logic"] = fRow.Logic;
                aldyn["RightBracket"] = fRow.RightBracket;
                aldyn["Value"] = fRow.Value;

                dyc.Add(aldyn);
            }

        }

        /// <summary>
        /// 查询物料盘点作业
        /// </summary>
        private void QueryCountInput()
        {

            Context ctx = View.Context;
            BusinessObject formOP = new BusinessObject { Id = "STK_StockCountInput" };
            // Opens the list only if the user passes the function permission check on the count
            // input form for this fixed permission item.
            PermissionAuthResult option = PermissionServiceHelper.FuncPermissionAuth(ctx, formOP, "6e44119a58cb4a8e86f6c385e14a17ad");
            if (!option.Passed)
            {
                View.ShowErrMessage("对不起您没有物料盘点作业的查看权限！");
                return;
            }
            ListShowParameter listShowParameter = new ListShowParameter { FormId = "STK_StockCountInput" };
            // The list is opened for the template's use organization.
            listShowParameter.UseOrgId = Convert.ToInt64(this.Model.DataObject["UseOrgId_ID"]);
            listShowParameter.MutilListUseOrgId = this.Model.DataObject["UseOrgId_ID"].ToString();
            SCMCommon.SetFormOpenStyle(this.View, listShowParameter);
            // Passes source "4" and the current template id as CountTableIds to the opened list.
            listShowParameter.CustomParams.Add("source", "4");
            listShowParameter.CustomParams.Add("CountTableIds", this.Model.DataObject["Id"].ToString());

            this.View.ShowForm(listShowParameter);

        }

        /// <summary>
        /// 启用/停止自动计划
        /// </summary>
        /// <param name="start">true=启用，false=停止</param>
        private void StartAutoPlan(bool start)
        {
            // Word shown in both messages, matching the action requested.
            string optText = start ? "启用" : "停止";

            // Templates of type 4 can't have an auto plan; ToString throws if the type is null.
            if (this.View.Model.GetValue("FTEMPLETTYPE").ToString() == "4")
            {
                this.View.ShowErrMessage(string.Format("临时盘点方案模板不能{0}自动计划！", optText));
                return;
            }

            // FAUTOPLAN is stored as the string "1" or "0".
            string val = start ? "1" : "0";
            var ID = this.View.Model.GetPKValue().ToString();


            // Writes straight to the table by primary key with bound parameters, outside the
            // form's save. The model field is then set so the form shows the new state.
            string sql = @" update T_TALNOVEL_StkCountTemplet set FAUTOPLAN = @FAUTOPLAN where FID = @FID ";
            List<SqlParam> paras = new List<SqlParam>
            {
                new SqlParam("@FAUTOPLAN", KDDbType.String, val),
                new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(ID))
            };

            DBUtils.Execute(this.View.Context, sql, paras);

            this.Model.SetValue("FAutoPlan", (start));
            this.View.ShowMessage(string.Format("{0}自动计划成功！", optText));
        }

        /// <summary>
        /// 生成盘点表
        /// </summary>
        private void GenerateStockCountInput()
        {
            ResponseInfo rsinfo = null;
            // Templates with auto plan on can't generate count inputs by hand.
            if (System.Convert.ToBoolean(this.View.Model.GetValue("FAutoPlan")))
            {
                this.View.ShowErrMessage("已启用自动计划的盘点方案模板不能手工生成盘点作业表！");
                return;
            }

            if (!this.CanGenerateStockCountInput())
            {
                // The error shows the FBackUpDATE cut-off as a short date.
                string errMessage = string.Format("已生成截止日期为{0}的物料盘点作业表，不可重复生成！", Convert.ToDateTime(this.Model.GetValue("FBackUpDATE").ToString()).ToShortDateString());
                this.View.ShowErrMessage(errMessage);
                return;
            }

            {
                // Generates for this template only, passed as a one-element id array.
                long[] ids = new long[1] { Convert.ToInt64((this.View.Model).DataObject["Id"]) };
                rsinfo = StockCountServiceHelper.GenerateStockCountInput(this.Context, ids);
                if (rsinfo.Result)
                {
                    View.ShowMessage("生成物料盘点作业表成功！");
                    
                }
                else
                {
                    // On failure the service's ReturnValue is shown as the reason.
                    View.ShowErrMessage(string.Format("生成物料盘点作业表失败！失败原因：{0}", rsinfo.ReturnValue), "", MessageBoxType.Error);
                }
            }        
        }


        /// <summary>
        /// 判断是否允许生成盘点表
        /// </summary>
        /// <returns></returns>
        public virtual bool CanGenerateStockCountInput()
        {
            // Only type 4 templates using backup type CloseDate (ignoring case) are checked; every
            // other case allows generation.
            bool rslt = true;

            int FTempletType = Convert.ToInt32(this.Model.GetValue("FTempletType"));  //盘点类型  4=临时盘点的判断
            string FBackUpType = Convert.ToString(this.Model.GetValue("FBackUpType"));//抓取日期或抓取期间截止日期
            if (FTempletType == 4 && FBackUpType.EqualsIgnoreCase("CloseDate"))//如果是按抓取日期
            {

                List<Int64> templateIds = new List<long>();
                templateIds.Add(Convert.ToInt64(((IDynamicFormModel)this.View.Model).DataObject["Id"]));

                List<long> usedTemplateIds = new List<long>();

                //判断组织业务参数（是否允许截止日期重复生成）

                ICommonService operationService = ServiceFactory.GetLocalService<ICommonService>();
                // An organization stock parameter selects the check. When repeat cut-off dates are
                // allowed, the TELDANO variant is used; otherwise the standard one is used.
                var IsAllowEndDateRepeat = operationService.GetSystemProfile(this.Context, Convert.ToInt64(this.Model.DataObject["UseOrgId_Id"]), "JALMEREN_StockParameter", "FIsAllowEndDateRepeat", false);

                // The parameter is compared as text with "true", ignoring case; any other value
                // uses the standard check.
                if (StringUtils.EqualsIgnoreCase(IsAllowEndDateRepeat.ToString(), "true"))
                {
                    usedTemplateIds = StockCountServiceHelper.HasStockCountInputForTELDANO(this.Context, templateIds, CountSchemeTemplet);
                }
                else
                {
                    usedTemplateIds = StockCountServiceHelper.HasStockCountInput(this.Context, templateIds, CountSchemeTemplet);
                }

                // Generation is allowed only when the lookup returns no template ids.
                rslt = usedTemplateIds.Count <= 0;


            }
            return rslt;
        }

        private void SetBackDateDisplayStatus()
        {
            // The cut-off date group title and backup type field are visible only for template
            // type 4.
            if (Convert.ToInt32(this.Model.GetValue("FTempletType")) == 4)//临时盘点显示抓取日期选项
            {
                this.View.GetControl("FGropTitle2").Visible = true;
                this.View.GetControl("FBackUpType").Visible = true;
            }
            else
            {
                this.View.GetControl("FGropTitle2").Visible = false;
                this.View.GetControl("FBackUpType").Visible = false;
            }
        }
    }
}
