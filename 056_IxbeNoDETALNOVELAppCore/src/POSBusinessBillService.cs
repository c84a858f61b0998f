/*
 * Queries store cashier settlement bills (form DE_POSBill, table T_TALNOVEL_POSBusiness) for one
 * org over a business-date range that includes both ends. It can report which bills were pushed
 * downstream by business flow, which have rows in t_bas_Voucher, and whether any row in range
 * lacks an FBILLID. It can also delete the bills in range together with their child tables, and
 * map bill ids back to their FBILLID values. The methods share no state. GetSourceBillIds returns
 * FBILLID, the same column DelteBills filters on through sourceBillIdNoReset.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.BusinessFlow.ServiceArgs;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 门店收银结算数据查询service
    /// </summary>
    public class POSBusinessBillService: IPOSBusinessBillService
    {
        /// <summary>
        /// 获取门店收银结算已下推业务流程并生成凭证列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        public Dictionary<long, string> IsPushBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
        {
            Dictionary<long, string> billDics = new Dictionary<long, string>();
            // The DE_POSBill metadata supplies the BusinessInfo that shapes the query below and
            // builds the push check for each loaded row.
            FormMetadata posBillMetaData = MetaDataServiceHelper.Load(ctx, "DE_POSBill", true) as FormMetadata;

            QueryBuilderParemeter queryParam = new QueryBuilderParemeter();
            queryParam.FormId = "DE_POSBill";
            queryParam.BusinessInfo = posBillMetaData.BusinessInfo;
            // Keeps bills of one org whose business date lies in the range, inclusive at both
            // ends; the dates are written into the text in their default string form.
            queryParam.FilterClauseWihtKey = string.Format(@" FORGID={0} AND FBUSINESSDATE>='{1}' AND FBUSINESSDATE<='{2}'", orgId, beginShopDay, endShopDay);

            // Each returned object is a full bill; its "Id" and "BillNo" properties become the key
            // and value of the result.
            var collections = BusinessDataServiceHelper.Load(ctx, posBillMetaData.BusinessInfo.GetDynamicObjectType(), queryParam);
            foreach (var obj in collections)
            {
                // One business-flow call is made per bill, so the cost grows with the number of
                // bills in range; bills with no downstream push are left out.
                if (IsPush(ctx, posBillMetaData.BusinessInfo, obj))
                {
                    billDics.Add(Convert.ToInt64(obj["Id"]), obj["BillNo"].ToString());
                }
            }
            return billDics;
        }
        /// <summary>
        /// 通过业务服务判断单据是否下推下游：业务流程
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="businessInfo"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool IsPush(Context ctx,BusinessInfo businessInfo, DynamicObject row)
        {
            // The push check is made on the header entity FBillHead of the given row.
            return BusinessFlowDataServiceHelper.IsPush(
                ctx, new IsPushArgs(businessInfo, "FBillHead", row) { });
        }

        /// <summary>
        /// 获取门店收银结算已生成凭证单列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        public Dictionary<long, string> HasVchBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
        {
            Dictionary<long, string> billDics = new Dictionary<long, string>();

            // Reads ids straight from T_TALNOVEL_POSBusiness with the same org and inclusive date
            // filter as IsPushBills, without loading full bills; these ids are then looked up as
            // DE_POSBill source ids.
            string sqlFilter = string.Format(@"SELECT FID FROM T_TALNOVEL_POSBusiness WHERE FORGID={0} AND FBUSINESSDATE>='{1}' AND FBUSINESSDATE<='{2}' ", orgId, beginShopDay, endShopDay);
            List<long> sourceBillIds = new List<long>();
            DynamicObjectCollection filterDyCollection = DBUtils.ExecuteDynamicObject(ctx, sqlFilter);
            foreach (DynamicObject dy in filterDyCollection)
            {
                sourceBillIds.Add(Convert.ToInt64(dy["FID"]));
            }
            // When no bills fall in the range the id list is empty, GetBillVchs returns null, and
            // the method returns an empty dictionary.
            DynamicObjectCollection dyCollection =  GetBillVchs(ctx, "DE_POSBill", sourceBillIds);
            if (dyCollection != null)
            {
                foreach (DynamicObject dy in dyCollection)
                {
                    // A bill that has more than one voucher row in t_bas_Voucher is stored once
                    // under its id.
                    billDics[Convert.ToInt64(dy["FSourceBillID"])] = dy["FSOURCEBILLNO"].ToString();
                }
            }

            return billDics;
        }
        /// <summary>
        /// 获取单据对应的下游单据信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="bizBillFormKey"></param>
        /// <param name="billPKID"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBillVchs(Context ctx, string bizBillFormKey, List<long> billPKID)
        {
            // Besides giving callers a null result, this guard keeps the IN clause from being
            // built with an empty list, which would not be valid SQL.
            if (billPKID == null || billPKID.Count < 1)
            {
                return null;
            }

            // Matches vouchers by form key and source id. For example, key DE_POSBill with ids
            // [101,102] gives FSourceBillKey='DE_POSBill' And FSourceBillID in (101,102). One bill
            // may match several rows.
            string strSql = string.Format(@"select FSourceBillID,FSOURCEBILLNO,FVoucherID,FGlVoucherID
                                            from t_bas_Voucher   
                                            where FSourceBillKey='{0}' And FSourceBillID in ({1}) ",
                                     bizBillFormKey, string.Join(",", billPKID));

            return DBUtils.ExecuteDynamicObject(ctx, strSql);
        }
        /// <summary>
        /// 判断是否有历史数据，已下推，未生成凭证的单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        public bool HasHistoryBill(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
        {
            // ISNULL(FBILLID,0)=0 matches rows whose FBILLID is null and rows where it is 0; a
            // single such row in the org and date range makes the result true.
            string sqlHistoryFilter = string.Format(@"SELECT FID FROM T_TALNOVEL_POSBusiness WHERE FORGID={0} AND FBUSINESSDATE>='{1}' AND FBUSINESSDATE<='{2}' and ISNULL(FBILLID,0)=0 ", orgId, beginShopDay, endShopDay);
            DynamicObjectCollection hasHdyCollection = DBUtils.ExecuteDynamicObject(ctx, sqlHistoryFilter);

            return (hasHdyCollection.Count > 0);
        }
        /// <summary>
        /// 删除选定过滤条件的单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <param name="sourceBillIdNoReset"></param>
        public void DelteBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> sourceBillIdNoReset)
        {
            List<SqlParam> paramList = new List<SqlParam>();
            // These three parameters are shared by all four delete statements below.
            paramList.Add(new SqlParam("@FshopId", KDDbType.Int32, orgId));
            paramList.Add(new SqlParam("@BeginShopDay", KDDbType.DateTime, beginShopDay));
            paramList.Add(new SqlParam("@EndShopDay", KDDbType.DateTime, endShopDay));
            string extFilter = string.Empty;
            // With a null or empty list no exclusion is added, so every bill of the org in the
            // range is removed together with its child rows. With ids [5,9] the filter becomes "
            // and a.FBILLID NOT IN (5,9)", and bills whose FBILLID is listed survive together with
            // their children.
            if (sourceBillIdNoReset != null && sourceBillIdNoReset.Count > 0)
            {
                extFilter = string.Format(@" and a.FBILLID NOT IN ({0})", string.Join(",", sourceBillIdNoReset));
            }
            List<SqlObject> listSql = new List<SqlObject>();
            // Child tables are deleted first while their header rows still exist, because each
            // child delete finds its rows by joining to T_TALNOVEL_POSBusiness; deleting the header
            // first would leave the children orphaned.
            listSql.Add(new SqlObject(string.Format(@"delete t FROM  T_TALNOVEL_POSBusiFoodKind t INNER JOIN  T_TALNOVEL_POSBusiness  a ON t.FID=a.fid WHERE a.FORGID=@FshopId and FBUSINESSDATE>=@BeginShopDay and FBUSINESSDATE<=@EndShopDay {0}", extFilter), paramList));
            listSql.Add(new SqlObject(string.Format(@"delete t FROM  T_TALNOVEL_POSBusiFood t INNER JOIN  T_TALNOVEL_POSBusiness  a ON t.FID=a.fid WHERE a.FORGID=@FshopId and FBUSINESSDATE>=@BeginShopDay and FBUSINESSDATE<=@EndShopDay {0}", extFilter), paramList));
            listSql.Add(new SqlObject(string.Format(@"delete t FROM  T_TALNOVEL_POSBusiSettle t INNER JOIN  T_TALNOVEL_POSBusiness  a ON t.FID=a.fid WHERE  a.FORGID=@FshopId and FBUSINESSDATE>=@BeginShopDay and FBUSINESSDATE<=@EndShopDay  {0}", extFilter), paramList));
            listSql.Add(new SqlObject(string.Format(@"delete a  FROM T_TALNOVEL_POSBusiness a WHERE  a.FORGID=@FshopId  and a.FBUSINESSDATE>=@BeginShopDay and a.FBUSINESSDATE<=@EndShopDay {0}", extFilter), paramList));

            // The four statements are sent to the database as one batch, in list order.
            DBUtils.ExecuteBatch(ctx, listSql);
        }

        /// <summary>
        /// 获取门店收银结算下推并生成凭证的单据对应的源单id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posBusinessIsPushAndHasVchPKIds"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetSourceBillIds(Context ctx, int orgId, List<long> posBusinessIsPushAndHasVchPKIds)
        {
            // Returns null when no ids are given, so callers must check for null before reading
            // rows.
            if (posBusinessIsPushAndHasVchPKIds == null || posBusinessIsPushAndHasVchPKIds.Count < 1)
            {
                return null;
            }

            // Returns one FBILLID row per matching FID; orgId plays no part in the query.
            string sql = string.Format(@"SELECT FBILLID FROM T_TALNOVEL_POSBusiness WHERE FID IN({0})", string.Join(",", posBusinessIsPushAndHasVchPKIds));

            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
    }
}
