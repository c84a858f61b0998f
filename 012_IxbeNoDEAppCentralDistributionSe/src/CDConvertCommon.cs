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
    public class CDConvertCommon
    {
        /// <summary>
        /// Held per thread: both AutoPush overloads create a new one on entry and return it inside the
        /// result dictionary, so a returned result is not touched by later calls.
        /// </summary>
        [ThreadStatic]
        private static OperateResultCollection operateResults = new OperateResultCollection();

        [ThreadStatic]
        private static List<ValidationErrorInfo> validationInfos = new List<ValidationErrorInfo>();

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
			string text = "";
			// An empty selection returns null instead of an empty result dictionary.
			if (objs.Count<DynamicObject>() < 1)
			{
				return null;
			}
			IMetaDataService service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
			List<ConvertRuleElement> convertRules = service.GetConvertRules(ctx, sourceBill, targetBill);
			ConvertRuleElement convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.IsDefault);
			// A non-default flowKey replaces the default rule, so a key that matches no rule ends
			// in the exception below even when a default rule exists.
			if (flowKey != "DEFAULT")
			{
				convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.Key == flowKey);
			}
			ServiceFactory.CloseService(service);
			if (convertRuleElement == null)
			{
				throw new Exception("未找到默认单据转换规则，请检查单据转换设置！");
			}
			ListSelectedRow[] array = new ListSelectedRow[objs.Count<DynamicObject>()];
			for (int i = 0; i < objs.Count<DynamicObject>(); i++)
			{
				DynamicObject dynamicObject = objs[i];
				// Every source row must carry non-null FID and FBILLNO values; a null in either
				// throws here.
				ListSelectedRow listSelectedRow = new ListSelectedRow(dynamicObject["FID"].ToString(), "", 0, sourceBill);
				listSelectedRow.BillNo = dynamicObject["FBILLNO"].ToString();
				array[i] = listSelectedRow;
			}
			IConvertService service2 = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
			OperateOption operateOption = OperateOption.Create();
			// Permission checking is requested for this push; the batch overload pushes with no
			// option.
			operateOption.SetVariableValue("ValidatePermission", true);
			PushArgs pushArgs = new PushArgs(convertRuleElement, array);
			if (!string.IsNullOrEmpty(targetBillTypeId))
			{
				pushArgs.TargetBillTypeId = targetBillTypeId;
			}
			ConvertOperationResult convertOperationResult = service2.Push(ctx, pushArgs, operateOption, true);
			DynamicObject[] array2 = (from p in convertOperationResult.TargetDataEntities
			select p.DataEntity).ToArray<DynamicObject>();

			ServiceFactory.CloseService(service2);
			// The metadata service was already passed to CloseService above and is still used here
			// to load the target form.
			Kingdee.BOS.Core.Metadata.FormMetadata formMetadata = (Kingdee.BOS.Core.Metadata.FormMetadata)service.Load(ctx, targetBill, true);
			List<BillNoInfo> billNo = CDConvertCommon.GetBillNo(ctx, formMetadata.BusinessInfo, array2);
			for (int j = 0; j < array2.Length; j++)
			{
				// Assumes GetBillNo returns one entry per entity in the same order; fewer entries
				// would throw here.
				array2[j]["BillNo"] = billNo[j].BillNo;
				text = text + billNo[j].BillNo + ",";
			}
			OperateOption operateOption2 = OperateOption.Create();
			OperateOptionUtils.SetIgnoreWarning(operateOption2, false);
			ISetStatusService service3 = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
			List<KeyValuePair<object, object>> list = new List<KeyValuePair<object, object>>();
			List<object> list2 = new List<object>();
			ISaveService saveService = new SaveService();
			IOperationResult operationResult = null;
			IOperationResult operationResult2 = null;
			IOperationResult operationResult3 = null;
			IOperationResult operationResult4 = null;
			try
			{
				// The documents are first stored as drafts under the Save operation number; draft
				// primary keys feed the submit and status steps.
				operationResult = new DraftService().Draft(ctx, formMetadata.BusinessInfo, array2, operateOption2, FormOperationEnum.Save.ToString());
				object[] array3 = new object[operationResult.OperateResult.Count];
				int num = 0;
				// This success message is added as soon as the draft call returns, before its
				// outcome is checked, with the placeholder key "Appdenix" instead of a real
				// document key.
				AddMsgResult(ResManager.LoadKDString("自动下推成功", "016059000000900", SubSystemType.BOS, new object[0]), pushMessage + ResManager.LoadKDString("成功！单据编号：", "016059000000901", SubSystemType.BOS, new object[0]) + text, true, "Appdenix");
				using (IEnumerator<OperateResult> enumerator = operationResult.OperateResult.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OperateResult item = enumerator.Current;
						operateResults.Add(item);
						array3[num] = item.PKValue;
						list.Add(new KeyValuePair<object, object>(item.PKValue, ""));
						num++;
					}
				}
				// Save runs only for BatchSave, BatchSubmit or SetBillStatus, and only when the
				// draft succeeded; with Save or any other value the documents stay as drafts.
				if (operationResult.OperateResult.Count != 0 && (OperationEnum == FormOperationEnum.BatchSave || OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus))
				{
					if (operationResult != null && operationResult.IsSuccess)
					{
						operationResult2 = new SaveService().Save(ctx, formMetadata.BusinessInfo, array2, operateOption2, FormOperationEnum.BatchSave.ToString());
						// Save results are reported only when BatchSave is the final stage; for
						// BatchSubmit and SetBillStatus only the last stage's results and
						// validation errors reach the caller.
						if (OperationEnum == FormOperationEnum.BatchSave)
						{
							using (IEnumerator<OperateResult> enumerator = operationResult2.OperateResult.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									OperateResult item2 = enumerator.Current;
									operateResults.Add(item2);
								}
							}
							foreach (ValidationErrorInfo item3 in operationResult2.ValidationErrors)
							{
								validationInfos.Add(item3);
							}
						}
					}
				}
				// Each later stage requires the stage before it to have produced results, so a
				// save with no results also stops submit and approval.
				if ((OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus) && operationResult2 != null && operationResult2.OperateResult.Count > 0)
				{
					// Submit is keyed by the primary keys the draft returned, not by the entities,
					// and runs only when the save returned at least one result.
					operationResult3 = new SubmitService().Submit(ctx, formMetadata.BusinessInfo, array3, FormOperationEnum.BatchSubmit.ToString(), operateOption2);
					if (OperationEnum == FormOperationEnum.BatchSubmit)
					{
						using (IEnumerator<OperateResult> enumerator = operationResult3.OperateResult.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								OperateResult item4 = enumerator.Current;
								operateResults.Add(item4);
							}
						}
						foreach (ValidationErrorInfo item5 in operationResult3.ValidationErrors)
						{
							validationInfos.Add(item5);
						}
					}
				}
				if (OperationEnum == FormOperationEnum.SetBillStatus && operationResult3 != null && operationResult3.OperateResult.Count > 0)
				{
					// The two values passed with SetBillStatus here are "1" and an empty string;
					// every key in list is paired with an empty value.
					list2.Add("1");
					list2.Add("");
					operationResult4 = service3.SetBillStatus(ctx, formMetadata.BusinessInfo, list, list2, FormOperationEnum.SetBillStatus.ToString(), null);
					using (IEnumerator<OperateResult> enumerator = operationResult4.OperateResult.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OperateResult item6 = enumerator.Current;
							operateResults.Add(item6);
						}
					}
					foreach (ValidationErrorInfo item7 in operationResult4.ValidationErrors)
					{
						validationInfos.Add(item7);
					}
				}
			}
			catch
			{
				throw;
			}
			dicOpResult.Add("OperateResult", operateResults);
			dicOpResult.Add("ValidationInfo", validationInfos);
			// A failed draft is rethrown after the catch with the joined draft messages, so
			// callers get a KDException rather than a partial result; failures in save, submit or
			// status change are not rethrown and only show up in the collected results.
			if (operationResult != null && !operationResult.IsSuccess)
			{
				StringBuilder stringBuilder = new StringBuilder();
				for (int k = 0; k < operationResult.OperateResult.Count; k++)
				{
					stringBuilder.AppendLine(operationResult.OperateResult[k].Message);
				}
				throw new KDException("", stringBuilder.ToString());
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
			if (objsDic.Count<KeyValuePair<int, DynamicObjectCollection>>() < 1)
			{
				return null;
			}
			int num = 0;
			while (num < objsDic.Count<KeyValuePair<int, DynamicObjectCollection>>())
			{
				DynamicObjectCollection objs = objsDic[num];
				string text = sourceBillDic[num];
				string text2 = targetBillDic[num];
				string text3 = "";
				if (targetBillTypeDic != null && targetBillTypeDic.ContainsKey(num))
				{
					text3 = targetBillTypeDic[num];
				}
				string text4 = pushMessageDic[num];
				string text5 = "";
				// An empty collection for any key returns null for the whole call, discarding
				// results already collected for earlier keys.
				if (objs.Count<DynamicObject>() < 1)
				{
					return null;
				}
				IMetaDataService service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
				List<ConvertRuleElement> convertRules = service.GetConvertRules(ctx, text, text2);
				ConvertRuleElement convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.IsDefault);
				if (flowKey != "DEFAULT")
				{
					convertRuleElement = convertRules.FirstOrDefault((ConvertRuleElement t) => t.Key == flowKey);
				}
				ServiceFactory.CloseService(service);
				if (convertRuleElement == null)
				{
					throw new Exception("未找到默认单据转换规则，请检查单据转换设置！");
				}
				ListSelectedRow[] array = new ListSelectedRow[objs.Count<DynamicObject>()];
				for (int i = 0; i < objs.Count<DynamicObject>(); i++)
				{
					DynamicObject dynamicObject = objs[i];
					ListSelectedRow listSelectedRow = new ListSelectedRow(dynamicObject["FID"].ToString(), "", 0, text);
					listSelectedRow.BillNo = dynamicObject["FBILLNO"].ToString();
					array[i] = listSelectedRow;
				}
				IConvertService service2 = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
				PushArgs pushArgs = new PushArgs(convertRuleElement, array);
				if (!string.IsNullOrEmpty(text3))
				{
					pushArgs.TargetBillTypeId = text3;
				}
				// No operate option is passed here, unlike the single-pair overload.
				ConvertOperationResult convertOperationResult = service2.Push(ctx, pushArgs, null, true);
				DynamicObject[] targetDyDos = (from p in convertOperationResult.TargetDataEntities
				select p.DataEntity).ToArray<DynamicObject>();
				ServiceFactory.CloseService(service2);
				Kingdee.BOS.Core.Metadata.FormMetadata formMetadata = (Kingdee.BOS.Core.Metadata.FormMetadata)service.Load(ctx, text2, true);
				List<BillNoInfo> billNo = CDConvertCommon.GetBillNo(ctx, formMetadata.BusinessInfo, targetDyDos);
				for (int j = 0; j < targetDyDos.Length; j++)
				{
					targetDyDos[j]["BillNo"] = billNo[j].BillNo;
					text5 = text5 + billNo[j].BillNo + ",";
				}
				OperateOption operateOption = OperateOption.Create();
				OperateOptionUtils.SetIgnoreWarning(operateOption, false);
				ISetStatusService service3 = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
				List<KeyValuePair<object, object>> list = new List<KeyValuePair<object, object>>();
				List<object> list2 = new List<object>();
				ISaveService saveService = new SaveService();
				IOperationResult operationResult = null;
				IOperationResult operationResult2 = null;
				IOperationResult operationResult3 = null;
				IOperationResult operationResult4 = null;
				try
				{
					operationResult = new DraftService().Draft(ctx, formMetadata.BusinessInfo, targetDyDos, operateOption, FormOperationEnum.Save.ToString());
					object[] array2 = new object[operationResult.OperateResult.Count];
					int num2 = 0;
					AddMsgResult(ResManager.LoadKDString("自动下推成功", "016059000000900", SubSystemType.BOS, new object[0]), text4 + ResManager.LoadKDString("成功！单据编号：", "016059000000901", SubSystemType.BOS, new object[0]) + text5, true, "Appdenix");
					using (IEnumerator<OperateResult> enumerator = operationResult.OperateResult.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OperateResult item = enumerator.Current;
							operateResults.Add(item);
							array2[num2] = item.PKValue;
							list.Add(new KeyValuePair<object, object>(item.PKValue, ""));
							num2++;
						}
					}
					if (operationResult.OperateResult.Count != 0 && (OperationEnum == FormOperationEnum.BatchSave || OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus))
					{
						if (operationResult != null && operationResult.IsSuccess)
						{
							operationResult2 = new SaveService().Save(ctx, formMetadata.BusinessInfo, targetDyDos, operateOption, FormOperationEnum.BatchSave.ToString());
							if (OperationEnum == FormOperationEnum.BatchSave)
							{
								using (IEnumerator<OperateResult> enumerator = operationResult2.OperateResult.GetEnumerator())
								{
									while (enumerator.MoveNext())
									{
										OperateResult item2 = enumerator.Current;
										operateResults.Add(item2);
									}
								}
								foreach (ValidationErrorInfo item3 in operationResult2.ValidationErrors)
								{
									validationInfos.Add(item3);
								}
							}
						}
					}
					if ((OperationEnum == FormOperationEnum.BatchSubmit || OperationEnum == FormOperationEnum.SetBillStatus) && operationResult2 != null && operationResult2.OperateResult.Count > 0)
					{
						operationResult3 = new SubmitService().Submit(ctx, formMetadata.BusinessInfo, array2, FormOperationEnum.BatchSubmit.ToString(), operateOption);
						if (OperationEnum == FormOperationEnum.BatchSubmit)
						{
							using (IEnumerator<OperateResult> enumerator = operationResult3.OperateResult.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									OperateResult item4 = enumerator.Current;
									operateResults.Add(item4);
								}
							}
							foreach (ValidationErrorInfo item5 in operationResult3.ValidationErrors)
							{
								validationInfos.Add(item5);
							}
						}
					}
					if (OperationEnum == FormOperationEnum.SetBillStatus && operationResult3 != null && operationResult3.OperateResult.Count > 0)
					{
						list2.Add("1");
						list2.Add("");
						operationResult4 = service3.SetBillStatus(ctx, formMetadata.BusinessInfo, list, list2, FormOperationEnum.SetBillStatus.ToString(), null);
						using (IEnumerator<OperateResult> enumerator = operationResult4.OperateResult.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								OperateResult item6 = enumerator.Current;
								operateResults.Add(item6);
							}
						}
						foreach (ValidationErrorInfo item7 in operationResult4.ValidationErrors)
						{
							validationInfos.Add(item7);
						}
					}
				}
				catch
				{
					throw;
				}
				// A failed draft for one pair throws and abandons the later pairs; pairs already
				// processed stay drafted or saved.
				if (operationResult != null && !operationResult.IsSuccess)
				{
					StringBuilder stringBuilder = new StringBuilder();
					for (int k = 0; k < operationResult.OperateResult.Count; k++)
					{
						stringBuilder.AppendLine(operationResult.OperateResult[k].Message);
					}
					throw new KDException("", stringBuilder.ToString());
				}
				ServiceFactory.CloseService(saveService);
				num++;
			}
			// The results are added only after every pair has been processed, so they cover all
			// pairs together.
			dicOpResult.Add("OperateResult", operateResults);
			dicOpResult.Add("ValidationInfo", validationInfos);
			return dicOpResult;
		}

		/// <summary>
		/// Fetches one bill number for each data object.
		/// </summary>
		public static List<BillNoInfo> GetBillNo(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo businessInfo, DynamicObject[] DataObject)
		{
			// CodeTime 0 and UpdateMaxNum 1 are passed through as custom parameters of the
			// numbering service.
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
			List<BillNoInfo> billNo = businessDataService.GetBillNo(ctx, businessInfo, DataObject, customParams, "");
			return billNo;
		}

		/// <summary>
		/// Adds a message entry to the shared result list; pkValue defaults to the same placeholder
		/// that AutoPush uses.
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
