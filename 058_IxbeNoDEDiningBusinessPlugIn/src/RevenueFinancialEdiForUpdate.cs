/*
 * Dialog that picks an organization and a shop date and returns them to the parent form as one
 * delimited string. On initialize it loads the organizations permitted on the parent form's
 * business object. The FOrgId lookup is then limited to those ids. On load the organization
 * defaults to the current one. Confirm returns the result and closes the dialog, and cancel closes
 * it without a result.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
	/// <summary>
	/// 更新营收-财务记账单数据
	/// </summary>
	[Description("更新营收-财务记账单数据")]
	public class RevenueFinancialEdiForUpdate : AbstractDynamicFormPlugIn
	{
		/// <summary>
		/// Loaded once in OnInitialize, before BeforeF7Select uses it to build the lookup filter.
		/// </summary>
		private List<long> _orgIds;
		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			View.Model.SetValue("FOrgId",this.Context.CurrentOrganizationInfo.ID);
		}

		public override void ButtonClick(ButtonClickEventArgs e)
		{
			base.ButtonClick(e);
			if (StringUtils.EqualsIgnoreCase(e.Key, "FtbSure"))
			{
				// Result is "orgId|yyyy-MM-dd|orgNumber"; the caller splits on '|', so the order
				// must stay the same. An empty organization field shows a message and returns nothing.
				DynamicObject org = this.View.Model.GetValue("FOrgId") as DynamicObject;
				if (org == null)
				{
					this.View.ShowMessage("请选择组织");
					return;
				}
				string orgId = org["Id"].ToString();
				string orgNumber = org["Number"].ToString();
				// An empty date converts to DateTime.MinValue, which gives "0001-01-01".
				string shopday = Convert.ToDateTime(this.View.Model.GetValue("FShopDate")).ToString("yyyy-MM-dd");

				this.View.ReturnToParentWindow(new FormResult(string.Format("{0}|{1}|{2}", orgId, shopday,orgNumber)));
				this.View.Close();
			}
			if (StringUtils.EqualsIgnoreCase(e.Key, "FtbCancel"))
			{
				this.View.Close();
			}
		}


		public override void OnInitialize(InitializeEventArgs e)
		{
			base.OnInitialize(e);
			this._orgIds = LoadOrgIds();
		}

		public override void BeforeF7Select(BeforeF7SelectEventArgs e)
		{
			base.BeforeF7Select(e);
			if (StringUtils.EqualsIgnoreCase(e.BaseDataField.Key, "FOrgId"))
			{
				// For example, ids 100001 and 100002 give " FOrgId IN (100001,100002) ".
				string filterStrig = string.Format(" FOrgId IN ({0}) ", string.Join(",", _orgIds));
				e.ListFilterParameter.Filter = filterStrig;
			}

		}

		#region  
		private List<long> LoadOrgIds()
		{
			// The permission check uses the parent form's id, permission flag and subsystem, so
			// the permitted organizations match the form that opened this dialog.
			BusinessInfo parentFormBusinessInfo = this.View.ParentFormView.BillBusinessInfo;
			BusinessObject businessObject = new BusinessObject()
			{
				Id = parentFormBusinessInfo.GetForm().Id,
				PermissionControl = parentFormBusinessInfo.GetForm().SupportPermissionControl,
				SubSystemId = this.View.ParentFormView.OpenParameter.SubSystemId
			};
			// Returns the organizations where the user holds the permission item given by this id
			// for that business object.
			return PermissionServiceHelper.GetPermissionOrg(this.Context, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
		}
		#endregion
	}
}
