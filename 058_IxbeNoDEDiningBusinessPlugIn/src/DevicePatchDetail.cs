/*
 * Lists patch status for shop devices in the FEntity grid. It fills the grid when the form loads
 * and again on the TBREFRESH button. Each fill clears the grid and queries patch programs joined
 * to the latest version row per shop and program and to the shop patch info, filtered by the
 * current organization id. App ids are turned into names through an HTTP call to the platform URL
 * stored in the developer parameter FPlatformUrl. If that call fails, an error is shown and the
 * numeric id is displayed instead.
 */
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.Core;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店设备补丁详情查询插件")]
    public class DevicePatchDetail : AbstractDynamicFormPlugIn
    {
        public string PatchServer
        {
            get
            {
                // Adds a trailing slash when it is missing, so "PatchFile/..." can be appended
                // directly. The empty initial value becomes "/".
                if (!_patchServer.EndsWith("/"))
                    return _patchServer + "/";
                else
                    return _patchServer;
            }

            private set
            {
                this._patchServer = value;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBREFRESH":
                    this.RefreshForm();
                    break;
            }
        }

        public override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            this.BindData();
        }

        private void BindData()
        {
            // The row index is shared with BindData_V2 by ref and grows by one for each row
            // created.
            int index = 0;
            string entryKey = "FEntity";
            // Clearing first keeps the model row numbers aligned with index, which starts at 0.
            this.View.Model.DeleteEntryData(entryKey);
            BindData_V2(ref index, entryKey);
        }

        private void BindData_V2(ref int index, string entryKey)
        {
            // Runs on every bind and makes one HTTP request. A null result means the lookup failed
            // and its error was already shown.
            List<PatchAppInfo> appList = this.GetAppName();
            // The NOT EXISTS subquery keeps, for each shopId and programpatchid, only the version
            // row with the highest p_id. The WHERE keeps rows whose joined version has a null
            // shopp_Id, which includes patches with no version row. The organization id is
            // formatted in as the shop id. Rows are ordered by patch number, newest first.
            string strsql = string.Format(
           @"
select spv.shopID,
       spv.shopName ,
       sppv.hostName,
       sppv.hostIP,
       sppv.hostMac,
       spp.patch_appid,
	   spp.patch_filename,
	   spp.fileMD5,
	   spp.patch_no,
	   sppv.patchVersion,
	   spv.implement_time,
	   sppv.isupdate,
	   sppv.upgradeTime,
	   sppv.upfailreason
from sys_PatchProgram spp 
left join (select * from sys_PatchProgramVersion a  
	where  not exists (select 1 from sys_PatchProgramVersion where shopId=a.shopId and programpatchid=a.programpatchid and p_id>a.p_id)) sppv  on spp.p_id=sppv.ProgramPatchID and spp.shopid = sppv.shopid 
left join sys_shopPatchVer spv on spv.shopid=spp.shopid 
where sppv.shopp_Id is null and spv.shopID in ({0})
order by spp.patch_no desc,spv.shopID asc,spp.patch_appid asc
", this.Context.CurrentOrganizationInfo.ID);
            var data = DBUtils.ExecuteDynamicObject(this.Context, strsql);
            foreach (var item in data)
            {
                int appId = Convert.ToInt32(item["patch_appid"]);
                string appName = appId.ToString();
                // Without a matching app entry, or when the lookup failed, the numeric id is shown
                // as the name.
                if (appList != null && appList.Count > 0 && appList.FirstOrDefault(x => x.patch_Appid == appId) != null)
                {
                    appName = appList.FirstOrDefault(x => x.patch_Appid == appId).patch_Appname;
                }
                this.View.Model.CreateNewEntryRow(entryKey);
                this.View.Model.SetValue("FShopNo", item["shopID"], index);//门店编号
                this.View.Model.SetValue("FShopName", item["shopName"], index);
                this.View.Model.SetValue("FPatchNo", item["Patch_no"], index);
                this.View.Model.SetValue("FAPPName", appName, index);
                this.View.Model.SetValue("FPatchVersionNo", item["patchVersion"], index);
                this.View.Model.SetValue("FPublishDate", item["implement_time"], index);
                this.View.Model.SetValue("FUpdateDate", item["upgradeTime"], index);
                this.View.Model.SetValue("FHostName", item["hostName"], index);//设备名称
                this.View.Model.SetValue("FHostIP", item["hostIP"], index);//设备IP地址
                this.View.Model.SetValue("FHostMac", item["hostMac"], index);//MAC地址
                this.View.Model.SetValue("FFileName", item["patch_filename"], index);//文件名
                this.View.Model.SetValue("FFileMD5", item["fileMD5"], index);//文件md5
                // The update flag is shown as text: true displays 已更新 and false displays 未更新.
                this.View.Model.SetValue("FIsUpdate", Convert.ToBoolean(item["isupdate"]) ? "已更新" : "未更新", index);//是否更新
                this.View.Model.SetValue("FUpFailReason", item["upfailreason"], index);//失败原因
                index++;
            }
        }

        /// <summary>
        /// Set by GetAppName from the developer parameter and read through PatchServer.
        /// </summary>
        private string _patchServer = "";

        /// <summary>
        /// One element of the "data" array in the app lookup response, filled by Json.NET by
        /// property name.
        /// </summary>
        private class PatchAppInfo
        {
            public int patch_Appid { get; set; }
            public string patch_Appname { get; set; }
        }

        private List<PatchAppInfo> GetAppName()
        {
            List<PatchAppInfo> PatchAppInfoList = new List<PatchAppInfo>();
            try
            {
                // Stored before the URL is built, because PatchServer reads this field.
                this._patchServer = DECommon.GetDevelopParameter(this.Context, "FPlatformUrl");
                // Only null is rejected here. An empty value passes, and PatchServer turns it into
                // "/".
                if (this._patchServer == null)
                {
                    throw new Exception("未配置在线平台地址，请查看金蝶食神开发者参数！");
                  
                }
                var _urlPath = string.Format("{0}PatchFile/Patch/GetPatchAppIdAndName", this.PatchServer);
                var returnIds = HttpHelper.HttpGetString(_urlPath, "text/html;charset=UTF-8", 300000);
                var responseJson = JObject.Parse(returnIds);
                // The response must be JSON with "result" and "data". A missing key throws, and
                // the catch below reports it.
                var result = System.Convert.ToInt32(responseJson["result"].ToString());
                // Only result 1 counts as success. Any other value throws with the raw response in
                // the message.
                if (result == 1)
                {
                    PatchAppInfoList = JsonConvert.DeserializeObject<List<PatchAppInfo>>(responseJson["data"].ToString());
                }
                else
                {
                    throw new Exception($"获取应用程序APPID映射失败：{returnIds}");
                  
                }
                return PatchAppInfoList;
            }
            catch (Exception e)
            {
                // Every failure, including a missing parameter, ends here. The message is shown
                // and null is returned, so binding still goes ahead with numeric app ids.
                this.View.ShowErrMessage(e.Message);
                return null;
            }
        }

        private void RefreshForm()
        {
            this.BindData();
            // The grid is redrawn explicitly after a refresh, because the rows were rebuilt
            // through the model.
            this.View.UpdateView("FEntity");
        }
    }
}
