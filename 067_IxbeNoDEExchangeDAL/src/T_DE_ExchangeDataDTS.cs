/*
 * Reads rows of T_DE_ExchangeDataDTS through the command pool that DBCmdPoolFactory returns for a
 * database id. The rows fill the caller's DataSet, and the method returns the pool's status code,
 * or ExchangeReturnCode.Exchange_Error when anything throws.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;

namespace IxbeNo.DE.Exchange.DAL
{
	public class T_DE_ExchangeDataDTS
	{
		public int SelectALL(string dbId, ref DataSet dsResult)
		{
			string cmdText = @"Select * from T_DE_ExchangeDataDTS order by Ftask_ID,Ftask_Seq";//查询全部的任务队列
			try
			{
				return DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(cmdText, ref dsResult);
			}
			catch (Exception ex)
			{
				return ExchangeReturnCode.Exchange_Error;

			}
		}


		public int SelectByFtaskID(string dbId,int ftask_Id, ref DataSet dsResult)
		{
			// The integer id is formatted straight into the SQL text, and the rows stay sorted by
			// task then sequence, as in SelectALL.
			string cmdText = string.Format(@"Select * from T_DE_ExchangeDataDTS where ftask_Id={0} order by Ftask_ID,Ftask_Seq", ftask_Id);//查询任务对应的队列   
			try
			{
				return DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(cmdText, ref dsResult);
			}
			catch (Exception ex)
			{
				return ExchangeReturnCode.Exchange_Error;

			}
		}


	}

}
