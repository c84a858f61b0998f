/*
 * Gates the recording of device login entries for a shop on one business date. EncryptSafeCheck
 * first checks whether any listed device code already has a log entry for that date at another
 * shop. Only when no entry exists at all does it also check that the shop has no bill dated after
 * that date. It then inserts the entries through the data layer. Each check's internal code is
 * mapped to an ExchangeReturnCode, with an optional message, on the returned ResponseMessage.
 */
using IxbeNo.DE.Exchange.Area.DataUpLoad.DAL;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad.BLL
{
    public class EncryptLog_Oper
    {
        /// <summary>
        /// Shared data-access object used by every static method here; it holds no per-call state.
        /// </summary>
        private static T_SYS_EncryptLog m_T_SYS_EncryptLog = new T_SYS_EncryptLog();

        public static ResponseMessage EncryptSafeCheck(string dbId, List<EncryptLog> listEncryptLogs, DateTime date, int shopId)
        {
            ResponseMessage responseMessage = new ResponseMessage();

            // The ref argument lets the lookup write the conflict message straight into
            // responseMessage.Message when a device belongs to another shop.
            int getEncryptByDN_Result = GetEncryptLogByDeviceCodeAndTime(dbId, listEncryptLogs.Select(p => p.FDeviceCode).ToList(), date, shopId, ref responseMessage.Message);

            //处理是否存在加密狗
            if (getEncryptByDN_Result == -1)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                return responseMessage;
            }

            if (getEncryptByDN_Result == -2)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                responseMessage.Message = "服务器内部脚本错误";
                return responseMessage;
            }
            // 2 means entries for these devices on this date exist only for the same shop, so the
            // bill date check is skipped and the insert, which skips exact duplicates, runs at
            // once.
            if (getEncryptByDN_Result == 2)
            {
                responseMessage.ReturnCode = AddEncryptLog(dbId, listEncryptLogs);
                return responseMessage;
            }

            //处理加密狗时间
            getEncryptByDN_Result = EncryptBillCheck(dbId, shopId, date);

            if (getEncryptByDN_Result == -1)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "cloud账单数据营业时间大于当前门店时间";
                return responseMessage;
            }
            if (getEncryptByDN_Result == -2)
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                responseMessage.Message = "服务器内部脚本错误";
                return responseMessage;
            }

            // The insert's code becomes the final return code, so a failed insert is still
            // reported after both checks pass.
            responseMessage.ReturnCode = AddEncryptLog(dbId, listEncryptLogs);

            return responseMessage;
        }

        /// <summary>
        /// 检查该狗是否能用
        /// </summary>
        /// <returns>为-1则不能使用 为1则可以使用 为2则表示有插入历史 为-2则数据库失败</returns>
        public static int GetEncryptLogByDeviceCodeAndTime(string dbId, List<string> deviceCodes, DateTime date, int shopId, ref string msg)
        {
            DataSet set = new DataSet();
            int resultCode = m_T_SYS_EncryptLog.GetEncryptLogByDeviceCodeAndTime(dbId, deviceCodes, date, ref set);
            if (resultCode == ExchangeReturnCode.Exchange_Empty)
            {
                return 1;
            }
            if (resultCode == ExchangeReturnCode.Exchange_Error)
            {
                return -2;//服务器错误
            }
            // Any returned row whose FShopID differs from the caller's shop makes the devices
            // unusable; shopId is an int, so the filter text is a plain numeric comparison.
            DataRow[] rows = set.Tables[0].Select(string.Format("FShopID <> {0}", shopId));
            if (rows != null && rows.Length > 0)
            {//如果已存在 则不能使用
                // Only the first conflicting row is described in the message.
                msg = string.Format("设备已在其他门店使用，门店编码：{0}，设备编码：{1}，设备名称：{2}", rows[0]["FShopId"], rows[0]["FDeviceCode"], rows[0]["FDeviceName"]);
                return -1;
            }
            return 2;
        }

        public static int EncryptBillCheck(string dbId, int shopId, DateTime date)
        {
            return m_T_SYS_EncryptLog.EncryptBillCheck(dbId, shopId, date);
        }

        public static int AddEncryptLog(string dbId, List<EncryptLog> listEncryptLogs)
        {
            return m_T_SYS_EncryptLog.AddEncryptLog(dbId, listEncryptLogs);
        }
    }
}
