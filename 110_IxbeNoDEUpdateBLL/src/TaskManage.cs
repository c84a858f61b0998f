/*
 * Gathers the shop queries and current-patch queries used for task management, forwarding each one
 * to one of two shared DAL instances. ShopDAL handles the shop lists and the auto-upgrade flag.
 * Sys_CurrentPatchDAL handles current patch progress and patch status. Every method returns the
 * DAL's integer code unchanged, and the DataSet queries fill their out parameter from the DAL.
 */
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Update.Model;
using System.Data;

namespace IxbeNo.DE.Update.BLL
{
   public class TaskManage
    {
       /// <summary>
       /// 查询所有的组织
       /// </summary>
       /// <param name="dsResult"></param>
       /// <returns></returns>
       public static int SelectALLShop(out DataSet dsResult, bool containShopNumber=false)
       {
           // containShopNumber defaults to false, so callers that leave it out get the DAL's query
           // without shop numbers.
           return m_ShopDAL.SelectALLShop(out dsResult, containShopNumber);
       }
       /// <summary>
       /// 查询所有开启补丁的组织
       /// </summary>
       /// <param name="dsResult"></param>
       /// <returns></returns>
       public static int SelectALLEnableShop(out DataSet dsResult)
       {
           // Forwards to the same ShopDAL, which applies the patch-enabled filter itself.
           return m_ShopDAL.SelectALLEnableShop(out dsResult);
       }
        /// <summary>
        /// 当前补丁和组织升级进度
        /// </summary>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int SelectCurrentPatchAndStatus(out DataSet dsResult)
       {
           // Uses the current-patch DAL rather than ShopDAL, even though the result covers shop
           // progress.
           return m_Sys_CurrentPatchDAL.SelectCurrentPatchAndStatus(out dsResult);
       }
        /// <summary>
        /// 查询补丁状态
        /// </summary>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int SelectPatchStatus(out DataSet dsResult)
       {
           return m_Sys_CurrentPatchDAL.SelectPatchStatus(out dsResult);
       }

        /// <summary>
        /// 查询可以更新补丁的组织
        /// </summary>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int SelectEnableUpdateShop(out DataSet dsResult)
       {
           // A direct pass-through. Which shops qualify is decided in the DAL.
           return m_ShopDAL.SelectEnableUpdateShop(out dsResult);
       }
        /// <summary>
        /// 修改组织是否接收自动升级
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static int ModifyShopUpdateEnable(string shopId, bool status)
        {
            // The bool is turned into a character flag: true becomes '1' and false becomes '0'.
            // shopId stays a string.
            return m_ShopDAL.ModifyShopUpdateEnable(shopId, status ? '1' : '0');
        }
		
		/// <summary>
		/// Created once and shared by every shop-related method here.
		/// </summary>
		private static readonly ShopDAL m_ShopDAL = new ShopDAL();
        /// <summary>
        /// This class has its own Sys_CurrentPatchDAL instance, separate from the one that
        /// Sys_CurrentPatchOper creates.
        /// </summary>
        private static readonly Sys_CurrentPatchDAL m_Sys_CurrentPatchDAL = new Sys_CurrentPatchDAL();
    }
}
