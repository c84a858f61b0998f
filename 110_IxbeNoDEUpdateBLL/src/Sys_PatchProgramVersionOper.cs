/*
 * Forwards patch program version writes and queries to one shared Sys_PatchProgramVersionDAL.
 * Three AddSys_PatchProgramVersion overloads take a single record, a list, or a list together with
 * a database ID. Only the last overload wraps its outcome: it returns a Result<int> on success and
 * an ErrorResult holding -1 and the exception message on failure. GetNewPatch and GetHistoryPatch
 * return the DAL's code and DataSet as they are.
 */
using IxbeNo.DE.DataOper;
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Update.Model;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Update.BLL
{
    public class Sys_PatchProgramVersionOper
    {
        /// <summary>
        /// 追加端子 补丁版本信息
        /// </summary>
        /// <param name="patchProgramVersion"></param>
        /// <returns></returns>
        public static int AddSys_PatchProgramVersion(sys_PatchProgramVersion patchProgramVersion)
        {
            return m_Sys_PatchProgramVersionDAL.AddSys_PatchProgramVersion(patchProgramVersion);
        }
        /// <summary>
        /// Exceptions from this overload and from the single-record overload reach the caller
        /// unwrapped.
        /// </summary>
        public static int AddSys_PatchProgramVersion(List<sys_PatchProgramVersion> listPatchProgramVersion)
        {
            return m_Sys_PatchProgramVersionDAL.AddSys_PatchProgramVersion(listPatchProgramVersion);
        }

        public static object AddSys_PatchProgramVersion(string dbId, List<sys_PatchProgramVersion> listPatchProgramVersion)
        {
            try
            {
                // The returned object is either a Result<int> or an ErrorResult<int, string>, so
                // callers must check which type they got.
                return new Result<int>(m_Sys_PatchProgramVersionDAL.AddSys_PatchProgramVersion( dbId,listPatchProgramVersion));
            }
            catch (Exception ex)
            {
                // -1 marks only a thrown exception, and the message is the exception's own text.
                return new ErrorResult<int, string>(-1, ex.Message);
            }

        }

        /// <summary>
        /// 获取最新的补丁
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int GetNewPatch(int shopId,out System.Data.DataSet dsResult)
        {
            return m_Sys_PatchProgramVersionDAL.GetNewPatch(shopId, out dsResult);
        }
        /// <summary>
        /// 补丁升级历史
        /// </summary>
        /// <param name="checkUpgrade"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="shopId"></param>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int GetHistoryPatch(int shopId, bool checkUpgrade, DateTime startDate, DateTime endDate, out System.Data.DataSet dsResult)
        {
            // The shop ID, date range and checkUpgrade flag are passed on unchanged, and the DAL
            // decides how they filter.
            return m_Sys_PatchProgramVersionDAL.GetHistoryPatch(shopId, checkUpgrade, startDate, endDate, out dsResult);
        }

		/// <summary>
		/// Created once and shared by every method in the class.
		/// </summary>
		private static readonly Sys_PatchProgramVersionDAL m_Sys_PatchProgramVersionDAL = new Sys_PatchProgramVersionDAL();
    }
}
