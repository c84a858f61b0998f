/*
 * Builds a picking worksheet for central distribution from store requisition summary bills, the
 * ones named in the permission message. It reads the outstanding base quantities of the entries
 * that match a filter, pivots them into one column per receiving store, joins current inventory
 * per warehouse, converts the results to stock units and shows them page by page in the FEntity
 * grid. Two session temp tables hold the data: a full table that is filled from the source query
 * and then truncated, and a show table that paging, printing, saving and edits all read. Each
 * store edit updates the row total, the show table and an in-memory delta map. Saving writes a
 * pick header, unpivoted detail rows and the deltas. Finishing also calls ReWriteBack and locks
 * the grid, after which an outbound bill can be pushed from the source bills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.NotePrint;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.Excel;
using Kingdee.BOS.Resource;
using IxbeNo.Core.BD;
using IxbeNo.BD.Contracts;
using IxbeNo.DE.Common;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送拣货单插件
    /// </summary>
    [Description("配送拣货单插件"), DisplayName("配送拣货单")]
    public partial class PickListEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Name of the session temp table that InsertFullTableData fills with pivoted base
        /// quantities, one FOrgBaseQty{i} column per store; InsertShowData truncates it once the
        /// show table is filled.
        /// </summary>
        protected string tmpFullRptTbl = string.Empty;
        /// <summary>
        /// Name of the temp table behind the grid, holding stock-unit quantities in FOrgQty{i}
        /// columns; paging, printing, export counts and saving read it and DataChanged updates it.
        /// While it is empty, showFilterForm skips dropping tables.
        /// </summary>
        protected string tmpShowTbl = string.Empty;
        /// <summary>
        /// True while the filter dialog is open or data is loading; DataChanged ignores store
        /// quantity and page-size changes while it is set, and SetEntityValue clears it once the
        /// first page is shown.
        /// </summary>
        protected bool isOnload = true;
        /// <summary>
        /// Kept as text because it is spliced straight into SQL strings in GetRptDataSql and
        /// InsertFullTableData.
        /// </summary>
        protected string PickOrgId = string.Empty; //拣货组织Id
        /// <summary>
        /// Store names in column order: index i is the store whose quantities are in FOrgQty{i} /
        /// FOrgBaseQty{i}, so every builder of temp table columns, pivots, grid fields and unpivots
        /// must walk this list in the same order.
        /// </summary>
        protected List<string> listOrgName = new List<string>();//门店信息
        /// <summary>
        /// Store name to route name; "0" means the store matched no route, and captions then show
        /// the store name alone.
        /// </summary>
        protected Dictionary<string, string> dicOrgName_Line = new Dictionary<string, string>(); //门店配送路线
        /// <summary>
        /// Store name to organisation id, used to turn a grid column back into an org id in
        /// DataChanged and when detail rows are saved.
        /// </summary>
        protected Dictionary<string, long> dicOrgName_OrgId = new Dictionary<string, long>(); //门店ID
        /// <summary>
        /// Source bill ids as strings, joined into IN lists for the push and the audit and stored
        /// on the pick header.
        /// </summary>
        protected List<string> listFid = new List<string>();
        private BusinessInfo _currInfo;
        private LayoutInfo _currLayout;
        /// <summary>
        /// Id of the saved pick header; 0 means not yet saved, so SavePickListData takes a new id
        /// from the sequence. showFilterForm resets it and ShowRecentPickData sets it to the
        /// resumed header.
        /// </summary>
        protected long pickListFid; //拣货单Fid;
        /// <summary>
        /// Rows per grid page; DataChanged replaces it when FPageRowNum changes.
        /// </summary>
        protected int pageRowNum = 25;//一页25行
        /// <summary>
        /// Set in SetEntityValue to the ceiling of show-table rows divided by pageRowNum; for
        /// example 51 rows at 25 per page gives 3.
        /// </summary>
        protected int pageCount;
        /// <summary>
        /// Number of fixed FEntity fields before the dynamic store columns; ReBuildFields removes
        /// every field from this index upward before it adds new ones.
        /// </summary>
        protected int constFieldCount = 9;
        /// <summary>
        /// Pending quantity deltas per store, warehouse, material and unit. rewriteArgs has no
        /// value equality, so DataChanged finds an existing key by comparing the four ids. While
        /// the map is not empty, BeforeClosed asks before closing; SaveAlterData writes it out and
        /// clears it.
        /// </summary>
        protected Dictionary<rewriteArgs, decimal> dicRewrite = new Dictionary<rewriteArgs, decimal>();//更改数据
        /// <summary>
        /// ORDER BY text used by ROW_NUMBER paging and by printing; GetWhere and ShowRecentPickData
        /// set it, defaulting to material number then warehouse number.
        /// </summary>
        private string sortString = string.Empty;
        /// <summary>
        /// Caption of the date kind picked in the filter; SetHeadValue writes it to FDateType.
        /// </summary>
        protected string DateTypeName = "业务日期";
        protected DateTime dtBeginDate;
        protected DateTime dtEndDate;
        /// <summary>
        /// Warehouse predicates on the TBS/TBS_L aliases, built by GetWhere and getAdvancedWhere;
        /// they are appended to the inventory queries in InsertFullTableData, not to the source
        /// bill query, which has no warehouse join.
        /// </summary>
        protected StringBuilder sbWhereStock = new StringBuilder();
        /// <summary>
        /// These strings are spliced into SQL: table names for the FROM clause, and column
        /// expressions that depend on the INS/INSE aliases defined there. GetWhere overwrites DATE
        /// according to the chosen date kind.
        /// </summary>
        protected string BillNumber = "DE_SCMH_ApplyGoodsSum";
        protected string HEADTABLE = "T_SCMH_ApplyGoolsSum";
        protected string ENTRYTABLE = "T_SCMH_ApplyGoolsSumEntry";
        protected string RECORGID = "INSE.FRECORGID";
        protected string RECDEPTID = "INSE.FRECDEPTID";
        protected string DATE = "INS.FSUMDATE";
        /// <summary>
        /// Set once picking is finished; SetRptData then locks every store column on each page it
        /// loads.
        /// </summary>
        protected bool finishPick = false;

        /// <summary>
        /// Offers to resume the user's last pick. The query returns a header with status 'A' only
        /// if no header of the same user has a later date, so when the user's newest header is
        /// finished ('B') nothing is offered and the filter dialog opens. A result of 0 means no
        /// pending session was found.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //获取最近一次拣货Fid
            string sql= $@"SELECT Fid FROM T_JALMEREN_PickList TKP
                WHERE FSTATUS = 'A' AND fuserId = {Context.UserId}
                AND NOT EXISTS(SELECT 1 FROM T_JALMEREN_PickList WHERE fuserid = TKP.fuserid AND fdate > TKP.fdate )";
            int recentPickFid = DBUtils.ExecuteScalar(Context, sql, 0);
            if (recentPickFid == 0)
            {
                //弹出拣货单参数
                showFilterForm();
                return;
            }

            // Copies the id into a local that the asynchronous answer callback captures.
            int pick = recentPickFid;
            View.ShowMessage(ResManager.LoadKDString("上次拣货未确认拣货完成,是否进入上次拣货?", "016061000001688", SubSystemType.SCM), MessageBoxOptions.YesNo, MessageBoxResult =>
            {
                // Yes reloads the saved session; any other answer opens the filter dialog for a
                // new pick.
                if (MessageBoxResult == MessageBoxResult.Yes)
                {
                    ShowRecentPickData(pick);
                    return;
                }
                else
                {
                    showFilterForm();
                }
            },string.Empty,MessageBoxType.Advise);
        }

        public override void OnSetBusinessInfo(SetBusinessInfoArgs e)
        {
            // Works on a copy of the form metadata, so ReBuildFields can add and remove store
            // columns in _currInfo and _currLayout without touching
            // View.OpenParameter.FormMetaData.
            var form = ObjectUtils.CreateCopy(View.OpenParameter.FormMetaData) as FormMetadata;
            _currInfo = form.BusinessInfo;
            _currLayout = form.GetLayoutInfo();

            e.BusinessInfo = _currInfo;
            e.BillBusinessInfo = _currInfo;
        }

        public override void OnSetLayoutInfo(SetLayoutInfoArgs e)
        {
            // Uses the layout taken from the same copy in OnSetBusinessInfo, which must run first
            // for _currLayout to be set.
            e.LayoutInfo = _currLayout;
            e.BillLayoutInfo = _currLayout;
        }

        #region 翻页按钮
        /// <summary>
        /// 翻页按钮
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // Paging buttons. Each loads the target page through SetRptData, stores the new page
            // number and toggles buttons so that First/Previous are off on page 1 and Next/Last
            // are off on the last page. currentPage is the page before the move: with pageCount 3,
            // pressing Next on page 2 matches currentPage == pageCount - 1, disables Next/Last and
            // shows page 3.
            int currentPage = Convert.ToInt16(View.Model.GetValue("FCurrentPage"));
            switch (e.Key.ToUpperInvariant())
            {
                case "FFIRSTPAGE":
                    SetRptData(1);
                    View.Model.SetValue("FCurrentPage", 1);
                    View.GetControl("FFirstPage").Enabled = false;
                    View.GetControl("FPreviousPage").Enabled = false;
                    View.GetControl("FNextPage").Enabled = true;
                    View.GetControl("FLastPage").Enabled = true;
                    break;
                case "FPREVIOUSPAGE":
                    SetRptData(currentPage - 1);
                    View.Model.SetValue("FCurrentPage", currentPage - 1);
                    // Leaving page 2 backwards lands on page 1, so the backward buttons turn off.
                    if (currentPage == 2)
                    {
                        View.GetControl("FFirstPage").Enabled = false;
                        View.GetControl("FPreviousPage").Enabled = false;
                    }
                    // Leaving the last page re-enables the forward buttons.
                    if (currentPage == pageCount)
                    {
                        View.GetControl("FNextPage").Enabled = true;
                        View.GetControl("FLastPage").Enabled = true;
                    }
                    break;
                case "FNEXTPAGE":
                    SetRptData(currentPage + 1);
                    View.Model.SetValue("FCurrentPage", currentPage + 1);
                    // Leaving page 1 forwards re-enables the backward buttons.
                    if (currentPage == 1)
                    {
                        View.GetControl("FFirstPage").Enabled = true;
                        View.GetControl("FPreviousPage").Enabled = true;
                    }
                    if (currentPage == pageCount - 1)
                    {
                        View.GetControl("FNextPage").Enabled = false;
                        View.GetControl("FLastPage").Enabled = false;
                    }
                    break;
                case "FLASTPAGE":
                    SetRptData(pageCount);
                    View.Model.SetValue("FCurrentPage", pageCount);
                    View.GetControl("FFirstPage").Enabled = true;
                    View.GetControl("FPreviousPage").Enabled = true;
                    View.GetControl("FNextPage").Enabled = false;
                    View.GetControl("FLastPage").Enabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 每次改数重新计算关联行

        /// <summary>
        /// 每次改数重新计算关联行
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Only store quantity edits made after loading count; values written while isOnload is
            // set are not user edits.
            if (e.Field.Key.Contains("FOrgQty") && !isOnload)
            {
                DynamicObject dyStock = View.Model.GetValue("FStockId", e.Row) as DynamicObject;
                long stockId = GetIdByKey(dyStock, "Id");
                DynamicObject dyMaterial = View.Model.GetValue("FMaterialId", e.Row) as DynamicObject;
                long materialId = GetIdByKey(dyMaterial, "Id");
                // The field's Name is the store name that ReBuildFields gave the column, which is
                // the key of dicOrgName_OrgId.
                long orgId = dicOrgName_OrgId[(string)e.Field.Name];
                DynamicObject dyUnit = View.Model.GetValue("FUnitId", e.Row) as DynamicObject;
                long unitId = GetIdByKey(dyUnit, "Id");

                // Delta between the new and old value: changing 5 to 8 gives 3, which is added to
                // FSumQty and to the pending delta for this store, warehouse, material and unit.
                decimal ratio = Convert.ToDecimal(e.NewValue) - Convert.ToDecimal(e.OldValue);
                decimal originQty = Convert.ToDecimal(View.Model.GetValue("FSumQty", e.Row));

                View.Model.SetValue("FSumQty", ratio + originQty, e.Row);
                View.UpdateView("FSumQty", e.Row);

                rewriteArgs arg = new rewriteArgs(orgId, stockId, materialId, unitId);
                // Keys are compared by their four ids, because separate rewriteArgs instances with
                // equal ids are distinct dictionary keys.
                var drs = dicRewrite.Keys.Where(p => p.OrgId == arg.OrgId && p.StockId == arg.StockId && p.MaterialId == arg.MaterialId && p.UnitId == arg.UnitId);
                if (drs.Count() > 0)//拣货明细已经改动过
                {
                    // Repeated edits accumulate: +3 and then -1 on the same cell leave a pending
                    // delta of 2.
                    dicRewrite[drs.FirstOrDefault()] = dicRewrite[drs.FirstOrDefault()] + ratio;
                }
                else
                {
                    dicRewrite.Add(arg, ratio);
                }

                // Mirrors the edit into the show table, so other pages, printing and saving see
                // it. Rows are matched by warehouse and material only.
                string sqlUpdate = $"update {tmpShowTbl} set {e.Field.Key} = {Convert.ToDecimal(e.NewValue)}, FSumQty = FSumQty + {ratio} where FstockId = {stockId} and FMaterialId = {materialId};";
                DBUtils.Execute(Context, sqlUpdate);
                return;
            }
            else if (e.Field.Key == "FPageRowNum" && !isOnload)
            {
                // A new page size rebuilds paging from page 1.
                pageRowNum = Convert.ToInt16(e.NewValue);
                SetEntityValue();
            }
        }
        #endregion

        #region 单击工具栏按钮
        /// <summary>
        /// 单击工具栏按键
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);

            // Save and Finish both require the permission item on the requisition summary form and
            // a non-empty current page. Save stores the session with status "A", which OnLoad
            // offers to resume. Finish stores it with status "B", calls ReWriteBack, locks the
            // store columns and enables only the outbound push.
            switch (e.BarItemKey)
            {
                case "tbOpenFilter":
                    showFilterForm();
                    break;
                case "tbExportExcel":
                    ExportExcel();
                    break;
                case "tbSave":
                    if (!IsCanViewAmount("DE_SCMH_ApplyGoodsSum", "f323992d896745fbaab4a2717c79ce2e"))
                    {
                        View.ShowErrMessage("您没有权限执行" + "门店要货申请汇总单" + "修改操作！请联系管理员", "", MessageBoxType.Error);
                        return;
                    }

                    if (HaveEntryData() == false)
                    {
                        View.ShowErrMessage("无有效数据！", "", MessageBoxType.Error);
                        return;
                    }

                    // Status "A" keeps the header eligible for OnLoad's resume prompt.
                    bool isSaved = SavePickListData("A");
                    if (isSaved)
                    {
                        View.ShowMessage("拣货数据保存成功", MessageBoxType.Advise);
                    }

                    break;
                case "tbPickFinish":
                    if (!IsCanViewAmount("DE_SCMH_ApplyGoodsSum", "f323992d896745fbaab4a2717c79ce2e"))
                    {
                        StringBuilder tipMessage = new StringBuilder();
                        tipMessage.AppendLine("您没有权限执行" + "门店要货申请汇总单" + "修改操作！请联系管理员");
                        View.ShowErrMessage(tipMessage.ToString(), "", MessageBoxType.Error);
                        return;
                    }

                    if (HaveEntryData() == false)
                    {
                        View.ShowErrMessage("无有效数据！", "", MessageBoxType.Error);
                        return;
                    }

                    StringBuilder tipMsg = new StringBuilder();
                    // Status "B" takes the session out of OnLoad's resume query.
                    bool success = SavePickListData("B");
                    if (success)
                    {
                        tipMsg.AppendLine("拣货数据保存成功");                    
                    }

                    //重组改写数据
                    ReWriteBack(ref tipMsg);

                    if (tipMsg.Length > 0)
                    {
                        View.ShowMessage(tipMsg.ToString(), MessageBoxType.Advise);                        
                    }
                    View.GetMainBarItem("tbSave").Enabled = false;
                    View.GetMainBarItem("tbPickFinish").Enabled = false;
                    View.GetMainBarItem("tbCreateOutStockBill").Enabled = true;
                    // From now on SetRptData locks the store columns on every page, not only on
                    // the page shown now.
                    finishPick = true;
                    SetEntryEnable();
                    break;
                case "tbCreateOutStockBill":
                    // Disabled after one run, so the same source bills are not pushed again from
                    // this screen.
                    TriggerAutoPush();
                    View.GetMainBarItem("tbCreateOutStockBill").Enabled = false;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 关闭处理
        /// <summary>
        /// 关闭拣货单界面
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // With unsaved deltas, closing is cancelled at once because the answer arrives in a
            // callback. On Yes the deltas are cleared first, so this check finds nothing when the
            // close passes through again, then the temp tables are dropped and the view is closed.
            if (dicRewrite.Count > 0)
            {
                View.ShowMessage(ResManager.LoadKDString("内容已更改且未改写源单,是否确认退出?", "016061000001501", SubSystemType.SCM), MessageBoxOptions.YesNo, MessageBoxResult =>
                {
                    if (MessageBoxResult == MessageBoxResult.Yes)
                    {
                        dicRewrite.Clear();
                        base.BeforeClosed(e);
                        DropTmpTbl();
                        View.Close();
                    }                   
                    return;
                },string.Empty,MessageBoxType.Advise);
                e.Cancel = true;
                return;
            }
            // A normal close always drops both temp tables.
            base.BeforeClosed(e);
            DropTmpTbl();
        }
        #endregion

        #region 打印

        /// <summary>
        /// 封装打印数据
        /// </summary>
        public override void OnPrepareNotePrintData(PreparePrintDataEventArgs e)
        {
            base.OnPrepareNotePrintData(e);
            // 根据单据体的DataSouceId区分传入的是单据头还是单据体
            if (e.DataSourceId.Contains("FEntity"))
            {
                this.CaculateEntityPrintData(e);
            }
            else
            {
                this.CaculateBillHeadPrintData(e);
            }
        }

        /// <summary>
        /// Gives the print template one dynamic column per store, keyed FOrgQty{i} in listOrgName
        /// order and captioned "route&amp;store", the same keys that CaculateEntityPrintData
        /// registers.
        /// </summary>
        public override void OnQueryDynamicColumns(QueryDynamicColumnsEventArgs e)
        {
            base.OnQueryDynamicColumns(e);
            if (e.DataSourceId.Contains("FEntity"))
            {
                List<DynamicColumn> dy = new List<DynamicColumn>();
                for (int i = 0; i < listOrgName.Count; i++)
                {
                    DynamicColumn dynamicColumn = new DynamicColumn();
                    dynamicColumn.Caption = dicOrgName_Line[listOrgName[i]] + "&" + listOrgName[i];
                    dynamicColumn.FieldKey = "FOrgQty" + i;
                    dynamicColumn.IsStatistic = false;
                    dynamicColumn.StatisticScope = 16;
                    dynamicColumn.StatisticType = 1;
                    dy.Add(dynamicColumn);
                }
                e.DynamicColumns = dy;
            }
        }


        /// <summary>
        /// 封装打印的单据头数据
        /// </summary>
        protected virtual void CaculateBillHeadPrintData(PreparePrintDataEventArgs e)
        {
            // Builds the single header print object from the current model values, all converted
            // to text.
            DynamicObject headobj = new DynamicObject(e.DynamicObjectType);
            foreach (var field in e.Fields)
            {
                string fieldKey = Convert.ToString(field);
                string value = string.Empty;
                value = Convert.ToString(this.View.Model.GetValue(fieldKey));
                // 将要打印的模板引擎数据封装到DataObjects属性
                headobj[fieldKey] = value;
            }
            e.DataObjects = new DynamicObject[] { headobj };
        }
        /// <summary>
        /// 封装打印的单据体数据
        /// </summary>
        protected virtual void CaculateEntityPrintData(PreparePrintDataEventArgs e)
        {
            // Prints every row of the show table in sortString order, not only the current grid
            // page.
            string sql = string.Format(@"SELECT * FROM {0} ORDER BY {1}",tmpShowTbl,sortString);
            DynamicObjectCollection rptData= DBUtils.ExecuteDynamicObject(Context, sql);

            DynamicObjectType entryDyObjType = e.DynamicObjectType;
            // Registers each store column on the print row type, so the assignments below have a
            // matching property.
            for (int i = 0; i < listOrgName.Count; i++)
            {
                string fieldNo = "FOrgQty" + i;
                e.Fields.Add(fieldNo);//模板引擎添加对应字段
                entryDyObjType.RegisterSimpleProperty(fieldNo, typeof(object), null, false, new object[] { new SimplePropertyAttribute() { Alias = fieldNo } });
            }
            var listDyObj = new List<DynamicObject>();
            foreach (DynamicObject entryData in rptData)
            {
                #region 单据体
                DynamicObject entryObj = new DynamicObject(entryDyObjType);
                foreach (var field in e.Fields)
                {
                    string fieldNo = Convert.ToString(field);
                    object value = "";
                    // Dotted template keys such as "FMaterialId.FNumber" become
                    // "FMaterialId_FNumber" and are filled from the stored text columns: material
                    // number, warehouse name or stock-unit name, whatever the part after the dot.
                    if (fieldNo.Contains("."))
                    {
                        string tableName = fieldNo.Split('.')[0];
                        string tableField = fieldNo.Split('.')[1];
                        fieldNo = string.Format("{0}_{1}", tableName, tableField);
                        switch (tableName.ToUpper())
                        {
                            case "FMATERIALID":
                                value = entryData.GetDynamicValue<string>("FMaterialNo"); 
                                break;
                            case "FSTOCKID":
                                value = entryData.GetDynamicValue<string>("FStockName"); 
                                break;
                            case "FUNITID":
                                value = entryData.GetDynamicValue<string>("FSTOREUNITNAME");
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        if (fieldNo.ToUpper().Equals("FMATERIALGROUP"))
                        {
                            value = entryData.GetDynamicValue<string>("FMATERIALGROUPNAME");
                        }
                        else if (entryData.DynamicObjectType.Properties.Contains(fieldNo))
                        {
                            value = entryData[fieldNo];
                        }
                    }
                    
                    // 将要打印的模板引擎数据封装到DataObjects属性
                    entryObj[fieldNo] = Convert.ToString(value).Contains(".") ? Convert.ToString(value).TrimEnd('0').TrimEnd('.') : Convert.ToString(value);
                }
                #endregion
                listDyObj.Add(entryObj);
            }
            e.DataObjects = listDyObj.ToArray();
        }
        #endregion
        /// <summary>
        /// 触发自动下推 createOutStockBill
        /// </summary>
        private void TriggerAutoPush()
        {
            // Reads the source bill headers named in listFid and pushes them to outbound bills
            // with SaveAndSubmit through CDConvertCommon.AutoPush. Every resulting operation
            // message is shown in a single advisory box.
            string sql = string.Format(@"SELECT FID,FDISTRIBUTIONORGID,FBILLNO,FBILLTYPEID FROM T_SCMH_ApplyGoolsSum WHERE FID in ({0}) ", string.Join(",", listFid));
            DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(Context, sql);
            long distributeOrgId = Convert.ToInt64(dyCol[0]["FDISTRIBUTIONORGID"]);
            IxbeNo.DE.Contracts.ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            StringBuilder tipMessage = new StringBuilder();
            var result = CDConvertCommon.AutoPush(Context, dyCol, "DE_SCMH_ApplyGoodsSum", "SAL_OUTSTOCK",
                ResManager.LoadKDString("下推【配送出库单】", "016009000000888", SubSystemType.SCM),"DEFAULT", FormOperationEnum.SaveAndSubmit,"");
            var operationResult = result["OperateResult"] as OperateResultCollection;
            foreach (OperateResult item in operationResult)
            {
                tipMessage.AppendLine(item.Message);
            }

            View.ShowMessage(tipMessage.ToString(), MessageBoxType.Advise);
        }

        #region 展示拣货单
        /// <summary>
        /// 导出Excel操作
        /// </summary>
        protected virtual void ExportExcel()
        {
            // Exports only the rows of the current grid page, because SetRptData keeps a single
            // page in the model.
            Entity ety = View.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection dycol = View.Model.GetEntityDataObject(ety);
            if (dycol.Count == 0)
            {
                View.ShowMessage("无可导出数据！", MessageBoxType.Advise);
                return;
            }
            DataSet ds = new DataSet();//Excel数据输出
            DataTable dt = ds.Tables.Add(Model.BusinessInfo.GetForm().Id);

            #region 单据头导出表格Head
            #region 添加列
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // dic maps each exported property name to its display name; for store columns the
            // display name is the store name, which is also the key into dicOrgName_Line.
            foreach (var field in ety.Fields)
            {
                // 配送部门不需导出
                if (field.PropertyName.ToUpper() == "DEPARTMENTID")
                {
                    continue;
                }
                dt.Columns.Add(field.PropertyName);
                dic.Add(field.PropertyName, field.Name.ToString());
            }
            #endregion
            dt.BeginInit();

            #region 表头行
            // The sheet starts with two header rows, property keys and then captions, before the
            // data rows.
            DataRow keyRow = dt.NewRow();
            DataRow captionRow = dt.NewRow();
            foreach (var value in dic)
            {
                keyRow[value.Key] = value.Key;
                // A store on route "R1" named "S" gets the caption "R1&S"; a store with no route
                // ("0") keeps its plain name.
                if (value.Key.Contains("FOrgQty") && dicOrgName_Line[value.Value] != "0")
                {
                    captionRow[value.Key] = dicOrgName_Line[value.Value] + "&" + value.Value;
                }
                else
                    captionRow[value.Key] = value.Value;
            }
            dt.Rows.Add(keyRow);
            dt.Rows.Add(captionRow);
            #endregion
            #endregion

            #region 导出单据体Body
            DataRow rptRow;
            foreach (var entryData in dycol)
            {
                rptRow = dt.NewRow();
                DynamicObject dyMaterial = entryData["MaterialId"] as DynamicObject;
                DynamicObject dyUnit = entryData["UnitID"] as DynamicObject;
                DynamicObject dyStock =entryData["STOCKID"] as DynamicObject;

                foreach (var dic_val in dic)
                {
                    switch (dic_val.Key)
                    {
                        case "MaterialId":
                            // The material is exported as its id; group, model, unit and warehouse
                            // are exported as names.
                            rptRow[dic_val.Key] = entryData["MaterialId_Id"].ToString();
                            break;
                        case "MaterialGroup":
                            if (!ObjectUtils.IsNullOrEmpty(dyMaterial["MaterialGroup"] as DynamicObject))
                            {
                                rptRow[dic_val.Key] = (dyMaterial["MaterialGroup"] as DynamicObject)["Name"].ToString();
                            }
                            break;
                        case "MaterialModel":
                            if (!ObjectUtils.IsNullOrEmpty(dyMaterial))
                            {
                                rptRow[dic_val.Key] = dyMaterial["Specification"].ToString();
                            }
                            break;
                        case "UnitID":
                            if (!ObjectUtils.IsNullOrEmpty(dyUnit))
                            {
                                rptRow[dic_val.Key] = (entryData[dic_val.Key] as DynamicObject)["Name"].ToString();
                            }
                            break;
                        case "StockId":
                            if (!ObjectUtils.IsNullOrEmpty(dyStock))
                            {
                                rptRow[dic_val.Key] = dyStock["Name"].ToString();
                            }
                            break;
                        default:
                            rptRow[dic_val.Key] = entryData[dic_val.Key];
                            break;
                    }
                }
                dt.Rows.Add(rptRow);
            }
            #endregion

            dt.EndInit();

            #region 导出到Excel
            ExcelOperation excelOp = new ExcelOperation(View);
            excelOp.BeginExport();
            excelOp.ExportToFile(ds);
            // The file name is the form name plus a timestamp to hundredths of a second. Slashes
            // are stripped and the name made valid before .xls is added, and the server path is
            // handed to the download form.
            string FileName = string.Format("{0}_{1}", Model.BusinessInfo.GetForm().Name, DateTime.Now.ToString("yyyyMMddHHmmssff"));
            string[] sArray = new string[] { "/", "\\" };
            // 去掉文件名中的\/
            foreach (var sValue in sArray)
            {
                FileName = FileName.Replace(sValue, "");
            }
            FileName = PathUtils.GetValidFileName(FileName);
            string fullFileName = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, FileName);
            string exportFileName = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, FileName);
            fullFileName += ".xls";
            exportFileName += ".xls";
            excelOp.EndExport(fullFileName, SaveFileType.XLS);
            DynamicFormShowParameter dyParam = new DynamicFormShowParameter();//导出输出窗口
            dyParam.FormId = "BOS_FileDownLoad";
            dyParam.OpenStyle.ShowType = ShowType.NonModal;
            dyParam.CustomParams.Add("IsExportData", "true");
            dyParam.CustomParams.Add("url", exportFileName);
            View.ShowForm(dyParam);
            #endregion

        }
        #endregion


        /// <summary>
        /// 重新生成表格
        /// </summary>
        /// <param name="curPage">显示哪一页</param>
        /// 
        #region 刷新表格 SetRptData
        protected virtual void SetRptData(int curPage = 1)
        {
            #region SQL
            StringBuilder strSql = new StringBuilder();
            // Numbers all show-table rows by sortString and keeps rows (p-1)*n+1 to p*n; page 3 at
            // 25 rows per page keeps rows 51 to 75.
            string strRowNum = string.Format("ROW_NUMBER() OVER(ORDER BY {0}) FIDENTITYID", sortString);
            strSql.AppendLine("/*dialect*/ SELECT * from (");
            // FSumQty is selected as 0 and recomputed below from the store columns.
            strSql.AppendLine(" SELECT FSTOCKID,FMaterialId,FMATERIALNAME,FMATERIALGROUPNAME,FMATERIALMODEL,FSTOREUNITID,FInStockQty,0 FSumQty");

            for (int i = 0; i < listOrgName.Count; i++)
            {
                strSql.AppendLine(string.Format(" ,FOrgQty{0}", i));
            }

            strSql.AppendLine(string.Format(",{0} FROM {1} ",  strRowNum, tmpShowTbl));
            strSql.AppendLine(string.Format(") st where FIDENTITYID BETWEEN ({0} - 1)*{1}+1 and {0}*{1} ;", curPage, pageRowNum));
            DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());//当前页物料
            #endregion
            #region 获得多来源单据物料
            // Materials that appear on more than one row are held in several warehouses. Their row
            // with warehouse 0 is the subtotal row built in InsertFullTableData; the others are
            // the per-warehouse stock rows.
            string sql = string.Format(@"select fmaterialId from {0} group by fmaterialId having count(1) > 1", tmpShowTbl);
            var noShow = DBUtils.ExecuteDynamicObject(Context, sql);
            #endregion

            View.Model.BeginIniti();
            View.Model.DeleteEntryData("FEntity");
            List<int> rowsInstock = new List<int>();
            // e is the entry row index, which matches the order of the page rows.
            int e = 0;
            foreach (var dy in dyCol)
            {
                var materialId = Convert.ToInt64(dy["FMaterialId"]);
                string materialName = dy["FMATERIALNAME"].ToString();
                if (noShow.Count > 0 && noShow.Where(p => Convert.ToInt64(p["fmaterialId"]) == materialId).Count() > 0)
                {
                    if (Convert.ToInt64(dy["FSTOCKID"]) == 0)
                    {
                        // The warehouse-0 row of a multi-warehouse material is labelled as the
                        // subtotal.
                        materialName += "(小记)";
                    }
                    else {
                        // Per-warehouse rows of a multi-warehouse material are remembered so their
                        // store cells can be locked below, leaving the subtotal row as the only
                        // editable one.
                        rowsInstock.Add(e);
                    }
                }
                View.Model.CreateNewEntryRow("FEntity");
                View.Model.SetValue("FSTOCKID", Convert.ToInt64(dy["FSTOCKID"]), e);
                View.Model.SetValue("FMaterialId", materialId, e);
                View.Model.SetValue("FMaterialName", materialName, e);
                View.Model.SetValue("FMaterialGroup", dy["FMATERIALGROUPNAME"].ToString(), e);
                View.Model.SetValue("FMaterialModel", dy["FMATERIALMODEL"].ToString(), e);
                View.Model.SetValue("FUnitID", Convert.ToInt64(dy["FSTOREUNITID"]), e);
                View.Model.SetValue("FInStockQty", Convert.ToDecimal(dy["FInStockQty"]), e);
                // For example, store columns 2, 0 and 3 give a row total of 5.
                decimal sum = new decimal(0);
                for (int i = 0; i < listOrgName.Count; i++)
                {
                    View.Model.SetValue("FOrgQty" + i, Convert.ToDecimal(dy["FOrgQty" + i]), e);
                    sum += Convert.ToDecimal(dy["FOrgQty" + i]);
                }
                View.Model.SetValue("FSumQty", sum, e);
                e++;
            }

            View.UpdateView("FEntity");
            View.Model.EndIniti();
            // After finishing, every store cell is locked; before that, only the per-warehouse
            // rows are locked.
            if (finishPick)
            {
                SetEntryEnable();
            }
            else
            {
                for (int i = 0; i < listOrgName.Count; i++)
                {
                    rowsInstock.ForEach(p => ((Control)View.GetFieldEditor("FOrgQty" + i, p)).SetEnabled("", false));
                }
            }
            
        }
        #endregion

        #region 把数据库里的数据插入成表
        /// <summary>
        /// 根据拣货条件，从数据库取数，插入临时表
        /// </summary>
        protected virtual bool GetRptDataSql(string strWhere)
        {
            // Runs the source query and fills both temp tables. The first query returns distinct
            // source bill, store, route name and minimum route sequence. A store with no active
            // route in the pick org gets route "0". Returns false when nothing matches, in which
            // case no temp table is created.
            StringBuilder strSql = new StringBuilder();
            StringBuilder sbFrom = new StringBuilder();
            //From
            sbFrom.Append(string.Format(@" FROM {0} INS
                INNER JOIN {1} INSE ON INS.FID=INSE.FID 
                INNER JOIN T_SCMH_ApplyGoolsSumEntry_R INSER ON INSER.FENTRYID = INSE.FENTRYID 
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = INSE.FMATERIALID 
                INNER JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID AND TBM_L.FLOCALEID = {4} 
                INNER JOIN T_ORG_Organizations Org ON Org.FORGID = {2}
                INNER JOIN T_ORG_Organizations_L Org_L ON Org.FORGID=Org_L.FORGID AND Org_L.FLOCALEID = {4} 
                INNER JOIN t_BD_MaterialBase TBMB ON TBM.FMATERIALID= TBMB.FMATERIALID
                INNER JOIN T_BD_MATERIALGROUP TMC ON TBM.FMATERIALGROUP = TMC.FID
                INNER JOIN T_BD_MATERIALGROUP_L TMC_L ON TMC.FID = TMC_L.FID AND TMC_L.FLOCALEID = {4} 
                --LEFT JOIN T_BD_DEPARTMENT_L Dpt_L ON {3}=Dpt_L.FDEPTID AND Dpt_L.FLOCALEID = {4} 
                LEFT JOIN (SELECT TSDR.fid,TSDR.fNumber,fshopID,FNAME,min(fseq) seq 
                        FROM t_SCMS_DistributeRoute TSDR 
                        LEFT JOIN t_SCMS_DistributeRoute_L TSDR_L ON TSDR.FID = TSDR_L.FID AND TSDR_L.FLOCALEID = {4}
                        LEFT JOIN t_SCMS_DistributeRouteEntity TSDRE ON TSDR.FID = TSDRE.FID AND CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) >= FValidDate and CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) <= FInValidDate
                        WHERE TSDR.FDISTRIBUTEORGID = {5} AND TSDR.FDocumentStatus = 'C' AND TSDR.FForbidStatus  = 'A' 
                        group by TSDR.fid,TSDR.fNumber,fshopID,FNAME) TSDR ON TSDR.FShopId = Org.FORGID ", 
                        HEADTABLE,ENTRYTABLE,RECORGID,RECDEPTID,Context.UserLocale.LCID.ToString(),PickOrgId));

            strSql.Append(string.Format(@"/*dialect*/ SELECT DISTINCT INS.FID,Org_L.FORGID,Org_L.FNAME FRECORGNAME,ISNULL(TSDR.FNAME,'0') OutStockLine,TSDR.seq"));
            strSql.Append(sbFrom.ToString());

            strSql.Append(strWhere);
            strSql.Append(" ORDER BY FRECORGNAME; ");
            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());
            if (dyColl.Count() == 0)
            {
                return false;
            }
            
            //获取所有单据ID
            listFid = dyColl.Select(s => s["FID"].ToString()).Distinct().ToList();

            // Sorts by route name and then by descending sequence before grouping by store name.
            // When a store matches several routes, the first one in this order becomes its route.
            var gb = dyColl.OrderBy(p => p["OutStockLine"].ToString()).ThenByDescending(p => p["seq"].ToString()).Select(p =>
            new { OrgName = p["FRECORGNAME"].ToString(), OrgId = p["FORGID"].ToString(), Line = p["OutStockLine"].ToString() }).Distinct();

            //获取所有门店 所有编码 所有名称 对应单据
            dicOrgName_OrgId = gb.GroupBy(x => x.OrgName).ToDictionary(g => g.Key, g => Convert.ToInt64(g.First().OrgId));
            dicOrgName_Line = gb.GroupBy(x => x.OrgName).ToDictionary(g => g.Key, g => g.First().Line);
            listOrgName = dicOrgName_OrgId.Keys.ToList();
            if (dicOrgName_OrgId.Keys.Count() == 0)
            {
                return false;
            }
            //临时表
            CreateFullTable();
            CreateShowTable();

            // The statements queued by both insert methods run together after the tables exist;
            // InsertFullTableData has already run its first statements directly.
            List<SqlObject> SQLList = new List<SqlObject>();

            //显示数据
            InsertFullTableData(sbFrom, strWhere, ref SQLList);
            InsertShowData(ref SQLList);
            //执行所有Sql语句
            DBUtils.ExecuteBatch(Context, SQLList);

            return true;
           
        }

       
        #endregion

        #region 插入FullTable
        /// <summary>
        /// 插入FullTable
        /// </summary>
        /// <param name="sbFrom"></param>
        /// <param name="strWhere"></param>
        /// <param name="SQLList"></param>
        protected virtual void InsertFullTableData(StringBuilder sbFrom, string strWhere, ref List<SqlObject> SQLList)
        {
            string[] orgName = listOrgName.ToArray();//循环排序的门店名称
            // Bracket-quotes store names for PIVOT column lists, doubling any ']'; a store named
            // "A]B" becomes [A]]B].
            string strOrgName = string.Join("],[", orgName.Select(n => n.Replace("]", "]]")));

            StringBuilder strSql = new StringBuilder();

            // Sums the outstanding base quantity (entry base qty minus sent qty) per material and
            // store, pivots stores into columns in listOrgName order and turns missing stores into
            // 0. The leading 0,'','' fill the warehouse columns and the 0 before the store columns
            // is FInStockBaseQty.
            strSql.AppendLine(string.Format(@"/*dialect*/INSERT INTO {0} 
             SELECT 0,'','',FMaterialId,FMasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, 
             FMATERIALGROUPID,FMATERIALGROUPNAME,FBASEUNITID,0,ISNULL([{1}],0) 
             from ( 
                 SELECT Org_L.FNAME FSALEORGNAME,                 
                 TBM.FMaterialId,TBM.FMasterId,TBM.FNUMBER FMATERIALNO,TBM_L.FNAME FMATERIALNAME,TBM_L.FSPECIFICATION FMATERIALMODEL, 
                 TMC.FID FMATERIALGROUPID,TMC_L.FName FMATERIALGROUPNAME,INSE.FBASEUNITID, 
                 SUM(INSE.FBASEUNITQTY - FSentJNBaseQty) FBaseQty
                  {2} {3}
                 GROUP BY Org_L.FNAME,
                 TBM.FMaterialId,TBM.FMASTERID,TBM.FNUMBER,TBM_L.FNAME,TBM_L.FSPECIFICATION, 
                 TMC.FID,TMC_L.FName,INSE.FBASEUNITID 
             ) st
             PIVOT(SUM(FBaseQty) FOR FSALEORGNAME IN([{4}])) AS T ;",
            tmpFullRptTbl,
            string.Join("],0),ISNULL([",listOrgName.Select(n => n.Replace("]", "]]"))),
            sbFrom.ToString(),
            strWhere,
            strOrgName));

            // With a warehouse filter, materials with no positive inventory in a matching
            // warehouse of the picking organisation are removed.
            if (sbWhereStock.ToString() != "")
            {
                strSql.AppendLine(string.Format(@" Delete {0} 
                FROM {0} tmp             
	            WHERE NOT EXISTS (select 1 from t_stk_inventory TSI 
                    INNER JOIN t_BD_Stock TBS ON TBS.FSTOCKID = TSI.FSTOCKID 
                    INNER JOIN t_BD_Stock_L TBS_L ON TBS_L.FSTOCKID = TBS.FSTOCKID AND TBS_L.FLOCALEID = {3} 
                    WHERE TSI.FMATERIALID = tmp.FMasterId
                    AND TSI.FSTOCKORGID = {1} AND TSI.FBASEQTY > 0 {2});",
                tmpFullRptTbl, PickOrgId, sbWhereStock.ToString(), Context.UserLocale.LCID.ToString()));
            }
            #region 判断已根据仓库筛掉的物料,这部分不显示
            // Lists materials held in more than one matching warehouse. This runs in the same
            // batch as the insert and the delete above, which therefore execute here, before the
            // select reads the table.
            strSql.Append(string.Format(@"SELECT FMATERIALID,COUNT(1) NUM FROM 
        (SELECT distinct TSI.FMATERIALID,TSI.FSTOCKID
            FROM t_stk_inventory TSI 
	        INNER JOIN {0} tmp ON tmp.FMasterId = TSI.FMATERIALID 
            INNER JOIN t_BD_Stock TBS ON TBS.FSTOCKID = TSI.FSTOCKID 
            INNER JOIN t_BD_Stock_L TBS_L ON TBS_L.FSTOCKID = TBS.FSTOCKID AND TBS_L.FLOCALEID = {3} 
            WHERE TSI.FSTOCKORGID = {1} AND TSI.FBASEQTY > 0 {2}
            GROUP BY TSI.FMATERIALID,TSI.FSTOCKID 
        ) T GROUP BY FMATERIALID
        HAVING COUNT(1) > 1;", tmpFullRptTbl, PickOrgId, sbWhereStock.ToString(), Context.UserLocale.LCID.ToString()));

            #region 执行sql
            DynamicObjectCollection dyCol = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());
            // Maps master material id to its warehouse count; the keys are reused in both IN lists
            // below.
            var dic = dyCol.ToDictionary(p => Convert.ToInt64(p["FMATERIALID"]), p => Convert.ToDecimal(p["NUM"]));
            strSql.Clear();
            #endregion

            #endregion
            // Sets warehouse and inventory on the demand rows. A single-warehouse material gets
            // that warehouse's id, number, name and quantity. A multi-warehouse material matches
            // the UNION row with warehouse 0 and summed quantity, so holdings of 10 and 5 make its
            // demand row a subtotal with warehouse 0 and inventory 15. Materials without inventory
            // keep warehouse 0 and inventory 0.
            strSql.AppendLine(string.Format(@"/*dialect*/with a as (
                    SELECT TSI.FMATERIALID,TSI.FSTOCKID,TBS.FNUMBER,TBS_L.FNAME,SUM(TSI.FBASEQTY) AS baseQty 
                    FROM t_stk_inventory TSI 
                    INNER JOIN {0} tmp ON tmp.FMasterId = TSI.FMATERIALID 
                    INNER JOIN t_BD_Stock TBS ON TBS.FSTOCKID = TSI.FSTOCKID 
                    INNER JOIN t_BD_Stock_L TBS_L ON TBS_L.FSTOCKID = TBS.FSTOCKID AND TBS_L.FLOCALEID = {3} 
                    WHERE TSI.FSTOCKORGID = {1} and TSI.FBASEQTY > 0 {2}
                    GROUP BY TSI.FMATERIALID,TSI.FSTOCKID,TBS.FNUMBER,TBS_L.FNAME ) 
                MERGE INTO {0} tmp 
                USING (SELECT FMATERIALID,FSTOCKID,FNUMBER,FNAME,baseQty FROM a ",tmpFullRptTbl,PickOrgId,sbWhereStock.ToString(),Context.UserLocale.LCID.ToString()));
            if (dic.Count > 0)
            {
                //存在物料对应多个仓库行
                strSql.AppendLine(string.Format(@" WHERE FMATERIALID NOT IN ({0})
                UNION ALL SELECT FMATERIALID,0,'','',SUM(baseQty) baseQty FROM a WHERE FMATERIALID IN ({0}) GROUP BY FMATERIALID ",string.Join(",",dic.Keys.ToList())));
            }
            strSql.AppendLine(string.Format(@" ) st 
                ON(tmp.FMasterId = st.FMATERIALID) 
                WHEN MATCHED 
                THEN UPDATE SET FInStockBaseQty = st.baseQty , 
                FSTOCKID = st.FSTOCKID,
                FSTOCKNO = st.FNUMBER,
                FSTOCKNAME = st.FNAME ;"));

            // Adds one inventory-only row per warehouse for each multi-warehouse material; its
            // store columns stay at their default 0. The material is resolved through its master
            // id and the picking organisation.
            if(dic.Count > 0)
            {    
                //插入多来源物料行  
                strSql.AppendLine(string.Format(@"INSERT INTO {0} (FStockId,FStockNO,FStockNAME,FMaterialId,FMasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,FBaseUNITID,FInStockBaseQty)
                 SELECT TSI.FSTOCKID,TBS.FNUMBER,TBS_L.FNAME, 
                 TBM.FMATERIALID,TBM.FMasterId,TBM.FNUMBER FMATERIALNO,TBM_L.FNAME FMATERIALNAME,TBM_L.FSPECIFICATION FMATERIALMODEL, 
                 TMC.FID FMATERIALGROUPID,TMC_L.FName FMATERIALGROUPNAME,TSI.FBASEUNITID, 
                 SUM(TSI.FBASEQTY) FBaseQty
	            FROM t_stk_inventory TSI 
                LEFT JOIN T_BD_MATERIAL TBM ON TBM.FMASTERID = TSI.FMATERIALID AND TBM.FUSEORGID = TSI.FSTOCKORGID
                LEFT JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID AND TBM_L.FLOCALEID = {4} 
                LEFT JOIN t_BD_MaterialBase TBMB ON TBM.FMATERIALID= TBMB.FMATERIALID
                LEFT JOIN T_BD_MATERIALGROUP TMC ON TBM.FMATERIALGROUP = TMC.FID
                LEFT JOIN T_BD_MATERIALGROUP_L TMC_L ON TMC.FID = TMC_L.FID AND TMC_L.FLOCALEID = {4} 
                LEFT JOIN t_BD_Stock TBS ON TBS.FSTOCKID = TSI.FSTOCKID 
                LEFT JOIN t_BD_Stock_L TBS_L ON TBS_L.FSTOCKID = TBS.FSTOCKID AND TBS_L.FLOCALEID = {4} 
	            WHERE TSI.FSTOCKORGID = {2} AND TSI.FBASEQTY > 0 {5}
                AND TSI.FMATERIALID IN ({3})
	            GROUP BY TSI.FSTOCKID,TBS.FNUMBER,TBS_L.FNAME, 
                 TBM.FMATERIALID,TBM.FMasterId,TBM.FNUMBER,TBM_L.FNAME,TBM_L.FSPECIFICATION, 
                 TMC.FID,TMC_L.FName,TSI.FBASEUNITID ;",  tmpFullRptTbl,RECDEPTID, PickOrgId, 
                 string.Join(",", dic.Keys.ToList()),Context.UserLocale.LCID.ToString(),sbWhereStock.ToString()));
            }

            // The MERGE and the extra inserts are queued and run later in GetRptDataSql's batch,
            // before the show insert.
            SQLList.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        #endregion

        #region 插入ShowTable
        /// <summary>
        /// 插入ShowTable
        /// </summary>
        /// <param name="SQLList"></param>
        protected virtual void InsertShowData(ref List<SqlObject> SQLList)
        {
            // Converts full-table rows to the material's stock unit, rounded to that unit's
            // precision, and computes FSumQty. e is the base unit of the stock unit's group. times
            // is the base-to-e rate divided by the stock-to-e rate, each rate taken as numerator
            // over denominator. For example, rates 1/1 and 12/1 give times 1/12, so a base
            // quantity of 24 becomes 2. The two UNION branches cover the base-to-e rate stored in
            // either direction.
            string LCID = Context.UserLocale.LCID.ToString();

            StringBuilder sbSqlOrgBaseQty = new StringBuilder();
            StringBuilder sbSqlOrgQty = new StringBuilder();
            StringBuilder sbSqlShowQty = new StringBuilder();
            StringBuilder sbSumQty = new StringBuilder();
            for (int i = 0; i < listOrgName.Count; i++)
            {
                sbSqlOrgBaseQty.AppendFormat(" ,FOrgBaseQty{0}", i);
                sbSqlOrgQty.AppendFormat(" ,FOrgQty{0}", i);
                sbSqlShowQty.AppendFormat(" ,ROUND(FOrgBaseQty{0} * times, FPRECISION) '{1}'", i, listOrgName[i].Replace("'", "''"));
                sbSumQty.AppendFormat("FOrgQty{0} +",i);
            }
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(string.Format(@"/*dialect*/ INSERT INTO {0}  ", tmpShowTbl));
            strSql.AppendLine(" (FStockId,FStockNO,FStockNAME,FMaterialId,FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,FSTOREUNITID,FSTOREUNITNAME");
            strSql.AppendFormat(",FInStockQty{0})", sbSqlOrgQty.ToString());
            strSql.AppendLine(" SELECT FStockId,FstockNo,FstockName,FMaterialId,FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,FSTOREUNITID,FSTOREUNITNAME ");
            strSql.AppendFormat(" ,ROUND(FInStockBaseQty * times, FPRECISION){0} ", sbSqlShowQty.ToString());
            strSql.AppendLine(" from( ");
            strSql.AppendLine(" SELECT sst.FStockId,sst.FstockNo,sst.FstockName,sst.FMaterialId,sst.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, ");
            strSql.AppendLine(" FMATERIALGROUPID,FMATERIALGROUPNAME,TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,FInStockBaseQty, ");
            strSql.AppendLine(" cast(TBU.FConvertNumerator * TBU2.FConvertDenominator as float) / (TBU.FConvertDenominator * TBU2.FConvertNumerator) times, TU.FPRECISION ");
            strSql.AppendLine(sbSqlOrgBaseQty.ToString());
            strSql.AppendLine(string.Format(" FROM {0} sst  ", tmpFullRptTbl));
            strSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TMS.FMATERIALID = sst.FMATERIALID");
            strSql.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID ");
            strSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", LCID));
            strSql.AppendLine(" INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1 ");
            // A rate specific to the material wins; the generic rate (material 0) is used only
            // when no specific rate exists for that pair of units.
            strSql.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU ON e.FUNITID = TBU.FDestUnitId AND sst.FBASEUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = sst.FMASTERID OR (TBU.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R1 WHERE R1.FDestUnitId = TBU.FDestUnitId AND R1.FCurrentUnitid = TBU.FCurrentUnitid AND R1.FMATERIALID = sst.FMASTERID))) ");
            strSql.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = sst.FMASTERID OR (TBU2.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R2 WHERE R2.FDestUnitId = TBU2.FDestUnitId AND R2.FCurrentUnitid = TBU2.FCurrentUnitid AND R2.FMATERIALID = sst.FMASTERID))) ");
            strSql.AppendLine(" UNION SELECT sst.FStockId,sst.FstockNo,sst.FstockName,sst.FMaterialId,sst.FMASTERID,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL, ");
            strSql.AppendLine(" FMATERIALGROUPID,FMATERIALGROUPNAME, TMS.FSTOREUNITID,T27.FNAME FSTOREUNITNAME,FInStockBaseQty, ");
            strSql.AppendLine(" cast(TBU.FConvertDenominator * TBU2.FConvertDenominator as float) / (TBU.FConvertNumerator * TBU2.FConvertNumerator) times, TU.FPRECISION ");
            strSql.AppendLine(sbSqlOrgBaseQty.ToString());
            strSql.AppendLine(string.Format(" FROM {0} sst  ", tmpFullRptTbl));
            strSql.AppendLine(" LEFT JOIN t_BD_MaterialStock TMS ON TMS.FMATERIALID = sst.FMATERIALID");
            strSql.AppendLine(" LEFT JOIN t_BD_Unit TU ON TU.FUNITID=TMS.FSTOREUNITID ");
            strSql.AppendLine(string.Format(" LEFT JOIN t_BD_Unit_L T27 ON TMS.FSTOREUNITID=T27.FUNITID AND T27.FLOCALEID = {0} ", LCID));
            strSql.AppendLine(" INNER JOIN T_BD_UNIT e ON e.FUNITGROUPID IN (SELECT FUNITGROUPID FROM T_BD_UNIT WHERE FUNITID = TMS.FSTOREUNITID) AND e.FISBASEUNIT = 1 ");
            strSql.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU ON sst.FBASEUNITID = TBU.FDestUnitId AND e.FUNITID = TBU.FCurrentUnitid AND (TBU.FMATERIALID = sst.FMASTERID OR (TBU.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R1 WHERE R1.FDestUnitId = TBU.FDestUnitId AND R1.FCurrentUnitid = TBU.FCurrentUnitid AND R1.FMATERIALID = sst.FMASTERID))) ");
            strSql.AppendLine(" INNER JOIN T_BD_UNITCONVERTRATE TBU2 ON e.FUNITID  = TBU2.FDestUnitId AND TMS.FSTOREUNITID = TBU2.FCurrentUnitid AND (TBU2.FMATERIALID = sst.FMASTERID OR (TBU2.FMATERIALID = 0 AND NOT EXISTS (SELECT 1 FROM T_BD_UNITCONVERTRATE R2 WHERE R2.FDestUnitId = TBU2.FDestUnitId AND R2.FCurrentUnitid = TBU2.FCurrentUnitid AND R2.FMATERIALID = sst.FMASTERID))) ) mt;");
            // Row total from the store columns, e.g. "FOrgQty0 +FOrgQty1 +" trimmed to "FOrgQty0
            // +FOrgQty1".
            strSql.AppendLine(string.Format(" update {0} SET FSUMQTY = {1} ;",tmpShowTbl,sbSumQty.ToString().TrimEnd('+')));
            // The full table has no further use once the show table is filled; its name is kept so
            // DropTmpTbl can release it.
            strSql.AppendLine($" TRUNCATE TABLE {tmpFullRptTbl} ;");
            SQLList.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
        }
        #endregion

        #region 创建FullRpt表，创建Show表
        /// <summary>
        /// 创建FullRpt表
        /// </summary>
        /// <returns></returns>
        protected void CreateFullTable()
        {
            // Each call takes a new temp table name from the platform. The DDL runs in a
            // RequiresNew transaction scope, so it commits apart from any surrounding transaction.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpFullRptTbl = dbService.CreateTemporaryTableName(Context);
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpFullRptTbl));
            strSql.AppendLine(" FStockId INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FStockNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FStockNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMaterialId INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMasterId INT NOT NULL DEFAULT(0), ");

            strSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALGROUPID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALGROUPNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FBaseUNITID INT NOT NULL DEFAULT(0), ");

            strSql.AppendLine(" FInStockBaseQty DECIMAL(23,10) NOT NULL DEFAULT(0) ");
            // One FOrgBaseQty{i} column per store, in listOrgName order.
            for (int i = 0; i < listOrgName.Count; i++)
            {
                #region SQL Server 动态表单 添加字段
                strSql.AppendLine(string.Format(" ,FOrgBaseQty{0} DECIMAL(23,10) NULL DEFAULT(0) ",i));
                #endregion
            }
            strSql.AppendLine(" ) ");
            strSql.AppendLine($"CREATE INDEX IX_{tmpFullRptTbl} ON {tmpFullRptTbl} (FMaterialId);");
            #region 提交事务
            using (KDTransactionScope tx = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, strSql.ToString());
                tx.Complete();
            }
            #endregion
        }
        /// <summary>
        /// 动态创建Show表
        /// </summary>
        /// <returns></returns>
        protected virtual void CreateShowTable()
        {
            // Same pattern as CreateFullTable, with stock-unit FOrgQty{i} columns and nullable
            // warehouse columns, because the show table also receives rows restored from a saved
            // pick.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            tmpShowTbl = dbService.CreateTemporaryTableName(Context);
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(string.Format(" CREATE TABLE {0} ( ", tmpShowTbl));
            strSql.AppendLine(" FStockId INT NULL DEFAULT(0), ");
            strSql.AppendLine(" FStockNO NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FStockNAME NVARCHAR(100) NULL DEFAULT(''), ");
            strSql.AppendLine(" FMaterialId INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMasterId INT NOT NULL DEFAULT(0), ");

            strSql.AppendLine(" FMATERIALNO NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALMODEL NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FMATERIALGROUPID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FMATERIALGROUPNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");
            strSql.AppendLine(" FSTOREUNITID INT NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FSTOREUNITNAME NVARCHAR(100) NOT NULL DEFAULT(''), ");

            strSql.AppendLine(" FInStockQty DECIMAL(23,10) NOT NULL DEFAULT(0), ");
            strSql.AppendLine(" FSumQty DECIMAL(23,10) NOT NULL DEFAULT(0) ");
            for (int i = 0; i < listOrgName.Count; i++)
            {
                #region SQL Server 动态表单 添加字段
                strSql.AppendLine(string.Format(" ,FOrgQty{0} DECIMAL(23,10) NULL DEFAULT(0) ",i));
                #endregion
            }
            strSql.AppendLine(" ) ");
            strSql.AppendLine($"CREATE INDEX IX_{tmpShowTbl} ON {tmpShowTbl} (FMaterialId);");
            #region 提交事务
            using (KDTransactionScope tx = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, strSql.ToString());
                tx.Complete();
            }
            #endregion
        }
        /// <summary>
        /// 删除临时表
        /// </summary>
        protected void DropTmpTbl()
        {
            // Releases both temp table names through the platform service.
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.DeleteTemporaryTableName(Context, new string[] { tmpFullRptTbl });
            dbService.DeleteTemporaryTableName(Context, new string[] { tmpShowTbl });
        }
        #endregion

        #region 显示界面返回结果，Where查询条件
        /// <summary>
        /// Where查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected virtual string GetWhere(FilterParameter filter)
        {
            // Builds the WHERE clause for the source query. It also sets the shared state used
            // later: DATE, DateTypeName, PickOrgId, sortString, the date range fields and
            // sbWhereStock. This is why showFilterForm calls it before GetRptDataSql.
            StringBuilder sbSqlWhere = new StringBuilder();
            DynamicObject customFilter = filter.CustomFilter;
            // 表单已取消状态为确定条件向下汇总
            switch (customFilter["DateType"].ToString())
            {
                // Date kind "2" filters on creation date, "3" on approval date, and anything else
                // on the summary date.
                case "2":
                    DATE = "INS.FCREATEDATE";
                    DateTypeName = "创建时间";
                    break;
                case "3":
                    DATE = "INS.FAPPROVEDATE";
                    DateTypeName = "审核时间";
                    break;
                default:
                    DATE = "INS.FSUMDATE";
                    DateTypeName = "业务日期";
                    break;
            }
            this.PickOrgId = this.GetDataByKey(customFilter, "PickOrgId_Id").ToString();
            sortString = "FMATERIALNO, FStockNO";
            if (filter.SortString.Length > 0)
            {
                sortString = filter.SortString;
            }

            sbSqlWhere.AppendFormat(" where INS.FDISTRIBUTIONORGID = {0} AND INS.FDOCUMENTSTATUS = 'C' AND INS.FCANCELSTATUS = 'A' AND INS.FCLOSESTATUS = 'A' AND INSE.FMRPCLOSESTATUS = 'A'", PickOrgId);
            // Cleared before getAdvancedWhere and the warehouse range append new predicates.
            sbWhereStock.Clear();
            
            //自定义过滤
            getAdvancedWhere(filter, ref sbSqlWhere);

            //配送路线
            DynamicObjectCollection dyColOutLine = customFilter["OutStockLine"] as DynamicObjectCollection;
            if (dyColOutLine.Count > 0)
            {
                // Routes and stores are optional multi-selects; an empty selection adds no
                // condition.
                sbSqlWhere.AppendLine($" AND TSDR.FID IN ({string.Join(",",dyColOutLine.Select(s=>Convert.ToInt64(s["OutStockLine_id"])).Distinct().ToList())})");
            }
            //门店
            DynamicObjectCollection dyColOrgId = customFilter["FOrgIdMul"] as DynamicObjectCollection;
            if (dyColOrgId.Count > 0)
            {
                sbSqlWhere.AppendLine($" AND {RECORGID} in ({string.Join(",", dyColOrgId.Select(s => Convert.ToInt64(s["FOrgIdMul_id"])).Distinct().ToList())})");
            }

            //日期范围
            if (GetDataByKey(customFilter, "BeginDate").Trim() != string.Empty)
            {
                dtBeginDate = Convert.ToDateTime(GetDataByKey(customFilter, "BeginDate"));
                sbSqlWhere.AppendLine(string.Format(" AND {0} >= '{1}'  ", DATE, dtBeginDate));
            }
            if (GetDataByKey(customFilter, "EndDate").Trim() != string.Empty)
            {
                dtEndDate = Convert.ToDateTime(GetDataByKey(customFilter, "EndDate"));
                // The end bound is exclusive of the next day, so every time on the end date itself
                // is included.
                sbSqlWhere.AppendLine(string.Format(" AND {0} < DATEADD(DD , 1,'{1}') ", DATE, dtEndDate));
            }

            //起始仓库

            if (customFilter["BeginStockId_id"].ToString() != "0")
            {
                // The warehouse range goes into sbWhereStock, so it filters inventory rather than
                // source entries; quotes in numbers are doubled.
                sbWhereStock.Append(string.Format(" AND TBS.FNumber >= '{0}'", ((DynamicObject)customFilter["BeginStockId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndStockId_id"].ToString() != "0")
            {
                sbWhereStock.Append(string.Format(" AND TBS.FNumber <= '{0}'", ((DynamicObject)customFilter["EndStockId"])["Number"].ToString().Replace("'", "''")));
            }

            //起始物料分类
            if (customFilter["MaterialGroup_id"].ToString() != "0")
            {
                sbSqlWhere.AppendLine(string.Format(" AND TMC.FNumber >= '{0}'", ((DynamicObject)customFilter["MaterialGroup"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndGroup_id"].ToString() != "0")
            {
                sbSqlWhere.AppendLine(string.Format(" AND TMC.FNumber <= '{0}'", ((DynamicObject)customFilter["EndGroup"])["Number"].ToString().Replace("'", "''")));
            }

            //起始物料
            if (customFilter["BeginMaterialId_id"].ToString() != "0")
            {
                sbSqlWhere.AppendLine(string.Format(" AND TBM.FNumber >= '{0}'", ((DynamicObject)customFilter["BeginMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            if (customFilter["EndMaterialId_id"].ToString() != "0")
            {
                sbSqlWhere.AppendLine(string.Format(" AND TBM.FNumber <= '{0}'", ((DynamicObject)customFilter["EndMaterialId"])["Number"].ToString().Replace("'", "''")));
            }
            //中央厨房标识，统配代发商品
            sbSqlWhere.AppendLine(" AND (INSE.FISDIRECTCD <> 1 OR INSE.FISUNIFICATIONCD = 1)");//过滤掉直送的
            //当前拣货数量是否已大于累计出库数
            sbSqlWhere.AppendLine(" AND INSE.FBASEUNITQTY > FSentJNBaseQty");

            return sbSqlWhere.ToString();
        }
        #endregion

        #region 高级过滤条件
        /// <summary>
        /// 高级过滤条件
        /// </summary>
        protected virtual void getAdvancedWhere(FilterParameter filter, ref StringBuilder sbSqlWhere)
        {
            // Turns the filter dialog's advanced condition into SQL. Field keys are replaced with
            // the aliases used in the source query. Warehouse conditions are moved into
            // sbWhereStock, and in the source filter they are replaced with " 1 = 1 ", because
            // that query has no warehouse join.
            string filterStr = filter.FilterString.Trim();
            if (filterStr == "")
            {
                return;
            }
            //替换基础显示条件与单据数据库的列名
            filterStr = filterStr.Replace("FBeginDate", DATE);
            filterStr = filterStr.Replace("FOutLineNo", "TSDR.FNUMBER");
            filterStr = filterStr.Replace("FOutLineName", "TSDR.FName");
            filterStr = filterStr.Replace("FOrgNumber", "Org.FNUMBER");
            filterStr = filterStr.Replace("FOrgName", "Org_L.FName");
            filterStr = filterStr.Replace("FBillNo", "INS.FBillNo");
            filterStr = filterStr.Replace("FMATERIALGROUPNO", "TMC.FNumber");
            filterStr = filterStr.Replace("FMATERIALGROUPNAME", "TMC_L.FNAME");
            filterStr = filterStr.Replace("FMatNumber", "TBM.FNUMBER");
            filterStr = filterStr.Replace("FMatName", "TBM_L.FNAME");
            filterStr = filterStr.Replace("FMatModel", "TBM_L.FSPECIFICATION");
            filterStr = filterStr.Replace("FRemarks", "INS.FNOTE");

            //仓库相关条件
            var sqlSplitStock = filterStr.Split(new string[] { "OR", "AND" }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            StringBuilder sbAdvStock = new StringBuilder();
            foreach (var item in sqlSplitStock)
            {
                if (item.Contains("FStockNo") || item.Contains("FStockName"))
                {
                    string right = filterStr.Split(new string[] { item }, StringSplitOptions.None)[0];
                    string cond = item.Replace("FStockNo", "TBS.FNUMBER").Replace("FStockName", "TBS_L.FNAME");
                    if (sbAdvStock.Length == 0)
                    {
                        sbAdvStock.Append(cond);
                    }
                    else if (right.LastIndexOf("AND") > right.LastIndexOf("OR"))
                    {
                        sbAdvStock.Append(" AND " + cond);
                    }
                    else
                        sbAdvStock.Append(" OR " + cond);
                }
            }
            if (sbAdvStock.Length > 0)
            {
                sbWhereStock.Append(" AND (" + sbAdvStock.ToString() + ")");
            }
            // Splits again on parentheses as well, so warehouse pieces inside groups are found and
            // replaced without removing the brackets around them.
            var sqlSplit = filterStr.Split(new string[] { "OR", "AND", "(", ")" }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
            foreach (var item in sqlSplit)
            {
                if (item.Contains("FStockNo") || item.Contains("FStockName"))
                {
                    filterStr = filterStr.Replace(item, " 1 = 1 ");
                }
            }
            sbSqlWhere.Append(" AND " + filterStr);
        }
        #endregion

        #region 数组取值
        /// <summary>
        /// 取"干净"的数据
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value as text, or an empty string when the object is null, the key is
            // missing (the exception is swallowed) or the value is null or blank.
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }
        /// <summary>
        /// 取"干净"的数据
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected long GetIdByKey(DynamicObject dy, string key)
        {
            // Same rules as GetDataByKey, but returns a long and gives 0 for a missing, blank or
            // non-numeric value.
            long result = 0;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = Convert.ToInt64(dy[key]);
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }
        #endregion

        #region 开发库方法
        public UnitConvert getUnitConvert(Context ctx, long lMsterId, long lsourceUnitId, long ldestUnitId)
        {
            // Asks the unit conversion service for the rate between two units of a master
            // material.
            IUnitConvertService UnitConvertService = IxbeNo.DE.App.ServiceHelper.GetUnitConvertService();
            UnitConvert result = UnitConvertService.GetUnitConvertRate(ctx, new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
            {
                MasterId = lMsterId,
                SourceUnitId = lsourceUnitId,
                DestUnitId = ldestUnitId
            });
            return result;
        }
        #endregion

        #region 获得物料范围显示值
        /// <summary>
        /// 获得物料范围显示值
        /// </summary>
        /// <param name="to">界面上范围起始的基础资料</param>
        /// <param name="from">界面上范围结束的基础资料</param>
        /// <returns></returns>
        protected string GetTitleScrope(DynamicObject from, DynamicObject to)
        {
            // Formats a range as "from(Name)--to(Name)". When only one end is set it gives
            // "from(Name)--" or "--to(Name)", and when neither is set the localized "all" text;
            // for example "01(Apple)--05(Pear)".
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0 && GetDataByKey(to, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
                result += "--";
            }
            else if (GetDataByKey(to, "Number").Length > 0)
            {
                result = "--";
                result += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
            }
            else
            {
                result = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.SCM);
            }
            return result;
        }
        #endregion

        #region 复制方法
        private IBillView CreateView(string TargetFormId)
        {
            // Builds a bill view for the target form from the import view type, found by name
            // through reflection and initialized with a new-bill open parameter.
            var meta = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(Context, TargetFormId, true) as FormMetadata;
            Form form = meta.BusinessInfo.GetForm();
            Type type = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            var view = (IDynamicFormViewService)Activator.CreateInstance(type);
            BillOpenParameter openParam = CreateOpenParameter(meta);

            IResourceServiceProvider provider = form.GetFormServiceProvider();
            view.Initialize(openParam, provider);
            return view as IBillView;
        }
        /// <summary>
        /// 构建表单创建参数
        /// </summary>
        /// <param name="meta">完整的表单元数据</param>
        /// <returns></returns>
        private BillOpenParameter CreateOpenParameter(FormMetadata meta)
        {
            // The open parameter gets a fresh page id and new-bill status. The form's plug-ins are
            // created and stored on it, and each runs PreOpenForm before it is returned.
            Form form = meta.BusinessInfo.GetForm();
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = this.Context;
            openParam.ServiceName = form.FormServiceName;
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            openParam.Status = OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            openParam.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(this.Context, openParam);
            foreach (var plug in plugs)
            {
                plug.PreOpenForm(args);
            }

            return openParam;
        }

        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="billView"></param>
        /// <param name="pkValue"></param>
        private void ModifyBill(IBillView billView, string pkValue)
        {
            // Switches the view to edit mode for the given key and reloads its data.
            billView.OpenParameter.Status = OperationStatus.EDIT;
            billView.OpenParameter.CreateFrom = CreateFrom.Default;
            billView.OpenParameter.PkValue = pkValue;
            billView.OpenParameter.DefaultBillTypeId = string.Empty;
            (billView as IDynamicFormViewService).LoadData();
        }
        #endregion

        /// <summary>
        /// 是否有查看成本价、售价等权限
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="fItemId"></param>
        /// <returns></returns>
        protected bool IsCanViewAmount(string fromId, string fItemId)
        {
            // Checks the user's function permission item on the given form and closes the service
            // before returning the result.
            IPermissionService sevice = Kingdee.BOS.Contracts.ServiceFactory.GetPermissionService(this.Context);
            var result = sevice.FuncPermissionAuth(this.Context, new Kingdee.BOS.Core.Permission.BusinessObject() { Id = fromId }, fItemId);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(sevice);
            return result.Passed;
        }

        /// <summary>
        /// 是否有单据体数据
        /// </summary>
        /// <returns></returns>
        private bool HaveEntryData()
        {
            // Checks only the rows of the current page held in the model.
            DynamicObjectCollection entryDy = View.Model.DataObject["Entity"] as DynamicObjectCollection;
            return entryDy.Count > 0;
        }

        #region 改写源单
        /// <summary>
        /// 获取拣货物料
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetPickList()
        {
            // Distinct materials present in the show table.
            string sql = string.Format("select Distinct FMaterialId from {0}", tmpShowTbl);
            return DBUtils.ExecuteDynamicObject(Context, sql);
        }

        /// <summary>
        /// 获取改写数据
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetAlterData()
        {
            // Sums every stored delta per store, material and unit for this pick header, across
            // warehouses. DeleteOldPickListData leaves these rows in place, so deltas from earlier
            // saves of the same header are included.
            string sql = string.Format(@" SELECT FORGID,FMATERIALID,FUNITID,SUM(FALTERQTY) QTY
             FROM T_JALMEREN_PickListDetailAlter
             WHERE FID = {0}
             GROUP BY FORGID,FMATERIALID,FUNITID", pickListFid);
            return DBUtils.ExecuteDynamicObject(Context, sql);
        }

        /// <summary>
        /// 保存源单
        /// </summary>
        protected void SaveOperation(List<DynamicObject> listObj, FormMetadata meta, ref StringBuilder tipMessage)
        {
            // A null result is shown as an error. When the result carries messages, they are
            // appended to tipMessage on success and shown as an error on failure. Otherwise
            // nothing is reported.
            OperateOption option = OperateOption.Create();
            IOperationResult result = BusinessDataServiceHelper.Save(Context, meta.BusinessInfo, listObj.ToArray(), option, "Save");
            if (result == null)
            {
                View.ShowErrMessage("未知原因导致改写失败！", "", MessageBoxType.Advise);
                return;
            }
            if (result.IsShowMessage)
            {
                StringBuilder message = new StringBuilder();
                foreach (OperateResult item in result.OperateResult)
                {
                    message.AppendLine(item.Message);
                }
                if (result.IsSuccess)
                {
                    tipMessage.AppendLine(message.ToString());
                    return;
                }
                View.ShowErrMessage(string.Format("改写失败！{0}", message.ToString()), "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 审核源单
        /// </summary>
        private void AuditOperation(List<DynamicObject> listObj, FormMetadata meta, ref StringBuilder tipMessage)
        {
            OperateOption option = OperateOption.Create();
            // Audits every bill in listFid, not the objects passed in; messages are handled as in
            // SaveOperation.
            IOperationResult result = BusinessDataServiceHelper.Audit(Context, meta.BusinessInfo, listFid.ToArray(), option);
            if (result == null)
            {
                View.ShowErrMessage("未知原因导致审核源单失败！", "", MessageBoxType.Advise);
                return;
            }
            if (result.IsShowMessage)
            {
                StringBuilder message = new StringBuilder();
                foreach (OperateResult item in result.OperateResult)
                {
                    message.AppendLine(item.Message);
                }
                if (result.IsSuccess)
                {
                    tipMessage.AppendLine(message.ToString());
                    return;
                }
                View.ShowErrMessage(string.Format("源单审核失败！{0}", message.ToString()), "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 按改写数据设置拣货数量
        /// </summary>
        protected virtual void SetAlterPickQty(IBillView billView, DynamicObject dyEntityObj, DynamicObjectCollection alterDataDyCol, long materialId, long orgId)
        {
            // Applies the first delta that matches this store and material, since every path after
            // a match breaks. The delta is converted to the entry's unit, and the new pick
            // quantity is pick plus delta, but never below the sent quantity. With pick 10, delta
            // -4 and sent 8, 6 is below 8, so the pick becomes 8 and the unused -2 is stored back
            // into QTY multiplied by rate.
            foreach (DynamicObject alterData in alterDataDyCol)
            {
                if (orgId != alterData.GetDynamicValue<long>("FOrgId") || materialId != alterData.GetDynamicValue<long>("FMaterialId"))
                {
                    continue;
                }

                decimal alterQty = alterData.GetDynamicValue<decimal>("QTY");
                long unitId = GetIdByKey(dyEntityObj, "UnitId_Id");
                DynamicObject dyMaterial = dyEntityObj["MaterialId"] as DynamicObject;
                long masterId = Convert.ToInt64(dyMaterial["MsterId"]);
                decimal convertQty = alterQty;
                decimal rate = 1;
                if (unitId != alterData.GetDynamicValue<long>("FUnitId"))
                {
                    UnitConvert unitConvert = getUnitConvert(Context, masterId, alterData.GetDynamicValue<long>("FUnitId"), unitId);
                    convertQty = unitConvert.ConvertQty(alterQty, "");
                    rate = unitConvert.ConvertNumerator / unitConvert.ConvertDenominator;
                }

                decimal sentQty = Convert.ToDecimal(dyEntityObj["FSentJoinQty"]);
                decimal pickQty = Convert.ToDecimal(dyEntityObj["PickQty"]);
                decimal newPickQty = 0;
                if (pickQty + convertQty >= sentQty)
                {
                    newPickQty = pickQty + convertQty;
                    alterData["QTY"] = 0;
                }
                else
                {
                    newPickQty = sentQty;
                    alterData["QTY"] = (pickQty + convertQty - sentQty) * rate;
                }
                dyEntityObj["PickQty"] = newPickQty;
                dyEntityObj["PickBaseQty"] = newPickQty;

                // The base quantity starts as the pick quantity and is converted when the entry's
                // base unit differs.
                long baseUnitId = GetIdByKey(dyEntityObj, "BaseUnitId_Id");
                if (baseUnitId != unitId)
                {
                    UnitConvert baseConvert = getUnitConvert(Context, masterId, unitId, baseUnitId);
                    dyEntityObj["PickBaseQty"] = baseConvert.ConvertQty(newPickQty, "");
                }

                // With no auxiliary unit, the auxiliary quantity is left unchanged; otherwise it
                // is converted from the pick quantity unless the units are the same.
                long auxUnitId = GetIdByKey(dyEntityObj, "ExtAuxUnitId_Id");
                if (auxUnitId == 0)
                {
                    break;
                }
                dyEntityObj["PickAuxQty"] = newPickQty;
                if (auxUnitId == unitId)
                {
                    break;
                }
                UnitConvert auxConvert = getUnitConvert(Context, masterId, unitId, auxUnitId);
                dyEntityObj["PickAuxQty"] = auxConvert.ConvertQty(newPickQty, "");
                break;
            }
        }

        /// <summary>
        /// 源单拣货数量默认取审批数量
        /// </summary>
        protected virtual void SetSourceBillDefaultValue(IBillView billView, DynamicObjectCollection pickListDyCol, DynamicObject dyEntityObj, long materialId, long orgId)
        {
            // When the material is in the pick list and the row's store is one of this session's
            // stores, the pick quantities start from the approved quantity and its base and
            // auxiliary counterparts.
            foreach (DynamicObject pickData in pickListDyCol)
            {
                long pickMaterialId = Convert.ToInt64(pickData["FMaterialId"]);
                if (materialId == pickMaterialId && dicOrgName_OrgId.Values.Contains(orgId))
                {
                    dyEntityObj["PickQty"] = dyEntityObj["ApproveQty"];
                    dyEntityObj["PickBaseQty"] = dyEntityObj["FBaseUnitQty"];
                    dyEntityObj["PickAuxQty"] = dyEntityObj["ExtAuxUnitQty"];
                    break;
                }
            }
        }
        #endregion

        #region 保存拣货单到数据库
        /// <summary>
        /// 保存拣货单到数据库
        /// </summary>
        /// <returns></returns>
        protected virtual bool SavePickListData(string pickStatus)
        {
            bool success = false;
            // The first save takes a new header id from the sequence. Later saves delete the old
            // header and detail and insert them again under the same id, so the latest save
            // replaces the earlier one.
            if (pickListFid == 0)
            {
                pickListFid = new Kingdee.BOS.App.Core.SequenceReader(Context).GetSequence<long>("T_JALMEREN_PickList", 1).ToArray()[0];
                success= InsertPickListData(pickStatus);
            }
            else {
                DeleteOldPickListData();
                success = InsertPickListData(pickStatus);
            }
            
            return success;
        }

        /// <summary>
        /// 保存拣货单
        /// </summary>
        /// <returns></returns>
        protected virtual bool InsertPickListData(string pickStatus)
        {
            #region 改写数据 写入数据库
            // Pending deltas are written first and tied to pickListFid, which is already set at
            // this point.
            SaveAlterData();
            #endregion
            StringBuilder strSql =  new StringBuilder();
            string sqlheader = $@"/*dialect*/INSERT INTO T_JALMEREN_PickList(FID,FDATE,FUSERID,FSTATUS,FPickOrgID,FSourceBillFids,FDateScope,FDateType,FCategoryScope,FMaterialScope) 
            Values(@FID,@DATE,@USERID,@STATUS,@PICKORGID,'{string.Join(",",listFid)}',@DATESCOPE,@DATETYPE,@CATEGORYSCOPE,@MATERIALSCOPE);";

            //组织fields语句
            StringBuilder fields = new StringBuilder();
            for (int i = 0; i < listOrgName.Count; i++)
            {
                fields.Append($",FOrgQty{i}");
            }
            //插入Entry
            string sqlbody = $@"INSERT INTO T_JALMEREN_PickListDetail
                    (FID,FORGNAME,FStockId,FMaterialId,FSTOREUNITID,FInStockQty,FSumQty,FOrgQty)
                    select @FID,FORGNAME,FStockId,FMaterialId,FSTOREUNITID,FInStockQty,FSumQty,FOrgQty
                    FROM {tmpShowTbl}
                    UNPIVOT
                    (FOrgQty for FORGNAME in({fields.ToString().TrimStart(',')})) ST;";

            strSql.Append(sqlheader);
            strSql.Append(sqlbody);
            //更新Entry门店ID
            for (int i = 0; i < listOrgName.Count; i++)
            {
                string orgName = listOrgName[i];
                long orgId = dicOrgName_OrgId[orgName];
                // Replaces each placeholder column name with the real store id and name, mapped
                // through listOrgName's order.
                strSql.AppendFormat("UPDATE T_JALMEREN_PickListDetail SET FORGID = {0},FORGNAME = '{1}' WHERE FID = @FID AND FORGNAME = '{2}';", orgId, orgName.Replace("'", "''"), "FOrgQty" + i);

            }
            //获取服务器时间 以免不同时区错误
            DateTime date = TimeServiceHelper.GetSystemDateTime(Context);
            List<SqlParam> listParams = new List<SqlParam>()
            {
                 new SqlParam("@FID", KDDbType.Int64, pickListFid),
                 new SqlParam("@DATE", KDDbType.DateTime, date),
                 new SqlParam("@USERID", KDDbType.Int64, Context.UserId),
                 new SqlParam("@STATUS", KDDbType.String, pickStatus),
                 new SqlParam("@PICKORGID", KDDbType.Int64, Convert.ToInt64((Model.GetValue("FPicKOrgId") as DynamicObject)["Id"])),
                 new SqlParam("@DATESCOPE", KDDbType.String, Model.GetValue("FDateScope").ToString()),
                 new SqlParam("@DATETYPE", KDDbType.String, Model.GetValue("FDateType").ToString()),
                 new SqlParam("@CATEGORYSCOPE", KDDbType.String, Model.GetValue("FCategoryScope").ToString()),
                 new SqlParam("@MATERIALSCOPE", KDDbType.String, Model.GetValue("FMaterialScope").ToString())
            };

            // Succeeds when the batch reports affected rows.
            return DBUtils.Execute(Context, strSql.ToString(), listParams)>0;   
        }

        /// <summary>
        /// 删除已保存数据
        /// </summary>
        private void DeleteOldPickListData()
        {
            // Deletes only the header and detail; stored deltas are kept.
            string deleteSql = $@"Delete T_JALMEREN_PickList where FID = {pickListFid};Delete T_JALMEREN_PickListDetail where FID = {pickListFid};";
            DBUtils.ExecuteScalar(Context, deleteSql, 0);
        }



        /// <summary>
        /// 保存改写数据至表
        /// </summary>
        private void SaveAlterData()
        {
            // Copies each pending delta into a row keyed by pickListFid and bulk-inserts them.
            // dicRewrite is cleared afterwards, so the next save does not write the same deltas
            // again and BeforeClosed no longer prompts.
            string tmpTable = "T_JALMEREN_PickListDetailAlter";//所有门店改写明细数据存放
            DataTable tmpDataTable = CreateAlterDataTable(Context, tmpTable);
            DataRow tmpDataRow;
            foreach (var pickAlterData in dicRewrite)
            {
                tmpDataRow = tmpDataTable.NewRow();
                tmpDataRow["FID"] = pickListFid;
                tmpDataRow["FORGID"] = pickAlterData.Key.OrgId;
                tmpDataRow["FSTOCKID"] = pickAlterData.Key.StockId;
                tmpDataRow["FMATERIALID"] = pickAlterData.Key.MaterialId;
                tmpDataRow["FUNITID"] = pickAlterData.Key.UnitId;
                tmpDataRow["FALTERQTY"] = pickAlterData.Value;
                tmpDataTable.Rows.Add(tmpDataRow);
            }

            DBUtils.BulkInserts(Context, tmpDataTable); //整体批量插入数据
            dicRewrite.Clear();
        }

        /// <summary>
        /// 动态创建表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected virtual DataTable CreateAlterDataTable(Context ctx, string tableName)
        {
            // The table's name and columns match the delta table and the fields SaveAlterData
            // fills.
            DataTable dtResult = new DataTable(tableName);
            DataColumn dcFid = new DataColumn("FID", typeof(long));//单据内码
            DataColumn dcOrgId = new DataColumn("FORGID", typeof(long));
            DataColumn dcStockId = new DataColumn("FSTOCKID", typeof(long));
            DataColumn dcMaterialId = new DataColumn("FMATERIALID", typeof(long));
            DataColumn dcUnitId = new DataColumn("FUNITID", typeof(long));
            DataColumn dcAlterQty = new DataColumn("FALTERQTY", typeof(decimal));
            dtResult.Columns.Add(dcFid);
            dtResult.Columns.Add(dcOrgId);
            dtResult.Columns.Add(dcStockId);
            dtResult.Columns.Add(dcMaterialId);
            dtResult.Columns.Add(dcUnitId);
            dtResult.Columns.Add(dcAlterQty);
            return dtResult;

        }
        #endregion

        /// <summary>
        /// 锁定门店数量列
        /// </summary>
        private void SetEntryEnable()
        {
            // Locks every store cell of the rows on the current page; SetRptData repeats this for
            // each new page once finishPick is set.
            int rowCount = Model.GetEntryRowCount("FEntity");
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < listOrgName.Count; j++)
                {
                    ((Control)View.GetFieldEditor("FOrgQty" + j, i)).SetEnabled("", false);
                }
            }
        }

        /// <summary>
        /// 改写明细键
        /// </summary>
        protected class rewriteArgs
        {
            /// <summary>
            /// Key of dicRewrite. It does not override equality, so lookups compare the four ids
            /// rather than the instances.
            /// </summary>
            public rewriteArgs(long orgId, long stockId, long materialId, long unitId)
            {
                OrgId = orgId;
                StockId = stockId;
                MaterialId = materialId;
                UnitId = unitId;
            }

            public long OrgId { get; set; }

            public long StockId { get; set; }

            public long MaterialId { get; set; }

            public long UnitId { get; set; }
        }
    }
}
