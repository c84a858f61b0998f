/*
 * Static helpers for service code: they build JSON reply envelopes, join organisation ids into a
 * comma list, convert quantities between units through the unit-convert service, save flexible
 * auxiliary data through the web API, and turn auxiliary-property detail rows into id/number/name
 * structures. The class has no fields, so each call depends only on its arguments, the database
 * and the platform services. GetAuxProp and GetAuxPropDetail follow the same path. They collect
 * distinct non-zero ids, read the detail rows, derive property ids from the FF-named columns, load
 * property metadata and enabled material/property pairs, then build one entry per matching detail
 * row. For each property value they call GetBaseDataByAuxProp or GetAssistDataByAuxProp.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.FormService;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.SCM.App.Core.Common
{
    [HotUpdate]
    public static class BaseFunc
    {
        /// <summary>
        /// 构建API通用返回结果（data为数组）
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        /// <param name="msg"></param>
        /// <param name="msgExtend"></param>
        /// <returns></returns>
        public static JSONObject GetCommonResponse(int code, JSONArray data, string msg, string msgExtend = "")
        {
            // The envelope always has exactly three keys: code, data and msg.
            JSONObject result = new JSONObject();
            result.Add("code", code);
            result.Add("data", data);
            // msg gets ":" plus msgExtend only when msgExtend is not the empty string. For
            // example, "Failed" with "timeout" gives "Failed:timeout", and "Failed" with the
            // default gives "Failed". A null msgExtend is not equal to "", so it yields "Failed:".
            result.Add("msg", String.Format("{0}{1}", msg, msgExtend == "" ? "" : String.Format(":{0}", msgExtend)));
            return result;
        }

        /// <summary>
        /// 构建API通用返回结果（data为对象）
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        /// <param name="msg"></param>
        /// <param name="msgExtend"></param>
        /// <returns></returns>
        public static JSONObject GetCommonObjResponse(int code, JSONObject data, string msg, string msgExtend = "")
        {
            // Builds the same envelope as GetCommonResponse; the only difference is that data
            // holds a single object instead of an array.
            JSONObject result = new JSONObject();
            result.Add("code", code);
            result.Add("data", data);
            result.Add("msg", String.Format("{0}{1}", msg, msgExtend == "" ? "" : String.Format(":{0}", msgExtend)));
            return result;
        }

        /// <summary>
        /// 提取当前组织并拼接字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lst"></param>
        /// <returns></returns>
        public static String GetOrgWhereValue<T>(List<T> lst)
        {
            // Joins the FOrgId of every item in list order, skipping zeros. For example, items
            // with 1, 0, 5 give "1,5". Duplicates are kept.
            StringBuilder sb = new StringBuilder();

            foreach (T md in lst)
            {
                Type modelType = typeof(T);
                // T must expose a public FOrgId property. Without one, pro is null. The value must
                // also be a boxed int, or the unboxing cast fails.
                PropertyInfo pro = modelType.GetProperty("FOrgId");
                int currentOrgId = (int)pro.GetValue(md, null);
                // A zero id adds nothing, so it cannot leave an empty slot such as "1,,5".
                if (currentOrgId != 0)
                {
                    // The comma goes before every id except the first one written, so the string
                    // never starts or ends with a comma.
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(currentOrgId);
                }
            }

            // An empty list, or one where every id is zero, returns "".
            return sb.ToString();
        }

        /// <summary>
        /// 单位换算函数（非基础计量单位换算）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="masterId">物料内码</param>
        /// <param name="sourceUnitId">转换前单位内码</param>
        /// <param name="sourceUnitQty">转换前数量</param>
        /// <param name="destUnitId">需要转换成的单位内码</param>
        /// <returns>
        /// 返回换算后单位的数量
        /// -1:分母为0
        /// </returns>
        public static decimal UnitConvertQty(Context ctx, long masterId,
            long sourceUnitId, decimal sourceUnitQty, long destUnitId)
        {
            // Equal unit ids return the quantity unchanged, without calling the conversion
            // service.
            if (sourceUnitId == destUnitId)
            {
                return sourceUnitQty;
            }
            // Looks up the rate by master id. UnitConvertQtyByMaterialId is the same path keyed by
            // material id.
            UnitConvert unitInfo = UnitConvert(ctx, masterId, sourceUnitId, sourceUnitQty, destUnitId);
            // The returned value is -1 when the denominator is zero or negative. Only a positive
            // denominator goes on to ConvertQty.
            if (unitInfo.ConvertDenominator <= 0)
            {
                return -1;
            }
            return unitInfo.ConvertQty(sourceUnitQty, "");
        }

        /// <summary>
        /// 获取单位转换详细信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="masterId">物料内码</param>
        /// <param name="sourceUnitId">转换前单位内码</param>
        /// <param name="sourceUnitQty">转换前数量</param>
        /// <param name="destUnitId">需要转换成的单位内码</param>
        /// <returns>单位转换对象</returns>
        public static UnitConvert UnitConvert(Context ctx, long masterId,
            long sourceUnitId, decimal sourceUnitQty, long destUnitId)
        {
            // Only MasterId and the two unit ids go into the request; the quantity is not part of
            // the rate lookup.
            UnitConvert unitInfo = UnitConvertServiceHelper.GetUnitConvertRate(ctx,
                new GetUnitConvertRateArgs { MasterId = masterId, SourceUnitId = sourceUnitId, DestUnitId = destUnitId });
            return unitInfo;
        }

        /// <summary>
        /// 单位换算函数（非基础计量单位换算）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialId">物料内码</param>
        /// <param name="sourceUnitId">转换前单位内码</param>
        /// <param name="sourceUnitQty">转换前数量</param>
        /// <param name="destUnitId">需要转换成的单位内码</param>
        /// <returns>
        /// 返回换算后单位的数量
        /// -1:分母为0
        /// </returns>
        public static decimal UnitConvertQtyByMaterialId(Context ctx, long materialId,
            long sourceUnitId, decimal sourceUnitQty, long destUnitId)
        {
            // Same short-circuit as UnitConvertQty: identical units skip the service call.
            if (sourceUnitId == destUnitId)
            {
                return sourceUnitQty;
            }
            // The only difference from UnitConvertQty is that the rate is looked up by material id
            // instead of master id.
            UnitConvert unitInfo = UnitConvertByMaterialId(ctx, materialId, sourceUnitId, sourceUnitQty, destUnitId);
            // As in UnitConvertQty, a zero or negative denominator gives -1.
            if (unitInfo.ConvertDenominator <= 0)
            {
                return -1;
            }
            return unitInfo.ConvertQty(sourceUnitQty, "");
        }

        /// <summary>
        /// 获取单位转换详细信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="materialId">物料内码</param>
        /// <param name="sourceUnitId">转换前单位内码</param>
        /// <param name="sourceUnitQty">转换前数量</param>
        /// <param name="destUnitId">需要转换成的单位内码</param>
        /// <returns>单位转换对象</returns>
        public static UnitConvert UnitConvertByMaterialId(Context ctx, long materialId,
            long sourceUnitId, decimal sourceUnitQty, long destUnitId)
        {
            // Sets MaterialId where UnitConvert sets MasterId; the rest of the request is the
            // same.
            UnitConvert unitInfo = UnitConvertServiceHelper.GetUnitConvertRate(ctx,
                new GetUnitConvertRateArgs { MaterialId = materialId, SourceUnitId = sourceUnitId, DestUnitId = destUnitId });
            return unitInfo;
        }

        /// <summary>
        /// 新增保存辅助资料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="jsonData">辅助资料json（模版数据）</param>
        /// <param name="formId">辅助资料标识</param>
        /// <returns></returns>
        public static long AuxPropSave(Context ctx, string jsonData, string formId = "BD_FLEXSITEMDETAILV")
        {
            // 0 is what the method returns when the save fails or reports no saved entity.
            long auxPropId = 0;
            // formId defaults to the flexible auxiliary detail form, and jsonData is passed
            // through as the save payload.
            object result = WebApiServiceCall.FlexSave(ctx, formId, jsonData);
            KDObjectConverter.SerializeObject(result);
            // The result is read as nested dictionaries, Result then ResponseStatus. Any other
            // shape makes these casts throw.
            Dictionary<string, object> resultDic = (Dictionary<string, object>)result;
            Dictionary<string, object> resultEntity = (Dictionary<string, object>)resultDic["Result"];
            Dictionary<string, object> responseStatusDic = (Dictionary<string, object>)resultEntity["ResponseStatus"];
            // A failed save skips the loop, so auxPropId stays 0.
            if ((bool)responseStatusDic["IsSuccess"])
            {
                List<object> successEntitys = (List<object>)responseStatusDic["SuccessEntitys"];
                // Each saved entity overwrites auxPropId, so with several entities the id of the
                // last one is returned.
                foreach (object entity in successEntitys)
                {
                    Dictionary<string, object> currEntity = (Dictionary<string, object>)entity;
                    // The Id must be a boxed long for this unboxing cast to succeed.
                    auxPropId = (long)currEntity["Id"];
                }
            }
            return auxPropId;
        }

        /// <summary>
        /// 获取辅助资料明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstAuxPropId"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetAuxProp(Context ctx, List<Tuple<long, long>> lstAuxPropId)
        {
            //返回的所有辅助资料
            var dicAuxData = new List<Dictionary<string, object>>();

            //切割物料ID和明细表ID
            if (lstAuxPropId == null || lstAuxPropId.Count() == 0)
            {
                // A null or empty list returns an empty list without touching the database.
                return dicAuxData;
            }
            // Item1 of each tuple is a material id and Item2 is a detail id. Zeros are left out of
            // both sets, and the sets remove duplicates before the ids go into SQL IN lists.
            HashSet<long> hsAllM = new HashSet<long>();     //物料ID集合
            HashSet<long> hsAllE = new HashSet<long>();     //辅助资料ID集合
            foreach (Tuple<long, long> curST in lstAuxPropId)
            {
                long curM = curST.Item1;
                if (curM != 0 && !hsAllM.Contains(curM))
                {
                    hsAllM.Add(curM);
                }
                long curE = curST.Item2;
                if (curE != 0 && !hsAllE.Contains(curE))
                {
                    hsAllE.Add(curE);
                }
            }
            // If every detail id is zero there is nothing to read, so an empty list is returned.
            if (hsAllE.Count() <= 0)
            {
                //无辅助资料列表，返回空
                return dicAuxData;
            }

            #region 获取辅助资料对应的数据

            //1.查询辅助资料数据
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Clear();
            // Fetches all requested detail rows in one query. The ids are longs joined with
            // commas, for example "5001,5002".
            sbSQL.AppendLine($" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({string.Join(",", hsAllE)}) ");
            DynamicObjectCollection dycADE = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString());
            if (dycADE == null || dycADE.Count() == 0)
            {
                //无辅助资料列表，返回空
                return dicAuxData;
            }

            //2.去除表头信息，获取辅助资料列
            //2.1.获取辅助资料中的所有列，取以FF开头的列
            List<long> hssADE = new List<long>();
            List<string> lstADELocal = new List<string>();      //用于提取FVALUE有值的所有辅助资料
            bool bADEGetIndex = true;                           //列表只需执行第一次
            // Each column whose name contains "FF" holds one auxiliary property's value. Its
            // property id is the name with "FF" removed.
            foreach (DynamicObject curADE in dycADE)
            {
                //2.1.1.遍历所有列
                foreach (DynamicProperty curItem in curADE.DynamicObjectType.Properties)
                {
                    // The id list is taken only from the first row, since all rows of one query
                    // share the same columns. For example, column FF100001 gives property id
                    // 100001. The test upper-cases the name, but Replace works on the name as
                    // written.
                    if (bADEGetIndex && curItem.Name.ToUpperInvariant().IndexOf("FF") >= 0)
                    {
                        hssADE.Add(Convert.ToInt64(curItem.Name.Replace("FF", "")));
                    }
                    if (curItem.Name.ToUpperInvariant().IndexOf("FF") >= 0 &&
                        curADE[curItem.Name] != null && !string.IsNullOrWhiteSpace(curADE[curItem.Name].ToString()) &&
                        !lstADELocal.Contains(curADE[curItem.Name].ToString()))
                    {
                        //此处只需获取辅助资料的FF列表值
                        lstADELocal.Add(curADE[curItem.Name].ToString());
                    }
                }
                // Clearing the flag after the first row keeps later rows from adding the same ids
                // again.
                bADEGetIndex = false;
            }
            // With no FF columns there are no properties to resolve.
            if (hssADE.Count() <= 0)
            {
                //无辅助资料列表，返回空
                return dicAuxData;
            }

            //3.1.查询基础资料属性 - 显示参考
            sbSQL.Clear();
            // Loads number, localized name, value type and value source for each property. The
            // LEFT JOIN keeps properties that have no name in the user's locale, with FNAME null.
            sbSQL.AppendLine(($@"
SELECT T.FID,T.FNUMBER,TL.FNAME,T.FVALUETYPE,T.FVALUESOURCE FROM T_BD_FLEXAUXPROPERTY T LEFT JOIN T_BD_FLEXAUXPROPERTY_L TL ON TL.FID=T.FID AND TL.FLOCALEID={ctx.UserLocale.LCID}
WHERE T.FID IN ({string.Join(",", hssADE)})
"));
            var dycFlexAuxProperty = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString());

            //4.物料辅助资料集合
            if (hsAllM.Count() <= 0)
            {
                // This check runs after the property query. When every material id is zero, the
                // result is empty even though detail rows exist.
                return dicAuxData;
            }
            sbSQL.Clear();
            // Only enabled material/property links are read. A property that is disabled for a
            // material is later left out of both FAuxProps and FAuxPropValues.
            sbSQL.AppendLine(($@"
SELECT FMATERIALID,FAUXPROPERTYID FROM T_BD_MATERIALAUXPTY WHERE FMATERIALID IN ({string.Join(",", hsAllM)}) AND FISENABLE='1'
"));
            var dycMAPty = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString());
            //物料ID+辅助资料行ID去重
            HashSet<Tuple<long, long>> hsMAP = new HashSet<Tuple<long, long>>();
            foreach (DynamicObject dicItem in dycMAPty)
            {
                // The (material, property) pairs let the code check in constant time whether a
                // property applies to a material.
                hsMAP.Add(Tuple.Create(Convert.ToInt64(dicItem["FMATERIALID"]), Convert.ToInt64(dicItem["FAUXPROPERTYID"])));
            }

            #endregion

            //3.2.循环需要赋值的辅助资料分录
            StringBuilder sbIds = new StringBuilder();
            StringBuilder sbNumbers = new StringBuilder();
            StringBuilder sbNames = new StringBuilder();

            // Walks the caller's original list, not the de-duplicated sets. A repeated tuple
            // yields a repeated entry, and a tuple with detail id 0 yields nothing, because no row
            // with FID 0 was fetched.
            foreach (Tuple<long, long> curST in lstAuxPropId)
            {
                long mId = curST.Item1, entryId = curST.Item2;
                // For each tuple, this loop rebuilds the value-type/source map and the list of
                // properties enabled for this material.
                var lstAuxProps = new List<Dictionary<string, object>>();
                //存的是辅助属性的值类型、值来源
                var dicFlexProUnits = new Dictionary<string, Tuple<int, string>>();
                //辅助资料 - 显示参考
                foreach (DynamicObject dicItem in dycFlexAuxProperty)
                {
                    //显示参考值，循环辅助资料表体的所有辅助资料列名称
                    dicFlexProUnits.Add(dicItem["FID"].ToString(), Tuple.Create<int, string>((int)dicItem["FVALUETYPE"], dicItem["FVALUESOURCE"].ToString()));

                    //5.物料ID+辅助资料行ID匹配
                    if (hsMAP.Contains(Tuple.Create(mId, Convert.ToInt64(dicItem["FID"]))))
                    {
                        // Describes one property that applies to this material by its FId, FNumber
                        // and FName. Properties not linked to the material are left out.
                        var dicAuxPropType = new Dictionary<string, object>();
                        dicAuxPropType.Add("FId", dicItem["FID"]);
                        dicAuxPropType.Add("FNumber", dicItem["FNUMBER"]);
                        dicAuxPropType.Add("FName", dicItem["FNAME"]);
                        lstAuxProps.Add(dicAuxPropType);
                    }
                }

                // Scans the fetched detail rows for the one whose FID equals this tuple's detail
                // id. A tuple whose id was not found adds no entry.
                foreach (DynamicObject dicItem in dycADE)
                {
                    // Holds the property values of this detail row, keyed by property id as a
                    // string, such as "100001".
                    var dicFlexValues = new Dictionary<string, object>();
                    long eId = Convert.ToInt64(dicItem["FID"]);

                    //辅助资料中已存在辅助资料包ID则赋值
                    if (eId.CompareTo(entryId) == 0)
                    {
                        //遍历所有列，匹配辅助资料列名
                        foreach (DynamicProperty colItem in dicItem.DynamicObjectType.Properties)
                        {
                            // A column is used only if it is an FF column and its property is
                            // enabled for this material.
                            if (colItem.Name.ToUpperInvariant().IndexOf("FF") >= 0 && hsMAP.Contains(Tuple.Create(mId, Convert.ToInt64(colItem.Name.Replace("FF", "")))))
                            {
                                bool bGetFV = false;
                                //每次遍历列名时，清空变量
                                sbIds.Clear();
                                sbNumbers.Clear();
                                sbNames.Clear();
                                // A property that is absent from the metadata query has no value
                                // type, so its column is skipped.
                                if (dicFlexProUnits.ContainsKey(colItem.Name.Replace("FF", "")))
                                {
                                    //取得辅助属性信息
                                    Tuple<int, string> curFlexPro = dicFlexProUnits[colItem.Name.Replace("FF", "")];
                                    // The stored value is an id of the data it points to, read as
                                    // text.
                                    string currFV = dicItem[colItem.Name].ToString();
                                    int currFVT = curFlexPro.Item1;
                                    string source = curFlexPro.Item2;
                                    // A blank value or "0" means no value is set, so no lookup is
                                    // made and the raw string is stored below.
                                    if (currFV.Trim() != "" && currFV.Trim() != "0")
                                    {
                                        // Value type 0 resolves the value as base data of the form
                                        // named by the value source.
                                        if (currFVT == 0)
                                        {
                                            var obj = GetBaseDataByAuxProp(ctx, source, currFV);
                                            // The flag is set before the null check. A failed
                                            // lookup therefore still stores an object, with empty
                                            // FId, FNumber and FName.
                                            bGetFV = true;
                                            if (obj != null)
                                            {
                                                sbIds.Append(obj["ID"]);
                                                sbNumbers.Append(obj["NUMBER"]);
                                                sbNames.Append(obj["NAME"]);
                                            }
                                        }
                                        else if (currFVT == 1)
                                        {
                                            // Value type 1 resolves the value as an entry of the
                                            // assistant data type named by the value source.
                                            DynamicObject dobj = GetAssistDataByAuxProp(ctx, source, currFV);
                                            bGetFV = true;
                                            if (dobj != null)
                                            {
                                                sbIds.Append(dobj["FID"]);
                                                sbNumbers.Append(dobj["FNUMBER"]);
                                                sbNames.Append(dobj["FNAME"]);
                                            }

                                        }
                                    }
                                    // Resolved values become an {FId, FNumber, FName} object. Any
                                    // other value type, or a skipped blank or "0", keeps the raw
                                    // cell text.
                                    if (bGetFV)
                                    {
                                        var dicAssData = new Dictionary<string, object>();
                                        dicAssData.Add("FId", sbIds.ToString());
                                        dicAssData.Add("FNumber", sbNumbers.ToString());
                                        dicAssData.Add("FName", sbNames.ToString());
                                        dicFlexValues.Add(colItem.Name.Replace("FF", ""), dicAssData);
                                    }
                                    else
                                    {
                                        dicFlexValues.Add(colItem.Name.Replace("FF", ""), dicItem[colItem.Name].ToString());
                                    }
                                }
                            }
                        }

                        // One result per matched detail row, keyed by FAuxPropId, with the
                        // material's properties and their values.
                        var dicAllAuxData = new Dictionary<string, object>();
                        dicAllAuxData.Add("FAuxPropId", entryId);
                        dicAllAuxData.Add("FAuxProps", lstAuxProps);
                        dicAllAuxData.Add("FAuxPropValues", dicFlexValues);

                        dicAuxData.Add(dicAllAuxData);
                    }
                }
            }

            // Entries follow the order of the input list, then the order of the detail rows within
            // each tuple.
            return dicAuxData;
        }

        /// <summary>
        /// 获取单据分录的辅助资料明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dycAuxProp"></param>
        /// <returns></returns>
        public static List<Dictionary<string, object>> GetAuxPropDetail(Context ctx, DynamicObjectCollection dycAuxProp)
        {
            //返回的所有辅助资料
            var dicAuxData = new List<Dictionary<string, object>>();

            //切割物料ID和明细表ID
            if (dycAuxProp == null || dycAuxProp.Count() == 0)
            {
                // Same algorithm as GetAuxProp, but the input is a row set rather than tuples. A
                // null or empty set returns an empty list.
                return dicAuxData;
            }
            HashSet<long> hsAllM = new HashSet<long>();     //物料ID集合
            HashSet<long> hsAllE = new HashSet<long>();     //辅助资料ID集合
            foreach (DynamicObject curST in dycAuxProp)
            {
                // Each input row must have FMATERIALID and FAUXPROPID; it is read for FID and
                // FENTRYID later.
                long curM = Convert.ToInt64(curST["FMATERIALID"]);
                if (curM != 0 && !hsAllM.Contains(curM))
                {
                    hsAllM.Add(curM);
                }
                long curE = Convert.ToInt64(curST["FAUXPROPID"]);
                if (curE != 0 && !hsAllE.Contains(curE))
                {
                    hsAllE.Add(curE);
                }
            }
            // If every FAUXPROPID is zero there is nothing to read, so an empty list is returned.
            if (hsAllE.Count <= 0)
            {
                //无辅助资料列表，返回空
                return dicAuxData;
            }

            #region 获取辅助资料对应的数据

            //1.查询辅助资料数据
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Clear();
            // Fetches every referenced detail row in one query, as in GetAuxProp.
            sbSQL.AppendLine($" SELECT * FROM T_BD_FLEXSITEMDETAILV WHERE FID IN({string.Join(",", hsAllE)}) ");
            DynamicObjectCollection dycADE = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString());
            if (dycADE == null || dycADE.Count() == 0)
            {
                //无辅助资料列表，返回空
                return dicAuxData;
            }

            //2.去除表头信息，获取辅助资料列
            //2.1.获取辅助资料中的所有列，取以FF开头的列
            List<long> hssADE = new List<long>();
            List<string> lstADELocal = new List<string>();      //用于提取FVALUE有值的所有辅助资料
            bool bADEGetIndex = true;                           //列表只需执行第一次
            foreach (DynamicObject curADE in dycADE)
            {
                //2.1.1.遍历所有列
                foreach (DynamicProperty curItem in curADE.DynamicObjectType.Properties)
                {
                    // Property ids are derived from the first row's FF column names only, as in
                    // GetAuxProp; "FF100001" gives 100001.
                    if (bADEGetIndex && curItem.Name.ToUpperInvariant().IndexOf("FF") >= 0)
                    {
                        hssADE.Add(Convert.ToInt64(curItem.Name.Replace("FF", "")));
                    }
                    if (curItem.Name.ToUpperInvariant().IndexOf("FF") >= 0 &&
                        curADE[curItem.Name] != null && !string.IsNullOrWhiteSpace(curADE[curItem.Name].ToString()) &&
                        !lstADELocal.Contains(curADE[curItem.Name].ToString()))
                    {
                        //此处只需获取辅助资料的FF列表值
                        lstADELocal.Add(curADE[curItem.Name].ToString());
                    }
                }
                bADEGetIndex = false;
            }
            if (hssADE.Count <= 0)
            {
                //无辅助资料列表，返回空
                return dicAuxData;
            }

            //3.1.查询基础资料属性 - 显示参考
            sbSQL.Clear();
            // The locale id here is a fixed literal, whereas GetAuxProp uses ctx.UserLocale.LCID,
            // so FNAME can differ between the two methods for the same property.
            sbSQL.AppendLine(($@"
SELECT T.FID,T.FNUMBER,TL.FNAME,T.FVALUETYPE,T.FVALUESOURCE FROM T_BD_FLEXAUXPROPERTY T LEFT JOIN T_BD_FLEXAUXPROPERTY_L TL ON TL.FID=T.FID AND TL.FLOCALEID=2052
WHERE T.FID IN ({string.Join(",", hssADE)})
"));
            var dycFlexAuxProperty = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString());

            //4.物料辅助资料集合
            if (hsAllM.Count() <= 0)
            {
                // As in GetAuxProp, when every material id is zero an empty list is returned.
                return dicAuxData;
            }
            sbSQL.Clear();
            sbSQL.AppendLine(($@"
SELECT FMATERIALID,FAUXPROPERTYID FROM T_BD_MATERIALAUXPTY WHERE FMATERIALID IN ({string.Join(",", hsAllM)}) AND FISENABLE='1'
"));
            // Reads only enabled material/property links; they fill the lookup set below.
            var dycMAPty = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString());
            //物料ID+辅助资料行ID去重
            HashSet<Tuple<long, long>> hsMAP = new HashSet<Tuple<long, long>>();
            foreach (DynamicObject dicItem in dycMAPty)
            {
                hsMAP.Add(Tuple.Create(Convert.ToInt64(dicItem["FMATERIALID"]), Convert.ToInt64(dicItem["FAUXPROPERTYID"])));
            }

            #endregion

            //3.2.循环需要赋值的辅助资料分录
            StringBuilder sbIds = new StringBuilder();
            StringBuilder sbNumbers = new StringBuilder();
            StringBuilder sbNames = new StringBuilder();

            // Each document row gives its own entry. Two rows pointing at the same detail id each
            // get a separate result.
            foreach (DynamicObject curItem in dycAuxProp)
            {
                //取得辅助属性信息
                long id = Convert.ToInt64(curItem["FID"]);
                long entryId = Convert.ToInt64(curItem["FENTRYID"]);
                long mId = Convert.ToInt64(curItem["FMATERIALID"]);
                long auxPropId = Convert.ToInt64(curItem["FAUXPROPID"]);
                var lstAuxProps = new List<Dictionary<string, object>>();

                //存的是辅助属性的值类型、值来源
                var dicFlexProUnits = new Dictionary<string, Tuple<int, string>>();
                //辅助资料 - 显示参考
                foreach (DynamicObject dicItem in dycFlexAuxProperty)
                {
                    //显示参考值，循环辅助资料表体的所有辅助资料列名称
                    dicFlexProUnits.Add(dicItem["FID"].ToString(), Tuple.Create<int, string>((int)dicItem["FVALUETYPE"], dicItem["FVALUESOURCE"].ToString()));

                    //5.物料ID+辅助资料行ID匹配
                    if (hsMAP.Contains(Tuple.Create(mId, Convert.ToInt64(dicItem["FID"]))))
                    {
                        var dicAuxPropType = new Dictionary<string, object>();
                        dicAuxPropType.Add("FId", dicItem["FID"]);
                        dicAuxPropType.Add("FNumber", dicItem["FNUMBER"]);
                        dicAuxPropType.Add("FName", dicItem["FNAME"]);
                        lstAuxProps.Add(dicAuxPropType);
                    }
                }

                // Detail rows are matched on the row's FAUXPROPID rather than on its own FID.
                foreach (DynamicObject dicItem in dycADE)
                {
                    var dicFlexValues = new Dictionary<string, object>();
                    long eId = Convert.ToInt64(dicItem["FID"]);

                    //辅助资料中已存在辅助资料包ID则赋值
                    if (eId.CompareTo(auxPropId) == 0)
                    {
                        //遍历所有列，匹配辅助资料列名
                        foreach (DynamicProperty colItem in dicItem.DynamicObjectType.Properties)
                        {
                            // Same filter as GetAuxProp: the column must be an FF column whose
                            // property is enabled for this row's material.
                            if (colItem.Name.ToUpperInvariant().IndexOf("FF") >= 0 && hsMAP.Contains(Tuple.Create(mId, Convert.ToInt64(colItem.Name.Replace("FF", "")))))
                            {
                                bool bGetFV = false;
                                sbIds.Clear();
                                sbNumbers.Clear();
                                sbNames.Clear();
                                if (dicFlexProUnits.ContainsKey(colItem.Name.Replace("FF", "")))
                                {
                                    Tuple<int, string> curFlexPro = dicFlexProUnits[colItem.Name.Replace("FF", "")];
                                    string currFV = dicItem[colItem.Name].ToString();
                                    int currFVT = curFlexPro.Item1;
                                    string source = curFlexPro.Item2;
                                    // A blank value or "0" is stored as raw text without a lookup.
                                    if (currFV.Trim() != "" && currFV.Trim() != "0")
                                    {
                                        if (currFVT == 0)
                                        {
                                            var obj = GetBaseDataByAuxProp(ctx, source, currFV);
                                            // As in GetAuxProp, a lookup that finds nothing still
                                            // produces empty FId, FNumber and FName strings.
                                            bGetFV = true;
                                            if (obj != null)
                                            {
                                                sbIds.Append(obj["ID"]);
                                                sbNumbers.Append(obj["NUMBER"]);
                                                sbNames.Append(obj["NAME"]);
                                            }
                                        }
                                        else if (currFVT == 1)
                                        {
                                            DynamicObject dobj = GetAssistDataByAuxProp(ctx, source, currFV);
                                            bGetFV = true;
                                            if (dobj != null)
                                            {
                                                sbIds.Append(dobj["FID"]);
                                                sbNumbers.Append(dobj["FNUMBER"]);
                                                sbNames.Append(dobj["FNAME"]);
                                            }
                                        }
                                    }
                                    // Only value types 0 and 1 with a non-blank, non-"0" value
                                    // produce a structured value.
                                    if (bGetFV)
                                    {
                                        var dicAssData = new Dictionary<string, object>();
                                        dicAssData.Add("FId", sbIds.ToString());
                                        dicAssData.Add("FNumber", sbNumbers.ToString());
                                        dicAssData.Add("FName", sbNames.ToString());
                                        dicFlexValues.Add(colItem.Name.Replace("FF", ""), dicAssData);
                                    }
                                    else
                                    {
                                        dicFlexValues.Add((colItem.Name.Replace("FF", "")), dicItem[colItem.Name].ToString());
                                    }
                                }
                            }
                        }

                        // The entry carries the document row's FId and FEntryId, so the caller can
                        // map it back to the source row.
                        var dicAllAuxData = new Dictionary<string, object>();
                        dicAllAuxData.Add("FId", id);
                        dicAllAuxData.Add("FEntryId", entryId);
                        dicAllAuxData.Add("FAuxProps", lstAuxProps);
                        dicAllAuxData.Add("FAuxPropValues", dicFlexValues);

                        dicAuxData.Add(dicAllAuxData);
                    }
                }
            }

            // Entries follow the input row order, then the detail row order.
            return dicAuxData;
        }

        /// <summary>
        /// 辅助资料值 基础资料类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="valueSource">源辅助资料表单标识</param>
        /// <param name="value">辅助资料ID</param>
        /// <returns></returns>
        private static DynamicObject GetBaseDataByAuxProp(Context ctx, string valueSource, string value)
        {
            // valueSource is the form id whose metadata defines the object type to load.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, valueSource, true) as FormMetadata;
            // value is passed as the primary key. The caller then reads the result's ID, NUMBER
            // and NAME properties.
            DynamicObject[] objs = BusinessDataServiceHelper.LoadFromCache(ctx, new object[] { value }, meta.BusinessInfo.GetDynamicObjectType());
            // No object for that key gives null, which the callers turn into empty strings.
            if (objs.Length > 0)
            {
                return objs[0];
            }

            return null;
        }

        /// <summary>
        /// 获取辅助资料值 核算项目类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="valueSource">源辅助资料表单标识</param>
        /// <param name="value">辅助资料ID</param>
        /// <returns></returns>
        private static DynamicObject GetAssistDataByAuxProp(Context ctx, string valueSource, string value)
        {
            StringBuilder sbSQL = new StringBuilder();
            // The aliases rename the entry id to FID and the localized text to FNAME, so callers
            // read FID, FNUMBER and FNAME as for other rows. The name uses the user's locale.
            sbSQL.AppendLine($@"
SELECT ADE.FENTRYID FID,ADE.FNUMBER,ADEL.FDATAVALUE FNAME FROM T_BAS_ASSISTANTDATAENTRY ADE
LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ADEL ON ADEL.FENTRYID=ADE.FENTRYID AND ADEL.FLOCALEID={ctx.UserLocale.LCID}
WHERE ADE.FID=@FID AND ADE.FENTRYID=@FENTRYID
");
            // Both values are bound as string parameters: valueSource is the assistant data type
            // id and value is the entry id.
            DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, sbSQL.ToString(), null, null, CommandType.Text,
                new SqlParam("@FID", KDDbType.String, valueSource),
                new SqlParam("@FENTRYID", KDDbType.String, value));
            // Returns the first matching entry, or null when the type and entry pair does not
            // exist.
            if (dyc.Count > 0)
            {
                return dyc[0];
            }
            return null;
        }

        /// <summary>
        /// 判断是否为数字(正整数)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNumeric(string str)
        {
            // The pattern allows only ASCII digits 0-9, and any number of them, including none.
            System.Text.RegularExpressions.Regex regex =
             new System.Text.RegularExpressions.Regex(@"^[0-9]*$");
            // "123" and "0" give true, and so does the empty string. "-1", "1.5" and " 1" give
            // false. A null argument makes IsMatch throw ArgumentNullException.
            return regex.IsMatch(str);
        }
    }
}
