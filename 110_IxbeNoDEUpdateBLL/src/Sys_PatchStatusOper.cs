/*
 * Reads and changes per-shop patch status through one shared Sys_PatchStatusDAL. Lookups by shop
 * come in pairs. An int-returning method with an out parameter calls the DAL. On result 1 it
 * converts the DataSet through DataSetToList and keeps the first record. An object-returning
 * wrapper calls that method and packs the code and patch number into a Result. The release-server
 * variants do the same against the release query, some with a database ID, and turn exceptions
 * into ErrorResult with -1. The write methods go straight to the DAL.
 */
using IxbeNo.DE.DataOper;
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Update.Model;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Update.BLL
{
    public class Sys_PatchStatusOper
    {
        /// <summary>
        /// 查询未结束的补丁任务
        /// </summary>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int SelectNotComplete(out System.Data.DataSet dsResult)
        {
            // A direct pass-through, so the code and DataSet are returned as the DAL gives them.
            return m_Sys_PatchStatusDAL.SelectNotComplete(out dsResult);
        }
        /// <summary>
        /// 根据组织id查询该组织下正在执行的补丁
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public static object SelectByShopId(int shopid)
        {
            // Unlike the release wrappers below, this wrapper has no try/catch, so an exception
            // from the lookup propagates to the caller.
            Sys_PatchStatus sys_PatchStatus;
            int ret = SelectByShopId(shopid, out sys_PatchStatus);
            // The patch number is attached only when ret is 1. For example, ret 0 yields Result(0,
            // null).
            return new Result<int, CResult<string>>(ret, ret == 1 ? new CResult<string>(sys_PatchStatus.patchNo) : null);
        }



        /// <summary>
        /// 测试组设置补丁执行时间
        /// </summary>
        /// <param name="patch_no"></param>
        /// <param name="implement_time"></param>
        /// <param name="list_ShopInfo"></param>
        /// <returns></returns>
        public static int AddPatchTask(string patch_no, DateTime implement_time, List<ShopInfo> list_ShopInfo)
        {
            // The patch number, execution time and shop list all go to the DAL in one call.
            return m_Sys_PatchStatusDAL.AddPatchTask(patch_no, implement_time, list_ShopInfo);
        }
        /// <summary>
        /// 根据组织id查询该组织的升级信息
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public static int SelectByShopId(int shopid, out Sys_PatchStatus sys_PatchStatus)
        {
            sys_PatchStatus = null;
            System.Data.DataSet dsResult = null;
            int ret = m_Sys_PatchStatusDAL.SelectByShopId(shopid, out dsResult);
            // Any code other than 1 returns at once and leaves sys_PatchStatus null.
            if (ret != 1)
                return ret;
            // This expects at least one row whenever the DAL returns 1. Only the first row is
            // used, and any further rows are ignored.
            sys_PatchStatus = DataSetToList(dsResult)[0];
            return ret;
        }
        /// <summary>
        /// 数据集转对象
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private static List<Sys_PatchStatus> DataSetToList(System.Data.DataSet ds)
        {
            // Reads only the first table and builds one object per row, in row order. An empty
            // table yields an empty list.
            var list = new List<Sys_PatchStatus>();

            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                Sys_PatchStatus model = new Sys_PatchStatus();
                model.patchNo = dr["patch_no"].ToString();
                // Each column value must convert to its target type. A value that cannot be
                // converted throws and stops the whole conversion.
                model.shopID = Convert.ToInt32(dr["shopID"].ToString());
                model.shopName = dr["shopName"].ToString();
                model.implementTime = Convert.ToDateTime(dr["implement_time"]);
                model.curstatusTime = Convert.ToDateTime(dr["curstatus_time"]);
                // curstatus must fit in a byte, from 0 to 255, or Convert.ToByte throws an
                // OverflowException.
                model.curStatus = Convert.ToByte(dr["curstatus"]);
                model.curStatuInfo = dr["curstatuInfo"].ToString();
                model.executestatus= Convert.ToInt32(dr["executestatus"]);
                list.Add(model);
            }
            return list;

        }
        /// <summary>
        /// 更改补丁状态并记录日志
        /// </summary>
        /// <param name="shopID"></param>
        /// <param name="shopName"> </param>
        /// <param name="patch_no"></param>
        /// <param name="status"></param>
        /// <param name="statuInfo"></param>
        /// <returns></returns>
        public static int ModifyStatuAndAddLog(int shopID, string shopName, string patch_no, byte status, string statuInfo)
        {
            // The status change and the log insert are both made inside this single DAL call.
            return m_Sys_PatchStatusDAL.ModifyStatuAndAddLog(shopID, shopName, patch_no, status, statuInfo);
        }
        public static object ModifyStatuAndAddLog(string dbId, int shopID, string shopName, string patch_no, byte status, string statuInfo)
        {
            try
            {
                // On success the DAL's integer is wrapped in a Result<int>. Any exception becomes
                // ErrorResult(-1, message).
                return new Result<int>(m_Sys_PatchStatusDAL.ModifyStatuAndAddLog(dbId, shopID, shopName, patch_no, status, statuInfo));
            }
            catch (Exception ex)
            {
                return new ErrorResult<int, string>(-1, ex.Message);
            }
        }


        #region 发布服务器
        /// <summary>
        /// 根据组织と查询该组织发布下正在执行的补丁
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public static object SelectReleaseByShopId(string dbId, int shopid)
        {
            // This try/catch covers both the lookup and the Result construction below.
            try
            {
                Sys_PatchStatus sys_PatchStatus;
                int ret = SelectReleaseByShopId(dbId, shopid, out sys_PatchStatus);
                // As in the non-release wrapper, the patch number is included only when ret is 1.
                return new Result<int, CResult<string>>(ret, ret == 1 ? new CResult<string>(sys_PatchStatus.patchNo) : null);
            }
            catch (Exception ex)
            {
                return new ErrorResult<int, string>(-1, ex.Message);
            }
        }
        /// <summary>
        /// 根据组织id查询该组织发布的该组织的升级信息
        /// </summary>
        /// <param name="dbId"></param>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public static int SelectReleaseByShopId(string dbId, int shopid, out Sys_PatchStatus sys_PatchStatus)
        {
            sys_PatchStatus = null;
            System.Data.DataSet dsResult = null;
            // The database ID is passed to the DAL together with the shop ID.
            int ret = m_Sys_PatchStatusDAL.SelectReleaseByShopId(dbId, shopid, out dsResult);
            if (ret != 1)
                return ret;
            // Relies on the same first-row precondition as the other lookups.
            sys_PatchStatus = DataSetToList(dsResult)[0];
            return ret;
        }

        /// <summary>
        /// 根据组织と查询该组织发布下正在执行的补丁
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public static object SelectReleaseByShopId(int shopid)
        {
            try
            {
                Sys_PatchStatus sys_PatchStatus;
                int ret = SelectReleaseByShopId(shopid, out sys_PatchStatus);
                return new Result<int, CResult<string>>(ret, ret == 1 ? new CResult<string>(sys_PatchStatus.patchNo) : null);
            }
            catch (Exception ex)
            {
                return new ErrorResult<int, string>(-1, ex.Message);
            }
        }
        /// <summary>
        /// 根据组织id查询该组织发布的该组织的升级信息
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public static int SelectReleaseByShopId(int shopid, out Sys_PatchStatus sys_PatchStatus)
        {
            sys_PatchStatus = null;
            System.Data.DataSet dsResult = null;
            // Same as the overload above, only without a database ID.
            int ret = m_Sys_PatchStatusDAL.SelectReleaseByShopId(shopid, out dsResult);
            if (ret != 1)
                return ret;
            sys_PatchStatus = DataSetToList(dsResult)[0];
            return ret;
        }
        #endregion

        /// <summary>
        /// Created once and shared by every method, both release and non-release.
        /// </summary>
        private static readonly Sys_PatchStatusDAL m_Sys_PatchStatusDAL = new Sys_PatchStatusDAL();
    }
}
