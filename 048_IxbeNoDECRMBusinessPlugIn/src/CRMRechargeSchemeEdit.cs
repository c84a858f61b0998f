/*
 * Validates and saves a stored-value recharge discount scheme, and keeps coupon rule references in
 * step with it. BeforeSave first reads the coupon rule ids already stored for the scheme number
 * into oldCouponRuleIds. It then checks each entry row for overlapping amount ranges and for
 * complete coupon settings, collecting the coupon ids into couponRuleIds. After a successful save,
 * AfterSave marks the collected ids as referenced by this scheme and releases the old ids that are
 * no longer used. DataChanged rebuilds a row's style drop-down when its discount kind changes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
	/// <summary>
	/// 储值优惠方案资料插件
	/// </summary>
	[Description("储值优惠方案资料插件")]
	public class CRMRechargeSchemeEdit : AbstractCYBillPlugIn
	{
		/// <summary>
		/// Coupon rule ids from rows whose discount kind is 3, gathered by the latest BeforeSave;
		/// it is cleared at the start of that method and read by AfterSave.
		/// </summary>
		private HashSet<int> couponRuleIds = new HashSet<int>();
		/// <summary>
		/// Coupon rule ids stored for this scheme number before the save, filled by
		/// CalculateOldRuleId; AfterSave releases each id here that is not in couponRuleIds.
		/// </summary>
		private HashSet<int> oldCouponRuleIds = new HashSet<int>();

		//优惠方式对应优惠类别字典
		private Dictionary<int, Dictionary<int, string>> dic_CouponMedium_Type = new Dictionary<int, Dictionary<int, string>>()
		{
			{1,new Dictionary<int, string>{{1,"比率"},{2,"额度"}}},
			{2,new Dictionary<int, string>{{1,"比率"},{2,"额度"}}},
			{3,new Dictionary<int, string>{{1,"比率"},{2,"额度"},{3,"送券"}}},
			{4,new Dictionary<int, string>{{1,"比率"},{2,"额度"},{3,"送券"}}},
		};

		/// <summary>
		/// 计算券规则在修改为保存前是原券规则
		/// </summary>
		/// <param name="FNumber"></param>
		private void CalculateOldRuleId(string FNumber)
		{
			// Reads the detail rows of the stored scheme that has this number; a number that is
			// not yet stored returns no rows, so nothing is added.
			string dbsql = @"/*dialect*/ select d.FCouponId, d.FCouponQty from T_CRM_RechPrefScheme t
											left join T_CRM_RechPrefSchemeDetail d on d.FID = t.FID
											where t.FNUMBER=@FNumber;";
			var dynamics = DBUtils.ExecuteDynamicObject(this.Context, dbsql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, FNumber));
			foreach (var d in dynamics)
			{
				//送券
				oldCouponRuleIds.Add(Convert.ToInt32(d["FCouponId"]));
			}
		}

		/// <summary>
		/// 刷新数据之后
		/// </summary>
		/// <param name="e"></param>
		public override void AfterBindData(EventArgs e)
		{
		}

		/// <summary>
		/// 保存前验证分录是否存在上下限交叉区域
		/// </summary>
		/// <param name="e"></param>
		public override void BeforeSave(BeforeSaveEventArgs e)
		{
			// Reset so that only the rows of this save are collected; the old ids are then read
			// from the database before any row is checked.
			couponRuleIds.Clear();
			if (this.View.Model.GetValue("FNumber") != null)
			{
				string FNumber = this.View.Model.GetValue("FNumber").ToString();
				CalculateOldRuleId(FNumber);
			}

			DynamicObject useOrg = View.Model.GetValue("FUseOrgId") as DynamicObject;
			string orgId = ((DynamicObject)(useOrg))["Id"].ToString();
			Entity entity = Model.BusinessInfo.GetEntity("FEntity");
			DynamicObjectCollection dycol = Model.GetEntityDataObject(entity);
			// Each row i is compared only with the rows after it, so each pair of rows is tested
			// once.
			for (int i = 0; i < dycol.Count; i++)
			{
				string fcardkindId = string.Empty;
				DynamicObject card = this.View.Model.GetValue("FCARDKIND", i) as DynamicObject;
				if (card != null)
				{
					fcardkindId = ((DynamicObject)this.View.Model.GetValue("FCARDKIND", i) as DynamicObject)["Id"].ToString();  //卡物理类型
				}
				int fPrivilegeId = Convert.ToInt32(this.View.Model.GetValue("FPrivilegeId", i)); //优惠方案ID
				int fPREFKIND = Convert.ToInt32(this.View.Model.GetValue("FPREFKIND", i)); //优惠方式
				decimal tx = Convert.ToDecimal(this.View.Model.GetValue("FLOWERAMT", i));      //下限
				decimal bx = Convert.ToDecimal(this.View.Model.GetValue("FUPPERAMT", i));      //上限
				//嵌套循环表格所有行，比较行列
				for (int j = i + 1; j < dycol.Count; j++)
				{
					DynamicObject dyo = dycol[j];
					decimal txx = (decimal)dyo["FLOWERAMT"];     //下限
					decimal bxx = (decimal)dyo["FUPPERAMT"];     //上限
					// Only rows with the same card kind and the same discount kind are compared;
					// rows that differ in either may share amounts.
					if (dyo["FCARDKIND_ID"].ToString() == fcardkindId && Convert.ToInt32(dyo["FPREFKIND"]) == fPREFKIND)//同一个卡物理类型且优惠方式相同才进行验证
					{
						// For row i 100–500 and row j 300–800, the third test holds (300 < 500 and
						// 800 >= 500), so the rows overlap; a row j of 500–800 fails all three
						// tests, so ranges that only touch at a bound are accepted.
						if ((txx <= tx && bxx > tx) || (txx >= tx && bxx < bx) || (txx < bx && bxx >= bx))
						{
							// Row numbers are shown from 1, and the save stops at the first
							// overlapping pair.
							this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("分录第{0}的上下限设置与第{1}重叠，请重新设置上下限！", "016028000000555", SubSystemType.K3CLOUD), (i + 1), (j + 1)));
							e.Cancel = true;
							return;
						}
					}
				}
				// 优惠方式为赠送优惠券时，必须填写券编号与张数
				if (fPREFKIND == 3)
				{
					int quantity = Convert.ToInt16(this.View.Model.GetValue("FCouponQty", i));
					DynamicObject coupon = this.View.Model.GetValue("FCouponId", i) as DynamicObject;
					if (coupon == null || quantity <= 0)
					{
						this.View.ShowErrMessage("优惠类别为充值送优惠券时，必须填写券编号和张数。");
						e.Cancel = true;
						return;
					}
					// The id is recorded before the per-person limit check, so it stays in the set
					// after a failed save until the next BeforeSave clears it.
					couponRuleIds.Add(Convert.ToInt32(coupon["Id"]));
					// FMaxForEach is read from the chosen coupon rule; a quantity of 5 against a
					// limit of 3 cancels the save.
					int maxForEach = Convert.ToInt32(coupon["FMaxForEach"]);
					if(quantity > maxForEach)
                    {
						this.View.ShowErrMessage("优惠类别为充值送优惠券时，券张数不能大于个人限领张数。");
						e.Cancel = true;
						return;
					}
				}
			}
		}

		public override void DataChanged(DataChangedEventArgs e)
		{
			base.DataChanged(e);
			switch (e.Field.Key.ToUpper())
			{
				case "FPREFKIND":
					//优惠方式的下拉值不一样需要重新一下
					int row = e.Row;
					// Picks the items for the row's new discount kind: kinds 1 and 2 offer two
					// styles, and kinds 3 and 4 add a third with value 3; a kind outside 1 to 4
					// has no entry, so the indexer throws KeyNotFoundException.
					int medium = int.Parse(this.View.Model.GetValue("FPREFKIND", row).ToString());  //优惠方式
					ComboFieldEditor combo = this.View.GetFieldEditor<ComboFieldEditor>("FPREFSTYLE", row);
					//设置下拉值
					var itemList = new List<EnumItem>();
					foreach (var item in dic_CouponMedium_Type[medium])
					{
						var eItem = new EnumItem();
						eItem.Value = item.Key.ToString();
						eItem.Caption = new LocaleValue(item.Value);
						itemList.Add(eItem);
					}
					// Replaces the choices of this row's FPREFSTYLE editor only; other rows keep
					// their own lists.
					combo.SetComboItems(itemList);
					//值变之后需要刷新
					this.View.UpdateView("FPREFKIND", row);
					break;
			}
		}

		/// <summary>
		/// 保存后更新优惠券规则的引用关系
		/// </summary>
		/// <param name="e"></param>
		public override void AfterSave(AfterSaveEventArgs e)
		{
			//保存成功后更新优惠券规则的引用关系
			if (e.OperationResult.IsSuccess)
            {
				var bizId = this.Model.DataObject["id"].ToString();
				// Marking is skipped when no row gives coupons, but the release step below still
				// runs.
				if (couponRuleIds.Count > 0)
				{
					var activityName = this.View.Model.GetValue("FNAME").ToString();
					var ruleIds = string.Join(",", couponRuleIds.ToArray());

					var couponService = new CRMCoupouService();
					// Records the comma-joined ids, for example 4,9, as referenced by a recharge
					// activity with this scheme's id and name.
					couponService.MarkRuleReferenced(this.Context, COUPONRULEREFTYPE.RECHARGE, ruleIds, bizId, activityName);
				}

				//如果是赠送优惠券，则需要检查是否有券快照被引用，如有，需要将引用解除
				string sql = @"/*dialect*/
							if not exists (select 1 from T_CRM_Coupon where FBATCHRULEID={0})
							begin
								update T_CRM_CouponBatchCreate set FREFERENCETYPE='0',FACTIVITYID='',FACTIVITYNAME=''  where FID={0};
							end		
							";
				// Ids present before the save but gone now: old {4,9} and new {9} give {4}. Each
				// one is reset only if no T_CRM_Coupon row carries it as its batch rule.
				var removeRuleIds = Enumerable.Select(oldCouponRuleIds, r => r).Except(Enumerable.Select(couponRuleIds, r => r)).ToList();
				foreach (var ruleId in removeRuleIds)
                {
					// The rule id is formatted into the SQL text, and one statement runs per
					// removed id.
					DBUtils.Execute(this.Context, string.Format(sql, ruleId));
				}
			}
		}

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            string key = e.BarItemKey.ToUpperInvariant();
            switch (key)
            {
				//禁用
				case "TBFORBID":
					// Forbidding is cancelled when ValidateSchemaInBill returns true for this
					// scheme table and the FSTORESCHEME field.
					e.Cancel = this.ValidateSchemaInBill("T_CRM_RechPrefScheme", "FSTORESCHEME", "储值优惠方案");
					break;
			}
		}
	}
}
