/*
 * Passes current-patch requests straight through to one shared Sys_CurrentPatchDAL instance and
 * adds no logic of its own, so every return code and result comes back unchanged from that layer.
 */
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Update.Model;

namespace IxbeNo.DE.Update.BLL
{
    public class Sys_CurrentPatchOper
    {
        /// <summary>
        /// 删除当前补丁，插入新的补丁
        /// </summary>
        /// <param name="patch_no"></param>
        /// <param name="patch_name"></param>
        /// <returns></returns>
        public static int UpdateCurrentPatchAndDeletePatchStatus(string patch_no, string patch_name)
        {
            // The delete and the insert are both done inside this single DAL call, and its integer
            // result is returned as is.
            return m_Sys_CurrentPatchDAL.UpdateCurrentPatchAndDeletePatchStatus(patch_no, patch_name);
        }
        /// <summary>
        ///  获取当前补丁
        /// </summary>
        /// <returns></returns>
        public static string SelectCurrentPatchNo()
        {
            return m_Sys_CurrentPatchDAL.SelectCurrentPatchNo();
        }
		/// <summary>
		/// Created once, before the class is first used, and shared by both static methods.
		/// </summary>
		private static readonly Sys_CurrentPatchDAL m_Sys_CurrentPatchDAL = new Sys_CurrentPatchDAL();
    }
}
