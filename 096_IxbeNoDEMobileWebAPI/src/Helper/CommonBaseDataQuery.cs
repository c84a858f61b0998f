/*
 * Tells a mobile client which base-data object each requested form field points to. Execute stores
 * the BOS context in a field and then calls SelectBaseData, so the field must be set before that
 * call. For each FormId/FieldId pair, SelectBaseData loads the form metadata and, if the field is
 * a BaseDataField, reads its lookup type and lookup object id. It returns one BaseDataResponse per
 * request item, in input order and with duplicates kept.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using IxbeNo.DE.SCM.App.Core;
using System;
using System.Collections.Generic;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 根据formId和fieldId查询元数据中基础资料
    /// </summary>
    [HotUpdate]
    class CommonBaseDataQuery : MobileApiServiceBase
    {
        /// <summary>
        /// Instance state shared by Execute and SelectBaseData; it holds whatever context the last
        /// Execute call set.
        /// </summary>
        private Context ctx;

        /// <summary>
        /// 入口逻辑
        /// </summary>
        /// <param name="formId">表单标识</param>
        /// <param name="posData">请求的数据posData</param>
        /// <param name="BOSContext">BOS上下文环境</param>
        /// <param name="context">HTTP请求上下文环境</param>
        /// <returns>返回统一的返回结构</returns>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            JSONObject retObj = new JSONObject();
            try
            {
                List<BaseDataArg> lstArg = KDObjectConverter.DeserializeObject<List<BaseDataArg>>(posData);
                ctx = BOSContext;
                List<BaseDataResponse> lstResponse = this.SelectBaseData(lstArg);
                // Success is returned with empty message strings and the list of responses as
                // data.
                retObj = BaseFunc.GetCommonResponse(ResponseCode.Success, lstResponse, "", "");
            }
            catch (Exception ex)
            {
                // Any exception, including a form id whose metadata can't be loaded, fails the
                // whole request with CommonError, the exception message and the stack trace.
                retObj = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError
                    , $"{ex.Message},{ex.StackTrace}");
            }
            return retObj;
        }

        /// <summary>
        /// 获取元数据信息
        /// </summary>
        /// <param name="lstArg"></param>
        /// <returns></returns>
        private List<BaseDataResponse> SelectBaseData(List<BaseDataArg> lstArg)
        {
            List<BaseDataResponse> lstResult = new List<BaseDataResponse>();
            foreach (BaseDataArg arg in lstArg)
            {
                BaseDataResponse r = new BaseDataResponse();
                Kingdee.BOS.Core.Metadata.FormMetadata meta = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(ctx, arg.FormId, true) as Kingdee.BOS.Core.Metadata.FormMetadata;
                // The as-cast gives null when the field is missing or is not a base-data field. In
                // that case the response keeps Type 0 and an empty BaseTypeId.
                Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField field = meta.BusinessInfo.GetField(arg.FieldId) as Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField;
                string id = string.Empty;
                int type = 0;
                if (field != null)
                {
                    type = field.LookUpType;
                    // When the lookup type is BD_B_BASEDATA, the id comes from the lookup object's
                    // FormId; for any other lookup type it comes from LookUpObjectID.
                    if (type.Equals((int)Kingdee.BOS.Core.Enums.BOSEnums.Enu_FieldBusinType.BD_B_BASEDATA))
                    {
                        id = field.LookUpObject.FormId;
                    }
                    else
                    {
                        id = field.LookUpObjectID;
                    }
                }
                r.FormId = arg.FormId;
                r.FieldId = arg.FieldId;
                r.Type = type;
                r.BaseTypeId = id;
                lstResult.Add(r);
            }
            return lstResult;
        }
    }

    /// <summary>
    /// 请求参数
    /// </summary>
    public class BaseDataArg
    {
        /// <summary>
        /// 单据标识
        /// </summary>
        public string FormId { get; set; }
        /// <summary>
        /// 字段标识
        /// </summary>
        public string FieldId { get; set; }
    }

    /// <summary>
    /// 包含基础资料关键信息的返回信息
    /// </summary>
    public class BaseDataResponse
    {
        /// <summary>
        /// 元数据标识
        /// </summary>
        public string FormId { get; set; }
        /// <summary>
        /// 字段标识
        /// </summary>
        public string FieldId { get; set; }
        /// <summary>
        /// 字段类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 基础资料标识
        /// </summary>
        public string BaseTypeId { get; set; }
    }
}
