/*
 * Works as a validator base that can also drive a bill in code. CreateBillView loads a form's
 * metadata, builds an open parameter through CreateOpenParameter, and initializes an import bill
 * view on it, either for a new bill or for an existing one depending on the id passed.
 * SaveOperation saves a batch of data entities through the business data service and turns the
 * result into numbered text through GetMessage.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.MFG.App;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StoreOrderSetting
{
    /// <summary>
    /// 门店订货账户设置校验基类
    /// </summary>
     public class StoreOrderSetting_AbstractValidator : AbstractValidator
     {
         public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
        }
         /// <summary>
         /// The order matters: the metadata is loaded first because the form element and the open
         /// parameter are both built from it, and the view is initialized only after every form
         /// plug-in has seen the parameter. If the load does not yield a FormMetadata, the as-cast
         /// gives null and the next line throws.
         /// </summary>
         public IBillView CreateBillView(Context ctx, string FormId, Object FID)
         {
             //创建表单视图
             var msvr = AppServiceContext.MetadataService;
             FormMetadata boMeta = msvr.Load(ctx, FormId, true) as FormMetadata;
             Form formMeta = boMeta.BusinessInfo.GetForm();

             // 构造动态表单视图
             Type bizType = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
             // Type.GetType returns null when the named assembly cannot be resolved, and
             // Activator.CreateInstance then throws, so the web assembly must be loadable in this
             // process.
             IDynamicFormViewService view = (IDynamicFormViewService)Activator.CreateInstance(bizType);

             // 构造打开参数
             BillOpenParameter openParam = CreateOpenParameter(ctx, boMeta, FID);

             // 构造解析器来解析表单相关服务和插件
             IResourceServiceProvider formResourceProvider = formMeta.GetFormServiceProvider(false);

             // 初始化视图
             ((IDynamicFormViewService)view).Initialize(openParam, formResourceProvider);

             // The as-cast returns null rather than throwing if the view does not implement
             // IBillView.
             return view as IBillView;
         }

         public BillOpenParameter CreateOpenParameter(Context ctx, FormMetadata meta, Object FID)
         {
             Form formMeta = meta.BusinessInfo.GetForm();
             BillOpenParameter openParam = new BillOpenParameter(formMeta.Id, meta.GetLayoutInfo().Id);
             openParam.Context = ctx;
             openParam.ServiceName = formMeta.FormServiceName;
             openParam.PageId = Guid.NewGuid().ToString();
             openParam.FormMetaData = meta;
             // FID is compared by its text. A value of 0 (int, long or "0") opens a new bill with
             // a null key, while any other value such as 100123 opens that bill for editing. A
             // null FID throws on ToString.
             switch (FID.ToString())
             {
                 case "0":
                     openParam.Status = OperationStatus.ADDNEW;
                     openParam.PkValue = null;
                     break;
                 default:
                     openParam.Status = OperationStatus.EDIT;
                     openParam.PkValue = FID;
                     break;
             }
             openParam.CreateFrom = CreateFrom.Default;
             openParam.GroupId = "";
             openParam.ParentId = 0;
             openParam.DefaultBillTypeId = "";
             openParam.DefaultBusinessFlowId = "";
             openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);

             // The plug-in list is stored on the parameter before any PreOpenForm handler runs, so
             // each handler already finds it there and can still adjust the parameter before it is
             // returned.
             List<AbstractDynamicFormPlugIn> plugs = formMeta.CreateFormPlugIns();
             openParam.SetCustomParameter(FormConst.PlugIns, plugs);
             PreOpenFormEventArgs args = new PreOpenFormEventArgs(ctx, openParam);
             foreach (var plug in plugs)
             {
                 plug.PreOpenForm(args);
             }
             return openParam;
         }

         /// <summary>
         /// All entities are saved in one call under the operation number Save. tipMessage becomes
         /// a fixed text when no result comes back, numbered error text when the save fails, and
         /// empty when it succeeds.
         /// </summary>
         private void SaveOperation(List<DynamicObject> listObj, FormMetadata meta, ref string tipMessage)
         {
             OperateOption option = OperateOption.Create();
             IOperationResult saveResult = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, listObj.ToArray(), option, "Save");
             if (saveResult == null)
             {
                 tipMessage = "未知原因导致批量保存失败!";
                 return;
             }
             tipMessage = GetMessage(saveResult);
         }

         /// <summary>
         /// 拼接保存错误信息
         /// </summary>
         /// <param name="saveResult"></param>
         /// <returns></returns>
         private string GetMessage(Kingdee.BOS.Core.DynamicForm.IOperationResult saveResult)
         {
             var message = string.Empty;
             if (!saveResult.IsSuccess)
             {
                 int index = 1;
                 // Validation errors take precedence, and operation results are listed only when
                 // there are none. Two validation errors A and B give "1、A; 2、B; " with a trailing
                 // separator.
                 if (saveResult.ValidationErrors.Count > 0)
                 {
                     foreach (var error in saveResult.ValidationErrors)
                     {
                         message += index + "、" + error.Message + "; ";
                         index++;
                     }
                 }
                 else if (saveResult.OperateResult.Count > 0)
                 {
                     foreach (var error in saveResult.OperateResult)
                     {
                         message += index + "、" + error.Message + "; ";
                         index++;
                     }
                 }
             }
             return message;
         }

     }
}
