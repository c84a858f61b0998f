/*
 * Drives the coupon bill form: after loading, it sets the title and edit or view status and locks
 * fields; after binding, it fills display fields from the coupon's batch rule tables and disables
 * toolbar buttons for outdated coupons or medium "2" coupons. Toolbar clicks are checked by
 * organization first: distribute and fetch actions need the current org to be the creator or an
 * allowed org, while enable and forbid need the creator. Distributing to a guest opens a customer
 * popup, writes the chosen guest to the coupon, raises the batch's distributed count, refreshes,
 * then clicks tbDistribute in code.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
	/// 优惠券表单插件
	/// </summary>
    [Description("优惠券表单插件")]
    public class CRMCouponEdit : AbstractCYBillPlugIn
    {
		#region 错误提示
		/// <summary>
		/// 创建组织为空。
		/// </summary>
		private const string ERROR_CREATEORGID = "创建组织为空。";
		/// <summary>
		/// 该券的可使用组织不包含当前登录组织，无法进行该操作。
		/// </summary>
		private const string ERROR_NOTALLOWUSE = "该券的可使用组织不包含当前登录组织，无法进行该操作。";
		/// <summary>
		/// 当前登录组织不是该券创建组织，无法进行该操作。
		/// </summary>
		private const string ERROR_NOTCREATEORG = "当前登录组织不是该券创建组织，无法进行该操作。";
		/// <summary>
		/// 只有已审核、未禁用、已领用且未发放到客户的券才允许被发放到客户。
		/// </summary>
		private const string ERROR_DISTRITOGUEST = "只有已审核、未禁用、已领用且未发放到客户的券才允许被发放到客户。";
		#endregion
		
		public override void PreOpenForm(PreOpenFormEventArgs e)
		{

		}

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
			
        }

        public override void AfterLoadData(EventArgs e)
        {
            base.AfterLoadData(e);

            this.View.SetFormTitle(new LocaleValue(ResManager.LoadKDString(" 优惠券 - 修改", "016108000001087", SubSystemType.CRM)));

			// A document status of "C" opens the form as EDIT; any other value, for example "A",
			// switches it to VIEW.
			this.View.OpenParameter.Status = this.View.Model.GetValue("FDOCUMENTSTATUS").ToString() != "C" ? OperationStatus.VIEW : OperationStatus.EDIT;
			// The distribute status field can only be changed while its value is "A".
			this.View.GetControl("FDistributeStatus").Enabled = this.View.Model.GetValue("FDistributeStatus").ToString() == "A";
			this.View.GetControl("FDiscRate").SetCustomPropertyValue("ToolTip", "如填入20，则打8折");
			
        }
		
		public override void BarItemClick(BarItemClickEventArgs e)
		{
			string
				msg = string.Empty;
			// Keys are compared in lower case, so "tbDistribute" from the bar matches
			// "tbdistribute" here.
			switch (e.BarItemKey.ToLower())
			{
				case "tbdistribute":
				case "tbundistribute":
				case "tbsplitdistribute":
				case "tbfetch":
				case "tbunfetch":
				case "tbsplitfetch":
				case "tbdistributetoguest":
					bool bCreateOrgState = false;
					DynamicObject objCreateOrg = this.View.Model.GetValue("FCreateOrgId") as DynamicObject;
					// When the current org created the coupon, every action in this group is
					// allowed without checking the allowed-org list.
					if (long.Parse(objCreateOrg["Id"].ToString()) != this.Context.CurrentOrganizationInfo.ID)
					{
						// 当前登录组织不是创建组织,只能操作允许使用的券
						var usefOrgs = this.View.Model.GetValue("FAllowUseOrgId") as DynamicObjectCollection;

						// No row of the allowed-org entry matches the current org ID, so the
						// action is refused.
						if (usefOrgs.Where(r => long.Parse(r["FAllowUseOrgId_Id"].ToString()) == this.Context.CurrentOrganizationInfo.ID).Count() <= 0)
						{
							msg = ERROR_NOTALLOWUSE;
							e.Cancel = true;
						}
						else
						{
							bCreateOrgState = true;
						}
							
					}
					else
					{
						bCreateOrgState = true;
					}
					// The guest check runs only after the org check has passed; for the other keys
					// in this group the base handler takes over.
					if(bCreateOrgState && e.BarItemKey.ToLower() == "tbdistributetoguest")
					{
						string sDocumentStatus = this.View.Model.GetValue("FDocumentStatus").ToString();
						string sForbidStatus = this.View.Model.GetValue("FForbidStatus").ToString();
						string sFetchStatus = this.View.Model.GetValue("FFetchStatus").ToString();
						string sDistributeStatus = this.View.Model.GetValue("FDistributeStatus").ToString();
						DynamicObject guest = this.View.Model.GetValue("FGUESTID") as DynamicObject;
						int iGuestID = guest == null ? 0 : int.Parse(guest["Id"].ToString());
						// Requires document status "C", forbid status "A" and fetch status "B";
						// any other combination reports ERROR_DISTRITOGUEST.
						if (sDocumentStatus == "C" && sForbidStatus == "A" && sFetchStatus == "B")
						{
							// Distribute status "A" qualifies outright; "B" qualifies only while
							// no guest is set, for example a null guest gives iGuestID 0.
							if (sDistributeStatus == "A" || (sDistributeStatus == "B" && iGuestID <= 0))
							{
								DistributeCoupon();
								// Cancelling stops the base handler from also running this
								// operation; the real work continues in the popup callback.
								e.Cancel = true;
							}
							else
							{
								msg = ERROR_DISTRITOGUEST;
							}
						}
						else
						{
							msg = ERROR_DISTRITOGUEST;
						}
					}
					break;
				case "tbenable":
				case "tbforbid":
					DynamicObject createOrgObj = this.View.Model.GetValue("FCreateOrgId") as DynamicObject;
					if (long.Parse(createOrgObj["Id"].ToString()) != this.Context.CurrentOrganizationInfo.ID)
					{
						msg = ERROR_NOTCREATEORG;
						e.Cancel = true;
					}
					break;
				default:
					break;
			}

			// Any message set above ends the click here with an error, and the base handler is
			// skipped.
			if (!string.IsNullOrEmpty(msg))
			{
				this.View.ShowErrMessage(msg);
				e.Cancel = true;
				return;
			}
			
			//父类处理
			base.BarItemClick(e);
    	}

		/// <summary>
		/// 数据绑定完成事件，界面打开时触发
		/// </summary>
		/// <param name="e"></param>
		public override void AfterBindData(EventArgs e)
		{
			if (this.View.OpenParameter.Status == OperationStatus.EDIT || this.View.OpenParameter.Status == OperationStatus.VIEW)
			{
				// Doubles single quotes so the number can sit inside the quoted SQL literals
				// below; every query in this method filters on it.
				var number = this.Model.GetValue("FNumber").ToString().Replace("'", "''");
				var sql = $@"/*dialect*/select t.FUSEORGID from T_CRM_CouponBatchUseOrg t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";

				DynamicObjectCollection dyOutList = DBUtils.ExecuteDynamicObject(this.Context, sql);
				if (dyOutList.Count > 0)
				{
					// Writes the distinct org IDs from the batch rule into the multi-select
					// allowed-org field on row 0.
					this.Model.SetItemValueByID("FAllowUseOrgId", dyOutList.Select(r => r["FUSEORGID"].ToString()).Distinct().ToArray(), 0);
				}
				//加载可用菜品
				sql = $@"/*dialect*/select t.FRADIOFOODGROUP from T_CRM_CouponBatchCreate t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";
				DynamicObjectCollection dyOutList1 = DBUtils.ExecuteDynamicObject(this.Context, sql);
				var foodGroup = "1";
				if (dyOutList1.Count > 0)
				{
					// A null or empty value falls back to "1", the same default that is used when
					// no batch row is found.
					foodGroup = dyOutList1[0]["FRADIOFOODGROUP"] == null ? "1" : string.IsNullOrEmpty(dyOutList1[0]["FRADIOFOODGROUP"].ToString()) ? "1" : dyOutList1[0]["FRADIOFOODGROUP"].ToString();
				}
				this.View.Model.SetValue("FRadioFoodGroup", foodGroup);
				// Only "2", "3" and "4" load a further list, each from its own batch table into
				// its own field; "1" and any other value load nothing.
				switch (foodGroup)
				{
					case "2":
						sql = $@"/*dialect*/select t.FEXCEPTFOODGROUPID from T_CRM_CouponBatchExceptFG t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";
						DynamicObjectCollection dyOutList2 = DBUtils.ExecuteDynamicObject(this.Context, sql);
						if (dyOutList2.Count > 0)
						{
							this.Model.SetItemValueByID("FExceptFoodGroupId", dyOutList2.Select(r => r["FEXCEPTFOODGROUPID"].ToString()).Distinct().ToArray(), 0);
						}
						break;
					case "3":
						sql = $@"/*dialect*/select t.FINCLUDEFOODGROUPID from T_CRM_CouponBatchIncludeFG t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";
						DynamicObjectCollection dyOutList3 = DBUtils.ExecuteDynamicObject(this.Context, sql);
						if (dyOutList3.Count > 0)
						{
							this.Model.SetItemValueByID("FIncludeFoodGroupId", dyOutList3.Select(r => r["FINCLUDEFOODGROUPID"].ToString()).Distinct().ToArray(), 0);
						}
						break;
					case "4":
						sql = $@"/*dialect*/select t.FINCLUDEFOODGROUPKIND from T_CRM_CouponBatchInKindFG t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";
						DynamicObjectCollection dyOutList4 = DBUtils.ExecuteDynamicObject(this.Context, sql);
						if (dyOutList4.Count > 0)
						{
							this.Model.SetItemValueByID("FIncludeFoodGroupKind", dyOutList4.Select(r => r["FINCLUDEFOODGROUPKIND"].ToString()).Distinct().ToArray(), 0);
						}
						break;
					default:
						break;
				}
				//兑换菜品
				if (this.Model.GetValue("FCouponType").ToString() == "4")
				{
					// For coupon type "4", exchange foods are read from the batch rule first.
					sql = $@"/*dialect*/select t.FCOUPONFOODID from T_CRM_CouponExchangeFood t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";
					DynamicObjectCollection dyOutList5 = DBUtils.ExecuteDynamicObject(this.Context, sql);
					if (dyOutList5.Count > 0)
					{
						this.Model.SetItemValueByID("FCouponFoodId", dyOutList5.Select(r => r["FCouponFoodId"].ToString()).Distinct().ToArray(), 0);
					}
					else
					{
						// If the batch rule lists no foods, the coupon's own food ID is used, and
						// only when it is greater than zero.
						sql = $@"/*dialect*/select FCOUPONFOODID from T_CRM_Coupon where FNUMBER='{number}' and FCOUPONFOODID>0";
						DynamicObjectCollection dyOutList6 = DBUtils.ExecuteDynamicObject(this.Context, sql);
						if (dyOutList6.Count > 0)
						{
							this.Model.SetItemValueByID("FCouponFoodId", dyOutList6.Select(r => r["FCouponFoodId"].ToString()).Distinct().ToArray(), 0);
						}
					}


				}

				// Convert.ToString turns null into an empty string, so both a null and an empty
				// app ID are filled from the batch rule's first row.
				if (Convert.ToString(this.Model.GetValue("FWechatPublicAPPID")) == "")
				{
					sql = $@"/*dialect*/select t.FPUBLICAPPID,t.FPUBLICNAME from T_CRM_CouponBatchCreate t left join T_CRM_Coupon a on a.FBATCHRULEID= t.FID where a.FNUMBER='{number}'";
					DynamicObjectCollection dyOutList7 = DBUtils.ExecuteDynamicObject(this.Context, sql);
					if (dyOutList7.Count > 0)
					{
						this.Model.SetValue("FWechatPublicAPPID", dyOutList7[0]["FPUBLICAPPID"]);
						this.Model.SetValue("FWechatPublicName", dyOutList7[0]["FPUBLICNAME"]);
					}
				}

				string couponNumber = this.Model.GetValue("FNumber").ToString();
				// The outdated check comes first, so an outdated coupon with medium "2" still gets
				// the longer list disabled.
				if (CouponService.IsOutDated(this.Context, couponNumber))
				{
					this.View.ShowMessage("当前券已过有效期，无法进行操作。");
					// Disables all nine distribute, fetch, enable and forbid buttons.
					string controlKeys = "tbSplitDistribute,tbDistribute,tbUnDistribute,tbDistributeToGuest,tbSplitFetch,tbFetch,tbUnFetch,tbForbid,tbEnable";
					controlKeys.Split(',').ToList().ForEach(r => {
						this.View.GetMainBarItem(r).Enabled = false;
					});
				}else if ("2".Equals(this.Model.GetValue("FCouponMedium").ToString()))
                {
					// Medium "2" disables the seven distribute and fetch buttons but leaves
					// tbForbid and tbEnable usable.
					string controlKeys = "tbSplitDistribute,tbDistribute,tbUnDistribute,tbDistributeToGuest,tbSplitFetch,tbFetch,tbUnFetch";
					controlKeys.Split(',').ToList().ForEach(r => {
						this.View.GetMainBarItem(r).Enabled = false;
					});
				}
			}
			// Base binding runs only after the fields above have been filled.
			base.AfterBindData(e);
		}

		/// <summary>
		/// 调出对话框，弹出客户选择窗口，发放活动
		/// </summary>
		private void DistributeCoupon()
		{
			int guestID = 0;
			DynamicFormShowParameter showParam = new DynamicFormShowParameter();
			showParam.FormId = "1623a8409b794079b490c7b2d3e40cf3"; //优惠券领用客户选择
			// ShowForm returns at once; the lambda runs only when the popup closes, so the
			// database update happens after the click has already been cancelled.
			this.View.ShowForm(showParam, formResult =>
			{
				if (formResult == null || formResult.ReturnData == null)
				{
					return;
				}
				PopupFormReturnInfo info = (PopupFormReturnInfo)formResult.ReturnData;

				if (info.IsCanceled) //操作被取消了，直接返回
				{
					this.View.ShowMessage("操作被取消");
					return;
				}
				// A cancelled popup sends an empty ID, but IsCanceled catches it first; any other
				// text that is not an integer also ends here with no update.
				if (!int.TryParse(info.FGuestID, out guestID))
				{
                    this.View.ShowMessage("数据返回错误！");
					return;
				}

				var coupnBatchId = this.Model.GetValue("FBatchRuleId").ToString();
				var sql = new StringBuilder();
				// Both statements go in one batch: the guest ID is written to this coupon, and the
				// batch rule's distributed count rises by one, for example from 5 to 6.
				sql.AppendLine($@"/*dialect*/update T_CRM_Coupon set FGuestID='{guestID}' where FNUMBER='{this.Model.GetValue("FNumber").ToString().Replace("'", "''")}';");
				sql.AppendLine($@"/*dialect*/ update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = FDISTRIBUTEDQTY + 1 where FID = {coupnBatchId};");
				DBServiceHelper.Execute(this.Context, sql.ToString());
				// Refresh reloads the saved guest; tbDistribute is then clicked in code, which
				// passes through BarItemClick and its org check again.
				this.View.InvokeFormOperation(FormOperationEnum.Refresh);
				((IDynamicFormViewService)this.View).MainBarItemClick("tbDistribute");
            });
		}
	}
}
