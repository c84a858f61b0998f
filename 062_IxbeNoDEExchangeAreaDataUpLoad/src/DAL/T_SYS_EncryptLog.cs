/*
 * Data access behind the device login checks. One query finds existing log entries for a list of
 * device codes on one date, and one tests whether a shop has bills after a date. A third inserts
 * log entries while skipping exact duplicates. Each builds its SQL with numbered parameters and
 * maps thrown exceptions to an error code.
 */
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.Exchange.Area.DataUpLoad.DAL
{
    public class T_SYS_EncryptLog
    {
        public int GetEncryptLogByDeviceCodeAndTime(string dbId, List<string> deviceCodes, DateTime date, ref DataSet dsResult)
        {
            // A null or empty list returns before any command is built.
            if (deviceCodes == null || deviceCodes.Count <= 0)
            {
                return ExchangeReturnCode.Exchange_Parameter_Error;
            }
            SqlCommand objCmd = new SqlCommand();
            var builder = new StringBuilder();
            for (int i = 0; i < deviceCodes.Count; i++)
            {
                // Parameters are named by index, so three codes give the IN list @0,@1,@2 and each
                // code is sent as its own value.
                var key = string.Format("@{0}", i);
                objCmd.Parameters.Add(key, SqlDbType.VarChar).Value = deviceCodes[i];
                builder.Append(key);
                if (i < deviceCodes.Count - 1)
                {
                    builder.Append(",");
                }
            }
            objCmd.CommandText = string.Format("select * from T_SYS_EncryptLog with(nolock) where FDeviceCode in ({0}) and FloginTime=@FloginTime", builder.ToString());
            // date.Date passes the date with its time part set to midnight.
            objCmd.Parameters.Add("@FloginTime", SqlDbType.VarChar).Value = date.Date;
            try
            {
                return DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(objCmd, ref dsResult);
            }
            catch (Exception)
            {
                return ExchangeReturnCode.Exchange_Error;
            }
        }

        public int EncryptBillCheck(string dbId, int shopId, DateTime date)
        {
            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandText = @"
select top 1 * from  POS_BIll with(nolock) where FShopID =@FshopId  and  TimeOrder >= @CurEncryptDate";
            // The Date-typed parameter drops the time, so for a check date D any bill with
            // TimeOrder on or after the day after D is found.
            objCmd.Parameters.Add("@CurEncryptDate", SqlDbType.Date).Value = date.AddDays(1);
            objCmd.Parameters.Add("@FshopId", SqlDbType.Int).Value = shopId;
            DataSet dsResult = new DataSet();
            // This initial value is always overwritten by the try or catch block.
            int resultCode = -1;
            try
            {
                resultCode = DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(objCmd, ref dsResult);
            }
            catch (Exception)
            {
                resultCode = ExchangeReturnCode.Exchange_Error;
            }
            // A found bill means the shop already has business later than the check date, reported
            // as -1. No bill, or any other non-error code, gives 1; an error code or exception
            // gives -2.
            if (resultCode == ExchangeReturnCode.Exchange_OK)
            {
                return -1;
            }
            if (resultCode == ExchangeReturnCode.Exchange_Empty)
            {
                return 1;
            }
            if (resultCode == ExchangeReturnCode.Exchange_Error)
            {
                return -2;
            }
            return 1;
        }

        public int AddEncryptLog(string dbId, List<EncryptLog> listEncryptLogs)
        {
            if (listEncryptLogs == null || listEncryptLogs.Count <= 0)
            {
                return ExchangeReturnCode.Exchange_Parameter_Error;
            }
            SqlCommand objCmd = new SqlCommand();
            StringBuilder builder = new StringBuilder();
            // Each entry gets four parameters suffixed with its index; entry 0 uses @FshopID0,
            // @FDeviceCode0, @FDeviceName0 and @FLoginTime0.
            for (int i = 0; i < listEncryptLogs.Count; i++)
            {
                String keyFshopID = string.Format("@FshopID{0}", i);
                String keyFDeviceCode = string.Format("@FDeviceCode{0}", i);
                String keyFDeviceName = string.Format("@FDeviceName{0}", i);
                String keyFloginTime = string.Format("@FLoginTime{0}", i);
                objCmd.Parameters.Add(keyFshopID, SqlDbType.Int).Value = listEncryptLogs[i].FshopID;
                objCmd.Parameters.Add(keyFDeviceCode, SqlDbType.VarChar).Value = listEncryptLogs[i].FDeviceCode;
                objCmd.Parameters.Add(keyFDeviceName, SqlDbType.VarChar).Value = listEncryptLogs[i].FDeviceName;
                objCmd.Parameters.Add(keyFloginTime, SqlDbType.DateTime).Value = listEncryptLogs[i].FLoginTime;
                // The existence test matches shop, device and exact login time but not name.
                // Because the statements run in order within one batch, a repeated entry in the
                // same list is inserted only once.
                builder.AppendFormat(@"
if not exists (select 1 from  T_SYS_EncryptLog with(nolock) where FShopID = {0} and FDeviceCode  = {1} and FLoginTime = {3})
    insert into T_SYS_EncryptLog  (FShopID, FDeviceCode, FDeviceName, FLoginTime) values( {0}, {1}, {2}, {3});", keyFshopID, keyFDeviceCode, keyFDeviceName, keyFloginTime);
                builder.AppendLine();
            }
            objCmd.CommandText = builder.ToString();
            try
            {
                // All inserts go in a single command, whose code is returned as is.
                return DBCmdPoolFactory.GetDBCmdPool(dbId).ExecCmd(objCmd);
            }
            catch (Exception)
            {
                return ExchangeReturnCode.Exchange_Error;
            }
        }
    }
}
