/*
 * Pushes source bills into a target bill type through a conversion rule, then drafts the generated
 * bills and, depending on the requested operation, also batch-saves, batch-submits and sets their
 * status. Both AutoPush overloads take the same path: pick the rule, build selected rows from each
 * source row's FID and FBILLNO, push, number the new bills through GetBillNo, then draft them.
 * Save, submit and status then run in order, each only when the step before it produced results.
 * Results go into thread-static collections that each AutoPush resets on entry and AddMsgResult
 * appends to, so AddMsgResult depends on an AutoPush having reset them on the same thread. Callers
 * get back a dictionary with "OperateResult" and "ValidationInfo", or null for empty input, and a
 * failed draft raises a KDException instead.
 */
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// Every member is static; the only shared state is the three thread-static fields below.
    /// </summary>
    public class CDConvertCommon
    {
        /// <summary>
        /// Held per thread: both AutoPush overloads create a new one on entry and return it inside the
        /// result dictionary, so a returned result is not touched by later calls.
        /// </summary>
        [ThreadStatic]
        private static OperateResultCollection operateResults = new OperateResultCollection();

        /// <summary>
        /// Validation errors from the save, submit or status step, taken only from the step that
        /// matches the requested operation.
        /// </summary>
        [ThreadStatic]
        private static List<ValidationErrorInfo> validationInfos = new List<ValidationErrorInfo>();

        /// <summary>
        /// The dictionary handed back to callers, filled with the "OperateResult" and
        /// "ValidationInfo" entries once all steps have finished.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, object> dicOpResult = new Dictionary<string, object>();

		/// <summary>
		/// 自动下推
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="objs"></param>
		/// <param name="sourceBill"></param>
		/// <param name="targetBill"></param>
		/// <param name="pushMessage"></param>
		/// <param name="flowKey">转化规则中的单据流设置</param>
		/// <param name="OperationEnum">转换后保存还是提交表单</param>
		/// <param name="targetBillTypeId">转化规则中单据类型设置</param>
		/// <returns></returns>
		/// <exception cref="T:System.Exception"></exception>
		public static Dictionary<string, object> AutoPush(Context ctx, DynamicObjectCollection objs, string sourceBill, string targetBill, string pushMessage, string flowKey = "DEFAULT", FormOperationEnum OperationEnum = FormOperationEnum.Save, string targetBillTypeId = "")
		{
			operateResults = new OperateResultCollection();
			validationInfos = new List<ValidationErrorInfo>();
			dicOpResult = new Dictionary<string, object>();
			string billNos = "";
			// Empty input returns null rather than an empty dictionary, after the fields were
			// already reset, so callers must check for null.
			if (objs.Count<DynamicObject>() < 1)
			{
				return null;
			}
			IMetaDataService service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
			List<ConvertRuleElement> convertRules = service.GetConvertRules(ctx, sourceBill, targetBill);
			ConvertRuleElement convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.IsDefault);
			// A non-default flowKey drops the default rule and matches on Key alone, with no
			// fallback: flowKey "X" with no rule keyed "X" leaves the rule null and throws below.
			if (flowKey != "DEFAULT")
			{
				convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.Key == flowKey);
			}
			ServiceFactory.CloseService(service);
			if (convertRuleElement == null)
			{
				throw new Exception("未找到默认单据转换规则，请检查单据转换设置！");
			}
			ListSelectedRow[] selectedRows = new ListSelectedRow[objs.Count<DynamicObject>()];
			for (int i = 0; i < objs.Count<DynamicObject>(); i++)
			{
				DynamicObject sourceRow = objs[i];
				// Every source row must carry FID and FBILLNO columns, and a null value fails at
				// ToString; the row is selected with an empty entry key and row index 0.
				ListSelectedRow listSelectedRow = new ListSelectedRow(sourceRow["FID"].ToString(), "", 0, sourceBill);
				listSelectedRow.BillNo = sourceRow["FBILLNO"].ToString();
				selectedRows[i] = listSelectedRow;
			}
			IConvertService convertService = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
			OperateOption operateOption = OperateOption.Create();
			// Permission validation is requested only in this overload; the dictionary overload
			// pushes with a null option.
			operateOption.SetVariableValue("ValidatePermission", true);
			PushArgs pushArgs = new PushArgs(convertRuleElement, selectedRows);
			if (!string.IsNullOrEmpty(targetBillTypeId))
			{
				pushArgs.TargetBillTypeId = targetBillTypeId;
			}
			ConvertOperationResult convertOperationResult = convertService.Push(ctx, pushArgs, operateOption, true);
			DynamicObject[] targetDataObjects = (from p in convertOperationResult.TargetDataEntities
			select p.DataEntity).ToArray<DynamicObject>();

			ServiceFactory.CloseService(convertService);
			Kingdee.BOS.Core.Metadata.FormMetadata formMetadata = (Kingdee.BOS.Core.Metadata.FormMetadata)service.Load(ctx, targetBill, true);
			// The loop indexes billNo by the same position as targetDataObjects, so GetBillNo must
			// return at least one entry per object. billNos gains a trailing comma, e.g.
			// "A001,A002,".
			List<BillNoInfo> billNo = CDConvertCommon.GetBillNo(ctx, formMetadata.BusinessInfo, targetDataObjects);
			for (int j = 0; j < targetDataObjects.Length; j++)
			{
				targetDataObjects[j]["BillNo"] = billNo[j].BillNo;
				billNos = billNos + billNo[j].BillNo + ",";
			}
			OperateOption saveOption = OperateOption.Create();
			// Warnings are not ignored, and this one option is shared by the draft, save and
			// submit calls.
			OperateOptionUtils.SetIgnoreWarning(saveOption, false);
			ISetStatusService setStatusService = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
			List<KeyValuePair<object, object>> pkValuePairs = new List<KeyValuePair<object, object>>();
			List<object> statusValues = new List<object>();
			ISaveService saveService = new SaveService();
			IOperationResult draftResult = null;
			IOperationResult saveResult = null;
			IOperationResult submitResult = null;
			IOperationResult statusResult = null;
			try
			{
				// The draft always runs; with the default Save operation none of the later steps
				// run, so the draft is the only persistence.
				draftResult = new DraftService().Draft(ctx, formMetadata.BusinessInfo, targetDataObjects, saveOption, FormOperationEnum.Save.ToString());
				object[] draftPkValues = new object[draftResult.OperateResult.Count];
				int pkIndex = 0;
				// The success message is added before the draft results are checked, so it always
				// sits first in operateResults with PKValue "Appdenix".
				AddMsgResult(ResManager.LoadKDString("自动下推成功", "016059000000900", SubSystemType.BOS, new object[0]), pushMessage + ResManager.LoadKDString("成功！单据编号：", "016059000000901", SubSystemType.BOS, new object[0]) + billNos, true, "Appdenix");
				using (IEnumerator<OperateResult> enumerator = draftResult.OperateResult.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OperateResult item = enumerator.Current;
						operateResults.Add(item);
						// Draft primary keys are kept in result order: draftPkValues feeds the
						// submit call, and pkValuePairs pairs each key with "" for SetBillStatus.
						draftPkValues[pkIndex] = item.PKValue;
						pkValuePairs.Add(new KeyValuePair<object, object>(item.PKValue, ""));
						pkIndex++;
					}
				}
				// Saving requires at least one draft result, a successful draft and one of the
				// three batch modes. Save results are recorded only for BatchSave; the other modes
				// use them only to decide whether to submit.
				if (draftResult.OperateResult.Count != 0 && (OperationEnum == FormOperationEnum.BatchSave || OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus))
				{
					if (draftResult != null && draftResult.IsSuccess)
					{
						saveResult = new SaveService().Save(ctx, formMetadata.BusinessInfo, targetDataObjects, saveOption, FormOperationEnum.BatchSave.ToString());
						if (OperationEnum == FormOperationEnum.BatchSave)
						{
							using (IEnumerator<OperateResult> enumerator = saveResult.OperateResult.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									OperateResult saveOperateResult = enumerator.Current;
									operateResults.Add(saveOperateResult);
								}
							}
							foreach (ValidationErrorInfo saveError in saveResult.ValidationErrors)
							{
								validationInfos.Add(saveError);
							}
						}
					}
				}
				// Submit runs only if the save produced at least one result, and it works from the
				// draft primary keys rather than the data objects.
				if ((OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus) && saveResult != null && saveResult.OperateResult.Count > 0)
				{
					submitResult = new SubmitService().Submit(ctx, formMetadata.BusinessInfo, draftPkValues, FormOperationEnum.BatchSubmit.ToString(), saveOption);
					if (OperationEnum == FormOperationEnum.BatchSubmit)
					{
						using (IEnumerator<OperateResult> enumerator = submitResult.OperateResult.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								OperateResult submitOperateResult = enumerator.Current;
								operateResults.Add(submitOperateResult);
							}
						}
						foreach (ValidationErrorInfo submitError in submitResult.ValidationErrors)
						{
							validationInfos.Add(submitError);
						}
					}
				}
				// The status step runs only for SetBillStatus, and only after the submit returned
				// at least one result.
				if (OperationEnum == FormOperationEnum.SetBillStatus && submitResult != null && submitResult.OperateResult.Count > 0)
				{
					// The two values passed with SetBillStatus here are "1" and an empty string;
					// every key in pkValuePairs is paired with an empty value.
					statusValues.Add("1");
					statusValues.Add("");
					statusResult = setStatusService.SetBillStatus(ctx, formMetadata.BusinessInfo, pkValuePairs, statusValues, FormOperationEnum.SetBillStatus.ToString(), null);
					using (IEnumerator<OperateResult> enumerator = statusResult.OperateResult.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OperateResult statusOperateResult = enumerator.Current;
							operateResults.Add(statusOperateResult);
						}
					}
					foreach (ValidationErrorInfo statusError in statusResult.ValidationErrors)
					{
						validationInfos.Add(statusError);
					}
				}
			}
			catch
			{
				throw;
			}
			// The dictionary is filled before the draft check, but a failed draft throws below, so
			// the caller never receives it.
			dicOpResult.Add("OperateResult", operateResults);
			dicOpResult.Add("ValidationInfo", validationInfos);
			// A failed draft never reached the save step, so only draft messages apply here. Each
			// goes on its own line: results "E1" and "E2" give "E1\nE2\n" as the exception
			// message.
			if (draftResult != null && !draftResult.IsSuccess)
			{
				StringBuilder draftMessages = new StringBuilder();
				for (int k = 0; k < draftResult.OperateResult.Count; k++)
				{
					draftMessages.AppendLine(draftResult.OperateResult[k].Message);
				}
				throw new KDException("", draftMessages.ToString());
			}
			ServiceFactory.CloseService(saveService);
			return dicOpResult;
		}

		/// <summary>
		/// 自动下推
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="objsDic"></param>
		/// <param name="sourceBillDic"></param>
		/// <param name="targetBillDic"></param>
		/// <param name="pushMessageDic"></param>
		/// <param name="flowKey">转化规则中的单据流设置</param>
		/// <param name="OperationEnum">转换后保存还是提交表单</param>
		/// <param name="targetBillTypeDic">转化规则中单据类型设置</param>
		/// <returns></returns>
		/// <exception cref="T:System.Exception"></exception>
		public static Dictionary<string, object> AutoPush(Context ctx, Dictionary<int, DynamicObjectCollection> objsDic, Dictionary<int, string> sourceBillDic, Dictionary<int, string> targetBillDic, Dictionary<int, string> pushMessageDic, string flowKey = "DEFAULT", FormOperationEnum OperationEnum = FormOperationEnum.Save, Dictionary<int, string> targetBillTypeDic = null)
		{
			operateResults = new OperateResultCollection();
			validationInfos = new List<ValidationErrorInfo>();
			dicOpResult = new Dictionary<string, object>();
			// An empty dictionary returns null, after the thread-static fields were already reset.
			if (objsDic.Count<KeyValuePair<int, DynamicObjectCollection>>() < 1)
			{
				return null;
			}
			int pairIndex = 0;
			// The keys must run from 0 to Count-1, since pairIndex is looked up in objsDic,
			// sourceBillDic, targetBillDic and pushMessageDic alike. Keys {0,1,2} give three
			// passes; keys {1,2} fail at objsDic[0] with KeyNotFoundException.
			while (pairIndex < objsDic.Count<KeyValuePair<int, DynamicObjectCollection>>())
			{
				DynamicObjectCollection objs = objsDic[pairIndex];
				string sourceBill = sourceBillDic[pairIndex];
				string targetBill = targetBillDic[pairIndex];
				string targetBillTypeId = "";
				// The bill type is optional per index; a missing key or an empty value leaves the
				// rule's own setting.
				if (targetBillTypeDic != null && targetBillTypeDic.ContainsKey(pairIndex))
				{
					targetBillTypeId = targetBillTypeDic[pairIndex];
				}
				string pushMessage = pushMessageDic[pairIndex];
				string billNos = "";
				// An empty collection at any index returns null straight away, so results gathered
				// for earlier indices are not returned even though those bills were already
				// drafted.
				if (objs.Count<DynamicObject>() < 1)
				{
					return null;
				}
				IMetaDataService service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
				List<ConvertRuleElement> convertRules = service.GetConvertRules(ctx, sourceBill, targetBill);
				ConvertRuleElement convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.IsDefault);
				// flowKey is shared by every pair, so each source and target combination must have
				// a rule with that key unless the default is used.
				if (flowKey != "DEFAULT")
				{
					convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.Key == flowKey);
				}
				ServiceFactory.CloseService(service);
				if (convertRuleElement == null)
				{
					throw new Exception("未找到默认单据转换规则，请检查单据转换设置！");
				}
				ListSelectedRow[] selectedRows = new ListSelectedRow[objs.Count<DynamicObject>()];
				for (int i = 0; i < objs.Count<DynamicObject>(); i++)
				{
					DynamicObject sourceRow = objs[i];
					ListSelectedRow listSelectedRow = new ListSelectedRow(sourceRow["FID"].ToString(), "", 0, sourceBill);
					listSelectedRow.BillNo = sourceRow["FBILLNO"].ToString();
					selectedRows[i] = listSelectedRow;
				}
				IConvertService convertService = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
				PushArgs pushArgs = new PushArgs(convertRuleElement, selectedRows);
				if (!string.IsNullOrEmpty(targetBillTypeId))
				{
					pushArgs.TargetBillTypeId = targetBillTypeId;
				}
				// The push runs with a null option, so the ValidatePermission variable set in the
				// single-list overload is not passed here.
				ConvertOperationResult convertOperationResult = convertService.Push(ctx, pushArgs, null, true);
				DynamicObject[] targetDyDos = (from p in convertOperationResult.TargetDataEntities
				select p.DataEntity).ToArray<DynamicObject>();
				ServiceFactory.CloseService(convertService);
				Kingdee.BOS.Core.Metadata.FormMetadata formMetadata = (Kingdee.BOS.Core.Metadata.FormMetadata)service.Load(ctx, targetBill, true);
				List<BillNoInfo> billNo = CDConvertCommon.GetBillNo(ctx, formMetadata.BusinessInfo, targetDyDos);
				for (int j = 0; j < targetDyDos.Length; j++)
				{
					targetDyDos[j]["BillNo"] = billNo[j].BillNo;
					billNos = billNos + billNo[j].BillNo + ",";
				}
				// A fresh option is built for each pair and shared by that pair's draft, save and
				// submit.
				OperateOption operateOption = OperateOption.Create();
				OperateOptionUtils.SetIgnoreWarning(operateOption, false);
				ISetStatusService setStatusService = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
				List<KeyValuePair<object, object>> pkValuePairs = new List<KeyValuePair<object, object>>();
				List<object> statusValues = new List<object>();
				ISaveService saveService = new SaveService();
				IOperationResult draftResult = null;
				IOperationResult saveResult = null;
				IOperationResult submitResult = null;
				IOperationResult statusResult = null;
				try
				{
					draftResult = new DraftService().Draft(ctx, formMetadata.BusinessInfo, targetDyDos, operateOption, FormOperationEnum.Save.ToString());
					object[] draftPkValues = new object[draftResult.OperateResult.Count];
					int pkIndex = 0;
					// Each pair adds its own success message, so the combined results hold one
					// "Appdenix" entry per pair.
					AddMsgResult(ResManager.LoadKDString("自动下推成功", "016059000000900", SubSystemType.BOS, new object[0]), pushMessage + ResManager.LoadKDString("成功！单据编号：", "016059000000901", SubSystemType.BOS, new object[0]) + billNos, true, "Appdenix");
					using (IEnumerator<OperateResult> enumerator = draftResult.OperateResult.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OperateResult item = enumerator.Current;
							operateResults.Add(item);
							draftPkValues[pkIndex] = item.PKValue;
							pkValuePairs.Add(new KeyValuePair<object, object>(item.PKValue, ""));
							pkIndex++;
						}
					}
					if (draftResult.OperateResult.Count != 0 && (OperationEnum == FormOperationEnum.BatchSave || OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus))
					{
						if (draftResult != null && draftResult.IsSuccess)
						{
							saveResult = new SaveService().Save(ctx, formMetadata.BusinessInfo, targetDyDos, operateOption, FormOperationEnum.BatchSave.ToString());
							if (OperationEnum == FormOperationEnum.BatchSave)
							{
								using (IEnumerator<OperateResult> enumerator = saveResult.OperateResult.GetEnumerator())
								{
									while (enumerator.MoveNext())
									{
										OperateResult saveOperateResult = enumerator.Current;
										operateResults.Add(saveOperateResult);
									}
								}
								foreach (ValidationErrorInfo saveError in saveResult.ValidationErrors)
								{
									validationInfos.Add(saveError);
								}
							}
						}
					}
					if ((OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus) && saveResult != null && saveResult.OperateResult.Count > 0)
					{
						submitResult = new SubmitService().Submit(ctx, formMetadata.BusinessInfo, draftPkValues, FormOperationEnum.BatchSubmit.ToString(), operateOption);
						if (OperationEnum == FormOperationEnum.BatchSubmit)
						{
							using (IEnumerator<OperateResult> enumerator = submitResult.OperateResult.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									OperateResult submitOperateResult = enumerator.Current;
									operateResults.Add(submitOperateResult);
								}
							}
							foreach (ValidationErrorInfo submitError in submitResult.ValidationErrors)
							{
								validationInfos.Add(submitError);
							}
						}
					}
					if (OperationEnum == FormOperationEnum.SetBillStatus && submitResult != null && submitResult.OperateResult.Count > 0)
					{
						statusValues.Add("1");
						statusValues.Add("");
						statusResult = setStatusService.SetBillStatus(ctx, formMetadata.BusinessInfo, pkValuePairs, statusValues, FormOperationEnum.SetBillStatus.ToString(), null);
						using (IEnumerator<OperateResult> enumerator = statusResult.OperateResult.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								OperateResult statusOperateResult = enumerator.Current;
								operateResults.Add(statusOperateResult);
							}
						}
						foreach (ValidationErrorInfo statusError in statusResult.ValidationErrors)
						{
							validationInfos.Add(statusError);
						}
					}
				}
				catch
				{
					throw;
				}
				// A failed draft for one pair throws and skips every later pair; pairs already
				// handled stay drafted or saved.
				if (draftResult != null && !draftResult.IsSuccess)
				{
					StringBuilder draftMessages = new StringBuilder();
					for (int k = 0; k < draftResult.OperateResult.Count; k++)
					{
						draftMessages.AppendLine(draftResult.OperateResult[k].Message);
					}
					throw new KDException("", draftMessages.ToString());
				}
				ServiceFactory.CloseService(saveService);
				pairIndex++;
			}
			// Results from all pairs end up in one collection and one error list, in processing
			// order.
			dicOpResult.Add("OperateResult", operateResults);
			dicOpResult.Add("ValidationInfo", validationInfos);
			return dicOpResult;
		}

		/// <summary>
		/// Wraps BusinessDataService.GetBillNo with fixed custom parameters CodeTime 0 and
		/// UpdateMaxNum 1 and an empty last argument. Both AutoPush overloads read the returned
		/// list by the same position as the objects passed in.
		/// </summary>
		public static List<BillNoInfo> GetBillNo(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo businessInfo, DynamicObject[] DataObject)
		{
			Dictionary<string, object> customParams = new Dictionary<string, object>
			{
				{
					"CodeTime",
					0
				},
				{
					"UpdateMaxNum",
					1
				}
			};
			BusinessDataService businessDataService = new BusinessDataService();
			return businessDataService.GetBillNo(ctx, businessInfo, DataObject, customParams, "");
		}

		/// <summary>
		/// Appends a made-up OperateResult to the current thread's operateResults; both callers
		/// pass "Appdenix" as the key, which matches the default.
		/// </summary>
		private static void AddMsgResult(string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
		{
			OperateResult item = new OperateResult
			{
				Message = message,
				Name = name,
				SuccessStatus = SuccessStauts,
				PKValue = pkValue
			};
			operateResults.Add(item);
		}
    }
}
