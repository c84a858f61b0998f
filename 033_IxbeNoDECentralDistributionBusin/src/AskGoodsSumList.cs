/*
 * Handles audit, unaudit, merge and split for the apply-goods-sum bill list. On audit it queries
 * the selected bills for entries whose material is both purchasable and producible, and for
 * entries whose direct and unification flags are equal. For distribution orgs whose system
 * parameters turn on auto-creation of purchase or production documents, it cancels the audit and
 * opens modal choice forms. It writes the chosen values into the entries, saves them, and clicks
 * the approve toolbar item again. The haveSelected field lets that second audit skip the checks.
 * Unaudit resets the two entry fields, and merge and split check their conditions before calling a
 * conversion service.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
	/// <summary>
	/// List plug-in; the audit-time forms and the re-triggered approve depend on the shared
	/// haveSelected flag.
	/// </summary>
	public class AskGoodsSumList : AbstractListPlugIn
	{
		#region 基础属性
		/// <summary>
		///状态
		/// </summary>
		private struct Status
		{
			/// <summary>
			/// 暂存
			/// </summary>
			public const string ZanCun = "Z";
			/// <summary>
			/// 创建
			/// </summary>
			public const string Create = "A";
			/// <summary>
			/// 审核中
			/// </summary>
			public const string Audit = "B";
			/// <summary>
			/// 已审核
			/// </summary>
			public const string Audited = "C";
			/// <summary>
			/// 重新审核中
			/// </summary>
			public const string ReAudit = "D";
		}
		/// <summary>
		/// 作废状态
		/// </summary>
		private struct CancelStatus
		{
			/// <summary>
			/// 正常
			/// </summary>
			public const string NoInvalid = "A";
			/// <summary>
			/// 作废
			/// </summary>
			public const string Invalid = "B";
		}
		/// <summary>
		/// Set true by DoSelectPushWay just before it clicks tbApprove, so the audit that click
		/// starts bypasses the checks below; reset by that audit and by unaudit.
		/// </summary>
		private bool haveSelected = false;
		#endregion
		#region 重载事件
		#region 操作之前校验
		/// <summary>
		/// 操作之前校验
		/// </summary>
		/// <param name="e"></param>
		public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
		{
			base.BeforeDoOperation(e);
			// The code is upper-cased, so "audit" and "Audit" take the same branch.
			switch (e.Operation.FormOperation.Operation.ToUpper())
			{
				case "AUDIT":
					//修改之前已经生成了单号后续再审核会存在重复单号的情况暂时跳过校验逻辑
					if (haveSelected)
                    {
						// Clearing before returning makes the bypass one-shot: a later manual
						// audit runs the full checks again.
						haveSelected = false;
						return;
                    }
					ListSelectedRowCollection selectedRows = ListView.SelectedRowsInfo;
					// With nothing selected the audit is cancelled outright and no query runs.
					if (selectedRows.Count == 0)
					{
						e.Cancel = true;
						return;
					}

					string[] selPriIds = selectedRows.GetPrimaryKeyValues();
					// Each key goes through Int64 conversion before joining, so only numeric text
					// enters the IN clause; keys "101" and "102" give "101,102", and a non-numeric
					// key throws here.
					string fidStr = string.Join(",", selPriIds.Select(id => Convert.ToInt64(id)).ToList());
					// Distinct (bill, distribution org) pairs for bills with at least one entry
					// whose material is flagged both purchase and produce.
					string fidSQL = string.Format(@"select distinct TSA.fid,TSA.FDistributionOrgId 
                    FROM T_SCMH_ApplyGoolsSum TSA 
                    INNER JOIN T_SCMH_APPLYGOOLSSUMENTRY TSAE ON TSAE.FID = TSA.FID
                    INNER JOIN T_BD_MATERIALBASE TBMB ON TBMB.FMATERIALID = TSAE.FMATERIALID
                    WHERE TBMB.FISPURCHASE = 1 AND TBMB.FISPRODUCE = 1 AND TSA.FID in ({0}) ", fidStr);
					DynamicObjectCollection fidDyCol = DBUtils.ExecuteDynamicObject(this.Context, fidSQL);
					

					// Distinct (bill, distribution org) pairs for bills with at least one entry
					// whose direct and unification flags hold the same value.
					string uniDirFidSQL = string.Format(@"select distinct TSA.fid,TSA.FDistributionOrgId 
                    FROM T_SCMH_ApplyGoolsSum TSA 
                    INNER JOIN T_SCMH_APPLYGOOLSSUMENTRY TSAE ON TSAE.FID = TSA.FID
                    WHERE TSAE.FISDIRECTCD = TSAE.FISUNIFICATIONCD AND TSA.FID in ({0}) ", fidStr);
					DynamicObjectCollection equalfidDyCol = DBUtils.ExecuteDynamicObject(this.Context, uniDirFidSQL);

					#region 校验物料属性统一运营和单独运营的数据
					// When either set has rows, the audit is cancelled if a choice form was
					// opened; the approve is then re-issued from the form callback. If both sets
					// are empty, the audit goes ahead unchanged.
					if (fidDyCol.Count > 0 || equalfidDyCol.Count > 0)
					{
						e.Cancel = CaculateMaterialPropertyEqualData(fidDyCol, equalfidDyCol);
						return;
					}
					#endregion
					break;
				case "UNAUDIT":
					//审批还原后生成标识恢复为初始值
					ListSelectedRowCollection backPriIds = ListView.SelectedRowsInfo;
					if (backPriIds.Count == 0)
					{
						e.Cancel = true;
						return;
					}
					string[] backIds = backPriIds.GetPrimaryKeyValues();
					haveSelected = false;
					// Runs before the unaudit and puts FAutoPushWay and FOutStockType back to '0'
					// on the selected bills' entries, so the next audit asks for the choices
					// again.
					string backStr = string.Format("Update T_SCMH_APPLYGOOLSSUMENTRY SET FAutoPushWay ='0',FOutStockType = '0' WHERE fid IN ({0}) AND (FAutoPushWay <> '0' Or FOutStockType <> '0')", string.Join(",", backIds.Select(id => Convert.ToInt64(id)).ToList()));
					DBUtils.Execute(Context, backStr);

					break;
				default:
					break;
			}


		}
		#endregion
		#region 操作之后增加合并单据与拆单逻辑
		/// <summary>
		/// 操作之后增加合并单据与拆单逻辑
		/// </summary>
		/// <param name="e"></param>
		public override void AfterDoOperation(AfterDoOperationEventArgs e)
		{
			// Unlike BeforeDoOperation, the operation code is not upper-cased here, so these cases
			// match only the exact spelling.
			switch (e.Operation.Operation)
			{
				//合并单据
				case "MergeBill":
					if (SatisfyBillMergeConditions())
					{
						MergeBill();
						return;
					};
					// The failed condition has already shown its own error, so the result is
					// marked failed and the standard message is suppressed.
					e.ExecuteResult = false;
					e.OperationResult.IsShowMessage = false;
					break;
				//拆分单据
				case "SplitBill":
					SplitBill();
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// 校验物料属性，需要选择自产自用方式时弹出选择框
		/// </summary>
		/// <param name="haveTwoWayDyCol"></param>
		/// <param name="uniDirEqualFidDyCol"></param>
		private bool CaculateMaterialPropertyEqualData(DynamicObjectCollection haveTwoWayDyCol, DynamicObjectCollection uniDirEqualFidDyCol)
		{
			// Returns true only when a choice form was opened. The org list is the union of orgs
			// from both query results, with each org listed once.
			bool result = false;
			//生成按照组织的校验数据
			List<long> needAutoPushOrgId = new List<long>();
			List<long> needAutoPushPurOrgId = new List<long>();
			List<long> fidOrgIdList = haveTwoWayDyCol.Select(s => Convert.ToInt64(s["FDistributionOrgId"])).Distinct().ToList();
			foreach (var item in uniDirEqualFidDyCol)
			{
				long NeedCheckOrgId = item.GetDynamicValue<long>("FDistributionOrgId", 0);
				if (!fidOrgIdList.Contains(NeedCheckOrgId))
					fidOrgIdList.Add(NeedCheckOrgId);
			}
			//获取参数判断哪些组织的数据需要校验
			ICommonService commonService = ServiceFactory.GetLocalService<ICommonService>();
			// Reads four system parameters per org. Either purchase flag puts the org in both
			// lists; production flags alone put it only in needAutoPushOrgId. An org with only
			// FAutoCreateProdPlan "true" can trigger the dual-property form but never the
			// unification form.
			foreach (var item in fidOrgIdList)
			{

				//自动创建采购申请
				string FAutoCreatePurApply = commonService.GetSystemProfile(this.Context, item, "DE_SCMS_SystemParameter", "FAutoCreatePurApply", false).ToString();
				//自动创建采购订单
				string FAutoCreatePurOrder = commonService.GetSystemProfile(this.Context, item, "DE_SCMS_SystemParameter", "FAutoCreatePurOrder", false).ToString();
				//自动创建生产
				string FAutoCreateProdPlan = commonService.GetSystemProfile(this.Context, item, "DE_SCMS_SystemParameter", "FAutoCreateProdPlan", false).ToString();
				string FAutoCreateProdOrder = commonService.GetSystemProfile(this.Context, item, "DE_SCMS_SystemParameter", "FAutoCreateProdOrder", false).ToString();

				//如果自动创建生产和自动创建采购的参数含有打开的则需要进行校验,需要单独进行数据校验的
				if (FAutoCreatePurApply.EqualsIgnoreCase("true") || FAutoCreatePurOrder.EqualsIgnoreCase("true"))
				{
					needAutoPushOrgId.Add(item);
					needAutoPushPurOrgId.Add(item);
				}
                else if (FAutoCreateProdPlan.EqualsIgnoreCase("true") || FAutoCreateProdOrder.EqualsIgnoreCase("true"))
				{
					needAutoPushOrgId.Add(item);
				}
			}
            //自动创建生产或者自动创建采购的参数打开那么两类需要使用的物料都需要进行判断，必须先判断自产和外购的
            if (needAutoPushOrgId.Count > 0 && haveTwoWayDyCol.Count>0)
            {
				//找到对应的数据
				List<string> fidStrList = haveTwoWayDyCol.Where(p => needAutoPushOrgId.Contains(p.GetDynamicValue<long>("FDistributionOrgId", 0))).Select(s =>Convert.ToString(s["fid"])).ToList();
				// The dual-property form comes first. It is handed the unification rows and
				// purchase orgs so its callback can chain to the second form, which is why the
				// check below runs only while result is still false.
				if (fidStrList.Count > 0)
                {
					ShowSelectForm(fidStrList, uniDirEqualFidDyCol, needAutoPushPurOrgId);
					result = true;
				}
            }
            // Reached when no dual-property form was needed; only bills of orgs with a purchase
            // auto-create flag get the unification form.
            if (!result && needAutoPushPurOrgId.Count > 0 && uniDirEqualFidDyCol.Count > 0)
            {
				List<string> fidStrList = uniDirEqualFidDyCol.Where(p => needAutoPushPurOrgId.Contains(p.GetDynamicValue<long>("FDistributionOrgId", 0))).Select(s => Convert.ToString(s["fid"])).ToList();
				if (fidStrList.Count > 0)
				{
					ShowUniDirSelectForm(fidStrList);
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// 弹出自产自用方式选择
		/// </summary>
		/// <param name="haveTwoWayFidList"></param>
		private void ShowSelectForm(List<string> haveTwoWayFidList, DynamicObjectCollection uniDirEqualFidDyCol, List<long> needAutoPushPurOrgId)
		{
			// Modal form; the callback runs after it closes. A null ReturnData means it was closed
			// without a choice: nothing is saved and the audit stays cancelled.
			var cpfrom = new DynamicFormShowParameter();

			cpfrom.FormId = "JALMEREN_MaterialPropertySelect";
			cpfrom.OpenStyle.ShowType = ShowType.Modal;

			cpfrom.SyncCallBackAction = true;// 关闭弹框后是否同步执行回调方法，默认为true（往往对关闭弹框的情况下进行刷新时需要用到false，其他情况关系不大）
			this.View.ShowForm(cpfrom, delegate (FormResult result)
			{
				if (result.ReturnData != null)
				{
					// A returned "1" maps to 1, and any other value maps to 2.
					int selWay = (result.ReturnData.ToString() == "1") ? 1 : 2;
					FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(this.Context, "DE_SCMH_ApplyGoodsSum");
					// Reloads the full bills by id so entry values can be edited and saved through
					// the business-data service.
					DynamicObject[] dataAy = BusinessDataServiceHelper.Load(this.Context, haveTwoWayFidList.ToArray(), meta.BusinessInfo.GetDynamicObjectType());
					foreach (var dataItem in dataAy)
					{
						var entity = dataItem["FEntity"] as DynamicObjectCollection;
						foreach (var entityData in entity)
						{
							DynamicObject material = entityData["MaterialId"] as DynamicObject;
							// Reads the first MaterialBase row of the entry's material to get its
							// produce and purchase flags.
							DynamicObject material_Base = (material["MaterialBase"] as DynamicObjectCollection)[0];
							// Only entries whose material is both producible and purchasable get
							// the chosen AutoPushWay; other entries keep their value.
							if (Convert.ToBoolean(material_Base["IsProduce"]) && Convert.ToBoolean(material_Base["IsPurchase"]))
							{
								entityData["AutoPushWay"] = selWay;
							}
						}
					}
					//外购的字典项选定后需要判断是否进行统一自产自用的选择
					if (needAutoPushPurOrgId.Count > 0 && uniDirEqualFidDyCol.Count > 0)
					{
						List<string> fidStrList = uniDirEqualFidDyCol.Where(p => needAutoPushPurOrgId.Contains(p.GetDynamicValue<long>("FDistributionOrgId", 0))).Select(s => Convert.ToString(s["fid"])).ToList();
						if (fidStrList.Count > 0)
						{
							// Saved here because the second form's callback reloads the bills from
							// the database; without this save the AutoPushWay values just set
							// would be lost.
							BusinessDataServiceHelper.Save(this.Context, dataAy);
							ShowUniDirSelectForm(fidStrList);
							return;
						}
					}
					// No unification choice needed, so the bills are saved and approved straight
					// away.
					DoSelectPushWay(dataAy);
				}
			});
		}

		/// <summary>
		/// 弹出统一自产自用方式选择
		/// </summary>
		/// <param name="haveTwoWayFidList"></param>
		private void ShowUniDirSelectForm(List<string> haveTwoWayFidList)
		{
			var cpfrom = new DynamicFormShowParameter();

			cpfrom.FormId = "JALMEREN_MaterialPropertyChoose";
			cpfrom.OpenStyle.ShowType = ShowType.Modal;

			cpfrom.SyncCallBackAction = true;// 关闭弹框后是否同步执行回调方法，默认为true（往往对关闭弹框的情况下进行刷新时需要用到false，其他情况关系不大）
			this.View.ShowForm(cpfrom, (result) => {
				if (result.ReturnData != null)
				{
					int selWay = (result.ReturnData.ToString() == "1") ? 1 : 2;
					FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(this.Context, "DE_SCMH_ApplyGoodsSum");
					DynamicObject[] dataAy = BusinessDataServiceHelper.Load(this.Context, haveTwoWayFidList.ToArray(), meta.BusinessInfo.GetDynamicObjectType());
					foreach (var dataItem in dataAy)
					{
						var entity = dataItem["FEntity"] as DynamicObjectCollection;
						foreach (var entityData in entity)
						{
							// Compares the string forms of the two flags, matching the equality
							// used in the audit-time query.
							if (entityData["IsUnificationCD"].ToString() == entityData["IsDirectCD"].ToString())
							{
								entityData["OutStockType"] = selWay;
							}
						}
					}

					DoSelectPushWay(dataAy);
				}
				return;
			});

		}

		/// <summary>
		/// 选定后确认直接审核单据操作
		/// </summary>
		/// <param name="dataArray"></param>
		private void DoSelectPushWay(DynamicObject[] dataArray)
		{
			// Must be set before the toolbar click, because the click re-enters BeforeDoOperation
			// with AUDIT in the same call chain.
			haveSelected = true;
			BusinessDataServiceHelper.Save(this.Context, dataArray);
			((IDynamicFormView)this.ListView).GetMenu("ToolBar").ItemClick("tbApprove");
		}
		#endregion

		#endregion

		/// <summary>
		/// 合并单据之前判断需满足的条件
		/// </summary>
		private bool SatisfyBillMergeConditions()
		{
			// Checks run in order and stop at the first failure, each showing its own error.
			ListSelectedRowCollection selRows = this.ListView.SelectedRowsInfo;
			//选中的单据行数要求大于1
			if (selRows.GetPrimaryKeyValues().Length < 2)
			{
				this.View.ShowErrMessage("", ResManager.LoadKDString("请选择2张以上的申请汇总记录进行合并！",
										   "016061000000947", SubSystemType.SCM));
				return false;
			}
			// 得到选中的数据包
			QueryBuilderParemeter para = new QueryBuilderParemeter()
			{
				FormId = "DE_SCMH_ApplyGoodsSum",
				SelectItems = SelectorItemInfo.CreateItems("FDocumentStatus,FCancelStatus,FBillTypeID"),
				FilterClauseWihtKey = string.Format("FID in ({0})", String.Join(",", selRows.GetPrimaryKeyValues().Select(id => Convert.ToInt64(id))))
			};
			// Reads document status, cancel status and bill type for every selected bill.
			DynamicObjectCollection docDataCol = Kingdee.BOS.ServiceHelper.QueryServiceHelper.GetDynamicObjectCollection(this.Context, para);

			//不满足已创建、且未作废的单据不可合并；
			int NotSatisfyDocN = 0;
			// Counts bills that are not in Create status ("A") or that are voided; the comparisons
			// are ordinal and case-insensitive.
			NotSatisfyDocN = docDataCol.Where(p => !DECommon.StringEqualsOrdinalIgnoreCase(p["FDocumentStatus"], Status.Create)
									|| !DECommon.StringEqualsOrdinalIgnoreCase(p["FCancelStatus"], CancelStatus.NoInvalid)).Count();
			if (NotSatisfyDocN > 0)
			{

				this.View.ShowErrMessage("", ResManager.LoadKDString("创建、且未作废的申请汇总才允许合并，请重新选择！",
										   "016061000000948", SubSystemType.SCM));
				return false;
			}
			//单据类型不同不可合并；
			NotSatisfyDocN = 0;
			// Counts the distinct bill types; a count above one means mixed types, which blocks
			// the merge.
			NotSatisfyDocN = docDataCol.Select(p => p["FBillTypeID"]).Distinct().Count();

			if (NotSatisfyDocN > 1)
			{
				this.View.ShowErrMessage("", ResManager.LoadKDString("单据类型相同的申请汇总才能进行合并，请重新选择！",
										 "016061000000949", SubSystemType.SCM));
				return false;
			}

			//判断申请汇总存在需求跟踪
			if (DistributionSumServiceHelper.BillIsAssociated(this.Context, "t_PUR_POOrderEntry_lk", selRows.GetPrimaryKeyValues()))
			{
				// Reached when the service finds the selected bills linked through
				// t_PUR_POOrderEntry_lk.
				this.View.ShowErrMessage("", ResManager.LoadKDString("门店要货申请汇总存在需求跟踪，不能进行合并!",
										   "016061000000950", SubSystemType.SCM));
				return false;
			}


			return true;

		}
		/// <summary>
		/// 进行合并单据操作
		/// </summary>
		private void MergeBill()
		{

			this.GetListSelectRowsData("DE_SCMS_ApplyGools");

			var transResults = ConvertServiceHelper.GetConvertRules(this.View.Context, "DE_SCMH_ApplyGoodsSum", "DE_SCMH_ApplyGoodsSum");
			// Looks up one same-form conversion rule by its fixed key; the merge cannot run
			// without it.
			var rules = transResults.FirstOrDefault(t => t.Key == "c1740009-8cb6-47df-a08e-adf6d0e0820f"); //转换内部规则标识Id
			// FirstOrDefault already returns null on an empty rule list, so the rules check alone
			// covers both cases.
			if (rules == null || transResults.Count == 0)
			{
				this.View.ShowMessage(ResManager.LoadKDString("请先启用单据转换流程！", "016061000000935", SubSystemType.SCM));
				return;
			}
			ListSelectedRowCollection allSelectRows = new ListSelectedRowCollection();
			foreach (ListSelectedRow selItem in this.ListView.SelectedRowsInfo)
			{
				// Each selected row is copied with an empty entry key, so the merge handles whole
				// bills; split passes its selected rows unchanged, with their entry keys.
				ListSelectedRow newSelItem = new ListSelectedRow(selItem.PrimaryKeyValue, string.Empty, selItem.RowKey, selItem.FormID);
				allSelectRows.Add(newSelItem);
			}
			// "M" selects merge mode. The new bill number is read from the first returned object,
			// so at least one target bill is expected.
			var returnData = MergeOrSplitBillServiceHelper.AskGoodsSumMergeOrSplitBill(this.Context, rules, this.ListView.BillBusinessInfo, allSelectRows, "M", "","");
			((IDynamicFormView)this.ListView).Refresh();
			//保存 申请汇总内部单据转换规则标识g转换成功后得到的目标单数据包
			this.View.ShowNotificationMessage(
			ResManager.LoadKDString("单据合并成功! 新单单据编码是", "016061000000936", SubSystemType.SCM) + returnData[0]["BillNo"].ToString(),
			"",
			MessageBoxType.Notice);
		}

		/// <summary>
		/// 拆分单据
		/// </summary>
		private void SplitBill()
		{
			ListSelectedRowCollection selRows = this.ListView.SelectedRowsInfo;
			// Split works on exactly one bill; zero or several selected bills are refused.
			if (selRows.GetPrimaryKeyValues().Length != 1)
			{
				this.View.ShowErrMessage("", ResManager.LoadKDString("不允许同时对多张申请汇总单进行拆分，请重新选择。",
										  "016061000000951", SubSystemType.SCM));
				return;
			}
			// If the key does not parse, billId stays 0 and the status lookup runs with that
			// value.
			long.TryParse(selRows[0].PrimaryKeyValue, out long billId);
			//判断状态
			string status = DistributionSumServiceHelper.GetBillStatus(this.Context, billId);
			// Only temporary-save, auditing and audited bills are refused, so bills in Create or
			// ReAudit ("D") status go on to be split.
			if (status.Equals(Status.ZanCun))
			{
				this.View.ShowMessage(ResManager.LoadKDString("暂存不允许拆分", "016061000000938", SubSystemType.SCM), MessageBoxType.Notice);
				return;
			}
			if (status.Equals(Status.Audit))
			{
				this.View.ShowMessage(ResManager.LoadKDString("审核中不允许拆分", "016061000000939", SubSystemType.SCM), MessageBoxType.Notice);
				return;
			}
			if (status.Equals(Status.Audited))
			{
				this.View.ShowMessage(ResManager.LoadKDString("已审核不允许拆分", "016061000000940", SubSystemType.SCM), MessageBoxType.Notice);
				return;
			}
			//判断
			int rowNum = DistributionSumServiceHelper.GetPURReqEntryEntryRowNum(this.Context, billId);
			// At least one row must stay on the source bill. With 5 rows, selecting 5 is refused
			// and selecting 4 is allowed.
			if (selRows.GetEntryPrimaryKeyValues().Length >= rowNum)
			{
				this.View.ShowErrMessage("", ResManager.LoadKDString("不允许对一张单据的所有记录行进行拆分。",
										   "016061000000941", SubSystemType.SCM));
				return;
			}
			//得到内部转换规则
			var transResults = ConvertServiceHelper.GetConvertRules(this.View.Context, "DE_SCMH_ApplyGoodsSum", "DE_SCMH_ApplyGoodsSum");
			//拆分-单据转换规则标识
			var rules = transResults.FirstOrDefault(t => t.Key == "f2210a8e-a8a2-45cc-bd5a-bf09033ca516"); //转换内部规则标识Id
			if (rules == null || transResults.Count == 0)
			{
				this.View.ShowMessage(ResManager.LoadKDString("请先启用单据转换流程！", "016061000000935", SubSystemType.SCM));
				return;
			}

			// The entry table name and the "FEntryID" key are passed with "S" so the service can
			// tell which selected entry rows move to the new bill.
			EntryEntity entity = this.ListView.BillBusinessInfo.GetEntryEntity("FEntity");
			//進行拆分
			var returnData = MergeOrSplitBillServiceHelper.AskGoodsSumMergeOrSplitBill(this.Context, rules, this.ListView.BillBusinessInfo, selRows, "S", entity.TableName, "FEntryID");
			((IDynamicFormView)this.ListView).Refresh();
			//保存 申请汇总内部单据转换规则标识g转换成功后得到的目标单数据包
			this.View.ShowNotificationMessage(
			ResManager.LoadKDString("单据拆分成功! 新单单据编码是", "016061000000942", SubSystemType.SCM) + returnData[0]["BillNo"].ToString(),
			"",
			MessageBoxType.Notice);
		}
	}
}
