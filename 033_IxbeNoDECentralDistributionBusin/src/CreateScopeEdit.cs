/*
 * Lets the user list organizations, and departments when department initialization is on, for
 * which a scope is created. SetDeptVisible reads the department-initialization flag into isEnable
 * after binding, and the OK button reads it again. The flag decides whether the department columns
 * are visible, how the duplicate-row error is worded, and whether the organization lookup is
 * filtered. OK rejects duplicate rows, then runs DoImportEntry on a background worker behind a
 * progress form. The form closes only when DoImportEntry returns no message. The remaining helpers
 * build an import bill view and save, submit or audit batches of entities, turning each result
 * into row-numbered messages.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.Permission;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.Core;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.DE.Common;
using IxbeNo.FIN.App.Core;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 创建范围插件
    /// </summary>
    [Description("创建范围插件")]
    public partial class CreateScopeEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Holds the department-initialization flag. While true, the organization lookup is not
        /// filtered and duplicates are reported as organization plus department.
        /// </summary>
        public bool isEnable = false;
        /// <summary>
        /// 数据绑定后插件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Sets isEnable and the column visibility here, so the flag is in place before the
            // user opens any lookup.
            SetDeptVisible();
        }
        /// <summary>
        /// 按钮执行插件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FOK":
                    // Maps each organization+department key to the Seq numbers of the entry rows
                    // that share it.
                    Dictionary<string, List<int>> keyValuePairs = new Dictionary<string, List<int>>();
                    // Read again here so the error wording below matches the current setting.
                    isEnable = DepInitServiceHelper.IsDepInit(Context);
                    
                    // 获取实体
                    var entity = View.BusinessInfo.GetEntryEntity("F_JALMEREN_CreateScopeEntity");
                    // 取实体集合
                    var dyObj = View.Model.GetEntityDataObject(entity);
                    if (dyObj != null)
                    {
                        foreach (var item in dyObj)
                        {
                            // The key is the organization id text followed directly by the
                            // department id text; for example, organization 100 with department
                            // 200 gives "100200".
                            string dynstr = item["FOrgId_id"].ToString() + item["FDepId_id"].ToString();
                            if (keyValuePairs.Keys.Contains(dynstr))
                            {
                                keyValuePairs[dynstr].Add(Convert.ToInt32(item["Seq"]));
                            }
                            else
                            {
                                keyValuePairs.Add(dynstr, new List<int>() { Convert.ToInt32(item["Seq"]) });
                            }
                        }
                    }

                    StringBuilder sb = new StringBuilder();
                    foreach (List<int> item in keyValuePairs.Values)
                    {
                        // Only keys held by two or more rows are reported; for example, rows 2 and
                        // 5 sharing a key with isEnable false give "第2,5行,组织唯一！".
                        if (item.Count > 1)
                        {
                            sb.AppendLine(string.Format("第{0}行,{1}", string.Join(",", item),isEnable?"组织+部门唯一！":"组织唯一！"));
                        }
                    }
                    // Any duplicate shows the collected lines and stops here, before the progress
                    // form or background work starts.
                    if (!string.IsNullOrWhiteSpace(sb.ToString()))
                    {
                        this.View.ShowErrMessage(sb.ToString());
                        return;
                    }
                    // Opens a progress form with an empty callback; its PageId is used in the
                    // finally block to find and close it.
                    DynamicFormShowParameter processForm = ViewUtils.ShowProcessForm(View, (t) => { }, false, "正在处理数据，请稍候...");
                    Action action = () =>
                    {
                        StringBuilder msg = new StringBuilder();
                        try
                        {
                            // DoImportEntry reports problems by appending to msg, so an empty msg
                            // afterwards counts as success.
                            DoImportEntry(ref msg);
                        }
                        catch (Exception ex)
                        {
                            msg.AppendLine(ex.Message);
                            // Rethrown as a KDException so the worker's fail callback receives it;
                            // the finally block still runs before the exception leaves the action.
                            throw new KDException("1006", ex.Message);
                        }
                        finally
                        {
                            // Done in finally so the progress dialog reaches 100 and is dismissed
                            // whether the work succeeds or throws.
                            View.Session["ProcessRateValue"] = 100;
                            IDynamicFormView processForm2 = View.GetView(processForm.PageId);
                            if (processForm2 != null)
                            {
                                processForm2.Close();
                                // Sends the closed progress view's actions so the close takes
                                // effect.
                                View.SendDynamicFormAction(processForm2);
                            }
                            View.UpdateView();
                            // The parent is refreshed and this form closed only when no message
                            // was produced; after an error or a reported problem the form stays
                            // open.
                            if (string.IsNullOrWhiteSpace(msg.ToString()))
                            {
                                View.ParentFormView.Refresh();
                                View.Close();
                            }
                        }
                    };
                    // 异常回调
                    Action<AsynResult> fail = (t) =>
                    {
                        if (t != null && t.Exception != null)
                        {
                            // Shows the message of the inner exception carried by the worker
                            // result.
                            this.View.ShowErrMessage(t.Exception.InnerException.Message, "");
                        }
                    };
                    // Queues the work and its failure callback, so ButtonClick returns without
                    // waiting for the import.
                    MainWorker.QuequeTask(action, fail);
                    break;
            }
        }
        /// <summary>
        /// 基础资料F7单据界面过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGID":
                    // With department initialization on, the organization list is left as it is.
                    if (isEnable)
                    {
                        break;
                    }
                    // 已经创建范围的组织，不允许添加
                    BusinessObject businessObject = new BusinessObject();
                    businessObject.Id = "JALMEREN_SCMS_StoreOrderAccount";

                    // Organizations on which the current user holds the given permission item for
                    // the store order account business object.
                    var currUserOrgIdList = PermissionServiceHelper.GetPermissionOrg(this.Context, businessObject, "fce8b1aca2144beeb3c6655eaf78bc34");

                    string zzsql = string.Format("select DISTINCT FCreateOrgId from T_SCMS_StoreOrderAccount");
                    var zzexists = DBUtils.ExecuteDynamicObject(this.Context, zzsql);
                    // With no creator organizations in the table, this returns before any clause
                    // is added, so neither the permission clause nor the exclusion clause applies.
                    if (zzexists == null || zzexists.Count<=0)
                    {
                        break;
                    }
                    // When a filter already exists, the new clauses are joined with AND; otherwise
                    // the first clause starts the filter, for example " FORGID in (1,2)  AND
                    // FORGID not in (3)".
                    if (e.ListFilterParameter.Filter != null && e.ListFilterParameter.Filter != "")
                    {
                        e.ListFilterParameter.Filter += string.Format(" AND FORGID in ({0}) ", string.Join(",", currUserOrgIdList));
                        // Hides organizations that already appear as FCreateOrgId in
                        // T_SCMS_StoreOrderAccount.
                        e.ListFilterParameter.Filter += string.Format(" AND FORGID not in ({0}) ", string.Join(",", zzexists.Select(s =>s["FCreateOrgId"]).ToList()));
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += string.Format(" FORGID in ({0}) ", string.Join(",", currUserOrgIdList));
                        e.ListFilterParameter.Filter += string.Format(" AND FORGID not in ({0})", string.Join(",", zzexists.Select(s => s["FCreateOrgId"]).ToList()));
                    }
                    break;
                case "FDEPID":
                    List<long> orgId = new List<long>();
                    // Uses the organization chosen on the same entry row; a row with no
                    // organization queries with id 0.
                    if (View.Model.GetValue("FOrgId", e.Row) is DynamicObject)
                    {
                        orgId.Add(Convert.ToInt64((View.Model.GetValue("FOrgId", e.Row) as DynamicObject)["Id"]));
                    }
                    else
                    {
                        orgId.Add(0);
                    }
                    var deptInfo = DepInitServiceHelper.GetDepInitData(Context, orgId);
                    // With no initialization data, the filter is replaced by an always-false
                    // condition, so the lookup lists nothing.
                    if (deptInfo == null || deptInfo.Count==0 )
                    {
                        e.ListFilterParameter.Filter = string.Format(" 1<>1 ");
                        break;
                    }
                    // Departments already used as an opening department; a zero value (none) is
                    // excluded from the query.
                    string zzmdsql = string.Format("select DISTINCT FOpeningDepartment from T_SCMS_StoreOrderAccount where FOpeningDepartment!=0");
                    var zzmdexists = DBUtils.ExecuteDynamicObject(this.Context, zzmdsql);
                    if (e.ListFilterParameter.Filter != null && e.ListFilterParameter.Filter != "")
                    {
                        // Only the first initialization record's department ids are used to limit
                        // the list.
                        e.ListFilterParameter.Filter += string.Format(" AND FDEPTID in ({0}) ", string.Join(",", deptInfo[0].FDeptIds));
                        // The exclusion clause is added only when there is something to exclude,
                        // so an empty "not in ()" is never produced.
                        if (zzmdexists != null && zzmdexists.Count > 0 )
                        {
                            e.ListFilterParameter.Filter += string.Format(" AND FDEPTID not in ({0})", string.Join(",", zzmdexists.Select(s =>s["FOpeningDepartment"]).ToList()));
                        }
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += string.Format(" FDEPTID in ({0}) ", string.Join(",", deptInfo[0].FDeptIds));
                        if (zzmdexists != null && zzmdexists.Count > 0)
                        {
                            e.ListFilterParameter.Filter += string.Format(" AND FDEPTID not in ({0})", string.Join(",", zzmdexists.Select(s => s["FOpeningDepartment"]).ToList()));
                        }
                    }
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Keeps isEnable and the visibility of both department-related controls in step with the
        /// department-initialization setting.
        /// </summary>
        public void SetDeptVisible()
        {
            // 有总部门时的创建范围
            if (DepInitServiceHelper.IsDepInit(Context))
            {
                isEnable = true;
                View.GetControl("FDepId").Visible = true;
                View.GetControl("F_JALMEREN_BaseProperty1").Visible = true;
            }
            else
            {
                isEnable = false;
                View.GetControl("FDepId").Visible = false;
                View.GetControl("F_JALMEREN_BaseProperty1").Visible = false;
            }

        }
        /// <summary>
        /// 创建动态表单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FormId"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public IBillView CreateBillView(Context ctx, string FormId, Object FID)
        {
            // Loads the form metadata for FormId; the view below is built on its form and layout.
            var meta = AppServiceContext.MetadataService.Load(ctx, FormId, true)as FormMetadata;
            Kingdee.BOS.Core.Metadata.FormElement.Form form = meta.BusinessInfo.GetForm();

            // Resolves the import bill view class by its assembly-qualified name at run time and
            // creates it through reflection.
            Type t = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            var view = Activator.CreateInstance(t);
            
            IDynamicFormViewService dynamicFormViewService = (IDynamicFormViewService)view;
            
            var openParameter = this.CreateOpenParameter(ctx, meta, FID);
            var provider = form.GetFormServiceProvider(false);
            // The view must be initialized with the open parameter and the form's service provider
            // before it can be used as an IBillView.
            dynamicFormViewService.Initialize(openParameter, provider);
            IBillView _view = view as IBillView;
            return _view;
        }

        /// <summary>
        /// Builds the parameters to open FormId as a bill. The form's plugins are created and given
        /// their PreOpenForm event before the view is initialized.
        /// </summary>
        public BillOpenParameter CreateOpenParameter(Context ctx ,FormMetadata meta, object FID)
        {
            Kingdee.BOS.Core.Metadata.FormElement.Form form = meta.BusinessInfo.GetForm();

            BillOpenParameter openParameter = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParameter.Context = ctx;
            openParameter.ServiceName = form.FormServiceName;
            openParameter.PageId = Guid.NewGuid().ToString();
            openParameter.FormMetaData = meta;
            // An FID whose text is "0" opens a new bill with no primary key; any other value, for
            // example 1001, opens that bill in edit mode with PkValue 1001.
            switch (FID.ToString())
            {
                case "0":
                    openParameter.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
                    openParameter.PkValue =null;
                    break;
                default:
                    openParameter.Status = Kingdee.BOS.Core.Metadata.OperationStatus.EDIT;
                    openParameter.PkValue = FID;
                    break;
            }

            openParameter.CreateFrom = CreateFrom.Default;
            openParameter.GroupId = "";
            openParameter.ParentId = 0;
            openParameter.DefaultBillTypeId = "";
            openParameter.DefaultBusinessFlowId = "";
            // Turns off the confirmation dialog normally shown when the organization changes.
            openParameter.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            // Stores the created plugins in the parameter under FormConst.PlugIns, so the same
            // instances that receive PreOpenForm below are attached to the view.
            openParameter.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(ctx, openParameter);
            foreach (var plug in plugs)
            {
                plug.PreOpenForm(args);
            }
            return openParameter;
        }
        /// <summary>
        /// Saves all objects in one batch call under the "Save" operation.
        /// </summary>
        private void SaveOperation(List<DynamicObject> listObj, FormMetadata meta, ref StringBuilder tipMessage)
        {
            OperateOption option1 = OperateOption.Create();
            IOperationResult result = BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, listObj.ToArray(), option1, "Save");
            if (result == null)
            {
                tipMessage.AppendLine("未知原因导致批量保存失败!");
                return;
            }

            // Replaces the caller's builder rather than appending to it, so any earlier text is
            // lost, and a successful save leaves it empty.
            tipMessage = GetMessage(result);
        }

        private void SubmitOperation(List<DynamicObject> listObj, FormMetadata meta, ref StringBuilder tipMessage)
        {
            OperateOption option1 = OperateOption.Create();
            // Submit takes primary key values, so each object's "Id" is passed instead of the
            // object itself.
            IOperationResult result = BusinessDataServiceHelper.Submit(this.Context, meta.BusinessInfo, listObj.Select(s => s["Id"] as Object).ToArray(), "Submit", option1);
            if (result == null)
            {
                tipMessage.AppendLine("未知原因导致批量提交失败!");
                return;
            }

            tipMessage = GetMessage(result);
        }

        private void AuditOperation(List<DynamicObject> listObj, FormMetadata meta, ref StringBuilder tipMessage)
        {
            foreach (DynamicObject dy in listObj)
            {
                // Each object's DOCUMENTSTATUS is set to "B" before the audit call is made.
                dy["DOCUMENTSTATUS"] = "B";
            }
            OperateOption option1 = OperateOption.Create();
            IOperationResult result = BusinessDataServiceHelper.Audit(this.Context, meta.BusinessInfo, listObj.ToArray(), option1);
            if (result == null)
            {
                tipMessage.AppendLine("未知原因导致批量审核失败!");
                return;
            }

            tipMessage = GetMessage(result);
        }
        /// <summary>
        /// Turns a failed operation result into one line per error, numbered by row; a successful
        /// result yields an empty builder.
        /// </summary>
        private StringBuilder GetMessage(IOperationResult saveResult)
        {
            StringBuilder sb = new StringBuilder();

            if (!saveResult.IsSuccess)
            {
                // Validation errors take precedence; operate results are read only when there are
                // no validation errors.
                if (saveResult.ValidationErrors.Count > 0)
                {
                    foreach (ValidationErrorInfo error in saveResult.ValidationErrors)
                    {
                        // DataEntityIndex is zero-based, so index 0 is reported as "第1行，" followed
                        // by the error message.
                        sb.AppendLine("第" + (error.DataEntityIndex + 1) + "行，" + error.Message);
                    }
                }
                else if (saveResult.OperateResult.Count > 0)
                {
                    foreach (OperateResult error in saveResult.OperateResult)
                    {
                        sb.AppendLine("第" + (error.DataEntityIndex + 1) + "行，" + error.Message);
                    }
                }
            }

            return sb;
        }
    }
}
