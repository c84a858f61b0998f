/*
 * Handles store sales bills (form DE_POSSalesBill, table T_TALNOVEL_POSSalesBill) for one org over
 * a business-date range that includes both ends. It can find which bills were pushed downstream,
 * delete the bills with their child tables, and reset a cloud-generation flag on day-end POS
 * bills. It can also map bill ids back to FBILLID and run a stored procedure that generates bills.
 * The methods share no state. The FBILLID values from GetSourceBillIds match the column DelteBills
 * excludes on, while SetRegenerateFlag applies its exclusion list to POS_BILL.BILLID.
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
using System.Text;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 门店销售数据查询service
    /// </summary>
    public class POSSalesBillService: IPOSSalesBillService
    {
        /// <summary>
        /// 获取门店销售已下推业务流程列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <returns></returns>
        public Dictionary<long, string> IsPushBills(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay)
        {
            Dictionary<long, string> billDics = new Dictionary<long, string>();
            // The DE_POSSalesBill metadata supplies the BusinessInfo used for both the query and
            // the push check on each row.
            FormMetadata posBillMetaData = MetaDataServiceHelper.Load(ctx, "DE_POSSalesBill", true) as FormMetadata;

            QueryBuilderParemeter queryParam = new QueryBuilderParemeter();
            queryParam.FormId = "DE_POSSalesBill";
            queryParam.BusinessInfo = posBillMetaData.BusinessInfo;
            // Keeps bills of one org whose business date is in the range, inclusive at both ends;
            // the dates are written into the text in their default string form.
            queryParam.FilterClauseWihtKey = string.Format(@" FORGID={0} AND FBUSINESSDATE>='{1}' AND FBUSINESSDATE<='{2}' ", orgId, beginShopDay, endShopDay);

            var collections = BusinessDataServiceHelper.Load(ctx, posBillMetaData.BusinessInfo.GetDynamicObjectType(), queryParam);
            foreach (var obj in collections)
            {
                // One business-flow call is made per loaded bill; only pushed bills are added,
                // keyed by "Id" with "BillNo" as the value.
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
            // These parameters are shared by all four delete statements below.
            paramList.Add(new SqlParam("@FshopId", KDDbType.Int32, orgId));
            paramList.Add(new SqlParam("@BeginShopday", KDDbType.DateTime, beginShopDay));
            paramList.Add(new SqlParam("@EndShopday", KDDbType.DateTime, endShopDay));
            string extFilter = string.Empty;
            // With a null or empty list, every bill of the org in range is deleted. With ids [5,9]
            // the filter becomes " and a.FBILLID NOT IN (5,9)", so those bills and their child
            // rows are kept.
            if (sourceBillIdNoReset != null && sourceBillIdNoReset.Count > 0)
            {
                extFilter = string.Format(@" and a.FBILLID NOT IN ({0})", string.Join(",", sourceBillIdNoReset));
            }

            List<SqlObject> listSql = new List<SqlObject>();
            // Entry, material and material-detail tables are cleared before the header, because
            // each child delete joins on T_TALNOVEL_POSSalesBill to find its rows.
            listSql.Add(new SqlObject(string.Format(@"delete t FROM  T_TALNOVEL_POSSalesBillEntry t INNER JOIN  T_TALNOVEL_POSSalesBill  a ON t.FID=a.fid WHERE  a.FORGID=@FshopId AND FBUSINESSDATE>=@BeginShopday AND FBUSINESSDATE<=@EndShopday {0}", extFilter), paramList));
            listSql.Add(new SqlObject(string.Format(@"delete t FROM  T_TALNOVEL_POSSalesBillMaterial t INNER JOIN  T_TALNOVEL_POSSalesBill  a ON t.FID=a.fid WHERE  a.FORGID=@FshopId  AND FBUSINESSDATE>=@BeginShopday AND FBUSINESSDATE<=@EndShopday {0}", extFilter), paramList));
            listSql.Add(new SqlObject(string.Format(@"delete t FROM  T_TALNOVEL_POSSalesMaterialDetail t INNER JOIN  T_TALNOVEL_POSSalesBill  a ON t.FID=a.fid WHERE  a.FORGID=@FshopId AND FBUSINESSDATE>=@BeginShopday AND FBUSINESSDATE<=@EndShopday {0}", extFilter), paramList));
            listSql.Add(new SqlObject(string.Format(@"delete a FROM T_TALNOVEL_POSSalesBill a WHERE  a.FORGID=@FshopId AND  a.FBUSINESSDATE>=@BeginShopday AND  a.FBUSINESSDATE<=@EndShopday {0}", extFilter), paramList));

            // The four deletes go to the database as one batch, in list order.
            DBUtils.ExecuteBatch(ctx, listSql);
        }
        /// <summary>
        /// 设置营业日结已推送云中心的待重新推送标志
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="beginShopDay"></param>
        /// <param name="endShopDay"></param>
        /// <param name="sourceBillIdNoReset"></param>
        public void SetRegenerateFlag(Context ctx, int orgId, DateTime beginShopDay, DateTime endShopDay, List<long> sourceBillIdNoReset)
        {
            string extJoin = string.Empty;
            // The exclusion here is on POS_BILL.BILLID; ids [5,9] give " AND b.BILLID NOT IN
            // (5,9)", and an empty or null list resets every matching row.
            if (sourceBillIdNoReset != null && sourceBillIdNoReset.Count > 0)
            {
                extJoin =string.Format(@" AND b.BILLID NOT IN ({0})", string.Join(",", sourceBillIdNoReset));
            }
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(@"/*dialect*/");
            // Sets FISGENCLOUDBILL to 0 on bill-state rows joined to POS_BILL by BillStateID and
            // shop. It is limited to bills that are not revoked ('0'), have BILLSTATE 49 and
            // ISENDDAY 1, and have a ShopDay within the inclusive range.
            strSql.AppendFormat(@"update bs  set bs.FISGENCLOUDBILL=0 FROM POS_BILLSTATE BS");
            strSql.AppendFormat(@" INNER JOIN POS_BILL B ON B.BillStateID = BS.BillStateID AND BS.FSHOPID = B.FSHOPID");
            strSql.AppendFormat(@" WHERE b.ISREVOKED='0' and BS.BILLSTATE = 49 AND B.ISENDDAY = 1");
            strSql.AppendFormat(@" AND b.FSHOPID = @FshopId and b.ShopDay>=@BeginShopday and b.ShopDay<=@EndShopday {0}", extJoin);

            List<SqlParam> paramList = new List<SqlParam>();
            // The org id is bound as @FshopId and compared with POS_BILL.FSHOPID, not with an
            // FORGID column.
            paramList.Add(new SqlParam("@FshopId", KDDbType.Int32, orgId));
            paramList.Add(new SqlParam("@BeginShopday", KDDbType.DateTime, beginShopDay));
            paramList.Add(new SqlParam("@EndShopday", KDDbType.DateTime, endShopDay));
            DBUtils.Execute(ctx, strSql.ToString(), paramList);
        }

        /// <summary>
        /// Runs SP_UpPOSGenerateBill for the org with the current user's locale id; what it
        /// produces is decided inside the procedure.
        /// </summary>
        public void POSBillGenerate(Context ctx, int orgId)
        {
            List<SqlParam> paramList = new List<SqlParam>();
            paramList.Add(new SqlParam("@UseOrgID", KDDbType.Int32, orgId));
            paramList.Add(new SqlParam("@LocalID", KDDbType.Int32, ctx.UserLocale.LCID));

            DBUtils.ExecuteStoreProcedure(ctx, "SP_UpPOSGenerateBill", paramList);
        }
        /// <summary>
        /// 获取门店销售下推单据对应的源单ID列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posSalesIsPushPKIds"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetSourceBillIds(Context ctx, int orgId, List<long> posSalesIsPushPKIds)
        {
            // Returns null when no ids are given, so callers must check for null before reading
            // rows.
            if (posSalesIsPushPKIds == null || posSalesIsPushPKIds.Count < 1)
            {
                return null;
            }

            // Returns one FBILLID row per matching FID; orgId plays no part in the query.
            string sql = string.Format(@"SELECT FBILLID FROM T_TALNOVEL_POSSalesBill WHERE FID IN ({0})", string.Join(",", posSalesIsPushPKIds));

            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }
    }
}
