/*
 * Lists the store upgrade patches offered by the online patch platform and lets the user mark one
 * as the current patch in sys_currentpatch. On load and on refresh, BindData gets the list over
 * HTTP from GetPatchData, reads the current patch number from the database, and rebuilds the
 * FEntity grid with the current patch first. Publishing goes through PublishPatch, which takes the
 * single checked grid row and replaces the sys_currentpatch row in one transaction before the grid
 * is rebuilt. GetPatchData fills the shared server URL and app id fields that its request URL is
 * built from, so those fields hold values only after it has run.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店自动升级补丁管理插件
    /// </summary>
    [Description("门店自动升级补丁管理插件")]
    public class JALMEREN_PatchManage : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Raw platform URL as read by GetPatchData; it is read back through PatchServer so the
        /// trailing slash is present.
        /// </summary>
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

        /// <summary>
        /// Platform app id, sent as the orgId query value; GetPatchData sets it before each
        /// request.
        /// </summary>
        private string _appId = "";
        public string AppID
        {
            get
            {
                return _appId;
            }
            private set
            {
                _appId = value;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            // Keys are upper-cased before matching, so tbPublish and TBPUBLISH select the same
            // branch.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBPUBLISH":
                    // The grid is rebuilt and the success message shown only when the publish
                    // committed; otherwise PublishPatch has already shown its own warning or
                    // error.
                    if (!PublishPatch())
                    {
                        return;
                    }
                    // Rebuilding re-reads sys_currentpatch, so the status column reflects the row
                    // just inserted.
                    RefreshForm();
                    View.ShowMessage("发布成功！");
                    break;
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

        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            base.EntityRowDoubleClick(e);
            // Reads the double-clicked row by its index and hands its six fields to the
            // JALMEREN_PatchDetail form as string parameters, passing null values as empty
            // strings; the form opens modally.
            DynamicObject entityDataObject = View.Model.GetEntityDataObject((Entity)View.BillBusinessInfo.GetEntryEntity("FEntity"), e.Row);
            DynamicFormShowParameter dynamicFormShowParameter = new DynamicFormShowParameter();
            dynamicFormShowParameter.FormId = "JALMEREN_PatchDetail";
            dynamicFormShowParameter.OpenStyle.ShowType = ShowType.Modal;
            dynamicFormShowParameter.SyncCallBackAction = false;
            dynamicFormShowParameter.CustomParams.Add("FPatchNo", entityDataObject["FPatchNo"] == null ? "" : entityDataObject["FPatchNo"].ToString());
            dynamicFormShowParameter.CustomParams.Add("FPatchName", entityDataObject["FPatchName"] == null ? "" : entityDataObject["FPatchName"].ToString());
            dynamicFormShowParameter.CustomParams.Add("FPrePatchNo", entityDataObject["FPrePatchNo"] == null ? "" : entityDataObject["FPrePatchNo"].ToString());
            dynamicFormShowParameter.CustomParams.Add("FPublishDate", entityDataObject["FPublishDate"] == null ? "" : entityDataObject["FPublishDate"].ToString());
            dynamicFormShowParameter.CustomParams.Add("FContents", entityDataObject["FContents"] == null ? "" : entityDataObject["FContents"].ToString());
            dynamicFormShowParameter.CustomParams.Add("FPublishStatus", entityDataObject["FPublishStatus"] == null ? "" : entityDataObject["FPublishStatus"].ToString());
            View.ShowForm(dynamicFormShowParameter, null);
        }

        private void BindData()
        {
            List<Sys_PatchInfo> patchData = GetPatchData();
            // On a failed or empty fetch the grid is left exactly as it was, because the return
            // comes before the rows are cleared; GetPatchData has already shown any error.
            if (patchData == null || patchData.Count == 0)
            {
                return;
            }

            // Only one current patch number is read; if no server entry has that number, every row
            // ends up marked 未发布.
            string sql = "SELECT TOP 1 patch_no FROM sys_currentpatch";
            string patchNo = DBUtils.ExecuteScalar<string>(base.Context, sql, "");
            // Clearing first keeps row positions in step with index, which starts at 0 and goes up
            // by one for each row AddEntityRow creates.
            View.Model.DeleteEntryData("FEntity");
            int index = 0;
            // Example: a server list A, B, C with current patch B gives rows B (已发布), then A and C
            // (未发布); the loop skips B by its number so it is not added twice.
            Sys_PatchInfo sys_PatchInfo = patchData.FirstOrDefault((Sys_PatchInfo x) => x.patch_no == patchNo);
            if (sys_PatchInfo != null)
            {
                sys_PatchInfo.publishStatus = "已发布";
                AddEntityRow(sys_PatchInfo, index);
                index++;
            }
            foreach (Sys_PatchInfo item in patchData)
            {
                if (!(item.patch_no == patchNo))
                {
                    item.publishStatus = "未发布";
                    AddEntityRow(item, index);
                    index++;
                }
            }
        }

        /// <summary>
        /// Appends an empty row and fills it at the given index; this index must equal the new
        /// row's position, which holds because BindData clears the entry and counts from 0.
        /// </summary>
        private void AddEntityRow(Sys_PatchInfo value, int index)
        {
            View.Model.CreateNewEntryRow("FEntity");
            View.Model.SetValue("FPatchNo", value.patch_no, index);
            View.Model.SetValue("FPatchName", value.patch_name, index);
            View.Model.SetValue("FPrePatchNo", value.prepatch_no, index);
            View.Model.SetValue("FPublishDate", value.publish_date, index);
            View.Model.SetValue("FContents", value.patch_content, index);
            View.Model.SetValue("FPublishStatus", value.publishStatus, index);
        }

        /// <summary>
        /// Returns the server's patch list for this platform build. It returns null after showing
        /// an error when a parameter is missing, the request fails, or the reply's result is not 1.
        /// </summary>
        private List<Sys_PatchInfo> GetPatchData()
        {
            try
            {
                _patchServer = DECommon.GetDevelopParameter(base.Context, "FPlatformUrl");

                if (_patchServer == null)
                {
                    throw new Exception("未配置在线平台地址，请查看金蝶食神开发者参数！");
                }

                _appId = DECommon.GetDevelopParameter(base.Context, "FPlatformAppID");

                if (_appId == null)
                {
                    throw new Exception("未配置在线平台AppID，请查看金蝶食神开发者参数！");
                }

                string productVersion = CommonServiceHelper.GetProductVersion(base.Context);
                string[] versionParts = productVersion.Split(new char[1]
                {
                '.'
                });
                if (versionParts != null && versionParts.Length > 2)
                {
                    productVersion = $"{versionParts[0]}.{versionParts[1]}";
                }

                // The request path takes the app id as orgId and the shortened version as
                // cloudVer.
                string requestUrl = $"{PatchServer}PatchFile/Patch/Select?orgId={AppID}&cloudVer={productVersion}";
                string response = HttpHelper.HttpGetString(requestUrl);
                JObject jObject = JObject.Parse(response);
                int resultCode = Convert.ToInt32(jObject["result"].ToString());
                // The reply wraps the list in data; only result 1 counts as success, and any other
                // reply is raised with its full text as the message.
                if (resultCode == 1)
                {
                    return JsonConvert.DeserializeObject<List<Sys_PatchInfo>>(jObject["data"].ToString());
                }

                throw new Exception(response);
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-parameter cases above, ends here with a
                // null result that BindData treats as nothing to show.
                View.ShowErrMessage(ex.Message, "获取补丁信息失败！");
                return null;
            }
        }

        private void RefreshForm()
        {
            BindData();
            // UpdateView makes the rebuilt rows visible on the client.
            View.UpdateView("FEntity");
        }

        /// <summary>
        /// Requires exactly one checked row. A second checked row stops the scan with a warning,
        /// and no checked row also gives a warning; in both cases it returns false without touching
        /// the database.
        /// </summary>
        private bool PublishPatch()
        {
            string fp = "";
            string fpn = "";
            bool hasSelected = false;
            DynamicObjectCollection entityCollection = GetEntityCollection();
            foreach (DynamicObject item in entityCollection)
            {
                if (Convert.ToBoolean(item["FSelected"]))
                {
                    if (hasSelected)
                    {
                        View.ShowWarnningMessage("仅允许选择一个补丁发布！", "", MessageBoxOptions.OK);
                        return false;
                    }
                    hasSelected = true;
                    fp = item["FPatchNo"].ToString();
                    fpn = item["FPatchName"].ToString();
                }
            }
            if (!hasSelected)
            {
                View.ShowWarnningMessage("请选择发布的补丁！", "", MessageBoxOptions.OK);
                return false;
            }
            // The three statements run as one batch inside a transaction: the previous current
            // patch is removed, the chosen one is inserted with the current server time, and
            // sys_patchstatus is emptied, leaving the chosen patch as the only row in
            // sys_currentpatch.
            using (KDTransactionScope kDTransactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("DELETE FROM sys_currentpatch");
                    sb.AppendLine($"INSERT INTO sys_currentpatch(patch_no, implement_time, patch_name) values(@PatchNo, '{DateTime.Now}', @PatchName)");
                    sb.AppendLine("DELETE FROM sys_patchstatus");
                    List<SqlParam> paramList = new List<SqlParam>();
                    paramList.Add(new SqlParam("@PatchNo", KDDbType.String, fp));
                    paramList.Add(new SqlParam("@PatchName", KDDbType.String, fpn));
                    DBUtils.Execute(base.Context, sb.ToString(), paramList);
                    // Without Complete the scope rolls back when disposed, which is what happens
                    // when Execute throws and the catch returns false.
                    kDTransactionScope.Complete();
                    return true;
                }
                catch (Exception ex)
                {
                    View.ShowErrMessage(ex.Message, "发布失败！");
                    return false;
                }
            }
        }

        private DynamicObjectCollection GetEntityCollection()
        {
            EntryEntity entryEntity = View.BillBusinessInfo.GetEntryEntity("FEntity");
            return View.Model.GetEntityDataObject(entryEntity);
        }
    }
    /// <summary>
    /// Deserialization target for each entry of the platform's data array; BindData fills in
    /// publishStatus to label the grid rows.
    /// </summary>
    internal class Sys_PatchInfo
    {
        public long patch_id;

        public string patch_no;

        public string patch_name;

        public string prepatch_no;

        public string publish_date;

        public string patch_content;

        public byte patch_type;

        public char patch_orgtype;

        public string patch_cloudver;

        public string publishStatus;
    }
}
