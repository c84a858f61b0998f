/*
 * Turns material rows into records of the DE_TALNOVEL_Food form through a server-side bill view.
 * It also holds a code-to-message table for JSON error replies and a service that lists, records
 * and saves bills for a mobile client. For each material row, AddFoodBill asks CreateView for a
 * fresh view in add-new state. That view is built from the form metadata by CreateOpenParameter,
 * which also creates the form plug-ins and fires their PreOpenForm. When the row names an existing
 * food record, ModifyBill switches the same view to edit and reloads it before any field is set;
 * the filled model is then saved and the save results are merged into one result. MessageHelper
 * keeps no state beyond its private message dictionary, and MobileBillOperationService runs direct
 * SQL and save-service calls with the caller's context.
 */
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.App.Core
{
    public class MaterialService : IMaterialService
    {
        private static CommonService common = new CommonService();

        /// <summary>
        /// 物料生成食品：每行物料（DE_TALNOVEL_Food 已有时按 FOODID 修改，否则新增）写入食品的编码、名称、
        /// 组织、单位、条码、类型和价格后保存，结果汇总返回
        /// </summary>
        public IOperationResult AddFoodBill(Context ctx, DynamicObjectCollection dyResult)
        {
            // Starts as success so the AND after each save can only turn it false; with an empty
            // dyResult the result stays successful and holds no operate results.
            IOperationResult result = new OperationResult();
            result.IsSuccess = true;
            foreach (DynamicObject material in dyResult)
            {
                // A new view per row keeps one row's model from carrying into the next; each call
                // reloads the form metadata and gets a new page id.
                Kingdee.BOS.Core.Bill.IBillView billView = CreateView(ctx);
                // Only a non-null FOODID selects the edit path. ModifyBill must run before the
                // SetValue calls, because its LoadData replaces the model with the stored record
                // and would discard values set earlier.
                if (material["FOODID"] != null)
                {
                    ModifyBill(billView, Convert.ToString(material["FOODID"]));
                }
                billView.Model.SetValue("FCreateOrgId", material["FCREATEORGID"]);
                // The use organization is filled from the same FCREATEORGID column as the creating
                // organization.
                billView.Model.SetValue("FUseOrgId", material["FCREATEORGID"]);
                billView.Model.SetValue("FMaterialId", material["FMATERIALID"]);
                billView.Model.SetValue("FNumber", material["FNUMBER"]);
                billView.Model.SetValue("FName", material["FNAME"]);
                billView.Model.SetValue("FUnitId", material["FBASEUNITID"]);
                billView.Model.SetValue("FBarCode", material["FBARCODE"]);
                billView.Model.SetValue("FFoodType", material["FFOODTYPE"]);
                billView.Model.SetValue("FFoodPrice", material["FFOODPRICE"]);
                // Each row is saved on its own; a failed row does not stop the loop, so earlier
                // rows stay saved and later rows are still tried.
                IOperationResult saveResult = BusinessDataServiceHelper.Save(ctx, billView.BillBusinessInfo, billView.Model.DataObject, OperateOption.Create(), "Save");
                // Example: saves that succeed, fail, succeed leave IsSuccess true, false, false,
                // while the operate results of all three are kept.
                result.IsSuccess = result.IsSuccess && saveResult.IsSuccess;
                result.OperateResult.AddRange(saveResult.OperateResult);
                // Validation errors are copied only from failed saves, and IsShowMessage is set
                // only then.
                if (!saveResult.IsSuccess)
                {
                    result.IsShowMessage = true;
                    result.ValidationErrors.AddRange(saveResult.ValidationErrors);
                }
            }
            return result;
        }
		
		private void ModifyBill(Kingdee.BOS.Core.Bill.IBillView billView, string pkValue)
		{
			// CreateView initialized this view with a BillOpenParameter in add-new state;
			// switching Status to EDIT and giving the primary key makes LoadData read that stored
			// record into the model.
			var openParameter = (billView.OpenParameter as BillOpenParameter);
			openParameter.Status = OperationStatus.EDIT;
			openParameter.CreateFrom = CreateFrom.Default;
			openParameter.PkValue = pkValue;
			openParameter.DefaultBillTypeId = string.Empty;
			((IDynamicFormViewService)billView).LoadData();
		}
		
        /// <summary>
        /// Builds a bill view for the DE_TALNOVEL_Food form in add-new state; ModifyBill can then reload
        /// it for editing.
        /// </summary>
        private Kingdee.BOS.Core.Bill.IBillView CreateView(Context cxt)
        {
            FormMetadata billMeta = MetaDataServiceHelper.Load(cxt, "DE_TALNOVEL_Food", true) as FormMetadata;
            Kingdee.BOS.Core.Metadata.FormElement.Form form = billMeta.BusinessInfo.GetForm();
            // The view class is looked up by its assembly-qualified name at run time; if that
            // assembly cannot be loaded, Type.GetType returns null and Activator.CreateInstance
            // throws.
            var type = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");   //2.0自定义的特殊界面

            IDynamicFormViewService view = (IDynamicFormViewService)Activator.CreateInstance(type);

			BillOpenParameter openParam = CreateOpenParameter(cxt, billMeta);
            IResourceServiceProvider provider = form.GetFormServiceProvider(false);
            // Initialize receives the open parameter, whose plug-ins have already had PreOpenForm,
            // together with the form's service provider.
            view.Initialize(openParam, provider);

            return view as Kingdee.BOS.Core.Bill.IBillView;
            
        }

        /// <summary>
        /// 根据表单元数据生成操作参数，该方法不再单独维护，和【业务引擎->基础CRUD基类提供的方法->BaseDataCreateView】里的代码一样。
        /// </summary>
        /// <param name="cxt"></param>
        /// <param name="meta"></param>
        /// <returns></returns>
        private BillOpenParameter CreateOpenParameter(Context cxt, Kingdee.BOS.Core.Metadata.FormMetadata meta)
        {
            Kingdee.BOS.Core.Metadata.FormElement.Form form = meta.BusinessInfo.GetForm();
            // The parameter is keyed by the form id and the layout id of the loaded metadata.
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = cxt;
            openParam.ServiceName = form.FormServiceName;
            // A new GUID per call gives each view its own page id, so the views made in
            // AddFoodBill's loop do not share one.
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;    // 不是从HttpContext里取FormMetadata，通过外面获得并传入，避免代码重复？
            openParam.Status = OperationStatus.ADDNEW; // 不是从BillCommonParam.IsEditMode，而是通过即将打开的方法：AddNew|Edit|CopyFrom，来判断状态，比如超链接带过来的单据转换

            // BillCommonParam里没有下列属性和方法
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";
            // Sets the ShowConfirmDialogWhenChangeOrg custom parameter to false; AddFoodBill
            // changes the organization fields on a view with no user to answer a dialog.
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);

            // BillCommonParam 与  CommonFuncParam  还是有所不同，比如 CommonFormParam不能设置FormMetaData

            // 插件，插件是从BusinessInfo里创建的
            // 不使用装配创建插件，直接使用服务类去创建
            List<AbstractDynamicFormPlugIn> listPlugIn = form.CreateFormPlugIns();   // CreateFormPlugIns有外部参数，BillCommonParam不能设置

            // The same list is stored here and notified below, so the plug-ins that receive
            // PreOpenForm are the ones handed to the view through this parameter.
            openParam.SetCustomParameter(FormConst.PlugIns, listPlugIn);

            // 有的插件，就算不用也要设置到OpenParam里去，比如解析子窗体参数的插件

            // 事件通知插件：打开前
            PreOpenFormEventArgs preOpenFormEventArgs = new PreOpenFormEventArgs(cxt, openParam);
            // Each plug-in gets PreOpenForm in list order, before the view is initialized.
            foreach (AbstractDynamicFormPlugIn plugin in listPlugIn)
            {
                plugin.PreOpenForm(preOpenFormEventArgs);
            }
            return openParam;
        }
    }
    /// <summary>
    /// Maps the numeric codes below to Chinese messages and wraps a code and its text in a JSON
    /// object with ErrorCode and ErrorMessage keys.
    /// </summary>
    public class MessageHelper
    {

        /// <summary>
        /// SUCCESS, ERROR_EXCEPTIONOCCUR and ERROR_CHARGEOFF have no entry in msgDict, so
        /// BuildMessage turns them into 301 and GetCodeMessage returns the 301 text.
        /// </summary>
        public const Int32 SUCCESS = 200;
        public const Int32 ERROR_MISSSESSION = 101;
        public const Int32 ERROR_INVALIDMSGCODE = 301;
        public const Int32 ERROR_INVALIDPARAMS = 302;
        public const Int32 ERROR_INVALIDMETHOD = 303;
        public const Int32 ERROR_EXCEPTIONOCCUR = 404;
        public const Int32 ERROR_INVALIDDOCUMENTSTATUS = 304;
        public const Int32 ERROR_MEMBERNOTFOUND = 401;
        public const Int32 ERROR_MEMBERINVALID = 402;
        public const Int32 ERROR_POSFLOWNOTFOUND = 403;

        public const Int32 ERROR_POSFLOWALREADYWRITEOFF = 405;
        public const Int32 ERROR_PHONEDUPLICATE = 406;
        public const Int32 ERROR_NOCREATEWXCARDRULE = 407;
        public const Int32 ERROR_THIRDPATRYIDEXISTS = 408;
        public const Int32 ERROR_PHONENOTMATACH = 409;
        public const Int32 ERROR_THIRDPARTYIDNOTMATACH = 410;

        public const Int32 ERROR_GUESTNOTFOUND = 411;

        public const Int32 ERROR_COUPONNOTFOUND = 412;

        public const Int32 ERROR_COUPONUSENUM = 4121;

        public const Int32 ERROR_COUPONSTATUS = 413;


        public const Int32 ERROR_MEMBERNOTAUDIT = 414;
        public const Int32 ERROR_MEMBERHASFORBID = 415; 
        public const Int32 ERROR_MEMBERHASRPTLOSS = 416;

        public const Int32 ERROR_POSFLOWISEXISTS = 417;

        public const Int32 ERROR_POSBILLRECALLED = 418;
        public const Int32 ERROR_WECHATDECODEFAILED = 419;

        public const Int32 ERROR_MEMBERSHIPNOTALLOWED = 420;
        public const Int32 ERROR_PLEDGEINSUFFICIENT = 421;

        public const Int32 ERROR_PRINCIPALINSUFFICIENT = 422;
        public const Int32 ERROR_UNINVOICEAMOUNTNOTENOUGH = 423;
        public const Int32 ERROR_ACCOUNTCHANGED = 424;

        //会员状态锁定

        public const Int32 ERROR_CARDLOCKED = 425;

        public const Int32 ERROR_BILLPROCESSING = 426;

        public const Int32 ERROR_FLOWIDISNULL = 427;

        //卡密码问题
        public const Int32 ERROR_FPASSWORD = 428;
        //订单流水号已存在
        public const Int32 ERROR_ORDEREXIST = 429;

        public const Int32 ERROR_SCORECONSUME = 430;
        public const Int32 ERROR_SCOREPARA = 4301;
        /// <summary>
        /// 日结异常
        /// </summary>
        public const Int32 ERROR_CHARGEOFF = 600;
        /// <summary>
        /// Lookup table for GetCodeMessage and BuildMessage; a code counts as known only if it is a
        /// key here, whatever constants exist above.
        /// </summary>
        private static Dictionary<int, string> msgDict = new Dictionary<int, string>()
        {
                {101,"会话丢失。"},
                {301,"未知错误编码。"},
                {302,"参数错误。"},
                {304,"单据状态错误，只有暂存、创建状态下才允许删除。"},

                {401,"未找到会员,或当前卡处于非审核、挂失和禁用状态。"},
                {402,"会员卡状态无效。"},
                {403,"未找到账单流水。"},
                {405,"账单已冲销。"},
                {406,"手机号码已存在。"},

                {407,"没有可用的微信会员卡生成规则。"},
                {408,"当前第三方ID已存在会员记录，但电话号码不匹配。若号码已变更，请先更换绑定的手机号。"},
                {303,"请求方法不存在。"},
                {409,"手机号已绑定了其他的帐号。"},
                {410,"当前第三方帐号已经绑定了其他手机号。"},
                {411,"客户不存在。"},
                {412,"券不存在!"},
                {4121,"超过券每日使用次数!"},
                {413,"券状态错误。"},
                { 414, "会员卡未审核。"},
                { 415, "会员卡被禁用。"},
                { 416, "会员卡已挂失。"},
                {417,"账单流水已存在。"},
                {418,"账单已冲销。"},
                {419,"微信卡包二维码解析失败。"},
                {420,"该门店未授权使用电子会员！"},
                {421,"押金余额不足。"},
                {422,"本金余额不足。"},
                {423,"未开票金额不足。"},
                {424,"账户余额已发生变动，请重试。"},
                {425,"会员卡正在使用或被锁定，请联系管理员。"},
                {426,"订单处理中。"},
                {427,"订单流水号为空。"},
                {428,"会员卡密码错误。"},
                {429,"订单流水号已存在!"},
                {430,"积分消费失败!"},
                {4301,"积分参数错误!"},
        };

        public MessageHelper()
        {

        }
        private static JSONObject BuildErrorJsonObject(int errorCode, string errorMessage)
        {
            var obj = new JSONObject();
            obj.Add("ErrorCode", errorCode);
            obj.Add("ErrorMessage", errorMessage);
            return obj;
        }

        public static string GetCodeMessage(int msgCode)
        {
            // Unknown codes get the text stored for 301 instead of a KeyNotFoundException.
            if (msgDict.ContainsKey(msgCode))
            {
                return msgDict[msgCode];
            }
            else
            {
                return msgDict[ERROR_INVALIDMSGCODE];
            }

        }

        public static JSONObject BuildMessage(int msgCode, string errMsg = "")
        {
            // An errMsg replaces the stored text only for known codes; for an unknown code it is
            // ignored. Example: BuildMessage(406, "x") gives ErrorCode 406 with "x", while
            // BuildMessage(999, "x") gives 301 with the fixed unknown-code text.
            if (msgDict.ContainsKey(msgCode))
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    return BuildErrorJsonObject(msgCode, msgDict[msgCode]);
                }
                else
                {
                    return BuildErrorJsonObject(msgCode, errMsg);
                }
            }
            else
            {
                return BuildErrorJsonObject(ERROR_INVALIDMSGCODE, "未知错误编码");
            }

        }

        public static JSONObject BuildExceptionMessage(string exMsg)
        {
            // Always uses 404 with the caller's text and never consults msgDict.
            return BuildErrorJsonObject(ERROR_EXCEPTIONOCCUR, exMsg);
        }

    }

    /// <summary>
    /// 线下消费手机端服务
    /// </summary>
    public class MobileBillOperationService : IMobileBillOperationService
    {
        public DynamicObjectCollection GetDataList(Context ctx, long userid, bool isComplete)
        {
            // Lists receive bills created by userid, newest date first with ties broken by
            // descending FID. isComplete picks statuses 'B' and 'C', otherwise 'Z', 'A' and 'D'.
            // The inner joins drop bills whose currency, pay organization or sale organization
            // lacks a row for the user's LCID, which fills every {0}.
            string sql = string.Format(@" SELECT A.FID,FDATE,B.FSYSMBOL AS CURMARK,B.FAMOUNTDIGITS As FAmtdigits
                                        ,A.FDOCUMENTSTATUS ,a.FREALRECAMOUNTFOR as FAmount,org.fname as FOrgName,shop.FNAME as FShopName
                                        FROM T_AR_RECEIVEBILL A
                                        INNER JOIN T_BD_CURRENCY B ON A.FCURRENCYID = B.FCURRENCYID 
                                        INNER JOIN T_BD_CURRENCY_L C ON B.FCURRENCYID = C.FCURRENCYID AND C.FLOCALEID = {0}
										inner join t_org_organizations_l org on org.FORGID = a.FPAYORGID and org.FLOCALEID = {0}
										inner join t_org_organizations_l shop on shop.FORGID = a.FSALEORGID and shop.FLOCALEID = {0}
                                        WHERE A.FCREATORID = {1} AND A.FDOCUMENTSTATUS in({2})
                                        ORDER BY A.FDate DESC,A.FID DESC ", ctx.UserLocale.LCID, userid, isComplete ? " 'B','C' " : " 'Z','A','D' ");
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        public IOperationResult SaveHistory(Context ctx, string billtype, Dictionary<string, object> billObject)
        {

            IMetaDataService metaDataService = Kingdee.BOS.Contracts.ServiceFactory.GetMetaDataService(ctx);
            // billtype is a form id; its metadata supplies the object type, so the property names
            // set below must exist in that form.
            FormMetadata meta = metaDataService.Load(ctx, billtype, true) as FormMetadata;//使用动态表单元数据
            BusinessInfo info = meta.BusinessInfo;
            DynamicObject inobj = new DynamicObject(info.GetDynamicObjectType());
            // Reads OrgId, UserId, ShopId and AcctId from billObject; a missing key throws
            // KeyNotFoundException from the dictionary indexer before anything is saved.
            inobj["F_JALMEREN_OrgId_Id"] = billObject["OrgId"];
            // UserId serves as the number, as the name in the user's locale and as the user field.
            inobj["Number"] = billObject["UserId"];
            inobj["Name"] = new LocaleValue(Convert.ToString(billObject["UserId"]), ctx.UserLocale.LCID);
            inobj["F_JALMEREN_UserId_Id"] = billObject["UserId"];
            inobj["F_JALMEREN_ShopId_Id"] = billObject["ShopId"];
            inobj["F_JALMEREN_AcctId_Id"] = billObject["AcctId"];
            ISaveService service = Kingdee.BOS.Contracts.ServiceFactory.GetSaveService(ctx);
            // Saves the single new object with no operate option; the result is returned
            // unchanged, whether or not it succeeded.
            IOperationResult result = service.Save(ctx, info, new DynamicObject[] { inobj }, null, "Save");

            return result;
        }

        public IOperationResult SaveBill(Context ctx, FormMetadata meta, DynamicObject[] billObject, string billName, SubSystemType sysType)
        {
            var service = Kingdee.BOS.Contracts.ServiceFactory.GetService<ISaveService>(ctx);
            var result = service.Save(ctx, meta.BusinessInfo, billObject, null, "Save");
            if (result.IsSuccess)
            {
                // Logs only on success; billName is concatenated into the text passed to the
                // resource loader.
                Logger.Info("MobileER", ResManager.LoadKDString(billName + "保存成功", "0031000000015322", sysType));
            }
            return result;
        }
    }
}
