/*
 * A form plug-in for the canteen-outlet meal-indicator bill that fills in defaults, filters
 * lookups, keeps dependent fields in step, and checks the meal-time entries before saving.
 * AfterBindData runs first on every bind and caches the use organisation's default unit in
 * defaultUintId. AfterCreateNewEntryRow and the dining-entry prefill both read that cached unit.
 * On a new bill it also sets currency defaults and the exchange rate, then rebuilds two entries
 * from assistant data. BeforeF7Select and DataChanged tie each food field to its paired cost-card
 * field and each indicator project to its class. BeforeSave collects every failure into one result
 * list and cancels the save, while AfterSave reloads the saved bill from the database.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM.Args;
using IxbeNo.SCM.Business;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using CommonServiceHelper = IxbeNo.DE.ServiceHelper.CommonServiceHelper;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    /// <summary>
    /// 食堂网点报餐指标表单插件
    /// </summary>
    [Description("食堂网点报餐指标表单插件")]
    public class CateringMealIndicatorsEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Filled by AfterBindData on every bind; 0 means the organisation has no default unit, so
        /// new rows keep the unit that the entry metadata gives them.
        /// </summary>
        int defaultUintId;  //默认单位
        /// <summary>
        /// Only rows created in the dining entry or the breakfast meal-times entry get the cached
        /// unit, each in its own unit field; rows of other entries are left alone.
        /// </summary>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            // Skipping on 0 stops a new row's unit from being overwritten with an empty id when no
            // organisation parameter was found.
            if (defaultUintId != 0)
            {
                switch (e.Entity.Key.ToUpper())
                {
                    case "FDININGENTITY":
                        this.View.Model.SetValue("Funit", defaultUintId, e.Row);
                        break;
                    case "FCMMEALTIMESENTITY":
                        this.View.Model.SetValue("FBfUnit", defaultUintId, e.Row);
                        break;
                }
            }       
        }
        /// <summary>
        /// Narrows the lookup list of the field being opened; a dependent field whose source field
        /// in the same row is still empty shows a message and cancels the lookup instead.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FIDICATORPROJECT":
                    // The indicator project depends on the indicator class chosen in the same row.
                    var valueFIndicatorClass = this.View.Model.GetValue("FIndicatorClass", e.Row) as DynamicObject;
                    if (valueFIndicatorClass == null)
                    {
                        this.View.ShowErrMessage("请先输入费用指标分类！");
                        e.Cancel = true;
                        return;
                    }
                    // Only projects whose parent is the chosen class are listed; the id is quoted
                    // because assistant-data entry ids are strings.
                    e.ListFilterParameter.Filter = string.Format("FPARENTID = '{0}'", valueFIndicatorClass["id"].ToString());
                    break;
                // All five food fields share one filter: a food is listed only when it is not
                // forbidden (status 'A') and has at least one cost card with document status 'C'.
                case "FFOODID"://主食-1（餐标信息表体字段）      
                case "FLUNFOODID"://主食-2（餐标信息表体字段）      
                case "FDINFOODID"://主食-3（餐标信息表体字段）      
                case "FYXOFOODID"://夜宵（餐标信息表体字段）
                case "FYXTFOODID"://夜宵1（餐标信息表体字段）
                    e.ListFilterParameter.Filter = @"foodid in ( SELECT foodid FROM POS_FoodDEF a
                                                                    INNER join POS_FoodMaterialDef b ON a.foodid=b.FFoodId
                                                                    WHERE b.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A')";
                    break;
                // Each cost-card field lists only the cards of the food chosen in its paired food
                // field on the same row; the food id is converted to int so the filter compares
                // numbers.
                case "FFOODBOMID"://食品成本卡（餐标信息表体字段）
                    var valueFFOODID_Bom = this.View.Model.GetValue("FFoodId", e.Row) as DynamicObject;
                    if (valueFFOODID_Bom == null)//没有输入食品编码
                    {
                        this.View.ShowErrMessage("请先输入食品编码！");
                        e.Cancel = true;
                        return;
                    }
                    int foodid = Convert.ToInt32(valueFFOODID_Bom["id"]);//食品 
                    e.ListFilterParameter.Filter = string.Format("FFOODID = {0}", foodid);
                    break;
                // Same rule as the cost card above, paired with the second staple-food field
                // FLunFoodId.
                case "FLUNFOODBOMID"://食品成本卡（餐标信息表体字段）
                    var lunFood = this.View.Model.GetValue("FLunFoodId", e.Row) as DynamicObject;
                    if (lunFood == null)//没有输入食品编码
                    {
                        this.View.ShowErrMessage("请先输入食品编码！");
                        e.Cancel = true;
                        return;
                    }
                    int lunFoodId = Convert.ToInt32(lunFood["id"]);//食品   
                    e.ListFilterParameter.Filter = string.Format("FFOODID = {0}", lunFoodId);
                    break;
                // Here the paired food field read is FTalnovelFoodId, the same field whose change
                // in DataChanged fills FTalnovelFoodBomId.
                case "FDINFOODBOMID"://食品成本卡（餐标信息表体字段）
                    var talnovelFood = this.View.Model.GetValue("FTalnovelFoodId", e.Row) as DynamicObject;
                    if (talnovelFood == null)//没有输入食品编码
                    {
                        this.View.ShowErrMessage("请先输入食品编码！");
                        e.Cancel = true;
                        return;
                    }
                    int talnovelFoodId = Convert.ToInt32(talnovelFood["id"]);//食品  
                    e.ListFilterParameter.Filter = string.Format("FFOODID = {0}", talnovelFoodId);
                    break;
                // Same rule, paired with the late-night food field FYxoFoodId.
                case "FYXOFOODBOMID"://食品成本卡（餐标信息表体字段）
                    var yxoFood = this.View.Model.GetValue("FYxoFoodId", e.Row) as DynamicObject;
                    if (yxoFood == null)//没有输入食品编码
                    {
                        this.View.ShowErrMessage("请先输入食品编码！");
                        e.Cancel = true;
                        return;
                    }
                    int yxoFoodId = Convert.ToInt32(yxoFood["id"]);//食品  
                    e.ListFilterParameter.Filter = string.Format("FFOODID = {0}", yxoFoodId);
                    break;
                // Same rule, paired with the FYxtFoodId food field of the special-meal entry.
                case "FYXTFOODBOMID"://食品成本卡（餐标信息表体字段）
                    var yxtFood = this.View.Model.GetValue("FYxtFoodId", e.Row) as DynamicObject;
                    if (yxtFood == null)//没有输入食品编码
                    {
                        this.View.ShowErrMessage("请先输入食品编码！");
                        e.Cancel = true;
                        return;
                    }
                    int yxtFoodId = Convert.ToInt32(yxtFood["id"]);//食品  
                    e.ListFilterParameter.Filter = string.Format("FFOODID = {0}", yxtFoodId);
                    break;

            }
        }

        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);

        }
        /// <summary>
        /// Keeps derived fields in step with the field that changed; any key not listed returns
        /// without doing anything.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FIDICATORPROJECT": //费用指标项目    
                    // Clearing the project leaves the class as it is.
                    DynamicObject valFIndicatorProject = this.View.Model.GetValue("FIdicatorProject", e.Row) as DynamicObject;
                    if (valFIndicatorProject == null)
                    {
                        return;
                    }
                    // Looks up the parent entry of the chosen project, so the class always matches
                    // the project even when the project was picked without a class first.
                    string strsql = @"SELECT fParentId FROM T_BAS_ASSISTANTDATAENTRY WHERE  FENTRYID = @FEntryId";
                    DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(base.Context, strsql, null, null, CommandType.Text, new SqlParam("@FEntryId", KDDbType.String, valFIndicatorProject["id"].ToString()));
                    // No matching entry row leaves the class unchanged.
                    if (dyc.Count() == 0)
                    {
                        return;
                    }
                    this.Model.SetValue("FIndicatorClass", dyc[0]["fParentId"].ToString(), e.Row);
                    break;
                // Each food change writes its default cost card into the paired cost-card field,
                // or 0 when the food was cleared or has no matching card. The field-update service
                // of that cost-card field is then run for the same row.
                case "FFOODID"://主食-1（餐标信息表体字段）                
                    this.Model.SetValue("FFoodBomId", QueryFoodBomId(e), e.Row);
                    this.View.InvokeFieldUpdateService("FFoodBomId", e.Row);//触发字段更新服务
                    break;
                case "FLUNFOODID"://主食-2（餐标信息表体字段）                
                    this.Model.SetValue("FLunFoodBomId", QueryFoodBomId(e), e.Row);
                    this.View.InvokeFieldUpdateService("FLunFoodBomId", e.Row);//触发字段更新服务
                    break;
                case "FDINFOODID"://主食-3（餐标信息表体字段）                
                    this.Model.SetValue("FTalnovelFoodBomId", QueryFoodBomId(e), e.Row);
                    this.View.InvokeFieldUpdateService("FTalnovelFoodBomId", e.Row);//触发字段更新服务
                    break;
                case "FYXOFOODID"://夜宵（餐标信息表体字段）                
                    this.Model.SetValue("FYxoFoodBomId", QueryFoodBomId(e), e.Row);
                    this.View.InvokeFieldUpdateService("FYxoFoodBomId", e.Row);//触发字段更新服务
                    break;
                case "FYXTFOODID"://夜宵1（餐标信息表体字段）                
                    this.Model.SetValue("FYxtFoodBomId", QueryFoodBomId(e), e.Row);
                    this.View.InvokeFieldUpdateService("FYxtFoodBomId", e.Row);//触发字段更新服务
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// On success the bill is read back from the database by its primary key and replaces the
        /// model's data object, so the form shows the values as stored. FIndicatorEntity is then
        /// redrawn. A failed save reloads nothing.
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            if (e.OperationResult.IsSuccess)
            {
                string[] pkvalue = new[] { this.View.Model.GetPKValue().ToString() };
                // The metadata is loaded by form id so that the business data is read with that
                // form's full dynamic object type.
                var formMeta = MetaDataServiceHelper.Load(this.Context, "JALMEREN_CateringMealIndicators", true) as FormMetadata;
                var data = BusinessDataServiceHelper.Load(this.Context, pkvalue, formMeta.BusinessInfo.GetDynamicObjectType());
                this.View.Model.DataObject = data.FirstOrDefault();
                this.View.UpdateView("FIndicatorEntity");

            }
            base.AfterSave(e);
        }
        /// <summary>
        /// The default unit is fetched on every bind before anything else, because the dining-entry
        /// prefill here and AfterCreateNewEntryRow later both read defaultUintId.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            defaultUintId = GetDefaultUnitID();//默认单位
            // The remaining defaults apply only to a new bill. SetExchangeRate must follow
            // SetDefLocalCurrencyAndExchangeType, since it reads the currency and exchange-type
            // fields that call fills in.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                SetDefLocalCurrencyAndExchangeType();// 当创建新单据时，根据业务类型的参数设置，取默认的FExchangeType和FLocalCurrId字段
                SetExchangeRate();//设置汇率
                SetDefaultValueForFDiningEntity();//设置,收费-餐饮部分收费项目,若不为空则新建一行
                SetDefaultValueForFIndicatorEntity();//设置，食堂网点经营指标,若不为空则新建一行                                      
            }

        }
        /// <summary>
        /// Cancels the five batch-fill toolbar items when the entry's current field is a cost-card
        /// field, because each cost card belongs to the food on its own row. The early return skips
        /// the base call for a cancelled click; every other click reaches the base handler
        /// unchanged.
        /// </summary>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpper())
            {
                case "TBBFBATCHFILL"://主食-1批录                
                case "TBLUBATCHFILL"://主食-2批录                
                case "TBDINBATCHFILL"://主食-3批录                
                case "TBYXBATCHFILL"://夜宵批录
                case "TBSPBATCHFILL"://特殊批录                
                    // The current field is looked up in the entry that owns the clicked toolbar
                    // item (e.ParentKey).
                    switch (this.View.Model.GetEntryCurrentFieldKey(e.ParentKey).ToUpper())//表体字段Key
                    {
                            case "FFOODBOMID"://主食-1食品成本卡
                            case "FLUNFOODBOMID"://主食-2食品成本卡
                            case "FDINFOODBOMID"://主食-3食品成本卡
                            case "FYXOFOODBOMID"://夜宵食品成本卡
                            case "FYXTFOODBOMID"://特殊（夜宵1）食品成本卡
                                this.View.ShowMessage("食品成本卡字段不支持批量填充操作！");
                                e.Cancel = true;
                                return; 
                    }
                    
                    break;
            }
            base.EntryBarItemClick(e);

        }

        /// <summary>
        /// Checks the five meal-time entries in a fixed order: breakfast, lunch, dinner, late night
        /// and special. All failures go into one collection, so the user sees every problem at once
        /// instead of only the first.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
             // Shared by every check below; a non-empty collection at the end is what cancels the
             // save.
             OperateResultCollection operateResults = new OperateResultCollection();

            DynamicObjectCollection diningObjColl = this.Model.DataObject["DE_CMMealTimesEntity"] as DynamicObjectCollection;//早餐
            DynamicObjectCollection lunObjColl = this.Model.DataObject["DE_CMMealTimesLunEntity"] as DynamicObjectCollection;//午餐
            DynamicObjectCollection talnovelObjColl = this.Model.DataObject["DE_CMMealTimesTalnovelEntity"] as DynamicObjectCollection;//晚餐
            DynamicObjectCollection yxoObjColl = this.Model.DataObject["DE_CMMealTimesYxOEntity"] as DynamicObjectCollection;//夜宵
            DynamicObjectCollection yxtObjColl = this.Model.DataObject["DE_CMMealTimesYxTEntity"] as DynamicObjectCollection;//特殊
            // Entries that are missing or have no rows are skipped entirely, so an empty meal time
            // never blocks saving.
            if (diningObjColl != null && diningObjColl.Count() != 0)
            {
                // A row fails when either its price or its single-portion weight equals zero. Only
                // one error is added per entry, not per row: for example, three breakfast rows,
                // two of them priced 0, give a single "餐次信息-早餐" message.
                if (diningObjColl.Where(a => Convert.ToDecimal(a["BfPrice"]) == 0.0M || Convert.ToDecimal(a["BfSingleAmt"]) == 0.0M).Count() > 0)
                {
                    SetOperateResultCol(operateResults, "餐标售价和单份重量都必须大于零！", "餐次信息-早餐", false);
                }
                // Every entry also passes its own department and food property names to the
                // duplicate and empty-field check.
                VerifyDeptAndFoodId(operateResults, diningObjColl, "Dept", "FoodId", "早餐");
            }
            if (lunObjColl != null && lunObjColl.Count() != 0)
            {
                if (lunObjColl.Where(a => Convert.ToDecimal(a["LuBfPrice"]) == 0.0M || Convert.ToDecimal(a["LuSingleAmt"]) == 0.0M).Count() > 0)
                {
                    SetOperateResultCol(operateResults, "餐标售价和单份重量都必须大于零！", "餐次信息-午餐", false);
                }
                VerifyDeptAndFoodId(operateResults, lunObjColl, "LunDept", "LunFoodId", "午餐");
            }
            if (talnovelObjColl != null && talnovelObjColl.Count() != 0)
            {
                if (talnovelObjColl.Where(a => Convert.ToDecimal(a["TalnovelPrice"]) == 0.0M || Convert.ToDecimal(a["TalnovelSingleAmt"]) == 0.0M).Count() > 0)
                {
                    SetOperateResultCol(operateResults, "餐标售价和单份重量都必须大于零！", "餐次信息-晚餐", false);
                }
                VerifyDeptAndFoodId(operateResults, talnovelObjColl, "TalnovelDept", "TalnovelFoodId", "晚餐");
            }
            if (yxoObjColl != null && yxoObjColl.Count() != 0)
            {
                if (yxoObjColl.Where(a => Convert.ToDecimal(a["YxoBfPrice"]) == 0.0M || Convert.ToDecimal(a["YxoSingleAmt"]) == 0.0M).Count() > 0)
                {
                    SetOperateResultCol(operateResults, "餐标售价和单份重量都必须大于零！", "餐次信息-夜宵", false);
                }
                VerifyDeptAndFoodId(operateResults, yxoObjColl, "YxoDept", "YxoFoodId", "夜宵");
            }
            if (yxtObjColl != null && yxtObjColl.Count() != 0)
            {
                if (yxtObjColl.Where(a => Convert.ToDecimal(a["YxtPrice"]) == 0.0M || Convert.ToDecimal(a["YxtSingleAmt"]) == 0.0M).Count() > 0)
                {
                    SetOperateResultCol(operateResults, "餐标售价和单份重量都必须大于零！", "餐次信息-特殊餐次", false);
                }
                VerifyDeptAndFoodId(operateResults, yxtObjColl, "YxtDept", "YxtFoodId", "特殊餐次");
            }
            // The results are shown in the batch-tips dialog, and setting e.Cancel stops the save.
            if (operateResults.Count != 0)
            {
                this.View.ShowOperateResult(operateResults, "BOS_BatchTips");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Adds one result row carrying a message and the name of the entry it concerns. Every call
        /// in this class passes false for the success status, and PKValue is always set to the
        /// fixed text "Exists".
        /// </summary>
        private static void SetOperateResultCol(OperateResultCollection opResultS, string message, string name, bool successStatus)
        {
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = successStatus;
            operateResult.PKValue = "Exists";
            opResultS.Add(operateResult);
        }

        /// <summary>
        /// 校验部门和食品重复确认
        /// </summary>
        private static void VerifyDeptAndFoodId(OperateResultCollection opResultS, DynamicObjectCollection comDynamicObjectCollection, string dept, string FoodId, string mealtimes)
        {
            // The dept and FoodId arguments are property names. Each base-data object is read by
            // that name, and its id by the same name with "_id" added. An empty department in any
            // row adds one error and stops there, before the food check runs.
            if (comDynamicObjectCollection.Where(a => a[dept] == null).Count() > 0)
            {
                SetOperateResultCol(opResultS, "部门不能为空！", string.Format("餐次信息-{0}", mealtimes), false);
                return;
            }
            // Likewise, one empty food stops the check. The grouping below therefore runs only
            // when every row has both values, so the name casts cannot meet a null.
            if (comDynamicObjectCollection.Where(a => a[FoodId] == null).Count() > 0)
            {
                SetOperateResultCol(opResultS, "食品不能为空！", string.Format("餐次信息-{0}", mealtimes), false);
                return;
            }
            // Rows are grouped by department id and food id, and the names are carried along for
            // the message. For example, rows (dept 10, food 7), (10, 7) and (10, 8) form two
            // groups, and only the first one, which has two rows, produces an error.
            var groups = from p in comDynamicObjectCollection group p by new
            {
                fdeptId = Convert.ToInt32(p[string.Format("{0}_id", dept)]),
                foodId = Convert.ToInt32(p[string.Format("{0}_id", FoodId)]),
                fdeptIdName = ((p[dept] as DynamicObject)["name"]).ToString(),
                foodIdName = ((p[FoodId] as DynamicObject)["name"]).ToString()

            } into g
                         select g;
            foreach (var t in groups)
            {
                if (t.Count() > 1)
                {
                    SetOperateResultCol(opResultS, string.Format("部门（档口）{0}中的食品({1})重复！", t.Key.fdeptIdName, t.Key.foodIdName), $"餐次信息-{mealtimes}", false);
                }
            }

        }

        /// <summary>
        /// 查询食品成本卡Id
        /// </summary>
        private int QueryFoodBomId(DataChangedEventArgs e)
        {
            // A cleared food returns 0, which empties the paired cost-card field in DataChanged.
            if (e.NewValue == null)//食品为空时：食品成本卡清空
            {
                return 0;
            }
            // The cost card must belong to the bill's use organisation, so FUseOrgId has to be set
            // before a food is chosen.
            var valueFUseOrgId = this.View.Model.GetValue("FUseOrgId") as DynamicObject; //使用组织
            // Takes the food's default card (FIsDefault '1') that has status 'C' and is not
            // forbidden; the first row is used if more than one matches.
            string sqlStr = string.Format(@"select fid from POS_FoodMaterialDef  WHERE FUseOrgId={0} AND FFoodId={1} AND FIsDefault='1' AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ", Convert.ToInt32(valueFUseOrgId["id"]), Convert.ToInt32(e.NewValue));
            var dy = DBUtils.ExecuteDynamicObject(base.Context, sqlStr);
            // A food with no matching card also returns 0.
            if (dy.Count() == 0)
            {
                return 0;
            }
            return Convert.ToInt32(dy[0]["fid"]);
        }

        /// <summary>
        /// 设置,收费-餐饮部分收费项目,若不为空则新建一行
        /// </summary>

        private void SetDefaultValueForFDiningEntity()
        {
            // Returns one row for each child of the assistant-data entry named in the WHERE
            // clause. Each row carries that parent entry's id as fID and the child's id as
            // FENTRYID, ordered by parent number and then child number.
            string sqlStr = $@"SELECT a.FENTRYID as fID,b.FENTRYID AS FENTRYID FROM T_BAS_ASSISTANTDATAENTRY a 
                                        INNER JOIN T_BAS_ASSISTANTDATAENTRY b ON a.FENTRYID=b.FPARENTID
                                        WHERE a.fid='5dae568da3928a' AND b.FPARENTID='5dae5855a3928e' ORDER BY a.FNUMBER,b.FNUMBER";
            DynamicObjectCollection dyObj = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
            // When no rows come back, the existing dining entry is left exactly as it was.
            if (dyObj.Count() == 0)
            {
                return;
            }
            // The unit is chosen in order of precedence: the organisation's default unit if it is
            // non-zero, otherwise the unit numbered 'jin', otherwise 0.
            int defunitId = 0;
            //查询“(jin斤)”计量单位ID
            string unitSql = "select FUNITID from T_BD_UNIT WHERE FNUMBER='jin'";
            DynamicObjectCollection unitObjColl = DBUtils.ExecuteDynamicObject(this.Context, unitSql);
            if (unitObjColl != null && unitObjColl.Count != 0)
            {
                defunitId = Convert.ToInt32(unitObjColl[0]["FUNITID"]);
            }
            if (defaultUintId != 0)
            {
                defunitId = defaultUintId;
            }
            // Existing rows are deleted first so that a repeated prefill does not add duplicates.
            // New rows are then added straight to the data collection, with Seq counting from 1.
            this.View.Model.DeleteEntryData("FDiningEntity");
            DynamicObject dataObj = this.Model.DataObject;
            DynamicObjectCollection dyEntryObjColl = dataObj["DE_CMDiningEntity"] as DynamicObjectCollection;
            Entity desEntity = this.View.Model.BillBusinessInfo.GetEntity("FDiningEntity");
            for (int i = 0; i < dyObj.Count(); i++)
            {
                DynamicObject dyEntryRow = new DynamicObject(desEntity.DynamicObjectType);
                dyEntryRow["Seq"] = i + 1;
                dyEntryRow["FIncomeIndicators_Id"] = dyObj[i]["fID"].ToString();
                // For each base-data field both the id property and the loaded object are set, so
                // the row displays the value without another lookup.
                dyEntryRow["FIncomeIndicators"] = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FIncomeIndicators", dyObj[i]["fID"].ToString(), this.View.BusinessInfo);
                dyEntryRow["FMealTimes_Id"] = dyObj[i]["FENTRYID"].ToString();
                dyEntryRow["FMealTimes"] = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FMealTimes", dyObj[i]["FENTRYID"].ToString(), this.View.BusinessInfo);
                dyEntryRow["Funit_Id"] = defunitId;
                dyEntryRow["Funit"] = CommonServiceHelper.GetDynamicObjectValue(this.Context, "Funit", defunitId.ToString(), this.View.BusinessInfo);
                dyEntryObjColl.Add(dyEntryRow);
            }
            // Rows added to the collection directly only appear on screen after the entry is
            // redrawn.
            this.View.UpdateView("FDiningEntity");
        }

        /// <summary>
        /// 设置，食堂网点经营指标,若不为空则新建一行
        /// </summary>
        private void SetDefaultValueForFIndicatorEntity()
        {
            // Same query shape as the dining prefill, but rooted at a different assistant-data
            // entry. Each row carries the class id as fID and a project under it as FENTRYID.
            string sqlStr = $@"SELECT a.FENTRYID as fID,b.FENTRYID AS FENTRYID FROM T_BAS_ASSISTANTDATAENTRY a 
                                        INNER JOIN T_BAS_ASSISTANTDATAENTRY b ON a.FENTRYID=b.FPARENTID
                                        WHERE a.fid='5da7c7f4d69151' AND b.FPARENTID='5da7c9edd69153' ORDER BY a.FNUMBER,b.FNUMBER";
            DynamicObjectCollection dyObj = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
            if (dyObj.Count() == 0)
            {
                return;
            }
            // Same rebuild rule: the old rows are cleared and one row is added per query row, with
            // class and project paired as the query returned them and Seq counting from 1.
            this.View.Model.DeleteEntryData("FIndicatorEntity");
            DynamicObject dataObj = this.Model.DataObject;
            DynamicObjectCollection dyEntryObjColl = dataObj["DE_CMIndicatorEntity"] as DynamicObjectCollection;
            Entity desEntity = this.View.Model.BillBusinessInfo.GetEntity("FIndicatorEntity");
            for (int i = 0; i < dyObj.Count(); i++)
            {
                DynamicObject dyEntryRow = new DynamicObject(desEntity.DynamicObjectType);
                dyEntryRow["Seq"] = i + 1;
                dyEntryRow["FIndicatorClass_Id"] = dyObj[i]["fID"].ToString();
                dyEntryRow["FIndicatorClass"] = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FIndicatorClass", dyObj[i]["fID"].ToString(), this.View.BusinessInfo);
                dyEntryRow["FIdicatorProject_Id"] = dyObj[i]["FENTRYID"].ToString();
                dyEntryRow["FIdicatorProject"] = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FIdicatorProject", dyObj[i]["FENTRYID"].ToString(), this.View.BusinessInfo);
                dyEntryObjColl.Add(dyEntryRow);
            }
            this.View.UpdateView("FIndicatorEntity");
        }

        /// <summary>
        /// 设置字段FLOCALCURRID、FSETTLETYPEID、FEXCHANGETYPEID的值
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {

            // 设置财务核算币别、财务结算币别、汇率类型的默认值
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FUseOrgId", "FEXCHANGETYPEID", "FLOCALCURRID", "FSettleCurrId" /*结算币种*/, "", "");
            // The args name the use-organisation, exchange-type, local-currency and
            // settlement-currency fields that the shared SCM helper reads and fills.
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
        }

        /// <summary>
        /// 设置FExchangeRate字段的值
        /// </summary>
        private void SetExchangeRate()
        {
            // When any of the three currency fields is empty, the rate is left unchanged.
            DynamicObject lCurrency = (DynamicObject)this.View.Model.GetValue("FLOCALCURRID");
            DynamicObject exCurrency = (DynamicObject)this.View.Model.GetValue("FEXCHANGETYPEID");
            DynamicObject ssCurrency = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");
            if (lCurrency == null || exCurrency == null || ssCurrency == null) return;
            var lCurrencyId = Convert.ToInt32(lCurrency["Id"]);
            var exCurrencyId = Convert.ToInt32(exCurrency["Id"]);
            var ssCurrencyId = Convert.ToInt32(ssCurrency["Id"]);
            // A missing create date becomes DateTime.MinValue, which the next test treats as
            // having no date.
            var createDate = this.View.Model.GetValue("FCreateDate") == null ? DateTime.MinValue : ((DateTime)this.View.Model.GetValue("FCreateDate"));

            // When the settlement currency equals the local currency, or there is no date, the
            // rate is fixed at 1 with no lookup. For example, local id 1 and settlement id 1 give
            // rate 1.
            if (lCurrencyId == ssCurrencyId || createDate == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // Looks up the rate from the settlement currency to the local currency for the
            // exchange type on the create date. The result's Key is the rate and its Value is the
            // number of decimals.
            var rateAndDec = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, ssCurrencyId, lCurrencyId, exCurrencyId, createDate, createDate);
            this.View.Model.SetValue("FExchangeRate", rateAndDec.Key);
            // The rate editor's displayed scale is set to the returned number of decimals.
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(rateAndDec.Value);
        }

        /// <summary>
        /// 获取默认单位
        /// </summary>
        private int GetDefaultUnitID()
        {
            // Returns 0 when no use organisation is set, which leaves defaultUintId at 0.
            if (this.View.Model.GetValue("FUseOrgId") == null)
            {
                return 0;
            }
            long useOrgId = Convert.ToInt64((this.View.Model.GetValue("FUseOrgId") as DynamicObject)["Id"]);
            // The unit comes from the FUnitID value of the JALMEREN_GroupMealSystemParameter parameter
            // of the use organisation.
            DynamicObject param = SystemParameterServiceHelper.GetParamter(base.Context, useOrgId, 0L, "JALMEREN_GroupMealSystemParameter", "FUnitID", 0L) as DynamicObject;
            // A missing parameter also gives 0; otherwise the unit's Id is returned as an int.
            if (param == null)
            {
                return 0;
            }
            return Convert.ToInt32(param["Id"]);
        }
    }
}
