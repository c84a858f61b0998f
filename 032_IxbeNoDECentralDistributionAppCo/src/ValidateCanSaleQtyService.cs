/*
 * Checks, when a store requisition bill is audited, that each material's total requested base
 * quantity fits within what a distributing organisation can still sell. ValidateCanSaleQty maps
 * each line's material to a master id and groups lines by distributing organisation and master id,
 * summing the outstanding quantity. It then asks UnitsApplyGoodsService once per organisation for
 * available quantities and seeds a running per-instance cache from them. ValidateOp compares each
 * group against the cache and records an error for every group that is short or missing. Only when
 * the whole bill passes are its quantities subtracted, so later bills checked through this
 * instance see what earlier passing bills left.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    /// <summary>
    /// 门店订货单存在审核的时候校验可售数量接口
    /// </summary>
    [HotUpdate]
    public class ValidateCanSaleQtyService : IValidateCanSaleQtyService
    {
        /// <summary>
        /// 集合，只会在单据验证第一笔数据的时候清空
        /// 用来将调接口计算得出的可售数量在此保存，以便下一次循环重新计算可售数量
        /// Keyed by distributing organisation and master id.
        /// </summary>
       ConcurrentDictionary<Tuple<long, long>,decimal> conDicSaleQty = new ConcurrentDictionary<Tuple<long, long>, decimal>();

        /// <summary>
        /// 审核查询物料可售数量是否大于订货量
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dataEntity">当前行数据</param>
        /// <param name="validateContext">验证上下文</param>
        /// <param name="orgId">配货组织</param>
        /// <returns></returns>
        public bool ValidateCanSaleQty(Context ctx, ExtendedDataEntity dataEntity, ValidateContext validateContext, long orgId)
        {
            //第一笔数据验证，清空conDicSaleQty
             if (dataEntity.DataEntityIndex == 0)
             {
                 // Clearing at index 0 starts a fresh running balance for each validation batch,
                 // so deductions from an earlier batch are not carried into a new one. Later bills
                 // in the same batch keep what earlier bills left.
                 conDicSaleQty.Clear();
             }
            //查询订货操作启用的校验规则是否成立，如果参数值是False，表示校验不启用，直接退出
            bool isSaleOver = CommonServiceHelper.GetSystemParamValue<bool>(ctx, orgId, "JALMEREN_SCMS_OrderSystemParameter", "FSaleOver", false);
            // The parameter is read for the orgId passed in by the caller, and false is used when
            // it is unset.
            if(!isSaleOver)
            {
                // Returns true when the check is switched off, with the cache already cleared for
                // index 0: nothing is checked, so the bill passes.
                return true;
            }
            // The bill's line entries. Each line supplies the distributing organisation, material,
            // sequence number and requested and delivered base quantities used below.
            Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection details = (DynamicObjectCollection)dataEntity["FEntity"];
            //1. 获取物料集合，挨个向MasterId赋值   物料id->物料statucid集合字典
            var dicMaterial = GetMaterialCollections(ctx, details);

            //2. 查询出组织和物料的集合关系  一定的schema:配货id->物料statucid:schema集合:物料编码:物料名称:基本单位数量
            var dic = GetOrgAndMaterialCollections(details, dicMaterial);
            //3. 组装获取可售数量的对象:配货id：物料id数组
            var querySaleVoluEntity = GetSaleVoluEntity(dic);
            //4. 调接口，取出其他单据已操作的数量
            UnitsApplyGoodsService unitsApplyGoodsService = new UnitsApplyGoodsService();
            // Returns available quantities per master id, asked per distributing organisation; they
            // are read only on the first bill because of the isFirst rule in UpdateSaleQty.
            Dictionary<long, List<ReturnSalesvoEntity>> returnSales = querySaleVoluEntity.ToDictionary(q => q.FDeliveryOrgId, q => unitsApplyGoodsService.SalesvoluInventory(ctx, new List<SalesvoluInventoryEntity> { q }));

            //5 将可售数量更新到集合
            UpdateSaleQty(dic, returnSales, true);

            //6. 单据的逐条校验
            bool passed = ValidateOp(dataEntity, validateContext, dic);

            //7. 审核或者操作成功时：可售数量=可售数量-基本数量
            if (passed)
            {
                // Deduction runs only after a full pass, so a bill that fails on any line reserves
                // nothing. Example: the service reports 10 for organisation A and master M. Bill
                // one needs 4, passes and leaves 6. Bill two needs 7; the seeding step keeps 6
                // because the key already exists, and the check fails with 6 still left.
                UpdateSaleQty(dic, returnSales, false);
            }
            return passed;
        }

        /// <summary>
        /// 更新方法
        /// </summary>
        /// <param name="dic">当前单据使用到的统一物料Statusid字典</param>
        /// <param name="orgReturnSales">查询到的库可售数量集合，按配货组织</param>
        /// <param name="isFirst"> 可售数量为调接口第一次赋值的时候，需要用调接口的值进行赋值
        ///                            可售数量为调接口循环多次赋值时，需要用调接口的值减去基本数量的值赋值</param>
        private void UpdateSaleQty(Dictionary<long, Dictionary<long, Tuple<string,string,string,decimal>>> dic, Dictionary<long, List<ReturnSalesvoEntity>> orgReturnSales, bool isFirst)
        {
            // Called twice per bill. With isFirst true it seeds cache entries that do not yet
            // exist. With isFirst false, after a passing check, it deducts this bill's quantities.
            // Each group is matched to the returned rows by master id.
            foreach (var item in dic)
            {
                Dictionary<long, Tuple<string, string, string, decimal>> details = item.Value;
                // This lookup finds every organisation because orgReturnSales was built from the
                // same organisation keys as dic.
                List<ReturnSalesvoEntity> returnSales = orgReturnSales[item.Key];
                foreach (KeyValuePair<long, Tuple<string, string, string, decimal>> d in details)
                {
                    // Keys here are master ids from GetMaterialCollections; the running
                    // available-quantity entry is kept per distributing organisation.
                    long MasterId = d.Key;
                    // The cache key pairs organisation and master id, so the same material drawn
                    // from two organisations is tracked separately.
                    var key = Tuple.Create(item.Key, MasterId);
                    Tuple<string, string, string, decimal> items = d.Value;
                    decimal baseQty = items.Item4;
                    //无查询结果，说明无可售数量
                    if (returnSales == null || returnSales.Count == 0)
                    {
                        // An empty result ends the update of this organisation, so nothing is
                        // seeded for it and ValidateOp reports each of its lines as short.
                        break;
                    }
                    // The returned rows are scanned in full for each group, and every row whose
                    // master id matches is applied.
                    foreach (var returnSale in returnSales)
                    {
                        long returnMasterId = returnSale.FMasterId;
                        decimal returnBscQty = returnSale.FCanSale;
                        if (returnMasterId.CompareTo(MasterId) == 0)
                        {
                            // Seeding never overwrites an existing entry, so the running balance
                            // from earlier bills in the batch wins over the freshly returned
                            // figure. In the deduct branch, AddOrUpdate stores the returned figure
                            // if the key is absent. Otherwise it subtracts baseQty unless that
                            // would go below zero, in which case the value stays as it was: 10
                            // with 4 needed becomes 6, while 3 with 4 needed stays 3.
                            if (isFirst)
                            {
                                if (!conDicSaleQty.ContainsKey(key))
                                {
                                    conDicSaleQty.TryAdd(key, returnBscQty);
                                }
                            }
                            else
                            {
                                //先更新基本数量
                                conDicSaleQty.AddOrUpdate(key, returnBscQty, (k, v) => v - baseQty < 0 ? v : v - baseQty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 单据具体业务操作校验
        /// </summary>
        /// <param name="dataEntity">当前行数据</param>
        /// <param name="validateContext"> 验证上下文</param>
        /// <param name="dic"> Dic第一个参数：配货组织,第二个参数：Statucid:schema:物料Number：物料Name:基本单位数量
        ///                        Tuple:第一个参数：涉及到的schema拆分组成字符串
        ///                        第二个参数：物料编码
        ///                        第三个参数：物料名称
        ///                        第四个参数：基本单位累加数量</param>
        private bool ValidateOp(ExtendedDataEntity dataEntity, ValidateContext validateContext, Dictionary<long, Dictionary<long, Tuple<string, string, string, decimal>>> dic)
        {
            // Every group is checked even after a failure, so the user gets one error per short
            // group rather than only the first. passed only records whether any group failed.
            bool passed = true;
            foreach (var item in dic)
            {
                Dictionary<long, Tuple<string, string, string, decimal>> details = item.Value;
                foreach (KeyValuePair<long, Tuple<string, string, string, decimal>> d in details)
                {
                    long MasterId = d.Key;
                    Tuple<string, string, string, decimal> items = d.Value;
                    string seq = items.Item1;
                    string materialNumber = items.Item2;
                    string materialName = items.Item3;
                    decimal baseQty = items.Item4;
                    bool isContrainst = false;
                    var key = Tuple.Create(item.Key, MasterId);
                    // A group has no cache entry when the service returned nothing for its
                    // organisation or no row for its master id. Both cases are reported just like
                    // an insufficient quantity.
                    if (conDicSaleQty.ContainsKey(key))
                    {
                        isContrainst = true;
                        decimal returnBscQty = conDicSaleQty[key];
                        // An equal quantity passes: 7 available against 7 requested is accepted,
                        // while 6 against 7 is not.
                        if (returnBscQty.CompareTo(baseQty) < 0)
                        {
                            //给出校验提示
                            AddValidateInfo(dataEntity, validateContext, seq, materialNumber, materialName);
                            passed = false;
                        }
                    }
                    if (!isContrainst)
                    {
                        //给出校验提示
                        AddValidateInfo(dataEntity, validateContext, seq, materialNumber, materialName);
                        passed = false;
                    }
                }
            }
            return passed;
        }

        /// <summary>
        /// Builds one request per distributing organisation, listing the master ids needed there.
        /// ValidateCanSaleQty then sends each request in its own service call.
        /// </summary>
        private List<SalesvoluInventoryEntity> GetSaleVoluEntity(Dictionary<long, Dictionary<long, Tuple<string,string,string,decimal>>> dic)
        {
            List<SalesvoluInventoryEntity> entities = new List<SalesvoluInventoryEntity>();
            foreach (var item in dic)
            {
                long orgId = item.Key;
                Dictionary<long, Tuple<string, string, string, decimal>> details = item.Value;
                SalesvoluInventoryEntity entity = new SalesvoluInventoryEntity();
                entity.FDeliveryOrgId = orgId;
                var tmpMasterIds = new ArrayList();
                foreach (KeyValuePair<long, Tuple<string, string, string, decimal>> d in details)
                {
                    long MasterId = d.Key;
                    if (!tmpMasterIds.Contains(MasterId))
                    {
                        tmpMasterIds.Add(MasterId);
                    }
                }
                // ArrayList.ToArray with typeof(long) returns a typed array, which the cast to
                // long[] requires.
                entity.FMasterIds = (long[])tmpMasterIds.ToArray(typeof(long));
                entities.Add(entity);
            }
            return entities;
        }

        /// <summary>
        /// Groups the bill lines by organisation, then by master id. Each group holds the
        /// comma-joined sequence numbers, the material number and name from the first line seen,
        /// and the summed outstanding base quantity.
        /// </summary>
        private Dictionary<long, Dictionary<long, Tuple<string, string, string, decimal>>> GetOrgAndMaterialCollections(DynamicObjectCollection details, Dictionary<long, long> dicMaterial)
        {
            Dictionary<long, Dictionary<long, Tuple<string, string,string, decimal>>> returnDic = new Dictionary<long, Dictionary<long,Tuple<string, string, string, decimal>>>();
            foreach (DynamicObject detail in details)
            {
                //配货组织 
                long orgId = Convert.ToInt64(detail["FDISPATCHORGIDDETAIL_Id"]);

                //物料id
                long materialId = Convert.ToInt64(detail["MATERIALID_Id"]);
                // A material with no row in the master id lookup falls back to 0, so all such
                // lines of one organisation are pooled under master id 0.
                long statusId = 0;
                if (dicMaterial.ContainsKey(materialId))
                {
                    statusId = dicMaterial[materialId];
                }
                //当前schema
                int seq = Convert.ToInt32(detail["Seq"]);

                //物料编码和名称
                string materialNumber = "";
                string materialName = "";
                var materiasDy = detail["MaterialId"] as DynamicObject;
                if (materiasDy != null)
                {
                    var materialBase = materiasDy["MaterialBase"] as DynamicObjectCollection;
                    if (materialBase != null)
                    {
                        // A line is left out of the check when any MaterialBase entry marks the
                        // material as directly distributed but not uniformly distributed. Such
                        // lines never reach the groups, the service request or the cache.
                        bool isNoCheck = false;
                        foreach (var item in materialBase)
                        {
                            bool isUnificationCD = (bool) item["IsUnificationCD"];  //是否中央统配
                            bool isDirectCD = (bool)item["IsDirectCD"];  //是否中央直配
                            if (isUnificationCD == false && isDirectCD == true)
                            {
                                isNoCheck = true;
                            }
                        }
                        if (isNoCheck)
                        {
                            continue;
                        }
                    }
                    // Number and name are read only when the material object is present. Otherwise
                    // the group keeps empty strings, and the error message shows them blank.
                    materialNumber = materiasDy["Number"].ToString();
                    materialName = materiasDy["Name"].ToString();
                }
               
                //本次单据使用的可售数量时，基本单位数量
                decimal baseQty = Convert.ToDecimal(detail["FApplyBaseQty"]) - Convert.ToDecimal(detail["DeliveryBaseQty"]);
                // The outstanding quantity is requested minus delivered base quantity; for
                // example, 10 requested and 3 delivered reserves 7.
                if (returnDic.ContainsKey(orgId))
                {
                    //自由搭配，同一schema的同一物料，存在不同仓库，需要进行统计
                    // t1:0 seq序号 |t2:物料编码 |t3:物料名称|t4:本次单据使用的可售数量时 
                    Dictionary<long, Tuple<string,string,string, decimal>> returnDetails = returnDic[orgId];
                    if (returnDetails.ContainsKey(statusId))
                    {
                        Tuple<string, string, string, decimal> items = returnDetails[statusId];
                        //当前物料对应的schema以及schema是否重复的判断
                        string schema = items.Item1;
                        decimal baseQtyed = items.Item4;
                        string newSchema = string.Format("{0},{1}", schema, seq);
                        decimal newBaseQty = baseQtyed + baseQty;
                        returnDetails[statusId] = Tuple.Create(newSchema, items.Item2, items.Item3,newBaseQty);
                    }
                    else
                    {
                        returnDetails.Add(statusId, Tuple.Create(seq.ToString(), materialNumber, materialName, baseQty));
                    }
                }
                else
                {
                    //该配货组织下，涉及到的schema及物料情况
                    Dictionary<long, Tuple<string, string, string, decimal>> returnDetails = new Dictionary<long, Tuple<string, string, string, decimal>>();
                    // The first line for an organisation creates its inner dictionary, which later
                    // lines of that organisation extend.
                    returnDetails.Add(statusId, Tuple.Create(seq.ToString(), materialNumber, materialName, baseQty));
                    returnDic.Add(orgId, returnDetails);
                }
            }
            return returnDic;
        }

        /// <summary>
        /// 获取物料MasterId的集合
        /// </summary>
        /// <param name="details"></param>
        private Dictionary<long, long> GetMaterialCollections(Context ctx, DynamicObjectCollection details)
        {
            // Returns a map from material id to master id, reading the material table once for all
            // distinct material ids on the bill.
            Dictionary<long, long> dicMaterial = new Dictionary<long, long>();
            List<long> materialList = new List<long>();//物料id集合
            foreach (DynamicObject detail in details)
            {
                long materialId = Convert.ToInt64(detail["MaterialId_Id"]);
                if (!materialList.Contains(materialId))
                {
                    materialList.Add(materialId);
                }
            }

            //获取统一物料MasterId
            StringBuilder strSql = new StringBuilder();
            // Ids are joined as numbers into an IN list. NOLOCK reads without waiting on locks
            // held by other transactions.
            strSql.AppendFormat("SELECT DISTINCT FMATERIALID,FMASTERID FROM T_BD_MATERIAL WITH (NOLOCK) WHERE FMATERIALID IN ({0})",
                    string.Join<long>(",", materialList));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, CommandType.Text);
            foreach (DynamicObject item in res)
            {
                //物料id
                long materialId = Convert.ToInt64(item["FMATERIALID"]);
                long statusId = Convert.ToInt64(item["FMASTERID"]);
                // If the query yields a material id twice, only the first master id read is kept.
                if (!dicMaterial.ContainsKey(materialId))
                {
                    dicMaterial.Add(materialId, statusId);
                }
            }
            return dicMaterial;
        }

        /// <summary>
        /// 添加错误提示,门店订货单审核， 申请数量-出库数量 > 可售数量  提示报错 
        /// </summary>
        /// <param name="dataEntity">当前行</param>
        /// <param name="validateContext"></param>
        /// <param name="seq">序号</param>
        /// <param name="materialNumber">物料编码</param>
        /// <param name="materialName">物料名称</param>
        private void AddValidateInfo(ExtendedDataEntity dataEntity, ValidateContext validateContext, string seq, string materialNumber, string materialName)
        {
            // Records the error against this bill with its Id and batch index and error code 001.
            // The message names the bill number, the group's sequence text, the material number
            // and name, and the title names the audit of that bill.
            validateContext.AddError(dataEntity.DataEntity, new ValidationErrorInfo(string.Empty,
                dataEntity.DataEntity["Id"].ToString(),
                dataEntity.DataEntityIndex,
                0,
                "001",
                 string.Format("单据编号为“{0}”的门店要货申请单，明细信息中序号为{1}的记录，物料[{2}-{3}]，总可售数量不足！",
                    dataEntity["BillNO"], seq, materialNumber, materialName),
                    string.Format("审核：{0}", dataEntity["BillNO"]),
                    ErrorLevel.Error));
        }
    }
}
