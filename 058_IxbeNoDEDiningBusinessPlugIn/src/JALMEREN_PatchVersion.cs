/*
 * Shows, for each store, the applied patch and the program versions its devices report, with app
 * ids turned into names taken from the patch platform. BindData clears the FEntity grid and runs
 * two query passes that share one row counter, so the second pass appends after the first. Each
 * pass fetches the id-to-name map through GetAppName. GetAppName reads the platform URL into the
 * shared _patchServer field, and when it cannot get the map it shows an error and returns null.
 * Refresh repeats the whole rebuild.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.O2O;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店设备补丁版本查询插件
    /// </summary>
    [Description("门店设备补丁版本查询插件")]
    public class JALMEREN_PatchVersion : AbstractDynamicFormPlugIn
    {
        private string _patchServer = "";
        public string PatchServer
        {
            get
            {
                if (!_patchServer.EndsWith("/"))
                {
                    return _patchServer + "/";
                }

                return _patchServer;
            }
            private set
            {
                _patchServer = value;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBREFRESH":
                    RefreshForm();
                    break;
                default:
                    break;
            }
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            BindData();
        }

        private void BindData()
        {
            string entryKey = "FEntity";
            View.Model.DeleteEntryData(entryKey);
            int index = 0;
            // index is passed by reference so the second query continues the numbering: if the
            // first pass adds 3 rows, the second fills indexes 3 onward.
            BindData(ref index, entryKey);
            BindDataV2(ref index, entryKey);
        }

        private void BindData(ref int index, string entryKey)
        {
            List<PatchAppInfo> appName = GetAppName();
            // The inner query groups version records by shop, host MAC, host IP and app id and
            // keeps the highest shopP_id in each group, so each device and app gives its newest
            // record. Groups whose shopP_id values are all null find no join match and are dropped
            // by the final filter.
            string sql = $"\r\nSELECT spv.shopID, spv.shopName ,spv.Patch_no ,spv.implement_time ,sppv.patch_appid, sppv.patchVersion, sppv.upgradeTime from sys_shopPatchVer spv \r\nleft join\r\n(select shopId , Max(shopP_id)  shopP_id from  sys_PatchProgramVersion   group by shopId , hostMac, hostIP ,patch_appId) spp\r\non  spv.shopid = spp.shopid\r\nleft join \r\nsys_PatchProgramVersion sppv on spp.shopId = sppv.shopId and spp.shopP_id = sppv.shopP_id \r\nwhere sppv.shopp_Id is not null";
            DynamicObjectCollection versionRows = DBUtils.ExecuteDynamicObject(base.Context, sql);
            foreach (DynamicObject item in versionRows)
            {
                // Falls back to the numeric app id as text when the name map is null, empty, or
                // has no entry for that id.
                string value = Convert.ToInt32(item["patch_appid"]).ToString();
                if (appName != null && appName.Count > 0 && appName.FirstOrDefault((PatchAppInfo x) => x.patch_Appid == Convert.ToInt32(item["patch_appid"])) != null)
                {
                    value = appName.FirstOrDefault((PatchAppInfo x) => x.patch_Appid == Convert.ToInt32(item["patch_appid"])).patch_Appname;
                }
                // Each row is created and then filled at the current index, so index must be
                // advanced after every row.
                View.Model.CreateNewEntryRow(entryKey);
                View.Model.SetValue("FShopNo", item["shopID"], index);
                View.Model.SetValue("FShopName", item["shopName"], index);
                View.Model.SetValue("FPatchNo", item["Patch_no"], index);
                View.Model.SetValue("FAPPName", value, index);
                View.Model.SetValue("FPatchVersionNo", item["patchVersion"], index);
                View.Model.SetValue("FPublishDate", item["implement_time"], index);
                View.Model.SetValue("FUpdateDate", item["upgradeTime"], index);
                index++;
            }
        }

        private void BindDataV2(ref int index, string entryKey)
        {
            List<PatchAppInfo> appName = GetAppName();
            // Uses the same grouping as the first pass but takes the highest p_id and joins on
            // p_id. The filter keeps only records whose shopp_Id is null, so no record shown here
            // was already shown by the first pass, which requires it to be non-null.
            string sql = $"\r\nSELECT spv.shopID, spv.shopName ,spv.Patch_no ,spv.implement_time ,sppv.patch_appid, sppv.patchVersion, sppv.upgradeTime from sys_shopPatchVer spv \r\nleft join\r\n(select shopId , Max(p_id)  shopP_id from  sys_PatchProgramVersion   group by shopId , hostMac, hostIP ,patch_appId) spp\r\non  spv.shopid = spp.shopid\r\nleft join \r\nsys_PatchProgramVersion sppv on spp.shopId = sppv.shopId and spp.shopP_id = sppv.p_id \r\nwhere sppv.shopp_Id is null and sppv.p_id is not null";
            DynamicObjectCollection versionRows = DBUtils.ExecuteDynamicObject(base.Context, sql);
            foreach (DynamicObject item in versionRows)
            {
                string value = Convert.ToInt32(item["patch_appid"]).ToString();
                // Same name lookup and numeric fallback as in the first pass.
                if (appName != null && appName.Count > 0 && appName.FirstOrDefault((PatchAppInfo x) => x.patch_Appid == Convert.ToInt32(item["patch_appid"])) != null)
                {
                    value = appName.FirstOrDefault((PatchAppInfo x) => x.patch_Appid == Convert.ToInt32(item["patch_appid"])).patch_Appname;
                }
                View.Model.CreateNewEntryRow(entryKey);
                View.Model.SetValue("FShopNo", item["shopID"], index);
                View.Model.SetValue("FShopName", item["shopName"], index);
                View.Model.SetValue("FPatchNo", item["Patch_no"], index);
                View.Model.SetValue("FAPPName", value, index);
                View.Model.SetValue("FPatchVersionNo", item["patchVersion"], index);
                View.Model.SetValue("FPublishDate", item["implement_time"], index);
                View.Model.SetValue("FUpdateDate", item["upgradeTime"], index);
                index++;
            }
        }

        /// <summary>
        /// Called once per pass, so each refresh requests the map twice, and a failure shows its
        /// message twice.
        /// </summary>
        private List<PatchAppInfo> GetAppName()
        {
            List<PatchAppInfo> result = new List<PatchAppInfo>();
            try
            {
                _patchServer = DECommon.GetDevelopParameter(base.Context, "FPlatformUrl");

                if (_patchServer == null)
                {
                    throw new Exception("未配置在线平台地址，请查看金蝶食神开发者参数！");
                }

                string requestUrl = $"{PatchServer}PatchFile/Patch/GetPatchAppIdAndName";
                string response = HttpHelper.HttpGetString(requestUrl);
                JObject jObject = JObject.Parse(response);
                int resultCode = Convert.ToInt32(jObject["result"].ToString());
                if (resultCode == 1)
                {
                    result = JsonConvert.DeserializeObject<List<PatchAppInfo>>(jObject["data"].ToString());
                    return result;
                }

                // Any reply whose result is not 1 is reported with its full text after the prefix.
                throw new Exception(@"获取应用程序APPID映射失败：" + response);
            }
            catch (Exception ex)
            {
                // Returning null makes the passes show numeric app ids instead of names.
                View.ShowErrMessage(ex.Message, "");
                return null;
            }
        }

        private void RefreshForm()
        {
            BindData();
            View.UpdateView("FEntity");
        }

        /// <summary>
        /// Shape of each entry in the platform's data array.
        /// </summary>
        private class PatchAppInfo
        {
            public int patch_Appid { get; set; }
            public string patch_Appname { get; set; }
        }
    }
}
