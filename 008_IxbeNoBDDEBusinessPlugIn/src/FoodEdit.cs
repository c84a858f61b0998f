/*
 * Bill plug-in for the food maintenance form on the Kingdee BOS platform. It handles the form's
 * events (lookups, value updates, data changes, save, binding, toolbar clicks and row deletes) to
 * keep a food record and its entries consistent. Combo rows in FoodCombineEntry are grouped by
 * mutual-exclusion group: DataChanged keeps rows of one group in step through setMutexData and
 * ResetZeroGroupDefaultFood, and BeforeSave checks them again with CheckCombineData and
 * CheckCombineAllocateData. Several checks query the database directly through DBUtils. The check
 * helpers share one convention: they return true to mean "cancel", and they put their message in a
 * ref string.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 食品维护单据插件
    /// </summary>
    [HotUpdate]
    [Description("食品维护单据插件")]
    public class FoodEdit : AbstractMDIBillPlugIn
    {
        /// <summary>
        /// 用于过滤子页面明细数据的字段集合
        /// </summary>
        static Dictionary<string, NestedEntryEventArgs> dict;
        /// <summary>
        /// Form id of the list that is embedded in the food page. It is also the only key in
        /// AddRules, and AfterBindData looks that key up, so the two must stay equal.
        /// </summary>
        const string FoodBomFormId = "DE_TALNOVEL_FoodMaterialList";
        /// <summary>
        /// Key of the panel control that hosts the embedded list form.
        /// </summary>
        const string FoodBomPanelBaseInfo = "FPanelFoodBom";
        /// <summary>
        /// Maps a form id to the action that embeds that form. The constructor fills it with one
        /// entry per instance.
        /// </summary>
        private Dictionary<string, Action> AddRules;
        /// <summary>
        /// Holds the filter built on the last embed call. For a food whose Id is 100123 it is
        /// "FFoodId=100123".
        /// </summary>
        private string PKValueFilterString { get; set; }


        /// <summary>
        /// 初始化用于过滤子页面明细数据的字段集合
        /// </summary>
        static FoodEdit()
        {
            // The static constructor runs once per type. It builds the one nested-entry
            // description that BeforeF7Select reads by the uppercased key "FFEELID", so the key
            // must stay in upper case.
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                // Describes the taste lookup: host entry FEntityFeel, primary key FID, no foreign
                // key. GetSubEntityFilter turns this into the filter text for the lookup.
                dict.Add("FFEELID", new NestedEntryEventArgs()
                {
                    Name = "FFEELID",
                    PrimaryKey = "FID",
                    ForeignKey = string.Empty,
                    MapObjKey = "FFEELID",
                    HostEntry = "FEntityFeel"
                });

            }
        }
        /// <summary>
        /// Each new plug-in instance registers its own embed action. AddRules starts null in every
        /// instance, so the map always ends up with exactly one entry.
        /// </summary>
        public FoodEdit()
        {
            if (AddRules == null)
            {
                AddRules = new Dictionary<string, Action>();
                // The delegate reads Model.DataObject["Id"] when it is invoked, not when it is
                // registered. It therefore filters by the record that is bound at the moment
                // AfterBindData calls it.
                AddRules.Add(FoodBomFormId, delegate
                {
                    PKValueFilterString = string.Format("FFoodId={0}", this.Model.DataObject["Id"]);
                    // Passes the form id, the panel key and the filter, plus a comma-separated
                    // list of toolbar item keys, a comma-separated list of field keys and two "1"
                    // flags. What these arguments do is decided by AddListForm in the base class.
                    this.AddListForm(FoodBomFormId, FoodBomPanelBaseInfo, PKValueFilterString, "tbFilter,tbSplitPrint,tbInputAndOutPut,tbAccessory,tbSplitBussinessOpt,tbPara,tbClose", "1", "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS", "1");

                });


            }
        }

        /// <summary>
        /// F7新建界面打开之前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // SetNoUniqe gets the view, then either update-value args or F7 args (the other one is
            // null), then an entry key and a key field. Here the F7 args are passed so the helper
            // can act on the lookup.
            var com = new IxbeNo.BD.DE.Business.PlugIn.Common();
            // The field key is upper-cased before matching, so every case label must be written in
            // capitals.
            switch (e.FieldKey.ToUpper())
            {
                case "FFOGNO":
                    // Lookups of the combo component field are checked against FoodCombineEntry by
                    // FOODID.
                    com.SetNoUniqe(this.View, null, e, "FoodCombineEntry", "FOODID");//食品编码要判断子表中是否存在
                    break;
                case "FGROUPFOOD":
                    // Lookups of the group food field are checked against the group sub-entity
                    // FCombineGroupSubEntity by FOODID.
                    com.SetNoUniqe(this.View, null, e, "FCombineGroupSubEntity", "FOODID");//食品编码要判断子表中是否存在
                    break;
                case "FFEELID":
                    // Taste lookups are checked against FEntityFeel by FID. The list is then
                    // narrowed further with the nested-entry filter built from dict for the
                    // current row.
                    com.SetNoUniqe(this.View, null, e, "FEntityFeel", "FID");//味道做法不可重复
                    //根据主单来过滤味道做法
                    string filterString = this.GetSubEntityFilter(dict[e.FieldKey.ToUpper()], e.Row);
                    // " AND " is added only when a filter already exists, so the text never starts
                    // with a stray conjunction. With an empty filter the result is just the
                    // sub-entity filter; with filter "A" it becomes "A AND <sub filter>".
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += filterString;
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += " AND " + filterString;
                    }
                    // The same join pattern then limits the lookup to rows with fenmfeelkind = 1,
                    // added with AND when some filter text comes before it.
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " fenmfeelkind = 1 ";
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += " AND fenmfeelkind = 1 ";
                    }
                    break;
                // Changes to the food kind are checked only when T_DE_FOODKINDCTRL yields 0, and 0
                // is also the default when the query returns nothing. Any other value lets the
                // lookup open without checks.
                case "FKINDNO":
                    //判读食品子类是否允许修改
                    if (DBUtils.ExecuteScalar<int>(Context, "SELECT FCTRLID FROM T_DE_FOODKINDCTRL",0) == 0)
                    {
                        // bCancel records whether any blocking food group was found. strMsg starts
                        // as the opening of one sentence; a line is added for each group, and the
                        // closing words are added only when the lookup is blocked.
                        bool bCancel = false;
                        string strMsg = "如需修改食品类别，请将食品从" + Environment.NewLine;
                        // Food groups picked on the form come first. If there are any, each one is
                        // listed and the lookup is blocked without querying the database.
                        var data = this.View.Model.GetValue("FPosFoodGroup") as DynamicObjectCollection;
                        if (data.Count > 0)
                        {
                            foreach (var item in data)
                            {
                                strMsg += string.Format("食品子类【{0}】{1}", ((DynamicObject)item["FPosFoodGroup"])["Name"], Environment.NewLine);
                            }
                            bCancel = true;
                        }
                        else
                        {
                            // With no groups on the form, the query looks for forbidden ('B')
                            // groups in the database that still contain this food. Names come from
                            // the user's locale (LCID).
                            string sql = $@"SELECT FG.FNUMBER, FGL.FNAME FROM POS_FOODGROUP FG
INNER JOIN POS_FOODGROUP_L FGL ON FG.FID = FGL.FID AND FGL.FLOCALEID = {this.Context.UserLocale.LCID}
INNER JOIN POS_FOODGROUPFOOD FGF ON FG.FID = FGF.FID
WHERE FG.FFORBIDSTATUS = 'B'
AND FGF.FOODID = {Convert.ToInt64(this.View.Model.DataObject["Id"])}";

                            DynamicObjectCollection groupFoodData = DBUtils.ExecuteDynamicObject(this.Context, sql);
                            if (groupFoodData.Count > 0)
                            {
                                foreach (var item in groupFoodData)
                                {
                                    strMsg += string.Format("已禁用的食品子类【{0}】【{1}】{2}", item["FNUMBER"], item["FNAME"], Environment.NewLine);
                                }
                                bCancel = true;
                            }
                        }

                        // One warning shows the whole message, and e.Cancel stops the lookup from
                        // opening, so the kind cannot be changed until the groups are removed.
                        if (bCancel)
                        {
                            strMsg += "中删除后才能修改！";
                            this.View.ShowWarnningMessage(strMsg);
                            e.Cancel = bCancel;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// 更新字段值前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            // A new helper instance is created for each call; it holds no state between calls.
            var com = new IxbeNo.BD.DE.Business.PlugIn.Common();
            switch (e.Key.ToUpper())
            {
                case "FFOGNO":
                    // A true result from SetNoUniqe rejects the new combo component.
                    // ResetZeroGroupDefaultFood then runs in every case, before the value is
                    // committed, so it sees the rows as they were before the edit.
                    e.Cancel = com.SetNoUniqe(this.View, e, null, "FoodCombineEntry", "");//食品编码要判断子表中是否存在
                    ResetZeroGroupDefaultFood();
                    break;
                
                case "FFEELID":
                    // Taste values are rejected when SetNoUniqe reports a duplicate in FEntityFeel
                    // by FID.
                    e.Cancel = com.SetNoUniqe(this.View, e, null, "FEntityFeel", "FID");//味道做法不可重复
                    break;
                // CheckDefaultNum runs only when the default flag is being turned on. Unchecking
                // is never blocked; isCheck stays false and no message is shown.
                case "FISDEFAULTFOOD":
                    bool isCheck = false;
                    string sCheckMsg = string.Empty;
                    if (Convert.ToBoolean(e.Value))
                    {
                        isCheck = this.CheckDefaultNum(e, ref sCheckMsg);
                    }
                    if (isCheck)
                    {
                        this.View.ShowErrMessage(sCheckMsg);
                    }
                    e.Cancel = isCheck;
                    break;
                // The header group quantity may not exceed FCombineGroupSum. With a sum of 3, the
                // value 4 is rejected and the value 3 is accepted.
                case "FCOMBINEGROUPQTY":
                    int totalCount = System.Convert.ToInt32(this.Model.GetValue("FCombineGroupSum"));
                    e.Cancel = totalCount < System.Convert.ToInt32(e.Value);
                    break;
                // The same limit applies per row: the choose quantity of row e.Row may not exceed
                // that row's FCombineChooseSum.
                case "FCOMBINECHOOSEQTY":
                    int totalChooseCount = System.Convert.ToInt32(this.Model.GetValue("FCombineChooseSum", e.Row));
                    e.Cancel = totalChooseCount < System.Convert.ToInt32(e.Value);
                    break;
            }

            // The base handler is called only after Cancel has been decided for this field.
            base.BeforeUpdateValue(e);
        }
        //值发生变化后触发
        public override void DataChanged(DataChangedEventArgs e)
        {
            // The base handler runs first. The switch then matches the changed field's FieldName,
            // upper-cased, so these labels follow FieldName rather than the field keys used in
            // other handlers.
            base.DataChanged(e);
            //根据发生变化的字段 做相应的操作
            switch (e.Field.FieldName.ToUpper())
            {
                //反控方法
                case "SELECTQTY":
                    // A new select quantity is copied to every other row in the same
                    // mutual-exclusion group.
                    setMutexData(e, "SELECTQTY");
                    break;
                //同步互斥组数据
                case "MUTEXGROUP":
                    // Moving a row into a group takes its quantity and select flag from a row
                    // already in that group. When the new group is 0, the row's default flag is
                    // cleared, and ResetZeroGroupDefaultFood then makes sure some group-0 row is
                    // still the default.
                    setMutexData(e, "MUTEXGROUP");

                    //当选择为为0时 设置默认复选框为false
                    if (Convert.ToInt32(e.NewValue) == 0)
                    {
                        this.Model.SetValue("FIsDefaultFood", false, e.Row);
                    }
                    ResetZeroGroupDefaultFood();
                    break;
                //控制字段状态
                case "ISSELECT":
                    // A change of the select flag is copied to every other row in the same group.
                    setMutexData(e, "ISSELECT");
                    break;
                // Any food type other than "3" deletes the combo entry, the group entry and the
                // group sub-entry, and refreshes each. A missing type counts as empty, so it also
                // clears them.
                case "FOODTYPE":
                    var foodType = (this.View.Model.GetValue("FFoodType")!=null) ? 
                        this.View.Model.GetValue("FFoodType").ToString():string.Empty;
                    if (foodType != "3")
                    {
                        this.Model.DeleteEntryData("FoodCombineEntry");
                        this.View.UpdateView("FoodCombineEntry");
                        this.Model.DeleteEntryData("FCombineGroupEntity");
                        this.View.UpdateView("FCombineGroupEntity");
                        this.Model.DeleteEntryData("FCombineGroupSubEntity");
                        this.View.UpdateView("FCombineGroupSubEntity");
                    }
                    break;
                // Checking a group default unchecks every other row whose taste has the same
                // FeelKindEntry_Id, so each kind keeps one default. For example, with kinds 5, 5
                // and 7 on rows 0 to 2, checking row 0 clears row 1 and leaves row 2 unchanged.
                // Rows with no taste are skipped, but the edited row must have one.
                case "FISGROUPDEFAULT":
                    if (Convert.ToBoolean(e.NewValue))
                    {
                        var entity = this.Model.BillBusinessInfo.GetEntity("FEntityFeel");//获取对象属性
                        var dcol = this.Model.GetEntityDataObject(entity);
                        long feelKindEntryId = Convert.ToInt64((dcol[e.Row]["FFeelID"] as DynamicObject)["FeelKindEntry_Id"]);//获取当前口味
                        for (int i = 0; i < dcol.Count; i++)
                        {
                            if (dcol[i]["FFeelID"] != null)
                            {
                                long rowFeelKindEntryId = Convert.ToInt64((dcol[i]["FFeelID"] as DynamicObject)["FeelKindEntry_Id"]);//获取当前口味
                                if (i != e.Row && rowFeelKindEntryId == feelKindEntryId)
                                {
                                    this.Model.SetValue("FIsGroupDefault", false, i);
                                }
                            }
                        }
                    }
                    break;
                // Changing the group setting refreshes whether the combo tip labels are visible.
                case "FCOMBINEGROUPSET":
                    SetFoodCombineGroupControlVisible();
                    break;
                // Changing which groups are filled in changes the group count, so the header sum
                // and its limit are recalculated.
                case "FCOMBINEGROUPID":
                    //重新计算分组设置总数
                    SetFCombineGroupSum();
                    break;
                // A change of group food or choose type changes the number of choosable foods in
                // the current group row, so that number is recalculated.
                case "FGROUPFOOD":
                case "FCOMBINECHOOSE":
                    //重新计算可选套餐总数
                    SetFCombineChooseSum();
                    break;
            }
        }


        /// <summary>
        /// 计算可选食品数量
        /// </summary>
        private void SetFCombineChooseSum()
        {
            // Works on the current row of FCombineGroupEntity, not on a row passed in, so it
            // relies on the focus being on the group whose sub-rows changed.
            var rowIndex = this.Model.GetEntryCurrentRowIndex("FCombineGroupEntity");//这个单据体的当前行
            //判断当前分组类型不为全选就跳过
            var combineChoose = this.Model.GetValue("FCombineChoose", rowIndex) == null ? "1" : this.Model.GetValue("FCombineChoose", rowIndex).ToString();
            if (combineChoose == "1")
            {
                return;
            }
            
            var entity = this.View.BusinessInfo.GetEntryEntity("FCombineGroupSubEntity");
            var entities = this.Model.GetEntityDataObject(entity);
            //取不为空的行数
            var dyObjs = entities.Where(p => 0 != (Convert.ToInt32((p["FGroupFood_Id"] == null ? 0 : p["FGroupFood_Id"]))));
            int selectableFoodNum = dyObjs == null ? 0 : dyObjs.Count();
            //当前分组的可选食品数量
            int combineChooseQty = this.Model.GetValue("FCombineChooseQty", rowIndex) == null ? 0 : Convert.ToInt32(this.Model.GetValue("FCombineChooseQty", rowIndex));
            //单据体可选数量如果小于明细数量，则单据体中设置为明细数量
            this.Model.SetValue("FCombineChooseQty", selectableFoodNum > combineChooseQty ? combineChooseQty : selectableFoodNum, rowIndex);
            // The count of filled sub-rows becomes the row's FCombineChooseSum, which
            // BeforeUpdateValue later uses as the upper limit.
            this.Model.SetValue("FCombineChooseSum", selectableFoodNum, rowIndex);//设置当前行套餐数量
        }

        /// <summary>
        /// 计算最多可选货品分组数量
        /// </summary>
        private void SetFCombineGroupSum()
        {
            // The header-level counterpart of SetFCombineChooseSum: it counts group rows that have
            // a nonzero group id.
            var entity = this.View.BusinessInfo.GetEntryEntity("FCombineGroupEntity");
            var entities = this.Model.GetEntityDataObject(entity);
            var dyObjs = entities.Where(p => 0 != (Convert.ToInt32((p["CombineGroupId_Id"] == null ? 0 : p["CombineGroupId_Id"]))));
            int selectableGroupNum = dyObjs == null ? 0 : dyObjs.Count();//具体分组的个数
            //可选套餐和菜谱的总数量
            int combineGroupNum = this.Model.GetValue("FCombineGroupQty") == null ? 0 : Convert.ToInt32(this.Model.GetValue("FCombineGroupQty"));
            //单据体可选数量如果小于明细数量，则单据体中设置为明细数量
            this.Model.SetValue("FCombineGroupQty", selectableGroupNum > combineGroupNum ? combineGroupNum : selectableGroupNum);//设置最多可选数量
            // The group count becomes FCombineGroupSum, which BeforeUpdateValue uses as the limit
            // for FCombineGroupQty.
            this.Model.SetValue("FCombineGroupSum", selectableGroupNum);//设置当前行套餐数量
            //更新显示
            this.View.UpdateView("FCombineGroupSum");
            // Both header fields are refreshed explicitly so the view shows the recalculated
            // values.
            this.View.UpdateView("FCombineGroupQty");
        }

        //保存前触发
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Checks run in a fixed order. The minimum order quantity, the combo component status
            // and the kind allocation check return as soon as they fail. The later checks only set
            // e.Cancel, and the derived fields at the end are written even when the save is
            // cancelled.
            string sMsg = string.Empty;
            // A missing minimum order quantity, or one of zero or less, blocks the save at once.
            if (this.Model.GetValue("FLeastScheduled") == null|| Convert.ToDecimal(this.Model.GetValue("FLeastScheduled")) <= 0)
            {
                this.View.ShowErrMessage($"食品最低起订量必须大于0");
                e.Cancel = true;
                return;
            }
            #region 套餐食品判断
            // Runs only when combo rows exist. The IN list is built from every row's component id,
            // so an empty row adds a 0 to the list.
            var entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");//套餐食品
            var dcol = this.Model.GetEntityDataObject(entity);
            //套餐明细是否选择了禁用和未审核的食品
            if (dcol.Count > 0)
            {
                // Selects components that are forbidden ('B') or whose document status is anything
                // other than 'C'.
                string sql = $@"select  d.FNUMBER,l.FNAME, d.FFORBIDSTATUS, d.FDOCUMENTSTATUS 
from POS_FOODDEF d inner join POS_FOODDEF_L l on d.FOODID = l.FOODID where (d.FFORBIDSTATUS = 'B' OR d.FDOCUMENTSTATUS <> 'C') and d.FOODID in ({string.Join(",", dcol.Select(x => Convert.ToInt64(x["FFoGNo_Id"])))})";

                var datas = DBUtils.ExecuteDynamicObject(Context, sql);
                // Any row returned cancels the save. A line is added only for rows whose status is
                // not 'C', so a forbidden component that is already audited gets no line of its
                // own beyond the heading.
                if (datas.Count > 0)
                {
                    sMsg = "无法保存\n";
                    foreach (var item in datas)
                    {
                        if (item["FDOCUMENTSTATUS"].ToString() != "C")
                        {
                            sMsg += string.Format("套餐食品【{0}】【{1}】未审核完成\n", item["FNUMBER"], item["FNAME"]);
                        }
                    }
                    this.View.ShowWarnningMessage(sMsg);
                    e.Cancel = true;
                    return;
                }
            }
            #endregion

            // CheckPosFoodKind finds something only when the page was opened in VIEW status; in
            // any other status it returns false.
            if (CheckPosFoodKind(ref sMsg))
            {
                this.View.ShowErrMessage(sMsg);
                e.Cancel = true;
                return;
            }
            // sMsg is cleared because the check above may have written to it.
            sMsg = string.Empty;
            #region 校验
            //食品打印机中多个整机不可以相同
            var printItems = this.GetEntryItems("FEntityPrint");
            var groups = printItems.ToLookup(obj => obj["FPrintNo_Id"]);
            foreach (var group in groups)
            {
                var rows = group.ToList();//相同打印机的行
                if (rows.Count() > 1)
                {
                    var obj = rows.First()["FPrintNo"] as DynamicObject;
                    // Rows without a printer share one null key and form their own group. When
                    // such a group has two or more rows, an exception is thrown instead of a
                    // message being shown.
                    if (obj == null)
                    {
                        throw new Exception("印机明细存在空行！");
                    }
                    // The label is loaded from a resource with a fallback text and shows the
                    // printer number and name.
                    var rowNo = string.Format(ResManager.LoadKDString("印机：{0} {1}", "016103000000752", SubSystemType.MFG), obj["Number"], obj["Name"]);
                    if (this.IsNullMutex(group, new List<string>() { "FFloorNo" }, rowNo)) e.Cancel = true;
                }
            }

            // Read once and used twice: for the combo checks here and for clearing combo data
            // further down.
            var strFoodType = (this.View.Model.GetValue("FFoodType") == null) ? string.Empty : this.View.Model.GetValue("FFoodType").ToString();
            if (strFoodType == "3")
            {
                //检查套餐和套餐分组的数据
                sMsg = string.Empty;
                // The combo structure and allocation checks both run. Each one shows its own
                // error, so the user can see both messages.
                if (this.CheckCombineData(ref sMsg))
                {
                    this.View.ShowErrMessage(sMsg);
                    e.Cancel = true;
                }
                sMsg = string.Empty;
                if (this.CheckCombineAllocateData(ref sMsg))
                {
                    this.View.ShowErrMessage(sMsg);
                    e.Cancel = true;
                }
            }
            //工序序号必须连续递增
            sMsg = string.Empty;
            // Process sequence numbers on FEntityStation must form a run with no gaps once sorted.
            if (this.CheckSequenceIncrease(ref sMsg))
            {
                this.View.ShowErrMessage(sMsg);
                e.Cancel = true;
            }

            // The base handler runs before the clean-up below. That clean-up changes the model
            // whether or not e.Cancel was set.
            base.BeforeSave(e);
            //设置套餐和套餐组属性是否隐藏
            entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");//套餐食品
            // The collections are fetched again because the checks above may have read older
            // copies.
            dcol = this.Model.GetEntityDataObject(entity);
            //分组
            var groupEntity = this.Model.BillBusinessInfo.GetEntity("FCombineGroupEntity");
            var groupCol = this.Model.GetEntityDataObject(groupEntity);
            //分组明细
            var groupSubEntity = this.Model.BillBusinessInfo.GetEntity("FCombineGroupSubEntity");
            var groupSubCol = this.Model.GetEntityDataObject(groupSubEntity);
            // For any type other than "3" the three combo collections are emptied in memory; only
            // FoodCombineEntry is refreshed on screen here.
            if (strFoodType != "3")
            {
                dcol.Clear();
                //更新显示
                this.View.UpdateView("FoodCombineEntry");
                //套餐分组清除
                groupCol.Clear();
                groupSubCol.Clear();
            }
            else if (groupCol.Count() == 0)
            {
                // A type "3" food with no group rows needs at least one combo row, and its first
                // row must have a component.
                if (dcol.Count ==0 || Convert.ToInt64(dcol[0]["FFoGNo_Id"]) == 0)
                {
                    this.View.ShowErrMessage("单据体套餐明细或套餐分组明细必须录入！");
                    e.Cancel = true;
                }
            }
            #endregion


            //已点记录工序数量设置
            //叫号显示隐藏字段设置
            int rowCount = this.Model.GetEntryRowCount("FEntityStation");
            // FProcessNum stores the number of FEntityStation rows.
            this.Model.SetValue("FProcessNum", rowCount);
            var dyCol = this.Model.GetValue("FPosFoodGroup") as DynamicObjectCollection;

            string strVal = "";
            string strGroupText = "";
            DynamicObject kindCol = this.Model.GetValue("FKindNo") as DynamicObject; //食品类别
            // The hidden group path and the group text are written only when a kind is set; with
            // no kind, both fields keep their old values.
            if (kindCol != null)
            {
                string strKindVal = ((this.Model.GetValue("FKindNo") as DynamicObject)["Number"]).ToString();
                //Number
                if (dyCol.Count == 0)
                {
                    // With kind "01" and no groups, the hidden value is ".01". With groups
                    // numbered A and B it is ".01.A;.01.B;", and the text lists the group names,
                    // each followed by a ";".
                    strVal = "." + strKindVal;
                }
                else
                {
                    foreach (var item in dyCol)
                    {
                        DynamicObject dyFoodGroup = item["FPosFoodGroup"] as DynamicObject;
                        strVal += string.Format(".{0}.{1};", strKindVal, (dyFoodGroup["Number"]).ToString());
                        strGroupText += dyFoodGroup["Name"].ToString() + ";";
                    }
                }
                this.Model.SetValue("FPosGroupHideField", strVal);
                this.Model.SetValue("FPosGroupText", strGroupText);
            }
            #region 自助餐编码校验
            // Buffet rows are compared in pairs by base-data number, and every duplicate pair
            // shows its own error. Three rows with the same number therefore give three messages:
            // rows 0-1, 0-2 and 1-2.
            entity = this.Model.BusinessInfo.GetEntity("FBuffetEntity");//自助食品
            dcol = this.Model.GetEntityDataObject(entity);
            for (int i = 0; i < dcol.Count; i++)
            {
                DynamicObject foodId = dcol[i]["BuffetId"] as DynamicObject;
                if (foodId != null)
                {
                    string curFoodNumber = ((foodId)["Number"]).ToString();
                    for (int j = i + 1; j < dcol.Count; j++)
                    {
                        DynamicObject checkFoodId = dcol[j]["BuffetId"] as DynamicObject;
                        if (checkFoodId != null)
                        {
                            string checkFoodNumber = ((checkFoodId)["Number"]).ToString();
                            if (curFoodNumber == checkFoodNumber)
                            {
                                View.ShowErrMessage($"自助餐编码{curFoodNumber}不能重复!");
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
            #endregion

        }

        //数据填充完成事件 
        public override void AfterBindData(EventArgs e)
        {
            // The base binding runs first, so the model holds the loaded rows before any styles
            // are applied.
            base.AfterBindData(e);
            #region 套餐设置禁用
            var entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");
            var dcol = this.Model.GetEntityDataObject(entity);
            {
                // Each combo row's FSelectQty is enabled or locked through LockFieldService
                // according to that row's FisSelect flag, so only selected rows can take a
                // quantity.
                int RowCount = this.Model.GetEntryRowCount("FoodCombineEntry");
                for (int i = 0; i < RowCount; i++)
                {
                    bool isSelect = Convert.ToBoolean(dcol[i]["FisSelect"]);
                    this.View.StyleManager.SetEnabled("FSelectQty",
                        this.GetEntryItem("FoodCombineEntry", i), "LockFieldService", isSelect);
                }
            }
            #endregion

            #region 切换列表的情况
            // When the page sits inside a parent page, every child view is closed and the closing
            // is sent to the client before the list is embedded again. This way a list filtered
            // for the previously bound record does not stay open.
            if (this.View.OpenParameter.ParentPageId != null)
            {
                var childPageIds = this.View.GetChildenPageIds();
                foreach (var item in childPageIds)
                {
                    IDynamicFormView childForm = this.View.GetView(item);
                    if (childForm != null)
                    {
                        childForm.Close();
                        this.View.SendDynamicFormAction(childForm);
                    }
                }
                AddRules[FoodBomFormId].Invoke();
            }
            #endregion

            #region 查看状态下同步图片和套餐明细
            // In VIEW status the picture and the combo rows are brought in line with the database
            // for the bound Id.
            if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.VIEW)
            {
                //处理图片
                long Id = Convert.ToInt64(this.View.Model.DataObject["Id"]);
                UpdateAllocatePicture(Id);
                RebindFoodCombine(Id);
            }
            #endregion
            // Label visibility is set on every binding, so it matches the stored group setting.
            SetFoodCombineGroupControlVisible();
        }
        //设置套餐分组提示控件的可见性
        private void SetFoodCombineGroupControlVisible()
        {
            // FCombineGroupSet "1" hides both tip labels. Any other value, null included, shows
            // them.
            string isShowFoodCombineGroup = this.Model.GetValue("FCombineGroupSet") == null ? "" : this.Model.GetValue("FCombineGroupSet").ToString();
            if (isShowFoodCombineGroup == "1")
            {
                this.View.GetControl("FCombineTipLab").Visible = false;
                this.View.GetControl("FCombineGroupQtyLab").Visible = false;
            }
            else
            {
                this.View.GetControl("FCombineTipLab").Visible = true;
                this.View.GetControl("FCombineGroupQtyLab").Visible = true;
            }
        }
        /// <summary>
        /// 1.条形码自动生成。
        /// 条形码为食品编码，编码格式为6位纯数字，如果食品编码为数字则直接使用，如果不足6位则开头填充0。
        /// 2.条形码检测。
        /// 过滤已经使用的条形码。
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool SetBarCode(ref string msg)
        {
            // Returns true with msg set when the barcode is not acceptable, and false otherwise.
            // The query loads every food in the same use org that has a non-empty barcode, sorted
            // by barcode, and GenerateBarCode depends on that order.
            msg = "";
            long number = 0;
            //条形码
            Object barCode = this.Model.GetValue("FBardCode");
            string boolSql = $@"SELECT A.FOODID, L.FNAME, ISNULL(BARDCODE, '') BARDCODE FROM POS_FOODDEF A INNER JOIN POS_FOODDEF_L L ON A.FOODID = L.FOODID AND L.FLOCALEID = {this.Context.UserLocale.LCID} WHERE ISNULL(BARDCODE, '') <> '' AND FUSEORGID = '{Convert.ToInt64(this.View.Model.DataObject["UseOrgId_Id"])}' ORDER BY BARDCODE";
            var dyCol = DBUtils.ExecuteDynamicObject(this.Context, boolSql);
            //当前食品内码
            long foodId = Convert.ToInt64(this.View.Model.DataObject["Id"]);
            // An empty barcode is derived from the food number, but only when that number parses
            // as a long.
            if (barCode == null || string.IsNullOrWhiteSpace(barCode.ToString()))
            {
                if (this.View.Model.GetValue("FNumber") == null)
                {
                    return false;
                }
                string numberText = (this.View.Model.GetValue("FNumber")).ToString();
                // A number that is not numeric produces no barcode and no error.
                if (long.TryParse(numberText, out number))
                {
                    // Numbers shorter than six characters go to GenerateBarCode. If generation
                    // fails, msg keeps the reason, but the method returns false and FBardCode is
                    // left unset.
                    if (numberText.Length < 6)
                    {
                        barCode = GenerateBarCode(numberText, dyCol, ref msg);
                        if (msg != "")
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Numbers of six characters or more use their first six characters. For
                        // example, "12345678" gives "123456", and it is then checked against the
                        // barcodes of other foods.
                        barCode = numberText.Substring(0, 6);
                        if (dyCol != null && dyCol.Count > 0)
                        {
                            foreach (DynamicObject row in dyCol)
                            {
                                if (Convert.ToInt64(row["FOODID"]) != foodId && ((row["BARDCODE"]).ToString() == barCode.ToString()))
                                {
                                    msg = string.Format("食品【{0}】已使用条码【{1}】，请确保条形码的唯一性！", row["FNAME"], barCode);
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
                // Only a derived barcode that passed its checks is written back to the form.
                this.Model.SetValue("FBardCode", barCode);
                return false;
            }
            else
            {
                //根据食品ID，条码查询
                var ret = dyCol.FirstOrDefault(x => x["FOODID"].ToString() == foodId.ToString() && x["BARDCODE"].ToString() == barCode.ToString());
                if (ret != null)//存在，直接返回
                {
                    return false;
                }
                else
                {
                    // A new or changed barcode must be exactly six characters, all digits, and not
                    // used by another food in the same org.
                    if (barCode.ToString().Length != 6)
                    {
                        msg = "条形码需输入6位长度！";
                        return true;
                    }
                    if (!Regex.IsMatch(barCode.ToString(), @"^[0-9]{6}$"))
                    {
                        msg = "条形码仅允许输入数字！";
                        return true;
                    }
                    //检查
                    if (dyCol != null && dyCol.Count > 0)
                    {
                        foreach (DynamicObject row in dyCol)
                        {
                            if (Convert.ToInt64(row["FOODID"]) != foodId && ((row["BARDCODE"]).ToString() == barCode.ToString()))
                            {
                                msg = string.Format("食品【{0}】已使用条码【{1}】，请确保条形码的唯一性！", row["FNAME"], barCode);
                                return true;
                            }
                        }
                    }
                    //返回，检查通过
                    return false;
                }
            }
        }
        //根据食品编码生成条形码
        private string GenerateBarCode(string number, DynamicObjectCollection dyCol, ref string msg)
        {
            // dyCol must be sorted ascending by barcode, as SetBarCode's query returns it. The
            // method either picks a free code or shifts the number up by a power of ten until it
            // reaches a free slot.
            msg = "";
            string cusId = (this.View.Model.DataObject["Id"]).ToString();
            // A blank number takes the first gap after the sorted codes. With 000001, 000002 and
            // 000005, the loop stops at 2 because 5 - 2 > 1, and 000003 is returned. With no gaps,
            // the last code plus 1 is returned.
            if (string.IsNullOrWhiteSpace(number))
            {
                if (dyCol.Count <= 0)
                {
                    return "000001";
                }
                else
                {
                    int curId = 0;
                    for (int i = 0; i < dyCol.Count; i++)
                    {
                        curId = Convert.ToInt32(dyCol[i]["BARDCODE"]);
                        if (i == (dyCol.Count - 1) || (Convert.ToInt32(dyCol[i + 1]["BARDCODE"]) - curId) > 1)
                        {
                            break;
                        }
                    }
                    return CheckBarCode(curId + 1, ref msg);
                }
            }
            int intCusId = Convert.ToInt32(number);
            // With no codes in use, the number is simply padded: "123" becomes "000123".
            if (dyCol.Count <= 0)
            {
                return CheckBarCode(intCusId, ref msg);
            }
            // count is 10 to the power of the number's length. For "123", count is 1000 and the
            // first candidate is 1*1000+123 = 1123.
            int count = (int)(Math.Pow(10, number.Length));
            int prefix = 1;
            intCusId = prefix * count + intCusId;
            // If the first or last used code belongs to this food, the candidate is returned
            // without scanning.
            if (dyCol[0]["FOODID"].ToString() == cusId || (dyCol[dyCol.Count - 1]["FOODID"]).ToString() == cusId)
            {
                return CheckBarCode(intCusId, ref msg);
            }
            // A candidate below the lowest code or above the highest code cannot collide, so it is
            // returned at once.
            if (Convert.ToInt32(dyCol[0]["BARDCODE"]) > intCusId || intCusId > Convert.ToInt32(dyCol[dyCol.Count - 1]["BARDCODE"]))
            {
                return CheckBarCode(intCusId, ref msg);
            }
            for (int i = 0; i < dyCol.Count - 1; i++)
            {
                // On a collision, prefix goes up and the new product is added to the current
                // candidate. So 1123 becomes 2*1000+1123 = 3123, not 2123.
                if (intCusId == Convert.ToInt32(dyCol[i]["BARDCODE"]))
                {
                    prefix++;
                    intCusId = prefix * count + intCusId;
                }

                // The scan stops when the next row belongs to this food, or when the candidate
                // lies strictly between codes i and i+1.
                if ((dyCol[i + 1]["FOODID"]).ToString() == cusId || ((intCusId > Convert.ToInt32(dyCol[i]["BARDCODE"])) && Convert.ToInt32(dyCol[i + 1]["BARDCODE"]) > intCusId))
                {
                    break;
                }
            }
            return CheckBarCode(intCusId, ref msg);
        }
        //检查条形码是否合法
        private string CheckBarCode(int barCode, ref string msg)
        {
            // Values above 999999 fail with a message and an empty result. Other values are padded
            // with leading zeros to six digits, so 1123 becomes "001123".
            msg = "";
            long maxBarCode = 999999;
            if (barCode > maxBarCode)
            {
                msg = "条码超出最大值999999！";
                return "";
            }
            return barCode.ToString().PadLeft(6, '0');
        }
        private void UpdateAllocatePicture(long Id)
        {
            //检查当前页面的状态
            if (this.View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.VIEW)
            {
                // Runs only in VIEW status, and only when this record's Id differs from the value
                // in its "msterId" field, that is, for a record that is not its own master.
                long masterId = Convert.ToInt64(this.View.Model.DataObject["msterId"]);
                if (Id != masterId)
                {
                    //判断是否已经分配图片
                    string strSql = $"SELECT PICTURE FROM POS_FOODDEF A WHERE A.FOODID = {masterId}";
                    // ExecuteScalar is given null as its default. When the master's picture is
                    // null, nothing is copied.
                    byte[] picture = DBUtils.ExecuteScalar<byte[]>(Context, strSql, null);
                    if (picture == null)
                    {
                        return;
                    }

                    #region 从分配上去的单据还原，如果有设置图片非锁定的组织分配
                    strSql = $@"SELECT  COUNT(1)
FROM    T_ORG_BDCtrlPolicy TOB
        INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
        INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                 AND FKEY = 'FPicture'
                                                 AND FCONTROLTYPEID = 1
                                                 AND FLOCKED = 1
WHERE   TOBT.FTARGETORGID = {Convert.ToInt64(this.View.Model.DataObject["UseOrgId_Id"])}
        AND FBASEDATATYPEID = 'DE_TALNOVEL_Food'";
                    // The copy happens only if a control policy for the use org locks FPicture
                    // (FLOCKED = 1, FCONTROLTYPEID = 1) on this base-data type.
                    if (DBUtils.ExecuteScalar<int>(Context, strSql, 0) > 0)
                    {
                        // The picture is copied in the database with a subquery on the master row.
                        // The same bytes are then put into the model and the view so the screen
                        // matches the database without reloading.
                        strSql = $@"UPDATE POS_FOODDEF SET PICTURE = (SELECT PICTURE FROM POS_FOODDEF A WHERE A.FOODID = {masterId}) WHERE FOODID = {Id}";
                        DBUtils.Execute(Context, strSql);
                        this.View.Model.SetValue("FPicture", picture);
                        this.View.UpdateView("FPicture");
                    }
                    #endregion
                }
            }
        }
        /// <summary>
        /// 重新绑定套餐食品信息
        /// </summary>
        /// <param name="foodId"></param>
        private void RebindFoodCombine(long foodId)
        {
            //判断食品种类,只处理套餐食品数据
            var foodType = this.View.Model.GetValue("FFoodType").ToString();
            // Only type "3" is handled. The food type is read with ToString, so a null type throws
            // on the line above.
            if (foodType != "3")
            {
                return;
            }
            //从页面数据套餐食品数据
            var foodCombines = this.GetEntryItems("FoodCombineEntry");
            //判断数据库是否存在食品
            if (foodCombines.Count > 0)
            {
                // Reads the saved components of this combo that are audited ('C') and enabled
                // ('A').
                string strSql = $@"SELECT F.FOODID FROM POS_FOODCOMBINE FC
INNER JOIN POS_FOODDEF F ON FC.FOGNO = F.FOODID
WHERE F.FDOCUMENTSTATUS = 'C'
AND F.FFORBIDSTATUS = 'A'
AND FC.FOODID = {foodId}";
                DynamicObjectCollection dynamicCombines = DBUtils.ExecuteDynamicObject(Context, strSql);
                //数据库不存在时，清空FoodCombineEntry中的所有数据
                if (dynamicCombines.Count == 0)
                {
                    // When no valid components remain in the database, every combo row is deleted
                    // from the model.
                    this.Model.DeleteEntryData("FoodCombineEntry");
                    return;
                }
                //如果当前套餐食品数与页面套餐食品数量相同，则无需处理
                if (dynamicCombines.Count == foodCombines.Count)
                {
                    // When the counts are equal the rows are left as they are; which ids are in
                    // the rows is not compared.
                    return;
                }
                //同步对应的数据到页面
                for (int i = foodCombines.Count - 1; i >= 0; i--)
                {
                    // Rows are walked from the end, so DeleteEntryRow does not shift rows that
                    // have not been visited yet. A database row is removed once it is matched, so
                    // if one component appears twice on the form it needs two database rows to
                    // keep both.
                    string strFoodId = ((foodCombines[i]["FFoGNo_Id"])).ToString();
                    bool isDel = true;
                    for (int j = dynamicCombines.Count - 1; j >= 0; j--)
                    {
                        if (strFoodId == (dynamicCombines[j]["FOODID"]).ToString())
                        {
                            isDel = false;
                            dynamicCombines.RemoveAt(j);
                            break;
                        }
                    }
                    if (isDel)
                    {
                        this.Model.DeleteEntryRow("FoodCombineEntry", i);
                    }
                }
                // One refresh after all deletions shows the synced rows.
                this.View.UpdateView("FoodCombineEntry");
            }
        }

        
        //所有工具栏点击事件,执行方法，执行之后刷新界面
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs first, then the checks below may cancel the operation.
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                //检查食品类别是否已审核
                case "tbSplitApprove":
                    // The kind id and the use org id are converted to int. GetIsAudit returns true
                    // when that kind is not yet audited in that org, and in that case the approval
                    // is cancelled with a message.
                    var kindno = (this.View.Model.DataObject["FKindNo_Id"]).ToString();
                    var orgno = this.Model.GetValue("FUseOrgId", 0) as DynamicObject; //获取主单上的组织编号
                    var ruseorgid = Convert.ToInt32(orgno["Id"]);

                    var kindnoid = Convert.ToInt32(kindno); //转成整型

                    var isKindUnaudited = GetIsAudit(ruseorgid, kindnoid); //判断类别是否未审核

                    if (isKindUnaudited) //如果类别未审核则中断操作并提示
                    {
                        //中断操作
                        e.Cancel = true;
                        this.View.ShowErrMessage(Kingdee.BOS.Resource.ResManager.LoadKDString("对应的食品类别未审核，请审核后再添加食品！", "016061000000929", Kingdee.BOS.Resource.SubSystemType.MFG));
                    }
                    break;
                // Forbidding a type "1" food is blocked while any enabled ('A') combo still lists
                // it as a component. The warning names each such combo.
                case "tbForbid":
                    //禁用
                    if ((this.View.Model.DataObject["FFoodType"]).ToString() == "1")
                    {
                        string sql = @"select d.FNUMBER, defl.FNAME from POS_FOODDEF def 
inner join POS_FoodCombine fc on def.FOODID = fc.FOGNO 
inner join POS_FOODDEF d on fc.FOODID = d.foodid
inner join POS_FOODDEF_L defl on d.FOODID = defl.FOODID
where d.FFORBIDSTATUS = 'A' and def.FOODID=" + Convert.ToInt64(this.View.Model.DataObject["Id"]).ToString();
                        DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(Context, sql);
                        if (dyCol != null && dyCol.Count > 0)
                        {
                            string sMsg = string.Format("当前食品【{0}】【{1}】被\n", this.View.Model.DataObject["Number"], this.View.Model.DataObject["Name"]);
                            foreach (DynamicObject row in dyCol)
                            {
                                sMsg += string.Format("套餐食品【{0}】【{1}】\n", row["FNUMBER"], row["FNAME"]);
                            }
                            this.View.ShowWarnningMessage(sMsg);
                            e.Cancel = true;
                        }
                    }
                    break;
                // Enabling a type "3" combo is blocked while any of its components is forbidden
                // ('B'). The warning names each such component.
                case "tbEnable":
                    //启用
                    if ((this.View.Model.DataObject["FFoodType"]).ToString() == "3")
                    {
                        string sql = @"select d.FNUMBER, defl.FNAME from POS_FOODDEF def 
inner join POS_FoodCombine fc on def.FOODID = fc.FOODID 
inner join POS_FOODDEF d on fc.FOGNO = d.foodid
inner join POS_FOODDEF_L defl on d.FOODID = defl.foodid
where d.FFORBIDSTATUS='B'
and def.FOODID=" + Convert.ToInt64(this.View.Model.DataObject["Id"]).ToString();
                        DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(Context, sql);
                        if (dyCol != null && dyCol.Count > 0)
                        {
                            string sMsg = string.Format("当前食品套餐【{0}】【{1}】中\n", this.View.Model.DataObject["Number"], this.View.Model.DataObject["Name"]);
                            foreach (DynamicObject row in dyCol)
                            {
                                sMsg += string.Format("食品【{0}】【{1}】\n", row["FNUMBER"], row["FNAME"]);
                            }
                            this.View.ShowWarnningMessage(sMsg);
                            e.Cancel = true;
                        }
                    }
                    break;
            }
        }

        //所有分录工具栏点击事件,执行方法，执行之后刷新界面
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            // The base handler runs first. Keys are upper-cased, so the case labels are written in
            // capitals.
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDELENTRYROW":
                    // After a combo row is deleted, group 0 may have lost its default, so one is
                    // assigned again.
                    ResetZeroGroupDefaultFood();
                    break;
                case "TBDELGROUP":
                    //重新计算分组设置总数
                    SetFCombineGroupSum();
                    break;
                case "TBDELGROUPFOOD":
                    //重新计算可选套餐总数
                    SetFCombineChooseSum();
                    break;
            }
        }

        /// <summary>
        /// 重置互斥组为零的默认货品
        /// </summary>
        private void ResetZeroGroupDefaultFood()
        {
            // row keeps the index of the first row in group 0. bHasDefault stays true only if no
            // group-0 row is marked as default. The loop stops at the first group-0 default it
            // finds.
            var entity = this.View.BusinessInfo.GetEntryEntity("FoodCombineEntry");//获取套餐明细体的数据
            var dcol = this.Model.GetEntityDataObject(entity);
            if (dcol.Count <= 0) { return; }
            bool bHasDefault = true;
            int row = -1;
            int tndex = 0;
            //判断是否有互斥组为零的默认食品
            foreach (var item in dcol)
            {
                if (Convert.ToInt32(item["FMutexGroup"]) == 0)
                {
                    if (row < 0)
                    {
                        row = tndex;
                    }
                    if (Convert.ToBoolean(item["FIsDefaultFood"]))
                    {
                        bHasDefault = false;
                        break;
                    }
                }
                tndex++;
            }
            //如果不含默认货品则设置第一行为认单
            if (bHasDefault && row >= 0)
            {
                // With groups 2, 0, 0 and no defaults, row 1 becomes the default. When group 0 has
                // no rows, nothing changes.
                this.Model.SetValue("FIsDefaultFood", true, row);//设置第一行为默认食品
            }
        }

        /// <summary>
        /// pk is the edited row. selectQty starts as the new value, which matters only for
        /// SELECTQTY. The target group is the new value for MUTEXGROUP and the row's stored group
        /// for the other keys.
        /// </summary>
        private void setMutexData(DataChangedEventArgs e, string sKey)
        {
            var entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");//获取套餐明细体的数据
            var dcol = this.Model.GetEntityDataObject(entity);

            int RowCount = this.Model.GetEntryRowCount("FoodCombineEntry");
            int pk = e.Row;
            long mutexGroup;
            long selectQty = Convert.ToInt64(e.NewValue);
            if (sKey == "MUTEXGROUP")
            {
                mutexGroup = Convert.ToInt64(e.NewValue);
            }
            else
            {
                mutexGroup = Convert.ToInt64(dcol[pk]["FMutexGroup"]);
            }
            //当输入框选中时，数量必填
            bool isSelect = Convert.ToBoolean(dcol[pk]["FisSelect"]);
            for (int i = 0; i < RowCount; i++)
            {
                // On every pass, the lock state of FSelectQty is set for the edited row only,
                // based on that row's select flag.
                bool isEditedRowSelected = Convert.ToBoolean(dcol[pk]["FisSelect"]);
                this.View.StyleManager.SetEnabled("FSelectQty",
                    this.GetEntryItem("FoodCombineEntry", e.Row), "LockFieldService", isEditedRowSelected);
                if (i != pk)
                {
                    long rowMutexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                    if (mutexGroup == rowMutexGroup)
                    {
                        // For MUTEXGROUP, the first other row in the target group gives its
                        // quantity and select flag to the edited row, and the method stops. A
                        // group with no other rows leaves the edited row as it is.
                        if (sKey == "MUTEXGROUP")
                        {
                            selectQty = Convert.ToInt64(dcol[i]["FSelectQty"]);
                            this.Model.SetValue("FSelectQty", selectQty, pk);
                            this.Model.SetValue("FisSelect", Convert.ToBoolean(dcol[i]["FisSelect"]), pk);
                            return;
                        }
                        else if (sKey == "SELECTQTY")
                        {
                            var sameRowMutexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                            // For SELECTQTY, every other row in the group gets the edited row's
                            // new quantity.
                            this.Model.SetValue("FSelectQty", selectQty, i);
                        }
                        else
                        {
                            // For ISSELECT, every other row in the group gets the edited row's
                            // select flag.
                            this.Model.SetValue("FisSelect", isSelect, i);
                        }
                    }
                }
            }
        }

        //验证默认数量是否合法
        public bool CheckDefaultNum(BeforeUpdateValueEventArgs e, ref string sMsg)
        {
            // Runs before the new default flag is committed, so the edited row is not yet counted
            // as a default. A true return cancels the update.
            bool bStart = false;
            var entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");//获取套餐明细体的数据
            var dcol = this.Model.GetEntityDataObject(entity);
            //获取当前明细行对象
            int RowCount = this.Model.GetEntryRowCount("FoodCombineEntry");
            int rowIndex = e.Row;
            bool isSelect = Convert.ToBoolean(dcol[rowIndex]["FisSelect"]);
            int ss = 0;
            int isSelectRow = 0;
            // For a selected row, the defaults already set in its group are compared with its
            // quantity. With quantity 2 and two defaults already set, a third default is rejected.
            if (isSelect)
            {
                //当前选择的选择数量
                long selectQty = Convert.ToInt64(dcol[rowIndex]["FSelectQty"]);
                //判断是否有相同互斥组且与之都为默认数量大于且片多余了选择数量
                long mutexGroup = Convert.ToInt64(dcol[rowIndex]["FMutexGroup"]);
                for (int i = 0; i < RowCount; i++)
                {
                    long rowMutexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                    if (mutexGroup == rowMutexGroup)//判断是否勾选任选 
                    {
                        bool rowIsDefault = Convert.ToBoolean(dcol[i]["FIsDefaultFood"]);
                        if (rowIsDefault)
                        {
                            ss += 1;
                        }
                    }
                }
                if (ss >= selectQty)
                {
                    bStart = true;
                    sMsg = "同一互斥组的默认食品数量必须小于等于互斥组数量！";
                }
            }
            else
            {
                //判断是否有相同互斥组且与之都为默认数量大于且片多余了选择数量
                long mutexGroup = Convert.ToInt64(dcol[rowIndex]["FMutexGroup"]);
                // Rows that are not selected allow a single default per group. When no row in the
                // group is selected and at least one default already exists, a new default is
                // rejected. Group 0 is counted like any other group here.
                for (int i = 0; i < RowCount; i++)
                {
                    long rowMutexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                    if (mutexGroup == rowMutexGroup)
                    {
                        bool rowIsSelect = Convert.ToBoolean(dcol[i]["FisSelect"]);
                        if (rowIsSelect)
                        {
                            isSelectRow += 1;
                        }
                        bool rowIsDefault = Convert.ToBoolean(dcol[i]["FIsDefaultFood"]);
                        if (rowIsDefault)
                        {
                            ss += 1;
                        }
                    }
                }
                // isSelectRow includes the edited row, which is not selected in this branch.
                if (isSelectRow == 0 && ss >= 1)
                {
                    bStart = true;
                    sMsg = "同一互斥组的默认食品数量只能选一个！";
                }
            }
            return bStart;
        }

        /// <summary>
        /// Collects the distinct mutual-exclusion groups in the order they first appear, then
        /// checks each group on its own and adds every problem to sMsg on a new line. It returns
        /// true if any group breaks a rule.
        /// </summary>
        public bool CheckCombineData(ref string sMsg)
        {
            //检查套餐类型是否合理
            bool bCancel = false;
            var entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");//获取套餐明细体的数据
            var dcol = this.Model.GetEntityDataObject(entity);
            int RowCount = this.Model.GetEntryRowCount("FoodCombineEntry");

            //取互斥组数量
            List<long> mutexGroups = new List<long>();
            for (int i = 0; i < RowCount; i++)
            {
                long mutexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                if (mutexGroups.IndexOf(mutexGroup) < 0)
                {
                    mutexGroups.Add(mutexGroup);
                }
            }
            // 判断每一组互斥数量的合理性
            int totalIS = 0;//当前行中，有多少行的互斥组相同但是是否选择行
            int totalDefaultIS = 0;
            for (int k = 0; k < mutexGroups.Count; k++)
            {
                // Both counters are reset for each group. totalIS counts selected rows and
                // totalDefaultIS counts default rows in that group.
                totalIS = 0;
                totalDefaultIS = 0;
                for (int i = 0; i < RowCount; i++)
                {
                    long currLatumexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                    if (mutexGroups[k] == currLatumexGroup)
                    {
                        bool isSelect = Convert.ToBoolean(dcol[i]["FisSelect"]);
                        if (isSelect)
                        {
                            totalIS += 1;
                        }
                        bool isDefaultFood = Convert.ToBoolean(dcol[i]["FIsDefaultFood"]);
                        if (isDefaultFood)
                        {
                            totalDefaultIS += 1;
                        }
                    }
                }
                for (int i = 0; i < RowCount; i++)
                {
                    long currLatumexGroup = Convert.ToInt64(dcol[i]["FMutexGroup"]);
                    // Group 0 is left out of the quantity rules, and rows that are not selected in
                    // other groups are skipped.
                    if (mutexGroups[k] == currLatumexGroup && mutexGroups[k] != 0)
                    {
                        if (!Convert.ToBoolean(dcol[i]["FisSelect"]))
                        {
                            continue;
                        }
                        long selectQty = Convert.ToInt64(dcol[i]["FSelectQty"]);
                        // A selected row needs a positive quantity.
                        if (selectQty <= 0)
                        {
                            bCancel = true;
                            if (sMsg == string.Empty)
                            {
                                sMsg = string.Format("互斥组【{0}】食品【{1}】的互斥组数量为【{2}】", mutexGroups[k], GetFoodName((Convert.ToInt64(dcol[i]["FFoGNo_id"])).ToString()), selectQty);
                            }
                            else
                            {
                                sMsg = sMsg + Environment.NewLine + string.Format("互斥组【{0}】食品【{1}】的互斥组数量为【{2}】", mutexGroups[k], GetFoodName((Convert.ToInt64(dcol[i]["FFoGNo_id"])).ToString()), selectQty);
                            }
                        }
                        else if (selectQty > totalIS)
                        {
                            bCancel = true;
                            if (sMsg == string.Empty)
                            {
                                sMsg = string.Format("互斥组【{0}】食品【{1}】的互斥组数量【{2}】大于互斥组任选食品勾选的个数【{3}】", mutexGroups[k], GetFoodName((Convert.ToInt64(dcol[i]["FFoGNo_id"])).ToString()), selectQty, totalIS);
                            }
                            else
                            {
                                sMsg = sMsg + Environment.NewLine + string.Format("互斥组【{0}】食品【{1}】的互斥组数量【{2}】大于互斥组任选食品勾选的个数【{3}】", mutexGroups[k], GetFoodName((Convert.ToInt64(dcol[i]["FFoGNo_id"])).ToString()), selectQty, totalIS);
                            }
                        }
                    }
                }

                // Every nonzero group needs a default. More than one default is an error only when
                // no row in the group is selected.
                if (mutexGroups[k] != 0)
                {
                    if (totalDefaultIS == 0)
                    {
                        bCancel = true;
                        if (sMsg == string.Empty)
                        {
                            sMsg = string.Format("互斥组【{0}】没有默认食品", mutexGroups[k]);
                        }
                        else
                        {
                            sMsg = string.Format(sMsg + Environment.NewLine + "互斥组【{0}】没有默认食品", mutexGroups[k]);
                        }
                    }
                    else if (totalDefaultIS > 1 && totalIS == 0)
                    {
                        bCancel = true;
                        if (sMsg == string.Empty)
                        {
                            sMsg = string.Format("互斥组【{0}】默认食品有且只能有一个", mutexGroups[k]);
                        }
                        else
                        {
                            sMsg = string.Format(sMsg + Environment.NewLine + "互斥组【{0}】默认食品有且只能有一个", mutexGroups[k]);
                        }
                    }
                }
            }
            return bCancel;
        }

        //判断套餐明细是否存在于子组织中，存在则报错
        public bool CheckCombineAllocateData(ref string sMsg)
        {
            // Returns true with one line per conflict when allocating this combo would create a
            // duplicate component in an organization it has already been allocated to.
            var entity = this.Model.BillBusinessInfo.GetEntity("FoodCombineEntry");//获取套餐明细体的数据
            var dcol = this.Model.GetEntityDataObject(entity);
            if (dcol.Count() == 0)
            {
                return false;
            }

            long pk = Convert.ToInt64(this.View.Model.DataObject["Id"]);
            var componentIds = dcol.Select(x => Convert.ToInt64(x["FFoGNo_Id"])).ToList();
            // The query runs only when POS_FoodCombine has an FMasterId column. With no column, or
            // with no saved combo rows for this food (for example a food that has never been
            // saved), the check passes.
            string strSql = $@"/*dialect*/ if exists(select 1 from SysColumns where name='FMasterId' and ID=Object_ID('POS_FoodCombine'))
                BEGIN SELECT FEntryId,FOGNO FROM POS_FoodCombine WHERE FOODID = {pk} END;";//兼容目标环境表结构未同步的情况
            var savedComponents = DBUtils.ExecuteDynamicObject(Context, strSql);
            if (savedComponents.Count() == 0)
            {
                return false;
            }
            var listOldFEntryId = savedComponents.Select(s => Convert.ToInt64(s["FEntryId"])).ToList();
            // Components on form rows whose entry Id is not among the saved entry ids are the ones
            // added since the last save.
            var listViewFFOGNO = dcol.Where(x=> !listOldFEntryId.Contains(Convert.ToInt64(x["Id"]))).Select(s => Convert.ToInt64(s["FFOGNO_Id"])).ToList();


            // CTE A holds the target orgs whose control policy covers FFoGNo with control type 1.
            // The first query finds locked orgs that hold a food allocated from this record, in an
            // audited and enabled org, whose combo rows with FMasterId 0 contain any of the form's
            // components, matched by component master id.
            strSql = $@"/*dialect*/  WITH A AS(
              SELECT TOBT.FTARGETORGID,FLOCKED  from T_ORG_BDCtrlPolicy TOB
              INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
              INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = 'FFoGNo' AND FCONTROLTYPEID = 1 
              WHERE FBASEDATATYPEID = 'DE_TALNOVEL_Food')
            SELECT PFD.FUSEORGID,TOO_L.FNAME as ORGNAME,PFD.FOODID,PFD_L.FNAME as FOODNAME,FOGNO,PFDEX_L.FNAME as FOGNONAME,PFDEX.FMASTERID
             FROM POS_FoodCombine PFC 
             INNER JOIN POS_FoodDEF PFD ON PFC.FOODID = PFD.FOODID 
             INNER JOIN POS_FoodDEF PFDEX ON PFDEX.FOODID = PFC.FOGNO 
             INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FOODID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_Food' AND FSOURCEID = {pk}
             INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 1 
             LEFT JOIN POS_FoodDEF_L PFD_L ON PFD_L.FOODID = PFD.FOODID AND PFD_L.FLOCALEID = {Context.UserLocale.LCID.ToString()} 
             LEFT JOIN POS_FoodDEF_L PFDEX_L ON PFDEX_L.FOODID = PFDEX.FMASTERID AND PFDEX_L.FLOCALEID = {Context.UserLocale.LCID.ToString()} 
             INNER JOIN T_ORG_ORGANIZATIONS TOO ON PFD.FUSEORGID = TOO.FORGID and TOO.FDocumentStatus  = 'C'  AND  TOO.FForbidStatus  =  'A' 
             LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON PFD.FUSEORGID = TOO_L.FORGID AND TOO_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
             WHERE PFC.FMasterId = 0
              AND PFDEX.FMASTERID IN ({string.Join(",", componentIds)}) ";

            if (listViewFFOGNO.Count > 0)
            {
                // Newly added components are also checked in unlocked orgs (FLOCKED = 0), against
                // all combo rows there, and the results are merged with UNION.
                strSql += $@" UNION SELECT PFD.FUSEORGID,TOO_L.FNAME as ORGNAME,PFD.FOODID,PFD_L.FNAME as FOODNAME,FOGNO,PFDEX_L.FNAME as FOGNONAME,PFDEX.FMASTERID
             FROM POS_FoodCombine PFC 
             INNER JOIN POS_FoodDEF PFD ON PFC.FOODID = PFD.FOODID 
             INNER JOIN POS_FoodDEF PFDEX ON PFDEX.FOODID = PFC.FOGNO 
             INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FOODID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_Food' AND FSOURCEID = {pk}
             INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 0 
             LEFT JOIN POS_FoodDEF_L PFD_L ON PFD_L.FOODID = PFD.FOODID AND PFD_L.FLOCALEID = {Context.UserLocale.LCID.ToString()} 
             LEFT JOIN POS_FoodDEF_L PFDEX_L ON PFDEX_L.FOODID = PFDEX.FMASTERID AND PFDEX_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
             INNER JOIN T_ORG_ORGANIZATIONS TOO ON PFD.FUSEORGID = TOO.FORGID and TOO.FDocumentStatus  = 'C'  AND  TOO.FForbidStatus  =  'A' 
             LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON PFD.FUSEORGID = TOO_L.FORGID AND TOO_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
             WHERE PFDEX.FMASTERID IN ({string.Join(",", listViewFFOGNO)}) ";
            }
            var dataObjs = DBUtils.ExecuteDynamicObject(Context, strSql);
            if (dataObjs.Count() == 0)
            {
                return false;
            }
            foreach (var dataObj in dataObjs)
            {
                // Every line starts with a newline, so a non-empty message begins with a line
                // break.
                sMsg = sMsg + Environment.NewLine + string.Format("分配出错，组织【{0}】下食品【{1}】套餐明细中已存在食品【{2}】，明细食品不可重复!", dataObj["ORGNAME"], dataObj["FOODNAME"], dataObj["FOGNONAME"]);
            }
            return true;
        }

        private bool CheckPosFoodKind(ref string strMsg)
        {
            //食品类别禁用不可使用
            if (this.View.OpenParameter.Status == OperationStatus.VIEW)
            {
                long pk = Convert.ToInt64(this.View.Model.DataObject["Id"]);
                long foodKindId = Convert.ToInt64(this.View.Model.DataObject["FKindNo_Id"]);
                string strSql = $@"SELECT  ORGL.FNAME
FROM    T_ORG_BASEDATAALLOCATEENTRY TOBA
        INNER JOIN dbo.T_ORG_ORGANIZATIONS_L ORGL ON TOBA.FDESTORGID = ORGL.FORGID
        INNER JOIN ( SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
                     FROM   T_ORG_BDCtrlPolicy TOB
                            INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
                            INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                              AND FKEY = 'FKindNo'
                                                              AND FCONTROLTYPEID = 1
                                                              AND FLOCKED = 1
                     WHERE  FBASEDATATYPEID = 'DE_TALNOVEL_Food'
                   ) a ON a.FTARGETORGID = toba.FDESTORGID
WHERE   NOT EXISTS ( SELECT 1
                     FROM   POS_FOODKIND P
                     WHERE  P.FUSEORGID = TOBA.FDESTORGID
                            AND P.FDOCUMENTSTATUS = 'C'
                            AND P.FFORBIDSTATUS = 'A'
                            AND P.FMASTERID = {foodKindId} )
        AND FFORMID = 'DE_TALNOVEL_Food'
        AND TOBA.FSOURCEID = {pk}";
                // Only the first column, the org name, is read. Each name becomes one line of the
                // message.
                string[] orgs = DBUtils.ExecuteEnumerable(Context,strSql).Select(x =>x[0].ToString()).ToArray();
                if (orgs.Length > 0)
                {
                    foreach (string org in orgs)
                    {
                        strMsg += string.Format("食品类别未分配至组织【{0}】，或已分配的食品类别未审核或被禁用！{1}", org, Environment.NewLine);
                    }
                    return true;
                }
            }
            return false;
        }

        private string GetFoodName(string sFoodID)
        {
            string sMsg = string.Empty;
            // Takes the first name row returned for the food id, in any locale. When no row is
            // returned, datas[0] throws.
            string strSql = "SELECT FName FROM POS_FOODDEF_L where FoodID= " + sFoodID;
            DynamicObjectCollection datas = DBUtils.ExecuteDynamicObject(Context, strSql);
            sMsg = datas[0][0].ToString();
            return sMsg;
        }

        //删除时触发 -会检查是否选中行
        public override void BeforeDeleteRow(BeforeDeleteRowEventArgs e)
        {
            // When a taste row is deleted, the header default taste is cleared if it is that row's
            // taste, so the header does not point to a deleted row.
            if (e.EntityKey == "FEntityFeel")
            {
                object Obj = this.Model.GetValue("FDefFeelID");
                if (Obj != null)
                {
                    var entity = this.Model.BillBusinessInfo.GetEntity("FEntityFeel");//获取对象属性
                    var dcol = this.Model.GetEntityDataObject(entity, e.Row);
                    // currentObj is compared with Equals on the instance, so the deleted row must
                    // have a taste value.
                    object currentObj = dcol["FFeelID"];
                    bool result = currentObj.Equals(Obj as DynamicObject);
                    if (result)
                    {
                        this.Model.SetValue("FDefFeelID", null);
                        this.View.UpdateView("FDefFeelID");
                    }
                }
            }

            base.BeforeDeleteRow(e);
        }

        protected bool GetIsAudit(int useorgid, int kindno)
        {
            var isKindUnaudited = false;
            // Counts kinds with this fid in this org whose status is anything other than 'C'. The
            // result is true when that kind is not yet audited, which is why the caller treats
            // true as blocking.
            var str =
                string.Format(
                    " SELECT COUNT(FID) FROM POS_FOODKIND WHERE FDocumentStatus<>'C' AND FUSEORGID=" + useorgid +
                    " AND fid=" + kindno);

            var result =
                DBUtils.ExecuteDynamicObject(this.Context,
                    str);
            if (result.Count > 0)
            {
                int r = Convert.ToInt32(result[0][0]);
                if (r > 0)
                {
                    isKindUnaudited = true;
                }
            }

            return isKindUnaudited;
        }

        /// <summary>
        /// 检查工序序号是否连续递增
        /// </summary>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        private bool CheckSequenceIncrease(ref string sMsg)
        {
            bool bCancel = false;
            sMsg = "";
            var entity = this.Model.BillBusinessInfo.GetEntity("FEntityStation");
            var dcol = this.Model.GetEntityDataObject(entity);
            // An empty FEntityStation passes.
            if (dcol.Count == 0)
            {
                return bCancel;
            }
            List<int> sequences = new List<int>();
            foreach (var item in dcol)
            {
                sequences.Add(Convert.ToInt32(item["FSEQUENCENO"]));
            }
            // Numbers are sorted first, so row order does not matter. 1, 3, 2 passes. 1, 2, 4
            // reports the pair 2 and 4, and duplicates such as 1, 1, 2 report the pair 1 and 1.
            sequences.Sort();
            for (int i = 0; i < sequences.Count - 1; i++)
            {
                if (sequences[i + 1] != sequences[i] + 1)
                {
                    sMsg += string.Format("工序【{0}】和工序【{1}】不是递增关系\n", sequences[i], sequences[i + 1]);
                    bCancel = true;
                }
            }
            return bCancel;
        }
    }
}
