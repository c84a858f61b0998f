/*
 * Builds a reconciliation grid for one organization and business day that compares approved POS
 * bills with the POS lines recorded on approved revenue-finance bills. The organization id and day
 * come from custom open parameters and are written into the header fields after binding. Both
 * queries then run, and SetData fills FEntity by matching on the POS stream number. Each POS bill
 * yields one row. Finance lines that no POS bill matched add extra rows with a zero POS amount.
 * DifferState "1" marks equal amounts and "2" marks any difference or a missing side.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
	/// <summary>
	/// 营收-财务对账明细动态表单插件
	/// </summary>
	[Description("营收-财务对账明细动态表单插件")]
	public class ReventeFinanceRecDetailEdit : AbstractDynamicFormPlugIn
	{
		/// <summary>
		/// Filled by Init from the "orgid" open parameter and used as the organization filter in
		/// both queries.
		/// </summary>
		int FOrgid;
		DateTime FShopDay;
		/// <summary>
		/// Filled in AfterBindData. It must be loaded before SetData reads it.
		/// </summary>
		DynamicObjectCollection PosDetailDy;
		DynamicObjectCollection ReventeFinancDetailDy;

		public override void PreOpenForm(PreOpenFormEventArgs e)
		{
			// Both parameters must be present and parsable. Otherwise the conversions in Init
			// throw before the form opens.
			Init(e.OpenParameter);
			base.PreOpenForm(e);
		}

		#region  方法
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);
			this.View.Model.SetValue("FShopDay", this.FShopDay);
			this.View.Model.SetValue("FOrgId", this.FOrgid);
			this.View.UpdateView("FShopDay");
			this.View.UpdateView("FOrgId");
			// Both collections must be filled before SetData compares them.
			GetPosDetailDy();
			GetReventeFinancDetail();
			SetData();
		}


		private void Init(DynamicFormOpenParameter OpenParameter)
		{
			FOrgid = Convert.ToInt32(OpenParameter.GetCustomParameter("orgid").ToString());
			FShopDay = Convert.ToDateTime(OpenParameter.GetCustomParameter("shopDay").ToString());
		}

		void GetPosDetailDy()
		{
			// Only POS bills in status 'C' are read. A NULL amount is read as 0 so that
			// Convert.ToDecimal later gets a number.
			string querysql = @"select FSHOPID,SHOPDAY,StreamNo,isnull(BILLAMT,0) as BILLAMT,FCANCELSTATUS from pos_billinfo 
                                       where FDOCUMENTSTATUS='C'
                                        and SHOPDAY = @ShopDay 
                                        and FSHOPID = @OrgId ";
			// Passing .Date drops the time part, so the comparison covers the whole day.
			PosDetailDy = DBUtils.ExecuteDynamicObject(this.Context, querysql, null, null, CommandType.Text,
				new SqlParam("@ShopDay", KDDbType.Date, FShopDay.Date),
				new SqlParam("@OrgId", KDDbType.Int32, FOrgid));
		}

		void GetReventeFinancDetail()
		{
			string querysql = @"select forgid,FDate,fentryID,FPOSSTREAMNO,isnull(FBILLAMT,0) as FBILLAMT from T_TALNOVEL_JALMEREN_RevenueFinancial a
                                        inner join T_TALNOVEL_RevenueFinancialPos b on a.fid=b.fid
                                        where a.FBillStatus='C'
                                        and FDate = @ShopDay 
                                        and forgid = @OrgId ";
			ReventeFinancDetailDy = DBUtils.ExecuteDynamicObject(this.Context, querysql, null, null, CommandType.Text,
				new SqlParam("@ShopDay", KDDbType.Date, FShopDay.Date),
				new SqlParam("@OrgId", KDDbType.Int32, FOrgid));
		}

		void SetData()
		{
			// If either source is empty, an error is shown and no rows are added.
			if (PosDetailDy == null || PosDetailDy.Count == 0)
			{
				View.ShowErrMessage("POS账单数据为空，请核查!");
				return;
			}

			if (ReventeFinancDetailDy == null || ReventeFinancDetailDy.Count == 0)
			{
				View.ShowErrMessage("营收-财务记账单POS账单明细数据为空，请核查!");
				return;
			}

			var dataobj = this.Model.DataObject;
			var entity = this.View.Model.BillBusinessInfo.GetEntity("FEntity");
			var rows = dataobj["FEntity"] as DynamicObjectCollection;
			// Holds the entry ids of finance lines already matched, so the second loop adds only
			// the unmatched ones.
			HashSet<string> fentrids = new HashSet<string>();
			foreach (var vo in PosDetailDy)
			{
				// A blank stream number stops the fill. Rows added in earlier iterations stay in
				// the model, but the grid is not refreshed.
				if (vo["StreamNo"] == null || string.IsNullOrEmpty(vo["StreamNo"].ToString()))
				{
					View.ShowErrMessage("POS账单编号存在为空，请核查POS账单数据!");
					rows = null;
					return;
				}

				//存在对应的SERIAL_NO
				var orderdy = ReventeFinancDetailDy.FirstOrDefault(a => (a["FPOSSTREAMNO"] == null ? "" : a["FPOSSTREAMNO"].ToString()) == vo["StreamNo"].ToString());

				// The first finance line with the same stream number wins. A second finance line
				// with that number falls through to the second loop as unmatched. Two POS bills
				// with the same number both match the same finance line.
				if (orderdy != null)
				{
					var detialdy = new DynamicObject(entity.DynamicObjectType);
					detialdy["PosBillNo"] = vo["StreamNo"].ToString();
					detialdy["PosBillAmt"] = Convert.ToDecimal(vo["BILLAMT"]);
					detialdy["RtPosBillAmt"] = Convert.ToDecimal(orderdy["FBILLAMT"]);
					// The difference is finance minus POS. For example, finance 98.50 and POS
					// 100.00 give -1.50 and state "2".
					detialdy["DifferAmt"] = Convert.ToDecimal(orderdy["FBILLAMT"]) - Convert.ToDecimal(vo["BILLAMT"]);
					detialdy["DifferState"] = Convert.ToDecimal(detialdy["DifferAmt"]) == 0 ? "1" : "2";
					rows.Add(detialdy);
					fentrids.Add(orderdy["fentryID"].ToString());
				}
				else
				{
					//数据不匹配
					var detialdy = new DynamicObject(entity.DynamicObjectType);
					// No finance line matches this bill, so the difference is the negated POS
					// amount. For example, a POS amount of 80 gives -80.
					detialdy["PosBillNo"] = vo["StreamNo"].ToString();
					detialdy["PosBillAmt"] = Convert.ToDecimal(vo["BILLAMT"]);
					detialdy["RtPosBillAmt"] = 0;
					detialdy["DifferAmt"] = 0 - Convert.ToDecimal(vo["BILLAMT"]);
					detialdy["DifferState"] = "2";
					rows.Add(detialdy);
				}
			}

			//POS账单帐表  要对账的POS账单
			foreach (var item in ReventeFinancDetailDy)
			{
				// A finance line with no matching POS bill gets a positive difference equal to its
				// amount. For example, an amount of 50 gives 50.
				if (!fentrids.Contains(item["fentryID"].ToString()))
				{
					var detialdy = new DynamicObject(entity.DynamicObjectType);
					detialdy["PosBillNo"] = item["FPOSSTREAMNO"] == null ? "" : item["FPOSSTREAMNO"].ToString();
					detialdy["PosBillAmt"] = 0;
					detialdy["RtPosBillAmt"] = Convert.ToDecimal(item["FBILLAMT"]);
					detialdy["DifferAmt"] = Convert.ToDecimal(item["FBILLAMT"]);
					detialdy["DifferState"] = "2";
					rows.Add(detialdy);
				}
			}

			// Rows were added to the model directly, so the grid must be refreshed to show them.
			this.View.UpdateView("FEntity");

		}
		#endregion

	}


}
