/*
 * Customizes the push into a target bill whose form id is checked against "PRD_MO" for a
 * calendar-based date step. During field mapping it fills a missing BOM on each target row with
 * the highest BOM version. During filter parsing it narrows the rows pushed from the
 * "DE_SCMH_ApplyGoodsSum" form. After conversion it gives each new row a ROWID and expands the
 * row's BOM copy data into child rows that share its FGroup number. It then scales the child
 * quantities and stock-in limits and copies plan dates and header-like fields from the master row
 * to its group. All row edits go through a DynamicFormModelProxy bound to one bill head, and the
 * grouping relies on the FGroup, ROWID and FPARENTROWID values written here.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core.DefaultValueService;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.MFG;
using IxbeNo.Core.MFG.BizService.ServiceExpr;
using IxbeNo.Core.MFG.EnumConst;
using IxbeNo.Core.MFG.EnumConst.Enums;
using IxbeNo.Core.MFG.EntityHelper;
using IxbeNo.MFG.App;
using IxbeNo.MFG.App.ConvertPlugIn;
using IxbeNo.MFG.Contracts.ENG;
using IxbeNo.MFG.Contracts.PLN;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// 产品计划单下推生产准备单插件
    /// </summary>
    [Description("产品计划下推生产准备单")]
    public class MachiningPlan2PRDMO : BaseBillConvertServicePlugIn
    {
        //此单据类型不生成下级逻辑成品
        private const int ExcludedMoBillType = 2;

        /// <summary>
        /// Runs after source fields are mapped onto target rows, so the BOM default below sees the
        /// mapped BomId_Id and MaterialId of each FTreeEntity row.
        /// </summary>
        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {
            base.OnAfterFieldMapping(e);
            //单据体字段默认值
            ExtendedDataEntity[] entryData = e.TargetExtendDataEntitySet.FindByEntityKey("FTreeEntity");
            // Rows that already carry a BOM id greater than 0 keep the mapped BOM; see
            // SetDefaultBom.
            SetDefaultBom(entryData);
            }

        /// <summary>
        /// Adds extra conditions to the source-row filter used when the push selects rows.
        /// </summary>
        public override void OnParseFilterOptions(ParseFilterOptionsEventArgs e)
        {
            base.OnParseFilterOptions(e);

            //增加下推的过滤条件
            string  strFilter = GetSelSeOrderFilterString(e.TargetData, e.SourceBusinessInfo.GetForm().Id); 
            // The extra clause always starts with "1=1", so for sources other than
            // DE_SCMH_ApplyGoodsSum it adds a condition that matches every row.
            e.FilterOptionsSQL = SqlAppendAnd(e.FilterOptionsSQL, strFilter);

        }

        /// <summary>
        /// Only the source form id decides which clause is returned.
        /// </summary>
        private string GetSelSeOrderFilterString(DynamicObject moBillData, string sourceFormID)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" 1=1");
            if (sourceFormID== "DE_SCMH_ApplyGoodsSum")
            {
                // For DE_SCMH_ApplyGoodsSum only rows with a positive FProdBaseQty still above
                // FProcessJoinBaseQty qualify; e.g. 10 against 4 passes, 10 against 10 does not.
                strBuilder.Append(" AND FProdBaseQty >FProcessJoinBaseQty And FProdBaseQty > 0 ");

                // Rows are also dropped when their material's base record has FErpClsID '6' or
                // FISPRODUCE '0', checked by a subquery on T_BD_MaterialBase.
                strBuilder.Append(" And FMaterialID not in (select MB.FMATERIALID from T_BD_MaterialBase MB where MB.FErpClsID='6' OR MB.FISPRODUCE='0')    ");
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Expands BOM child rows and derives plan dates one bill head at a time, after the
        /// conversion has built the target bills.
        /// </summary>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            //源单分录列表,每个成品一组
            List<ExtendedDataEntity> selectBillEntrys = e.Result.FindByEntityKey("FTreeEntity").ToList();//获取所有新分录
            // Only rows flagged _Convert_IsNewEntity_ are processed, so rows without the flag get
            // no ROWID and no BOM expansion.
            selectBillEntrys = selectBillEntrys.Where(o => Convert.ToBoolean(o["_Convert_IsNewEntity_"])).ToList();//过滤，获取新建的分录
            List<DynamicObject> selBillDataEntrys = selectBillEntrys.Select(o => o.DataEntity).ToList();
            //给分录主键赋值
            selBillDataEntrys.ForEach(entry => entry.SetDynamicObjectItemValue("ROWID", Guid.NewGuid().ToString()));
            // Each new row got a fresh ROWID just above; this must happen before CreateLCProduct,
            // which writes the master row's ROWID into FPARENTROWID of the child rows it inserts.
            List<DynamicObject> moHeadDatas = e.Result.FindByEntityKey("FBillHead")
                                                    .Select(o => o.DataEntity).ToList();
            //逻辑成品
            moHeadDatas.ForEach(moHeadData =>
                                    {
                                        //分录已成产单分录
                                        DynamicObjectCollection moDataEntitys = moHeadData.GetDynamicObjectItemValue<DynamicObjectCollection>
                                                                                        ("TreeEntity", null);
                                        // Keeps the new rows that belong to this head's TreeEntity
                                        // collection, so each head only expands its own rows.
                                        List<DynamicObject> selectMoDatas = selBillDataEntrys
                                                                                        .Where(selDataEntry => moDataEntitys.Contains(selDataEntry)).ToList();
                                        // BOM child rows and group numbers are created before the
                                        // date step, because the dates are later copied from each
                                        // master row to the rows of its group.
                                        CreateLCProduct(selectMoDatas, moHeadData, e.TargetBusinessInfo);
                                        //计划开始时间推导
                                        if (e.TargetBusinessInfo.GetForm().Id == "PRD_MO")
                                        {
                                            // Forward calculation from FPlanStartDate to
                                            // FPlanFinishDate using the calendar of the
                                            // FWorkShopID department, with material, base quantity
                                            // and production org as further inputs.
                                            FormBusinessService dateCalc = MFGFormBusinessUtil.CreateDateCalcWithWorkCalService(base.Context,
                                                                                                                                new DateCalcByCalendarExpr()
                                                                                                                                {
                                                                                                                                    DstDateFieldKey = "FPlanFinishDate",
                                                                                                                                    SrcDateFieldKey = "FPlanStartDate",
                                                                                                                                    IsForwardCalc = true,
                                                                                                                                    CalRefIdFieldKey = "FWorkShopID",
                                                                                                                                    CalRefIdFieldType = Enu_CalendarOwnerLayerType.DeptLayer,
                                                                                                                                    MainOrgFieldKey = "FPrdOrgId",
                                                                                                                                    MaterialFieldKey = "FMaterialId",
                                                                                                                                    SrcEntryIdFieldKey = "FSaleOrderEntryId",
                                                                                                                                    BaseQtyFieldKey = "FBaseUnitQty"
                                                                                                                                });
                                            // The service runs on a set holding only this head and
                                            // its own tree rows, so each pass covers one head.
                                            ExtendedDataEntitySet eds = new ExtendedDataEntitySet();
                                            eds.AddExtendedDataEntities("FBillHead", e.Result.FindByEntityKey("FBillHead").Where(o => o.DataEntity == moHeadData).ToArray());
                                            eds.AddExtendedDataEntities("FTreeEntity", e.Result.FindByEntityKey("FTreeEntity").Where(o => o.DataEntity.Parent == moHeadData).ToArray());
                                            AfterConvertEventArgs args = new AfterConvertEventArgs(base.Context, e.SourceBusinessInfo, e.TargetBusinessInfo,
                                                                                                    eds, e.Configuration);
                                            
                                            // Row-level gating for this service is in
                                            // CanDoCustomBusinessService below.
                                            base.DoCustomBusinessService(args, new List<FormBusinessService>() { dateCalc });
                                        }
                                        //同步计划开始、完工日期到同组分录
                                        DynamicFormModelProxy modelPorxy = new DynamicFormModelProxy();
                                        FormServiceProvider fsp = new FormServiceProvider();
                                        fsp.Add(typeof(IDefaultValueCalculator), new DefaultValueCalculator());
                                        modelPorxy.SetContext(this.Context, e.TargetBusinessInfo, fsp);
                                        modelPorxy.DataObject = moHeadData;
                                        modelPorxy.ClearNoDataRow();
                                        List<string> fieldKeys = new List<string>();
                                        // Only the two plan dates are copied here, taking the
                                        // values the master row holds at this point, including any
                                        // calculated finish date.
                                        fieldKeys.Add("FPlanStartDate"); fieldKeys.Add("FPlanFinishDate");
                                        foreach (var selDataEntry in selectMoDatas)
                                        {
                                            EntryEntity entryEntity = modelPorxy.BusinessInfo.GetEntryEntity("FTreeEntity");
                                            // SyncMasterProductFieldsExe copies from this master
                                            // row to the other rows that share its FGroup.
                                            int rowIndex = modelPorxy.GetRowIndex(entryEntity, selDataEntry);
                                            SyncMasterProductFieldsExe(fieldKeys, modelPorxy, rowIndex);
                                        }
                                    });
        }
        
       

       /// <summary>
       /// Fills BomId, BomId_Id and YieldRate on each row whose BomId_Id is 0 or negative, using
       /// the highest BOM version found for the row's material master and the head's PrdOrgId_Id.
       /// </summary>
       private void SetDefaultBom(ExtendedDataEntity[] entryData)
        {
            DynamicObject boms;
            //设置默认BOM
            long bomId = 0;
            // Caches loaded BOM objects by id within one call, so rows sharing a BOM load it only
            // once.
            Dictionary<long, DynamicObject> dicBom = new Dictionary<long, DynamicObject>();
            // The ENG_BOM metadata supplies the object type needed to load a BOM.
            FormMetadata formMetadata = (FormMetadata)AppServiceContext.MetadataService.Load(base.Context, "ENG_BOM", true);
            foreach (ExtendedDataEntity item in entryData)
            {
                bomId = 0;
                DynamicObject dataEntity = item.DataEntity;
                bomId = Convert.ToInt64(dataEntity["BomId_Id"]);
                if (bomId <= 0)
                {
                    // The production org comes from the parent head, not from the row.
                    long prdOrgId = Convert.ToInt64(((DynamicObject)dataEntity.Parent)["PrdOrgId_Id"]);
                    DynamicObject material = (DynamicObject)dataEntity["MaterialId"];
                    // Looks up by the material's MsterId; a result of 0 or less leaves the row
                    // without a BOM.
                    long hightBomId = AppServiceContext.GetMFGService<IBOMService>().GetHightVersionBomKey(base.Context, material.GetDynamicObjectItemValue<long>("MsterId", 0L), prdOrgId);
                    if (hightBomId > 0)
                    {
                        if (dicBom.Keys.Contains(hightBomId))
                        {
                            boms = dicBom[hightBomId];
                        }
                        else
                        {
                            boms = AppServiceContext.ViewService.LoadSingle(Context, hightBomId, formMetadata.BusinessInfo.GetDynamicObjectType());
                            dicBom.Add(hightBomId, boms);
                        }
                        // The object, its id and the BOM's YIELDRATE (0 when absent) are set
                        // together so the row's reference and id agree.
                        dataEntity.SetDynamicObjectItemValue("BomId", boms);
                        dataEntity["BomId_Id"] = hightBomId;
                        dataEntity["YieldRate"] = boms.GetDynamicObjectItemValue<decimal>("YIELDRATE", 0.0m);
                        boms = null;
                    }
                }

            }
        }

        /// <summary>
        /// Decides whether a form business service runs for a given target row.
        /// </summary>
        protected override bool CanDoCustomBusinessService(PushBusinessServiceArgs e)
        {
            //自动计算结束时间，只在物理成品行下推的时候计算
            switch (e.FormBusinessService.Name)
            {
                //根据工作日历，推算客户要求交期或计划完工日期
                case "DateCalcWithWorkCal":
                    {
                        // On PRD_MO the calendar date calculation runs only for rows whose
                        // ProductType is 1; child rows get the BOM Type plus 1, so a Type of 1
                        // gives 2 and such a row is skipped.
                        if (e.BusinessInfo.GetForm().Id == "PRD_MO")
                        {
                            int productType = e.DataEntity.DataEntity.GetDynamicObjectItemValue<int>("ProductType");
                            if (productType == 1) return true;//物理成品进行计划开工日期推导
                            return false;
                        }
                        // For other forms the decision is left to the base class.
                        break;
                    }
            }
            return base.CanDoCustomBusinessService(e);
        }
       

        /// <summary>
        /// 创建逻辑成品数据
        /// </summary>
        /// <param name="selDataEntrys"></param>
        /// <param name="moData"></param>
        /// <param name="billBusinessInfo"></param>
        private void CreateLCProduct(List<DynamicObject> selDataEntrys, DynamicObject moData, BusinessInfo billBusinessInfo)
        {
            // The head's bill type id selects the bill type parameters; when their ProductType
            // equals ExcludedMoBillType (2), no child rows are created and the head is left
            // unchanged.
            string billType = moData.GetDynamicObjectItemValue<string>("BillType_Id", null);
            if ((int)this.GetBillType(this.Context, billType) != ExcludedMoBillType)
            {

                //场景:逻辑成品保存了两次，生成了两套下级逻辑成品，其中父节点不同
                DynamicFormModelProxy modelProxy = new DynamicFormModelProxy();
                FormServiceProvider fsp = new FormServiceProvider();
                fsp.Add(typeof(IDefaultValueCalculator), new DefaultValueCalculator());
                modelProxy.SetContext(this.Context, billBusinessInfo, fsp);
                modelProxy.DataObject = moData;
                // The proxy works on moData itself, so every row insert, delete or value set below
                // changes the target bill.
                modelProxy.ClearNoDataRow();
                //清除分录中存在逻辑成品父节点为空的分录
                if (selDataEntrys != null && selDataEntrys.Count > 0)
                {
                    // Scanning starts just above the last selDataEntrys.Count rows and walks
                    // upward, deleting rows whose FMaterialId reads 0 until a row with a material
                    // is reached; e.g. 6 rows with 2 selected scan rows 3, 2, 1, 0.
                    int entryCount = modelProxy.GetEntryRowCount("FTreeEntity");
                    for (int iRow = entryCount - selDataEntrys.Count - 1; iRow >= 0; iRow--)
                    {
                        if (this.GetValue<int>(modelProxy, "FMaterialId", iRow) > 0)
                        {
                            break;
                        }
                        modelProxy.DeleteEntryRow("FTreeEntity", iRow);
                    }
                }
                //遍历前台选中的成品
                selDataEntrys.ForEach(selDataEntry => CreateLCProductByBomId(modelProxy, selDataEntry));
                //系统参数
                DynamicObjectCollection lsTreeEntityDatas = modelProxy.GetEntityDataObject(modelProxy.BusinessInfo.GetEntity("FTreeEntity"));
                EntryEntity treeEntryEntity = modelProxy.BusinessInfo.GetEntryEntity("FTreeEntity");
                // Loads referenced objects for all tree rows, so base data set through the proxy
                // by id is filled in on the row objects.
                AppServiceContext.DBService.LoadReferenceObject(base.Context, lsTreeEntityDatas.ToArray(),
                                                                treeEntryEntity.DynamicObjectType, true);
            }
           
        }

        /// <summary>
        /// 创建逻辑生产计划单数据
        /// </summary>
        /// <param name="modelProxy">生产计划模型引擎</param>
        /// <param name="masterProduct">当前生产计划单分录数据</param>
        private void CreateLCProductByBomId(DynamicFormModelProxy modelProxy, DynamicObject masterProduct)
        //生产订单表体为分录字典
        {
            EntryEntity entryEntity = modelProxy.BusinessInfo.GetEntryEntity("FTreeEntity");
            int rowIndex = modelProxy.GetRowIndex(entryEntity, masterProduct);
            // The group number is one more than the largest FGroup on any row of the bill, e.g.
            // groups 0, 1 and 3 give 4, so the master and its children form a group that no other
            // row shares.
            int newProductID = GetNewProductGroupNo(modelProxy.GetEntityDataObject(entryEntity));
            modelProxy.SetValue("FGroup", newProductID, rowIndex);

            // Without a BOM the master keeps its new group number and gets no children.
            long bomId = GetValue<long>(modelProxy, "FBomId", rowIndex);
            if (bomId <= 0)
            {
                return;
            }
            List<DynamicObject> lBomCopys = AppServiceContext.ENGService.BomQueryService.GetBomCobyData(base.Context, new List<long>() { bomId });
            // Only BOM copy rows effective on the system date are kept: EffectDate on or before it
            // and ExpireDate on or after it.
            lBomCopys = lBomCopys.Where(o => o.GetDynamicObjectItemValue<DateTime>("EffectDate") <= AppServiceContext.GetSysDate(base.Context)
                                                && o.GetDynamicObjectItemValue<DateTime>("ExpireDate") >= AppServiceContext.GetSysDate(base.Context)).ToList();
            // Children are placed right after the master in BOM order; insertRow tracks the last
            // inserted position.
            int insertRow = rowIndex;
            if (lBomCopys != null && lBomCopys.Count() > 0)
            {
                foreach (DynamicObject lBomCopy in lBomCopys)
                {
                    int entryCount = modelProxy.GetEntryRowCount(entryEntity.Key);
                    object productType = lBomCopy.GetDynamicObjectItemValue<object>("Type", null);
                    // Copy rows with no Type or with Type 0 add no row.
                    if (productType == null || Convert.ToInt32(productType) == 0) { continue; }
                    // When insertRow equals the row count the row is appended; otherwise it is
                    // inserted there, shifting later rows down.
                    insertRow++;
                    //在指定行之后添加,还是在最后添加
                    if (insertRow == entryCount) { modelProxy.CreateNewEntryRow(entryEntity.Key); }
                    else { modelProxy.InsertEntryRow(entryEntity.Key, insertRow); }
                    // Each child gets its own ROWID, points to the master through FPARENTROWID,
                    // shares the master's FGroup and gets FProductType equal to the BOM Type plus
                    // 1.
                    modelProxy.SetValue("FROWID", Guid.NewGuid().ToString(), insertRow);
                    modelProxy.SetValue("FPARENTROWID", masterProduct.GetDynamicObjectItemValue<string>("ROWID", ""), insertRow);
                    modelProxy.SetValue("FGroup", newProductID, insertRow);
                    modelProxy.SetValue("FProductType", Convert.ToInt32(productType) + 1, insertRow);
                    foreach (var field in entryEntity.Fields)
                    {
                        // Only fields allowed by NeedCopyBomLCField are copied, read from the copy
                        // row with targetFromBomCopy 1, so base data properties are read by their
                        // own name instead of the _Id property.
                        if (NeedCopyBomLCField(field.Key, (Enu_ProductType)Convert.ToInt32(productType)))
                        {
                            this.SetEntityFieldValue(modelProxy, field.Key, insertRow, lBomCopy, 1);
                        }
                    }
                }
                //按生产用量比例，变更产量
                CalCopyProductQty(modelProxy, rowIndex, lBomCopys);
                // Quantities are scaled first; then dates, status, MTO, organizations and source
                // and sale order references are copied from the master row to every child in the
                // group.
                SyncMasterProductFields(modelProxy, rowIndex);
            }
        }

        //拷贝BOM时按比例计算新成品的单据体字段
        private void CalCopyProductQty(DynamicFormModelProxy modelProxy, int rowIndex, List<DynamicObject> lBomCopyData)
        {
            // Scales each child row in the master's group from the master's FBaseUnitQty and the
            // matching BOM copy row.
            decimal baseQty = GetValue<decimal>(modelProxy, "FBaseUnitQty", rowIndex);
            int group = GetValue<int>(modelProxy, "FGroup", rowIndex);
            for (int i = 0, entryCount = modelProxy.GetEntryRowCount("FTreeEntity"); i < entryCount; i++)
            {
                if (GetValue<decimal>(modelProxy, "FGroup", i) == group && i != rowIndex)
                {
                    decimal lcBaseUnitQty = 1.0m, preQty = 1.0m;
                    long copyEntryID = GetValue<long>(modelProxy, "FCopyEntryId", i);
                    // Each child row is matched to its BOM copy row through FCopyEntryId, which
                    // was copied from the BOM copy during insertion.
                    DynamicObject lBomCopyDataFirst = lBomCopyData.FirstOrDefault(o => copyEntryID == o.GetDynamicObjectItemValue<long>("CopyEntryId", 0));
                    lcBaseUnitQty = lBomCopyDataFirst.GetDynamicObjectItemValue<decimal>("BaseUnitQty", 0);
                    preQty = lBomCopyDataFirst.GetDynamicObjectItemValue<decimal>("KeyProductBaseQty", 0);
                    // New base quantity is the master base quantity × BaseUnitQty ÷
                    // KeyProductBaseQty, or × BaseUnitQty when KeyProductBaseQty is 0; e.g. 50 × 2
                    // ÷ 10 gives 10.
                    decimal newLCBaseUnitQty = baseQty * (lcBaseUnitQty / 1);
                    if (preQty != 0)
                    {
                        newLCBaseUnitQty = baseQty * (lcBaseUnitQty / preQty);
                    }
                    modelProxy.SetValue("FBaseUnitQty", newLCBaseUnitQty, i);
                    long lcBaseUnitID = GetValue<long>(modelProxy, "FBaseUnitId", i),
                         lcUnitID = GetValue<long>(modelProxy, "FUnitId", i),
                          lcMaterialID = GetValue<long>(modelProxy, "FMaterialId", i);
                    // The rate from the child's base unit to its order unit is looked up for the
                    // child's material.
                    UnitConvert unitConvert = AppServiceContext.BDService.GetUnitConvertRate(base.Context,
                                                            new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
                                                            {
                                                                MaterialId = lcMaterialID,
                                                                SourceUnitId = lcBaseUnitID,
                                                                DestUnitId = lcUnitID
                                                            });

                    //获取子物料的标准数量
                    decimal qty = 0;
                    // With a zero denominator qty stays 0, which makes FQty, the stock-in ratio
                    // and both order-unit limits 0.
                    if (unitConvert.ConvertDenominator != 0)
                    {
                        qty = unitConvert.ConvertNumerator / unitConvert.ConvertDenominator;
                    }

                    decimal FStandardQty = newLCBaseUnitQty;
                    // A qty of -1 is treated as no conversion set, and FQty then equals the base
                    // quantity; otherwise e.g. a 1/1000 rate on base 10 gives FQty 0.01.
                    if (qty != -1)
                    {
                        FStandardQty = qty * newLCBaseUnitQty;
                    }
                    modelProxy.SetValue("FQty", FStandardQty, i);
                    //获取物料上的超短缺料比例
                    QueryBuilderParemeter materialQuery = new QueryBuilderParemeter()
                    {
                        FormId = "BD_MATERIAL",
                        SelectItems = SelectorItemInfo.CreateItems("FFinishReceiptOverRate, FFinishReceiptShortRate"),
                        FilterClauseWihtKey = string.Format("FMATERIALID = {0} ", lcMaterialID)
                    };
                    DynamicObjectCollection matrialData = AppServiceContext.QueryService.GetDynamicObjectCollection(base.Context, materialQuery);
                    DynamicObject materialItem = matrialData.FirstOrDefault();
                    // The material's finish-receipt over and short rates are percentages, read as
                    // 0 when absent.
                    decimal overReceipginRate = materialItem.GetDynamicObjectItemValue<decimal>("FFinishReceiptOverRate", 0);
                    decimal shortReceigingRate = materialItem.GetDynamicObjectItemValue<decimal>("FFinishReceiptShortRate", 0);

                    // E.g. base 10 with over rate 5 and short rate 3 gives an upper limit of 10.5
                    // and a lower limit of 9.7 in base units.
                    decimal baseOverQty = newLCBaseUnitQty * (1 + overReceipginRate / 100); //基本超领数量
                    decimal baseShortQty = newLCBaseUnitQty * (1 - shortReceigingRate / 100); //基本短领数量
                    decimal qtyOverQty = baseOverQty,
                        qtyShortQty = baseShortQty,
                        stockInUlRatio = 0;
                    //如果标准数量都会0，则不用计算ul,如果不设置单位转换的话，
                    //刚才计算FStandardQty=qty(-1)*newLCBaseUnitQty,而不是原单位数量;
                    //所以要判断qty=-1是否有设置过单位换算，没设置过转换为strandardQty=newLCbaseUnitQty,设置了的还是之前公式相乘
                    if (FStandardQty != 0)
                    {
                        // The ratio is taken before the order-unit conversion below is applied. It
                        // compares the base-unit upper limit with the base-unit standard
                        // quantity. A standard quantity of 0 leaves the ratio at 0 and avoids
                        // dividing by zero.
                        stockInUlRatio = (baseOverQty - newLCBaseUnitQty) * 100 / newLCBaseUnitQty;
                    }
                    // Order-unit limits use the same rate as FQty; with qty -1 they equal the
                    // base-unit limits.
                    if (qty != -1)//有设置过单位转换
                    {
                        qtyOverQty = qty * baseOverQty;
                        qtyShortQty = qty * baseShortQty;
                    }
                    modelProxy.SetValue("FBaseStockInLimitH", baseOverQty, i);
                    modelProxy.SetValue("FBaseStockInLimitL", baseShortQty, i);
                    modelProxy.SetValue("FStockInLimitH", qtyOverQty, i);
                    modelProxy.SetValue("FStockInLimitL", qtyShortQty, i);
                    // For a nonzero quantity the ratio works out to the material's over rate, e.g.
                    // (10.5 − 10) × 100 ÷ 10 = 5.
                    modelProxy.SetValue("FStockInUlRatio", stockInUlRatio, i);
                }
            }
        }

        /// <summary>
        /// Copies a fixed set of plan, status, MTO, organization and source-document fields from
        /// the master row to the other rows of its group.
        /// </summary>
        private void SyncMasterProductFields(DynamicFormModelProxy modelProxy, int rowIndex)
        {
            List<string> fieldKeys = new List<string>();
            fieldKeys.Add("FPlanStartDate");
            fieldKeys.Add("FPlanFinishDate");
            fieldKeys.Add("FStatus");
            fieldKeys.Add("FIsSuspend");
            fieldKeys.Add("FMTONO");
            fieldKeys.Add("FWorkShopID");
            fieldKeys.Add("FProjectNo");
            fieldKeys.Add("FRequestOrgId");
            fieldKeys.Add("FStockInOrgId");
            fieldKeys.Add("FPriority");
            fieldKeys.Add("FSrcBillType");
            fieldKeys.Add("FSrcBillNo");
            fieldKeys.Add("FSrcBillId");
            fieldKeys.Add("FSrcBillEntryId");
            fieldKeys.Add("FSrcBillEntrySeq");
            fieldKeys.Add("FSaleOrderNo");
            fieldKeys.Add("FSaleOrderId");
            fieldKeys.Add("FSaleOrderEntryId");
            fieldKeys.Add("FSaleOrderEntrySeq");
            SyncMasterProductFieldsExe(fieldKeys, modelProxy, rowIndex);
        }

        /// <summary>
        /// Matches rows by the FGroup of rowIndex and copies each listed field from that row's data
        /// object with targetFromBomCopy 0, so base data fields are read from their _Id property.
        /// </summary>
        private void SyncMasterProductFieldsExe(List<string> fieldKeys, DynamicFormModelProxy modelProxy, int rowIndex)
        {
            //根据分组获取物理成品的行号
            int groupValue = GetValue<int>(modelProxy, "FGroup", rowIndex);    
            int entryCount = modelProxy.GetEntryRowCount("FTreeEntity");
            EntryEntity entryEntity = modelProxy.BusinessInfo.GetEntryEntity("FTreeEntity");
            DynamicObject dataEntity = modelProxy.GetEntityDataObject(entryEntity, rowIndex);
            for (int i = 0; i < entryCount; i++)
            {
                if (this.GetValue<int>(modelProxy, "FGroup", i) == groupValue && i != rowIndex)
                {
                    // Each copy goes through SetEntityFieldValue, so empty base data values are
                    // not copied and FMTONO may be cleared again depending on the material's plan
                    // mode.
                    fieldKeys.ForEach(fieldKey => SetEntityFieldValue(modelProxy, fieldKey, i, dataEntity));
                }
            }
        }

        /// <summary>
        /// Returns the largest Group value plus 1; rows without a Group count as 0, so a bill with
        /// no group numbers gives 1.
        /// </summary>
        private int GetNewProductGroupNo(DynamicObjectCollection moDataEntrys)
        {
            int iNewGroupNo = 0;
            iNewGroupNo = moDataEntrys.Max(o => o.GetDynamicObjectItemValue<int>("Group", 0));
            iNewGroupNo++;
            return iNewGroupNo;
        }

        /// <summary>
        /// 判断在逻辑生产计划产生时，是否需要拷贝此物料BOM上的该字段;
        /// 假设：生产BOM上的数据直接自动带过来，动态表单上，不需要带过来。例如：产品类型，只在工序层面才需要默认带值，在产品头部可以不默认带值
        /// 如果结合NeedCopyEntityField方法理解的话，顺藤摸瓜会摸到产品层面的很多其他字段，其他字段可能是
        /// 属于物料或者单据头部的物料，这样做会导致流程变长
        /// </summary>
        /// <param name="fieldKey">字段Key</param>
        /// <param name="eProductType">产品类型</param>
        /// <returns></returns>
        private bool NeedCopyBomLCField(string fieldKey, Enu_ProductType eProductType)
        {
            // Only the nine keys in the condition below return true, whatever the product type.
            bool rlt = true;
            //只复制BOM上生成下级逻辑成品的指定字段
            if (fieldKey != "FMaterialId" && fieldKey != "FBomId" && fieldKey != "FCostRate"
                && fieldKey != "FOperId" && fieldKey != "FProcessId" && fieldKey != "FCopyEntryId" && fieldKey != "FAuxPropId" && fieldKey != "FUnitId" && fieldKey != "FBaseUnitId")
            {
                rlt = false;
            }
            return rlt;
        }
        
       
       
        /// <summary>
        /// This overload skips fields of type BasePropertyField; a key with no field in the
        /// business info is not skipped by this check.
        /// </summary>
        private void SetEntityFieldValue(DynamicFormModelProxy modelProxy, string fieldKey, int rowIndex, DynamicObject dataEntity, int targetFromBomCopy=0)
        {
            this.SetEntityFieldValue(modelProxy, fieldKey, rowIndex, dataEntity,
                                    (param) =>
                                    {
                                        Field field = modelProxy.BusinessInfo.GetField(param);
                                        if (field is BasePropertyField)
                                            return true;
                                        return false;
                                    }, targetFromBomCopy);
        }

        /// <summary>
        /// Reads the value from dataEntity, then sets it on the given proxy row unless the
        /// predicate skips the key.
        /// </summary>
        private void SetEntityFieldValue(DynamicFormModelProxy modelProxy, string fieldKey, int rowIndex, DynamicObject dataEntity, 
                                        Func<string, bool> fieldIgnore, int targetFromBomCopy=0)
        {
            if (!fieldIgnore(fieldKey))
            {
                var val = GetEntityFieldValue<object>(fieldKey, dataEntity, modelProxy.BusinessInfo, targetFromBomCopy);
                var field = modelProxy.BusinessInfo.GetField(fieldKey);
                if (field != null)
                {
                    // Empty base data values (null, blank or "0") are not written, so the target
                    // row keeps what it already has.
                    if (field is BaseDataField && IsEmptyValue(val))
                        return;
                    modelProxy.SetValue(fieldKey, val, rowIndex);

                    //同步计划方法后处理
                    if (StringUtils.EqualsIgnoreCase(fieldKey, "FMTONO"))
                    {
                        SynMtoToLCByLCPlanMode(modelProxy, fieldKey, rowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 同步MTO到组件，需根据预测方案设置是否同步
        /// </summary>
        /// <param name="modelProxy"></param>
        /// <param name="fieldKey"></param>
        /// <param name="rowindex"></param>
        private void SynMtoToLCByLCPlanMode(DynamicFormModelProxy modelProxy, string fieldKey, int rowindex)
        {
            // The row's material must already be set, because the plan strategy is looked up by
            // this material id.
            long materialid = this.GetValue<long>(modelProxy, "FMaterialId", rowindex);
            DynamicObject oMaterialPlanstrategy = AppServiceContext.GetMFGService<IPlanForecastService>().GetMaterialPlanStratgy(base.Context, materialid);
            if (oMaterialPlanstrategy != null)
            {
                // A missing FPLANMODE is read as "0"; mode "0", or no plan strategy at all, clears
                // the field to an empty string, while other modes keep the copied value.
                string strPlanMode = oMaterialPlanstrategy["FPLANMODE"] == null ? "0" : oMaterialPlanstrategy["FPLANMODE"].ToString();
                //物料对应物料预测部分的计划策略中计划方法“定制生产”时
                if (strPlanMode == "0")
                {
                    modelProxy.SetValue(fieldKey, "", rowindex);
                }

            }
            else
            {
                modelProxy.SetValue(fieldKey, "", rowindex);
            }
        }

        /// <summary>
        /// Picks which property of dataEntity holds the value: for FProductType from BOM copy data
        /// it reads Type, and for base data fields from ordinary rows it reads the _Id property, so
        /// an id rather than an object is returned.
        /// </summary>
        private T GetEntityFieldValue<T>(string fieldKey, DynamicObject dataEntity, BusinessInfo billBusinessInfo, int targetFromBomCopy =0)
        {
            var field = billBusinessInfo.GetField(fieldKey);
            // Fields without a dynamic property return default(T).
            if (field.DynamicProperty != null)
            {
                var propertyName = field.PropertyName;

                switch (fieldKey)
                {
                    case "FProductType":
                        if (targetFromBomCopy == 1)
                        {
                            propertyName = "Type";
                        }
                        break;
                }

                if (targetFromBomCopy == 0 && field is BaseDataField)
                    propertyName = string.Format("{0}_Id", propertyName);
                var val = dataEntity.GetDynamicObjectItemValue<T>(propertyName);
                return val;
            }
            return default(T);
        }

        private bool IsEmptyValue(object value)
        {
            // A long 0 id prints as "0", so it counts as empty, as do null and blank strings.
            return value == null || string.IsNullOrWhiteSpace(value.ToString()) || value.ToString() == "0";
        }

        /// <summary>
        /// Reads a field value from the model and converts base data to its Id for value types; any
        /// exception yields defValue.
        /// </summary>
        private T GetValue<T>(IDynamicFormModel dynamicFormModel, string fieldKey, int iRow = -1, T defValue = default(T), string entityKey = null)
        {
            try
            {
                // The form's primary key field is read from the head's Id, whatever iRow is.
                if (fieldKey.Equals(dynamicFormModel.BusinessInfo.GetForm().PkFieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)Convert.ChangeType(dynamicFormModel.DataObject["Id"], typeof(T));
                }

                EntryEntity entry = null;
                DynamicObjectCollection entryObjectCollection = null;
                // With an entityKey, the entry's sequence and primary key fields are read directly
                // from that row of the entry collection.
                if (!string.IsNullOrWhiteSpace(entityKey))
                {
                    entry = dynamicFormModel.BusinessInfo.GetEntity(entityKey) as EntryEntity;
                    if (entry != null && fieldKey.Equals(entry.SeqFieldKey, StringComparison.OrdinalIgnoreCase))
                    {
                        entryObjectCollection = (DynamicObjectCollection)dynamicFormModel.DataObject[entry.EntryName];
                        return entry.SeqDynamicProperty.GetValue<T>(entryObjectCollection[iRow]);
                    }
                    else if (entry != null && fieldKey.Equals(entry.EntryPkFieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        entryObjectCollection = (DynamicObjectCollection)dynamicFormModel.DataObject[entry.EntryName];
                        return (T)Convert.ChangeType(entryObjectCollection[iRow]["Id"], typeof(T));
                    }
                }
                Field field = dynamicFormModel.BusinessInfo.GetField(fieldKey);
                var value = dynamicFormModel.GetValue(fieldKey, iRow);
                if (value == null) return defValue;
                // For value types a base data field returns the referenced object's Id, so
                // GetValue<long>(proxy, "FBomId", row) gives the BOM id; other values go through
                // Convert.ChangeType.
                if (typeof(T).IsSubclassOf(typeof(ValueType)))
                {
                    if (field is BaseDataField)
                    {
                        return (T)Convert.ChangeType(((DynamicObject)value)["Id"], typeof(T));
                    }
                    return (T)Convert.ChangeType(value, typeof(T));
                }
                // Reference types are cast without conversion.
                return (T)value;

            }
            catch { return defValue; }
        }

        private Enu_MoBillType GetBillType(Context ctx, string billTypeId)
        {
            // Loads the MoBillTypeParaSetting parameters of the bill type and returns their
            // ProductType as Enu_MoBillType, which CreateLCProduct compares with
            // ExcludedMoBillType.
            DynamicObject dyno = AppServiceContext.BusinessDataService.LoadBillTypePara(ctx, "MoBillTypeParaSetting", billTypeId, true);

            Enu_MoBillType dat = (Enu_MoBillType)Convert.ToInt32(dyno["ProductType"]);
            return dat;
        }

    }
}
