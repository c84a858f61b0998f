/*
 * Writes exception records into T_DE_ExchangeExceptionLog, either one at a time or as many rows in
 * a single INSERT. Both methods build a parameterised SqlCommand and hand it to ExecCmd on the
 * pool chosen by dbId, returning its result. Any thrown exception becomes
 * ExchangeReturnCode.Exchange_Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;

namespace IxbeNo.DE.Exchange.DAL
{
	public class T_DE_ExchangeExceptionLog
	{
		/// <summary>
		/// 单条插入异常
		/// </summary>
		public int AddEx(string dbId,  string shopId,  string exMsg,string exType,DateTime exTime)
		{
			try
			{
				SqlCommand xcmd_ex = new SqlCommand();
				xcmd_ex.CommandText = @"
            INSERT INTO T_DE_ExchangeExceptionLog (FShopID, FExTime, FExMsg, FExType)
            VALUES (@FShopID, @FExTime, @FExMsg, @FExType)";
				// The values travel as typed parameters rather than inside the SQL text.
				xcmd_ex.Parameters.Add("@FShopID", SqlDbType.VarChar).Value = shopId;
				xcmd_ex.Parameters.Add("@FExTime", SqlDbType.DateTime).Value = exTime;
				xcmd_ex.Parameters.Add("@FExMsg", SqlDbType.VarChar).Value = exMsg;
				xcmd_ex.Parameters.Add("@FExType", SqlDbType.VarChar).Value = exType;
				return DBCmdPoolFactory.GetDBCmdPool(dbId).ExecCmd(xcmd_ex);


			}
			catch (Exception ex)
			{
				return ExchangeReturnCode.Exchange_Error;

			}
			
		}


		/// <summary>
		/// 批量插入异常
		/// </summary>
		public int BulkAddLog(string dbId, DataTable dt)
		{
			try
			{
				SqlCommand cmd = new SqlCommand();
				cmd.CommandText = @"
            INSERT INTO T_DE_ExchangeExceptionLog (FShopID, FExTime, FExMsg, FExType) Values";

				List<string> lsValues = new List<string>();

				// Each row i gets its own suffixed parameter names, so for two rows the statement
				// ends "Values (@FShopID0, @FExTime0, @FExMsg0, @FExType0),(@FShopID1, ...)".
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					DataRow dr = dt.Rows[i];
					string shopId = dr["FShopID"].ToString();
					// The message is read from the column FExMsag. A missing column, or an FExTime
					// value that Convert.ToDateTime cannot convert, throws and ends as
					// Exchange_Error.
					string exMsg = dr["FExMsag"].ToString();
					string exType = dr["FExType"].ToString();
					DateTime exTime = Convert.ToDateTime(dr["FExTime"]);
					
					lsValues.Add(string.Format("(@FShopID{0}, @FExTime{0}, @FExMsg{0}, @FExType{0})", i));
					cmd.Parameters.Add("@FShopID"+i, SqlDbType.VarChar).Value = shopId;
					cmd.Parameters.Add("@FExTime"+i, SqlDbType.DateTime).Value = exTime;
					cmd.Parameters.Add("@FExMsg"+i, SqlDbType.VarChar).Value = exMsg;
					cmd.Parameters.Add("@FExType"+i, SqlDbType.VarChar).Value = exType;
					
				}

				// An empty table appends nothing, so the command text ends at Values.
				cmd.CommandText += string.Join(",", lsValues);

				return DBCmdPoolFactory.GetDBCmdPool(dbId).ExecCmd(cmd);
			}
			catch (Exception ex)
			{
				return ExchangeReturnCode.Exchange_Error;
			}

		}
	}
}
