/*
 * Builds application and folder mapping data from two sources. SelectALLFoldMap reads a local
 * DataSet and turns its rows into a dictionary keyed by relative file URL. GetPatchAppIdAndNameWeb
 * fetches the application ID list from a web host and deserializes the JSON "data" field. Both
 * methods use 1 as the success code and pass any other code back to the caller.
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
    public class Sys_FoldMapOper
    {
        /// <summary>
        /// 获取文件夹映射信息
        /// </summary>
        /// <param name="dic_SysFoldMap"></param>
        /// <returns></returns>
        public static int SelectALLFoldMap(out Dictionary<string, SysFoldMap> dic_SysFoldMap)
        {
            System.Data.DataSet dsResult = null;
            dic_SysFoldMap = new Dictionary<string, SysFoldMap>();
            // Any result other than 1 is returned at once, which leaves the dictionary empty but
            // not null.
            int i = m_Sys_FoldMapDAL.SelectALLFoldMap(out dsResult);
            if (i != 1)
                return i;
            
            // Only the first table of the DataSet is read.
            foreach (System.Data.DataRow dr in dsResult.Tables[0].Rows)
            {
                SysFoldMap sysFoldMap = new SysFoldMap();
                sysFoldMap.patch_Appid =Convert.ToInt32(dr["patch_Appid"]);
                sysFoldMap.patch_Appname = dr["patch_Appname"].ToString();
                string relativefile_Url = dr["relativefile_Url"].ToString();
                sysFoldMap.relativefile_Url = relativefile_Url;
                // Because the key is the relative URL, a later row with the same URL replaces the
                // earlier one.
                dic_SysFoldMap[relativefile_Url] = sysFoldMap;
            }
            return i;
        }
        /// <summary>
        /// web版获取应用程序APPID映射
        /// </summary>
        /// <returns></returns>
        public static int GetPatchAppIdAndNameWeb(string host, out List<PatchAppInfo> listPatchAppInfo)
        {
            listPatchAppInfo = null;
            var url = string.Format("{0}/Patch/GetPatchAppIdAndName", host);
            var msg = HttpManage.Get(url);
            var jo = JObject.Parse(msg);
            // The response must be a JSON object with a "result" field. Parse and ToInt32 throw
            // otherwise, and nothing here catches that.
            var ret = Convert.ToInt32(jo["result"].ToString());
            if(ret == 1)
                listPatchAppInfo = JSONHelper.DeserializeObject<List<PatchAppInfo>>(jo["data"].ToString());
            else
                LogHelper.WriteInfoLog("获取应用程序APPID映射失败：" + msg);
            return ret;

        }
        private static readonly Sys_FoldMapDAL m_Sys_FoldMapDAL = new Sys_FoldMapDAL();
    }
}
