/*
 * Embeds a price list for the allotment price form inside this form's FPanelPriceList panel and
 * narrows it with a SQL filter. OnInitialize reads the caller's open parameters and turns them
 * into that filter through getsFilter. AddOnInvListForm then shows the list under a fresh page id
 * and forwards the filter and the other settings as custom parameters. CustomEvents uses that
 * stored page id to reach the embedded list when a CLOSEWINDOWBYSUM event arrives. The event can
 * only reach the list if OnInitialize has already run and set PriceListPageId.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.KDThread;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class SearchPriceList : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Holds the caller's QueryFilter with the getsFilter conditions appended after it, and is
        /// sent to the embedded list as QueryFilter.
        /// </summary>
        string sFixFilter = "";
        /// <summary>
        /// Empty until AddOnInvListForm assigns a new GUID; CustomEvents looks the embedded list
        /// view up by this id.
        /// </summary>
        string PriceListPageId = "";

        /// <summary>
        /// 查询模式：查询价目表创建/显示，用于序时簿显示价目表
        /// </summary>
        int queryMode = 0;

        /// <summary>
        /// 返回数据模式,0:关闭窗口时传值
        /// </summary>
        int returnDataMode = 0;

        /// <summary>
        /// Stays 0 when OrgId is absent or blank; it is forwarded as QueryOrgId.
        /// </summary>
        long qOrgId = 0;

        /// <summary>
        /// 来源单据ID
        /// </summary>
        long lSourceID = 0;

        long lMaterialID = 0;

        long lReqOrgID = 0;

        long lDistributionOrgId = 0;

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            // Each parameter is null-checked before conversion, so a parameter the caller did not
            // pass leaves its field at the default shown above.
            object paraMaterialMasterID = this.View.OpenParameter.GetCustomParameter("MaterialMasterID");
            object paraReqOrgID = this.View.OpenParameter.GetCustomParameter("ReqOrgID");
            object paraDistributionOrgId = this.View.OpenParameter.GetCustomParameter("DistributionOrgId");
            object paraApplicationDate = this.View.OpenParameter.GetCustomParameter("ApplicationDate");
            object paraQueryMode = this.View.OpenParameter.GetCustomParameter("QueryMode");
            object paraNeedReturnData = this.View.OpenParameter.GetCustomParameter("NeedReturnData");//是否返回数据
            object paraQueryFilter = this.View.OpenParameter.GetCustomParameter("QueryFilter");
            object paraOrgId = this.View.OpenParameter.GetCustomParameter("OrgId");
            object paraSourceID = this.View.OpenParameter.GetCustomParameter("SourceID");

            if (paraQueryMode != null)
                queryMode = Convert.ToInt32(paraQueryMode);
            if (paraNeedReturnData != null)
                returnDataMode = Convert.ToInt32(paraNeedReturnData);
            // Blank strings are skipped because Convert.ToInt64 throws a FormatException on
            // whitespace.
            if (paraOrgId != null && !string.IsNullOrWhiteSpace(paraOrgId.ToString()))
                qOrgId = Convert.ToInt64(paraOrgId);


            if (paraQueryMode != null)
                queryMode = Convert.ToInt32(paraQueryMode);
            if (paraSourceID != null)
                lSourceID = Convert.ToInt64(paraSourceID);
            if (paraQueryFilter != null)
                sFixFilter = paraQueryFilter.ToString();
            // The material, requesting org, distribution org and date parameters are never stored
            // in fields; they only shape the filter text.
            sFixFilter += getsFilter(paraMaterialMasterID, paraReqOrgID, paraDistributionOrgId, paraApplicationDate);

            // Every value is sent as a string, so absent numeric parameters arrive as "0" rather
            // than being left out.
            Dictionary<string, string> parames = new Dictionary<string, string>();
            parames["QueryFilter"] = sFixFilter;
            parames["QueryPage"] = View.PageId;
            parames["NeedReturnData"] = returnDataMode.ToString();
            parames["QueryOrgId"] = qOrgId.ToString();
            parames["QueryMode"] = queryMode.ToString();
            parames["SourceID"] = lSourceID.ToString();
            AddOnInvListForm("DE_SCMS_AllotPrice", "FPanelPriceList", parames);
            
        }

        /// <summary>
        /// 响应自定义事件
        /// </summary>
        /// <param name="e"></param>
        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);

            // Upper-casing makes the event name match regardless of case; any other event name
            // falls through and does nothing.
            switch (e.EventName.ToUpper())
            {
                case "CLOSEWINDOWBYSUM":
                    View.Close();//关闭当前窗体
                    // The cast holds because AddOnInvListForm opened the page with a
                    // ListShowParameter.
                    IListView listView = (IListView)View.GetView(PriceListPageId);
                    listView.SendDynamicFormAction(this.View);
                    break;
            }
        }

        /// <summary>
        /// IsFromPriceList is always added first, then every entry of dicParam is copied across; a
        /// null dicParam just skips the copy.
        /// </summary>
        private void AddOnInvListForm(string FormId, string TagetKey, Dictionary<string, string> dicParam = null)
        {
            DynamicFormShowParameter ff = new ListShowParameter();
            ff.FormId = FormId;
            ff.OpenStyle.TagetKey = TagetKey;
            ff.OpenStyle.ShowType = ShowType.InContainer;
            // A new GUID on every call replaces the previous id, so CustomEvents only ever reaches
            // the most recently shown list.
            PriceListPageId = Guid.NewGuid().ToString();
            ff.PageId = PriceListPageId;
            ff.CustomParams.Add("IsFromPriceList", "True");
            if (dicParam != null)
            {
                foreach (string key in dicParam.Keys)
                {
                    ff.CustomParams.Add(key, dicParam[key]);
                }
            }
            this.View.ShowForm(ff);
        }


        /// <summary>
        /// Always starts with the document and forbid status conditions, and when a material master
        /// is given, adds a material match in front of them. For example, material master 100 and
        /// requesting org 200 give "t1.FMATERIALID IN (… FMASTERID = 100) AND …status… AND ( t0.FID
        /// IN (stores 200 UNION ALL store types of org 200) OR unlimited ) ".
        /// </summary>
        private string getsFilter(object paraMaterialMasterID, object paraReqOrgID, object paraDistributionOrgId, object paraApplicationDate)
        {
            string strFilter = "";
            if (paraMaterialMasterID != null)
            {
                // Convert.ToInt32 throws an OverflowException for ids above Int32.MaxValue, so
                // larger ids fail here.
                strFilter += string.Format("t1.FMATERIALID IN (SELECT FMATERIALID FROM T_BD_MATERIAL WHERE FMASTERID = {0}) AND T0.FDOCUMENTSTATUS = 'C' AND T0.FFORBIDSTATUS = 'A'", Convert.ToInt32(paraMaterialMasterID).ToString());
            }
            else
            {
                strFilter += " T0.FDOCUMENTSTATUS = 'C' AND T0.FFORBIDSTATUS = 'A' ";
            }

            if (paraReqOrgID != null)
            {
                strFilter += " AND (";

                //适用门店
                strFilter += string.Format(" t0.FID IN (SELECT FID FROM T_SCMS_APPLYSTORES WHERE FStoresID = {0} ", Convert.ToInt32(paraReqOrgID).ToString());
                strFilter += " UNION ALL ";
                strFilter += " SELECT FID FROM T_SCMS_APPLYSTORES WHERE FStoresTypeID IN ";
                strFilter += " (";
                strFilter += " SELECT B.FSHOPTYPE FROM pos_sysset A INNER JOIN psm_coms B ON A.FID = B.FID ";
                strFilter += string.Format(" WHERE A.FUSEORGID = {0})", Convert.ToInt32(paraReqOrgID).ToString());
                strFilter += " ) ";

                //未限制门店
                strFilter += " OR T0.FLIMITSTORES = '' OR T0.FLIMITSTORES = 0 ";

                strFilter += " ) ";
            }

            if (paraDistributionOrgId != null)
                strFilter += string.Format("AND t0.FALLOTORGID = {0}", Convert.ToInt32(paraDistributionOrgId).ToString());

            if (paraApplicationDate != null)
                strFilter += string.Format("AND '{0}' BETWEEN t0.FEFFECTIVEDATE AND T0.FEXPIRYDATE", Convert.ToDateTime(paraApplicationDate).ToString("yyyy-MM-dd"));

            return strFilter;
        }
    }

   
}
