/*
 * Forwards a patch log lookup, by shop ID and patch number, to a shared Sys_PatchLog instance and
 * returns its code and DataSet unchanged.
 */
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Update.Model;

namespace IxbeNo.DE.Update.BLL
{
    public class Sys_PatchLogOper
    {
        /// <summary>
        /// 根据补丁号和组织id上层补丁日志
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="patchNo"></param>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int SelectPatchLog(int shopId,string patchNo, out System.Data.DataSet dsResult)
        {
            return m_Sys_PatchLog.SelectPatchLog(shopId, patchNo, out dsResult);
        }

		/// <summary>
		/// One instance, created once and shared by every call.
		/// </summary>
		private static readonly Sys_PatchLog m_Sys_PatchLog = new Sys_PatchLog();
    }
}
