/*
 * Save operation plugin for food material consumption bills. It declares the fields the operation
 * loads, registers the validators run on save, and before the save transaction sets each bill's
 * non-stock flag from an organization parameter. The validators name properties by ORM names such
 * as StockOrgId and MaterialId, while the property list uses field keys such as FStockOrgId. The
 * parameter is read once per bill, with false as its default.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.STK;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.App.Stock.ServicePlugIn.SP.Validators;
using IxbeNo.SCM.App.Stock.ServicePlugIn.SP.SpPickMtrl.Validator;
using IxbeNo.SCM.App.Validator;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// 食品材料耗用单-保存
    /// </summary>
    [Description("食品材料耗用单-保存")]
    public class MatCustSave : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 此事件方法用于提供操作处理中涉及到需要调用服务端插件的实体字段属性，平台将只加载此处声明的实体字段属性，避免不必要的数据加载，提升操作处理速度
        /// 如果需要使用到动态对象数据属性请用[DataEntityType(typeof(FormCustomerModel))]  特性标注操作插件类， 不实现本事件方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            #region 物料

            // 添加物料
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FAuxPropId");
            // 添加分录行号
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FPrdOrgId");
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FSeq");
            e.FieldKeys.Add("FBillNo");
            e.FieldKeys.Add("FID");
            e.FieldKeys.Add("FSrcBillType");
            e.FieldKeys.Add("FEntity");
            e.FieldKeys.Add("FStockUnitId");
            #endregion

            e.FieldKeys.Add("FUnitID");

            // The quantity and secondary unit fields feed the OddSecQtyValidator that is added for
            // imports.
            e.FieldKeys.Add("FAppQty");
            e.FieldKeys.Add("FActualQty");
            e.FieldKeys.Add("FSecActualQty");
            e.FieldKeys.Add("FSecUnitId");
            e.FieldKeys.Add("FExtAuxUnitId");
            e.FieldKeys.Add("FExtAuxUnitQty");
            //非库存
            e.FieldKeys.Add("FNonStock");
            e.FieldKeys.Add("FStockId");
            e.FieldKeys.Add("FStockLocId");
            // Both dates are read by the date range validator through its Date and CreateDate
            // settings.
            e.FieldKeys.Add("FDate");
            e.FieldKeys.Add("FCreateDate");
        }
        /// <summary>
        /// 在此事件中增加校验器,平台提供标准的校验器实现类，二开可直接创建标准校验器实现类的对象进行属性赋值后添加进校验器集合， 对个性化校验，二开可以继承于AbstractValidator 基类来实现个性化的校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            // Checks the auxiliary property of each FEntity row against that row's material.
            var instance = new MaterialAuxPtyItemsValueValidator()
            {
                AlwaysValidate = true,
                EntityKey = "FEntity",
                MaterialName = "MaterialId",
                AuxPtyName = "AuxPropId"
            };
            e.Validators.Add(instance);
            // 添加【分配至生产组织】校验器
            e.Validators.Add(new MtrlHasAllocatedToPrdOrgValidator()
            {
                TimingPointString = ",Save,",
                ORM_MainOrgId = "StockOrgId",
                ORM_PrdOrgId = "PrdOrgId",
                ORM_Entity = "Entity",
                ORM_MaterialId = "MaterialId"
            });
            // SourceBillStatusValidator 校验源单是否已经作废
            e.Validators.Add(new SourceBillStatusValidator()
            {
                EntityKey = "FEntity",
                TimingPointString = ",Save,",
            });
            // OverDeliveryValidator 校验源单超发
            e.Validators.Add(new OverDeliveryValidator()
            {
                AlwaysValidate = true,
                EntityKey = "FBillHead",
                TimingPointString = ",Save,",
            });
            // Checks the stock location of each FEntity row against its material and stock.
            var instance11 = new StockLocValueValidator();
            instance11.AlwaysValidate = true;
            instance11.EntityKey = "FEntity";
            instance11.MaterialName = "MaterialID";
            instance11.StockName = "StockID";
            instance11.StockLocKey = "FStockLocId";
            e.Validators.Add(instance11);
            // 导入时启用校验辅助单位是否符合要求
            if (OperateOptionUtils.GetIsFromImport(this.Option))
            {
                // Only imported data gets this check, which covers both secondary quantity pairs
                // for each material: FSecActualQty with FSecUnitId, and FExtAuxUnitQty with
                // FExtAuxUnitId.
                var validator = new OddSecQtyValidator
                {
                    EntityKey = "FEntity",
                    SeqPtyName = "Seq",
                    EntryName = ResManager.LoadKDString("明细", "004107000014843", SubSystemType.SCM),
                    // 表体需要进行基本要求[0.01 0.1 0.5 1 2 5 10]校验的辅助单位字段集合
                    SecQtyFields = new System.Collections.Generic.List<SecQtyFieldInfo>
                                     {
                                             new SecQtyFieldInfo
                                             {
                                                     MaterialFieldKey = "FMaterialID",
                                                     SecQtyFieldKey = "FSecActualQty",
                                                     SecUnitFieldKey = "FSecUnitId",
                                             },
                                             new SecQtyFieldInfo
                                             {
                                                     MaterialFieldKey = "FMaterialID",
                                                     SecQtyFieldKey = "FExtAuxUnitQty",
                                                     SecUnitFieldKey = "FExtAuxUnitId",
                                             },
                                     },
                };
                e.Validators.Add(validator);
            }
            // Checks the header Date and CreateDate, using the bill's stock organization.
            var validator2 = new IxbeNo.BD.App.Core.Validator.SCM.StockBillDateRangeValidator()
            {
                EntityKey = "FBillHead",
                FOrganizationId = "StockOrgId",
                FDate = "Date",
                FCreateDate = "CreateDate",
                AlwaysValidate = true,
            };
            e.Validators.Add(validator2);


        }

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            long _orgid;
            foreach (var item in e.DataEntitys)
            {
                // StockOrgId_Id is the header's stock org ID, so the parameter is read separately
                // for each bill, and bills of different orgs can get different flags.
                _orgid = Convert.ToInt64(item["StockOrgId_Id"]);
                //非库存校验
                bool checkFMatCustNonStock = CommonServiceHelper.GetSystemParamValue<bool>(this.Context, _orgid, "JALMEREN_SCMS_OrderSystemParameter", "FMatCustNonStock", false);
                // The flag is overwritten on every save, replacing any value entered on the bill.
                item["NonStock"] = checkFMatCustNonStock;
            }
        }
    }
}
