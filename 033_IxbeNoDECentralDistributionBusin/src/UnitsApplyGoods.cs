/*
 * Runs a three-step wizard that turns the estimated food sales of one or more organizations into
 * material estimate bills. Leaving step one fills the food detail and day amount entries, either
 * from per-day estimates when FDiscountByWy is on (FirstStepWy) or from historical sales on
 * checked shop days (FirstStep), and then applies influence factors through SetSafeParame. On step
 * two, DataChanged keeps food rows, day rows and the head total FEstimateAMT in step, and
 * finalDataChange mutes it during the code's own writes. Leaving step two calls SecondStep, which
 * tags the generated bills with GUIDStr; stepping back from step three cancels them. applyDate and
 * applyDays come from SetWyParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Bill;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Log;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using IxbeNo.DE.Common;
using System.Text.RegularExpressions;
using IxbeNo.DE.Core.TALNOVEL;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// <para>名称：食品销量要货</para>
    /// </summary>
    [System.ComponentModel.Description("食品销量要货")]
    public class UnitsApplyGoods : AbstractCYWizardFormPlugIn
    {
        public UnitsApplyGoods()
        {
        }
        /// <summary>
        /// Keys of the three wizard steps; WizardStepChanging switches on the key of the step being
        /// left.
        /// </summary>
        private const String ONEWIZAID = "FWizard0";
        private const String TWOWIZAID = "FWizard1";
        private const String THREEWIZAID = "FWizard2";
        private const String FFINISH = "FFINISH";
        /// <summary>
        /// Set to true only by the scheme list callback in showFoodSaleFilterForm, and only when at
        /// least one scheme row was picked; it lets step one proceed even when no shop day is
        /// checked.
        /// </summary>
        private bool btNextState = false;
        /// <summary>
        /// While true, DataChanged returns at once. The code sets it around its own SetValue calls
        /// so that writing a head or day field does not start the rescaling that a user edit of the
        /// same field would.
        /// </summary>
        private bool finalDataChange = false;
        /// <summary>
        /// Set in FirstStepWy when the organization's profile turns on big data, and cleared in
        /// FirstStep. SetFactorToBigDataAndGetResponse may switch it off. While true,
        /// CaculateBigDataRate scales the day safe parameters, and SetDefaultRate stops adding type
        /// "A" factors to them.
        /// </summary>
        private bool goToGetBigDataEstimateAmt = false;
        /// <summary>
        /// "None" means no material bills exist for this wizard run. SecondStep stores a fresh GUID
        /// here, and that GUID tags the generated bills. Stepping back from step three resets the
        /// value to "None" only after the bills are cancelled and deleted, so moving forward again
        /// is refused while it holds a GUID.
        /// </summary>
        protected string GUIDStr = "None";
        /// <summary>
        /// Shop dates, as text, that are checked and open. GetSelectDate fills the list, and
        /// FirstStep and AddApplyData pass it to the history query.
        /// </summary>
        List<String> billShopDayList = new List<String>();
        /// <summary>
        /// Comma-joined ids of the last organization selection. AfterF7Select uses it to clear the
        /// date tree only when the selection really changed.
        /// </summary>
        private string oldOrganization = "";
        /// <summary>
        /// SQL condition fragments for foods and materials, rebuilt by GetDefaultWhere or GetWhere
        /// from a filter scheme. Food fragments go to the food queries, and material fragments go
        /// to GetMaterialGroupBy.
        /// </summary>
        private List<string> foodFilter = new List<string>();
        private List<string> materialFilter = new List<string>();
        /// <summary>
        /// Primary keys of the estimate scheme bills picked in showFoodSaleFilterForm. When the
        /// list is not empty, both first-step paths also load those schemes' food quantities and
        /// merge them into the food rows.
        /// </summary>
        protected List<long> selectFidList = new List<long>();
        /// <summary>
        /// Influence factors now applied, each carrying its EstimateDate. SetSafeParame replaces
        /// the whole list when all dates are recalculated, and only that date's entries when one
        /// date is. showParamFilterForm passes the current date's entries to the factor form.
        /// </summary>
        List<InfluenceFactorArg> influenceFactorArgList = new List<InfluenceFactorArg>();
        /// <summary>
        /// First estimated date and number of estimated days. SetWyParam overwrites both each time
        /// it runs: applyDate from FApplyGoodsDate (DateTime.MinValue when that field is empty, by
        /// Convert.ToDateTime) and applyDays from the service.
        /// </summary>
        DateTime applyDate = DateTime.Now;
        int applyDays = 1;

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Preselects the user's current organization as the ordering organization before the
            // saved filter scheme, if any, replaces it.
            this.View.Model.SetItemValueByID("FOrganization", new object[] { this.Context.CurrentOrganizationInfo.ID }, 0);
            this.View.UpdateView("FOrganization");

            // Loads the per-day estimate settings for that organization, which may turn
            // FDiscountByWy on and reset the reference start and end dates.
            SetWyParam(this.Context.CurrentOrganizationInfo.ID);

            IxbeNo.DE.Contracts.ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();

            //是否日结后订货
            string lsspSetting = commonService.GetSystemProfile(base.Context, this.Context.CurrentOrganizationInfo.ID, "JALMEREN_PSLX_SystemParameter", "F_JALMEREN_LsspCb", false).ToString();
            // The profile value is compared as text, so ordering is time-controlled only when the
            // setting reads "true" in any letter case.
            if (StringUtils.EqualsIgnoreCase(lsspSetting, "true"))
            {
                // CheckMddhTimeControl returns true when the organization has no scheduling row
                // for today. In that case the Next button stays disabled and the saved filter
                // scheme is not loaded.
                if (CheckMddhTimeControl())
                {
                    this.View.ShowErrMessage("未到订货时间，不可订货!", "", MessageBoxType.Notice);
                    this.View.GetControl("FNext").Enabled = false;
                    return;
                }
                this.View.GetControl("FNext").Enabled = true;
            }

            //加载筛选器,表头数据带入
            string sql = string.Format(@"SELECT a.* FROM T_BAS_FILTERSCHEME  a
                                            INNER JOIN t_cd_FoodApplyGoodsFilter b ON a.FSCHEMEID=b.FSCHEMEID
                                            WHERE a.FFORMID in ('DE_SchemeSelectFilter') AND  a.FISHIDE=0 AND b.fuserid={0}", this.Context.UserId);

            //FSchemeData
            DynamicObjectCollection FilterColl = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Without a saved filter scheme for this user, the form keeps its defaults. Otherwise
            // only the first scheme row returned is used.
            if (FilterColl.Count == 0)
            {
                return;
            }

            string filterXML = FilterColl[0]["FSCHEME"] == null ? "" : FilterColl[0]["FSCHEME"].ToString();

            XmlDocument xmldocument = new XmlDocument();
            // Clearing XmlResolver stops XmlDocument from resolving external resources such as a
            // DTD while parsing the stored scheme.
            xmldocument.XmlResolver = null;
            xmldocument.LoadXml(filterXML);

            XmlNodeList xmlNodeListMore = xmldocument.GetElementsByTagName("FilterSetting");
            // The text of the first FilterSetting element is parsed as a JSON array of field
            // conditions; GetDefaultWhere turns the food and material ones into SQL fragments.
            JSONArray moreFilters = JSONArray.Parse(xmlNodeListMore[0].InnerText.ToString());//更多设置 条件

            XmlNodeList xmlNodeList = xmldocument.GetElementsByTagName("CustomFilterSetting");
            // The first child of CustomFilterSetting holds another XML document as text, so it is
            // loaded into a second XmlDocument before its fields are read.
            string customFilterXml = xmlNodeList[0].ChildNodes[0].InnerText;
            XmlDocument customFilter = new XmlDocument();
            customFilter.XmlResolver = null;
            customFilter.LoadXml(customFilterXml);
            GetDefaultWhere(customFilter, moreFilters);//自定义设置内容
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key.ToUpperInvariant())
            {
                case "FREFRESHBUTTON":
                    // Refresh needs an organization and all three dates. FEndDate is checked here
                    // even when the radio choice makes it unused.
                    if (((this.View.Model.GetValue("FOrganization") as DynamicObjectCollection).Count == 0)
                        || this.View.Model.GetValue("FEndDate") == null || this.View.Model.GetValue("FApplyGoodsDate") == null || this.View.Model.GetValue("FStartDate") == null)
                    {
                        this.View.ShowErrMessage("组织、起始、截止、要货日期不能为空");
                        e.Cancel = true;
                        return;
                    }
                    DateTime beginDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                    DateTime endDate;
                    // FRadioGroup "1" uses the start-to-end range. Any other value treats the
                    // start date as a one-day range, so start = D gives a tree with day D only.
                    if (this.View.Model.GetValue("FRADIOGROUP").ToString() == "1")
                    {
                        endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
                    }
                    else
                    {
                        endDate = beginDate;
                    }
                    DateTime applyDate = Convert.ToDateTime(this.View.Model.GetValue("FApplyGoodsDate"));
                    // The ordering check runs only when FDiscountByWy is off; with it on,
                    // SetWyParam has already set a reference range that ends the day before today.
                    if (!Convert.ToBoolean(this.View.Model.GetValue("FDiscountByWy")))
                    {
                        // The start date must be strictly before the apply date and not after the
                        // end date. For example, start D, end D and apply D+1 passes, while start
                        // D and apply D is rejected.
                        if ((beginDate > endDate) || (beginDate >= applyDate))
                        {
                            this.View.ShowErrMessage("起始日期必须小于要货日期，且起始日期必须小于或等于截止日期");
                            e.Cancel = true;
                            return;
                        }
                    }
                    CreateDateTreeEntity(beginDate, endDate);
                    break;
                // Ticking weekdays needs a week selection. SelectWeek then clears every tick in
                // the date tree and sets it again from that selection.
                case "FSELECTWEEKBUTTON":
                    if (this.View.Model.GetValue("FSelectWeek") == null)
                    {
                        this.View.ShowErrMessage("选择的星期不能为空！", "", MessageBoxType.Error);
                        e.Cancel = true;
                        return;
                    }
                    SelectWeek();
                    break;
                case "FLINK":
                    // Opens a list of the estimate bills generated under the current GUIDStr,
                    // across organizations. The list is not opened when none were generated.
                    List<long> fidList = GetFIDList();
                    if (fidList.Count == 0)
                    {
                        this.View.ShowErrMessage("没有成功的物料预估单生成！", "", MessageBoxType.Error);
                        e.Cancel = true;
                        return;
                    }
                    ListShowParameter parameter = new ListShowParameter();
                    parameter.FormId = "DE_CD_EstimateGoods";
                    parameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    parameter.PageId = SequentialGuid.NewGuid().ToString();
                    parameter.ListFilterParameter.Filter = string.Format("Fid IN ({0})", string.Join(",", fidList));
                    parameter.IsIsolationOrg = false;
                    this.View.ShowForm(parameter);
                    break;
                //选择门店预估食品销量方案
                case "FSCHEMESELECT":
                    showFilterForm();
                    break;
                case "FFOODSALESSELECT":
                    showFoodSaleFilterForm();
                    break;
                case "FPARAMBUTTON":
                    showParamFilterForm();
                    break;
                default:
                    break;
            }
        }

        public override void WizardStepChanging(WizardStepChangingEventArgs e)
        {
            // On the first display there is no previous step, so nothing is validated.
            if (e.OldWizardStep == null)
            {
                return;
            }
            switch (e.OldWizardStep.Key)
            {
                case ONEWIZAID:
                    if (e.UpDownEnum == UpDown.Down)
                    {
                        // Step one rebuilds every factor from the service, so factors chosen in an
                        // earlier pass are dropped first.
                        influenceFactorArgList.Clear();
                        if (Convert.ToBoolean(this.View.Model.GetValue("FDiscountByWy")))
                        {
                            // The flag stays on for the whole rebuild. Otherwise the writes to
                            // FCoefficient and FEstimateAMT made by SetHeadEstimateData would run
                            // AddApplyData, RemoveApplyData or SetDayEstimateAmountInfo against
                            // half-built entries.
                            finalDataChange = true;
                            FirstStepWy();
                            finalDataChange = false;
                        }
                        else
                        {
                            // GetSelectDate also refreshes billShopDayList, which FirstStep reads.
                            // Proceeding needs either a checked open day or a picked estimate
                            // scheme.
                            bool onDate = GetSelectDate();
                            if (!onDate && !btNextState)
                            {
                                this.View.ShowErrMessage("请选择销售日期或门店预估食品销售方案！", "", MessageBoxType.Error);
                                e.Cancel = true;
                                return;
                            }
                            finalDataChange = true;
                            FirstStep(billShopDayList);
                            finalDataChange = false;
                        }
                    }
                    break;
                case TWOWIZAID:
                    if (e.UpDownEnum == UpDown.Down)
                    {
                        // The coefficient is the number of estimated days; an empty or zero value
                        // would leave nothing to split into materials.
                        if (this.View.Model.GetValue("FCoefficient") == null ||
                            Convert.ToDouble(this.View.Model.GetValue("FCoefficient")) == 0)
                        {
                            this.View.ShowErrMessage("系数不能为0！", "", MessageBoxType.Error);
                            e.Cancel = true;
                            return;
                        }

                        //验证是否有生成物料预估单的权限
                        if (!ValidatePermission("DE_CD_UnitsApplyGoods", "5566676dc08d72"))
                        {
                            // Shown when the permission service denies the generate permission
                            // item for this form.
                            this.View.ShowErrMessage("您没有权限执行生成物料预估单（下一步）操作！请联系管理员。", "", MessageBoxType.Error);
                            e.Cancel = true;
                            return;
                        }

                        // Stops a second generation while bills from the previous one still exist.
                        // Stepping back from step three is what clears GUIDStr.
                        if (GUIDStr != "None")
                        {
                            this.View.ShowErrMessage("已经生成相关单据，不可重复生成！", "", MessageBoxType.Error);
                            e.Cancel = true;
                            return;
                        }
                        if (SecondStep())
                        {
                            //保存食品预估单
                            Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodDetailEntity");
                            // The food rows, with their final estimated quantities, are saved
                            // under the same GUID as the material bills, so DeleteApplyFoodsInfo
                            // can remove them together later.
                            DynamicObjectCollection foodDyCol = View.Model.GetEntityDataObject(entity);
                            // A failure to save the food rows is only logged; the step change
                            // still goes ahead because the material bills already exist.
                            try
                            {
                                UnitsApplyGoodsServiceHelper.SaveApplyFoodsInfo(this.View.Context, foodDyCol, GUIDStr);
                            }
                            catch (Exception)
                            {
                                Logger.Info("历史食品销量要货保存要货食品数据异常!", "UnitsApplyGoodsService.SaveApplyFoodsInfo");
                            }
                        }
                        else
                        {
                            // SecondStep returned false. The message tells the user that none of
                            // the listed foods has a cost card to split into materials, and the
                            // wizard stays on this step.
                            this.View.ShowErrMessage("系统检测到当前生成食品列表里的食品均不包含成本卡，无法拆分成物料单，\n请确保当前食品至少有一个包含有成本卡！", "", MessageBoxType.Error);
                            e.Cancel = true;
                        }
                    }
                    break;
                case THREEWIZAID:
                    // Only moving back from step three undoes the generation; moving forward from
                    // it does nothing here.
                    if (e.UpDownEnum == UpDown.Up)
                    {
                        if (GUIDStr != "None")
                        {
                            // When CancelSecondStep refuses, GUIDStr keeps its GUID, so the bills
                            // stay and step two cannot regenerate them.
                            if (CancelSecondStep())
                            {
                                UnitsApplyGoodsServiceHelper.DeleteApplyFoodsInfo(this.View.Context, GUIDStr);
                                GUIDStr = "None";
                                this.View.ShowMessage("已删除原先生成的单据信息！", MessageBoxType.Advise);
                            }
                            else
                            {
                                this.View.ShowMessage("生成的单据存在已审核单据，无法删除！", MessageBoxType.Advise);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private bool CheckMddhTimeControl()
        {
            bool ret = false;
            // Counts scheduling rows for the current organization on the user's current date. The
            // date is written with ToShortDateString, so its text format follows the running
            // culture.
            string query = string.Format(@"select count(*) from T_CD_OrderScheduling where forgid={0} and fdate='{1}'",
                this.Context.CurrentOrganizationInfo.ID,
                Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetUserDateTime(this.Context).ToShortDateString());
            var count = DBUtils.ExecuteScalar<int>(this.Context, query, 0);
            // A count of zero means no ordering is scheduled today, and the method returns true so
            // the caller blocks ordering.
            if (count == 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 是否生成预估食品销量方案
        /// </summary>
        private void CreateYGSPXLFA()
        {
            try
            {
                this.View.ShowMessage("是否生成预估食品销量方案?",
                    MessageBoxOptions.YesNo, msgResult =>
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {
                            Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodDetailEntity");
                            DynamicObjectCollection foodDyCol = View.Model.GetEntityDataObject(entity);
                            DynamicObject dyS = UnitsApplyGoodsServiceHelper.addEsimateFoodSalePlanEntity(this.View.Context, foodDyCol);

                            if (dyS != null)
                            {
                                this.View.ShowMessage(string.Format("单据编号为{0}的门店预估食品销量方案，暂存成功！", ((dyS["FBillNo"]).ToString())), MessageBoxType.Notice);
                            }
                        }
                    });
            }
            catch (Exception e)
            {
                this.View.ShowErrMessage("生成预估食品销量方案错误！" + e.Message, "", MessageBoxType.Error);
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            // Runs before the platform deletes or copies rows. AlterRowsChangeAMT can then still
            // read the selected rows and move their amounts into or out of the day totals.
            switch (e.BarItemKey)
            {
                case "tbDelEntry":
                    AlterRowsChangeAMT("Delete");
                    break;
                case "tbCopyEntry":
                    AlterRowsChangeAMT("Copy");
                    break;
                default:
                    break;
            }
        }

        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                // All three buttons make estimated quantities whole numbers. tbIntergeCeil rounds
                // up, and the other two round half away from zero.
                case "tbIntQTY":
                case "tbIntergeQTY":
                case "tbIntergeCeil":
                    //根据原有的预估食品销量方案，计算出修改后的日预估营业额
                    Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodDetailEntity");
                    // Only the food rows are changed here; the day totals and head total are then
                    // rebuilt from the rounded amounts of every non-"B" row.
                    DynamicObjectCollection foodDyCol = View.Model.GetEntityDataObject(entity);

                    Dictionary<DateTime, decimal> dicDate_EstimateSaleAMT = new Dictionary<DateTime, decimal>();
                    decimal history_Price = 0;
                    foreach (var item in foodDyCol)
                    {
                        // Rows with source type "B" neither contribute to nor change the day
                        // totals here.
                        if (((item["SourceType"]).ToString() == "B"))
                        {
                            continue;
                        }
                        DateTime curDate = Convert.ToDateTime(item["EntityDate"]);

                        // A unit price comes from history when a history quantity exists, and
                        // otherwise from the current estimate. For example, history 30.00 over 4
                        // gives 7.5.
                        if (Convert.ToDecimal(item["HistorySaleQTY"]) != 0)
                        {
                            history_Price = Convert.ToDecimal(item["HistorySaleAMT"]) / Convert.ToDecimal(item["HistorySaleQTY"]);
                        }
                        else if (Convert.ToDecimal(item["EstimateSaleQTY"]) != 0)
                        {
                            history_Price = Convert.ToDecimal(item["EstimateSaleAMT"]) / Convert.ToDecimal(item["EstimateSaleQTY"]);
                        }

                        // For example, 2.2 becomes 3 under ceiling, and 2.5 becomes 3 and 2.4
                        // becomes 2 under the other two buttons.
                        if (e.BarItemKey == "tbIntergeCeil")
                        {
                            item["EstimateSaleQTY"] = Math.Ceiling(Convert.ToDecimal(item["EstimateSaleQTY"]));
                        }
                        else
                        {
                            item["EstimateSaleQTY"] = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]), 0, MidpointRounding.AwayFromZero);
                        }
                        // The amount is the rounded quantity times the unit price, to two
                        // decimals; with price 7.5 and quantity 3 it is 22.50.
                        decimal curSaleAmt = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]) * history_Price, 2);
                        item["EstimateSaleAMT"] = curSaleAmt;

                        if (!dicDate_EstimateSaleAMT.ContainsKey(curDate))
                        {
                            dicDate_EstimateSaleAMT.Add(curDate, curSaleAmt);
                        }
                        else
                        {
                            dicDate_EstimateSaleAMT[curDate] += curSaleAmt;
                        }
                    }
                    //根据获得的日预估营业额，把新的日预估营业额表达出来
                    DynamicObjectCollection dayDyCol = this.View.Model.DataObject["DayAmtEntity"] as DynamicObjectCollection;
                    // Day rows whose date has no non-"B" food keep their old amount. The head
                    // total is then set through FinalSetValue to the sum of the rebuilt dates, so
                    // FEstimateAMT does not rescale the day rows again.
                    foreach (var item in dayDyCol)
                    {
                        DateTime curDate = Convert.ToDateTime(item["Date"]);
                        if (dicDate_EstimateSaleAMT.ContainsKey(curDate))
                        {
                            item["DayEstimateAmount"] = dicDate_EstimateSaleAMT[curDate];
                        }
                    }
                    //并计算出新的总预估营业额
                    FinalSetValue("FEstimateAMT", dicDate_EstimateSaleAMT.Sum(p => p.Value));

                    this.View.UpdateView("FFoodDetailEntity");
                    this.View.UpdateView("FDayAmtEntity");
                    break;
            }
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Defaults the history start to one month before now. SetWyParam or a saved filter
            // scheme may replace it later.
            View.Model.SetValue("FStartDate", DateTime.Now.AddMonths(-1).ToShortDateString());
        }

        /// <summary>
        /// 加载单据界面查询处理（自助开发提供）
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FDEPARTMENT":
                    DynamicObjectCollection collection = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
                    List<string> stockOrgId = new List<string>();
                    stockOrgId = collection.Select(o => o["Organization_Id"].ToString()).ToList();
                    (e.DynamicFormShowParameter as ListShowParameter).IsIsolationOrg = false;
                    // Departments are limited to the selected ordering organizations, and
                    // organization isolation is off so that other organizations' departments can
                    // be listed.
                    if (stockOrgId.Count > 0)
                    {
                        e.ListFilterParameter.Filter = string.Format("FUSEORGID IN ({0})", string.Join(",", stockOrgId));
                    }
                    break;

                case "FFOODID":
                    //使用键值过滤，菜谱可能有页签，（可取名称也可-）。
                    DynamicObject department = this.View.Model.GetValue("FEntityDepartment", e.Row) as DynamicObject;
                    // The food lookup is filtered by the row's department, so a row without one
                    // cannot open it.
                    if (department == null)
                    {
                        View.ShowErrMessage("请先输入部门的内容（食品编码）！", "", MessageBoxType.Error);
                        e.Cancel = true;
                        return;
                    }
                    long deptId = Convert.ToInt64(department["id"]);
                    // Lists only foods whose kind belongs to the row's department and whose
                    // FFORBIDSTATUS is 'A' and FDOCUMENTSTATUS is 'C'.
                    e.ListFilterParameter.Filter = string.Format(@"FOODID in (SELECT DISTINCT PFD.foodid FROM POS_FOODDEF PFD 
                                 INNER JOIN POS_FOODKIND PFK ON PFK.fid = PFD.KindNo 
                                 WHERE PFD.FFORBIDSTATUS = 'A' AND PFD.FDOCUMENTSTATUS = 'C' AND 
                                 PFK.DEPTID = {0})", deptId);
                    break;

                default:
                    break;
            }
        }

        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);

            switch (e.FieldKey.ToUpper())
            {
                case "FORGANIZATION":
                    DynamicObjectCollection collection = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
                    List<string> stockOrgId = new List<string>();
                    stockOrgId = collection.Select(o => o["Organization_Id"].ToString()).ToList();
                    string orgStr = string.Join(",", stockOrgId);
                    // The tree of shop days depends on the organizations, so a changed selection
                    // clears it and resets the head department. Re-picking the same set leaves
                    // both untouched.
                    if (oldOrganization != orgStr)
                    {
                        this.View.Model.DeleteEntryData("FDateTreeEntity");
                        oldOrganization = orgStr;
                        this.View.Model.SetValue("FDepartment", 0);
                        this.View.UpdateView("FDateTreeEntity");
                    }
                    break;
                case "FENTITYDEPARTMENT":
                case "FFOODID":
                    // A multi-row pick fills consecutive food rows from the current one through
                    // the shared batch helper. The index is passed by ref, so the helper can move
                    // it to the last filled row.
                    if (e.SelectRows.Count > 1)
                    {
                        int rowIndex = this.View.Model.GetEntryCurrentRowIndex("FFoodDetailEntity");
                        int index = rowIndex;
                        try
                        {
                            IxbeNo.DE.ServiceHelper.CommonServiceHelper.DoDataLookUpSetValueBatch(this.Context, this.View, e.FieldKey, "FENTITYDEPARTMENT", ref index, e.SelectRows);
                        }
                        finally
                        {
                            // The grid refresh and focus restore sit in finally so that the view
                            // still matches the model when the batch fill throws.
                            this.View.UpdateView("FFoodDetailEntity");
                            this.Model.SetEntryCurrentRowIndex("FFoodDetailEntity", rowIndex);
                            this.View.SetEntityFocusRow("FFoodDetailEntity", index);
                            this.View.GetFieldEditor<FieldEditor>(e.FieldKey, index).SetFocus();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 数据变化事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // The code's own writes set this flag so that their values are taken as they stand and
            // are not spread to other rows.
            if (finalDataChange)
            {
                //是程序引发的修改，不执行下面情况
                return;
            }

            switch (e.Field.Key.ToUpper())
            {
                case "FORGANIZATION":
                    // Depending on the edit path, the new organization value arrives either as a
                    // string array or as a list of strings, so both shapes are handled.
                    if (ObjectUtils.IsNullOrEmpty(e.NewValue))
                    {
                        return;
                    }
                    if (e.NewValue.GetType().Name == "String[]")
                    {
                        string[] strList = e.NewValue as String[];
                        // More than one ordering organization turns FDiscountByWy off and locks
                        // it. A single organization reloads per-day settings unless a reference
                        // organization already drives them.
                        if (strList.Count() > 1)
                        {
                            this.FinalSetValue("FDiscountByWy", false);
                            this.View.GetControl("FDiscountByWy").Enabled = false;
                        }
                        else if (this.View.Model.GetValue("FReferOtherOrgid") == null)
                        {
                            SetWyParam(Convert.ToInt64(strList[0]));
                        }
                    }
                    else
                    {
                        List<string> orgList = e.NewValue as List<string>;
                        if (orgList.Count() > 1)
                        {
                            this.FinalSetValue("FDiscountByWy", false);
                            this.View.GetControl("FDiscountByWy").Enabled = false;
                        }
                        else if (this.View.Model.GetValue("FReferOtherOrgid") == null)
                        {
                            SetWyParam(Convert.ToInt64(orgList[0]));
                        }
                    }
                    break;

                case "FREFEROTHERORGID":
                    // Clearing the reference organization falls back to the single ordering
                    // organization, if there is exactly one. Otherwise the per-day option is
                    // turned off.
                    if (ObjectUtils.IsNullOrEmpty(e.NewValue))
                    {
                        DynamicObjectCollection orgCol = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
                        List<string> orgIdList = orgCol.Select(p => p["Organization_Id"].ToString()).ToList();
                        if (orgIdList.Count == 1)
                        {
                            SetWyParam(Convert.ToInt64(orgCol.First()["Organization_Id"]));
                        }
                        else
                        {
                            this.FinalSetValue("FDiscountByWy", false);
                        }
                    }
                    else
                    {
                        SetWyParam(Convert.ToInt64(e.NewValue));
                    }
                    break;

                case "FDEPARTMENT":
                    if (e.NewValue != null)
                    {
                        // Picking any department turns the per-day option off and locks it.
                        // Clearing the department lets CaculateApplyType decide again.
                        if (e.NewValue.GetType().Name == "Int64" || e.NewValue.GetType().Name == "String[]")
                        {
                            if (Convert.ToBoolean(this.View.Model.GetValue("FDiscountByWy")))
                            {
                                this.FinalSetValue("FDiscountByWy", false);
                                this.View.GetControl("FDiscountByWy").Enabled = false;
                            }
                        }
                    }
                    if (e.NewValue == null)
                    {
                        CaculateApplyType();
                    }
                    break;
                case "FAPPLYGOODSDATE":
                    // A new apply date changes applyDays and the per-day estimates, so they are
                    // reloaded when exactly one ordering organization is set.
                    if (e.NewValue != null && Convert.ToDateTime(e.NewValue) != DateTime.MinValue)
                    {
                        DynamicObjectCollection applyOrgCol = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
                        if (applyOrgCol.Count == 1)
                        {
                            SetWyParam(Convert.ToInt64(applyOrgCol.First()["Organization_Id"]));
                        }
                    }
                    break;

                case "FESTIMATEAMT":
                    // Day amounts are scaled by new over old. For example, 1000 to 1200 gives 1.2,
                    // and a day of 400 becomes 480.00. Those day writes are not wrapped in
                    // FinalSetValue, so each one also raises the FDAYESTIMATEAMOUNT case below.
                    if (Convert.ToDecimal(e.OldValue) != 0)
                    {
                        SetDayEstimateAmountInfo(Convert.ToDecimal(e.NewValue) / Convert.ToDecimal(e.OldValue));
                    }
                    break;

                case "FSAFEPARAM":
                    // Day safe parameters are scaled by new over old, for example 1.0 to 1.5 gives
                    // 1.5. Each day write raises the FDAYSAFEPARAM case, which rescales that day's
                    // foods by the difference. BeforeUpdateValue keeps the new value above zero.
                    SetDayEstimateParamInfo(Convert.ToDecimal(e.NewValue) / Convert.ToDecimal(e.OldValue));
                    break;

                case "FCOEFFICIENT":
                    // The coefficient is the number of estimated days. Raising it from 2 to 4
                    // appends data for applyDate+2 and applyDate+3, and lowering it from 4 to 2
                    // removes those days. The flag mutes the head writes made while rows are added
                    // or removed.
                    finalDataChange = true;
                    if (Convert.ToInt16(e.NewValue) >= Convert.ToInt16(e.OldValue))
                    {
                        if (Convert.ToBoolean(this.View.Model.GetValue("FDiscountByWy")))
                        {
                            AddApplyDataWy(Convert.ToInt16(e.OldValue), Convert.ToInt16(e.NewValue));
                        }
                        else
                        {
                            AddApplyData(Convert.ToInt16(e.OldValue), Convert.ToInt16(e.NewValue));
                        }
                    }
                    else
                    {
                        RemoveApplyData(Convert.ToInt16(e.OldValue), Convert.ToInt16(e.NewValue));
                    }
                    finalDataChange = false;
                    break;

                case "FDISCOUNTBYWY":
                    if (Convert.ToBoolean(e.NewValue))
                    {
                        CaculateApplyType();
                    }
                    break;

                case "FDAYESTIMATEAMOUNT":
                    // That day's food rows are scaled by new over old, which is skipped when the
                    // old value is 0. The head then moves by the difference, for example 500 to
                    // 600 raises a head of 1500 to 1600.
                    if (Convert.ToDecimal(e.OldValue) != 0)
                    {
                        ChangeDayAmount(Convert.ToDecimal(e.NewValue) / Convert.ToDecimal(e.OldValue), e.Row);
                    }
                    this.FinalSetValue("FEstimateAMT", Convert.ToDecimal(this.Model.GetValue("FEstimateAMT")) + Convert.ToDecimal(e.NewValue) - Convert.ToDecimal(e.OldValue));
                    break;

                case "FDAYSAFEPARAM":
                    // The difference, not the ratio, is passed. For example, 1.0 to 1.1 adds 0.1
                    // to each food row's Muti for that date.
                    ChangeDaySafeParam(Convert.ToDecimal(e.NewValue) - Convert.ToDecimal(e.OldValue), e.Row);
                    break;

                case "FESTIMATESALEQTY":
                    decimal estimateSaleAMT = 0;
                    decimal oldEstimateSaleAMT = Convert.ToDecimal(this.Model.GetValue("FEstimateSaleAMT", e.Row));
                    decimal history_SaleAMT = Convert.ToDecimal(this.Model.GetValue("FHistorySaleAMT", e.Row));
                    decimal history_SaleQTY = Convert.ToDecimal(this.Model.GetValue("FHistorySaleQTY", e.Row));
                    // The price comes from the row's history amount over its history quantity when
                    // both are non-zero, and otherwise from the food's FPRICE. For example,
                    // history 40.00 over 8 at a new quantity of 10 gives 50.00.
                    if (history_SaleQTY != 0 && history_SaleAMT != 0)
                    {
                        estimateSaleAMT = Math.Round(Convert.ToDecimal(e.NewValue) * history_SaleAMT / history_SaleQTY, 2);
                    }
                    else
                    {
                        DynamicObject dyFood = this.Model.GetValue("FFoodId", e.Row) as DynamicObject;
                        decimal door_Price = Convert.ToDecimal(dyFood["FPRICE"]);
                        estimateSaleAMT = Math.Round(Convert.ToDecimal(e.NewValue) * door_Price, 2);
                    }
                    this.Model.SetValue("FEstimateSaleAMT", estimateSaleAMT, e.Row);
                    string sourceType = ((this.Model.GetValue("FSourceType", e.Row)).ToString());
                    // Rows of source "B" keep their own amount, but their changes do not reach the
                    // day or head totals.
                    if (sourceType == "B")
                    {
                        return;
                    }

                    // The change is added to the first day row with the same date and to the head
                    // total. The head write uses FinalSetValue so the FESTIMATEAMT case does not
                    // rescale every day.
                    decimal changeSaleAMT = estimateSaleAMT - oldEstimateSaleAMT;
                    DateTime changeDate = Convert.ToDateTime(this.Model.GetValue("FEntityDate", e.Row));
                    DynamicObjectCollection dayDyCol = this.Model.DataObject["DayAmtEntity"] as DynamicObjectCollection;
                    foreach (var item in dayDyCol)
                    {
                        if (Convert.ToDateTime(item["Date"]) == changeDate)
                        {
                            item["DayEstimateAmount"] = Convert.ToDecimal(item["DayEstimateAmount"]) + changeSaleAMT;
                            break;
                        }
                    }
                    this.View.UpdateView("FDayAmtEntity");
                    this.FinalSetValue("FEstimateAMT", Convert.ToDecimal(this.Model.GetValue("FEstimateAMT")) + changeSaleAMT);
                    break;

                default:
                    break;
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            switch (e.Key.ToUpper())
            {
                //改变单据日期时需要判定单据日期是否小于当前日期，如果小于则提示报错：预估日期需大于或等于当前日期
                case "FAPPLYGOODSDATE":
                    if (e.Value == null) break;
                    DateTime ApplyGoodsDate = DateTime.Parse(e.Value.ToString());
                    DateTime CurrentDate = DateTime.Now.Date;
                    // The apply date is compared with today's date at midnight, so today is
                    // allowed and any earlier day cancels the edit.
                    if (ApplyGoodsDate < CurrentDate)
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage("预估日期需大于或等于当前日期！");
                    }

                    break;

                case "FSAFEPARAM":
                case "FCOEFFICIENT":
                    // Zero or negative values are refused for both fields. The error message takes
                    // the field's display name from the business info.
                    if (Convert.ToDecimal(e.Value) <= 0)
                    {
                        e.Cancel = true;
                        Field field = this.View.BusinessInfo.GetField(e.Key);
                        this.View.ShowErrMessage(string.Format("{0}必须大于零！", field.Name));
                    }
                    break;
                default:
                    break;
            }
            base.BeforeUpdateValue(e);
        }

        private DataTable GetBillShopDay(DateTime StartTime, DateTime EndTime)
        {
            DynamicObjectCollection createOrgIdObj = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            DynamicObjectCollection departmentObj = this.View.Model.DataObject["Department"] as DynamicObjectCollection;

            // Returns one row per date for the selected organizations and departments, with the
            // SHOPMONTH, FDATE, FIsOpen and SHOPWEEKEN columns that ResetDateEntry reads.
            DataTable ret = UnitsApplyGoodsServiceHelper.GetBillShopDay(this.View.Context, StartTime, EndTime, null, createOrgIdObj, departmentObj);

            return ret;
        }

        private DataTable GetReferBillShopDay(DateTime StartTime, DateTime EndTime)
        {
            DynamicObject referOrgIdObj = this.View.Model.DataObject["ReferOtherOrgid"] as DynamicObject;

            // The same day query, run for the reference organization alone with no ordering
            // organizations or departments.
            DataTable ret = UnitsApplyGoodsServiceHelper.GetBillShopDay(this.View.Context, StartTime, EndTime, referOrgIdObj, null, null);

            return ret;
        }

        /// <summary>
        /// 根据起始日期和截至日期获取区间内所有日期
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        public void CreateDateTreeEntity(DateTime StartTime, DateTime EndTime)
        {
            // The ordering organizations' days are used unless a reference organization is set.
            DataTable createOrgBillDate = GetBillShopDay(StartTime, EndTime);
            DynamicObject referOrgIdObj = this.View.Model.GetValue("FReferOtherOrgid") as DynamicObject;
            DataTable EndBillDate = createOrgBillDate;
            if (referOrgIdObj != null)
            {
                bool createOrgHasBillData = false;
                // A day counts as having business when FIsOpen equals "有".
                DataRow[] droBill = createOrgBillDate.Select("FIsOpen ='有'");
                if (droBill.Length > 0)
                {
                    createOrgHasBillData = true;
                }
                DataTable ReferBillShopDay = GetReferBillShopDay(StartTime, EndTime);
                bool reOrgHasBillData = false;
                DataRow[] droReferBill = ReferBillShopDay.Select("FIsOpen ='有'");
                if (droReferBill.Length > 0)
                {
                    reOrgHasBillData = true;
                }
                // When the ordering organization has business days, the user is asked first.
                // Answering Yes rebuilds the tree from the reference organization, and No leaves
                // the tree as it was, because this path returns before ResetDateEntry.
                if (createOrgHasBillData)
                {
                    this.View.ShowMessage("要货组织有营业数据，是否继续参考其他组织?", MessageBoxOptions.YesNo, msgResult =>
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {
                            if (!reOrgHasBillData)
                            {
                                this.View.ShowErrMessage("历史起止时间范围内，参考组织无营业数据！", "", MessageBoxType.Notice);
                            }
                            EndBillDate = ReferBillShopDay;
                            ResetDateEntry(EndBillDate);
                        }
                    });
                    return;
                }
                // With no business days of its own, the reference organization's days are used
                // without asking. The user is warned if those are empty as well.
                if (!reOrgHasBillData)
                {
                    this.View.ShowErrMessage("历史起止时间范围内，参考组织无营业数据！", "", MessageBoxType.Notice);
                }
                EndBillDate = ReferBillShopDay;
            }
            ResetDateEntry(EndBillDate);
        }

        private void ResetDateEntry(DataTable EndBillDate)
        {
            string oldMonth = "";
            int dayNumber = EndBillDate.Rows.Count;
            // The entry is emptied first, so row i of the table becomes row i of the entry.
            this.View.Model.DeleteEntryData("FDateTreeEntity");
            for (int i = 0; i < dayNumber; i++)
            {
                this.View.Model.CreateNewEntryRow("FDateTreeEntity");
                // The month is written only on the first row of each month, which groups the
                // following days under it. For example, three days in one month and two in the
                // next fill the month cell on rows 0 and 3.
                if (oldMonth != EndBillDate.Rows[i]["SHOPMONTH"].ToString())
                {
                    this.View.Model.SetValue("FSHOPMONTH", EndBillDate.Rows[i]["SHOPMONTH"].ToString(), i);
                    oldMonth = EndBillDate.Rows[i]["SHOPMONTH"].ToString();
                }
                this.View.Model.SetValue("FSHOPDATE", EndBillDate.Rows[i]["FDATE"].ToString(), i);
                this.View.Model.SetValue("FIsOpen", EndBillDate.Rows[i]["FIsOpen"].ToString(), i);
                this.View.Model.SetValue("FSHOPWEEKCN", EndBillDate.Rows[i]["SHOPWEEKEN"].ToString(), i);
            }
            this.View.UpdateView("FDateTreeEntity");
        }

        /// <summary>
        /// 是否选中日期
        /// </summary>
        /// <returns></returns>
        public bool GetSelectDate()
        {
            DynamicObjectCollection dayCol = this.View.Model.DataObject["DateTreeEntity"] as DynamicObjectCollection;

            billShopDayList.Clear();
            for (int i = 0; i < dayCol.Count; i++)
            {
                // A checked day that is not open ("有") is ignored, so checking only closed days
                // returns false.
                if ((dayCol[i]["CheckBox"]).ToString().ToLowerInvariant() == "true" && (dayCol[i]["IsOpen"]).ToString().Equals("有"))
                {
                    billShopDayList.Add((dayCol[i]["SHOPDATE"]).ToString());
                }
            }
            if (billShopDayList.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据所选要货组织，判定订货方式
        /// </summary>
        private void CaculateApplyType()
        {
            DynamicObjectCollection creatOrgObj = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            DynamicObject referOrgObj = this.View.Model.DataObject["ReferOtherOrgid"] as DynamicObject;

            // A set reference organization takes precedence. With several ordering organizations
            // and no reference, nothing changes.
            if (referOrgObj != null)
            {
                //参考组织有值，取参考组织的
                SetWyParam(referOrgObj.GetDynamicValue<long>("Id", 0));
            }
            else
            {
                if (creatOrgObj.Count == 1)
                {
                    SetWyParam(creatOrgObj.First().GetDynamicValue<long>("Organization_Id", 0));
                }
            }
        }

        /// <summary>
        /// 食万订货参数设置
        /// </summary>
        /// <param name="orgId"></param>
        private void SetWyParam(long orgId)
        {
            // applyDate and applyDays are overwritten here, so each call moves the dates that
            // later steps work on.
            applyDate = Convert.ToDateTime(this.View.Model.GetValue("FApplyGoodsDate"));
            applyDays = UnitsApplyGoodsServiceHelper.GetWyEstimateApplyDay(this.Context, orgId, applyDate);

            DynamicObjectCollection dyCol = UnitsApplyGoodsServiceHelper.GetWyEstimateAmount(this.Context, orgId, applyDate, applyDays);

            try
            {
                finalDataChange = true;
                // When there are no per-day estimates, the option is turned off and locked, and
                // the reference dates are left alone.
                if (dyCol == null || dyCol.Count == 0)
                {
                    this.View.Model.SetValue("FDiscountByWy", false);
                    this.View.GetControl("FDiscountByWy").Enabled = false;
                    this.View.UpdateView("FDiscountByWy");
                    return;
                }
                // The flag, set above and cleared in finally, keeps this write from re-entering
                // the FDISCOUNTBYWY case, which would call SetWyParam again.
                this.View.Model.SetValue("FDiscountByWy", true);
                this.View.GetControl("FDiscountByWy").Enabled = true;
                this.View.UpdateView("FDiscountByWy");
            }
            finally
            {
                finalDataChange = false;
            }
            //设置参考日期

            DateTime chargedate = Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetSystemDateTime(this.Context);
            // The reference range ends yesterday by the system date and spans the FREFERDAYS of
            // the first estimate row. For example, 7 gives yesterday minus 6 through yesterday,
            // seven days in all.
            DateTime endDate = Convert.ToDateTime(chargedate.ToShortDateString()).AddDays(-1);
            DateTime beginDate = endDate.AddDays(-dyCol.First().GetDynamicValue<int>("FREFERDAYS", 0) + 1);
            this.View.Model.SetValue("FStartDate", beginDate);
            this.View.Model.SetValue("FEndDate", endDate);
            this.View.UpdateView("FStartDate");
            this.View.UpdateView("FEndDate");
        }

        /// <summary>
        /// 食万订货日期转化防真
        /// </summary>
        public void FirstStepWy()
        {
            // The first ordering organization receives the rows. The reference organization, when
            // set, supplies the food and day estimates.
            DynamicObjectCollection orgCol = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            long stockOrgId = Convert.ToInt64(orgCol.First()["Organization_Id"]);

            long referOrgId = stockOrgId;
            DynamicObject referOrgObj = this.View.Model.GetValue("FReferOtherOrgid") as DynamicObject;
            if (referOrgObj != null)
            {
                referOrgId = Convert.ToInt64(referOrgObj["Id"]);
            }

            IxbeNo.DE.Contracts.ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            //是否使用大数据
            bool useBigData = Convert.ToBoolean(commonService.
                GetSystemProfile(this.Context, stockOrgId, "JALMEREN_SCMS_EstimateSystemParameter", "FUseBigData", false));

            // With big data on, missing estimate amounts are refreshed before the foods and day
            // amounts are fetched below.
            if (useBigData)
            {
                this.goToGetBigDataEstimateAmt = true;
                CaculateBigDataEstimateAmt(referOrgId);
            }

            DynamicObjectCollection foodCol = UnitsApplyGoodsServiceHelper.GetWyEstimateFood(this.Context, referOrgId, stockOrgId, foodFilter, applyDate, applyDays);
            DynamicObjectCollection feastOrderFoodDyCol = null;
            if (selectFidList.Count > 0)
            {
                feastOrderFoodDyCol = UnitsApplyGoodsServiceHelper.GetFeastOrderFoodQty(this.View.Context, selectFidList, applyDate, applyDays);
            }

            // FoodDataValid throws when there are neither estimate foods nor scheme foods, and the
            // step change stops there.
            FoodDataValid(referOrgObj, foodCol, feastOrderFoodDyCol);

            decimal history_OtherOrgAvgAMT = 0; //其他组织带入的历史平均销售额
            this.View.Model.DeleteEntryData("FFoodDetailEntity");
            // Food rows are rebuilt from index 0. history_OtherOrgAvgAMT collects the history
            // amount of every added row, including scheme foods merged next.
            this.SetFoodWyEstimateData(foodCol, stockOrgId, 0, ref history_OtherOrgAvgAMT);
            //如果有菜品，再加上
            if (feastOrderFoodDyCol != null)
            {
                this.SetFeastOrderFoodData(feastOrderFoodDyCol, stockOrgId, ref history_OtherOrgAvgAMT);
            }
            DynamicObjectCollection referDayCol = UnitsApplyGoodsServiceHelper.GetWyEstimateAmount(this.Context, referOrgId, applyDate, applyDays);

            // The reference organization's FREFERDAYS becomes the head shop-day count.
            int safeParam = Convert.ToInt16(referDayCol.First()["FREFERDAYS"]);

            // The history average is the collected amount over applyDays, for example 3000 over 2
            // days gives 1500.00. The head total starts at 0, and SetSafeParame fills it in.
            SetHeadEstimateData(safeParam, Math.Round((history_OtherOrgAvgAMT / applyDays), 2), applyDays, 0);
            this.View.Model.DeleteEntryData("FDayAmtEntity");
            SetWyDayEstimateData(referDayCol, stockOrgId, 0);

            // DateTime.MinValue asks SetInitInfluence to load and apply factors for every day from
            // applyDate.
            SetInitInfluence(stockOrgId, DateTime.MinValue);
        }

        public void FirstStep(List<string> BillShopDay)
        {
            // This path never uses big data, so a flag left on from a per-day run is cleared.
            this.goToGetBigDataEstimateAmt = false;
            DynamicObjectCollection createOrgIdObj = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            List<long> listOrgID = createOrgIdObj.Select(p => p.GetDynamicValue<long>("Organization_Id", 0)).ToList();
            long stockOrgId = listOrgID.First();
            DynamicObject referOrgIdObj = this.View.Model.GetValue("FReferOtherOrgid") as DynamicObject;
            DynamicObjectCollection departmentObj = this.View.Model.DataObject["Department"] as DynamicObjectCollection;

            // Groups the history sales of the selected shop days by food, optionally for the
            // reference organization, with the food filter from the scheme.
            DynamicObjectCollection foodCol = UnitsApplyGoodsServiceHelper.GetBillFoodGroupBy(this.View.Context, BillShopDay, referOrgIdObj, createOrgIdObj, departmentObj, applyDate, applyDays, foodFilter);
            DynamicObjectCollection feastOrderFoodDyCol = null;
            if (selectFidList.Count > 0)
            {
                feastOrderFoodDyCol = UnitsApplyGoodsServiceHelper.GetFeastOrderFoodQty(this.View.Context, selectFidList, applyDate, applyDays);
            }

            FoodDataValid(referOrgIdObj, foodCol, feastOrderFoodDyCol);

            Dictionary<long, decimal> dicDate_EstimateSaleAMT = new Dictionary<long, decimal>();
            this.View.Model.DeleteEntryData("FFoodDetailEntity");
            // The dictionary is keyed by organization id, despite its name, and holds each
            // organization's summed history amount.
            SetFoodEstimateData(foodCol, 0, ref dicDate_EstimateSaleAMT);

            decimal total_SaleAMT = dicDate_EstimateSaleAMT.Sum(p => p.Value);
            if (feastOrderFoodDyCol != null)
            {
                this.SetFeastOrderFoodData(feastOrderFoodDyCol, stockOrgId, ref total_SaleAMT);
            }
            // The head average is the total over applyDays, scheme foods included. For example,
            // 1800 over 3 days gives 600.00.
            decimal avg_OtherOrgSaleAmt = Math.Round(total_SaleAMT / applyDays, 2);  //所有单日平均营业额的先用了其他组织的，如果没有才变成这次的预估营业额
            // The number of selected shop days becomes the head shop-day count.
            SetHeadEstimateData(BillShopDay.Count, avg_OtherOrgSaleAmt, applyDays, 0);

            this.View.Model.DeleteEntryData("FDayAmtEntity");
            if (dicDate_EstimateSaleAMT.Count > 0)
            {
                var dateSort = dicDate_EstimateSaleAMT.OrderBy(p => p.Key);
                foreach (var item in dateSort)
                {
                    // Each organization gets applyDays day rows, ordered by organization id, each
                    // with an equal share. For example, 900 over 3 days gives three rows of 300.00
                    // on applyDate, +1 and +2.
                    decimal curDayAMT = Math.Round(item.Value / applyDays, 2);
                    for (int i = 0; i < applyDays; i++)
                    {
                        int newRow = this.View.Model.GetEntryRowCount("FDayAmtEntity");
                        this.View.Model.CreateNewEntryRow("FDayAmtEntity");
                        this.View.Model.SetValue("FDayOrgId", item.Key, newRow);
                        this.View.Model.SetValue("FDate", applyDate.AddDays(i), newRow);
                        this.View.Model.SetValue("FReferAmount", curDayAMT, newRow);
                    }
                }
            }
            else if (feastOrderFoodDyCol != null)
            {
                // When history gives no foods but schemes do, one day row per scheme estimate date
                // is written for the first organization, carrying that date's summed scheme
                // amount.
                var dateSum = feastOrderFoodDyCol.GroupBy(p => p.GetDynamicValue<DateTime>("FESTIMATEDATE", new DateTime())).OrderBy(s => s.Key);
                int rowIndex = 0;
                foreach (var item in dateSum)
                {
                    decimal curDayAMT = item.Sum(p => p.GetDynamicValue<decimal>("AMT", 0));
                    this.View.Model.CreateNewEntryRow("FDayAmtEntity");
                    this.View.Model.SetValue("FDayOrgId", stockOrgId, rowIndex);
                    this.View.Model.SetValue("FDate", item.Key, rowIndex);
                    this.View.Model.SetValue("FReferAmount", curDayAMT, rowIndex);
                    rowIndex++;
                }
            }

            SetInitInfluence(stockOrgId, DateTime.MinValue);
        }

        /// <summary>
        /// 依据日期之前，下一步和上一步之间操作
        /// </summary>
        /// <param name="oldApplyDays"></param>
        /// <param name="newApplyDays"></param>
        private void AddApplyDataWy(int oldApplyDays, int newApplyDays)
        {
            // Appends the newly added days for the per-day path. The organization is read from the
            // first day row dated applyDate, so step one must already have created that row.
            DynamicObjectCollection dayDyCol = this.Model.DataObject["DayAmtEntity"] as DynamicObjectCollection;
            DynamicObjectCollection foodDyCol = this.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            DynamicObject oldDyFood = dayDyCol.Where(p => p.GetDynamicValue<DateTime>("Date", new DateTime()) == applyDate).First();
            long stockOrgId = oldDyFood.GetDynamicValue<long>("DayOrgId_Id", 0);
            long referOrgId = stockOrgId;
            DynamicObject referOrgObj = this.View.Model.GetValue("FReferOtherOrgid") as DynamicObject;
            if (referOrgObj != null)
            {
                referOrgId = Convert.ToInt64(referOrgObj["Id"]);
            }

            // Only the added range is fetched: it starts at applyDate plus the old count and spans
            // new minus old days.
            DynamicObjectCollection foodCol = UnitsApplyGoodsServiceHelper.GetWyEstimateFood(this.Context, referOrgId, stockOrgId, foodFilter, applyDate.AddDays(oldApplyDays), newApplyDays - oldApplyDays);

            List<string> noReplyDay = new List<string>();
            if (foodCol == null)
            {
                for (int i = oldApplyDays; i < newApplyDays; i++)
                {
                    noReplyDay.Add(applyDate.AddDays(i).ToShortDateString());
                }
                return;
            }
            for (int i = oldApplyDays; i < newApplyDays; i++)
            {
                DateTime date = applyDate.AddDays(i);
                if (foodCol.Any(p => p.GetDynamicValue<DateTime>("FESTIMATEDATE", new DateTime()) == date))
                {
                    continue;
                }
                noReplyDay.Add(date.ToShortDateString());
            }
            // If any added date has no estimate food, the user is notified and none of the added
            // dates get rows.
            if (noReplyDay.Count > 0)
            {
                this.View.ShowNotificationMessage(string.Format("对应组织在日期【{0}】无有效预估营业额或食品万元用量数据！\r\n请先计算对应日期的预估营业额及食品万元用量再进行订货！", string.Join(",", noReplyDay)), "", MessageBoxType.Notice);
                return;
            }

            // New food rows are appended after the existing ones.
            int foodRowStartIndex = this.View.Model.GetEntryRowCount("FFoodDetailEntity");
            decimal curAvgHistorylAMT = 0;//带进来的食品有历史销售。且不是其他组织的

            SetFoodWyEstimateData(foodCol, stockOrgId, foodRowStartIndex, ref curAvgHistorylAMT);

            var dateSum = foodCol.GroupBy(p => Convert.ToDateTime(p["FESTIMATEDATE"])).Select(g => new { Key = g.Key, Value = g.Sum(p => Convert.ToDecimal(p["AMT"])) });

            decimal oldhistoryAMT = Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT"));
            // The history average is re-weighted over the new day count. For example, an average
            // of 1000 over 2 days plus 1300 added over 3 days gives (2000 + 1300) / 3 = 1100.00.
            this.View.Model.SetValue("FHistoryAvgAMT", Math.Round((oldhistoryAMT * oldApplyDays + curAvgHistorylAMT) / newApplyDays, 2));

            int dayRowStartIndex = this.View.Model.GetEntryRowCount("FDayAmtEntity");
            // Each added date gets a day row whose reference amount is the sum of its foods' AMT
            // and whose estimate starts at 0. SetInitInfluence then applies that date's factors.
            foreach (var item in dateSum)
            {
                this.View.Model.CreateNewEntryRow("FDayAmtEntity");
                this.View.Model.SetValue("FDayOrgId", stockOrgId, dayRowStartIndex);
                this.View.Model.SetValue("FDate", item.Key, dayRowStartIndex);
                this.View.Model.SetValue("FReferAmount", item.Value, dayRowStartIndex);
                this.View.Model.SetValue("FDayEstimateAmount", 0, dayRowStartIndex);

                SetInitInfluence(stockOrgId, item.Key);
                dayRowStartIndex++;
            }
        }

        /// <summary>
        /// 非食万订货日期转化防真
        /// </summary>
        private void AddApplyData(int oldApplyDays, int newApplyDays)
        {
            // Appends days one by one for the history path. Unlike the per-day path, a date
            // without data is skipped and reported, while the other dates are still added.
            DynamicObjectCollection createOrgIdObj = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            long stockOrgId = Convert.ToInt64(createOrgIdObj.First()["Organization_Id"]);
            DynamicObject referOrgIdObj = this.View.Model.GetValue("FReferOtherOrgid") as DynamicObject;
            DynamicObjectCollection departmentObj = this.View.Model.DataObject["Department"] as DynamicObjectCollection;

            List<string> noReplyDay = new List<string>();
            decimal curAvgHistorylAMT = 0;//带进来的食品有历史销售。且不是其他组织的
            for (int i = oldApplyDays; i < newApplyDays; i++)
            {
                int foodRowStartIndex = this.View.Model.GetEntryRowCount("FFoodDetailEntity");
                int dayRowStartIndex = this.View.Model.GetEntryRowCount("FDayAmtEntity");

                // Each added date reuses the selected shop days as history, with the date shifted
                // to applyDate+i.
                DynamicObjectCollection foodCol = UnitsApplyGoodsServiceHelper.GetBillFoodGroupBy(this.View.Context, billShopDayList, referOrgIdObj, createOrgIdObj, departmentObj, applyDate.AddDays(i), applyDays, foodFilter);
                if (foodCol == null)
                {
                    noReplyDay.Add(applyDate.AddDays(i).ToShortDateString());
                    continue;
                }

                Dictionary<long, decimal> dicDate_EstimateSaleAMT = new Dictionary<long, decimal>();
                SetFoodEstimateData(foodCol, foodRowStartIndex, ref dicDate_EstimateSaleAMT);

                var dateSort = dicDate_EstimateSaleAMT.OrderBy(p => p.Key);
                // One day row per organization for the date, with that organization's summed
                // history amount as the reference amount.
                foreach (var item in dateSort)
                {
                    this.View.Model.CreateNewEntryRow("FDayAmtEntity");
                    this.View.Model.SetValue("FDayOrgId", item.Key, dayRowStartIndex);
                    this.View.Model.SetValue("FDate", applyDate.AddDays(i), dayRowStartIndex);
                    this.View.Model.SetValue("FReferAmount", item.Value, dayRowStartIndex);
                    dayRowStartIndex++;
                }
                SetInitInfluence(stockOrgId, applyDate.AddDays(i));
                curAvgHistorylAMT += dicDate_EstimateSaleAMT.Sum(p => p.Value);
            }
            decimal oldhistoryAMT = Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT"));
            // Same re-weighting as the per-day path: the old average times the old count, plus the
            // added history, over the new count.
            this.View.Model.SetValue("FHistoryAvgAMT", Math.Round((oldhistoryAMT * oldApplyDays + curAvgHistorylAMT) / newApplyDays, 2));
            if (noReplyDay.Count > 0)
            {
                this.View.ShowNotificationMessage(string.Format("对应组织在日期【{0}】无有效预估营业额或食品万元用量数据！\r\n请先计算对应日期的预估营业额及食品万元用量再进行订货！", string.Join(",", noReplyDay)), "", MessageBoxType.Notice);
            }
        }

        /// <summary>
        /// 非食万订货日期转化防真
        /// </summary>
        private void RemoveApplyData(int oldApplyDays, int newApplyDays)
        {
            DynamicObjectCollection dayEstimateDyCol = this.Model.DataObject["DayAmtEntity"] as DynamicObjectCollection;
            DynamicObjectCollection foodDyCol = this.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;

            List<DateTime> dateList = new List<DateTime>();
            // Collects the removed dates from applyDate+new up to, but not including,
            // applyDate+old. For example, old 4 and new 2 remove applyDate+2 and applyDate+3.
            for (int i = newApplyDays; i < oldApplyDays; i++)
            {
                DateTime curDate = applyDate.AddDays(i);
                dateList.Add(curDate);
            }

            List<DynamicObject> lstRemove = foodDyCol.Where(p => dateList.Contains(p.GetDynamicValue<DateTime>("EntityDate", new DateTime()))).ToList();
            lstRemove.ForEach(p => foodDyCol.Remove(p));

            lstRemove = dayEstimateDyCol.Where(p => dateList.Contains(p.GetDynamicValue<DateTime>("Date", new DateTime()))).ToList();
            lstRemove.ForEach(p => dayEstimateDyCol.Remove(p));

            // The estimates of the removed day rows are taken off the head total. The caller keeps
            // finalDataChange on, so this write does not rescale the remaining days.
            decimal changeAMT = lstRemove.Sum(p => p.GetDynamicValue<decimal>("DayEstimateAmount", 0));
            decimal newEstimateAMT = Convert.ToDecimal(this.View.Model.GetValue("FEstimateAMT")) - changeAMT;
            this.View.Model.SetValue("FEstimateAMT", newEstimateAMT);

            // Food rows are renumbered from 1 after removal so the sequence has no gaps.
            int rowIndex = 1;
            foreach (var item in foodDyCol)
            {
                item["SEQ"] = rowIndex;
                rowIndex++;
            }

            this.View.UpdateView("FDayAmtEntity");
            this.View.UpdateView("FFoodDetailEntity");
        }

        /// <summary>
        /// 设置单据头的预估数据
        /// </summary>
        /// <param name="referDays">参考天数</param>
        /// <param name="historyAvgAMT">历史平均销售额</param>
        /// <param name="estimateDays">预估天数</param>
        /// <param name="estimateAMT">预估销售额</param>
        private void SetHeadEstimateData(int referDays, decimal historyAvgAMT, int estimateDays, decimal estimateAMT)
        {
            // The caller has finalDataChange on, so these writes, FCoefficient and FEstimateAMT
            // included, do not run their DataChanged cases.
            this.View.Model.SetValue("FShopDayCount", referDays);
            this.View.Model.SetValue("FHistoryAvgAMT", historyAvgAMT);
            this.View.Model.SetValue("FCoefficient", estimateDays);
            this.View.Model.SetValue("FEstimateAMT", estimateAMT);
        }

        /// <summary>
        /// 生成日预估营业额
        /// </summary>
        /// <param name="dayDyCol"></param>
        /// <param name="orgId"></param>
        /// <param name="startRowIndex"></param>
        private void SetWyDayEstimateData(DynamicObjectCollection dayDyCol, long orgId, int startRowIndex)
        {
            // One day row per estimate row, starting at startRowIndex. The day estimate starts at
            // 0 and is filled in by SetSafeParame.
            foreach (var item in dayDyCol)
            {
                this.View.Model.CreateNewEntryRow("FDayAmtEntity");
                this.View.Model.SetValue("FDayOrgId", orgId, startRowIndex);
                this.View.Model.SetValue("FDate", item["FESTIMATEDATE"], startRowIndex);
                this.View.Model.SetValue("FReferAmount", item["FESTIMATEAMOUNT"], startRowIndex);
                this.View.Model.SetValue("FDayEstimateAmount", 0, startRowIndex);


                startRowIndex++;
            }
        }

        /// <summary>
        /// 生成食品标准预估数据
        /// </summary>
        /// <param name="foodDyCol"></param>
        /// <param name="startRowIndex"></param>
        /// <param name="dicOrgId_HistoryAmt">用于计算出平均销售额</param>
        private void SetFoodEstimateData(DynamicObjectCollection foodDyCol, int startRowIndex, ref Dictionary<long, decimal> dicOrgId_HistoryAmt)
        {
            // A null food set adds nothing and leaves the amounts untouched.
            if (foodDyCol == null)
            {
                return;
            }

            // Rows whose sysOrCust is not "2" become detail rows. "1" gives source "C" and any
            // other value gives "A", with estimates starting equal to history.
            var foodWithOtherOrgData = foodDyCol.Where(p => p.GetDynamicValue<string>("sysOrCust", null) != "2");
            foreach (var item in foodWithOtherOrgData)
            {
                long orgId = item.GetDynamicValue<long>("FORGID", 0);
                DateTime curDate = (item.GetDynamicValue<DateTime>("applyDate", new DateTime()));
                decimal curHistoryQTY = item.GetDynamicValue<decimal>("QTY", 0);
                decimal curHistoryAMT = item.GetDynamicValue<decimal>("AMT", 0);
                // Each row's history amount is summed per organization into the caller's
                // dictionary, which FirstStep and AddApplyData use as per-organization totals.
                if (dicOrgId_HistoryAmt.ContainsKey(orgId))
                {
                    dicOrgId_HistoryAmt[orgId] += curHistoryAMT;
                }
                else
                {
                    dicOrgId_HistoryAmt.Add(orgId, curHistoryAMT);
                }

                this.View.Model.CreateNewEntryRow("FFoodDetailEntity");
                this.View.Model.SetValue("FEntityOrganization", orgId, startRowIndex);
                this.View.Model.SetValue("FEntityDepartment", item["FDEPTID"], startRowIndex);
                this.View.Model.SetValue("FFOODID", item["FOODID"], startRowIndex);
                this.View.Model.SetValue("FEntityDate", curDate, startRowIndex);

                if (((item["sysOrCust"]).ToString() == "1"))
                {
                    this.View.Model.SetValue("FSourceType", "C", startRowIndex);
                }
                else
                {
                    this.View.Model.SetValue("FSourceType", "A", startRowIndex);
                }

                this.View.Model.SetValue("FHistorySaleQTY", curHistoryQTY, startRowIndex);
                this.View.Model.SetValue("FHistorySaleAMT", curHistoryAMT, startRowIndex);
                this.View.Model.SetValue("FEstimateSaleQTY", curHistoryQTY, startRowIndex);
                this.View.Model.SetValue("FEstimateSaleAMT", curHistoryAMT, startRowIndex);

                startRowIndex++;
            }

            //之后处理自身组织的，如果该食品在自身也有历史日期时，则更新其万元用量，正常情况不可能没有。
            var foodWithSelfData = foodDyCol.Except(foodWithOtherOrgData);
            // The remaining "2" rows add no rows; their QTY is written to WyDosage of the first
            // "C" row with the same food and organization.
            if (foodWithSelfData == null || foodWithSelfData.Count() == 0)
            {
                return;
            }
            DynamicObjectCollection foodDetailDyCol = this.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            foreach (var item in foodWithSelfData)
            {
                long foodId = item.GetDynamicValue<long>("FOODID", 0);
                long orgId = item.GetDynamicValue<long>("FORGID", 0);

                foreach (var row in foodDetailDyCol)
                {
                    if (row.GetDynamicValue<string>("SourceType", null) == "C" &&
                       row.GetDynamicValue<long>("FoodId_Id", 0) == foodId &&
                       row.GetDynamicValue<long>("EntityOrganization_Id", 0) == orgId)
                    {
                        row["WyDosage"] = item.GetDynamicValue<decimal>("QTY", 0);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 食万订货，食品列表
        /// </summary>
        /// <param name="foodDyCol"></param>
        /// <param name="orgId"></param>
        /// <param name="startRowIndex"></param>
        private void SetFoodWyEstimateData(DynamicObjectCollection foodDyCol, long orgId, int startRowIndex, ref decimal historyAmt)
        {
            // Same as SetFoodEstimateData for per-day estimates, except that every row goes to the
            // given organization, the date comes from FESTIMATEDATE, and history amounts are
            // summed into one total.
            if (foodDyCol == null)
            {
                return;
            }
            var foodWithOtherOrgData = foodDyCol.Where(p => p.GetDynamicValue<string>("sysOrCust", null) != "2");
            decimal curHistoryQTY, curHistoryAMT;
            foreach (var item in foodWithOtherOrgData)
            {
                curHistoryQTY = Convert.ToDecimal(item["QTY"]);
                curHistoryAMT = Convert.ToDecimal(item["AMT"]);
                this.View.Model.CreateNewEntryRow("FFoodDetailEntity");
                this.View.Model.SetValue("FEntityOrganization", orgId, startRowIndex);
                this.View.Model.SetValue("FEntityDepartment", item["FDEPTID"], startRowIndex);
                this.View.Model.SetValue("FEntityDate", Convert.ToDateTime(item["FESTIMATEDATE"]), startRowIndex);
                this.View.Model.SetValue("FHistorySaleQTY", curHistoryQTY, startRowIndex);
                this.View.Model.SetValue("FHistorySaleAMT", curHistoryAMT, startRowIndex);

                historyAmt = historyAmt + curHistoryAMT;

                if (((item["sysOrCust"]).ToString() == "1"))
                {
                    this.View.Model.SetValue("FSourceType", "C", startRowIndex);
                }
                else
                {
                    this.View.Model.SetValue("FSourceType", "A", startRowIndex);
                }

                this.View.Model.SetValue("FFOODID", item["FOODID"], startRowIndex);
                this.View.Model.SetValue("FEstimateSaleQTY", curHistoryQTY, startRowIndex);
                this.View.Model.SetValue("FEstimateSaleAMT", curHistoryAMT, startRowIndex);

                startRowIndex++;
            }

            //之后处理自身组织的，如果该食品在自身也有历史日期时，则更新其万元用量，正常情况不可能没有。
            var foodWithSelfData = foodDyCol.Except(foodWithOtherOrgData);
            // Here the "2" rows are matched to "C" rows by food and date, not by organization.
            if (foodWithSelfData == null || foodWithSelfData.Count() == 0)
            {
                return;
            }
            DynamicObjectCollection foodDetailDyCol = this.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            foreach (var item in foodWithSelfData)
            {
                long foodId = item.GetDynamicValue<long>("FOODID", 0);
                DateTime estimateDate = item.GetDynamicValue<DateTime>("FESTIMATEDATE", new DateTime());
                foreach (var row in foodDetailDyCol)
                {
                    if (row.GetDynamicValue<string>("SourceType", null) == "C"
                       && row.GetDynamicValue<long>("FoodId_Id", 0) == foodId)
                    {
                        if (row.GetDynamicValue<DateTime>("EntityDate", new DateTime()) != estimateDate)
                        {
                            continue;
                        }
                        row["WyDosage"] = item.GetDynamicValue<decimal>("QTY", 0);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 本身有数据的把菜品合并，没有数据的新增行
        /// </summary>
        /// <param name="foodDyCol"></param>
        /// <param name="orgId"></param>
        /// <param name="historyAmt"></param>
        private void SetFeastOrderFoodData(DynamicObjectCollection foodDyCol, long orgId, ref decimal historyAmt)
        {
            List<DynamicObject> noHaveFoodList = new List<DynamicObject>();
            DynamicObjectCollection detailDyCol = this.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            // With existing rows, each scheme food is merged into a matching row. Document type
            // "1" matches rows of source "B", and other types match rows that are not "B", for the
            // same food and date.
            if (detailDyCol.Count > 0)
            {
                foreach (var item in foodDyCol)
                {
                    long foodId = item.GetDynamicValue<long>("FOODID", 0);
                    string documentType = item.GetDynamicValue<string>("FDOCUMENTTYPE", null);
                    DateTime estimateDate = (item.GetDynamicValue<DateTime>("FESTIMATEDATE", new DateTime()));

                    bool haveData = false;
                    if (documentType == "1")
                    {
                        haveData = detailDyCol.Any(p => p.GetDynamicValue<long>("FOODID_Id", 0) == foodId
                            && p.GetDynamicValue<string>("sourceType", null) == "B"
                            && p.GetDynamicValue<DateTime>("EntityDate", new DateTime()) == estimateDate);
                    }
                    else
                    {
                        haveData = detailDyCol.Any(p => p.GetDynamicValue<long>("FOODID_Id", 0) == foodId
                            && p.GetDynamicValue<string>("sourceType", null) != "B"
                            && p.GetDynamicValue<DateTime>("EntityDate", new DateTime()) == estimateDate);
                    }

                    if (!haveData)
                    {
                        noHaveFoodList.Add(item);
                        continue;
                    }

                    // The scheme quantity and amount are added to both history and estimate. For
                    // example, a row with 5 and 50.00 plus a scheme line with 2 and 20.00 becomes
                    // 7 and 70.00.
                    decimal foodQty = Convert.ToDecimal(item["QTY"]);
                    decimal foodAmt = Convert.ToDecimal(item["AMT"]);

                    DynamicObject oldDyRow = null;
                    if (item.GetDynamicValue<string>("FDOCUMENTTYPE", null) == "1")
                    {
                        oldDyRow = detailDyCol.Where(p => p.GetDynamicValue<long>("FOODID_Id", 0) == foodId
                            && p.GetDynamicValue<string>("sourceType", null) == "B"
                            && p.GetDynamicValue<DateTime>("EntityDate", new DateTime()) == estimateDate).First();
                    }
                    else if (item.GetDynamicValue<string>("FDOCUMENTTYPE", null) == "0")
                    {
                        oldDyRow = detailDyCol.Where(p => p.GetDynamicValue<long>("FOODID_Id", 0) == foodId
                            && p.GetDynamicValue<string>("sourceType", null) != "B"
                            && p.GetDynamicValue<DateTime>("EntityDate", new DateTime()) == estimateDate).First();
                    }
                    oldDyRow["HistorySaleQTY"] = oldDyRow.GetDynamicValue<decimal>("HistorySaleQTY", 0) + foodQty;
                    oldDyRow["HistorySaleAMT"] = Math.Round(oldDyRow.GetDynamicValue<decimal>("HistorySaleAMT", 0) + foodAmt, 2);
                    oldDyRow["EstimateSaleQTY"] = oldDyRow.GetDynamicValue<decimal>("EstimateSaleQTY", 0) + foodQty;
                    oldDyRow["EstimateSaleAMT"] = Math.Round(oldDyRow.GetDynamicValue<decimal>("EstimateSaleAMT", 0) + foodAmt, 2);
                    // Only non-"1" scheme lines count towards the history total used for the head
                    // average.
                    if (documentType != "1")
                    {
                        historyAmt += foodAmt;
                    }
                }
                this.View.UpdateView("FFoodDetailEntity");
            }
            else
            {
                // With no existing rows, every scheme line becomes a new row.
                noHaveFoodList = foodDyCol.ToList();
            }

            int rowIndex = this.Model.GetEntryRowCount("FFoodDetailEntity");
            foreach (var item in noHaveFoodList)
            {
                this.View.Model.CreateNewEntryRow("FFoodDetailEntity");
                this.View.Model.SetValue("FEntityOrganization", orgId, rowIndex);
                this.View.Model.SetValue("FEntityDepartment", item["FDEPTID"], rowIndex);
                this.View.Model.SetValue("FEntityDate", Convert.ToDateTime(item["FESTIMATEDATE"]), rowIndex);

                decimal foodQty = Convert.ToDecimal(item["QTY"]);
                decimal foodAmt = Convert.ToDecimal(item["AMT"]);
                // New type "1" lines become source "B" rows with zero history; other lines become
                // source "A" rows whose history equals the scheme quantity and amount.
                if (((item["FDOCUMENTTYPE"]).ToString() == "1"))
                {
                    this.View.Model.SetValue("FSourceType", "B", rowIndex);
                    this.View.Model.SetValue("FHistorySaleQTY", 0, rowIndex);
                    this.View.Model.SetValue("FHistorySaleAMT", 0, rowIndex);
                }
                else
                {
                    this.View.Model.SetValue("FSourceType", "A", rowIndex);
                    this.View.Model.SetValue("FHistorySaleQTY", foodQty, rowIndex);
                    this.View.Model.SetValue("FHistorySaleAMT", foodAmt, rowIndex);
                    historyAmt += foodAmt;
                }
                this.View.Model.SetValue("FFOODID", item["FOODID"], rowIndex);
                this.View.Model.SetValue("FEstimateSaleQTY", foodQty, rowIndex);
                this.View.Model.SetValue("FEstimateSaleAMT", foodAmt, rowIndex);

                rowIndex++;
            }
        }

        public void SelectWeek()
        {
            // FSelectWeek holds comma-separated weekday numbers, and every day row is unticked
            // before matching, so days outside the selection end up unchecked.
            string[] selectWeek = (this.View.Model.GetValue("FSelectWeek")).ToString().Split(',');
            DynamicObjectCollection dayCol = this.View.Model.DataObject["DateTreeEntity"] as DynamicObjectCollection;
            for (int i = 0; i < dayCol.Count; i++)
            {
                this.View.Model.SetValue("FCheckBox", false, i);
                for (int a = 0; a < selectWeek.Length; a++)
                {
                    // Numbers 1 to 7 match the weekday labels from Monday to Sunday. A row is
                    // ticked once any selected number matches its label.
                    if ((((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期一" && selectWeek[a] == "1")
                         || ((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期二" && selectWeek[a] == "2")
                         || ((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期三" && selectWeek[a] == "3")
                         || ((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期四" && selectWeek[a] == "4")
                         || ((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期五" && selectWeek[a] == "5")
                         || ((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期六" && selectWeek[a] == "6")
                         || ((dayCol[i]["SHOPWEEKCN"]).ToString() == "星期日" && selectWeek[a] == "7")))
                    {
                        this.View.Model.SetValue("FCheckBox", true, i);
                        break;
                    }
                }
            }
        }

        public bool SecondStep()
        {
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodDetailEntity");
            DynamicObjectCollection foodDyCol = View.Model.GetEntityDataObject(entity);
            // Every food row, "B" rows included, is sent with its estimated quantity as the sales
            // to split into materials.
            List<FoodInfo> sale_FoodInfo = foodDyCol.Select(p => new FoodInfo()
            {
                FOrgID = Convert.ToInt64(p["EntityOrganization_Id"]),
                FDeptID = Convert.ToInt64(p["EntityDepartment_Id"]),
                FFoodID = Convert.ToInt64(p["FOODID_Id"]),
                FQty = Convert.ToDecimal(p["EstimateSaleQTY"])
            }).ToList();

            DynamicObjectCollection organizationObj = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            List<long> applyOrgIds = organizationObj.Select(p => Convert.ToInt64(p["Organization_Id"])).ToList();

            // A new GUID is stored before the service call, and it tags every bill that
            // GetMaterialGroupBy creates.
            GUIDStr = Guid.NewGuid().ToString();
            decimal initEstimateToSale = 1;
            bool succ = UnitsApplyGoodsServiceHelper.GetMaterialGroupBy(this.View.Context, sale_FoodInfo, applyOrgIds, materialFilter, GUIDStr, applyDate, initEstimateToSale);
            return succ;
        }

        public bool CancelSecondStep()
        {
            // WizardStepChanging takes a false result to mean some generated bills were already
            // audited and keeps them.
            return UnitsApplyGoodsServiceHelper.CancelGetMaterialGroupBy(this.View.Context, GUIDStr);
        }

        /// <summary>
        /// 显示价格影响因子
        /// </summary>
        private void showFilterForm()
        {
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "DE_SchemeSelectFilter";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            parameter.ParentPageId = this.View.PageId;
            // Only a returned FilterParameter is applied; closing the form without one leaves
            // every field as it was.
            this.View.ShowForm(parameter, (result) =>
            {
                if (result.ReturnData != null)
                {
                    FilterParameter filterObj = result.ReturnData as FilterParameter;

                    this.GetWhere(filterObj);
                }
            });
        }

        /// <summary>
        /// 显示影响因子
        /// </summary>
        private void showFoodSaleFilterForm()
        {
            // The flag and the list are reset before the picker opens, so cancelling it leaves
            // step one needing checked days.
            btNextState = false;
            selectFidList.Clear();
            ListShowParameter parameter = new ListSelBillShowParameter();
            parameter.FormId = "DE_MDYGSPXLFA";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            parameter.ParentPageId = this.View.PageId;
            parameter.IsLookUp = true;
            parameter.MultiSelect = true;
            parameter.IsShowUsed = false;
            parameter.PageId = Guid.NewGuid().ToString();
            parameter.IsShowApproved = false;
            parameter.IsIsolationOrg = false;

            parameter.ListType = ((int)(BillListType.CurOrgBillList));
            // Only schemes of the current organization whose FCANCELSTATUS is 'A' and FBILLSTATUS
            // is 'C' are listed.
            parameter.ListFilterParameter.Filter = string.Format("FOrgId= {0} AND FCANCELSTATUS='A' AND FBILLSTATUS='C'", this.Context.CurrentOrganizationInfo.ID);
            this.View.ShowForm(parameter, result =>
            {
                if (result != null)
                {
                    if (result.ReturnData != null)
                    {
                        if ((result.ReturnData as ListSelectedRowCollection).Count > 0)
                        {
                            foreach (ListSelectedRow lsr in (result.ReturnData as ListSelectedRowCollection))
                            {
                                // Each picked row's primary key is parsed as a long into
                                // selectFidList.
                                selectFidList.Add(long.Parse(lsr.PrimaryKeyValue));
                            }
                            btNextState = true;
                        }
                    }
                }
            });
        }

        private void showParamFilterForm()
        {
            // Factors are edited for the first ordering organization and for the date of the
            // focused day row.
            DynamicObjectCollection organizationObj = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
            long orgId = Convert.ToInt64(organizationObj.First()["Organization_Id"]);
            int entryRow = this.View.GetControl<EntryGrid>("FDayAmtEntity").GetFocusRowIndex();
            DateTime estimateDate = Convert.ToDateTime(this.View.Model.GetValue("FDate", entryRow));
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "JALMEREN_InfluenceFactor";
            parameter.Caption = "影响因子";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            parameter.CustomParams.Add("orgId", orgId.ToString());
            parameter.CustomComplexParams.Add("estimateDate", estimateDate);
            // Only the factors already applied to that date are passed in, so the form starts from
            // them.
            parameter.CustomComplexParams.Add("influenceFactorArgList", influenceFactorArgList.Where(p => p.EstimateDate == estimateDate).ToList());
            parameter.ParentPageId = this.View.PageId;

            this.View.ShowForm(parameter, (result) =>
            {
                if (result.ReturnData != null)
                {
                    List<InfluenceFactorArg> lstArg = result.ReturnData as List<InfluenceFactorArg>;
                    try
                    {
                        // SetSafeParame recalculates only that date. The flag keeps its head and
                        // day writes from running the rescaling cases, and finally refreshes the
                        // view even when it throws.
                        finalDataChange = true;
                        SetSafeParame(lstArg, estimateDate);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("设置安全系数出错！\r\n{0}", ex.Message));
                    }
                    finally
                    {
                        finalDataChange = false;

                        this.View.UpdateView("FSafeParam");
                        this.View.UpdateView("FEstimateAMT");
                        this.View.UpdateView("FFoodDetailEntity");
                        this.View.UpdateView("FDayAmtEntity");
                    }
                }
            });
        }

        /// <summary>
        /// 设置初始影响因子
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="estimateDate"></param>
        private void SetInitInfluence(long orgId, DateTime estimateDate)
        {
            DynamicObjectCollection influenceDyCol = null;
            // DateTime.MinValue loads factors for all applyDays from applyDate, and any other date
            // loads that single day.
            if (estimateDate == DateTime.MinValue)
            {
                influenceDyCol = UnitsApplyGoodsServiceHelper.GetFoodInfluence(this.Context, orgId, applyDate, applyDays, true);
            }
            else
            {
                influenceDyCol = UnitsApplyGoodsServiceHelper.GetFoodInfluence(this.Context, orgId, estimateDate, 1, true);
            }

            List<InfluenceFactorArg> lstArg = new List<InfluenceFactorArg>();
            if (influenceDyCol != null)
            {
                foreach (var item in influenceDyCol)
                {
                    // Factors whose FNatureCompute is "0" are dropped and never reach the
                    // calculation.
                    if ((item["FNatureCompute"]).ToString() == "0")
                    {
                        continue;
                    }
                    InfluenceFactorArg arg = new InfluenceFactorArg();
                    arg.InfluenceFactor = ((item["FSENAME"]).ToString());
                    arg.EffectValue = Convert.ToDecimal(item["FEFFECTVALUE"]);
                    arg.EntryText = ((item["FENTRYID"]).ToString());
                    arg.Type = ((item["FDataType"]).ToString());
                    arg.NatureCompute = ((item["FNatureCompute"]).ToString());
                    arg.EstimateDate = Convert.ToDateTime(item["EstimateDate"]);
                    arg.SpecialType = ((item["SpecialType"]).ToString());
                    arg.EventName = ((item["EventName"]).ToString());
                    lstArg.Add(arg);
                }
            }

            // Even an empty list goes through SetSafeParame, so the default day parameters and the
            // day totals are still computed.
            SetSafeParame(lstArg, estimateDate);

            this.View.UpdateView("FShopDayCount");
            this.View.UpdateView("FCoefficient");
            this.View.UpdateView("FHistoryAvgAMT");
            this.View.UpdateView("FSafeParam");
            this.View.UpdateView("FEstimateAMT");
            this.View.UpdateView("FFoodDetailEntity");
            this.View.UpdateView("FDayAmtEntity");
        }

        /// <summary>
        /// 设置影响因子，影响因子计算方式：1、大数据（暂时记录在一个全局参数中，只有当一个数据，且为销售额时可以取大数据） 2、用户设置
        /// </summary>
        protected void SetSafeParame(List<InfluenceFactorArg> lstArg, DateTime estimateDate)
        {
            // The head safe parameter times the FDaySafeParam field default gives the base day
            // multiplier. For example, a default of 1 and a head value of 1.2 give 1.2.
            decimal safeParam = Convert.ToDecimal(this.View.Model.GetValue("FSafeParam"));
            decimal defaultDaySafeParam = GetDayParam(safeParam);

            //影响因子参数处理
            List<EstimateSalesItem> bigDataEstimateSalesResponse = SetFactorToBigDataAndGetResponse(lstArg);

            // SetDefaultRate seeds each date in scope with its safe parameter, a zero day total
            // and the joined factor names.
            DynamicObjectCollection dayAmtDyCol = this.Model.DataObject["DayAmtEntity"] as DynamicObjectCollection;
            DynamicObjectCollection foodEstimateDataDyCol = this.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            Dictionary<DateTime, decimal> date_safeParamDic = new Dictionary<DateTime, decimal>();//根据影响因子计算得出的安全系数
            Dictionary<DateTime, decimal> date_newDayAmtDic = new Dictionary<DateTime, decimal>();//根据影响因子计算得出的单日预估营业额
            Dictionary<DateTime, string> date_influenceDic = new Dictionary<DateTime, string>();//单日影响因子

            SetDefaultRate(lstArg, estimateDate, defaultDaySafeParam, bigDataEstimateSalesResponse, dayAmtDyCol, foodEstimateDataDyCol, date_safeParamDic, date_newDayAmtDic, date_influenceDic);

            // 计算食品预估营业额变化情况
            DynamicObjectCollection foodMuti = null;
            // Type "C" factors are tied to food groups; GetFoodMuti lists the foods of the
            // referenced entries so that each one can be raised individually.
            if (lstArg.Exists(p => p.Type == "C"))
            {
                foodMuti = UnitsApplyGoodsServiceHelper.GetFoodMuti(this.View.Context, lstArg.Where(p => p.Type == "C").Select(p =>
                                                                               Convert.ToInt64(p.EntryText)).Distinct().ToList());
            }
            foreach (var item in foodEstimateDataDyCol)
            {
                DateTime curDate = Convert.ToDateTime(item["EntityDate"]);
                // Food rows outside the target date, empty rows and "B" rows are skipped.
                if (estimateDate != DateTime.MinValue && estimateDate != curDate)
                {
                    continue;
                }
                DynamicObject food = item["FOODID"] as DynamicObject;
                if (ObjectUtils.IsNullOrEmpty(food) || ((item["SourceType"]).ToString() == "B"))
                {
                    continue;
                }
                long foodId = Convert.ToInt64(food["Id"]);
                decimal orgMuti = Convert.ToDecimal(item["Muti"]);     // 组织倍数
                // A date not seeded by SetDefaultRate uses the base multiplier.
                decimal dayMuti = date_safeParamDic.ContainsKey(curDate) ? date_safeParamDic[curDate] : defaultDaySafeParam;
                if (foodMuti != null)
                {
                    foreach (var foodM in foodMuti)
                    {
                        if (Convert.ToInt64(foodM["FOODID"]) == foodId)
                        {
                            foreach (var arg in lstArg)
                            {
                                if (arg.Type == "C"
                                 && arg.EntryText == ((foodM["FEntryID"]).ToString())
                                 && arg.EstimateDate == curDate)
                                {
                                    // Each matching type "C" factor adds EffectValue percent of
                                    // the base multiplier. For example, 10 on a base of 1.2 adds
                                    // 0.12.
                                    dayMuti += arg.EffectValue / 100 * defaultDaySafeParam;
                                }
                            }
                        }
                    }
                }

                dayMuti = Math.Round(dayMuti, 4);      // 当日食品日倍数
                // Quantity and amount are divided by the row's previous Muti and multiplied by the
                // new one, so repeated runs do not compound. For example, an amount of 100 with
                // Muti 1 and a new multiplier of 1.1 becomes 110.00.
                decimal newEstimateAmt = Math.Round(Convert.ToDecimal(item["EstimateSaleAMT"]) * dayMuti / orgMuti, 2);
                item["Muti"] = dayMuti;
                item["EstimateSaleQTY"] = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]) * dayMuti / orgMuti, 4);
                item["EstimateSaleAMT"] = newEstimateAmt;
                if (date_newDayAmtDic.ContainsKey(curDate))
                {
                    date_newDayAmtDic[curDate] += newEstimateAmt;
                }
                else
                {
                    date_newDayAmtDic.Add(curDate, newEstimateAmt);
                }
            }

            // 计算食品万元用量变化情况
            foreach (var item in foodEstimateDataDyCol)
            {
                // Per-ten-thousand usage is recomputed from the new day total. For example,
                // quantity 11 on a day total of 5500 gives 20.00; source "A" stores it in WyDosage
                // and "C" in CustWYUsage.
                DateTime curDate = Convert.ToDateTime(item["EntityDate"]);
                if (estimateDate != DateTime.MinValue && estimateDate != curDate)
                {
                    continue;
                }
                if (((item["SourceType"]).ToString() == "B"))
                {
                    continue;
                }

                // A date whose new total is missing or zero cannot be divided by, so its rows keep
                // their old usage and a notice is shown.
                if (!date_newDayAmtDic.ContainsKey(curDate) || date_newDayAmtDic[curDate] == 0)
                {
                    this.View.ShowErrMessage(string.Format("参考预估日期{0}的金额或历史食品销售方案金额汇总不可为零！", curDate), "", MessageBoxType.Notice);
                    continue;
                }
                decimal wy = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]) * 10000 / date_newDayAmtDic[curDate], 2);
                if (item.GetDynamicValue<string>("SourceType", null) == "A")
                {
                    item["WyDosage"] = wy;
                }
                else if (item.GetDynamicValue<string>("SourceType", null) == "C")
                {
                    item["CustWYUsage"] = wy;
                }
            }

            //食品预估营业额变化后单日预估营业额处理
            decimal totalChange = 0;
            // Each day row in scope takes its new total, safe parameter and factor names. The
            // differences add up to the head change, and a date without foods gets 0.
            foreach (var item in dayAmtDyCol)
            {
                DateTime curDate = Convert.ToDateTime(item["Date"]);
                if (estimateDate != DateTime.MinValue && estimateDate != curDate)
                {
                    continue;
                }

                if (!date_newDayAmtDic.ContainsKey(curDate))
                {
                    date_newDayAmtDic.Add(curDate, 0);
                }
                totalChange += date_newDayAmtDic[curDate] - Convert.ToDecimal(item["DayEstimateAmount"]);
                item["DayEstimateAmount"] = date_newDayAmtDic[curDate];
                item["DaySafeParam"] = date_safeParamDic.ContainsKey(curDate) ? date_safeParamDic[curDate] : defaultDaySafeParam;
                item["Influence"] = date_influenceDic.ContainsKey(curDate) ? date_influenceDic[curDate] : "";
            }
            //修改单据头的总预估营业额
            decimal curTotalAmt = Convert.ToDecimal(this.View.Model.GetValue("FEstimateAMT")) + totalChange;
            // The caller has finalDataChange on, so this write does not rescale the day rows
            // again.
            this.View.Model.SetValue("FEstimateAMT", curTotalAmt);

            // Recalculating all dates replaces the kept factors; a single date replaces only that
            // date's entries.
            if (estimateDate == DateTime.MinValue)
            {
                influenceFactorArgList = lstArg;
            }
            else
            {
                //移除该日期的记录
                List<InfluenceFactorArg> lstRemove = influenceFactorArgList.Where(p => p.EstimateDate == estimateDate).ToList();
                lstRemove.ForEach(p => influenceFactorArgList.Remove(p));

                lstArg.ForEach(p => influenceFactorArgList.Add(p));
            }
        }

        /// <summary>
        /// 按每个日期未设置默认影响因子，这样做使得影响因子体现出来，否则在影响因子改变时无法计算预估营业额的变化
        /// </summary>
        /// <param name="daySafeParam"></param>
        /// <param name="bigDataEstimateSalesResponse"></param>
        private void SetDefaultRate(List<InfluenceFactorArg> lstArg,
            DateTime estimateDate,
            decimal daySafeParam,
            List<EstimateSalesItem> bigDataEstimateSalesResponse,
            DynamicObjectCollection dayAmtDyCol,
            DynamicObjectCollection foodEstimateDataDyCol,
            Dictionary<DateTime, decimal> date_safeParamDic,
            Dictionary<DateTime, decimal> date_newDayAmtDic,
            Dictionary<DateTime, string> date_influenceDic)
        {
            // When no non-"B" food is in scope, the factors are cleared and each day keeps its
            // plain safe parameter.
            if (estimateDate == DateTime.MinValue)
            {
                if (!foodEstimateDataDyCol.Any(p => p.GetDynamicValue<string>("SourceType", null) != "B"))
                {
                    lstArg.Clear();
                }
                // Every estimated day is seeded with its safe parameter, possibly scaled by big
                // data, and a zero total that the food loop adds to.
                for (int i = 0; i < applyDays; i++)
                {
                    DateTime curDate = applyDate.AddDays(i);
                    decimal curSafeParam = CaculateBigDataRate(daySafeParam, bigDataEstimateSalesResponse, dayAmtDyCol, curDate);
                    date_safeParamDic.Add(curDate, curSafeParam);
                    date_newDayAmtDic.Add(curDate, 0);
                }
            }
            else
            {
                if (!foodEstimateDataDyCol.Where(s => s.GetDynamicValue<DateTime>("EntityDate", new DateTime()) == estimateDate).Any(p => p.GetDynamicValue<string>("SourceType", null) != "B"))
                {
                    lstArg.Clear();
                }
                decimal curSafeParam = CaculateBigDataRate(daySafeParam, bigDataEstimateSalesResponse, dayAmtDyCol, estimateDate);
                date_safeParamDic.Add(estimateDate, curSafeParam);
                date_newDayAmtDic.Add(estimateDate, 0);
            }

            // Factor names for the same date are joined with commas for the day row's influence
            // text.
            foreach (InfluenceFactorArg arg in lstArg)
            {
                if (!date_influenceDic.ContainsKey(arg.EstimateDate))
                {
                    date_influenceDic.Add(arg.EstimateDate, arg.InfluenceFactor);
                }
                else
                {
                    date_influenceDic[arg.EstimateDate] = date_influenceDic[arg.EstimateDate] + "," + arg.InfluenceFactor;
                }

                // Type "C" factors act per food in SetSafeParame and do not change the day
                // parameter.
                if (arg.Type == "C")
                {
                    continue;
                }

                // While big data is in use, type "A" factors are already part of its amount, so
                // adding them again is avoided.
                if (goToGetBigDataEstimateAmt && (arg.Type == "A"))//销售额并用了大数据预估
                {
                    continue;
                }
                // Other factors add EffectValue percent of the day parameter. For example, 10 on
                // 1.2 adds 0.12, giving 1.32.
                date_safeParamDic[arg.EstimateDate] += (arg.EffectValue / 100) * daySafeParam;
            }
        }

        /// <summary>
        /// 处理用大数据的影响因子，并得到返回值
        /// </summary>
        /// <param name="lstArg"></param>
        private List<EstimateSalesItem> SetFactorToBigDataAndGetResponse(List<InfluenceFactorArg> lstArg)
        {
            List<EstimateSalesItem> ret = new List<EstimateSalesItem>();
            if (this.goToGetBigDataEstimateAmt)
            {
                DynamicObjectCollection orgObjCol = this.View.Model.DataObject["Organization"] as DynamicObjectCollection;
                long orgId = Convert.ToInt64(orgObjCol.First()["Organization_Id"]);
                // Only type "A" factors are sent, grouped and ordered by estimate date.
                var groupRate = lstArg.Where(p => p.Type == "A").ToList().GroupBy(s => s.EstimateDate).OrderBy(m => m.Key);

                Dictionary<string, Dictionary<string, object>> dic = new Dictionary<string, Dictionary<string, object>>();
                foreach (var rateGroup in groupRate)
                {
                    List<string> specialEventIds = new List<string>();
                    List<string> specialEventNames = new List<string>();
                    List<decimal> specialEventRates = new List<decimal>();
                    foreach (var item in rateGroup)
                    {
                        // Factors whose SpecialType starts with "wea" or "hol" are not sent as
                        // special events. The Substring call needs at least three characters.
                        if (!(item.SpecialType.Substring(0, 3).Equals("wea") || item.SpecialType.Substring(0, 3).Equals("hol")))
                        {
                            specialEventIds.Add(item.SpecialType);
                            // Each event name has "/Nu" replaced by "/空" and is followed by "/"
                            // and the factor's name. Its rate is the effect value as a fraction.
                            string enventName = item.EventName.Replace("/Nu", "/空") + "/" + item.InfluenceFactor;
                            specialEventNames.Add(enventName);
                            specialEventRates.Add(item.EffectValue / 100);
                        }
                    }
                    if (specialEventIds.Count > 0)
                    {
                        Dictionary<string, object> detailDic = new Dictionary<string, object>();
                        detailDic.Add("specialEventId", specialEventIds.ToArray());
                        detailDic.Add("specialEventName", specialEventNames.ToArray());
                        detailDic.Add("specialEventRate", specialEventRates.ToArray());
                        // Events are keyed by the date's short date string, and only dates with at
                        // least one event are sent.
                        dic.Add(rateGroup.Key.ToShortDateString(), detailDic);
                    }
                }

                // The flag stays on only when big data returned estimates. Otherwise type "A"
                // factors fall back to the day parameter arithmetic in SetDefaultRate.
                if (dic.Count > 0)
                {
                    ret = GetBigDataEstimateAmt(orgId, dic);
                    if (ret != null && ret.Count > 0)
                    {
                        this.goToGetBigDataEstimateAmt = true;
                    }
                    else
                    {
                        this.goToGetBigDataEstimateAmt = false;
                    }
                }
                else
                {
                    this.goToGetBigDataEstimateAmt = false;
                }
            }
            return ret;
        }

        private decimal CaculateBigDataRate(decimal daySafeParam,
               List<EstimateSalesItem> bigDataEstimateSalesResponse,
               DynamicObjectCollection dayAmtDyCol,
               DateTime date)
        {
            // Without big data, the day parameter is returned unchanged.
            decimal ret = daySafeParam;
            if (!goToGetBigDataEstimateAmt)
            {
                return ret;
            }
            EstimateSalesItem estimateSalesResponse = bigDataEstimateSalesResponse.FirstOrDefault(p => p.Date == date);
            if (!ObjectUtils.IsNullOrEmpty(estimateSalesResponse))
            {
                decimal referAmount = dayAmtDyCol.First(p => p.GetDynamicValue<DateTime>("Date", new DateTime()) == date).GetDynamicValue<decimal>("ReferAmount", 0);
                // The parameter is scaled by the big data amount over the day's reference amount,
                // to four decimals. For example, 1.2 with 6000 against 5000 gives 1.44. A day row
                // for the date must exist.
                ret = Math.Round((ret * estimateSalesResponse.Amount) / referAmount, 4);
            }
            return ret;
        }

        /// <summary>
        /// 修改日安全系数
        /// </summary>
        /// <param name="adjustMulti">倍数</param>
        /// <param name="row">行数</param>
        private void ChangeDaySafeParam(decimal adjustMulti, int row)
        {
            // Raises each food row of the day by the difference in its Muti. For example, Muti 1.2
            // plus 0.1 becomes 1.3, and an amount of 120 becomes 130.00.
            decimal addAMT = 0, newDayAMT = 0;
            DateTime curDate = Convert.ToDateTime(this.View.Model.GetValue("FDate", row));
            DynamicObjectCollection foodDyCol = this.View.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            foreach (var item in foodDyCol)
            {
                if (Convert.ToDateTime(item["EntityDate"]) != curDate)
                {
                    continue;
                }

                DynamicObject food = item["FOODID"] as DynamicObject;
                if (ObjectUtils.IsNullOrEmpty(food) || ((item["SourceType"]).ToString() == "B"))
                {
                    continue;
                }

                decimal dayMuti = Convert.ToDecimal(item["Muti"]);
                decimal newMuti = dayMuti + adjustMulti;
                decimal newEstimateAmt = Math.Round(Convert.ToDecimal(item["EstimateSaleAMT"]) * newMuti / dayMuti, 2);
                addAMT += newEstimateAmt - Convert.ToDecimal(item["EstimateSaleAMT"]);
                newDayAMT += newEstimateAmt;
                item["Muti"] = newMuti;
                item["EstimateSaleQTY"] = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]) * newMuti / dayMuti, 4);
                item["EstimateSaleAMT"] = newEstimateAmt;
            }

            // Usage is recomputed against the day's new total, which sums only the rescaled rows.
            foreach (var item in foodDyCol)
            {
                if (Convert.ToDateTime(item["EntityDate"]) != curDate)
                {
                    continue;
                }

                if ((item["SourceType"]).ToString() == "B")
                {
                    continue;
                }
                decimal wy = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]) * 10000 / newDayAMT, 2);
                if (item.GetDynamicValue<string>("SourceType", null) == "A")
                {
                    item["WyDosage"] = wy;
                }
                else if (item.GetDynamicValue<string>("SourceType", null) == "C")
                {
                    item["CustWYUsage"] = wy;
                }
            }

            // Both writes use FinalSetValue, so the new day amount does not trigger the
            // FDAYESTIMATEAMOUNT rescale and the head is not scaled again.
            this.FinalSetValue("FDayEstimateAmount", newDayAMT, row);
            this.FinalSetValue("FEstimateAMT", Convert.ToDecimal(this.View.Model.GetValue("FEstimateAMT")) + addAMT);
            this.View.UpdateView("FDayAmtEntity", row);
            this.View.UpdateView("FFoodDetailEntity");
        }

        /// <summary>
        /// 修改预估营业额
        /// </summary>
        /// <param name="adjustMulti">倍数</param>
        /// <param name="row">行数</param>
        private void ChangeDayAmount(decimal adjustMulti, int row)
        {
            // Multiplies quantities (to four decimals) and amounts (to two) of the day's non-"B"
            // foods by the ratio; Muti and usage stay unchanged.
            DateTime curDate = Convert.ToDateTime(this.View.Model.GetValue("FDate", row));
            DynamicObjectCollection foodDyCol = this.View.Model.DataObject["FoodDetailEntity"] as DynamicObjectCollection;
            foreach (var item in foodDyCol)
            {
                if (Convert.ToDateTime(item["EntityDate"]) != curDate)
                {
                    continue;
                }
                DynamicObject food = item["FOODID"] as DynamicObject;
                if (ObjectUtils.IsNullOrEmpty(food) || ((item["SourceType"]).ToString() == "B"))
                {
                    continue;
                }
                item["EstimateSaleQTY"] = Math.Round(Convert.ToDecimal(item["EstimateSaleQTY"]) * adjustMulti, 4);
                item["EstimateSaleAMT"] = Math.Round(Convert.ToDecimal(item["EstimateSaleAMT"]) * adjustMulti, 2);
            }
            this.View.UpdateView("FFoodDetailEntity");
        }

        /// <summary>
        /// 修改头单据的安全系数时，根据修改倍数，改变日安全系数
        /// </summary>
        /// <param name="multi">修改倍数</param>
        private void SetDayEstimateParamInfo(decimal multi)
        {
            // Each write goes through DataChanged, so each day's foods are rescaled by that day's
            // difference.
            for (int i = 0; i < this.Model.GetEntryRowCount("FDayAmtEntity"); i++)
            {
                decimal curParam = Convert.ToDecimal(this.View.Model.GetValue("FDaySafeParam", i));
                this.View.Model.SetValue("FDaySafeParam", Math.Round(curParam * multi, 4), i);
            }
        }

        /// <summary>
        /// 修改头单据的预估营业额时，根据修改倍数，改变日预估营业额
        /// </summary>
        /// <param name="multi">修改倍数</param>
        private void SetDayEstimateAmountInfo(decimal multi)
        {
            // Each write goes through DataChanged, so each day's foods are rescaled in proportion.
            for (int i = 0; i < this.Model.GetEntryRowCount("FDayAmtEntity"); i++)
            {
                decimal curParam = Convert.ToDecimal(this.View.Model.GetValue("FDayEstimateAmount", i));
                this.View.Model.SetValue("FDayEstimateAmount", Math.Round(curParam * multi, 2), i);
            }
        }

        /// <summary>
        /// 计算大数据的预估营业额，并更新相关表体【没开启则不处理】
        /// </summary>
        /// <param name="orgId"></param>
        private void CaculateBigDataEstimateAmt(long orgId)
        {
            // Big data is queried only when the helper reports estimate amounts still missing for
            // the organization and the applied days.
            bool existNotFound = UnitsApplyGoodsServiceHelper.ExistNotFoundBigDataEstAmt(this.View.Context, orgId, applyDate, applyDays);
            if (!existNotFound)
            {
                return;
            }
            // The request carries no special events; the returned daily amounts are stored through
            // UpdateEstAmtByBigData.
            List<EstimateSalesItem> lstBigDataEstimateAmt = GetBigDataEstimateAmt(orgId, "");

            if (lstBigDataEstimateAmt == null || lstBigDataEstimateAmt.Count == 0)
            {
                this.View.ShowNotificationMessage("未取到大数据预估营业额数据!");
                return;
            }
            UnitsApplyGoodsServiceHelper.UpdateEstAmtByBigData(this.View.Context, orgId, lstBigDataEstimateAmt);
        }

        /// <summary>
        /// 获取大数据的预估营业额
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="data"></param>
        private List<EstimateSalesItem> GetBigDataEstimateAmt(long orgId, object data)
        {
            // data is either an empty string or the per-date event dictionary built by
            // SetFactorToBigDataAndGetResponse.
            QureyBigDataModelBodyEntity qureybigDatamodelBodyEntity = new QureyBigDataModelBodyEntity();
            qureybigDatamodelBodyEntity.AppId = 100001;   // 中央厨房应用标识
            qureybigDatamodelBodyEntity.ModelId = "xgb_dwss_01"; // 模型标识
            qureybigDatamodelBodyEntity.CustomerId = this.Context.DBId;// 数据库名
            qureybigDatamodelBodyEntity.StoreId = orgId.ToString();   // 门店ID
            qureybigDatamodelBodyEntity.AcqTime = applyDate;
            qureybigDatamodelBodyEntity.Data = data;// 特殊事件 + 门店类型 + 门店名称 + 天气 + 营业额 + 客流
            qureybigDatamodelBodyEntity.ApplyDays = applyDays; // 配置的天数
            List<EstimateSalesItem> lstBigDataEstimateAmt = BigDataModelServiceHelper.BigDataEstimateAmountModel(this.Context, qureybigDatamodelBodyEntity);
            return lstBigDataEstimateAmt;
        }

        private decimal GetDayParam(decimal safeParam)
        {
            // The field's default value times the head safe parameter gives the base day
            // multiplier.
            DecimalField defaultDaySafeParam = View.BusinessInfo.GetField("FDaySafeParam") as DecimalField;
            decimal dayParam = Convert.ToDecimal(defaultDaySafeParam.DefValue.Value) * safeParam;//换算日转化系数
            return dayParam;
        }

        private DynamicObjectCollection getSpxlfaDetailData(List<long> billNoList)
        {
            string sql = string.Format(@"  select FDOCUMENTTYPE,FENTITYORGANIZATION,FENTITYDEPARTMENT,FFOODID,SUM(FHISTORYSALEQTY) FHISTORYSALEQTY,
            SUM(FHISTORYSALEAMT) FHISTORYSALEAMT,SUM(FESTIMATESALEQTY) FESTIMATESALEQTY,SUM(FESTIMATESALEAMT) FESTIMATESALEAMT
            from T_DE_EstimateFoodSalePlan TDEP 
            INNER JOIN T_DE_EstimateFoodSalePlanEntry TDEPE ON TDEPE.FID = TDEP.FID
            WHERE TDEP.FID in ({0})
            GROUP BY FDOCUMENTTYPE,FENTITYORGANIZATION,FENTITYDEPARTMENT,FFOODID", string.Join(",", billNoList));
            return DBUtils.ExecuteDynamicObject(this.Context, sql);
        }

        private void GetDefaultWhere(XmlDocument customFilter, JSONArray moreFilterss)
        {
            // Reads the saved scheme: organizations as a comma list, departments without
            // duplicates, the radio choice, dates and weekdays.
            XmlNodeList xmlNodeListOrg = customFilter.GetElementsByTagName("FStockOrgId");
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            string org = xmlNodeListOrg[0].InnerText.ToString();
            List<string> listOrg = org.Split(',').ToList();

            var xmlNodeListDept = customFilter.GetElementsByTagName("FDepartment_Id");
            List<long> deptList = new List<long>();
            if (xmlNodeListDept != null && xmlNodeListDept.Count > 0)
            {
                foreach (XmlNode itemDept in xmlNodeListDept)
                {
                    if (!deptList.Contains(Convert.ToInt64(itemDept.InnerText)))
                    {
                        deptList.Add(Convert.ToInt64(itemDept.InnerText));
                    }
                }
            }

            int radioFlag = Convert.ToInt32(customFilter.GetElementsByTagName("FRadioGroup")[0].InnerText.ToString());
            this.View.Model.SetValue("FRadioGroup", radioFlag);
            // The radio value is set and the field's update service runs as if it had been edited.
            this.View.InvokeFieldUpdateService("FRadioGroup", 0);

            foodFilter.Clear();
            materialFilter.Clear();
            // Only conditions on food or material number or name become filter fragments, and
            // empty values are dropped.
            foreach (Dictionary<string, object> vo in moreFilterss)
            {
                if (vo["FieldName"].ToString() == "FFoodNumber" || vo["FieldName"].ToString() == "FFoodName")
                {
                    string strFilter = DealwithCompare(vo);
                    if (!string.IsNullOrEmpty(strFilter))
                    {
                        foodFilter.Add(strFilter);
                    }
                }
                if (vo["FieldName"].ToString() == "FMaterialNumber" || vo["FieldName"].ToString() == "FMaterialName")
                {
                    string strFilter = DealwithCompare(vo);
                    if (!string.IsNullOrEmpty(strFilter))
                    {
                        materialFilter.Add(strFilter);
                    }
                }
            }


            var xmlNodeListDateStart = customFilter.GetElementsByTagName("FBeginDate");
            if (xmlNodeListDateStart != null && xmlNodeListDateStart.Count > 0)
            {
                beginDate = Convert.ToDateTime(xmlNodeListDateStart[0].InnerText.ToString());
            }

            var xmlNodeListDateEnd = customFilter.GetElementsByTagName("FEndDate");
            if (xmlNodeListDateEnd != null && xmlNodeListDateEnd.Count > 0)
            {
                endDate = Convert.ToDateTime(xmlNodeListDateEnd[0].InnerText.ToString());
            }
            if (beginDate != DateTime.MinValue)
            {
                this.View.Model.SetValue("FStartDate", beginDate);
            }

            if (endDate != DateTime.MinValue)
            {
                this.View.Model.SetValue("FEndDate", endDate);
            }

            string strWeek = "";
            var xmlNodeListWeek = customFilter.GetElementsByTagName("FSelectWeek");
            if (xmlNodeListWeek != null && xmlNodeListWeek.Count > 0)
            {
                strWeek = xmlNodeListWeek[0].InnerText.ToString();
            }

            // Setting the organization raises its DataChanged case. Several organizations lock the
            // per-day option, and one without a reference reloads it.
            this.View.Model.SetValue("FOrganization", listOrg);
            this.View.UpdateView("FOrganization");
            if (listOrg.Count() > 1)
            {
                this.FinalSetValue("FDiscountByWy", false);
                this.View.GetControl("FDiscountByWy").Enabled = false;
                this.View.UpdateView("FDiscountByWy");
            }
            else if (this.View.Model.GetValue("FReferOtherOrgid") == null)
            {
                SetWyParam(Convert.ToInt64(listOrg[0]));
            }
            this.View.Model.SetValue("FDEPARTMENT", deptList);
            this.View.UpdateView("FDEPARTMENT");
            this.View.UpdateView("FRadioGroup");
            this.View.UpdateView("FRadio");
            this.View.UpdateView("FRadio1");
            // SetWyParam may overwrite the start and end dates with its own range, so the scheme's
            // dates are written again here.
            if (beginDate != DateTime.MinValue)
            {
                this.View.Model.SetValue("FStartDate", beginDate); //datetime 不能为空值
            }
            this.View.UpdateView("FStartDate");
            if (endDate != DateTime.MinValue)
            {
                this.View.Model.SetValue("FEndDate", endDate);
            }
            this.View.UpdateView("FEndDate");
            this.View.Model.SetValue("FSelectWeek", strWeek);
            this.View.UpdateView("FSelectWeek");
            // Simulated clicks rebuild the shop-day tree and tick the saved weekdays, using the
            // validation of ButtonClick.
            this.ButtonClick(new ButtonClickEventArgs("FRefreshButton", ""));
            this.ButtonClick(new ButtonClickEventArgs("FSelectWeekButton", ""));
            this.View.UpdateView("FDateTreeEntity");
        }

        private string DealwithCompare(Dictionary<string, object> vo)
        {
            // A null or blank value gives an empty fragment, which callers drop.
            if (vo["Value"] == null)
            {
                return "";
            }
            if (string.IsNullOrEmpty(vo["Value"].ToString().Trim()))
            {
                return "";
            }
            string strFilter = "";
            string strComp = "";
            string strValue = vo["Compare"].ToString();
            // Single quotes are doubled so the value stays inside its SQL literal.
            string value = vo["Value"].ToString().Replace("'", "''");
            switch (strValue)
            {
                case "67":  //=
                    strComp = " = ";
                    break;
                case "83":
                    strComp = " <> ";
                    break;
                case "72":
                    strComp = " > ";
                    break;
                case "42":
                    strComp = " >= ";
                    break;
                case "44":
                    strComp = " < ";
                    break;
                case "56":
                    strComp = " <= ";
                    break;
                case "17":
                    strComp = " like ";
                    // For example, field FFoodName, compare "17" and value "ab" give FFoodName
                    // like N'%ab%'.
                    strFilter = vo["FieldName"].ToString() + strComp + "N'%" + value + "%'";
                    break;
                case "34":
                    strComp = " not like ";
                    strFilter = vo["FieldName"].ToString() + strComp + "N'%" + value + "%'";
                    break;
                case "338":
                    strComp = " in ";
                    // List values are split on commas and quoted one by one, so "a,b" gives
                    // ('a','b').
                    List<string> listIn = value.Split(new char[1] { ',' }).ToList();
                    strFilter = vo["FieldName"].ToString() + strComp + "('" + string.Join("','", listIn) + "')";
                    break;
                case "214":
                    strComp = " not in ";
                    List<string> listNotIn = value.Split(new char[1] { ',' }).ToList();
                    strFilter = vo["FieldName"].ToString() + strComp + "('" + string.Join("','", listNotIn) + "')";
                    break;
            }

            //="",比较，大于，大于等于，小于，小于等于，like，not like
            if (!string.IsNullOrEmpty(strComp) && string.IsNullOrEmpty(strFilter))
            {
                strFilter = vo["FieldName"].ToString() + strComp + "N'" + value + "'";
            }
            return strFilter;
        }

        private void GetWhere(FilterParameter filter)
        {
            DynamicObject DyCustomFilter = filter.CustomFilter;

            string reFltStr = "";
            reFltStr = filter.FilterString.Trim();
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            string org = ((DyCustomFilter["FStockOrgId"]).ToString());
            List<string> listOrg = org.Split(',').ToList();
            DynamicObjectCollection deptcolleciton = DyCustomFilter["FDepartment"] as DynamicObjectCollection;
            List<long> deptList = deptcolleciton.Select(s => Convert.ToInt64(s["FDepartment_id"])).Distinct().ToList();

            int radioFlag = Convert.ToInt32(DyCustomFilter["FRadioGroup"]);
            this.View.Model.SetValue("FRadioGroup", radioFlag);
            this.View.UpdateView("FRadioGroup");
            // The end date is shown only when the radio choice is "1", the range mode.
            if (radioFlag == 1)
            {
                this.View.StyleManager.SetVisible("FEndDate", null, true);
            }
            else
            {
                this.View.StyleManager.SetVisible("FEndDate", null, false);
            }

            // Dates are read from the filter string split on single quotes: the piece after one
            // containing FOriginDate is the start, and the piece after FSpecifiedDate is the end.
            List<string> strTemp = reFltStr.Split('\'').ToList();
            for (int i = 0; i < strTemp.Count; i++)
            {
                if (strTemp[i].Contains("FOriginDate") && beginDate == DateTime.MinValue)
                {
                    beginDate = Convert.ToDateTime(strTemp[i + 1]);
                }
                if (strTemp[i].Contains("FSpecifiedDate") && endDate == DateTime.MinValue)
                {
                    endDate = Convert.ToDateTime(strTemp[i + 1]);
                }
            }

            foodFilter.Clear();
            materialFilter.Clear();
            // The filter string is split on AND in any case, and food and material pieces become
            // filter fragments.
            List<string> temp = Regex.Split(reFltStr, "AND", RegexOptions.IgnoreCase).ToList();
            for (int a = 0; a < temp.Count; a++)
            {
                if (temp[a].Contains("FFoodNumber") || temp[a].Contains("FFoodName"))
                {
                    foodFilter.Add(formatString(a, temp.Count, temp[a].ToString()));
                }
                if (temp[a].Contains("FMaterialNumber") || temp[a].Contains("FMaterialName"))
                {
                    materialFilter.Add(formatString(a, temp.Count, temp[a].ToString()));
                }
            }

            // Dates in the custom filter override those from the filter string.
            if (GetDataByKey(DyCustomFilter, "FBeginDate").Trim() != string.Empty)
            {
                beginDate = Convert.ToDateTime(GetDataByKey(DyCustomFilter, "FBeginDate"));
            }

            if (GetDataByKey(DyCustomFilter, "FEndDate").Trim() != string.Empty)
            {
                endDate = Convert.ToDateTime(GetDataByKey(DyCustomFilter, "FEndDate"));
            }
            if (beginDate != DateTime.MinValue)
            {
                this.View.Model.SetValue("FStartDate", beginDate);
            }

            if (endDate != DateTime.MinValue)
            {
                this.View.Model.SetValue("FEndDate", endDate);
            }

            string strWeek = GetDataByKey(DyCustomFilter, "FSelectWeek").Trim() == string.Empty ? "" : GetDataByKey(DyCustomFilter, "FSelectWeek");
            this.View.Model.SetValue("FOrganization", listOrg);
            this.View.Model.SetValue("FDEPARTMENT", deptList);
            this.View.Model.SetValue("FStartDate", beginDate);
            this.View.Model.SetValue("FEndDate", endDate);
            this.View.Model.SetValue("FSelectWeek", strWeek);
            // Simulated clicks rebuild the tree and the weekday ticks from the new values.
            this.ButtonClick(new ButtonClickEventArgs("FRefreshButton", ""));
            this.ButtonClick(new ButtonClickEventArgs("FSelectWeekButton", ""));
            this.View.UpdateView("FDateTreeEntity");
        }

        private string formatString(int i, int count, string strFilter)
        {
            string ret = strFilter;
            // Drops the first character of the first piece and the last character of the last one,
            // so "(A AND B)" becomes "A " and " B".
            if (i == 0)
            {
                ret = ret.Remove(0, 1);
            }
            if (i == count - 1)
            {
                ret = ret.Remove(ret.Length - 1, 1);
            }
            return ret;
        }

        /// <summary>
        /// 获取物料预估的FID列表
        /// </summary>
        /// <returns></returns>
        private List<long> GetFIDList()
        {
            List<long> ret = new List<long>();
            DataTable dt = new DataTable();
            // Returns the FIDs of bills tagged with the current GUIDStr; the cast needs FID to be
            // a long.
            dt = UnitsApplyGoodsServiceHelper.GetFIDListByGUID(this.Context, GUIDStr);
            foreach (DataRow row in dt.Rows)
            {
                ret.Add((long)row["FID"]);
            }
            return ret;
        }

        /// <summary>
        /// 验证用户权限
        /// </summary>
        /// <param name="fromId">表单Id</param>
        /// <param name="fItemId">功能菜单绑定的权限点Id</param>
        /// <returns>true 验证通过/false 没有权限</returns>
        protected bool ValidatePermission(string fromId, string fItemId)
        {
            // The permission service is closed after the check, and only the result is kept.
            var service = Kingdee.BOS.Contracts.ServiceFactory.GetPermissionService(this.Context);
            var authResult = service.FuncPermissionAuth(this.Context, new Kingdee.BOS.Core.Permission.BusinessObject { Id = fromId }, fItemId);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(service);
            return authResult.Passed;
        }

        private static void FoodDataValid(DynamicObject ReferOrgObj, DynamicObjectCollection wyEstimateFoodDyCol, DynamicObjectCollection feastOrderFoodQty)
        {
            // Throws only when both food sets are null; the message depends on whether a reference
            // organization is set.
            if (wyEstimateFoodDyCol == null && feastOrderFoodQty == null && ReferOrgObj == null)
            {
                //无有效预估营业额或食品万元用量数据提示
                throw new Exception("无有效预估营业额或食品万元用量数据！");
            }
            else if (wyEstimateFoodDyCol == null && feastOrderFoodQty == null && ReferOrgObj != null)
            {
                throw new Exception("参考组织无有效预估营业额或食品万元用量数据，或者食品未分配给要货组织！");
            }
        }


        /// <summary>
        /// 因为录入食品信息可以通过编码输入，而输入的食品信息的时候，可能其他单元格有数据
        /// 此时录入食品后，自动生成数据，但明细表的预估销量前后发生了变化，需要与此刷新日预估营业额
        /// </summary>
        /// <param name="addOrDelete">新增还是删除行</param>
        private void AlterRowsChangeAMT(string addOrDelete)
        {
            EntryEntity entity = (EntryEntity)this.View.BusinessInfo.GetEntryEntity("FFoodDetailEntity");
            List<int> listRows = ((EntryGrid)this.View.GetControl(entity.Key)).GetSelectedRows().OrderBy(i => i).ToList();
            // Nothing happens without a selected row or with a negative first index.
            if (listRows.Count <= 0 || listRows.FirstOrDefault() < 0)
            {
                return;
            }
            //根据原有的预估食品销量方案，计算出修改后的日预估营业额
            DynamicObjectCollection foodDyCol = View.Model.GetEntityDataObject(entity);

            //需要修改的日期，正数指增加，负数指减少
            decimal history_AMT = Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT"));
            // For each date, the selected rows' estimate amounts are summed, and their history
            // amounts go into one sum.
            decimal maybe_change_Amt = 0;

            Dictionary<DateTime, decimal> date_AlterAmtDic = new Dictionary<DateTime, decimal>();
            foreach (int r in listRows)
            {
                decimal curSaleAmt = Convert.ToDecimal(foodDyCol[r]["EstimateSaleAMT"]);
                DateTime curDate = Convert.ToDateTime(foodDyCol[r]["EntityDate"]);
                if (!date_AlterAmtDic.ContainsKey(curDate))
                {
                    date_AlterAmtDic.Add(curDate, curSaleAmt);
                }
                else
                {
                    date_AlterAmtDic[curDate] += curSaleAmt;
                }

                maybe_change_Amt += Convert.ToDecimal(foodDyCol[r]["HistorySaleAMT"]);
            }

            //删除的行
            if (addOrDelete == "Delete")
            {
                // For a delete, both sums are negated. For example, removing 30 and 20 on one date
                // lowers that day by 50.
                maybe_change_Amt = -maybe_change_Amt;
                List<DateTime> lstKey = date_AlterAmtDic.Keys.ToList();
                lstKey.ForEach(p => date_AlterAmtDic[p] = -date_AlterAmtDic[p]);
            }

            //根据获得的日预估营业额，把新的日预估营业额表达出来
            DynamicObjectCollection dayDyCol = this.Model.DataObject["DayAmtEntity"] as DynamicObjectCollection;
            foreach (var item in dayDyCol)
            {
                DateTime date = Convert.ToDateTime(item["Date"]);
                if (date_AlterAmtDic.ContainsKey(date))
                {
                    item["DayEstimateAmount"] = Convert.ToDecimal(item["DayEstimateAmount"]) + date_AlterAmtDic[date];
                }
            }
            //并计算出新的总预估营业额
            decimal totalChange = date_AlterAmtDic.Sum(p => p.Value);
            //修改抬头的食品总营业额
            decimal estimateDays = Convert.ToDecimal(this.View.Model.GetValue("FCoefficient"));
            // The history change is spread over the coefficient. For example, 40 over 2 days
            // lowers the average by 20.
            if (estimateDays > 0)
            {
                maybe_change_Amt = maybe_change_Amt / estimateDays;
            }
            this.Model.SetValue("FHistoryAvgAMT", Math.Round(history_AMT + maybe_change_Amt, 2));
            this.FinalSetValue("FEstimateAMT", Convert.ToDecimal(this.View.Model.GetValue("FEstimateAMT")) + totalChange);
        }

        #region 辅助方法
        /// <summary>
        /// 避免某SET时既引发了程序内设定值，又触发数据变化事件，
        /// 该方法避免使用程序内生硬的注销数据选择进入数据变化事件相关代码。
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="key">字段Key</param>
        /// <param name="value">值</param>
        /// <param name="row">行标，-1表示表头</param>
        private void FinalSetValue<T>(string key, T value, int row = -1)
        {
            // Row -1 writes the head field; any other value writes that entry row.
            finalDataChange = true;
            if (row == -1)
            {
                this.Model.SetValue(key, value);
            }
            else
            {
                this.Model.SetValue(key, value, row);
            }
            finalDataChange = false;
        }

        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string ret = string.Empty;
            try
            {
                // A null object, missing value or blank text gives an empty string, and so does
                // any exception when the key is read.
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace((dy[key]).ToString()))
                {
                    ret = (dy[key]).ToString();
                }
            }
            catch
            {
                ret = string.Empty;
            }

            return ret;
        }
        #endregion
    }
}
