/*
 * Answers a mobile query for the auxiliary properties of a set of materials in one organization.
 * Execute checks and deserializes posData into RequestPosData and builds a MobileAuxService from
 * the distinct material ids. It then reads that service's per-material property details and its
 * per-material value combinations. GetResult merges the two dictionaries into a JSON array with
 * one entry per material, and GetvalueType turns the value-type enum into the string codes the
 * client receives.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API;
using IxbeNo.DE.Mobile.Web.API.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    public class AuxPropertyQuery : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // Blank or whitespace-only posData is rejected with InvalidParam before any
            // deserialization is tried.
            if (string.IsNullOrWhiteSpace(posData))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, $"参数posData不允许为空");
            }
            RequestPosData requestPosData = null;
            try
            {
                // Malformed JSON is caught here and returned as CommonError with the exception
                // message, so it never reaches the aux service.
                requestPosData = KDObjectConverter.DeserializeObject<RequestPosData>(posData);
            }
            catch (Exception ex)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, $"反序列化posData出错:{ex.Message}");
            }

            // Distinct means a material id sent twice is looked up only once, so the response has
            // one entry per unique id.
            IxbeNo.DE.App.Mobile.Core.MobileAuxService aux = new IxbeNo.DE.App.Mobile.Core.MobileAuxService(BOSContext, requestPosData.OrgId, requestPosData.MaterialMasterIds.Distinct().ToList());
            var materialConbineDict = aux.AuxDetailDict;
            var listCombination = aux.GetMaterialAuxCombination();
            // A null or empty detail dictionary still returns the Success code, but with an empty
            // array and the DataNotFound message. Clients must therefore check the data, not only
            // the code.
            if (materialConbineDict != null && materialConbineDict.Count > 0)
            {
                var result = GetResult(materialConbineDict, listCombination);
                return BaseFunc.GetCommonResponse(ResponseCode.Success, result, ResponseMessage.Success);
            }
            else
            {
                return BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound);
            }
        }

        private JSONArray GetResult(Dictionary<long, List<Common.BusinessEntity.MobAuxDetail>> auxDetailDict, Dictionary<long, List<Common.BusinessEntity.MobAuxCombination>> auxCombinationDict)
        {
            // Builds one object per material, holding FMasterId, FAuxProps (each property with its
            // allowed values) and FComboAuxProps (the permitted value combinations).
            JSONArray materialAuxPropDict = new JSONArray();
            foreach (var item in auxDetailDict)
            {
                JSONObject jsonAuxPropDetails = new JSONObject();
                jsonAuxPropDetails.Put("FMasterId", item.Key);
                JSONArray jsonAuxArray = new JSONArray();
                foreach (var auxDetail in item.Value)
                {
                    var comItems = new List<Common.BusinessEntity.MobAuxCombinationItem>();
                    if (auxCombinationDict.ContainsKey(item.Key))
                    {
                        // Flattens every item of every combination group for this material, so the
                        // filter below can ask whether a given property/value pair appears in any
                        // combination.
                        comItems = auxCombinationDict[item.Key].SelectMany(e => e.MobAuxCombinationItem).ToList();
                    }
                    JSONObject jsonAuxDetail = new JSONObject();
                    jsonAuxDetail.Put("FId", auxDetail.Id);
                    jsonAuxDetail.Put("FNumber", auxDetail.Number);
                    jsonAuxDetail.Put("FFlexNumber", auxDetail.AuxKey);
                    jsonAuxDetail.Put("FName", auxDetail.Name);
                    jsonAuxDetail.Put("FIsEnableValue", auxDetail.IsEnableValue);
                    jsonAuxDetail.Put("FIsComControl", auxDetail.IsEnableCombination);
                    // The enum is sent as a string code, not as its numeric value.
                    jsonAuxDetail.Put("FValueType", GetvalueType(auxDetail.ValueType));
                    jsonAuxDetail.Put("FDataStrMaxLen", auxDetail.DataStrMaxLen);
                    jsonAuxDetail.Put("FDefaultValue", auxDetail.DefaultValue);
                    JSONArray jsonArrayValues = new JSONArray();
                    foreach (var value in auxDetail.Values)
                    {
                        // With combination control on, a value is listed only if some combination
                        // uses it for this property. Example: property 5 has values A, B and C,
                        // and the combinations use only A and C, so FValues holds A and C.
                        if (auxDetail.IsEnableCombination)
                        {
                            if (comItems.Exists(e => (e.AuxId == auxDetail.Id && e.MobAuxValue.Id == value.Id)))
                            {
                                JSONObject jsonAuxValue = new JSONObject();
                                jsonAuxValue.Put("FId", value.Id);
                                jsonAuxValue.Put("FNumber", value.Number);
                                jsonAuxValue.Put("FName", value.Name);
                                jsonArrayValues.Add(jsonAuxValue);
                            }
                        }
                        else
                        {
                            // Without combination control, every value of the property is listed.
                            JSONObject jsonAuxValue = new JSONObject();
                            jsonAuxValue.Put("FId", value.Id);
                            jsonAuxValue.Put("FNumber", value.Number);
                            jsonAuxValue.Put("FName", value.Name);
                            jsonArrayValues.Add(jsonAuxValue);
                        }
                    }
                    jsonAuxDetail.Put("FValues", jsonArrayValues);
                    jsonAuxArray.Add(jsonAuxDetail);
                }
                jsonAuxPropDetails.Put("FAuxProps", jsonAuxArray);
                JSONArray jsonArrayCombine = new JSONArray();
                // Each combination group becomes one object keyed by the property id as a string,
                // for example {"5":{value A},"7":{value X}}. A material with no combinations gets
                // an empty FComboAuxProps array.
                if (auxCombinationDict.ContainsKey(item.Key))
                {
                    var materialCombineList = auxCombinationDict[item.Key];
                    foreach (var comGroup in materialCombineList)
                    {
                        JSONObject combineGroup = new JSONObject();
                        foreach (var comItem in comGroup.MobAuxCombinationItem)
                        {
                            JSONObject jsonAuxValue = new JSONObject();
                            jsonAuxValue.Put("FId", comItem.MobAuxValue.Id);
                            jsonAuxValue.Put("FNumber", comItem.MobAuxValue.Number);
                            jsonAuxValue.Put("FName", comItem.MobAuxValue.Name);
                            combineGroup.Put(Convert.ToString(comItem.AuxId), jsonAuxValue);
                        }
                        jsonArrayCombine.Add(combineGroup);
                    }
                }
                jsonAuxPropDetails.Put("FComboAuxProps", jsonArrayCombine);
                materialAuxPropDict.Add(jsonAuxPropDetails);
            }
            return materialAuxPropDict;
        }
        private string GetvalueType(Kingdee.BOS.Core.Enums.BOSEnums.Enu_FlexValueType flexValueType)
        {
            // DATETIME maps to "0", TEXT to "1" and BASEDATA to "2"; any other value type maps to
            // "-1".
            switch (flexValueType)
            {
                case Kingdee.BOS.Core.Enums.BOSEnums.Enu_FlexValueType.DATETIME:
                    return "0";
                case Kingdee.BOS.Core.Enums.BOSEnums.Enu_FlexValueType.TEXT:
                    return "1";
                case Kingdee.BOS.Core.Enums.BOSEnums.Enu_FlexValueType.BASEDATA:
                    return "2";
                default:
                    return "-1";
            }
        }
    }

    /// <summary>
    /// Shape that posData must deserialize into: one organization id and the material master ids to
    /// look up.
    /// </summary>
    class RequestPosData
    {
        public long OrgId { get; set; }

        public List<long> MaterialMasterIds { get; set; }

    }
}
