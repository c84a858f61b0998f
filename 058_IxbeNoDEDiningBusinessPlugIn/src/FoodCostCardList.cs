/*
 * A list plug-in for food cost cards that adds toolbar actions on top of the standard list.
 * Material replacement and batch alteration first check the selection and permissions, then open
 * another form and pass it the selected keys. Setting the default version loads the selected
 * cards, runs several checks in order and then hands the rows to a service helper. The batch
 * meal-value action recalculates quantities, prices, cost and profit rate for every card of the
 * current organization. It writes those changes back with direct SQL, then refreshes the view.
 */
namespace IxbeNo.DE.Dining.Business.PlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Core.Bill;
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.DynamicForm.PlugIn;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.List.PlugIn;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Permission;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.Util;
    using IxbeNo.DE.Common;
    using IxbeNo.DE.TALNOVEL.ServiceHelper;
    using IxbeNo.DE.GM.ServiceHelper;

    public class FoodCostCardList : AbstractListPlugIn
    {
        /// <summary>
        /// Builds one message line per row, filling the format's {0} and {1} with the "Name" of the
        /// reference objects under the first two keys, and {2} with the plain value under the third
        /// key. Lines are joined with " \r\n ". An empty sequence gives an empty string, so callers
        /// can append the result without a check.
        /// </summary>
        private static Func<IEnumerable<DynamicObject>, string, string[], string> tmpFunc = delegate (IEnumerable<DynamicObject> dycol, string str, string[] pKeys) {
            if (dycol.Count<DynamicObject>() == 0)
            {
                return "";
            }
            List<object> messages = new List<object>();
            foreach (DynamicObject row in dycol)
            {
                messages.Add(string.Format(str, (row[pKeys[0]] as DynamicObject)["Name"].ToString().Trim(), (row[pKeys[1]] as DynamicObject)["Name"].ToString().Trim(), row[pKeys[2]].ToString().Trim()));
            }
            return string.Join<object>(" \r\n ", messages);
        };

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // When the list is embedded under the "DE_TALNOVEL_Food" parent form, only default-version
            // cards are listed.
            if (this.View.ParentFormView != null && this.View.ParentFormView.UserParameterKey.Equals("DE_TALNOVEL_Food"))
            {
                base.ListView.OpenParameter.FilterParameter.AppendQueryFilter("FIsDefault = '1'");
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Handled keys run their action first. The base handler is still called afterwards for
            // every key, including these ones and any cancelled by SetDefault.
            string barItemKey;
            if ((barItemKey = e.BarItemKey) != null)
            {
                switch (barItemKey)
                {
                    case "tbReplaceMaterial":
                        this.ReplaceMaterial();
                        break;
                    case "tbSplitSetDefault":
                        this.SetDefault(e);
                        break;
                    case "tbSplitAlter":
                        this.AlterFoodCostCard();
                        break;
                    case "tbBatchUpdateMealValue":
                        // The notice is shown after the batch finishes, even when no cards were
                        // found and nothing was written.
                        this.BatchCalcMealValue(base.Context);
                        this.View.ShowMessage("批量更新团餐值完毕！", MessageBoxType.Notice);
                        break;
                }
            }
            base.BarItemClick(e);
        }

        private List<DynamicObject> selBomRows { get; set; }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Uses the same parent key as OnInitialize, but compared without regard to case. When
            // embedded there, the splitter's first panel is hidden, and only when the layout
            // actually contains that splitter.
            if (this.View.ParentFormView != null)
            {
                string name = "FListSpliter";
                Appearance appearance = this.View.LayoutInfo.GetAppearance(name);
                if ((appearance != null) && StringUtils.EqualsIgnoreCase(this.View.ParentFormView.UserParameterKey, "DE_TALNOVEL_Food"))
                {
                    this.View.GetControl<SplitContainer>(name).HideFirstPanel(true);
                }
            }
            // The batch-update button is shown only when the group-meal system parameter for the
            // current organization converts to true. The parameter is read again on each bind.
            this.View.GetMainBarItem("TBBATCHUPDATEMEALVALUE").Visible = Convert.ToBoolean(Kingdee.BOS.ServiceHelper.SystemParameterServiceHelper.GetParamter(base.Context, base.Context.CurrentOrganizationInfo.ID, 0L, "JALMEREN_GroupMealSystemParameter", "FIsShowbatchUpdateGroupMealValue", 0L));
        }

        private void ReplaceMaterial()
        {
            // Runs only after ifCanReplaceMaterial passes. The selected primary keys reach the
            // replacement form through the view session, not through the show parameter.
            ListSelectedRowCollection selectRows = base.ListView.SelectedRowsInfo;
            if (this.ifCanReplaceMaterial(selectRows))
            {
                // A dynamic plug-in is attached to the modal form at runtime. It gets a fresh
                // sequential GUID as its id so each opening registers a distinct plug-in entry.
                Kingdee.BOS.Core.Metadata.FormElement.PlugIn formFromC = new Kingdee.BOS.Core.Metadata.FormElement.PlugIn("ReplaceFoodMaterial");
                formFromC.Id = SequentialGuid.NewGuid().ToString();
                formFromC.OrderId = 0;
                formFromC.IsEnabled = true;
                BillShowParameter billShowParameter = new BillShowParameter();
                billShowParameter.OpenStyle.ShowType = ShowType.Modal;
                billShowParameter.FormId = "DE_ReplaceFoodMaterial";
                billShowParameter.ParentPageId = this.View.PageId;
                billShowParameter.DynamicPlugins.Add(formFromC);
                billShowParameter.CustomParams.Add("showbeforesave", "1");
                this.View.Session["SelBomChItems"] = selectRows.GetPrimaryKeyValues();
                // A null ReturnData means the modal closed without a result, so nothing is
                // refreshed. Otherwise the list is refreshed by clicking its own refresh toolbar
                // item, and the returned text is shown as a notification.
                this.View.ShowForm(billShowParameter, delegate (FormResult result) {
                    if (result.ReturnData != null)
                    {
                        this.View.GetMenu("ToolBar").ItemClick("tbRefresh");
                        this.View.ShowNotificationMessage(result.ReturnData.ToString(), "", MessageBoxType.Notice);
                    }
                });
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: non-empty selection, function
        /// permission, a single use organization, the control policy for changing the material
        /// field, and finally the state of each card's food. Each failure shows its own message and
        /// returns false.
        /// </summary>
        private bool ifCanReplaceMaterial(ListSelectedRowCollection selectRows)
        {
            if (selectRows.Count<ListSelectedRow>() <= 0)
            {
                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("请先选择成本卡！", "016061000001168", SubSystemType.DE, new object[0]), new object[0]), "", MessageBoxType.Notice);
                return false;
            }
            if (!this.ValidatePermission("DE_TALNOVEL_FoodMaterialList", "5b86345392fea3"))
            {
                this.View.ShowMessage(ResManager.LoadKDString("您没有食品成本卡的“成本卡物料替换”权限,请用administrator登入,设置权限项！", "016061000002173", SubSystemType.DE, new object[0]), MessageBoxType.Notice);
                return false;
            }
            string[] primaryKeyValues = selectRows.GetPrimaryKeyValues();
            FormMetadata formMetaData = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.GetFormMetaData(base.Context, "DE_TALNOVEL_FoodMaterialList");
            // Cards are loaded through the material-list form metadata so that referenced objects
            // such as FFoodID come back as full DynamicObjects.
            DynamicObject[] dataEntities = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(base.Context, primaryKeyValues, formMetaData.BusinessInfo.GetDynamicObjectType());
            IEnumerable<long> useOrgIDs = (from g in dataEntities
                                           select CommonExpand.GetDynamicObjectItemValue<long>(g, "USEORGID_Id", 0L)).Distinct<long>();
            // The first use organization is stored in the session before the count check below, so
            // it is written even when that check then rejects the selection.
            this.View.Session["OrgId"] = useOrgIDs.FirstOrDefault<long>();
            if (useOrgIDs.Count<long>() > 1)
            {
                this.View.ShowErrMessage("所选择成本卡包含有多个使用组织的版本，一次只可替换一个使用组织对应成本卡！", "", MessageBoxType.Error);
                return false;
            }
            // With exactly one distinct organization, FirstOrDefault is that organization. For an
            // empty load it is 0.
            bool isAlter = FoodCostCardServiceHelper.ifCanAlterInformation(base.Context, "DE_TALNOVEL_FoodMaterialList", "FMaterialid", useOrgIDs.FirstOrDefault<long>());
            if (!isAlter)
            {
                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("根据食品成本卡基础资料控制策略，当前所选使用组织没有修改食品成本卡物料编码的权限！", "016061000001170", SubSystemType.DE, new object[0]), new object[0]), "", MessageBoxType.Notice);
                return false;
            }
            // A card is rejected when its food's DocumentStatus is not "C" or its ForbidStatus is
            // not "A". Only cards passing both conditions are accepted. The rejected cards'
            // numbers are collected for the message.
            List<string> list = (from g in dataEntities
                                 where (CommonExpand.GetDynamicObjectItemValue<DynamicObject>(g, "FFoodID", null)["DocumentStatus"].ToString() != "C") || (CommonExpand.GetDynamicObjectItemValue<DynamicObject>(g, "FFoodID", null)["ForbidStatus"].ToString() != "A")
                                 select CommonExpand.GetDynamicObjectItemValue<string>(g, "number", null)).ToList<string>();
            if (list.Count > 0)
            {
                this.View.ShowErrMessage($"所选成本卡【{string.Join("】,【", list)}】的食品为未审核或已禁用状态，无法修改成本卡！", "", MessageBoxType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each failing step sets e.Cancel and shows an error. Only when all checks pass does the
        /// service helper mark the remaining rows as default, after which the list is refreshed.
        /// </summary>
        private void SetDefault(BarItemClickEventArgs e)
        {
            ListSelectedRowCollection selectRows = base.ListView.SelectedRowsInfo;
            if (selectRows.Count <= 0)
            {
                e.Cancel = true;
            }
            else
            {
                string[] primaryKeyValues = selectRows.GetPrimaryKeyValues();
                FormMetadata formMetaData = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.GetFormMetaData(base.Context, "DE_TALNOVEL_FoodMaterialList");
                DynamicObject[] dataEntities = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(base.Context, primaryKeyValues, formMetaData.BusinessInfo.GetDynamicObjectType());
                // Cards are grouped only by food id. If two selected cards share a food, the group
                // count is smaller than the row count. For example, three cards with two distinct
                // foods give two groups, and the selection is rejected.
                IEnumerable<IGrouping<long, DynamicObject>> gps = from g in dataEntities group g by CommonExpand.GetDynamicObjectItemValue<long>(g, "FFoodId_Id", 0L);
                if (gps.Count<IGrouping<long, DynamicObject>>() != dataEntities.Count<DynamicObject>())
                {
                    this.View.ShowErrMessage("一次只能操作同一组织同一食品的单个版本成本卡！", "", MessageBoxType.Error);
                    e.Cancel = true;
                }
                else
                {
                    // Cards already marked default are dropped. If every selected card is already
                    // default, there is nothing to set and the action stops.
                    IEnumerable<DynamicObject> filterRows = from s in dataEntities where !Convert.ToBoolean(s["IsDefault"]) select s;
                    if (filterRows.Count<DynamicObject>() == 0)
                    {
                        this.View.ShowErrMessage("无需要设置为默认版本的成本卡！", "", MessageBoxType.Error);
                        e.Cancel = true;
                    }
                    else
                    {
                        // Gets the organizations allowed to change FIsDefault under the control
                        // policy. Any remaining card whose use organization is not in that list
                        // contributes its organization name, without duplicates, to the error.
                        List<long> listAlterValidOrg = FoodCostCardServiceHelper.getCanAlterInformationOrg(base.Context, "DE_TALNOVEL_FoodMaterialList", "FIsDefault");
                        List<string> errOrgNameList = (from p in filterRows
                                                       where !listAlterValidOrg.Contains(Convert.ToInt64(p["UseOrgId_id"]))
                                                       select (p["UseOrgId"] as DynamicObject)["Name"].ToString().Trim()).Distinct<string>().ToList<string>();
                        if (errOrgNameList.Count<string>() > 0)
                        {
                            this.View.ShowErrMessage($"根据食品成本卡基础资料控制策略，组织【{string.Join("】,【", errOrgNameList)}】下成本卡默认成本卡字段不可修改！", "", MessageBoxType.Error);
                            e.Cancel = true;
                        }
                        else
                        {
                            // Unlike ifCanReplaceMaterial, this checks the status fields of the
                            // cost card itself rather than those of its food.
                            IEnumerable<DynamicObject> unValidRows = from s in filterRows where (s["DOCUMENTSTATUS"].ToString() != "C") || (s["FORBIDSTATUS"].ToString() != "A") select s;
                            string tmpErrMsg = string.Empty;
                            if (unValidRows.Count<DynamicObject>() > 0)
                            {
                                string tmpStr = "组织【{0}】下食品【{1}】版本号为【{2}】的成本卡状态不是已审核且未禁用，不允许设为默认食品成本卡！";
                                // The keys match tmpFunc's placeholders: organization name, food
                                // name, then the card number.
                                string[] keys = new string[] { "UseOrgId", "FFoodId", "Number" };
                                tmpErrMsg = tmpErrMsg + tmpFunc(unValidRows, tmpStr, keys);
                                this.View.ShowErrMessage(tmpErrMsg, "", MessageBoxType.Error);
                                e.Cancel = true;
                            }
                            else
                            {
                                tmpErrMsg = string.Empty;
                                // The helper reports problems through the ref string. Any
                                // non-empty text after the call counts as failure and blocks
                                // setDefault.
                                FoodCostCardServiceHelper.Allotevalid<IEnumerable<DynamicObject>>(base.Context, filterRows, ref tmpErrMsg);
                                if (!ObjectUtils.IsNullOrEmpty(tmpErrMsg))
                                {
                                    this.View.ShowErrMessage(tmpErrMsg, "", MessageBoxType.Error);
                                    e.Cancel = true;
                                }
                                else
                                {
                                    FoodCostCardServiceHelper.setDefault(base.Context, filterRows);
                                    this.View.ShowNotificationMessage("设置成功", "", MessageBoxType.Notice);
                                    ((IDynamicFormView) base.ListView).GetMenu("ToolBar").ItemClick("tbRefresh");
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AlterFoodCostCard()
        {
            // Runs only after the selection and permission check passes.
            ListSelectedRowCollection selectRows = base.ListView.SelectedRowsInfo;
            if (this.ifCanAlterData(selectRows))
            {
                // The first selected row decides the mode. With no entry entity key, header
                // primary keys are sent with "FBillHead". Otherwise the entry primary keys of all
                // selected rows are sent with "FEntityList".
                object entryEntityKey = selectRows[0].EntryEntityKey;
                string entityType = "FEntityList";
                List<long> keyList = new List<long>();
                if (entryEntityKey == null)
                {
                    entityType = "FBillHead";
                    keyList = (from p in selectRows.GetPrimaryKeyValues() select Convert.ToInt64(p)).ToList<long>();
                }
                else
                {
                    keyList = (from p in selectRows select Convert.ToInt64(p.EntryPrimaryKeyValue)).ToList<long>();
                }
                DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
                dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Default;
                // The key list goes in CustomComplexParams because it is a List<long> rather than
                // a string.
                dynamicFormShowParameter.FormId = "JALMEREN_FoodCostCardAlter";
                dynamicFormShowParameter.CustomComplexParams.Add("EntityType", entityType);
                dynamicFormShowParameter.CustomComplexParams.Add("KeysList", keyList);
                this.View.ShowForm(dynamicFormShowParameter);
            }
        }

        /// <summary>
        /// Shares the empty-selection message with ifCanReplaceMaterial but checks a different
        /// permission item.
        /// </summary>
        private bool ifCanAlterData(ListSelectedRowCollection selectRows)
        {
            if (selectRows.Count<ListSelectedRow>() <= 0)
            {
                this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("请先选择成本卡！", "016061000001168", SubSystemType.DE, new object[0]), new object[0]), "", MessageBoxType.Notice);
                return false;
            }
            if (!this.ValidatePermission("DE_TALNOVEL_FoodMaterialList", "5c6bd021496add"))
            {
                this.View.ShowMessage(ResManager.LoadKDString("您没有食品成本卡的“成本卡批量修改”权限,请用administrator登入,设置权限项！", "016061000002174", SubSystemType.DE, new object[0]), MessageBoxType.Notice);
                return false;
            }
            return true;
        }

        private bool ValidatePermission(string fromId, string fItemId)
        {
            // The service is closed before the result is returned. Only the Passed flag is used.
            IPermissionService service = ServiceFactory.GetPermissionService(base.Context);
            PermissionAuthResult permissionAuthResult = service.FuncPermissionAuth(base.Context, new Kingdee.BOS.Core.Permission.BusinessObject { Id = fromId }, fItemId);
            ServiceFactory.CloseService(service);
            return permissionAuthResult.Passed;
        }

        /// <summary>
        /// Loads every cost card of the current organization, rebuilds the SQL for each card in a
        /// reused StringBuilder, and collects one SqlObject per card that has changes. All of them
        /// run in one batch at the end. If no cards are found, nothing is executed and the view is
        /// not refreshed.
        /// </summary>
        private void BatchCalcMealValue(Context ctx)
        {
            long orgID = ctx.CurrentOrganizationInfo.ID;
            DynamicObject[] foodCostCards = this.GetFoodCostCard(ctx, orgID);
            if (foodCostCards != null)
            {
                List<SqlObject> updateSql = new List<SqlObject>();
                StringBuilder str = new StringBuilder();
                foreach (DynamicObject item in foodCostCards)
                {
                    str.Clear();
                    DynamicObjectCollection doc = item["TALNOVEL_MaterialList"] as DynamicObjectCollection;
                    decimal totalMeal = 0M;
                    decimal mealValue = 0M;
                    foreach (DynamicObject entry in doc)
                    {
                        // When the material has no dining row, GetRate returns 100.
                        decimal materialRate = this.GetRate(ctx, Convert.ToInt64(entry["Materialid_Id"]));
                        decimal qty = Convert.ToDecimal(entry["Qty"]);
                        // Quantities are rebuilt only when the material's current rate differs
                        // from the stored one and is not zero. For example, NetQty 80 at rate 80
                        // gives Qty 80*100/80 = 100 and loss 100-80 = 20. Negative losses are
                        // clamped to 0.
                        if ((materialRate != Convert.ToDecimal(entry["Rate"])) && (materialRate != 0M))
                        {
                            qty = (Convert.ToDecimal(entry["NetQty"]) * 100) / materialRate;
                            decimal unitNetQty = (Convert.ToDecimal(entry["UnitNetQty"]) * 100) / materialRate;
                            decimal tmpMinus = qty - Convert.ToDecimal(entry["NetQty"]);
                            decimal tmpBaseLossQty = unitNetQty - Convert.ToDecimal(entry["UnitNetQty"]);
                            tmpMinus = (tmpMinus <= 0M) ? 0M : (qty - Convert.ToDecimal(entry["NetQty"]));
                            tmpBaseLossQty = (tmpBaseLossQty <= 0M) ? 0M : (unitNetQty - Convert.ToDecimal(entry["UnitNetQty"]));
                            // This cost value is written only in this UPDATE. The value used for
                            // totalMeal is recomputed below from the current price.
                            mealValue = qty * Convert.ToDecimal(entry["FPrice"]);
                            str.AppendLine($"update t_TALNOVEL_MaterialList set FRate = {materialRate},FQty = {qty},FUnitWoolQty = {unitNetQty},FLossQty = {tmpMinus},FBaseLossQty={tmpBaseLossQty},FCostPrice = {mealValue} where FID = {Convert.ToInt64(item["Id"])} and FMaterialID = {Convert.ToInt64(entry["Materialid_Id"])}; ");
                        }
                        // The price is looked up for every entry, whether or not the rate changed.
                        // The resulting cost uses qty, which is either the stored quantity or the
                        // one just recalculated.
                        decimal tmpPrice = CateringMealServiceHelper.GetPrice(base.Context, orgID, Convert.ToInt64(entry["Materialid_Id"]), Convert.ToInt64(entry["UnitID_Id"]));
                        mealValue = tmpPrice * qty;
                        // When both UPDATEs are emitted for an entry, the price UPDATE runs second
                        // in the same batch, so its FCostPrice is the value left on the row.
                        if (tmpPrice != Convert.ToDecimal(entry["FPrice"]))
                        {
                            str.AppendLine($"update t_TALNOVEL_MaterialList set FPrice = {tmpPrice},FCostPrice = {mealValue} where FID = {Convert.ToInt64(item["Id"])} and FMaterialID = {Convert.ToInt64(entry["Materialid_Id"])}; ");
                        }
                        // Only entries flagged OrderGoods count toward the card's total cost. The
                        // other entries may still be updated but are left out of the total.
                        if (Convert.ToBoolean(entry["OrderGoods"]))
                        {
                            totalMeal += mealValue;
                        }
                    }
                    // GetFoodPrice returns 0 when the food has no price row. Zero leaves the
                    // stored amount untouched.
                    decimal foodPrice = this.GetFoodPrice(ctx, Convert.ToInt64(item["FFoodID_Id"]));
                    decimal foodAmount = Convert.ToDecimal(item["FFoodAmount"]);
                    decimal profitRate = Convert.ToDecimal(item["FProfitRate"]);
                    if ((foodPrice != 0M) && (foodPrice != foodAmount))
                    {
                        foodAmount = foodPrice;
                        // Profit rate is a percentage of the selling amount. With amount 50 and
                        // total cost 20: (50-20)*100/50 = 60.
                        profitRate = ((foodAmount - totalMeal) * 100) / foodAmount;
                        str.AppendLine($"update POS_FoodMaterialDef set FFoodAmount = {foodAmount},FProfitRate = {profitRate} where FID = {Convert.ToInt64(item["Id"])}; ");
                    }
                    // When the cost changed, the profit rate is recomputed against the possibly
                    // updated amount. If that amount is 0, profitRate keeps its stored value, or
                    // the value set just above.
                    if (totalMeal != Convert.ToDecimal(item["FFoodCost"]))
                    {
                        if (foodAmount != 0M)
                        {
                            profitRate = ((foodAmount - totalMeal) * 100) / foodAmount;
                        }
                        str.AppendLine($"update POS_FoodMaterialDef set FFoodCost = {totalMeal},FProfitRate = {profitRate} where FID = {Convert.ToInt64(item["Id"])}; ");
                    }
                    // Cards with no changes add no statement, so an empty batch is skipped
                    // entirely.
                    if (str.Length > 0)
                    {
                        updateSql.Add(new SqlObject(str.ToString(), new List<SqlParam>()));
                    }
                }
                if (updateSql.Count > 0)
                {
                    DBUtils.ExecuteBatch(ctx, updateSql);
                }
                // The refresh reloads the view so the values written directly to the tables
                // appear.
                this.View.Refresh();
            }
        }

        /// <summary>
        /// Loads cards of the given use organization whose forbid status is 'A', the same value the
        /// validators above require. Returns null instead of an empty array when none match, which
        /// BatchCalcMealValue treats as nothing to do.
        /// </summary>
        private DynamicObject[] GetFoodCostCard(Context ctx, long orgId)
        {
            IViewService viewService = ServiceFactory.GetViewService(ctx);
            OQLFilter filter = new OQLFilter();
            OQLFilterHeadEntityItem headItem = new OQLFilterHeadEntityItem();
            headItem.EntityKey = "FBillHead";
            headItem.FilterString = string.Format(" FForbidStatus='A' and FUSEORGID = {0} ", orgId);
            filter.Add(headItem);
            DynamicObject[] foodCostCards = viewService.Load(ctx, "DE_TALNOVEL_FoodMaterialList", null, filter);
            if (foodCostCards == null || foodCostCards.Length == 0)
            {
                return null;
            }
            return foodCostCards;
        }

        /// <summary>
        /// Reads the material's dining rate. The default of 100 applies when the query returns no
        /// value, so a rate of 100 is treated as the normal case.
        /// </summary>
        private decimal GetRate(Context ctx, long materialID)
        {
            string strSql = $"select FRate from T_DEBD_MaterialDining where FMATERIALID = {materialID}";
            return DBUtils.ExecuteScalar<decimal>(ctx, strSql, 100M, new SqlParam[0]);
        }

        /// <summary>
        /// Reads the food's selling price. The default is 0 when there is no value, and
        /// BatchCalcMealValue then keeps the card's stored amount.
        /// </summary>
        private decimal GetFoodPrice(Context ctx, long foodID)
        {
            string strSql = $"select FPrice from POS_FOODDEF where FoodId = {foodID}";
            return DBUtils.ExecuteScalar<decimal>(ctx, strSql, 0M, new SqlParam[0]);
        }
    }
}
