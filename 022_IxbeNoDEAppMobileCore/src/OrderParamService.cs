/*
 * Reads and writes per-organization mobile ordering parameters for a settings form whose base and
 * payment entries are paired by index. GetEntryData lists each requested organization with its
 * localized name, and the left joins keep organizations that have no parameter row, with null
 * values. HasCheckPayOnline compares the form's payment switches with the stored flags. Save
 * inserts any missing row and then updates every column of it. Id lists become numbered parameters
 * through InList and Names.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Mobile.Core
{
	/// <summary>
	/// 门店移动订货参数（T_MOB_OrderParam，一个组织一行，FORGID），092的参数设置插件按组织读写：
	/// 基本参数分录和支付参数分录按行号一一对应同一组织。首次启用支付时记下 FFIRSTENABLEPAYONLINEDATE。
	/// </summary>
	public class OrderParamService : IxbeNo.DE.Mobile.Contracts.IOrderParamService
	{
		/// <summary>
		/// Each of these switches is read from the base entry under its own name, stored as '1' or
		/// '0' by Flag and bound to a parameter of the same name.
		/// </summary>
		private static readonly string[] BaseFields = { "FShowImage", "FShowPrice", "FSellOut", "FShowEntryNote", "FPriceChanged", "FAllowModifyUnit", "FDisallowRemoveEntryRow", "FAllowNoPicWhenReturn" };

		/// <summary>
		/// 所选组织（逗号分隔的内码）各一行：组织名称和它的参数，没有参数的组织参数为空
		/// </summary>
		public DynamicObjectCollection GetEntryData(Context ctx, string orgIds)
		{
			// Every comma-separated part must parse as a long, so a blank part throws. For
			// example, "101,102" gives @org0 and @org1, and the IN list becomes "@org0,@org1".
			var ps = InList("@org", orgIds.Split(',').Select(id => Convert.ToInt64(id)));
			ps.Add(new SqlParam("@LCID", KDDbType.Int32, ctx.UserLocale.LCID));
			string sql = string.Format(@"SELECT O.FORGID AS FOrgId, L.FNAME AS FOrgName, P.FShowImage, P.FShowPrice, P.FSellOut, P.FShowEntryNote,
				P.FPriceChanged, P.FAllowModifyUnit, P.FDisallowRemoveEntryRow, P.FAllowNoPicWhenReturn, P.FShowPriceBills, P.FAllowModifyUnitBills,
				P.FPayOnline, P.FWXPayment AS FWxPayment, P.FAliPayment, P.FWXPublicId, P.FOfflinetransfer, P.FAccountDeductionOrgId
				FROM T_ORG_ORGANIZATIONS O LEFT JOIN T_ORG_ORGANIZATIONS_L L ON L.FORGID = O.FORGID AND L.FLOCALEID = @LCID
				LEFT JOIN T_MOB_OrderParam P ON P.FORGID = O.FORGID WHERE O.FORGID IN ({0}) ORDER BY O.FORGID", Names(ps, "@org"));
			return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps.ToArray());
		}

		/// <summary>
		/// 这次保存是否有组织由未启用支付改为启用（保存前要用户确认，启用后不能取消）
		/// </summary>
		public bool HasCheckPayOnline(Context ctx, string orgIds, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities)
		{
			var ps = InList("@org", orgIds.Split(',').Select(id => Convert.ToInt64(id)));
			var payOn = DBUtils.ExecuteDynamicObject(ctx, string.Format("SELECT FORGID FROM T_MOB_OrderParam WHERE FPAYONLINE = '1' AND FORGID IN ({0})", Names(ps, "@org")),
				null, null, CommandType.Text, ps.ToArray()).Select(r => Convert.ToInt64(r["FORGID"])).ToList();
			for (int i = 0; i < baseEntities.Count; i++)
			{
				// Entries are paired by index, so payEntities needs at least as many rows as
				// baseEntities. Only a boxed true counts as on. Returns true at the first
				// organization switched on in the form whose stored FPAYONLINE is not '1',
				// including one with no stored row.
				if (payEntities[i]["FPayOnline"].Equals(true) && !payOn.Contains(Convert.ToInt64(baseEntities[i]["FItemOrgId"])))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 建了门店订货账户（T_SCMS_StoreOrderAccount）的组织，FOrgId
		/// </summary>
		public DynamicObjectCollection GetOrderAccount(Context ctx, List<long> orgIds)
		{
			var ps = InList("@org", orgIds);
			// DISTINCT leaves one row per organization, however many accounts it created.
			string sql = string.Format("SELECT DISTINCT FCREATEORGID AS FOrgId FROM T_SCMS_StoreOrderAccount WHERE FCREATEORGID IN ({0})", Names(ps, "@org"));
			return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps.ToArray());
		}

		/// <summary>
		/// 每行一个组织：有参数行的改，没有的新增；开关存 '1'/'0'，基础资料存内码
		/// </summary>
		public bool Save(Context ctx, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities)
		{
			for (int i = 0; i < baseEntities.Count; i++)
			{
				DynamicObject b = baseEntities[i], p = payEntities[i];
				var ps = BaseFields.Select(f => new SqlParam("@" + f, KDDbType.String, Flag(b[f]))).ToList();
				ps.Add(new SqlParam("@FORGID", KDDbType.Int64, Convert.ToInt64(b["FItemOrgId"])));
				ps.Add(new SqlParam("@FShowPriceBills", KDDbType.String, Convert.ToString(b["FShowPriceBills"])));
				ps.Add(new SqlParam("@FAllowModifyUnitBills", KDDbType.String, Convert.ToString(b["FAllowModifyUnitBills"])));
				ps.Add(new SqlParam("@FPayOnline", KDDbType.String, Flag(p["FPayOnline"])));
				ps.Add(new SqlParam("@FWXPayment", KDDbType.String, Flag(p["FWxPayment"])));
				ps.Add(new SqlParam("@FAliPayment", KDDbType.String, Flag(p["FAliPayment"])));
				ps.Add(new SqlParam("@FOfflinetransfer", KDDbType.String, Flag(p["F_JALMEREN_Offlinetransfer"])));
				ps.Add(new SqlParam("@FWXPublicId", KDDbType.Int64, IdOf(p["FWXPublicId"])));
				ps.Add(new SqlParam("@FAccountDeductionOrgId", KDDbType.Int64, IdOf(p["FAccountDeductionOrgId"])));
				ps.Add(new SqlParam("@Now", KDDbType.DateTime, DateTime.Now));
				// The whole parameter list is bound, but the count uses only @FORGID.
				if (DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM T_MOB_OrderParam WHERE FORGID = @FORGID", 0, ps.ToArray()) == 0)
				{
					// The new row holds only the key and FPAYONLINE '0', and its first-enable date
					// is null; the update below fills in the other columns.
					DBUtils.Execute(ctx, "INSERT INTO T_MOB_OrderParam (FORGID, FPAYONLINE) VALUES (@FORGID, '0')", ps);
				}
				// The first-enable date is stamped only when pay online is on in this save and no
				// date is stored yet, so turning it off and on again keeps the original date. The
				// CASE reads the column as it was before this update.
				DBUtils.Execute(ctx, @"UPDATE T_MOB_OrderParam SET FShowImage = @FShowImage, FShowPrice = @FShowPrice, FSellOut = @FSellOut,
					FShowEntryNote = @FShowEntryNote, FPriceChanged = @FPriceChanged, FAllowModifyUnit = @FAllowModifyUnit,
					FDisallowRemoveEntryRow = @FDisallowRemoveEntryRow, FAllowNoPicWhenReturn = @FAllowNoPicWhenReturn, FShowPriceBills = @FShowPriceBills,
					FAllowModifyUnitBills = @FAllowModifyUnitBills, FWXPayment = @FWXPayment, FAliPayment = @FAliPayment, FOfflinetransfer = @FOfflinetransfer,
					FWXPublicId = @FWXPublicId, FAccountDeductionOrgId = @FAccountDeductionOrgId,
					FFIRSTENABLEPAYONLINEDATE = CASE WHEN @FPayOnline = '1' AND FFIRSTENABLEPAYONLINEDATE IS NULL THEN @Now ELSE FFIRSTENABLEPAYONLINEDATE END,
					FPAYONLINE = @FPayOnline WHERE FORGID = @FORGID", ps);
			}
			// True whenever the loop finishes; the results of the statements are not checked.
			return true;
		}

		private static string Flag(object value)
		{
			// Boxed true or the text "1" gives "1"; null, false, "0" and every other value give
			// "0".
			return value != null && (value.Equals(true) || Convert.ToString(value) == "1") ? "1" : "0";
		}

		private static long IdOf(object value)
		{
			var obj = value as DynamicObject;
			// A base-data object gives its Id; any other value is converted directly, and null
			// gives 0.
			return obj != null ? Convert.ToInt64(obj["Id"]) : Convert.ToInt64(value ?? 0);
		}

		private static List<SqlParam> InList(string prefix, IEnumerable<long> ids)
		{
			// Prefix "@org" with ids 5 and 9 gives @org0 = 5 and @org1 = 9.
			return ids.Select((id, i) => new SqlParam(prefix + i, KDDbType.Int64, id)).ToList();
		}

		private static string Names(List<SqlParam> ps, string prefix)
		{
			// Collects the names back by prefix and joins them with commas; no ids gives an empty
			// string.
			return string.Join(",", ps.Where(p => p.Name.StartsWith(prefix)).Select(p => p.Name));
		}
	}
}
