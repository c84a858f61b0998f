/*
 * Builds a bill view for a given form id and wraps the platform's draft, save, submit and audit
 * operations and its function-permission check. InitBillView calls CreateView, which gets its open
 * parameters from CreateOpenParameter, and then loads new-bill data into the view. Each operation
 * method loads the form metadata for billFormId, runs one operation and appends the result and any
 * error messages to the caller's StringBuilder. They return true only when the result asks for
 * messages to be shown and reports success. The overloads taking billName put that name before the
 * messages on failure.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Common
{
    public class BillViewService
    {
        /// <summary> 
        /// 构建单据窗体  
        /// </summary>  
        /// <param name="ctx">上下文</param>  
        /// <param name="TargetFormId">单据类型标识</param>  
        /// <returns>单据窗体</returns>  
        private IBillView CreateView(Context ctx, string TargetFormId)
        {
            // The as-cast yields null for metadata that is not a FormMetadata, and the next line
            // then throws.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, TargetFormId) as FormMetadata;
            Form targetForm = meta.BusinessInfo.GetForm();
            // The view class is resolved by its assembly-qualified name at run time, so that
            // assembly must be loadable. If it is not, Type.GetType returns null and
            // Activator.CreateInstance throws.
            Type formType = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService dynamicFormView = (IDynamicFormViewService)Activator.CreateInstance(formType);
            BillOpenParameter openParam = this.CreateOpenParameter(ctx, meta);

            IResourceServiceProvider provider = targetForm.GetFormServiceProvider();

            // Initialize receives the open parameters, including the plug-ins already run through
            // PreOpenForm, and the form's service provider. Data can be loaded only after this.
            dynamicFormView.Initialize(openParam, provider);
            // The as-cast returns null if the created view does not implement IBillView.
            return dynamicFormView as IBillView;
        }

        /// <summary>
        /// 构建新增单据窗体，并加载新单据数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="formId">单据类型标识</param>
        /// <returns>单据窗体</returns>
        public IBillView InitBillView(Context ctx, string formId)
        {
            // CreateView only initializes the view. LoadData must follow so the view holds a new
            // bill's data before it is returned.
            IBillView billView = this.CreateView(ctx, formId);
            ((IDynamicFormViewService)billView).LoadData();
            return billView;
        }

        /// <summary>
        /// 创建动态窗体页面打开参数 
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="meta">FormMetadata</param>
        /// <returns></returns>
        private BillOpenParameter CreateOpenParameter(Context ctx, FormMetadata meta)
        {
            Form form = meta.BusinessInfo.GetForm();
            // The form id and layout id both come from the same metadata, so the view opens with
            // this form's layout.
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = ctx;
            openParam.ServiceName = form.FormServiceName;
            // A fresh GUID gives each created view its own page id.
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;//业务对象元数据
            // ADDNEW with a null primary key opens the view on a new bill rather than an existing
            // one.
            openParam.Status = OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";
            // Stored as a custom parameter under this key with the value false, for any code on
            // the form that reads it.
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            // The same plug-in instances are stored in the parameters and passed to PreOpenForm.
            // Any changes they make to openParam or to themselves therefore carry into Initialize.
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            openParam.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(ctx, openParam);
            foreach (var plug in plugs)
            {
                // Each plug-in runs PreOpenForm in list order against the same args, which wrap
                // openParam.
                plug.PreOpenForm(args);
            }
            return openParam;
        }

        /// <summary>
        /// 暂存单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dyObj"></param>
        /// <param name="billFormId"></param>
        /// <param name="tipMessage"></param>
        /// <returns></returns>
        public bool DraftOperation(Context ctx, DynamicObject dyObj, string billFormId, ref StringBuilder tipMessage)
        {
            FormMetadata Meta = MetaDataServiceHelper.Load(ctx, billFormId) as FormMetadata;
            // Requests one number from the form's numbering and takes the first. It overwrites any
            // BillNo already on dyObj, and runs before the draft so the draft is stored with that
            // number.
            string newBillNo = CommonServiceHelper.GetBillNo(ctx, billFormId, 1, null).First().BillNo;
            dyObj["BillNo"] = newBillNo;

            bool CurrentResult = false;
            OperateOption option = OperateOption.Create();//操作参数
            // Runs the operation named Draft with default options; unlike the save, submit and
            // audit methods, it sets no interaction flag.
            IOperationResult operationResult = BusinessDataServiceHelper.Draft(ctx, Meta.BusinessInfo, dyObj, option, "Draft");
            // A null result appends a generic failure line and returns false.
            if (operationResult == null)
            {
                tipMessage.AppendLine("未知原因导致暂存失败！");
            }
            else if (operationResult.IsShowMessage)
            {
                // When IsShowMessage is false, nothing is appended and false is returned whatever
                // IsSuccess holds. Otherwise each OperateResult message is gathered, one per line.
                StringBuilder strSucessMsg = new StringBuilder();
                foreach (var item in operationResult.OperateResult)
                {
                    strSucessMsg.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(strSucessMsg.ToString());
                    CurrentResult = true;
                }
                else
                {
                    // The failure text is the fixed prefix followed by the gathered messages; the
                    // draft path does not add ValidationErrors.
                    tipMessage.AppendLine($"暂存失败！{strSucessMsg.ToString()}");
                }
            }
            return CurrentResult;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="ctx">Context</param>
        /// <param name="dyObj">DynamicObject</param>
        /// <param name="tipMessage">错误信息</param>
        public bool SaveOperation(Context ctx, DynamicObject dyObj, string billFormId, bool ignoreInteractionFlag, ref StringBuilder tipMessage)
        {
            FormMetadata Meta = MetaDataServiceHelper.Load(ctx, billFormId) as FormMetadata;
            bool CurrentResult = false;
            OperateOption option = OperateOption.Create();//操作参数
            // The caller's flag is set on the options before Save runs, so each call can choose
            // it.
            option.SetIgnoreInteractionFlag(ignoreInteractionFlag);
            IOperationResult operationResult = BusinessDataServiceHelper.Save(ctx, Meta.BusinessInfo, dyObj, option, "Save");
            if (operationResult == null)
            {
                tipMessage.AppendLine("未知原因导致保存失败！");
            }
            else if (operationResult.IsShowMessage)
            {
                StringBuilder strSucessMsg = new StringBuilder();
                foreach (var item in operationResult.OperateResult)
                {
                    strSucessMsg.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(strSucessMsg.ToString());
                    CurrentResult = true;
                }
                else
                {
                    tipMessage.AppendLine($"保存失败！{strSucessMsg.ToString()}");
                    // Validation errors are appended after the operation messages, each on its own
                    // line, and only on failure.
                    foreach (var item in operationResult.ValidationErrors)
                    {
                        tipMessage.AppendLine(item.Message);
                    }

                }
            }
            return CurrentResult;
        }

        /// <summary>
        /// 保存单据（失败信息前冠以单据名称）
        /// </summary>
        public bool SaveOperation(Context ctx, DynamicObject dyObj, string billFormId, string billName, ref StringBuilder tipMessage)
        {
            StringBuilder msg = new StringBuilder();
            // Runs the save with the interaction flag false into a fresh builder, so the bill name
            // can be placed before the whole failure text.
            bool CurrentResult = this.SaveOperation(ctx, dyObj, billFormId, false, ref msg);
            // Uses Append, not AppendLine. With billName "X" and message "保存失败！..." the caller
            // receives "X保存失败！...". On success the messages are passed through unchanged.
            tipMessage.Append(CurrentResult ? msg.ToString() : $"{billName}{msg}");
            return CurrentResult;
        }

        /// <summary>
        /// 提交单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ObjIdArray"></param>
        /// <param name="billFormId"></param>
        /// <param name="tipMessage"></param>
        /// <returns></returns>
        public bool SubmitOperation(Context ctx, object[] ObjIdArray, string billFormId, bool ignoreInteractionFlag, ref StringBuilder tipMessage)
        {
            FormMetadata Meta = MetaDataServiceHelper.Load(ctx, billFormId) as FormMetadata;
            bool CurrentResult = false;
            OperateOption option = OperateOption.Create();//操作参数
            option.SetIgnoreInteractionFlag(ignoreInteractionFlag);
            // Submits the bills identified by the primary-key values in ObjIdArray under the
            // operation name Submit, instead of taking data objects.
            IOperationResult operationResult = BusinessDataServiceHelper.Submit(ctx, Meta.BusinessInfo, ObjIdArray, "Submit", option);
            if (operationResult == null)
            {
                tipMessage.AppendLine("未知原因导致提交失败！");
            }
            else if (operationResult.IsShowMessage)
            {
                StringBuilder strSucessMsg = new StringBuilder();
                foreach (var item in operationResult.OperateResult)
                {
                    strSucessMsg.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(strSucessMsg.ToString());
                    CurrentResult = true;
                }
                else
                {
                    tipMessage.AppendLine($"提交失败！{strSucessMsg.ToString()}");
                    foreach (var item in operationResult.ValidationErrors)
                    {
                        tipMessage.AppendLine(item.Message);
                    }

                }
            }
            return CurrentResult;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ObjIdArray"></param>
        /// <param name="billFormId"></param>
        /// <param name="tipMessage"></param>
        /// <returns></returns>
        public bool AuditOperation(Context ctx, object[] ObjIdArray, string billFormId, bool ignoreInteractionFlag, ref StringBuilder tipMessage)
        {
            FormMetadata Meta = MetaDataServiceHelper.Load(ctx, billFormId) as FormMetadata;
            bool CurrentResult = false;
            OperateOption option = OperateOption.Create();//操作参数
            option.SetIgnoreInteractionFlag(ignoreInteractionFlag);
            // This overload audits by primary-key values; the next one takes loaded data objects.
            IOperationResult operationResult = BusinessDataServiceHelper.Audit(ctx, Meta.BusinessInfo, ObjIdArray, option);
            if (operationResult == null)
            {
                tipMessage.AppendLine("未知原因导致审核失败！");
            }
            else if (operationResult.IsShowMessage)
            {
                StringBuilder strSucessMsg = new StringBuilder();
                foreach (var item in operationResult.OperateResult)
                {
                    strSucessMsg.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(strSucessMsg.ToString());
                    CurrentResult = true;
                }
                else
                {
                    tipMessage.AppendLine($"审核失败！{strSucessMsg.ToString()}");
                    foreach (var item in operationResult.ValidationErrors)
                    {
                        tipMessage.AppendLine(item.Message);
                    }

                }
            }
            return CurrentResult;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dyObjArray"></param>
        /// <param name="billFormId"></param>
        /// <param name="tipMessage"></param>
        /// <returns></returns>
        public bool AuditOperation(Context ctx, DynamicObject[] dyObjArray, string billFormId, bool ignoreInteractionFlag, ref StringBuilder tipMessage)
        {
            FormMetadata Meta = MetaDataServiceHelper.Load(ctx, billFormId) as FormMetadata;
            bool CurrentResult = false;
            OperateOption option = OperateOption.Create();//操作参数
            option.SetIgnoreInteractionFlag(ignoreInteractionFlag);
            // Audits the given data objects directly; the result handling matches the id-based
            // overload.
            IOperationResult operationResult = BusinessDataServiceHelper.Audit(ctx, Meta.BusinessInfo, dyObjArray, option);
            if (operationResult == null)
            {
                tipMessage.AppendLine("未知原因导致审核失败！");
            }
            else if (operationResult.IsShowMessage)
            {
                StringBuilder strSucessMsg = new StringBuilder();
                foreach (var item in operationResult.OperateResult)
                {
                    strSucessMsg.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(strSucessMsg.ToString());
                    CurrentResult = true;
                }
                else
                {
                    tipMessage.AppendLine($"审核失败！{strSucessMsg.ToString()}");
                    foreach (var item in operationResult.ValidationErrors)
                    {
                        tipMessage.AppendLine(item.Message);
                    }

                }
            }
            return CurrentResult;
        }

        /// <summary>
        /// 审核单据（失败信息前冠以单据名称）
        /// </summary>
        public bool AuditOperation(Context ctx, List<DynamicObject> dyObjList, string billFormId, string billName, ref StringBuilder tipMessage)
        {
            StringBuilder msg = new StringBuilder();
            // Converts the list to an array, so a null list throws. The interaction flag is always
            // false here.
            bool CurrentResult = this.AuditOperation(ctx, dyObjList.ToArray(), billFormId, false, ref msg);
            tipMessage.Append(CurrentResult ? msg.ToString() : $"{billName}{msg}");
            return CurrentResult;
        }

        /// <summary>
        /// 检查功能权限
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formId"></param>
        /// <param name="permissionOperate"></param>
        /// <param name="businessInfo"></param>
        /// <returns></returns>
        public bool OperationValid(Context ctx, string formId, string permissionOperate, BusinessInfo businessInfo)
        {

            // The permission object carries the form id and whether the form supports permission
            // control, read from businessInfo, which must not be null.
            BusinessObject businessObject = new BusinessObject()
            {
                Id = formId,
                PermissionControl = businessInfo.GetForm().SupportPermissionControl
            };
            PermissionAuthResult auth = PermissionServiceHelper.FuncPermissionAuth(ctx, businessObject, permissionOperate);
            // Only the Passed flag of the authorization result is returned.
            return auth.Passed;
        }
    }
}
