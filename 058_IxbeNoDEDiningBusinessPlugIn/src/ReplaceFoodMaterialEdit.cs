/*
 * Runs a dialog that swaps one material for another across the food cost card detail rows the
 * caller selected. On open, it takes the selected detail keys and the organization from the parent
 * view's session. Picking the old material fills the FEntity grid with the card rows that use it.
 * Picking the new material then copies the quantities and its BOM unit into those rows. On OK,
 * verification checks the cards for duplicates of the new material, then either updates the
 * current versions in place or, when save-as-new-version is ticked and a control policy exists for
 * the organization, creates new versions. The summary message is handed back to the parent window.
 * The old material must be chosen first, because oldMaterialId limits the new-material lookup.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using System.ComponentModel;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Cache;
using IxbeNo.DE.Dining.Business.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 批量修改食品成本卡物料动态表单插件
    /// </summary>
    [Description("批量修改食品成本卡物料动态表单插件")]
    public partial class ReplaceFoodMaterialEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 所选择的成本卡所使用的明细项次集合
        /// </summary>
        protected string[] BomChItems;
        /// <summary>
        /// 替换前物料
        /// </summary>
        protected long oldMaterialId = 0;
        /// <summary>
        /// 替换后物料
        /// </summary>
        protected long newMaterialId = 0;//替换后物料ID
        /// <summary>
        /// 组织ID
        /// </summary>
        protected long orgId = 0;

        /// <summary>
        /// Turns each result row into one message by filling the template's {0}, {1} and {2} with
        /// the trimmed values of the three column keys, then joins the messages with " \r\n ". For
        /// example, two rows give two messages on separate lines. An empty collection gives "", so
        /// callers that append the result to errorMsg add nothing.
        /// </summary>
        private static Func<DynamicObjectCollection, string, string[], string> tmpFunc = new Func<DynamicObjectCollection, string, string[], string>((dycol, str, pKeys) =>
        {
            if (dycol.Count == 0)
                return "";
            List<object> specialBomList = new List<object>();
            foreach (var item in dycol)
            {
                // Only pKeys[0] to pKeys[2] are read, so every template passed in must use exactly
                // those three placeholders.
                specialBomList.Add(string.Format(str, item[pKeys[0]].ToString().Trim(), item[pKeys[1]].ToString().Trim(), item[pKeys[2]].ToString().Trim()));
            }
            return string.Join(" \r\n ", specialBomList);
        });

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Without a parent view, nothing is read and BomChItems stays null. The material
            // filters and lookups below join BomChItems, so they depend on the parent having
            // stored it.
            if (this.View.ParentFormView != null)
            {
                object old;
                // The parent puts the selected detail keys under SelBomChItems. A value that is
                // not a string array becomes null through the as cast.
                if (this.View.ParentFormView.Session.TryGetValue("SelBomChItems", out old))
                {
                    if (old != null)
                    {
                        this.BomChItems = old as string[];
                    }
                }
                // Clears and removes the key in this dialog's own session; the parent session is
                // not touched here.
                this.View.Session["SelBomChItems"] = null;
                this.View.Session.Remove("SelBomChItems");
            }
            this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("食品成本卡物料替换设置", "016061000001058", SubSystemType.TALNOVEL, new object[0]), this.View.Context.UserLocale.LCID));
        }

        public override void AfterBindData(System.EventArgs e)
        {
            base.AfterBindData(e);
            object obj;
            // orgId is kept for the control-policy check in saveAsVersion and is also shown in
            // FOrgId. When the parent stored no OrgId, orgId stays 0.
            this.View.ParentFormView.Session.TryGetValue("OrgId", out obj);
            if (obj != null)
            {
                orgId = Convert.ToInt64(obj);
                this.View.Model.SetValue("FOrgId", orgId);
            }
            this.View.Session["OrgId"] = null;
            this.View.Session.Remove("OrgId");
        }

        /// <summary>
        /// F7选择时进行数据过滤
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // The old-material list is narrowed to materials found on the selected detail rows.
            // The new-material list requires an old material and excludes it.
            switch (e.FieldKey)
            {
                case "FOldMaterialID":
                    e.ListFilterParameter.Filter = SetDefaultMaterialFilter(e.ListFilterParameter.Filter);
                    break;
                case "FNewMaterialID":
                    if (oldMaterialId == 0)
                    {
                        this.View.ShowErrMessage("请先选择替换前物料！");
                        // The lookup is cancelled when no old material is set, because the
                        // exclusion filter below would be built from id 0.
                        e.Cancel = true;
                    }
                    // Assigns the list filter outright rather than appending to it, so the
                    // exclusion of the old material is the only condition applied here.
                    e.ListFilterParameter.Filter = $"fmaterialid <> {oldMaterialId} ";
                    break;
            }
        }

        /// <summary>
        /// 用编码设置单据体基础资料类型字段时触发的方法
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // Applies the same rules as BeforeF7Select when a material is typed by its number, so
            // both ways of entering a material are filtered alike.
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey)
            {
                case "FOldMaterialID":
                    e.Filter = SetDefaultMaterialFilter(e.Filter);
                    break;
                case "FNewMaterialID":
                    if (oldMaterialId == 0)
                    {
                        this.View.ShowErrMessage("请先选择替换前物料！");
                        e.Cancel = true;
                    }
                    e.Filter = $"fmaterialid <> {oldMaterialId}";
                    break;
            }
        }

        #region 数据更新事件
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FOldMaterialID":
                    // Changing the old material rebuilds the whole grid from the cost cards that
                    // use it.
                    bindOldMaterilaInfo();
                    break;
                case "FNewMaterialID":
                    // Changing the new material overwrites the new-unit and quantity columns on
                    // every grid row.
                    bindNewMaterilaInfo();
                    break;
                case "FDoSaveAsNewVersion":
                    // Only unticking the box shows the warning, because updating the current
                    // version in place affects cost accounting.
                    bool doSaveAsNewVersion = Convert.ToBoolean(e.NewValue);
                    if (!doSaveAsNewVersion)
                        showTip();
                    break;
            }
        }
        #endregion

        #region 按钮点击
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The key is compared in upper case, so button keys match whatever their casing.
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK": //确定替换操作
                    bool doSaveAsNewVersion = (Boolean)this.View.Model.GetValue("FdoSaveAsNewVersion");
                    // When verification fails it has already shown its message, and the dialog
                    // stays open for correction.
                    if (!verification(doSaveAsNewVersion)) return;
                    StringBuilder messageBuilder = new StringBuilder();
                    if (doSaveAsNewVersion) //另存为新版
                    {
                        saveAsVersion(ref messageBuilder);
                    }
                    else //更新当前版
                    {
                        updateOldVersion(ref messageBuilder);
                    }
                    // The builder is returned even when it is empty, for example after
                    // saveAsVersion stopped on the policy check, and the dialog then closes.
                    this.View.ReturnToParentWindow(messageBuilder);
                    this.View.Close();
                    break;
                case "FBTNCANCEL"://退出界面
                    this.View.Close();
                    break;
            }

        }
        #endregion

        #region 单据显示时进行数据加载处理相关代码

        /// <summary>
        /// 设置物料过滤
        /// </summary>
        /// <param name="filter"></param>
        private string SetDefaultMaterialFilter(string filter)
        {
            // Asks the service helper for the material ids used by the comma-joined detail keys
            // and turns them into an IN clause. For example, ids 101 and 205 give " fmaterialid in
            // (101,205)", which is joined to any existing filter with AND.
            DynamicObjectCollection materialIds = FoodCostCardServiceHelper.getMaterialidByKey(this.Context, String.Join(",", BomChItems));
            if (materialIds.Count() <= 0)
            {
                // With no materials, "fmaterialid = 0" is added so the list shows nothing instead
                // of every material.
                filter += filter.Length > 0 ? " AND fmaterialid = 0 " : "fmaterialid = 0 ";
            }
            else
            {
                StringBuilder materialBuilder = new StringBuilder();
                materialBuilder.Append(" fmaterialid in (");
                foreach (DynamicObject materialId in materialIds)
                {
                    materialBuilder.Append(materialId[0].ToString() + ",");
                }
                // Drops the trailing comma left by the loop before the list is closed.
                materialBuilder.Remove(materialBuilder.Length - 1, 1);
                materialBuilder.Append(")");
                filter += !ObjectUtils.IsNullOrEmpty(filter) ? " AND " + materialBuilder.ToString() : materialBuilder.ToString();
            }
            return filter;
        }
        /// <summary>
        /// 绑定替换前物料的相关信息
        /// </summary>
        private void bindOldMaterilaInfo()
        {
            DynamicObject oldMateria = (DynamicObject)this.View.Model.GetValue("FOldMaterialID");
            // The grid is cleared before the null check, so clearing the old material also empties
            // the grid.
            this.View.Model.DeleteEntryData("FEntity");
            if (oldMateria == null)
            {
                return;
            }
            // Stored for the new-material filters, which exclude this id.
            oldMaterialId = Convert.ToInt64(oldMateria["id"]);
            DynamicObjectCollection foodEntrys = FoodCostCardServiceHelper.getFoodCostCardByMaterial(this.Context, String.Join(",", BomChItems), oldMaterialId);
            // The grid was just emptied, so i always equals the index of the row CreateNewEntryRow
            // added.
            int i = 0;
            foreach (DynamicObject foodEntry in foodEntrys)
            {
                this.View.Model.CreateNewEntryRow("FEntity");
                this.View.Model.SetValue("FFoodId", Convert.ToInt64(foodEntry["FFoodId"]), i);
                this.View.Model.SetValue("FNumber", foodEntry["FNumber"].ToString(), i);
                this.View.Model.SetValue("FREPLACEGROUP", Convert.ToInt16(foodEntry["FREPLACEGROUP"]), i);
                this.View.Model.SetValue("FMaterialType", Convert.ToInt16(foodEntry["FMaterialType"]), i);
                this.View.Model.SetValue("FOldUnitID", Convert.ToInt64(foodEntry["FUNITID"]), i);
                this.View.Model.SetValue("FOldQty", Convert.ToDecimal(foodEntry["FQTY"]), i);
                this.View.Model.SetValue("FOldRATE", Convert.ToDecimal(foodEntry["FRATE"]), i);
                this.View.Model.SetValue("FOldNetQty", Convert.ToDecimal(foodEntry["FNETQTY"]), i);
                // FFidText keeps the cost card header FID and FMaterialFidText keeps the detail
                // entry id. verification and Allotevalid read the header FID back as FidText.
                this.View.Model.SetValue("FFidText", Convert.ToInt64(foodEntry["FID"]), i);
                this.View.Model.SetValue("FMaterialFidText", Convert.ToInt64(foodEntry["FEntryId"]), i);
                i += 1;
            }
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// 绑定替换后物料信息
        /// </summary>
        private void bindNewMaterilaInfo()
        {
            // Works on the rows that bindOldMaterilaInfo already built. It does nothing if there
            // are no rows or no new material.
            DynamicObjectCollection replaceEntity = this.View.Model.DataObject["ReplaceEntity"] as DynamicObjectCollection;
            DynamicObject newMaterial = (DynamicObject)this.View.Model.GetValue("FNewMaterialID");
            if (newMaterial == null || replaceEntity == null)
            {
                return;
            }
            newMaterialId = Convert.ToInt64(newMaterial["id"]);
            DynamicObjectCollection MaterialProduce = newMaterial["MaterialProduce"] as DynamicObjectCollection;
            // The unit is taken from the first MaterialProduce row of the new material, and that
            // one unit is written to every grid row.
            long BomUnitId_id = Convert.ToInt64(MaterialProduce[0]["BOMUnitId_id"]);
            int index;
            foreach (DynamicObject entry in replaceEntity)
            {
                // seq is 1-based and SetValue takes a 0-based row index, so seq 3 writes to row 2.
                index = Convert.ToInt16(entry["seq"]) - 1;
                this.View.Model.SetValue("FUnitID", BomUnitId_id, index);
                // The old quantity, rate and net quantity are copied unchanged as defaults for the
                // new material.
                this.View.Model.SetValue("FQty", Convert.ToDecimal(entry["OldQTY"]), index);
                this.View.Model.SetValue("FRATE", Convert.ToDecimal(entry["OldRATE"]), index);
                this.View.Model.SetValue("FNetQty", Convert.ToDecimal(entry["OldNETQTY"]), index);
            }
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// 更新旧版本成本卡与相关数据
        /// </summary>
        /// <param name="tipMessage"></param>
        private void updateOldVersion(ref StringBuilder tipMessage)
        {
            DynamicObjectCollection replaceEntity = this.View.Model.DataObject["ReplaceEntity"] as DynamicObjectCollection;
            if (replaceEntity == null)
            {
                return;
            }
            DynamicObject newMaterial = (DynamicObject)this.View.Model.GetValue("FNewMaterialID");
            // The service helper receives all grid rows together with the chosen new material
            // object.
            FoodCostCardServiceHelper.updateOldVersion(this.Context, replaceEntity, newMaterial);
            // Repeated version numbers are collapsed so each card is named once. For example, A,
            // A, B gives 【A】,【B】.
            List<string> numberList = replaceEntity.Select(s => s["Number"].ToString()).Distinct().ToList();
            tipMessage.Append($"版本号为【{string.Join("】,【", numberList)}】的成本卡替换物料完成！");
        }
        /// <summary>
        /// 更新成本卡较新版本
        /// </summary>
        /// <param name="tipMessage"></param>
        private void saveAsVersion(ref StringBuilder tipMessage)
        {
            DynamicObjectCollection replaceEntity = this.View.Model.DataObject["ReplaceEntity"] as DynamicObjectCollection;
            if (replaceEntity == null)
            {
                return;
            }

            // Checks for a control policy row of the food material list type created by orgId.
            // ExecuteScalar returns the given default 0 when no row comes back, which blocks
            // creating new versions.
            string sql = $"SELECT 1 FROM T_ORG_BDCtrlPolicy WHERE FBaseDataTypeId = 'DE_TALNOVEL_FoodMaterialList' AND FCREATEORGID = {orgId}";
            int policyFound = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, new SqlParam[0]);
            if (policyFound == 0)
            {
                this.View.ShowErrMessage("所选成本卡使用组织没有新增食品成本卡权限，请确认！", "", MessageBoxType.Notice);
                return;
            }
            // The replacement rows and the message builder are passed on, so new-version creation
            // writes its results into the same summary.
            saveAsNewVersion(this.Context, replaceEntity, ref tipMessage);
            return;
        }

        /// <summary>
        /// 数据核验
        /// </summary>
        /// <returns></returns>
        private bool verification(bool doSaveAsNewVersion)
        {
            DynamicObject oldMaterial = (DynamicObject)this.View.Model.GetValue("FOldMaterialID");
            DynamicObject newMaterial = (DynamicObject)this.View.Model.GetValue("FNewMaterialID");
            if (oldMaterial == null)
            {
                this.View.ShowErrMessage("请选择替换前物料！");
                return false;
            }
            if (newMaterial == null)
            {
                this.View.ShowErrMessage("请选择替换后物料！");
                return false;
            }
            DynamicObjectCollection materialEntry = this.View.Model.DataObject["ReplaceEntity"] as DynamicObjectCollection;
            // foldID holds the new material's Id. Both duplicate queries look for cards that
            // already contain it.
            long foldID = Convert.ToInt64(newMaterial["Id"]);
            bool hasStandard = false;
            bool hasNoStandard = false;
            StringBuilder createTableSqlForStandard = new StringBuilder();
            StringBuilder createTableSqlForNoStandard = new StringBuilder();
            // Builds one OR term per grid row, each ending in " or". A row with material type "1"
            // matches a card where the new material is a type-1 item or sits in the row's replace
            // group. Other rows match on the replace group only.
            foreach (DynamicObject entry in materialEntry)
            {
                string materialType = entry["FMaterialType"].ToString();
                string repalceGroup = entry["FREPLACEGROUP"].ToString();
                long oldFid = Convert.ToInt64(entry["FidText"]);
                if (materialType == "1")
                {
                    createTableSqlForStandard.AppendLine($" (TDM.fid = {oldFid} AND (FMATERIALType = 1 OR FREPLACEGROUP = {repalceGroup})) or");
                    hasStandard = true;
                }
                else
                {
                    createTableSqlForNoStandard.AppendLine($" (TDM.fid = {oldFid} AND FREPLACEGROUP = {repalceGroup}) or");
                    hasNoStandard = true;
                }
            }
            string errorMsg = string.Empty;
            string[] showArg = new string[] { "OrgName", "FNAME", "FNUMBER" };

            if (hasStandard)
            {
                // The template's other ORs are upper case, so LastIndexOf('o') finds the final
                // lowercase "or", and Remove strips it. For example, "(A) or\r\n(B) or\r\n"
                // becomes "(A) or\r\n(B) \r\n". Remove also changes the builder itself.
                string standardSql = $@"SELECT DISTINCT TOO_L.FNAME AS OrgName,PFD_L.FNAME,PFD.FNUMBER
                FROM t_TALNOVEL_MaterialList TDM
                INNER JOIN POS_FoodMaterialDef PFD ON TDM.Fid = PFD.Fid 
                INNER JOIN POS_FoodMaterialDef_L PFD_L ON TDM.Fid = PFD_L.Fid AND PFD_L.FLOCALEID = {this.Context.UserLocale.LCID.ToString()}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON TOO_L.FORGID = PFD.FUSEORGID AND TOO_L.FLOCALEID = {this.Context.UserLocale.LCID.ToString()}
                WHERE TDM.FMATERIALID = {foldID} AND ({createTableSqlForStandard.Remove(createTableSqlForStandard.ToString().LastIndexOf('o'), 2).ToString()})";
                // Each card found gives its organization name, food name and card number, which
                // tmpFunc turns into one line of the duplicate message.
                var standardDC = DBUtils.ExecuteDynamicObject(this.Context, standardSql);
                string tipStandard = "组织【{0}】下食品【{1}】编码为【{2}】的成本卡版本中，标准件或所属项次中已存在该替换后物料，物料编码不允许重复！";
                errorMsg += tmpFunc(standardDC, tipStandard, showArg);
                //未另存为新版本时，需生成预计分配提醒
                if (!doSaveAsNewVersion)
                    Allotevalid(materialEntry, ref errorMsg);
            }
            if (hasNoStandard)
            {
                string noStandardSql = $@"SELECT DISTINCT TOO_L.FNAME AS OrgName,PFD_L.FNAME,PFD.FNUMBER
                FROM t_TALNOVEL_MaterialList TDM
                INNER JOIN POS_FoodMaterialDef PFD ON TDM.Fid = PFD.Fid 
                INNER JOIN POS_FoodMaterialDef_L PFD_L ON TDM.Fid = PFD_L.Fid  AND PFD_L.FLOCALEID = {this.Context.UserLocale.LCID.ToString()}
                LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON TOO_L.FORGID = PFD.FUSEORGID  AND TOO_L.FLOCALEID = {this.Context.UserLocale.LCID.ToString()}
                WHERE TDM.FMATERIALID = {foldID} AND ({createTableSqlForNoStandard.Remove(createTableSqlForNoStandard.ToString().LastIndexOf('o'), 2).ToString()})";
                // Same lookup as the type-1 query, built from the replace-group terms of the other
                // rows.
                var noStandardSqlDC = DBUtils.ExecuteDynamicObject(this.Context, noStandardSql);
                string tipNoStandard = "组织【{0}】下食品【{1}】编号为【{2}】的成本卡版本中，所属项次中已存在该替换后物料，物料编码不允许重复！";
                errorMsg += tmpFunc(noStandardSqlDC, tipNoStandard, showArg);
            }
            // Any collected message from either query or from Allotevalid blocks the replacement
            // and lists every conflict at once.
            if (!ObjectUtils.IsNullOrEmpty(errorMsg))
            {
                this.View.ShowErrMessage(errorMsg);
                return false;
            }
            return true;
        }

        private void Allotevalid(DynamicObjectCollection dycol, ref string errorMsg)
        {
            // The distinct header FIDs of the grid rows become the FSOURCEID list of the
            // allocation query.
            List<long> listFid = dycol.Select(s => Convert.ToInt64(s["FidText"])).Distinct().ToList();

            // The dialect batch does its work only when t_TALNOVEL_MaterialList has an FMasterId
            // column. Otherwise it returns no rows and adds no message.
            var strSql = $@"/*dialect*/  
               if exists(select 1 from SysColumns where name='FMasterId' and ID=Object_ID('t_TALNOVEL_MaterialList'))
                BEGIN
                WITH A AS(
                 SELECT TOBT.FTARGETORGID,FLOCKED  from T_ORG_BDCtrlPolicy TOB
                  INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
                  INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = 'FMaterialid' AND FCONTROLTYPEID = 1 
                  WHERE FBASEDATATYPEID = 'DE_TALNOVEL_FoodMaterialList')
                SELECT PFD.FUSEORGID,TOO_L.FNAME as ORGNAME,PFD.FID,PFD_L.FNAME as FOODNAME,PFD.FNUMBER,PFC.FMATERIALID,TBM_L.FNAME as FMaterialNAME,TBM_L.FMATERIALID
                 FROM t_TALNOVEL_MaterialList PFC 
                 INNER JOIN POS_FoodMaterialDef PFD ON PFC.FID = PFD.FID 
                 INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = PFC.FMATERIALID 
                 INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_FoodMaterialList' AND FSOURCEID in ({string.Join(",", listFid)})
                 INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 1 
                 LEFT JOIN POS_FoodMaterialDef_L PFD_L ON PFD_L.FID = PFD.FID 
                 LEFT JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID 
                 INNER JOIN T_ORG_ORGANIZATIONS TOO ON PFD.FUSEORGID = TOO.FORGID and TOO.FDocumentStatus  = 'C'  AND  TOO.FForbidStatus  =  'A' 
                 LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON PFD.FUSEORGID = TOO_L.FORGID
                 WHERE PFC.FMasterId = 0 AND PFC.FMATERIALTYPE = 1 AND TBM.FMASTERID = ({newMaterialId})  END;";

            // CTE A gathers the target organizations in control policies of this form type whose
            // FMaterialid property has control type 1. The main query returns allocated copies of
            // the selected cards in those organizations whose entries are locked, and only where a
            // type-1 detail row with FMasterId 0 already uses the new material's master id.
            var allotDC = DBUtils.ExecuteDynamicObject(this.Context, strSql);
            string showStr = "预计分配出错，组织【{0}】下食品成本卡【{1}】明细中已存在标准件物料【{2}】，明细标准件物料不可重复!";
            var showArg = new string[] { "ORGNAME", "FNUMBER", "FMaterialNAME" };
            // Each returned row adds one line naming the organization, the card number and the
            // material.
            errorMsg += tmpFunc(allotDC, showStr, showArg);
        }

        /// <summary>
        /// 展示提示信息
        /// </summary>
        private void showTip()
        {
            // Raised from DataChanged whenever save-as-new-version is unticked.
            this.View.ShowNotificationMessage("特别提示 ：\r\n食品成本卡变动后会影响对应的成本核算，请在确定前进行成本核算或者另存新的成本卡版本！");
        }
        protected bool SaveOperation(List<DynamicObject> listObj, FormMetadata meta, ref StringBuilder tipMessage)
        {
            // Saves the objects with the form's business info. It returns true only when the
            // result asks to show messages and reports success. On failure, the collected messages
            // are appended after the failure text.
            bool isSuccess = false;
            OperateOption saveOption = OperateOption.Create();
            IOperationResult saveResult = BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, listObj.ToArray(), saveOption, "Save");
            // A null result counts as a failure with a generic message. A non-null result that
            // shows no messages returns false without adding text.
            if (saveResult == null)
            {
                tipMessage.AppendLine("未知原因导致新增成本卡保存失败！");
            }
            else if (saveResult.IsShowMessage)
            {
                StringBuilder messageBuilder = new StringBuilder();
                foreach (var operateResult in saveResult.OperateResult)
                {
                    messageBuilder.AppendLine(operateResult.Message);
                }
                if (saveResult.IsSuccess)
                {
                    isSuccess = true;
                }
                else
                {
                    tipMessage.AppendLine($"新增成本卡保存失败！{messageBuilder.ToString()}");
                }
            }
            return isSuccess;
        }

        protected bool SubmitOperation(object[] pkArray, FormMetadata meta, ref StringBuilder tipMessage)
        {
            bool isSuccess = false;
            OperateOption submitOption = OperateOption.Create();
            // Submits the given primary keys under the Submit operation and reports the result the
            // same way SaveOperation does.
            IOperationResult submitResult = BusinessDataServiceHelper.Submit(this.Context, meta.BusinessInfo, pkArray, "Submit", submitOption);
            if (submitResult == null)
            {
                tipMessage.AppendLine("未知原因导致新增成本卡提交失败！");
            }
            else if (submitResult.IsShowMessage)
            {
                StringBuilder messageBuilder = new StringBuilder();
                foreach (var operateResult in submitResult.OperateResult)
                {
                    messageBuilder.AppendLine(operateResult.Message);
                }
                if (submitResult.IsSuccess)
                {
                    isSuccess = true;
                }
                else
                {
                    tipMessage.AppendLine($"新增成本卡提交失败！{messageBuilder.ToString()}");
                }
            }
            return isSuccess;
        }

        private bool AuditOperation(object[] pkArray, FormMetadata meta, ref StringBuilder tipMessage)
        {
            bool isSuccess = false;
            OperateOption auditOption = OperateOption.Create();
            // Audits the given primary keys. Unlike save and submit, this also appends the success
            // messages, so the caller's summary shows the audit outcome.
            IOperationResult auditResult = BusinessDataServiceHelper.Audit(this.Context, meta.BusinessInfo, pkArray, auditOption);
            if (auditResult == null)
            {
                tipMessage.AppendLine("未知原因导致新增成本卡审核失败！");
            }
            else if (auditResult.IsShowMessage)
            {
                StringBuilder messageBuilder = new StringBuilder();
                foreach (var operateResult in auditResult.OperateResult)
                {
                    messageBuilder.AppendLine(operateResult.Message);
                }
                if (auditResult.IsSuccess)
                {
                    tipMessage.AppendLine(messageBuilder.ToString());
                    isSuccess = true;
                }
                else
                {
                    tipMessage.AppendLine($"新增成本卡审核失败！{messageBuilder.ToString()}");
                }
            }
            return isSuccess;
        }
        private void ModifyBill(IBillView billView, string pkValue)
        {
            // Switches an existing bill view to add-new mode with pkValue as its key and the
            // share-to-open-new-bill creation mode. It then reloads the view through its view
            // service so the new settings take effect.
            billView.OpenParameter.Status = OperationStatus.ADDNEW;
            billView.OpenParameter.CreateFrom = CreateFrom.ShareToOpenNewBill;
            billView.OpenParameter.PkValue = pkValue;
            billView.OpenParameter.DefaultBillTypeId = string.Empty;
            ((IDynamicFormViewService)billView).LoadData();
        }
        private IBillView CreateView(Context cxt, string TargetFormId)
        {
            // Loads the target form's metadata and creates the import bill view type by reflection
            // from its assembly-qualified name. It then initializes that view with a fresh open
            // parameter and the form's service provider.
            FormMetadata targetForm = (MetaDataServiceHelper.Load(cxt, TargetFormId, true) as FormMetadata);
            Form form = targetForm.BusinessInfo.GetForm();
            // Type.GetType returns null when the assembly cannot be resolved, and
            // Activator.CreateInstance then throws.
            Type type = System.Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService iDynamicFormViewService = (IDynamicFormViewService)Activator.CreateInstance(type);
            BillOpenParameter billOpenParameter = CreateOpenParameter(cxt, targetForm);
            IResourceServiceProvider formServiceProvider = form.GetFormServiceProvider(false);
            iDynamicFormViewService.Initialize(billOpenParameter, formServiceProvider);
            return iDynamicFormViewService as IBillView;
        }
        private BillOpenParameter CreateOpenParameter(Context cxt, FormMetadata meta)
        {
            Form form = meta.BusinessInfo.GetForm();
            // Each call gets a new GUID page id, add-new status, no primary key, empty bill type
            // and business flow, and a flag that skips the confirm dialog when the organization
            // changes.
            BillOpenParameter billOpenParameter = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            billOpenParameter.Context = cxt;
            billOpenParameter.ServiceName = form.FormServiceName;
            billOpenParameter.PageId = System.Guid.NewGuid().ToString();
            billOpenParameter.FormMetaData = meta;
            billOpenParameter.Status = OperationStatus.ADDNEW;
            billOpenParameter.PkValue = null;
            billOpenParameter.CreateFrom = CreateFrom.ShareToOpenNewBill;
            billOpenParameter.DefaultBillTypeId = "";
            billOpenParameter.DefaultBusinessFlowId = "";
            billOpenParameter.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            // The form's own plug-ins are created, stored on the parameter under
            // FormConst.PlugIns, and given PreOpenForm with the shared args before the parameter
            // is returned. This lets them adjust it as they would for an interactively opened
            // form.
            List<AbstractDynamicFormPlugIn> filterPlugIns = form.CreateFormPlugIns();
            billOpenParameter.SetCustomParameter(FormConst.PlugIns, filterPlugIns);
            PreOpenFormEventArgs e = new PreOpenFormEventArgs(cxt, billOpenParameter);
            foreach (AbstractDynamicFormPlugIn current in filterPlugIns)
            {
                current.PreOpenForm(e);
            }
            return billOpenParameter;
        }
        #endregion
    }
}
