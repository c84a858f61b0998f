/*
 * Warns when a material's canteen units have no fixed conversion to its base unit. Validate builds
 * one conversion request for each unit field from GetUnitConvertKeyList on every material that has
 * a DEBD_MaterialDining row. It asks IUnitConvertService for all rates in a single call.
 * AddValidationError then walks the same materials and fields again and warns for each filled
 * field whose rate is missing or has a numerator of -1. Each walk numbers its steps with its own
 * counter, and these numbers are the keys that join requests to results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.Core.BD;
using IxbeNo.Core.MFG.EntityHelper;
using IxbeNo.BD.Contracts;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.BD.App.Common.ServicePlugIn.Material.Validator
{
    public class UnitValidator : AbstractValidator
    {
        /// <summary>
        /// Describes one unit field to check: the sub-entity that holds it, the field key read from
        /// that entity's first row, and the unit type that selects the error text.
        /// </summary>
        public class UnitConvertKey1
        {
            /// <summary>
            /// 序号
            /// </summary>
            public int Index { get; set; }

            /// <summary>
            /// 单位键
            /// </summary>
            public string UnitKey { get; set; }

            /// <summary>
            /// 分子键
            /// </summary>
            public string NumKey { get; set; }

            /// <summary>
            /// 分母键
            /// </summary>
            public string NomKey { get; set; }

            /// <summary>
            /// 实体名
            /// </summary>
            public string EntityKey { get; set; }

            /// <summary>
            /// 换算类型
            /// </summary>
            public UnitValidator.Enu_UnitType1 UnitType { get; set; }
        }

        public enum Enu_UnitType1
        { 
            /// <summary>
            /// The unit types only select an error message; their numeric values are never read
            /// here.
            /// </summary>
            GoodsUnitID = 13,
            FirstUnitID = 14,
            SecondUnitID = 15,
            ProcessUnitID = 16,
        }
        /// <summary>
        /// The dictionary is built once for the class. The type-to-message lookup decides whether a
        /// failing field produces an error at all.
        /// </summary>
        static Dictionary<Enu_UnitType1, string> dicErrorInfo = InitErrorInfo();

        private static Dictionary<Enu_UnitType1, string> InitErrorInfo()
        {
            return new Dictionary<Enu_UnitType1, string>()
            {
                { Enu_UnitType1.GoodsUnitID, ResManager.LoadKDString("要货单位与基本单位不存在固定换算关系！", "001001000000386", SubSystemType.BD)},
                { Enu_UnitType1.FirstUnitID, "第一单位与基本单位不存在固定换算关系！"},
                { Enu_UnitType1.SecondUnitID, "第二单位与基本单位不存在固定换算关系！" },
                { Enu_UnitType1.ProcessUnitID, "初加工单位与基本单位不存在固定换算关系！" }
            };
        }
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // The service is fetched once per Validate call and used for a single batched
            // GetUnitConvertRateList request.
            IUnitConvertService localService = ServiceFactory.GetLocalService<IUnitConvertService>();

            DynamicObject[] ArrayDataEntities = dataEntities.Select(p => p.DataEntity).ToArray();
            // Materials are looked up by Id. If two entities in one batch share an Id,
            // ToDictionary throws ArgumentException.
            Dictionary<long, DynamicObject> dicMaterial = ArrayDataEntities.ToDictionary(p => Convert.ToInt64(p["Id"]));

            List<UnitConvertKey1> unitKeyList = GetUnitConvertKeyList();
            //根据物料属性信息中单据中单位转化为基本单位不存在固定换算关系的判断处理
            List<GetUnitConvertRateArgs> listUnitConvertRateArgs = GetUnitConvertRateArgs(dataEntities, dicMaterial, unitKeyList);

            // 获取每个物料转换的换算率
            Dictionary<long, UnitConvert> dicUnitConvert = localService.GetUnitConvertRateList(this.Context, listUnitConvertRateArgs);

            AddValidationError(dataEntities, dicMaterial, unitKeyList, dicUnitConvert, validateContext);


        }

        /// <summary>
        /// 添加校验错误
        /// </summary>
        /// <param name="dataEntities">待校验的数据包</param>
        /// <param name="dicMaterial">所有数据包中的物料信息</param>
        /// <param name="unitKeyList">所有转换的单位字段</param>
        /// <param name="dicUnitConvert">单位转换率集合</param>
        /// <param name="validateContext">校验上下文</param>
        private void AddValidationError(ExtendedDataEntity[] dataEntities,
            Dictionary<long, DynamicObject> dicMaterial,
            List<UnitConvertKey1> unitKeyList,
            Dictionary<long, UnitConvert> dicUnitConvert,
            ValidateContext validateContext)
        {
            List<ExtendedDataEntity> list = dataEntities.ToList();
            // This counter must advance exactly like the one in GetUnitConvertRateArgs, so that
            // each value names the request the service answered. For two materials that both have
            // a canteen row, keys 1–4 belong to the first material and 5–8 to the second.
            long unitKeyCurrent = 0;
            foreach (ExtendedDataEntity extendedDataEntity in dataEntities)
            {
                long materialID = extendedDataEntity["Id"].ConvertTo<long>(0);
                DynamicObject materialRowData = dicMaterial[materialID];
                foreach (UnitConvertKey1 unitKey in unitKeyList)
                {
                    DynamicObjectCollection subData = materialRowData[unitKey.EntityKey] as DynamicObjectCollection;
                    // A missing canteen row is skipped before the counter moves, just as in the
                    // request builder, which sends no request for it.
                    if (subData == null || subData.Count == 0) continue;

                    unitKeyCurrent += 1;

                    DynamicObject subRowItem = subData[0];


                    long materialUnit = subRowItem[unitKey.UnitKey].ConvertTo<long>(0);
                    // An empty unit field is skipped only after counting. A request was still sent
                    // for it with source unit 0, and its key must be used up to keep later keys
                    // aligned.
                    if (materialUnit <= 0) continue;

                    bool validationFlag = true;
                    UnitConvert unitConvert;
                    if (dicUnitConvert.TryGetValue(unitKeyCurrent, out unitConvert))
                    {
                        validationFlag = GetValidationResult(unitKey, unitConvert);
                    }
                    else
                    {
                        // If the service returned no rate for a request, the field counts as
                        // failing.
                        validationFlag = false;
                    }


                    if (validationFlag == false)
                    {
                        // The reported index is the entity's position in the incoming array.
                        int dataIndex = list.IndexOf(extendedDataEntity);
                        ValidationErrorInfo info = this.CreateValidationErrInfo(materialRowData, dataIndex, unitKey, materialID);
                        if (info != null)
                        {
                            validateContext.AddError(extendedDataEntity, info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 生成校验结果
        /// </summary>
        /// <param name="rowItem">单据行数据</param>
        /// <param name="dataIndex">索引</param>
        /// <param name="unitKey">属性键</param>
        /// <param name="pkId">内码</param>
        /// <returns>校验结果</returns>
        private ValidationErrorInfo CreateValidationErrInfo(DynamicObject rowItem, int dataIndex, UnitConvertKey1 unitKey, long pkId)
        {
            //拼装提示文字
            string materialNum = rowItem["Number"].ToString();

            string errorDescription;
            if (dicErrorInfo.TryGetValue(unitKey.UnitType, out errorDescription) == false)
            {
                // A unit type without a message produces no error, so nothing is reported for that
                // field.
                return null;
            }

            errorDescription = string.Format(ResManager.LoadKDString("编码为{0}的物料，{1}", "001001000001998", SubSystemType.BD), materialNum, errorDescription);

            // Reported as a warning rather than an error, with row index 0 and the material number
            // as the displayed key.
            ValidationErrorInfo validationError = new ValidationErrorInfo(
                    "",
                    pkId.ToString(),
                    dataIndex,
                    0,
                    materialNum,
                    errorDescription,
                    ResManager.LoadKDString("单位校验", "001001000000387", SubSystemType.BD),
                    ErrorLevel.Warning);

            return validationError;
        }

        /// <summary>
        /// 获取校验结果
        /// </summary>
        /// <param name="unitKey">单位转化键</param>
        /// <param name="unitConvert">物料对应的单位转换率</param>
        /// <returns></returns>
        private bool GetValidationResult(UnitConvertKey1 unitKey, UnitConvert unitConvert)
        {
            switch (unitKey.UnitType) 
            {
                case Enu_UnitType1.GoodsUnitID:
                case Enu_UnitType1.FirstUnitID:
                case Enu_UnitType1.SecondUnitID:
                case Enu_UnitType1.ProcessUnitID:
                    {
                        // A numerator of -1 is the only result treated as failing; any other rate,
                        // including zero, passes.
                        if (unitConvert.ConvertNumerator == decimal.MinusOne)
                        {
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }


        /// <summary>
        /// 获取单位转换的对象集合
        /// </summary>
        /// <param name="dataEntities">当前操作的数据包</param>
        /// <param name="dicMaterial">所有数据包对应的物料字典</param>
        /// <param name="unitKeyList">单位换算的对应的KEY值</param>
        /// <returns></returns>
        private List<GetUnitConvertRateArgs> GetUnitConvertRateArgs(ExtendedDataEntity[] dataEntities, Dictionary<long, DynamicObject> dicMaterial, List<UnitConvertKey1> unitKeyList)
        {
            List<GetUnitConvertRateArgs> listArgs = new List<GetUnitConvertRateArgs>();
            long unitKeyCurrent = 0;
            // 循环每一个要实时校验的BE
            foreach (ExtendedDataEntity extendedDataEntity in dataEntities)
            {
                long materialID = extendedDataEntity["Id"].ConvertTo<long>(0);
                DynamicObject materialRowData = dicMaterial[materialID];

                // Requests are made per master id. The source unit is the field's value, and the
                // destination is the base unit from the first MaterialBase row.
                long masterId = materialRowData["MsterID"].ConvertTo<long>(0);

                DynamicObjectCollection dataBase = materialRowData["MaterialBase"] as DynamicObjectCollection;
                long baseUnitId = dataBase[0]["BaseUnitId_Id"].ConvertTo<long>(0);

                // 循环物料每一个要校验的单位转化属性
                foreach (UnitConvertKey1 unitKey in unitKeyList)
                {
                    DynamicObjectCollection subData = materialRowData[unitKey.EntityKey] as DynamicObjectCollection;
                    if (subData == null || subData.Count == 0) continue;


                    // PrimaryKey is a running number across all materials and fields, not a
                    // material id. Results can therefore be matched back only by repeating this
                    // walk in the same order.
                    unitKeyCurrent += 1;
                    GetUnitConvertRateArgs unitConvertArgs = new GetUnitConvertRateArgs()
                    {
                        PrimaryKey = unitKeyCurrent,
                        MasterId = masterId,
                        SourceUnitId = subData[0][unitKey.UnitKey].ConvertTo<long>(0),
                        DestUnitId = baseUnitId
                    };

                    listArgs.Add(unitConvertArgs);
                }
            }

            return listArgs;
        }

        /// <summary>
        /// 获取单位转换的Key集合
        /// </summary>
        /// <returns></returns>
        private List<UnitConvertKey1> GetUnitConvertKeyList()
        {
           // Both walks read this list in this order. All four fields live on the
           // DEBD_MaterialDining entity and are read from its first row.
           return  new List<UnitConvertKey1>()
                {
                    new UnitConvertKey1(){ Index = 1, EntityKey = "DEBD_MaterialDining", UnitKey = "FGoodsUnitID_Id",UnitType = Enu_UnitType1.GoodsUnitID },
                    new UnitConvertKey1(){ Index = 2, EntityKey = "DEBD_MaterialDining", UnitKey = "FFirstUnitID_Id",UnitType = Enu_UnitType1.FirstUnitID },
                    new UnitConvertKey1(){ Index = 3, EntityKey = "DEBD_MaterialDining", UnitKey = "FSecondUnitID_Id",UnitType = Enu_UnitType1.SecondUnitID },
                    new UnitConvertKey1(){ Index = 4, EntityKey = "DEBD_MaterialDining", UnitKey = "FProcessUnitID_Id",UnitType = Enu_UnitType1.ProcessUnitID }
                };
        }
    }
}
