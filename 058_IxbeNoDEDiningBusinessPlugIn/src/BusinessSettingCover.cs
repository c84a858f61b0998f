/*
 * Container form that reads its custom open parameters (QueryMode, NeedReturnData, QueryFilter,
 * OrgId, SourceID) into typed fields. Fields keep 0 or "" when a parameter is absent. The form
 * then embeds the list form DE_TALNOVEL_BusinessSet in the FBusinessSet container. The values are
 * passed back on as strings, together with this page's PageId and IsFromCover=True. All of this
 * happens in OnInitialize.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class BusinessSettingCover : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Stays 0 when the QueryMode parameter is absent.
        /// </summary>
        private int queryMode;
        private int returnDataMode;
        /// <summary>
        /// Stays 0 when OrgId is missing or only whitespace.
        /// </summary>
        private long qOrgId;
        private long lSourceID;
        /// <summary>
        /// Starts as "" rather than null, so QueryFilter is always passed as a string.
        /// </summary>
        private string sFixFilter = "";
        /// <summary>
        /// Receives a fresh GUID each time AddOnInvListForm shows the list; it is used as the
        /// embedded page's PageId.
        /// </summary>
        private string CoverPageId = "";
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            Object objMode = View.OpenParameter.GetCustomParameter("QueryMode");
            Object objNeedData = View.OpenParameter.GetCustomParameter("NeedReturnData");
            Object objFilter = View.OpenParameter.GetCustomParameter("QueryFilter");
            Object OrgId = View.OpenParameter.GetCustomParameter("OrgId");
            Object MainOrgId = View.OpenParameter.GetCustomParameter("SourceID");
            if (objMode != null)
            {
                queryMode = Convert.ToInt32(objMode);
            }
            if (objNeedData != null)
            {
                returnDataMode = Convert.ToInt32(objNeedData);
            }
            // The whitespace check matters because Convert.ToInt64 on a blank string throws
            // FormatException. QueryMode, NeedReturnData and SourceID have no such check, so their
            // values must be numeric when present.
            if (OrgId != null && !string.IsNullOrWhiteSpace(OrgId.ToString()))
            {
                qOrgId = Convert.ToInt64(OrgId);
            }
            if (objMode != null)
            {
                queryMode = Convert.ToInt32(objMode);
            }
            if (MainOrgId != null)
            {
                lSourceID = Convert.ToInt64(MainOrgId);
            }
            if (objFilter != null)
            {
                sFixFilter = objFilter.ToString();
            }
            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            dicParam["QueryFilter"] = sFixFilter;
            // QueryPage carries this cover's own PageId to the embedded list.
            dicParam["QueryPage"] = View.PageId;
            dicParam["NeedReturnData"] = returnDataMode.ToString();
            dicParam["QueryOrgId"] = qOrgId.ToString();
            dicParam["QueryMode"] = queryMode.ToString();
            dicParam["SourceID"] = lSourceID.ToString();
            this.AddOnInvListForm("DE_TALNOVEL_BusinessSet", "FBusinessSet", dicParam);
        }
        /// <summary>
        /// Builds a ListShowParameter for DE_TALNOVEL_BusinessSet, shown InContainer inside the
        /// FBusinessSet control. It copies every dicParam entry into CustomParams after
        /// IsFromCover.
        /// </summary>
        private void AddOnInvListForm(string FormId,string TagetKey,Dictionary<string,string>dicParam=null)
        {
            DynamicFormShowParameter parameter = new ListShowParameter(); 
            parameter.FormId = "DE_TALNOVEL_BusinessSet";
            parameter.OpenStyle.TagetKey = "FBusinessSet";
            parameter.OpenStyle.ShowType = ShowType.InContainer;
            // A new GUID per call gives every embedded list instance its own page id.
            this.CoverPageId = Guid.NewGuid().ToString();
            parameter.PageId = CoverPageId;
            parameter.CustomParams.Add("IsFromCover", "True");         
            if (dicParam != null)
            {
                foreach (string key in dicParam.Keys)
                {
                    parameter.CustomParams.Add(key, dicParam[key]);
                }
            }
            this.View.ShowForm(parameter);
        }
    }
}
