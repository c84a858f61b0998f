/*
 * Takes a JSON array of expected-quantity query arguments, turns each item's auxiliary-property
 * dictionary into a flex data id, copies the arguments into the base GetExpectQtyArgs type, and
 * passes them to ExpectQtyQueryServiceHelper.GetExpectQty, wrapping the results in a common
 * response built by BaseFunc. ExecuteService has to run SetAuxPropId before the copy step, because
 * the copy keeps AuxPropId but drops AuxProp. Any exception on that path becomes an error response
 * rather than propagating. A second GetQueryExpectQtyArgs overload builds arguments from
 * master-data numbers by SQL lookups, with GetNumber and GetValue reading the JSON tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.ExpectQty;
using IxbeNo.DE.SCM.App.Core.Common;
using IxbeNo.SCM.ServiceHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 预计可发量查询
    /// </summary>
    public class GetExpectQtyService
    {
        /// <summary>
        /// 获取预计可发量
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            // The result starts empty and is replaced either by the query response or, in the
            // catch, by the error response.
            JSONObject result = new JSONObject();
            try
            {
                //解析参数
                List<GetExpectQtyArgsExt> queryExpectQtyArgs = KDObjectConverter.DeserializeObject<List<GetExpectQtyArgsExt>>(parameter);
                //设置辅助属性标识
                SetAuxPropId(ctx, queryExpectQtyArgs);

                //转换GetExpectQtyArgsExt为GetExpectQtyArgs
                List<GetExpectQtyArgs> getExpectQtyArgs = GetQueryExpectQtyArgs(queryExpectQtyArgs);

                result = this.GetExpectQty(ctx, getExpectQtyArgs);
            }
            catch (Exception ex)
            {
                // The error response carries an empty array, and the exception message and stack
                // trace joined by a comma.
                result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, String.Format("{0},{1}", ex.Message, ex.StackTrace));

            }

            return result;
        }


        /// <summary>
        /// 设置辅助属性
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="queryExpectQtyArgs"></param>
        private void SetAuxPropId(Context ctx, List<GetExpectQtyArgsExt> queryExpectQtyArgs)
        {
            // The in-use flex items for BD_FLEXSITEMDETAILV are loaded once and reused for every
            // argument in the list.
            List<DynamicObject> flexsItems = FlexServiceHelper.GetInUseFlexItemInfo(ctx, "BD_FLEXSITEMDETAILV");
            foreach (var item in queryExpectQtyArgs)
            {
                // Items with a null or empty AuxProp are left untouched, so their AuxPropId keeps
                // whatever value the JSON supplied.
                if (item.AuxProp != null && item.AuxProp.Count > 0)
                {
                    //把为传入的辅助属性赋值成空字符串
                    foreach (var flex in flexsItems)
                    {
                        // The key is FFlexNumber without its first character; a one-character flex
                        // number gives an empty key, which is skipped.
                        string key = flex["FFlexNumber"].ToString().Substring(1);
                        if (!string.IsNullOrEmpty(key) && !item.AuxProp.ContainsKey(key))
                        {
                            // Padding each missing in-use flex item with an empty string gives the
                            // dynamic type below a property for every flex item, not only for
                            // those the caller sent.
                            item.AuxProp.Add(key, "");
                        }
                    }
                    // A fresh type is built per item; each key is registered twice, as its plain
                    // name and as name plus "_Id", both with the supplied value as default, so the
                    // new DynamicObject carries those values.
                    DynamicObjectType auxDataType = new DynamicObjectType("FlexData");
                    foreach (var colItem in item.AuxProp)
                    {
                        auxDataType.RegisterSimpleProperty(colItem.Key, typeof(string), colItem.Value);
                        auxDataType.RegisterSimpleProperty(colItem.Key + "_Id", typeof(string), colItem.Value);
                    }
                    DynamicObject auxData = new DynamicObject(auxDataType);
                    // The assembled combination is matched against BD_FLEXSITEMDETAILV to get its
                    // id; a returned 0 is swapped for a fixed id on the next line.
                    long auxPropId = FlexServiceHelper.GetFlexDataId(ctx, auxData, "BD_FLEXSITEMDETAILV");
                    item.AuxPropId = auxPropId == 0 ? 80000 : auxPropId;
                }
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="queryExpectQtyArgsExt"></param>
        /// <returns></returns>
        private List<GetExpectQtyArgs> GetQueryExpectQtyArgs(List<GetExpectQtyArgsExt> queryExpectQtyArgsExt)
        {
            List<GetExpectQtyArgs> result = new List<GetExpectQtyArgs>();
            foreach (var item in queryExpectQtyArgsExt)
            {
                GetExpectQtyArgs getExpectQtyArgs = new GetExpectQtyArgs();
                // GetProperties also returns the properties inherited from GetExpectQtyArgs, so
                // every property except AuxProp exists on the base instance and can be set on it.
                Type type = typeof(GetExpectQtyArgsExt);
                var properties = type.GetProperties();
                foreach (var p in properties)
                {
                    if (p.Name != "AuxProp")//不是自定义属性
                    {
                        // Each value is taken from the extended item and set on the new base
                        // object under the same property.
                        p.SetValue(getExpectQtyArgs, p.GetValue(item, null), null);
                    }
                }
                result.Add(getExpectQtyArgs);
            }
            return result;
        }

        /// <summary>
        /// 获取预计可发量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="queryExpectQtyArgs"></param>
        /// <returns></returns>
        private JSONObject GetExpectQty(Context ctx, List<GetExpectQtyArgs> queryExpectQtyArgs)
        {
            JSONObject result = new JSONObject();

            // The whole argument list is sent in a single call.
            List<GetExpectQtyResult> expectQtyResults = ExpectQtyQueryServiceHelper.GetExpectQty(ctx, queryExpectQtyArgs, false);
            // A null or empty result is still reported as Success, with an empty array and a
            // message saying no expected quantity was found.
            if (expectQtyResults != null && expectQtyResults.Count > 0)
            {
                // The results are serialized with Newtonsoft and parsed back into a JSONArray, the
                // JSON type that BaseFunc.GetCommonResponse takes.
                var entries = JSONArray.Parse(JsonConvert.SerializeObject(expectQtyResults));
                result = BaseFunc.GetCommonResponse(ResponseCode.Success, entries, ResponseMessage.Success, "");
            }
            else
            {
                result = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), "未获取到预计可发量！", "");
            }
            return result;
        }

        /// <summary>
        /// 转换为预计可发量查询参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="parameter">通用中台参数</param>
        /// <returns></returns>
        private List<GetExpectQtyArgs> GetQueryExpectQtyArgs(Context ctx, string parameter)
        {
            // Each element holds base-data references as objects with an FNumber field and plain
            // values directly; the numbers are turned into internal ids by SQL.
            JArray argItems = JArray.Parse(parameter);
            List<GetExpectQtyArgs> invStockDetailQueryArgs = new List<GetExpectQtyArgs>();
            foreach (JToken obj in argItems)
            {
                string stockOrgNumber = this.GetNumber(obj, "StockOrgId");
                // Elements without a stock organization number are skipped entirely.
                if (!stockOrgNumber.IsNullOrEmpty())
                {
                    // The stock organization id found here limits the material, stock, BOM and
                    // non-organization owner and keeper lookups through fuseorgId.
                    long stockOrgId = DBServiceHelper.ExecuteScalar<long>(ctx, "select forgid from t_org_organizations where fnumber =@FNumber", 0, new SqlParam[] { new SqlParam("@FNumber", KDDbType.String, stockOrgNumber) });

                    string materialNumber = this.GetNumber(obj, "MaterialId");
                    if (!materialNumber.IsNullOrEmpty())
                    {
                        // The material's fmasterId is used for both MaterialId and
                        // MaterialMasterId.
                        long materialId = DBServiceHelper.ExecuteScalar<long>(ctx, string.Format("select fmasterId from t_bd_material where fnumber =@FNumber and fuseorgId ={0} ", stockOrgId), 0, new SqlParam[] { new SqlParam("@FNumber", KDDbType.String, materialNumber) });

                        // Keys that are missing give default values: 0 for Row, null for strings
                        // and DateTime.MinValue for the dates.
                        GetExpectQtyArgs arg = new GetExpectQtyArgs()
                        {
                            Row = this.GetValue<int>(obj, "Row"),
                            StockOrgId = stockOrgId,
                            MaterialId = materialId,
                            MaterialMasterId = materialId,
                            OwnerTypeId = this.GetValue<string>(obj, "OwnerTypeId"),
                            KeeperTypeId = this.GetValue<string>(obj, "KeeperTypeId"),

                            LotText = this.GetValue<string>(obj, "LotText"),
                            ProjectNo = this.GetValue<string>(obj, "ProjectNo"),
                            MtoNo = this.GetValue<string>(obj, "MtoNo"),
                            ProductDate = this.GetValue<DateTime>(obj, "ProductDate"),
                            ExpiryDate = this.GetValue<DateTime>(obj, "ExpiryDate"),
                        };

                        //仓库
                        string stockNumber = this.GetNumber(obj, "StockId");
                        if (!stockNumber.IsNullOrEmpty())
                        {
                            long stockId = DBServiceHelper.ExecuteScalar<long>(ctx, string.Format("select fstockid from t_bd_stock where fnumber =@FNumber and fuseorgId ={0} ", stockOrgId), 0, new SqlParam[] { new SqlParam("@FNumber", KDDbType.String, stockNumber) });
                            arg.StockId = stockId;
                        }

                        //库存状态
                        string stockStatusNumber = this.GetNumber(obj, "StockStatusId");
                        if (!stockStatusNumber.IsNullOrEmpty())
                        {
                            // The stock status lookup, like the unit lookup below, is not limited
                            // by organization and takes the first row that matches.
                            long stockStatusId = DBServiceHelper.ExecuteScalar<long>(ctx, "select top 1 fstockstatusid from t_bd_stockstatus where fnumber =@FNumber ", 0, new SqlParam[] { new SqlParam("@FNumber", KDDbType.String, stockStatusNumber) });
                            arg.StockStatusId = stockStatusId;
                        }

                        //BomId
                        string bomNumber = this.GetNumber(obj, "BomId");
                        if (!bomNumber.IsNullOrEmpty())
                        {
                            long bomId = DBServiceHelper.ExecuteScalar<long>(ctx, string.Format("select fid from t_eng_bom where fnumber =@FNumber and fuseorgId ={0} ", stockOrgId), 0, new SqlParam[] { new SqlParam("@FNumber", KDDbType.String, bomNumber) });
                            arg.BomId = bomId;
                        }


                        //UnitId
                        string unitNumber = this.GetNumber(obj, "UnitId");
                        if (!unitNumber.IsNullOrEmpty())
                        {
                            long unitId = DBServiceHelper.ExecuteScalar<long>(ctx, "select top 1 funitid from t_bd_unit where fnumber =@FNumber ", 0, new SqlParam[] { new SqlParam("@FNumber", KDDbType.String, unitNumber) });
                            arg.UnitId = unitId;
                        }

                        //OwnerTypeId
                        string ownerTypeId = this.GetNumber(obj, "OwnerTypeId");
                        string ownerId = this.GetNumber(obj, "OwnerId");
                        // Owner fields are overwritten only when both the type and the owner
                        // number are present; otherwise the raw OwnerTypeId set above stays.
                        if (!ownerTypeId.IsNullOrEmptyOrWhiteSpace() && !ownerId.IsNullOrEmpty())
                        {
                            // For owner type BD_OwnerOrg the lookup uses use-org 0; for any other
                            // type it uses the stock organization id.
                            long itemId = DBServiceHelper.ExecuteScalar<long>(ctx, string.Format("select fitemid from v_itemclass_owner where fformid=@FFormId and fnumber =@FNumber and fuseorgId ={0} ", ownerTypeId.Equals("BD_OwnerOrg") ? 0 : stockOrgId), 0, new SqlParam[] { new SqlParam("@FFormId", KDDbType.String, ownerTypeId), new SqlParam("@FNumber", KDDbType.String, ownerId) });
                            arg.OwnerTypeId = ownerTypeId;
                            arg.OwnerId = itemId;
                        }

                        //KeeperTypeId
                        string keeperTypeId = this.GetNumber(obj, "KeeperTypeId");
                        string keeperId = this.GetNumber(obj, "KeeperId");
                        if (!keeperTypeId.IsNullOrEmptyOrWhiteSpace() && !keeperId.IsNullOrEmpty())
                        {
                            // Same rule as for the owner: BD_KeeperOrg looks up with use-org 0,
                            // and other keeper types with the stock organization id.
                            long itemId = DBServiceHelper.ExecuteScalar<long>(ctx, string.Format("select fitemid from v_itemclass_keeper where fformid=@FFormId and  fnumber =@FNumber and fuseorgId ={0} ", keeperTypeId.Equals("BD_KeeperOrg") ? 0 : stockOrgId), 0, new SqlParam[] { new SqlParam("@FFormId", KDDbType.String, keeperTypeId), new SqlParam("@FNumber", KDDbType.String, keeperId) });
                            arg.KeeperTypeId = keeperTypeId;
                            arg.KeeperId = itemId;
                        }

                        // Only elements that have both an organization number and a material
                        // number reach the list, which keeps the input order.
                        invStockDetailQueryArgs.Add(arg);
                    }
                }
            }

            return invStockDetailQueryArgs;
        }

        /// <summary>
        /// 取编码
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetNumber(JToken arg, string key)
        {

            if (arg[key] != null)
            {
                // The key's value must be an object carrying FNumber; a plain value under the key
                // cannot be indexed this way.
                return (arg[key]["FNumber"]).Value<string>();
            }
            // A missing key gives an empty string, which callers treat as no value.
            return "";
        }
        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private T GetValue<T>(JToken arg, string key)
        {

            if (arg[key] != null)
            {
                return arg[key].Value<T>();
            }
            // A missing key gives default(T): 0 for int, null for string, DateTime.MinValue for
            // DateTime.
            return default(T);
        }

    }

    /// <summary>
    /// 预计可发量扩展实体
    /// </summary>
    class GetExpectQtyArgsExt : GetExpectQtyArgs
    {
        /// <summary>
        /// 辅助属性
        /// </summary>
        public Dictionary<string, string> AuxProp { get; set; }
    }
}
