/*
 * Handles group organization data. Two lookups read group data from the local DAL.
 * GetPatchGroupInfoByOrgId asks a cloud host to register an org ID and reports whether the host
 * gave it an active status. RegPatchGroup stores an org ID and name locally. The local calls
 * return the DAL's code unchanged.
 */
using IxbeNo.DE.HttpOper;
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Update.BLL
{
    public class Sys_PatchGroupOrgOper
    {
        /// <summary>
        /// 获取集团组织id
        /// </summary>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public static int SelectPatchGroupOrgID(out string orgID)
        {
            // Forwards to the shared DAL, which fills orgID.
            return m_Sys_PatchGroupOrgDAL.SelectPatchGroupOrgID(out orgID);
        }
        /// <summary>
        /// 查询集团组织信息
        /// </summary>
        /// <param name="dsResult"></param>
        /// <returns></returns>
        public static int SelectPatchGroupInfo(out System.Data.DataSet dsResult)
        {
            return m_Sys_PatchGroupOrgDAL.SelectPatchGroupInfo(out dsResult);
        }
        /// <summary>
        /// 云端根据组织ID获取集团信息
        /// </summary>
        /// <param name="host"></param>
        /// <param name="orgId"></param>
        /// <param name="orgName"></param>
        /// <returns></returns>
        public static int GetPatchGroupInfoByOrgId(string host, string orgId, ref string orgName)
        {
            // The org ID is sent as a form parameter in a POST.
            var url = string.Format("{0}/GroupRegister/RegisterOrgId", host);
            var paramDict = new Dictionary<string, string>() { { "orgId", orgId} };
            var msg = HttpManage.Post(url, paramDict);

            // The raw response is logged before it is parsed, so it is recorded even if parsing
            // then throws.
            LogHelper.WriteInfoLog("注册日志:" + msg);
            var jo = JObject.Parse(msg);
            var ret = Convert.ToInt32(jo["result"].ToString());
            // On failure orgName is overwritten with the server's "message" text, so callers must
            // check the return value before treating orgName as a name.
            if (ret != 1)
            {
                orgName = jo["message"].ToString();
                return ret;
            }
            // Convert.ToChar needs the status string to be exactly one character. For example,
            // result 1 with status "1" returns 1. Result 1 with status "0" returns 0, and orgName
            // is still set to the reported name.
            var status = Convert.ToChar(jo["data"]["status"].ToString());
            orgName = jo["data"]["orgName"].ToString();
            if (status == '1')
                ret = 1;
            else
                ret = 0;
            return ret;
        }
        /// <summary>
        /// 本地注册集团组织
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="orgName"></param>
        /// <returns></returns>
        public static int RegPatchGroup(string orgId, string orgName)
        {
            // Goes directly to the local DAL, with no cloud check made here.
            return m_Sys_PatchGroupOrgDAL.RegPatchGroup(orgId, orgName);
        }
        /// <summary>
        /// Created once and shared by the three DAL-backed methods.
        /// </summary>
        private static readonly Sys_PatchGroupOrgDAL m_Sys_PatchGroupOrgDAL = new Sys_PatchGroupOrgDAL();
    }
}
