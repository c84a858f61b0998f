/*
 * Edits a CRM message template in a child form opened from a parent form. It builds the list of
 * insertable variables from the data source form chosen in the parent's FSmsObject field and shows
 * them in the FContent dynamic-text control. It also converts the content between its designer
 * form and its runtime form. OnInitialize loads the variables first and then sets edit or view
 * status from the parent's FRun. Saving stores the content in runtime form and then pushes the
 * record id, runtime content and data source table name into the parent. Lookups on the sender
 * field are limited to a fixed user id and the current user, and new records get a default sender.
 */
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core.Warn;
using Kingdee.BOS.Core.Warn.Message;
using Kingdee.BOS.Core.Warn.PlugIn.Args;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Thread = System.Threading.Thread;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
	public class CRMMessageSetEdit : CRMMessageSetEditBase
	{
		/// <summary>
		/// Key of the sender base-data field; GetSenderFilter only adds a filter for this key.
		/// </summary>
		private const string SenderKey = "FSender";

		private string ReceiverFormPageId;

		private string MailAddReceiverFormPageId;

		private string SenderRuleFormPageId;

		private string mobileMessageSetPageId;

		/// <summary>
		/// Table name of the data source's first entity, set in SetVeriableData and copied into the
		/// parent's FSmsObjectTbName in AfterSave.
		/// </summary>
		private string SmsObjectTbName;

		/// <summary>
		/// Picker rows for FContent, each holding entity name, field name, name, entity key,
		/// participant type, key and group name in that order.
		/// </summary>
		private JSONArray veriables;

		/// <summary>
		/// Full variable list that each DynamicTextPlugInHelper is built from; it is also stored as
		/// the "veriablelist" custom parameter.
		/// </summary>
		private List<WarnMessageVeriable> veriablelist;

		private DynamicTextPlugInHelper helper;

		/// <summary>
		/// GetDataSourceInfo compares this by form id; while it is null, metadata is read from the
		/// cache on every call.
		/// </summary>
		private BusinessInfo dsInfo;

		/// <summary>
		/// With a primary key in the open parameter, existing content is loaded from the parent.
		/// Otherwise the parent's FCRMMSGID is written only when it differs from this model's key,
		/// comparing both as strings with null treated as "".
		/// </summary>
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);
			if (this.View.OpenParameter.PkValue != null)
			{
				this.UpdateUIData();
				return;
			}
			if ((((IDynamicFormView)this.View).ParentFormView.Model.GetValue("FCRMMSGID") ?? "").ToString() != (this.View.Model.GetPKValue() ?? "").ToString())
			{
				((IDynamicFormView)this.View).ParentFormView.Model.SetValue("FCRMMSGID", this.View.Model.GetPKValue());
			}
		}

		/// <summary>
		/// Each language slot that is empty, or still equals description, is replaced with the
		/// resource text loaded for that language's culture name. A null localeValue is returned as
		/// is, although the helper has already been rebuilt by then.
		/// </summary>
		private LocaleValue getLocalValue(LocaleValue localeValue, string description, string resourceID)
		{
			this.helper = new DynamicTextPlugInHelper((IDynamicFormView)this.View, this.veriablelist);
			if (localeValue == null)
			{
				return localeValue;
			}
			foreach (int uselanguageId in base.Context.UseLanguageIds)
			{
				if (StringUtils.IsEmpty(localeValue[uselanguageId]) || description == localeValue[uselanguageId])
				{
					localeValue[uselanguageId] = ResManager.LoadResFormat(description, resourceID, new CultureInfo(uselanguageId).Name, (SubSystemType)2, (object[])null);
				}
			}
			return localeValue;
		}

		/// <summary>
		/// The parent's Content is turned into designer form, using a helper built from freshly
		/// reloaded variables, before FContent is refreshed and an action is sent to this view.
		/// </summary>
		private void UpdateUIData()
		{
			this.helper = new DynamicTextPlugInHelper((IDynamicFormView)this.View, this.ReloadVariables());
			this.View.Model.DataObject["Content"] = this.helper.DynamicTextRunTimeToDesigner(((IDynamicFormView)this.View).ParentFormView.Model.DataObject["Content"] as LocaleValue);
			((IDynamicFormView)this.View).UpdateView("FContent");
			((IDynamicFormView)this.View).SendAynDynamicFormAction((IDynamicFormView)this.View);
		}

		/// <summary>
		/// Collects the entity prefixes referenced in the string form of the parent's content and
		/// requests variables for those entities. Previously loaded variables are then appended so
		/// that report-filter and data-source variables still resolve. For example, content
		/// containing "{FEntity.FQty}" yields the entity "FEntity".
		/// </summary>
		private List<WarnMessageVeriable> ReloadVariables()
		{
			List<string> oldEntitys = new List<string>();
			this.AddSubEntitys(oldEntitys, ((IDynamicFormView)this.View).ParentFormView.Model.DataObject["Content"].ToString());
			List<WarnMessageVeriable> newVariableList = WarnVeriableServiceHelper.GetVeriables(base.Context, ((IDynamicFormView)this.View).ParentFormView.BusinessInfo, this.GetDataSourceInfo(((IDynamicFormView)this.View).ParentFormView), null, oldEntitys.ToArray()).ToList();
			this.AddOtherVariables(newVariableList, this.veriablelist);
			return newVariableList;
		}

		/// <summary>
		/// Modifies subVarList in place; whether an old variable counts as present depends on
		/// WarnMessageVeriable's equality as used by Contains.
		/// </summary>
		private void AddOtherVariables(List<WarnMessageVeriable> subVarList, List<WarnMessageVeriable> oldVarList)
		{
			foreach (WarnMessageVeriable oldVar in oldVarList)
			{
				if (!subVarList.Contains(oldVar))
				{
					subVarList.Add(oldVar);
				}
			}
		}

		/// <summary>
		/// Adds the text between "{" and the first "." of each match, skipping duplicates. For
		/// example, "{FBillHead.FNumber}" adds "FBillHead". Returns the same list it was given.
		/// </summary>
		private List<string> AddSubEntitys(List<string> entitys, string strGoal)
		{
			List<string> lstMatches = this.GetVariableExprssion(strGoal, "\\{\\w+.\\w+\\}");
			string sourceentity = string.Empty;
			foreach (string match in lstMatches)
			{
				sourceentity = match.Split('.')[0].Replace("{", "");
				if (!entitys.Contains(sourceentity))
				{
					entitys.Add(sourceentity);
				}
			}
			return entitys;
		}

		/// <summary>
		/// Returns the value of every match in order, or an empty list when nothing matches.
		/// </summary>
		private List<string> GetVariableExprssion(string strGoalString, string strRule)
		{
			List<string> lstMatches = new List<string>();
			Match foundMatch = Regex.Match(strGoalString, strRule);
			if (foundMatch.Success)
			{
				while (foundMatch.Success)
				{
					lstMatches.Add(foundMatch.Value);
					foundMatch = foundMatch.NextMatch();
				}
			}
			return lstMatches;
		}

		/// <summary>
		/// Variables are loaded before the status is decided. Unless the form is adding a new
		/// record, a parent FRun of "1" opens it for editing and any other non-null value opens it
		/// read-only.
		/// </summary>
		public override void OnInitialize(InitializeEventArgs e)
		{
			base.OnInitialize(e);
			string[] selectEntities = ((IDynamicFormView)this.View).ParentFormView.OpenParameter.GetCustomParameter("selectEntities") as string[];
			this.SetVeriableData(selectEntities, false);
			if (((DynamicFormOpenParameter)this.View.OpenParameter).Status != OperationStatus.ADDNEW && ((IDynamicFormView)this.View).ParentFormView != null && ((IDynamicFormView)this.View).ParentFormView.Model.GetValue("FRun") != null)
			{
				string run = ((IDynamicFormView)this.View).ParentFormView.Model.GetValue("FRun") as string;
				if (run == "1")
				{
					((DynamicFormOpenParameter)this.View.OpenParameter).Status = OperationStatus.EDIT;
				}
				else
				{
					((DynamicFormOpenParameter)this.View.OpenParameter).Status = OperationStatus.VIEW;
				}
			}
		}

		/// <summary>
		/// Returns at once when the parent has no data source. Entities come from the parent's
		/// custom parameter unless they are passed in or the data source form has element type 900.
		/// Report filter fields, and for type-900 forms every field, are added as variables. The
		/// plug-in proxy may then change the list before the picker rows are built.
		/// </summary>
		private void SetVeriableData(string[] selectEntities = null, bool isUpdateByCodition = false)
		{
			BusinessInfo businessInfo = this.GetDataSourceInfo(((IDynamicFormView)this.View).ParentFormView);
			if (businessInfo == null)
			{
				return;
			}
			this.SmsObjectTbName = businessInfo.Entrys[0].TableName.ToString();
			if (selectEntities == null && businessInfo.GetForm().ElementType != 900)
			{
				selectEntities = ((IDynamicFormView)this.View).ParentFormView.OpenParameter.GetCustomParameter("selectEntities") as string[];
			}
			this.veriablelist = WarnVeriableServiceHelper.GetVeriables(base.Context, ((IDynamicFormView)this.View).ParentFormView.BusinessInfo, businessInfo, null, selectEntities).ToList<WarnMessageVeriable>();
			object customParameter = ((IDynamicFormView)this.View).ParentFormView.OpenParameter.GetCustomParameter("ReportFilterFieldList");
			if (customParameter != null && customParameter is List<FilterField>)
			{
				foreach (FilterField field in (customParameter as List<FilterField>))
				{
					this.AddVeriables(businessInfo.GetForm().Name[base.Context.LogLocale.LCID], this.veriablelist, field, field.EntityKey);
				}
			}
			if (businessInfo.GetForm().ElementType == 900)
			{
				foreach (Field field2 in businessInfo.GetFieldList())
				{
					this.AddVeriables(businessInfo.GetForm().Name[base.Context.LogLocale.LCID], this.veriablelist, field2, field2.EntityKey);
				}
			}
			if (base.PlugInProxy != null)
			{
				base.PlugInProxy.FireBeforeSetVeriableList(new BeforeSetVeriableListEventArgs(this.veriablelist));
			}
			this.veriables = new JSONArray();
			if (this.veriablelist != null && this.veriablelist.Count<WarnMessageVeriable>() > 0)
			{
				// Variables with EntityKey "WS" are left out of the picker and the rest are sorted
				// by display name. The helper still receives the full list.
				foreach (WarnMessageVeriable item in from x in this.veriablelist
					where x.EntityKey != "WS"
					orderby x.Name
					select x)
				{
					JSONArray variableRow = new JSONArray();
					variableRow.Add(item.EntityName);
					variableRow.Add(item.FiledName);
					variableRow.Add(item.Name);
					variableRow.Add(item.EntityKey);
					variableRow.Add(item.ParticipantType);
					variableRow.Add(item.Key);
					variableRow.Add(item.GroupName);
					this.veriables.Add(variableRow);
				}
			}
			// The control is configured only when at least one picker row exists. The condition
			// form is notified only when called with isUpdateByCodition and that page is a bill
			// view.
			if (this.veriables.Count > 0)
			{
				this.helper = new DynamicTextPlugInHelper((IDynamicFormView)this.View, this.veriablelist);
				((IDynamicFormView)this.View).GetControl("FContent").SetCustomPropertyValue("Data", this.veriables);
				((IDynamicFormView)this.View).GetControl("FContent").SetCustomPropertyValue("EachItemWidth", "(130,110,80)");
				// The tip shown is " , " followed by this localized resource text.
				string tip = ResManager.LoadKDString("并支持简单四则运算", "016108000001089", (SubSystemType)13, new object[0]);
				((IDynamicFormView)this.View).GetControl("FContent").SetCustomPropertyValue("Tip", string.Format("{0}{1}", " , ", tip));
				((IDynamicFormView)this.View).UpdateView("FContent");
				if (isUpdateByCodition)
				{
					string conditionFormPageId = (((IDynamicFormView)this.View).ParentFormView.OpenParameter.GetCustomParameter("ConditionFormPageId") ?? "").ToString();
					IDynamicFormView PageView = ((IDynamicFormView)this.View).GetView(conditionFormPageId);
					if (PageView is IBillView)
					{
						PageView.SendDynamicFormAction((IDynamicFormView)this.View);
					}
				}
			}
			// Stored even when the list is empty or the control was not configured.
			this.Model.OpenParameter.SetCustomParameter("veriablelist", this.veriablelist);
		}

		/// <summary>
		/// The key is "prefix.FieldName", or "Report.FieldName" when there is no prefix; a variable
		/// that already has the key leaves the list unchanged. Captions use the user's locale, and
		/// a missing entity caption gives an empty entity name.
		/// </summary>
		private void AddVeriables(string formName, List<WarnMessageVeriable> veriables, FilterField fieldItem, string prefixKey = "")
		{
			if (fieldItem == null)
			{
				return;
			}
			string key = string.IsNullOrEmpty(prefixKey) ? string.Format("{0}.{1}", "Report", fieldItem.FieldName) : (prefixKey + "." + fieldItem.FieldName);
			if (veriables.Count((WarnMessageVeriable x) => x.Key == key) > 0)
			{
				return;
			}
			WarnMessageVeriable tmpWarnMessageVeriable = new WarnMessageVeriable();
			tmpWarnMessageVeriable.FormName = formName;
			tmpWarnMessageVeriable.Key = key;
			tmpWarnMessageVeriable.Name = fieldItem.Caption[(int)base.Context.UserLocale.LCID];
			tmpWarnMessageVeriable.EntityKey = fieldItem.EntityKey;
			tmpWarnMessageVeriable.FiledName = fieldItem.FieldName;
			if (fieldItem.EntityCaption == null)
			{
				tmpWarnMessageVeriable.EntityName = "";
			}
			else
			{
				tmpWarnMessageVeriable.EntityName = fieldItem.EntityCaption[(int)base.Context.UserLocale.LCID];
			}
			veriables.Add(tmpWarnMessageVeriable);
		}

		/// <summary>
		/// The key is "prefix.Key", or the field Key alone, and an existing key returns early.
		/// Otherwise a variable with the same entity name and display name is reused and
		/// overwritten, or a new one is appended.
		/// </summary>
		private void AddVeriables(string formName, List<WarnMessageVeriable> veriables, Field fieldItem, string prefixKey = "")
		{
			if (fieldItem == null)
			{
				return;
			}
			string key = string.IsNullOrEmpty(prefixKey) ? fieldItem.Key : (prefixKey + "." + fieldItem.Key);
			string name = fieldItem.Name[(int)base.Context.UserLocale.LCID];
			if (veriables.Count((WarnMessageVeriable x) => x.Key == key) > 0)
			{
				return;
			}
			WarnMessageVeriable tmpWarnMessageVeriable = veriables.FirstOrDefault((WarnMessageVeriable x) => x.Key == key);
			if (tmpWarnMessageVeriable == null)
			{
				tmpWarnMessageVeriable = veriables.FirstOrDefault((WarnMessageVeriable x) => x.EntityName == fieldItem.Entity.Name[(int)base.Context.UserLocale.LCID] && x.Name == name);
				if (tmpWarnMessageVeriable == null)
				{
					tmpWarnMessageVeriable = new WarnMessageVeriable();
					veriables.Add(tmpWarnMessageVeriable);
				}
			}
			tmpWarnMessageVeriable.FormName = formName;
			tmpWarnMessageVeriable.Key = key;
			tmpWarnMessageVeriable.Name = name;
			tmpWarnMessageVeriable.FiledName = fieldItem.Key;
			tmpWarnMessageVeriable.EntityKey = fieldItem.EntityKey;
			// The entity name is filled in only for data sources whose form element type is not
			// 900, so new variables for type-900 forms keep their default entity name.
			if (this.GetDataSourceInfo(((IDynamicFormView)this.View).ParentFormView).GetForm().ElementType != 900)
			{
				tmpWarnMessageVeriable.EntityName = fieldItem.Entity.Name[(int)base.Context.UserLocale.LCID];
			}
		}

		/// <summary>
		/// Returns null when the parent has no FSmsObject; otherwise it takes the selected object's
		/// "Id" as the form id and reads that form's metadata from the cache.
		/// </summary>
		private BusinessInfo GetDataSourceInfo(IDynamicFormView formView)
		{
			object dSInfo = formView.Model.GetValue("FSmsObject");
			if (dSInfo == null)
			{
				return null;
			}
			if (this.dsInfo != null && this.dsInfo.GetForm().Id == ((DynamicObject)dSInfo)["Id"].ToString())
			{
				return this.dsInfo;
			}
			FormMetadata meta = this.GetFormMetadata(((DynamicObject)dSInfo)["Id"].ToString());
			return meta.BusinessInfo;
		}

		private FormMetadata GetFormMetadata(string formid)
		{
			return FormMetaDataCache.GetCachedFormMetaData(base.Context, formid);
		}

		/// <summary>
		/// The sender is set before the base handler runs.
		/// </summary>
		public override void AfterCreateNewData(EventArgs e)
		{
			this.SetDefaultSender();
			base.AfterCreateNewData(e);
		}

		/// <summary>
		/// Runs only for new records. It loads the administrator and the current user, preferring
		/// the current user, then the administrator, then the first record loaded. Nothing is set
		/// when no user is found.
		/// </summary>
		private void SetDefaultSender()
		{
			if (this.Model.OpenParameter.Status == OperationStatus.ADDNEW)
			{
				FormMetadata formMetadata = FormMetaDataCache.GetCachedFormMetaData(base.Context, "SEC_User");
				DynamicObject[] datas = BusinessDataServiceHelper.Load(base.Context, formMetadata.BusinessInfo.GetDynamicObjectType(), new QueryBuilderParemeter
				{
					FormId = formMetadata.BusinessInfo.GetForm().Id,
					FilterClauseWihtKey = "FUserid=" + FormConst.AdministratorID + " or FUserid ='" + base.Context.UserId.ToString() + "'"
				});
				if (datas == null || datas.Count<DynamicObject>() == 0)
				{
					return;
				}
				// Ids are compared as strings here, while the administrator fallback below parses
				// the id as a long.
				DynamicObject defaultSender = datas.FirstOrDefault((DynamicObject x) => x["Id"].ToString() == base.Context.UserId.ToString());
				if (defaultSender == null)
				{
					defaultSender = datas.FirstOrDefault((DynamicObject x) => Convert.ToInt64(x["Id"].ToString()) == FormConst.AdministratorID);
				}
				this.Model.SetValue(SenderKey, defaultSender ?? datas[0]);
			}
		}

		/// <summary>
		/// Stored content is converted from the designer text shown in the editor to runtime form
		/// just before the base save runs.
		/// </summary>
		public override void BeforeSave(BeforeSaveEventArgs e)
		{
			this.helper = new DynamicTextPlugInHelper((IDynamicFormView)this.View, this.veriablelist);
			this.View.Model.DataObject["Content"] = this.helper.DynamicTextDesignToRunTime(this.View.Model.DataObject["Content"] as LocaleValue);
			base.BeforeSave(e);
		}

		/// <summary>
		/// The content is converted back to designer form so the editor keeps showing readable
		/// variables. The parent then receives runtime content recomputed from that designer text,
		/// together with this record's id and the table name.
		/// </summary>
		public override void AfterSave(AfterSaveEventArgs e)
		{
			this.helper = new DynamicTextPlugInHelper((IDynamicFormView)this.View, this.veriablelist);
			this.View.Model.DataObject["Content"] = this.helper.DynamicTextRunTimeToDesigner(this.View.Model.DataObject["Content"] as LocaleValue);
			((IDynamicFormView)this.View).ParentFormView.Model.SetValue("FCRMMSGID", this.View.Model.GetPKValue());
			((IDynamicFormView)this.View).ParentFormView.Model.SetValue("FContent", this.helper.DynamicTextDesignToRunTime(this.View.Model.DataObject["Content"] as LocaleValue));
			((IDynamicFormView)this.View).ParentFormView.Model.SetValue("FSmsObjectTbName", this.SmsObjectTbName);
			base.AfterSave(e);
		}

		/// <summary>
		/// Save results show no message. The DoNothing operation rebuilds the variable list and
		/// notifies the condition form.
		/// </summary>
		public override void AfterDoOperation(AfterDoOperationEventArgs e)
		{
			if (e.Operation.OperationId == FormOperation.Operation_Save)
			{
				e.OperationResult.IsShowMessage = false;
			}
			if (e.Operation.OperationId == FormOperation.Operation_DoNothing)
			{
				this.SetVeriableData(null, true);
			}
			base.AfterDoOperation(e);
		}

		/// <summary>
		/// Only FSender gets a filter, restricting it to user id 16394 and the current user. Other
		/// keys get "", which leaves the filter they are joined with unchanged.
		/// </summary>
		private string GetSenderFilter(string key)
		{
			if (StringUtils.IsEmpty(key))
			{
				return "";
			}
			if (key == SenderKey)
			{
				return "FUserID IN(16394," + base.Context.UserId + ")";
			}
			return "";
		}

		/// <summary>
		/// Typing a sender number applies the same restriction, joined with AND to any existing
		/// filter.
		/// </summary>
		public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
		{
			base.BeforeSetItemValueByNumber(e);
			e.Filter = StringUtils.JoinFilterString(e.Filter, this.GetSenderFilter(e.BaseDataFieldKey), "AND");
		}

		/// <summary>
		/// The F7 selection list for the sender is restricted the same way as lookups by number.
		/// </summary>
		public override void BeforeF7Select(BeforeF7SelectEventArgs e)
		{
			base.BeforeF7Select(e);
			e.ListFilterParameter.Filter = StringUtils.JoinFilterString(e.ListFilterParameter.Filter, this.GetSenderFilter(e.FieldKey), "AND");
		}
	}
}
