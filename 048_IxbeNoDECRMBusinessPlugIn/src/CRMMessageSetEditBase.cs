/*
 * Serves as the shared base for bill plug-ins that build warn-solution edit plug-ins and filter
 * models from form metadata. Every metadata lookup goes through GetBizObjectMetaData, which caches
 * results by form id for the life of the plug-in instance. RegisterPlugInProxy reads the
 * FSmsObject open parameter and loads that form's metadata. It creates the plug-ins listed by its
 * WarnForm, gives each one the context, the metadata named by FObjectTypeId and the view, then
 * wraps them in PlugInProxy. CreateListFilterModel picks a report or list filter model from the
 * form's model sub type and initialises it with the form metadata and, for reports, the filter
 * form metadata.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Model.ListFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.Operation;

using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Model.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Warn;
using Kingdee.BOS.Core.Warn.PlugIn;
using Kingdee.BOS.Util;
using BOSEnums = Kingdee.BOS.Core.Enums.BOSEnums;
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// PlugInProxy stays null until RegisterPlugInProxy runs with a non-empty FSmsObject parameter,
    /// so subclasses must call it before using the proxy.
    /// </summary>
    public class CRMMessageSetEditBase : AbstractBillPlugIn
    {
        /// <summary>
        /// Key of the custom open parameter whose value is the form id used to find the warn form.
        /// </summary>
        private const string smsObject = "FSmsObject";

        protected WarnSolutionEditPlugInProxy PlugInProxy { get; set; }
        #region 变量

        /// <summary>
        /// Per-instance cache of form metadata keyed by form id, filled lazily so repeated lookups
        /// of one id hit the metadata service only once.
        /// </summary>
        private Dictionary<string, FormMetadata> dctObjectMetaData = new Dictionary<string, FormMetadata>();

        #endregion 变量

        #region 私有方法

        /// <summary>
        /// Does nothing when FSmsObject is missing or empty, leaving PlugInProxy unchanged.
        /// </summary>
        protected void RegisterPlugInProxy()
        {
            object msgTypeId = this.View.OpenParameter.GetCustomParameter(smsObject);
            if (msgTypeId != null && !StringUtils.IsEmpty(msgTypeId.ToString()))
            {
                FormMetadata meta1 = GetBizObjectMetaData(msgTypeId.ToString());
                // The plug-in list comes from the WarnSolutionEditPlugins of the FSmsObject form,
                // read through its WarnForm.
                List<AbstractWarnSolutionEditPlugIn> plugIns = WarnPlugInHelper.CreateWarnPlugIns<AbstractWarnSolutionEditPlugIn>(((meta1.BusinessInfo.GetForm()) as WarnForm).WarnSolutionEditPlugins);
                FormMetadata meta2 = null;
                // When FObjectTypeId is absent, meta2 stays null and every plug-in receives null
                // metadata.
                string objectId = GetObjectTypeId();
                if (!StringUtils.IsEmpty(objectId))
                {
                    meta2 = GetBizObjectMetaData(objectId);
                }
                // Context is set on each plug-in before the proxy wraps them, so the proxy only
                // ever holds initialised plug-ins.
                foreach (AbstractWarnSolutionEditPlugIn plugIn in plugIns)
                {
                    plugIn.SetContext(this.Context, meta2, this.View);
                }
                PlugInProxy = new WarnSolutionEditPlugInProxy(plugIns);
            }
        }


        /// <summary>
        /// Returns an empty string rather than null when the parameter is missing or blank, so
        /// callers can test it with StringUtils.IsEmpty.
        /// </summary>
        protected string GetObjectTypeId()
        {
            object objectId = this.View.OpenParameter.GetCustomParameter("FObjectTypeId");
            if (objectId != null && !StringUtils.IsEmpty(objectId.ToString()))
            {
                return objectId.ToString();
            }
            return "";
        }

        /// <summary>
        /// 根据元数据创建过滤元数据主体对象
        /// </summary>
        /// <param name="formId">业务对象标识</param>
        /// <param name="filterMetaData"></param>
        /// <returns></returns>
        protected FilterModel CreateListFilterModel(string formid, FilterMetaData filterMetaData)
        {
            // System, tree and move reports get SysReportFilterModel, SQL reports get
            // SQLReportFilterModel, and every other sub type gets ListFilterModel with filterFm
            // left null.
            FilterModel filterModel = null;
            FormMetadata listFm = GetBizObjectMetaData(formid);
            FormMetadata filterFm = null;
            switch (listFm.ModelTypeSubId)
            {
                case BOSEnums.Enu_ModelTypeSub.SysReport:
                case BOSEnums.Enu_ModelTypeSub.SysTreeReport:
                case BOSEnums.Enu_ModelTypeSub.MoveReport:
                    filterFm = GetFilterFormMetadata(listFm);
                    filterModel = new Kingdee.BOS.Model.ReportFilter.SysReportFilterModel();
                    break;
                case BOSEnums.Enu_ModelTypeSub.SQLReport:
                    filterFm = GetFilterFormMetadata(listFm);
                    filterModel = new Kingdee.BOS.Model.ReportFilter.SQLReportFilterModel();
                    break;
                default:
                    filterModel = new ListFilterModel();
                    break;
            }
            // The caller's filter metadata is attached first, before SetContext and InitFieldList
            // run on the model.
            filterModel.FilterObject.FilterMetaData = filterMetaData;

            filterModel.SetContext(Context, listFm.BusinessInfo, listFm.BusinessInfo.GetForm().GetFormServiceProvider(false));
            // For the list case filterFm is null, so fields are initialised from the list metadata
            // alone.
            filterModel.InitFieldList(listFm, filterFm);

            return filterModel;
        }

        /// <summary>
        /// 根据列表业务对象元数据获取对应的过滤元数据
        /// </summary>
        /// <param name="formMetaData"></param>
        /// <returns></returns>
        protected FormMetadata GetFilterFormMetadata(FormMetadata formMetaData)
        {
            string filterFormId = formMetaData.BusinessInfo.GetForm().FilterObject;
            // A null or empty FilterObject falls back to the common filter form BOS_CommonFilter.
            if (filterFormId == null || filterFormId.Length == 0)
            {
                filterFormId = "BOS_CommonFilter";
            }
            return GetBizObjectMetaData(filterFormId);
        }

        /// <summary>
        /// strObjectTypeId must not be null, because Dictionary lookups reject a null key. Whatever
        /// the service returns, including null, is cached and returned on later calls without
        /// asking again.
        /// </summary>
        protected FormMetadata GetBizObjectMetaData(string strObjectTypeId)
        {
            if (dctObjectMetaData.ContainsKey(strObjectTypeId))
            {
                return dctObjectMetaData[strObjectTypeId];
            }

            FormMetadata objectMetaData = MetaDataServiceHelper.GetFormMetaData(this.Context, strObjectTypeId);
            dctObjectMetaData[strObjectTypeId] = objectMetaData;
            return objectMetaData;
        }

        #endregion 私有方法
    }
}
