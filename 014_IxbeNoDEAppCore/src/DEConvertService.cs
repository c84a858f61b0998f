/*
 * Fills fields on bills produced by a bill conversion, and checks org setup before such a
 * conversion runs. The public setters read a field's metadata, look up the matching customer,
 * supplier, relation org, expense item or currency, and then write the value through one of the
 * two private SetFieldById overloads. Those overloads load the base-data object from the
 * view-service cache and set both the id property and the object property, so the two always
 * agree. The lookups are SQL queries through DBUtils against the customer, supplier, org business
 * relation, settle type and expense tables. IsCanGetValidOrgId picks a check for a source table,
 * and that check throws a KDException naming the orgs that are not set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using System.Reflection;
using Kingdee.BOS.Contracts;
using System.Data;
using Kingdee.BOS.App;
using IxbeNo.FIN.ServiceHelper;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Contracts;
using System.ComponentModel;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Implements IDEConvertService and holds no fields, so every call works only from its
    /// arguments and the database.
    /// </summary>
    [Description("DE单据转换插件服务方法")]
    public class DEConvertService : IDEConvertService
    {

        /// <summary>
        /// 根据备注中的客户编码设置往来单位
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="bills"></param>
        /// <param name="listCustomerId">使用组织&amp;客户编码</param>
        /// <param name="contactUnitField"></param>
        /// <param name="actOrgIdOrm"></param>
        public void SetcontactUnitField(Context ctx, ExtendedDataEntity[] bills, List<String> listCustomerId, Field contactUnitField, String actOrgIdOrm)
        {
            // One UNION query covers every "orgId&number" pair in listCustomerId, so all bills are
            // matched in memory against a single result set instead of one query per bill.
            string sql = GetBDCustomerId(ctx, listCustomerId);//根据备注过滤使用组织对应的客户信息
            DynamicObjectCollection customerRows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);
            // The as-cast yields null if the field is not a BaseDataField, and SetFieldById then
            // dereferences it, so callers must pass a base-data field.
            BaseDataField contactUnit = contactUnitField as BaseDataField;
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();//缓存通知
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject billHead = bills[i].DataEntity;
                //设置财务会计客户 从备注字段中获取客户代码
                object remark = billHead["REMARK"];
                // Bills with no remark keep their contact unit unchanged. A remark is matched
                // exactly against the customer number, with no trimming.
                if (remark != null)
                {
                    String REMARK = remark.ToString();
                    foreach (DynamicObject item in customerRows)
                    {
                        // A row matches only when both the customer number and the use org equal
                        // the bill's remark and the bill's org id, read from the property named
                        // actOrgIdOrm plus "_id". For example, remark "C001" on a bill whose org
                        // is 101 matches only the row (C001, 101).
                        if (item["Fnumber"].ToString() == REMARK && item["FUSEORGID"].ToString() == billHead[actOrgIdOrm + "_id"].ToString())//客户编码 ，使用组织ID
                        {
                            long FCUSTID = Convert.ToInt64(item["FCUSTID"]);
                            SetFieldById(ctx, billHead, viewService, contactUnit, FCUSTID);
                            // The first matching row wins. Later rows with the same number and
                            // org, which the UNION keeps if their FCUSTID differs, are ignored.
                            break;//改为找到使用组织 即可 对应多个组织
                        }
                    }

                }

            }
        }
        /// <summary>
        /// 通过使用收货组织查找客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billHead"></param>
        /// <param name="actOrgIdOrm"></param>
        /// <param name="recOrgIdOrm"></param>
        /// <param name="CustmorField"></param>
        public void SetCustmorByRecOrgId(Context ctx, DynamicObject billHead, string actOrgIdOrm, string recOrgIdOrm, Field CustmorField)
        {
            // The customer is set only when both the act org and the receiving org objects are
            // present on the bill head. Otherwise the bill is left untouched.
            var objActOrg = billHead[actOrgIdOrm] as DynamicObject;
            if (objActOrg != null)
            {
                long actOrgId = Convert.ToInt64(objActOrg["id"]);
                var objReOrg = billHead[recOrgIdOrm] as DynamicObject;
                if (objReOrg != null)
                {
                    long recOrgId = Convert.ToInt64(objReOrg["id"]);
                    //查找使用使用收货组织客户
                    long objGuest = GetCustmorByOrgId(ctx, recOrgId, actOrgId);
                    // GetCustmorByOrgId returns -1 when no approved, non-forbidden customer exists
                    // for the org pair. In that case the field keeps its current value.
                    if (objGuest != -1)
                    {
                        SetFieldById(ctx, billHead, CustmorField, objGuest);
                    }
                }

            }
        }


        public void SetCustmorByRecOrgId(Context ctx, IEnumerable<ExtendedDataEntity> bills, Dictionary<long, long> dicOrgId, string actOrgIdOrm, string OrgIdOrm, Field CustmorField)
        {
            // Batch form for many bills. It first asks to reset the customer on bills whose
            // CONTACTUNIT is set, then fills the customer from one query over every (receiving
            // org, use org) pair in dicOrgId.
            BaseDataField Custmor = CustmorField as BaseDataField;
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            // Where is deferred, so Count and the foreach each re-run the filter over bills.
            IEnumerable<ExtendedDataEntity> EDataObject = bills.Where(p => p["CONTACTUNIT"] != null);//非空不为空时
            if (EDataObject.Count() > 0)
            {
                foreach (ExtendedDataEntity dataentity in EDataObject)
                {
                    DynamicObject billHead = dataentity.DataEntity;
                    // Asks for id 0. SetFieldById writes only when the cache returns an object for
                    // that id, so whether the field is actually cleared depends on what the cache
                    // returns for 0.
                    SetFieldById(ctx, billHead, viewService, Custmor, 0);
                }
            }
            //查找使用使用收货组织客户
            DynamicObjectCollection objGuests = GetCustmorByOrgId(ctx, dicOrgId);//根据收货组织和销售组织下推客户
            // With no customer rows for any pair, the bills keep whatever the reset step left.
            if (objGuests.Count<DynamicObject>() == 0)
            {
                return;
            }
            // The query returns at most one row per dictionary pair, so each bill matches at most
            // one row. Bills whose (act org, org) pair is not in dicOrgId are skipped.
            foreach (ExtendedDataEntity dataentity in bills)
            {
                DynamicObject billHead = dataentity.DataEntity;
                long actOrgId = Convert.ToInt64(billHead[actOrgIdOrm + "_id"]);
                long recOrgId = Convert.ToInt64(billHead[OrgIdOrm + "_id"]);
                foreach (DynamicObject dicobj in objGuests)
                {
                    // The act org must equal the customer's use org (FUSEORGID), and the bill's
                    // OrgIdOrm org must equal the customer's corresponding org (FCorrespondOrgId).
                    if (Convert.ToInt64(dicobj["FUSEORGID"]) == actOrgId && Convert.ToInt64(dicobj["FCorrespondOrgId"]) == recOrgId)
                    {
                        long custId = Convert.ToInt64(dicobj["fcustid"]);
                        SetFieldById(ctx, billHead, viewService, Custmor, custId);
                    }
                }
            }
        }

        /// <summary>
        /// 通过使用发货组织查找供应商
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billHead"></param>
        /// <param name="actOrgIdOrm"></param>
        /// <param name="deliveryOrgIdOrm"></param>
        /// <param name="SupplierField"></param>
        public void SetSupplierByDeliveryOrgId(Context ctx, DynamicObject billHead, string actOrgIdOrm, string deliveryOrgIdOrm, Field SupplierField)
        {
            // Mirrors the customer version for suppliers. Both org objects must be present, and -1
            // from GetSupplierByOrgId means no supplier was found, so the field is left unchanged.
            var objActOrg = billHead[actOrgIdOrm] as DynamicObject;
            if (objActOrg != null)
            {
                long actOrgId = Convert.ToInt64(objActOrg["id"]);
                var objReOrg = billHead[deliveryOrgIdOrm] as DynamicObject;
                if (objReOrg != null)
                {
                    long recOrgId = Convert.ToInt64(objReOrg["id"]);
                    //查找使用使用发货组织供应商
                    long objSupplier = GetSupplierByOrgId(ctx, recOrgId, actOrgId);
                    if (objSupplier != -1)
                    {
                        SetFieldById(ctx, billHead, SupplierField, objSupplier);
                    }
                }
            }
        }

        /// <summary>
        /// 收货组织(客户端 销售组织统一)
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="bills"></param>
        /// <param name="listOrgId"></param>
        /// <param name="ConsignOrgIdField"></param>
        /// <param name="AttorneyOrgIdField"></param>
        public void SetRelationOrgByOrg(Context ctx, ExtendedDataEntity[] bills, List<long> listOrgId,
            Field ConsignOrgIdField, Field AttorneyOrgIdField, string BrtypeId)
        {
            // An empty org list returns at once, so no relation query is built with an empty IN
            // list and no bill is changed.
            if (listOrgId.Count == 0)
            {
                return;
            }
            //获取组织业务关系
            DynamicObjectCollection objOrg = GetOrgBizRelation(ctx, BrtypeId, string.Join(",", listOrgId));
            // Every org starts mapped to itself, so an org without a default relation keeps its
            // own id. listOrgId must hold distinct ids, because ToDictionary throws on a duplicate
            // key.
            Dictionary<long, long> dicOrgId = listOrgId.ToDictionary(x => Convert.ToInt64(x), x => Convert.ToInt64(x));
            if (objOrg.Count > 0)
            {
                foreach (DynamicObject item in objOrg)
                {
                    // Overwrites the identity entry with the related org. For example, listOrgId
                    // [101, 102] and a relation row 101→201 give {101:201, 102:102}. If an org has
                    // several rows, the last one read wins.
                    dicOrgId[Convert.ToInt64(item["FORGID"])] = Convert.ToInt64(item["FRELATIONORGID"]);//FORGID 组织  FRELATIONORGID 关系组织
                }
            }
            BaseDataField Relationfield = AttorneyOrgIdField as BaseDataField;//对方组织
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            for (int i = 0; i < bills.Length; i++)
            {
                //客户端类型的字段是对象类型
                DynamicObject billHead = bills[i].DataEntity;
                // curOrgId stays 0 when the consign field's entity type is neither 34 nor 38.
                // Since 0 is not a key in the map, newOrgId is then 0.
                long curOrgId = 0;//单据本身的ID
                //当前组织字段类型是单据头字段
                if (ConsignOrgIdField.Entity.ElementType == 34)
                {
                    curOrgId = Convert.ToInt64(billHead[ConsignOrgIdField.PropertyName + "_id"]);
                }
                else if (ConsignOrgIdField.Entity.ElementType == 38)
                {
                    DynamicObjectCollection entry = billHead[ConsignOrgIdField.Entity.EntryName] as DynamicObjectCollection;
                    // For element type 38 only the first entry row is read, so the entry
                    // collection must have at least one row.
                    curOrgId = Convert.ToInt64(entry[0][ConsignOrgIdField.PropertyName + "_id"]);
                }
                long newOrgId = curOrgId;
                //客户端
                if (AttorneyOrgIdField.Entity.ElementType == 34)
                {
                    // When the target field is on an entity of type 34, the mapped org is written
                    // to the bill head. When it is on type 38, it is written to the first entry
                    // row only.
                    if (dicOrgId.ContainsKey(curOrgId))
                    {
                        newOrgId = dicOrgId[curOrgId];
                    }
                    SetFieldById(ctx, billHead, viewService, Relationfield, newOrgId);
                }
                else if (AttorneyOrgIdField.Entity.ElementType == 38)
                {
                    if (dicOrgId.ContainsKey(curOrgId))
                    {
                        newOrgId = dicOrgId[curOrgId];
                    }
                    DynamicObjectCollection entry = billHead[AttorneyOrgIdField.Entity.EntryName] as DynamicObjectCollection;
                    SetFieldById(ctx, entry[0], viewService, Relationfield, newOrgId);
                }
                else if (AttorneyOrgIdField.Entity.ElementType == 35)//历史处理逻辑
                {
                    // For element type 35 each entry row is mapped on its own, using that row's
                    // consign org rather than the head value computed above.
                    DynamicObjectCollection entry = billHead[AttorneyOrgIdField.Entity.EntryName] as DynamicObjectCollection;
                    foreach (DynamicObject entity in entry)
                    {
                        curOrgId = Convert.ToInt64(entity[ConsignOrgIdField.PropertyName + "_id"]);
                        newOrgId = curOrgId;
                        if (dicOrgId.ContainsKey(curOrgId))
                        {
                            newOrgId = dicOrgId[curOrgId];
                        }
                        SetFieldById(ctx, entity, viewService, Relationfield, newOrgId);
                    }
                }

            }
        }




        /// <summary>
        /// 根据销售组织和收货组织获取客户信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="RecOrg"></param>
        /// <param name="StockOrg"></param>
        /// <returns></returns>
        public long GetCustmorByOrgId(Context ctx, long RecOrg, long StockOrg)
        {
            // Reads the customer base-data strategy type. If no row exists, it defaults to 0,
            // which selects the branch that also filters by use org.
            string strategyTypeSql = $@"select TOP 1 FSTRATEGYTYPE from T_META_BASEDATATYPE  WHERE FBASEDATATYPEID='BD_Customer'";
            int StrategyType = DBUtils.ExecuteScalar<int>(ctx, strategyTypeSql, 0);
            // Both branches take only audited (FDOCUMENTSTATUS 'C'), not-forbidden (FFORBIDSTATUS
            // 'A') customers and choose the one with the latest FAPPROVEDATE.
            String sql = String.Empty;
            //组织隔离 
            if (StrategyType == 1)
            {
                //非组织隔离 客户只有修改了再提交请款开票单才会修改审核时间 
                sql = $@"SELECT TOP 1 fcustid FROM (SELECT * FROM T_BD_CUSTOMER WHERE FCorrespondOrgId = {RecOrg} AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ) t ORDER BY FAPPROVEDATE DESC;";
            }
            else
            {
                // When the strategy type is not 1, the customer must also belong to the given use
                // org (StockOrg), not only correspond to RecOrg.
                sql = $@"SELECT TOP 1 fcustid FROM (SELECT * FROM T_BD_CUSTOMER WHERE FCorrespondOrgId = {RecOrg} AND FUSEORGID = {StockOrg} AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ) t ORDER BY FAPPROVEDATE DESC;";
            }
            // -1 is returned when the query yields no row, and callers treat -1 as "not found".
            return DBUtils.ExecuteScalar<long>(ctx, sql, -1L);
        }



        /// <summary>
        /// 根据收货组织和销售组织获取客户信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dicOrgId">Key 收货组织 Value 销售组织</param>
        public DynamicObjectCollection GetCustmorByOrgId(Context ctx, Dictionary<long, long> dicOrgId)
        {
            // Builds one SELECT per pair and joins them with UNION. The fragments start and end
            // with spaces, so the joined text still parses.
            List<string> sqls = new List<string>();
            string sql = string.Empty;
            foreach (KeyValuePair<long, long> item in dicOrgId)
            {
                // The NOT EXISTS keeps only the customer for which no other audited, active
                // customer of the same pair has an earlier FAPPROVEDATE, so it picks the earliest
                // approved. This differs from the single-pair overload above, which picks the
                // latest.
                sql = $@" SELECT TOP 1 fcustid,FCorrespondOrgId,FUSEORGID 
                        FROM (SELECT * FROM T_BD_CUSTOMER TBC
                            WHERE FCorrespondOrgId = {item.Key} AND FUSEORGID = {item.Value} AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' 
                            AND NOT EXISTS (SELECT 1 FROM T_BD_CUSTOMER WHERE FCorrespondOrgId = TBC.FCorrespondOrgId
                                            AND FUSEORGID = TBC.FUSEORGID AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FAPPROVEDATE < TBC.FAPPROVEDATE)) t ";
                sqls.Add(sql);
            }
            // UNION also removes duplicate rows across pairs. An empty dictionary produces an
            // empty SQL string.
            return DBUtils.ExecuteDynamicObject(ctx, string.Join("UNION", sqls), null, null, CommandType.Text);
        }

        /// <summary>
        /// 根据发货组织和收货组织获取供应商信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="RecOrg"></param>
        /// <param name="StockOrg"></param>
        /// <returns></returns>
        public long GetSupplierByOrgId(Context ctx, long RecOrg, long StockOrg)
        {
            String sql = String.Empty;
            // Unlike the customer lookup, the supplier strategy type comes from the BD_Supplier
            // form metadata instead of a table query.
            FormMetadata meta = MetaDataServiceHelper.Load(ctx, "BD_Supplier", true) as FormMetadata;
            //组织隔离 
            if (meta.BusinessInfo.GetForm().StrategyType == 1)
            {
                // Strategy type 1 matches on the corresponding org only. Otherwise the supplier
                // must also belong to StockOrg. In both branches the latest FAuditDate wins among
                // audited, active suppliers.
                sql = $@"SELECT TOP 1 FSUPPLIERID FROM (SELECT * FROM t_BD_Supplier WHERE FCorrespondOrgId = {RecOrg} AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ) t ORDER BY FAuditDate DESC;";
            }
            else
            {
                sql = $@"SELECT TOP 1 FSUPPLIERID FROM (SELECT * FROM t_BD_Supplier WHERE FCorrespondOrgId = {RecOrg} AND FUSEORGID = {StockOrg} AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ) t ORDER BY FAuditDate DESC;";
            }
            return DBUtils.ExecuteScalar<long>(ctx, sql, -1L);
        }

        /// <summary>
        /// Returns the default relation org of OrgId for the given relation type, or -1 if none
        /// exists. Only relations whose FDOCUMENTSTATUS is 'A' count. BrtypeId is passed as a
        /// parameter, while OrgId is inlined as a number.
        /// </summary>
        public long GetOrgBizRelation(Context ctx, string BrtypeId, long OrgId)
        {
            String sql = $@"SELECT TOBE.FRELATIONORGID FROM  t_org_bizrelationEntry TOBE
            INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = @BRTYPEID and TOBE.FISDEFAULT = 1 AND TOB.FDOCUMENTSTATUS = 'A'
            WHERE FORGID = {OrgId};";
            SqlParam param = new SqlParam("@BRTYPEID", KDDbType.String, BrtypeId);
            return DBUtils.ExecuteScalar<long>(ctx, sql, -1L, param);
        }
        /// <summary>
        /// OrgIds is a comma-separated id list placed directly inside IN (...). Each returned row
        /// pairs an FORGID with its default FRELATIONORGID.
        /// </summary>
        public DynamicObjectCollection GetOrgBizRelation(Context ctx, string BrtypeId, string OrgIds)
        {
            String sql = $@"SELECT FORGID,TOBE.FRELATIONORGID FROM  t_org_bizrelationEntry TOBE
            INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = @BRTYPEID and TOBE.FISDEFAULT = 1  AND TOB.FDOCUMENTSTATUS = 'A'
            WHERE FORGID in ({OrgIds});";
            SqlParam param = new SqlParam("@BRTYPEID", KDDbType.String, BrtypeId);
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, param);
        }

        /// <summary>
        /// 判断是否可获取到组织 如果不存在组织默认受托关系则 给提示
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public void IsCanGetValidOrgId(Context ctx, string filter, string tableName)
        {
            string orgIdOrm = "";
            // Each known table gets the alias TDP and an org column. The filter text the caller
            // passes must therefore refer to TDP, or to TDPS when an entry table is joined.
            switch (tableName)
            {
                //财务模块推应收款表头对应的字段是财务组织 收通组织
                case "T_TALNOVEL_POSBusiness":
                    tableName += " TDP";//销售-结算
                                        //财务组织 收通组织
                    orgIdOrm = "TDP.ForgId";
                    // The entry table is joined only when the filter mentions FEntryID, so
                    // entry-level filters find their column. Head-only filters avoid multiplying
                    // rows.
                    if (filter.Contains("FEntryID"))
                    {
                        tableName += " INNER JOIN  T_TALNOVEL_POSBusiSettle TDPS ON TDP.FID = TDPS.FID ";
                    }
                    testSettleOrgIdInit(ctx, filter, tableName, orgIdOrm);
                    break;
                case "T_CRM_CreditBill":
                    tableName += " TDP";//销售发票影响单
                                        //门店组织 收通组织 
                    orgIdOrm = "TDP.FStoreOrgId";
                    testSettleOrgIdInit(ctx, filter, tableName, orgIdOrm);
                    break;
                case "T_CRM_ADVANCEBILL":
                    tableName += " TDP";//预收单
                                        //预收组织 结算组织
                    orgIdOrm = "TDP.FSettleOrgId";
                    if (filter.Contains("FEntryID"))
                    {
                        tableName += " INNER JOIN  T_CRM_ADVANCEENTITY TDPS ON TDP.FID = TDPS.FID ";
                    }
                    testSettleOrgIdInit2(ctx, filter, tableName, orgIdOrm);
                    break;
                case "T_CRM_CARDJOURNALACCOUNT":
                    tableName += " TDP";//预收单 储值流水账
                                        //门店组织 收通组织 
                    orgIdOrm = "TDP.FSettleOrgId";
                    testSettleOrgIdInit2(ctx, filter, tableName, orgIdOrm);
                    break;
                case "T_CRM_RECEIVABLENOTE":
                    tableName += " TDP";//暂收款单
                                        //财务组织 收通组织 
                    orgIdOrm = "TDP.FSettleOrgId";
                    testSettleOrgIdInit2(ctx, filter, tableName, orgIdOrm);
                    break;
                case "T_TALNOVEL_JALMEREN_RevenueFinancial":
                    tableName += " TDP";//金蝶云集团财务收入确认单
                                        //财务组织 收通组织
                    orgIdOrm = "TDP.ForgId";
                    if (filter.Contains("FEntryID"))
                    {
                        tableName += " INNER JOIN T_TALNOVEL_JALMEREN_RevenueFinancialJSFS TDPS ON TDP.FID = TDPS.FID ";
                    }
                    testSettleOrgIdInit(ctx, filter, tableName, orgIdOrm);
                    break;
                case "T_TALNOVEL_CardRecharge":
                    tableName += " TDP";//售卡单
                                        //财务组织 结算组织
                    orgIdOrm = "TDP.ForgId";
                    if (filter.Contains("FEntryID"))
                    {
                        tableName += " INNER JOIN T_TALNOVEL_CardRechargeEntry TDPS ON TDP.FID = TDPS.FID ";
                    }
                    testSettleOrgIdInit(ctx, filter, tableName, orgIdOrm);
                    break;
                // Any other table name runs no check and returns normally.
                default:
                    break;
            }
        }


        /// <summary>
        /// 设置费用项目
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="bills">单据</param>
        /// <param name="listSettleTypeId">结算方式ID</param>
        /// <param name="fCostIdField">费用项目字段</param>
        public void SetCostId(Context ctx, ExtendedDataEntity[] bills,
            List<long> listSettleTypeId, Field fCostIdField)
        {
            BaseDataField fCostId = fCostIdField as BaseDataField;

            // Maps an id to the expense object that SetCostId later assigns to entry rows whose
            // settle type id equals that key.
            Dictionary<long, DynamicObject> dicSettleType = new Dictionary<long, DynamicObject>();//结算=>费用
            DynamicObject fCostIdInfo = null;

            //获取结算类型信息
            DynamicObjectCollection objCollection = GetSettleTypeInfoById(ctx, string.Join(",", listSettleTypeId));

            // Only settle types whose number is not yet in T_BD_EXPENSE come back from
            // GetSettleTypeInfoById. For each one, a new expense item is built from the settle
            // type's columns and saved.
            foreach (DynamicObject item in objCollection)
            {
                #region 新增费用 结算类型和费用类型编码重复报错 很多新增操作
                // The metadata service and the BD_EXPENSE form are loaded inside the loop, once
                // per new expense.
                IMetaDataService metaService = Kingdee.BOS.Contracts.ServiceFactory.GetMetaDataService(ctx);
                FormMetadata expenseMeta = (FormMetadata)metaService.Load(ctx, "BD_EXPENSE", true);


                BusinessInfo businessInfo = expenseMeta.BusinessInfo;
                DynamicObjectType type = businessInfo.GetDynamicObjectType();
                DynamicObject fCostIdNew = new DynamicObject(type);


                fCostIdNew["DocumentStatus"] = item["FDocumentStatus"];//单据状态
                fCostIdNew["ForbidStatus"] = item["FForbidStatus"];//禁用状态
                fCostIdNew["Name"] = item["FName"];//名称
                fCostIdNew["Number"] = item["FNumber"];//编码                    
                fCostIdNew["ModifierId_Id"] = item["FModifierId"];//最后修改人      
                fCostIdNew["ModifierId"] = item["FModifierId"] as DynamicObject;
                fCostIdNew["CreatorId_Id"] = item["FCreatorId"];//创建人   
                fCostIdNew["CreatorId"] = item["FCreatorId"] as DynamicObject;
                fCostIdNew["CreateDate"] = GetDateTime(item["FCreateDate"]);//创建时间
                fCostIdNew["FModifyDate"] = GetDateTime(item["FModifyDate"]);//修改时间        
                fCostIdNew["Description"] = item["FDescription"];//备注
                fCostIdNew["AuditDate"] = GetDateTime(item["FAuditDate"]);//审核时间
                fCostIdNew["ForbidDate"] = GetDateTime(item["FForbidDate"]);//禁用时间
                fCostIdNew["ForbidderID_Id"] = item["FForbidderID"];//禁用人    
                fCostIdNew["ForbidderID"] = item["FForbidderID"] as DynamicObject;
                fCostIdNew["FType"] = item["FType"];//费用类型
                // FIsDefault becomes true only when the source value's text is exactly "1".
                fCostIdNew["FIsDefault"] = item["FIsDefault"].ToString() == "1" ? true : false;//默认
                fCostIdNew["Rate"] = item["Rate"] as DynamicObject;//税率
                fCostIdNew["CalBasis"] = "B";//计算基础
                fCostIdNew["DisType"] = "A";//是否按门店控制
                fCostIdNew["BusFunctions"] = "YF,CG,JB,FZ,XS,GL";//适用功能
                // Saves the new expense through ISaveService and keeps the first object the save
                // returns, or null if it returns none.
                fCostIdInfo = Kingdee.BOS.Contracts.ServiceFactory.GetService<ISaveService>(ctx).Save(ctx, new DynamicObject[] { fCostIdNew }).FirstOrDefault();
                dicSettleType.Add(Convert.ToInt64(fCostIdNew["Id"]), fCostIdInfo);
                #endregion
            }

            // Looks up expense items whose number equals a requested settle type's number, keyed
            // by the settle type's FId.
            DynamicObjectCollection expenseObjs = GetExpenseBySettleTypeId(ctx, string.Join(",", listSettleTypeId));//已存在结算类型
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            foreach (DynamicObject item in expenseObjs)
            {
                // Loads each existing expense through the cache by FEXPID so the entry field gets
                // a full object. Dictionary.Add throws if the key is already present.
                fCostIdInfo = viewService.LoadFromCache(ctx, new object[] { item["FEXPID"] }, fCostId.RefFormDynamicObjectType).FirstOrDefault();
                dicSettleType.Add(Convert.ToInt64(item["FId"]), fCostIdInfo);
            }
            #region 赋值
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject billHead = bills[i].DataEntity;//单据头DynamicObject
                // Bills without a settle type, or whose settle type has no entry in the map, keep
                // their cost field.
                var billObj = billHead["SETTLETYPEID"];
                if (billObj != null)
                {
                    DynamicObject settleObj = ((DynamicObject)billObj);
                    long settleId = Convert.ToInt64(settleObj["id"]);
                    if (dicSettleType.ContainsKey(settleId))
                    {
                        fCostIdInfo = dicSettleType[settleId];
                        // Every row of the FEntity entry gets the same expense, with both its id
                        // and its object set.
                        DynamicObjectCollection entry = (DynamicObjectCollection)billHead["FEntity"];//单据体DynamicObject
                        foreach (var entityRow in entry)
                        {
                            //水平转换
                            fCostId.RefIDDynamicProperty.SetValue(entityRow, fCostIdInfo["Id"]);
                            fCostId.DynamicProperty.SetValue(entityRow, fCostIdInfo);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 提前付款条件设置--法人本位币币别和折算方式
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billHeadDataArry">转换规则单据数量</param>
        /// <param name="businessInfo">业务对象</param>
        /// <param name="baseCurrencyKey">本位币字段key</param>
        /// <param name="currencyIdOrm">币别ORM名称</param>
        /// <param name="exchangeTypeKey">折算方式key</param>
        /// <param name="orgOrm">组织ORM名称</param>
        public void SetCurrencyIdAndExchangeType(Context ctx, ExtendedDataEntity[] billHeadDataArry,
            BusinessInfo businessInfo,
            string baseCurrencyKey, string currencyIdOrm, string exchangeTypeKey, string exchangeRateOrm,
            string orgOrm)
        {
            // 单据数量
            for (int k = 0; k < billHeadDataArry.Count(); k++)
            {
                // 组织
                DynamicObject org = billHeadDataArry[k][orgOrm] as DynamicObject;
                long orgId = 0;
                if (org != null)
                {
                    // Bills without an org object are skipped entirely, and so are orgs for which
                    // the helper returns null.
                    orgId = Convert.ToInt64(org["Id"]);// 组织Id

                    // 调用服务获取组织本位币， 
                    JSONObject companyType = CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, orgId, 0);
                    if (companyType != null)
                    {
                        // 得到币别id与汇率类型id 
                        long currencyid = Convert.ToInt64(companyType["FCyForID"]);
                        // FCyForID and FRateType from the helper's result are the org's default
                        // currency and exchange-rate type used below.
                        long exchangeTypeId = Convert.ToInt64(companyType["FRateType"]);
                        // 单据头动态加载集合
                        DynamicObject billHeadData = billHeadDataArry[k].DataEntity;

                        // 设置本位币字段
                        Field baseCurrency = businessInfo.GetField(baseCurrencyKey);
                        // Writes the org's currency into the base-currency field. The rate-type
                        // field is written only when exchangeTypeKey is not empty.
                        SetFieldById(ctx, billHeadData, baseCurrency, currencyid);
                        // 设置汇率类型字段
                        Field rateTypeId;
                        if (exchangeTypeKey != "")
                        {
                            rateTypeId = businessInfo.GetField(exchangeTypeKey);
                            SetFieldById(ctx, billHeadData, rateTypeId, exchangeTypeId);
                        }


                        //根据币种字段设置汇率
                        DynamicObject currencyobj = (DynamicObject)billHeadData[currencyIdOrm];
                        // When the bill already has a currency, only the rate is set, and only
                        // when exchangeRateOrm is not empty.
                        if (currencyobj != null)
                        {
                            if (exchangeRateOrm != "")
                            {
                                long lbzcurrencyid = Convert.ToInt64(currencyobj["Id"]);
                                // Same currency as the base currency gives rate 1. Otherwise the
                                // rate is fetched for the current time, and only its Key part is
                                // stored; the decimals in Value are not used.
                                if (lbzcurrencyid == currencyid)
                                {
                                    billHeadData[exchangeRateOrm] = 1;
                                }
                                else
                                {
                                    DateTime init = DateTime.Now;
                                    CommonService CommonService = new CommonService();
                                    KeyValuePair<decimal, int> kv = CommonService.GetExchangeRateAndDecimal(ctx, currencyid, lbzcurrencyid, exchangeTypeId, init, init);
                                    billHeadData[exchangeRateOrm] = kv.Key;
                                }
                            }
                        }
                        else
                        {
                            //设置币种
                            Field currency = businessInfo.GetField("F" + currencyIdOrm);
                            // The currency field key is "F" plus currencyIdOrm, so currencyIdOrm
                            // "CurrencyId" resolves the field "FCurrencyId". A missing currency is
                            // filled with the base currency and rate 1.
                            SetFieldById(ctx, billHeadData, currency, currencyid);
                            //设置汇率
                            if (exchangeRateOrm != "")
                            {
                                billHeadData[exchangeRateOrm] = 1;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 设置常用字段
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="bill"></param>
        /// <param name="contactUnitField"></param>
        /// <param name="CustomerId"></param>
        private void SetFieldById(Context ctx, DynamicObject bill, Field contactUnitField, long CustomerId)
        {
            // Fetches the view service on each call. The batch callers use the overload below with
            // a service they fetched once.
            BaseDataField contactUnit = contactUnitField as BaseDataField;
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();//缓存通知
            DynamicObject[] Customers = viewService.LoadFromCache(ctx, new Object[] { CustomerId }, contactUnit.RefFormDynamicObjectType);
            //水平转换 赋值给转换后单据的客户
            if (Customers.Length > 0)
            {
                contactUnit.RefIDDynamicProperty.SetValue(bill, Customers[0]["Id"]);
                contactUnit.DynamicProperty.SetValue(bill, Customers[0]);
            }
        }
        /// <summary>
        /// Loads the object with the given id from the cache for the field's referenced form. It
        /// writes the id property first and then the object property, and only when the cache
        /// returned at least one object; otherwise the bill is left unchanged.
        /// </summary>
        private void SetFieldById(Context ctx, DynamicObject bill, IViewService viewService, BaseDataField FieldKey, long CustomerId)
        {
            DynamicObject[] Customers = viewService.LoadFromCache(ctx, new Object[] { CustomerId }, FieldKey.RefFormDynamicObjectType);
            //水平转换 赋值给转换后单据的客户
            if (Customers.Length > 0)
            {
                FieldKey.RefIDDynamicProperty.SetValue(bill, Customers[0]["Id"]);
                FieldKey.DynamicProperty.SetValue(bill, Customers[0]);
            }
        }

        private DateTime GetDateTime(object dateTime)
        {
            DateTime ret = Convert.ToDateTime(dateTime);
            // Dates earlier than 1 January 1753, such as DateTime.MinValue from a null, are
            // replaced by the current time before being saved on the expense.
            if (ret < new DateTime(1753, 1, 1))
            {
                return DateTime.Now;
            }

            return ret;
        }

        /// <summary>
        /// 生成按客户编码和使用组织查询客户的SQL
        /// </summary>
        /// <param name="context"></param>
        /// <param name="listFnumber">List<Fnumber></param>
        /// <returns></returns>
        private String GetBDCustomerId(Context context, List<String> listFnumber)
        {
            // Each item has the form "orgId&number". For example, "101&C001" queries customer
            // number C001 in use org 101.
            List<string> sqls = new List<string>();
            string[] split;
            long orgId;
            string Fnumber;
            string sql;
            foreach (string item in listFnumber)
            {
                // An item without '&' makes split[1] throw, and an orgId part that is not numeric
                // makes Convert.ToInt64 throw.
                split = item.Split('&');
                orgId = Convert.ToInt64(split[0]);
                // Single quotes are doubled because the number is placed inside a quoted SQL
                // literal. For example, "O'K" becomes 'O''K'.
                Fnumber = split[1].ToString().Replace("'", "''");
                sql = $@" SELECT TCG.Fnumber,TBC.FUSEORGID,FCUSTID FROM T_BD_CUSTOMER TBC 
INNER JOIN T_CRM_GUEST TCG ON TBC.FMASTERID = TCG.FBDCUSTOMERID 
WHERE TCG.Fnumber = '{Fnumber}' AND TBC.FUSEORGID = {orgId} ";
                sqls.Add(sql);
            }
            // The fragments end and start with spaces, so joining them with "UNION" still parses.
            // An empty list gives an empty string.
            return string.Join("UNION", sqls);
        }

        /// <summary>
        /// 判断费用明细单是否存在
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="fnumber">查询条件</param>
        /// <returns>value =true 存在 false 不存在</returns>
        private bool ExistExpense(Context ctx, object fnumber)
        {
            // Counts expense rows whose number equals fnumber. The number is passed as a
            // parameter.
            string sql = "SELECT COUNT(*) FROM T_BD_EXPENSE WHERE FNUMBER=@FNUMBER";
            //再检查费用明细单是否存在此查询条件的值
            SqlParam param = new SqlParam("@FNUMBER", KDDbType.String, fnumber);
            int result = DBUtils.ExecuteScalar<int>(ctx, sql, -1, param);
            // Returns false only when the scalar comes back as the -1 default. Any count,
            // including 0, returns true.
            if (result == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据结算方式ID范围收款类型信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="settleTypeId">结算方式ID</param>
        /// <returns></returns>        
        public DynamicObject GetSettleTypeInfoById(Context ctx, int settleTypeId)
        {
            // Joins each settle type with its localized rows without a locale filter and returns
            // the first row, or null when the id does not exist.
            string sql = "select * from T_BD_SETTLETYPE s,T_BD_SETTLETYPE_L sl where s.FID=@FID and s.FID=sl.FID";
            SqlParam param = new SqlParam("@FID", KDDbType.Int32, settleTypeId);
            var dynamic = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, param);
            if (dynamic.Count > 0)
            {
                return dynamic[0];
            }
            return null;
        }

        /// <summary>
        /// 根据结算方式ID范围收款类型信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="settleTypeIds">结算方式ID</param>
        /// <returns></returns>        
        private DynamicObjectCollection GetSettleTypeInfoById(Context ctx, string settleTypeIds)
        {
            // Returns only settle types, in the user's locale, whose FNUMBER has no expense item
            // yet. SetCostId creates expenses for exactly these.
            string sql = string.Format("SELECT * FROM T_BD_SETTLETYPE s,T_BD_SETTLETYPE_L sl WHERE s.FID IN ({0}) AND s.FID=sl.FID "
                + "AND FNUMBER NOT IN (SELECT DISTINCT FNUMBER from T_BD_EXPENSE) AND sl.FLOCALEID={1}", settleTypeIds
                , ctx.UserLocale.LCID);
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);

        }

        /// <summary>
        /// 根据结算方式ID范围费用项目信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="settleTypeIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetExpenseBySettleTypeId(Context ctx, string settleTypeIds)
        {
            // Pairs each requested settle type (FID) with the expense item (FEXPID) that has the
            // same number.
            string sql = string.Format(" SELECT FID,FEXPID,TBS.FNUMBER \r\n                                 FROM T_BD_SETTLETYPE TBS\r\n                                 INNER JOIN T_BD_EXPENSE TBE ON TBS.FNUMBER = TBE.FNUMBER\r\n                                 WHERE TBS.FID IN ({0}) ", settleTypeIds);
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);

        }

        /// <summary>
        /// 获取结算方式ID
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="entryId">单据体ID</param>
        /// <returns>结算类型ID</returns>
        private int GetSettleTypeId(Context ctx, int entryId)
        {
            // Returns the settle type of one POS settle entry row, or -1 when the row does not
            // exist.
            string sql = "SELECT FSettleTypeID FROM T_TALNOVEL_POSBusiSettle WHERE FEntryId=@FEntryId";
            SqlParam param = new SqlParam("@FEntryId", KDDbType.Int32, entryId);
            return DBUtils.ExecuteScalar<int>(ctx, sql, -1, param);
        }

        /// <summary>
        /// 获取费用类型Id
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="fnumber">费用编码</param>
        /// <returns>费用类型Id</returns>
        private int GetExpenseItemId(Context ctx, string fnumber)
        {
            // Returns the expense id for a number, or -1 when none exists.
            string sql = "SELECT FEXPID FROM T_BD_EXPENSE WHERE FNUMBER=@FNUMBER";
            SqlParam param = new SqlParam("@FNUMBER", KDDbType.String, fnumber);
            return DBUtils.ExecuteScalar<int>(ctx, sql, -1, param);
        }

        /// <summary>
        /// 判断数据是否货组织都已经在组织业务关系中维护销售-结算关系，如果没有则提示，
        /// 注意 ：判断需受托组织和实际经营组织是否相同，如果相同或不在筛选范围内则提示涉及到的组织可能未设置组织业务关系
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter">查询条件</param>
        /// <param name="tableName">查询的表名</param>
        /// <param name="orgIdOrm">查询字段</param>
        private void testSettleOrgIdExist(Context ctx, string filter, string tableName, string orgIdOrm)
        {
            // Lists the names of orgs in the filtered rows that have no audited default relation
            // of type 106. If any are found, it throws with the message about the sales-settlement
            // relation.
            string sql = $@"SELECT DISTINCT TOOL.FNAME from {tableName}
                        INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON {orgIdOrm} = TOOL.FORGID
                        WHERE {filter} AND {orgIdOrm} NOT In
                            (SELECT FORGID FROM  t_org_bizrelationEntry TOBE
                            INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 106 and TOBE.FISDEFAULT = 1  AND TOB.FDOCUMENTSTATUS = 'A'
                            WHERE FORGID IN (SELECT DISTINCT {orgIdOrm} from {tableName} WHERE {filter} ) );";
            var cols = DBUtils.ExecuteDynamicObject(ctx, sql);
            // Any name at all aborts the operation with a KDException that lists every such org,
            // joined with commas.
            if (cols.Count() > 0)
            {
                List<string> names = cols.Select(x => x["FNAME"].ToString()).ToList();
                throw new KDException("", "组织(" + string.Join(",", names) + ")未设置组织业务关系(销售-结算)对应默认受托组织，请用administrator登录设置");
            }
        }
        /// <summary>
        /// 判断数据是否货组织都已经在组织业务关系中维护结算-收付关系，如果没有则提示，
        /// 注意 ：判断需受托组织和实际经营组织是否相同，如果相同或不在筛选范围内则提示涉及到的组织可能未设置组织业务关系
        /// 财务模块时应作用在表体 判断暂时服务于 T_TALNOVEL_POSBusiness 表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter">查询条件</param>
        /// <param name="tableName">查询的表名</param> 
        /// <param name="orgIdOrm">查询字段</param>
        /// 平台组织间交易关系组织配置引入后（产品框架组推送），组织业务关系依赖的组织是：对应非财务组织，故应该取【结算】非财务组织
        private void testPayOrgIdExist(Context ctx, string filter, string tableName, string orgIdOrm)
        {
            // First maps the filtered orgs through their default type-106 relation. It then
            // reports the related orgs that have no default type-108 relation themselves.
            string sql = $@"/*dialect*/ WITH t AS (SELECT TOBE.FRELATIONORGID FROM  t_org_bizrelationEntry TOBE
                                        INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 106 and TOBE.FISDEFAULT = 1  AND TOB.FDOCUMENTSTATUS = 'A'
                                        WHERE FORGID IN (SELECT {orgIdOrm} from {tableName} WHERE {filter}))
                                    SELECT DISTINCT TOOL.FNAME from t 
                                    INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON t.FRELATIONORGID = TOOL.FORGID  
                                    WHERE  FRELATIONORGID NOT In
                                        (SELECT FORGID FROM  t_org_bizrelationEntry TOBE
                                        INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 108 and TOBE.FISDEFAULT = 1 
                                        WHERE FORGID IN (SELECT * FROM t))  ;";


            //////FRELATIONORGID 收通组织
            DynamicObjectCollection cols = DBUtils.ExecuteDynamicObject(ctx, sql);

            // A non-empty result throws, naming the related orgs rather than the orgs on the
            // source rows.
            if (cols.Count() > 0)
            {
                List<string> names = cols.Select(x => x["FNAME"].ToString()).ToList();
                throw new KDException("", "组织(" + string.Join(",", names) + ")未设置组织业务关系(结算-收付)对应默认受托组织，请用administrator登录设置");
            }
        }
        /// <summary>
        /// 财务模块时应作用在表头 判断暂时用于 T_CRM_ADVANCEBILL T_CRM_CARDJOURNALACCOUNT T_CRM_RECEIVABLENOTE
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <param name="orgIdOrm"></param>
        private void testPayOrgIdExist2(Context ctx, string filter, string tableName, string orgIdOrm)
        {
            // 财务组织 收通组织 
            string sql = $@"SELECT DISTINCT TOOL.FNAME from {tableName}
                                    INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON {orgIdOrm} = TOOL.FORGID  
                                    WHERE  {filter} AND {orgIdOrm} NOT In
                                        (SELECT FORGID FROM  t_org_bizrelationEntry TOBE
                                        INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 108 and TOBE.FISDEFAULT = 1  AND TOB.FDOCUMENTSTATUS = 'A'
                                        WHERE FORGID IN (SELECT DISTINCT {orgIdOrm} from {tableName} WHERE {filter}))  ;";


            //////FRELATIONORGID 收通组织
            DynamicObjectCollection cols = DBUtils.ExecuteDynamicObject(ctx, sql);

            // Here the source rows' own org column is checked directly for an audited default
            // type-108 relation, with no type-106 step in between. Missing orgs are reported by
            // name.
            if (cols.Count() > 0)
            {
                List<string> names = cols.Select(x => x["FNAME"].ToString()).ToList();
                throw new KDException("", "组织(" + string.Join(",", names) + ")未设置组织业务关系(结算-收付)对应默认受托组织，请用administrator登录设置");
            }
        }
        /// <summary>
        /// 判断数据是否货组织都已经在结算系统初始化中对应的应收款管理系统初启动日期，如果没有则提示
        /// 注意 ：判断需受托组织和实际经营组织是否相同，如果相同或不在筛选范围内则提示涉及到的组织可能未初始化
        /// 应作用在表体 应用到此表的主要有 T_TALNOVEL_POSBusiness 结算-> 应收 T_TALNOVEL_JALMEREN_RevenueFinancial 金蝶云-> 应收表体 应收款管理系统初启动日期字段在参数设置
        /// T_BAS_SYSTEMPROFILE FKEY=ARStartDate
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <param name="orgIdOrm"></param>
        private void testSettleOrgIdInit(Context ctx, string filter, string tableName, string orgIdOrm)
        {
            /////FRELATIONORGID 收通组织
            string sql = $@"/*dialect*/ WITH t AS (SELECT FORGID,TOBE.FRELATIONORGID 
                            FROM t_org_bizrelationEntry TOBE
                            INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 106 and TOBE.FISDEFAULT = 1 AND TOB.FDOCUMENTSTATUS = 'A'
                            WHERE FORGID IN (SELECT DISTINCT {orgIdOrm} from {tableName} WHERE {filter})),
                         ST AS (SELECT DISTINCT FRELATIONORGID FROM t 
                            UNION SELECT DISTINCT {orgIdOrm} from {tableName} WHERE {filter} and {orgIdOrm} NOT in (SELECT FORGID FROM t))
                        SELECT DISTINCT TOOL.FNAME 
                        FROM ST
                         INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON FRELATIONORGID = TOOL.FORGID 
                         WHERE FRELATIONORGID NOT In
                            (select FORGID from T_BAS_SYSTEMPROFILE
                              where FCATEGORY= 'AR' and FACCOUNTBOOKID= 0 and FKEY = 'ARStartDate' and FVALUE is not NULL 
                              AND FORGID IN (SELECT * from ST) )  ;";


            // The CTE maps each filtered org to its default type-106 relation org. Orgs without
            // such a relation are checked as themselves. ST collects these orgs, and any of them
            // without a non-null ARStartDate in the AR profile is reported. For example, 101→201
            // with 102 unmapped checks orgs 201 and 102.
            DynamicObjectCollection cols = DBUtils.ExecuteDynamicObject(ctx, sql);

            // Throws when any collected org has no receivables start date, naming all such orgs.
            if (cols.Count() > 0)
            {
                List<string> names = cols.Select(x => x["FNAME"].ToString()).ToList();
                throw new KDException("", "组织(" + string.Join(",", names) + ")未在应收款模块初始化启用日期设置，请先进行设置");
            }
        }
        /// <summary>
        /// 财务模块时应作用在表头 判断暂时用于 T_CRM_ADVANCEBILL T_CRM_CARDJOURNALACCOUNT T_CRM_RECEIVABLENOTE T_TALNOVEL_CARD
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <param name="orgIdOrm"></param>
        private void testSettleOrgIdInit2(Context ctx, string filter, string tableName, string orgIdOrm)
        {
            // Checks the source rows' own org column directly against the AR profile's
            // ARStartDate, with no relation mapping.
            string sql = $@"SELECT DISTINCT TOOL.FNAME from {tableName}
                        INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON {orgIdOrm} = TOOL.FORGID
                        WHERE {filter} AND {orgIdOrm} NOT In
                            (select FORGID from T_BAS_SYSTEMPROFILE
                            where FCATEGORY= 'AR' and FACCOUNTBOOKID= 0 and FKEY = 'ARStartDate' and FVALUE is not NULL 
                            AND FORGID IN (SELECT DISTINCT {orgIdOrm} from {tableName} WHERE {filter})) ;";

            DynamicObjectCollection cols = DBUtils.ExecuteDynamicObject(ctx, sql);

            // Any org without a start date aborts the operation, and every such org is named in
            // one message.
            if (cols.Count() > 0)
            {
                List<string> names = cols.Select(x => x["FNAME"].ToString()).ToList();
                throw new KDException("", "组织(" + string.Join(",", names) + ")未在应收款模块初始化启用日期设置，请先进行设置");
            }
        }

    }
}
