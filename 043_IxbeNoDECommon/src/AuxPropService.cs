/*
 * Matches price-list detail rows against a bill's auxiliary properties for one material.
 * InitMatchPriceListAuxProp must run first. It loads the auxiliary-property data objects that the
 * detail rows reference into AuxProsDics. It also reads, per material master id, which auxiliary
 * properties take part in price matching into MaterialAffectPriceAuxProPackage. GetMatchPriceList
 * then reads both fields and returns the first detail row whose auxiliary values agree with the
 * bill's. MatchPriceAuxProp applies the same comparison rule to two given objects and uses no
 * instance state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;

namespace IxbeNo.DE.Common
{
    /// <summary>
    /// 辅助属性处理服务类
    /// </summary>
    public class AuxPropService
    {
        /// <summary>
        /// 价目表辅助属性字典
        /// </summary>
        private Dictionary<long, DynamicObject> AuxProsDics;
        /// <summary>
        /// 价目表辅助属性参与物料价目表匹配
        /// </summary>
        private MaterialAffectPriceAuxProArgPackage MaterialAffectPriceAuxProPackage;

        /// <summary>
        /// 初始化物料价目表辅助属性匹配数据
        /// </summary>
        public void InitMatchPriceListAuxProp(Context ctx, DynamicObjectCollection dycol)
        {
            // Both fields are replaced on every call, so a later call discards what was loaded for
            // earlier rows. Until this has run, the fields are null and GetMatchPriceList throws.
            this.AuxProsDics = this.LoadPriceListAuxProObject(ctx, dycol);
            // Material ids come from each row's MaterialId_Id and are deduplicated. The package
            // that comes back is keyed by material master id, which is what GetMatchPriceList
            // expects as its first argument.
            this.MaterialAffectPriceAuxProPackage = LoadMaterialAffectPriceAuxProArgs(ctx, dycol.Select(p => Convert.ToInt64(p["MaterialId_Id"])).Distinct().ToList());
        }

        /// <summary>
        /// 加载辅助属性物模型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dycol">单据体</param>
        /// <returns></returns>
        private Dictionary<long, DynamicObject> LoadPriceListAuxProObject(Context ctx, DynamicObjectCollection dycol)
        {
            IMetaDataService metaDataService = ServiceFactory.GetService<IMetaDataService>(ctx);
            IViewService viewService = ServiceFactory.GetService<IViewService>(ctx);
            // Loads the form metadata whose dynamic object type describes the auxiliary-property
            // records loaded below.
            FormMetadata meta = (FormMetadata)metaDataService.Load(ctx, "BD_FLEXSITEMDETAILV", true);
            object[] pkIds = new object[] { 0 };
            DynamicObject[] dyDetails = null;
            Dictionary<long, DynamicObject> results = new Dictionary<long, DynamicObject>();

            // Convert.ToInt64 turns a null id into 0, so rows without an auxiliary property drop
            // out here. For example, ids 5, 0, 5, 7 give [5, 7].
            List<long> auxPropIdList = dycol.Where(p => Convert.ToInt64(p["AuxPropId_Id"]) > 0).Select(p => Convert.ToInt64(p["AuxPropId_Id"])).Distinct().ToList();
            // With no ids, nothing is loaded and an empty dictionary comes back.
            if (auxPropIdList != null && auxPropIdList.Count() > 0)
            {
                pkIds = new object[auxPropIdList.Count];
                for (int i = 0; i < pkIds.Length; i++)
                {
                    pkIds[i] = auxPropIdList[i];
                }
                // Loads the records for all ids in one call; an id with no record is simply absent
                // from the result.
                dyDetails = viewService.LoadFromCache(ctx, pkIds, meta.BusinessInfo.GetDynamicObjectType());
                if (dyDetails != null && dyDetails.Count() > 0)
                {
                    foreach (DynamicObject dyDetail in dyDetails)
                    {
                        long key = Convert.ToInt64(dyDetail["id"]);
                        // If two loaded records share an id, the first one is kept.
                        if (!results.ContainsKey(key))
                        {
                            results.Add(key, dyDetail);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// 加载物料参与价目表匹配的辅助属性
        /// </summary>
        public MaterialAffectPriceAuxProArgPackage LoadMaterialAffectPriceAuxProArgs(Context ctx, List<long> matIds)
        {
            MaterialAffectPriceAuxProArgPackage package = new MaterialAffectPriceAuxProArgPackage();
            // A null or empty id list returns an empty package without touching the database.
            if (matIds == null || matIds.Count <= 0)
            {
                return package;
            }
            matIds = matIds.Distinct().ToList();
            int intCount = matIds.Count();
            if (intCount <= 0) return package;
            // Returns one row per distinct master id, material id, property and value type, for
            // properties flagged FISAFFECTPRICE='1' on the material. The material ids are passed
            // as one table-typed parameter that fn_StrSplit expands, and the count fills the
            // cardinality hint. Because the material id is in the select list, one master id can
            // yield the same property on several rows.
            string sqlCount = string.Format(@"SELECT  DISTINCT TBM.FMASTERID,TM.FMATERIALID,TM.FAUXPROPERTYID,TP.FVALUETYPE 
                                    from t_bd_materialauxpty TM
                                    INNER JOIN t_bd_material TBM ON TBM.FMATERIALID=TM.FMATERIALID 
                                    INNER JOIN T_BD_FLEXAUXPROPERTY TP ON TM.FAUXPROPERTYID=TP.fid 
                                    inner join  (select /*+ cardinality(b {0})*/ fid from table(fn_StrSplit(@FID, ',',1)) b) tb on TM.FMATERIALID=tb.fid 
                                    where TM.FISAFFECTPRICE='1'", intCount);
            SqlParam param = new SqlParam("@FID", KDDbType.udt_inttable, matIds.ToArray());
            using (IDataReader dr = DBUtils.ExecuteReader(ctx, sqlCount, param))
            {
                while (dr.Read())
                {
                    // Results are keyed by FMASTERID, not by the queried FMATERIALID. How repeated
                    // master id and property pairs are kept is up to AddArg.
                    long modelId = Convert.ToInt64(dr["FMASTERID"]);
                    long fAuxPropID = Convert.ToInt64(dr["FAUXPROPERTYID"]);
                    // The value type later picks which column name is compared; 2 is handled as
                    // text.
                    int valueType = Convert.ToInt32(dr["FVALUETYPE"]);
                    package.AddArg(modelId, fAuxPropID, valueType);
                }
            }

            return package;
        }

        /// <summary>
        /// 获取匹配的物料价格表
        /// </summary>
        /// <param name="materialMasterId">物料内码</param>
        /// <param name="priceitems">价目表明细集合</param>
        /// <param name="billAuxPro">单据辅助属性</param>
        /// <returns></returns>
        public DynamicObject GetMatchPriceList(long materialMasterId, DynamicObject[] priceitems, long billAuxProId, DynamicObject billAuxPro)
        {
            // Stays null when priceitems is empty or no row matches, so the caller gets null when
            // there is no price.
            DynamicObject matchPrice = null;
            // Rows are checked in array order and the first match wins, so the caller's ordering
            // decides between rows that both qualify.
            foreach (DynamicObject item in priceitems)
            {


                long priceListAuxProId = Convert.ToInt64(item["AuxPropId_Id"]);

                // This check comes before the package lookup. A row without an auxiliary property
                // therefore matches a bill without one, even if the material has price-affecting
                // properties.
                if (billAuxProId == 0 && priceListAuxProId == 0) //单据上和价目表上都没有辅助属性
                {
                    matchPrice = item;
                    break;
                }

                // The lookup depends only on materialMasterId. When it yields nothing, the current
                // row is taken regardless of its auxiliary values.
                List<MaterialAffectPriceAuxProArg> materialAffectPriceAuxProArgs = this.MaterialAffectPriceAuxProPackage.GetArgs(materialMasterId);
                if (materialAffectPriceAuxProArgs == null || materialAffectPriceAuxProArgs.Count == 0) //物料上未启用辅助属性参与供应商价格表匹配
                {
                    matchPrice = item;
                    break;
                }

                DynamicObject priceListAuxPro = null;
                if (this.AuxProsDics.ContainsKey(priceListAuxProId))
                {
                    priceListAuxPro = this.AuxProsDics[priceListAuxProId];
                }

                // Neither side has an object, so there is nothing to compare. An example is a bill
                // with a null billAuxPro against a row whose id is not in AuxProsDics.
                if (billAuxPro == null && priceListAuxPro == null)
                {
                    matchPrice = item;
                    break;
                }

                bool isMatch = true;

                foreach (MaterialAffectPriceAuxProArg auxProArg in materialAffectPriceAuxProArgs)
                {
                    string auxPropertyIndex = String.Empty;
                    // Text properties are read from column "F"+id and all others from the "_Id"
                    // field. Property 1001 of type 2 reads "F1001"; of any other type it reads
                    // "F1001_Id".
                    if (auxProArg.AuxPropertyValueType == 2) //文本
                    {
                        auxPropertyIndex = "F" + auxProArg.AuxPropertyId;
                    }
                    else
                    {
                        auxPropertyIndex = "F" + auxProArg.AuxPropertyId + "_Id";
                    }

                    // When only one side has an object, a property counts as equal only if the
                    // present side's value is blank. Any non-blank value rejects the row.
                    if (billAuxPro != null && priceListAuxPro == null) //如果单据上值不为空但是要匹配的价目表值为空，那么这不是满足匹配条件的
                    {
                        if (string.IsNullOrWhiteSpace(Convert.ToString(billAuxPro[auxPropertyIndex])))
                        {
                            continue;
                        }
                        isMatch = false;
                        break;
                    }
                    else if (billAuxPro == null && priceListAuxPro != null) //如果单据上值为空但是要匹配的价目表值不为空，那么这不是满足匹配条件的
                    {
                        if (string.IsNullOrWhiteSpace(Convert.ToString(priceListAuxPro[auxPropertyIndex])))
                        {
                            continue;
                        }
                        isMatch = false;
                        break;
                    }
                    else if (billAuxPro != null && priceListAuxPro != null && Convert.ToString(billAuxPro[auxPropertyIndex]).Trim() != Convert.ToString(priceListAuxPro[auxPropertyIndex]).Trim())
                    {
                        isMatch = false;
                        break;
                    }
                }
                // isMatch is still true only when every price-affecting property agreed or was
                // skipped as blank.
                if (isMatch)
                {
                    matchPrice = item;
                    break;
                }

            }
            return matchPrice;
        }

        /// <summary>
        /// 匹配辅助属性
        /// </summary>
        public bool MatchPriceAuxProp(List<MaterialAffectPriceAuxProArg> materialAffectPriceAuxProArgs, long AuxProId1, DynamicObject AuxPro1, long AuxProId2, DynamicObject AuxPro2)
        {
            // Returns true when no properties are configured, when both ids are 0, or when both
            // objects are null. Values are compared only after these checks.
            if (materialAffectPriceAuxProArgs == null || materialAffectPriceAuxProArgs.Count() == 0)
            {
                return true;
            }

            if (AuxProId1 == 0 && AuxProId2 == 0) //单据上和价目表上都没有辅助属性
            {
                return true;
            }

            if (AuxPro1 == null && AuxPro2 == null)
            {
                return true;
            }

            bool isMatch = true;
            // Uses the same per-property rule as GetMatchPriceList, with AuxPro1 as the bill side
            // and AuxPro2 as the target. The first difference stops the loop.
            foreach (MaterialAffectPriceAuxProArg auxProArg in materialAffectPriceAuxProArgs)
            {
                string auxPropertyIndex = String.Empty;
                if (auxProArg.AuxPropertyValueType == 2) //文本
                {
                    auxPropertyIndex = "F" + auxProArg.AuxPropertyId;
                }
                else
                {
                    auxPropertyIndex = "F" + auxProArg.AuxPropertyId + "_Id";
                }

                if (AuxPro1 != null && AuxPro2 == null) //如果单据上值不为空但是要匹配的值为空，那么这不是满足匹配条件的
                {
                    if (string.IsNullOrWhiteSpace(Convert.ToString(AuxPro1[auxPropertyIndex])))
                    {
                        continue;
                    }
                    isMatch = false;
                    break;
                }
                else if (AuxPro1 == null && AuxPro2 != null) //如果单据上为空但是要匹配的目标值不为空，那么这不是满足匹配条件的
                {
                    if (string.IsNullOrWhiteSpace(Convert.ToString(AuxPro2[auxPropertyIndex])))
                    {
                        continue;
                    }
                    isMatch = false;
                    break;
                }
                else if (AuxPro1 != null && AuxPro2 != null && Convert.ToString(AuxPro1[auxPropertyIndex]).Trim() != Convert.ToString(AuxPro2[auxPropertyIndex]).Trim())
                {
                    isMatch = false;
                    break;
                }

            }


            if (isMatch)
            {
                return true;
            }

            return false;
        }

    }
}
