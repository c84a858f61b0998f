/*
 * Fetches the patch list from a web host, using a search text, an org ID and a cloud version as
 * the query. When the result code is 1, it deserializes the JSON "data" array into Sys_PatchInfo
 * objects.
 */
using IxbeNo.DE.DataOper;
using IxbeNo.DE.HttpOper;
using IxbeNo.DE.Update.DAL;
using IxbeNo.DE.Update.Model;
using IxbeNo.DE.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Update.BLL
{
    public class Sys_PatchInfoOper
    {
        /// <summary>
        /// web方式获取补丁信息
        /// </summary>
        /// <param name="host"></param>
        /// <param name="cloudVer"></param>
        /// <param name="list_Sys_PatchInfo"></param>
        /// <returns></returns>
        public static int SelectALLWeb(string host,string orgId,string cloudVer,string content, out List<Sys_PatchInfo> list_Sys_PatchInfo)
        {
            list_Sys_PatchInfo = null;
            // The values are placed in the query string exactly as passed.
            var url = string.Format("{0}/Patch/Select?search={1}&orgId={2}&cloudVer={3}",host,content,orgId, cloudVer);
            var msg = HttpManage.Get(url);
            // The response must be a JSON object with a "result" field, or these calls throw to
            // the caller.
            var jo = JObject.Parse(msg);
            var ret = Convert.ToInt32(jo["result"].ToString());
            // Any other result leaves the list null and logs the whole response.
            if (ret == 1)
                list_Sys_PatchInfo = JSONHelper.DeserializeObject<List<Sys_PatchInfo>>(jo["data"].ToString());
            else
                LogHelper.WriteInfoLog("获取补丁信息失败：" + msg);
            return ret;
        }
    }
}
