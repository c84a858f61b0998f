/*
 * Handles process direct-send bills in an operation service plug-in. Inside the operation
 * transaction, each bill goes through CreatePrdInStock, then CreateDeptPickMtrl, then
 * CreatePrdPickMtrl. The first failing step cancels the operation and stops the loop. Every
 * outcome is recorded by AddOperateResult in the shared opResults collection, and isSuccess is set
 * along the way. AfterExecuteOperationTransaction then copies both onto OperationResult so the
 * messages are displayed. CreateView and CreateOpenParameter build a new-bill view for a form id.
 * CreateBill saves, submits and audits whatever data object billView holds, and GetProcInfo reads
 * one stock's location, default status and status type settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG.EnumConst;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    /// <summary>
    /// 工序直送审核
    /// </summary>
    [Description("工序直送审核插件"), HotUpdate]
    public partial class ProceSendAudit: AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 工序直送
        /// </summary>
        const string ENTITY_SEND = "JALMEREN_ProcedureSendOut";
        /// <summary>
        /// 分录
        /// </summary>
        const string ENTITY = "FEntity";
        /// <summary>
        /// 生产入库单
        /// </summary>
        const string PRD_BILLTYPE = "de29f16214744c21b374044d629595f2";
        /// <summary>
        /// 内部直接调拨单
        /// </summary>
        const string STK_BILLTYPE = "ce8f49055c5c4782b65463a3f863bb4a";
        /// <summary>
        /// 入库表
        /// </summary>
        const string ENTITY_PRD_INSTOCK = "PRD_INSTOCK";
        /// <summary>
        /// 调拨表
        /// </summary>
        const string ENTITY_DEPT_PICK_MTRL = "STK_TransferDirect";
        /// <summary>
        /// 补料领料
        /// </summary>
        const string ENTITY_PRD_PICK_MTRL = "PRD_PickMtrl";
        /// <summary>
        /// 操作结果集
        /// </summary>
        private OperateResultCollection opResults = new OperateResultCollection();
        /// <summary>
        /// Success flag handed to OperationResult after the transaction. It starts false and
        /// becomes true only when the loop in BeginOperationTransaction finishes with no failing
        /// step. Any failure sets it false.
        /// </summary>
        private bool isSuccess;

        /// <summary>
        /// 预加载字段集合
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Requests the out/in process, unit and department, the quantity, the product, the
            // production order number and entry, and the material-list number and entry. The
            // operation's data entities then carry these fields.
            e.FieldKeys.Add("FOutProcess");
            e.FieldKeys.Add("FInProcess");
            e.FieldKeys.Add("FOutQty");
            e.FieldKeys.Add("FProductNumber");
            e.FieldKeys.Add("FOutUnit");
            e.FieldKeys.Add("FOutDept");
            e.FieldKeys.Add("FInUnit");
            e.FieldKeys.Add("FInDept");
            e.FieldKeys.Add("FMoBillNo");
            e.FieldKeys.Add("FMoEntryId");
            e.FieldKeys.Add("FPPBomBillNo");
            e.FieldKeys.Add("FPPBomEntryId");
            base.OnPreparePropertys(e);
        }
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            DynamicObject[] objs = e.DataEntitys;
            // With no bills selected, one success-marked result with bill id 0 is recorded, and no
            // document is created.
            if (objs.Length == 0)
            {
                AddOperateResult(0, String.Format("已计算完成"), String.Format("请先选择所需计算的单据！"), true);
                return;
            }
            // Bills are handled one at a time. A bill whose three documents all succeed gets its
            // own success result before the next bill starts, so if a later bill fails, the
            // earlier success results stay in opResults.
            foreach (DynamicObject obj in objs)
            {
                //调用创建生产入库单方法
                IOperationResult InStock = CreatePrdInStock(obj);
                // A null result does not count as a failure here. On failure, each validation
                // error becomes one result row for this bill, the operation is cancelled, and the
                // remaining bills are not processed.
                if (InStock != null && !InStock.IsSuccess)
                {
                    foreach (ValidationErrorInfo errorMessage in InStock.ValidationErrors)
                    {
                        AddOperateResult(Convert.ToInt32(obj["Id"]), String.Format("生成生产入库单失败"), errorMessage.Message, false);
                    }
                    isSuccess = false;
                    e.CancelOperation = true;
                    return;
                }

                //调用创建直接调拨单方法
                IOperationResult DeptPickMtrl = CreateDeptPickMtrl(obj);
                if (DeptPickMtrl != null && !DeptPickMtrl.IsSuccess)
                {
                    foreach (ValidationErrorInfo errorMessage in DeptPickMtrl.ValidationErrors)
                    {
                        AddOperateResult(Convert.ToInt32(obj["Id"]), String.Format("生成直接调拨单失败"), errorMessage.Message, false);
                    }
                    isSuccess = false;
                    e.CancelOperation = true;
                    return;
                }
                //调用创建加工领料单方法
                IOperationResult PrdPickMtrl = CreatePrdPickMtrl(obj);
                if (PrdPickMtrl != null && !PrdPickMtrl.IsSuccess)
                {
                    foreach (ValidationErrorInfo errorMessage in PrdPickMtrl.ValidationErrors)
                    {
                        AddOperateResult(Convert.ToInt32(obj["Id"]), String.Format("生成加工领料单失败"), errorMessage.Message, false);
                    }
                    isSuccess = false;
                    e.CancelOperation = true;
                    return;
                }

                // The success message needs all three results to report success.
                if (InStock.IsSuccess && DeptPickMtrl.IsSuccess && PrdPickMtrl.IsSuccess)
                {
                    AddOperateResult(Convert.ToInt32(obj["Id"]), String.Format("审核成功"), String.Format("单据编号为“{0}”的工序直送单，审核成功！", obj["BillNo"]), true);
                }
            }
            // Reached only when the loop ends without an early return, meaning no bill hit a
            // failed step.
            isSuccess = true;
        }
        /// <summary>
        /// 单据视图
        /// </summary>
        public IBillView billView { get; set; }
        /// <summary>
        /// 单据元数据服务
        /// </summary>
        public IDynamicFormViewService dynamicFormView { get; set; }
        /// <summary>
        /// 调用单据创建方法
        /// </summary>
        private IOperationResult CreateBill()
        {
            //调用视图的BillBusinessInfo
            var form = this.billView.BillBusinessInfo.GetForm();
            // When the form defines a form-id property, the form's id is stamped onto the data
            // object before saving.
            if (form.FormIdDynamicProperty != null)
            {
                form.FormIdDynamicProperty.SetValue(this.billView.Model.DataObject, form.Id);
            }

            OperateOption saveOption = OperateOption.Create();
            // Interaction is ignored so that the save does not stop for confirmation prompts.
            saveOption.SetIgnoreInteractionFlag(true);
            //保存单据
            IOperationResult saveResult = BusinessDataServiceHelper.Save(this.Context, this.billView.BillBusinessInfo, this.billView.Model.DataObject, saveOption, "Save");
            // Each stage returns its result as soon as it fails, so the caller sees the first
            // failing stage. A failed save never reaches submit, and a failed submit never reaches
            // audit.
            if (!saveResult.IsSuccess)
            {
                return saveResult;
            }

            List<DynamicObject> dyList = new List<DynamicObject>()
              {
                 this.billView.Model.DataObject
              };
            //取出主键集合
            var selPks = dyList.Select(p => p[0]).ToArray();
            var submitOption = OperateOption.Create();
            //提交单据
            IOperationResult submitResult = BusinessDataServiceHelper.Submit(this.Context, this.billView.BillBusinessInfo, selPks, "Submit", submitOption);
            if (!submitResult.IsSuccess)
            {
                return submitResult;
            }
            var AuditOption = OperateOption.Create();
            //审核单据
            IOperationResult auditResult = BusinessDataServiceHelper.Audit(this.Context, this.billView.BillBusinessInfo, selPks, AuditOption);
            // The audit result is returned whether or not the audit succeeded.
            return auditResult;
        }
        /// <summary>
        /// 创建单据视图
        /// </summary>
        private IBillView CreateView(string formId)
        {
            var meta = MetaDataServiceHelper.Load(this.Context, formId, true) as FormMetadata;
            var form = meta.BusinessInfo.GetForm();
            // The view class is resolved at runtime by its assembly-qualified name and created
            // with its parameterless constructor. Type.GetType returns null when it cannot resolve
            // that name.
            Type t = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService f = (IDynamicFormViewService)Activator.CreateInstance(t);
            DynamicFormOpenParameter openParameter = this.CreateOpenParameter(meta);
            IResourceServiceProvider provider = form.GetFormServiceProvider(false);
            f.Initialize(openParameter, provider);
            // The cast with as yields null if the created view does not implement IBillView.
            return f as IBillView;
        }

        /// <summary>
        /// 创建动态表单打开参数
        /// </summary>
        /// <param name="meta"></param>
        /// <returns></returns>
        private BillOpenParameter CreateOpenParameter(FormMetadata meta)
        {
            var form = meta.BusinessInfo.GetForm();
            // The parameter is keyed by the form id and the id of the form's layout.
            BillOpenParameter cParameter = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            cParameter.Context = this.Context;
            cParameter.ServiceName = form.FormServiceName;
            cParameter.PageId = Guid.NewGuid().ToString();
            cParameter.FormMetaData = meta;
            // Opens in add-new status with no primary key, so the view starts a new bill instead
            // of loading an existing one.
            cParameter.Status = OperationStatus.ADDNEW;
            cParameter.PkValue = null;
            cParameter.CreateFrom = CreateFrom.Default;
            cParameter.GroupId = "";
            cParameter.ParentId = 0;
            cParameter.DefaultBillTypeId = "";
            cParameter.DefaultBusinessFlowId = "";
            cParameter.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            // The form's plug-ins are created once and stored on the parameter. Each one receives
            // PreOpenForm with the same arguments, in list order, before CreateView initialises
            // the view.
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            cParameter.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(this.Context, cParameter);
            foreach (var pg in plugs)
            {
                pg.PreOpenForm(args);
            }
            return cParameter;
        }
        private void AddOperateResult(int billID, string name, string message, bool successstatus)
        {
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = successstatus;
            operateResult.PKValue = billID;//将工序直送单的单据内码存入操作结果
            this.opResults.Add(operateResult);
        }
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            // Replaces OperationResult's result list with everything AddOperateResult collected
            // during the transaction.
            this.OperationResult.OperateResult = this.opResults;
            this.OperationResult.IsSuccess = this.isSuccess;//传递成功状态给OperationResult
            this.OperationResult.IsShowMessage = true;//弹出提示框
        }

        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <returns></returns>
        private DynamicObject GetProcInfo(int key)
        {
            StringBuilder sbBuild = new StringBuilder();
            // The stock id is formatted directly into the query. Because key is an int, only
            // digits reach the SQL text.
            sbBuild.AppendLine(string.Format(@"
select FISOPENLOCATION,FDEFSTOCKSTATUSID,FSTOCKSTATUSTYPE from t_BD_Stock where fstockid={0}
", key, this.Context.UserLocale.LCID));
            var stockRows = DBUtils.ExecuteDynamicObject(this.Context, sbBuild.ToString());
            // Returns the first matching stock row, or null when the stock id has no row.
            if (stockRows.Count > 0)
            {
                return stockRows[0];
            }
            return null;
        }
    }
}
