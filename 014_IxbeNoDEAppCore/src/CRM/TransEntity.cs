/*
 * Holds one pledge-balance change for a guest card, with the balances before and after it. It
 * renders that change as a single INSERT into T_CRM_PLEDGEBALANCETRANS. The caller runs the SQL;
 * the class only builds the text.
 */
using System;
using System.Globalization;

namespace IxbeNo.DE.App.Core.CRM
{
	internal class TransEntity
	{
		public int FId { get; set; }

		public int FOrgId { get; set; }

		public int FGuestCardId { get; set; }

		public string FGuestCardNo { get; set; }

		public int FDirection { get; set; }

		public decimal FAmount { get; set; }

		public decimal FLastCurrentBalance { get; set; }

		public decimal FLastPrincipalBalance { get; set; }

		public decimal FLastPresentBalance { get; set; }

		public decimal FLastPledgeAmount { get; set; }

		public decimal FCurrentBalance { get; set; }

		public decimal FPrincipalBalance { get; set; }

		public decimal FPresentBalance { get; set; }

		public decimal FPledgeAmount { get; set; }

		public int FUserId { get; set; }

		public DateTime FDate { get; set; }

		public string FUserToken { get; set; }

		/// <summary>
		/// Returns an empty string when there is no card id, so callers must skip empty SQL. The
		/// text fields have their quotes doubled, while numeric values are formatted with the
		/// invariant culture and the date as yyyy-MM-dd HH:mm:ss.
		/// </summary>
		public string GetRecordSql()
		{
			// A zero or negative card id counts as no card.
			if (FGuestCardId <= 0)
			{
				return "";
			}
			// FId is not written; the column list starts at FOrgId. Placeholders {0} to {15}
			// follow the column order, so adding a column means adding an argument in the same
			// position. Only the two text fields and the date are quoted.
			string sql = string.Format(CultureInfo.InvariantCulture, @"/*dialect*/
							INSERT INTO T_CRM_PLEDGEBALANCETRANS
								   ( FOrgId 
								   , FGuestCardId 
								   , FGuestCardNo 
								   , FDirection 
								   , FAmount 
								   , FLastCurrentBalance 
								   , FLastPrincipalBalance 
								   , FLastPresentBalance 
								   , FLastPledgeAmount 
								   , FCurrentBalance 
								   , FPrincipalBalance 
								   , FPresentBalance 
								   , FPledgeAmount 
								   , FUserId 
								   , FDate 
								   , FUserToken )
							 VALUES
								   ( {0}, {1}, '{2}',{3} ,{4}
									,{5}, {6},	{7}, {8}
									,{9}, {10},	{11},{12}
									,{13},'{14:yyyy-MM-dd HH:mm:ss}','{15}');",
				FOrgId, FGuestCardId, (FGuestCardNo ?? string.Empty).Replace("'", "''"), FDirection, FAmount,
				FLastCurrentBalance, FLastPrincipalBalance, FLastPresentBalance, FLastPledgeAmount,
				FCurrentBalance, FPrincipalBalance, FPresentBalance, FPledgeAmount,
				FUserId, FDate, (FUserToken ?? string.Empty).Replace("'", "''"));
			return sql;
		}
	}
}
