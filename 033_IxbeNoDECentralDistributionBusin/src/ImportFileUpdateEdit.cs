/*
 * A file-upload dialog that hands the uploaded file's physical server path back to the form that
 * opened it. OK starts disabled and is enabled only after the upload control raises FileChanged
 * with at least one file. The first file's server name is resolved to a path under
 * FileUpLoadServices\UploadFiles and kept in _fullFileName. OK returns that path in a FormResult
 * and closes the dialog; Cancel closes it without returning anything.
 */
using Kingdee.BOS.App;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.JSON;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("文件上传表单插件")]
    public class ImportFileUpdateEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Empty until a file arrives. If the file list is later emptied it keeps the last path,
        /// but OK is disabled then.
        /// </summary>
        private string _fullFileName = string.Empty;

        /// <summary>
        /// 绑定数据事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // OK cannot be pressed before a file has been uploaded.
            View.GetControl("FBtnOK").Enabled = false;
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            if (e.Key.Equals("FFILEUPDATE"))
            {
                // Both properties are set on every custom event from this control, before its
                // event name is checked.
                View.GetControl("FFileUpdate").SetCustomPropertyValue("NeedCallback", true);
                View.GetControl("FFileUpdate").SetCustomPropertyValue("IsRequesting", false);
                if (e.EventName.Equals("FileChanged"))
                {
                    JSONObject result = KDObjectConverter.DeserializeObject<JSONObject>(e.EventArgs);
                    if (result != null)
                    {
                        // NewValue holds a JSON array of file entries; when several files are
                        // uploaded, only the first one is used.
                        JSONArray files = new JSONArray(result["NewValue"].ToString());
                        if (files.Count > 0)
                        {
                            string serverFileName = (files[0] as Dictionary<string, object>)["ServerFileName"].ToString();
                            _fullFileName = GetFullFileName(serverFileName);
                            View.GetControl("FBtnOK").Enabled = true;
                        }
                        else
                        {
                            View.GetControl("FBtnOK").Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 按钮
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            //执行
            if (e.Key.Equals("FBTNOK"))
            {
                View.ReturnToParentWindow(new FormResult(this._fullFileName));
                View.Close();
            }
            else if (e.Key.Equals("FBTNCANCEL"))
            {
                View.Close();
            }
        }

        /// <summary>
        /// 获取附件实际存储路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetFullFileName(string fileName)
        {             
            string filePath = "FileUpLoadServices\\UploadFiles";
            // PathUtils joins the relative upload folder and the server file name into a physical
            // path on the server.
            return PathUtils.GetPhysicalPath(filePath, fileName);      
        }
    }
}
