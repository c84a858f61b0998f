/*
 * Converts the store goods request summary bill into the distribution outbound bill. Both
 * source-data hooks refuse a selection that mixes pay states. For paid rows (FPAYSTATE "1"), they
 * also refuse entries whose link records trace back to more than one goods request bill, which
 * ExistsMoreSrcBillID detects through SQL. After conversion, SetDistributionData fills each target
 * head with route and vehicle data, looked up by distribution org, receiving store and today's
 * date.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock
{
    /// <summary>
    /// 【门店要货申请汇总单下推配送出库单（销售出库单）单据转换插件】
    /// </summary>
    [Description("门店要货申请汇总单下推配送出库单（销售出库单）单据转换插件")]
    public class ApplyGoodsSumToCDOutStock : Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.AbstractConvertPlugIn
    {
        /// <summary>
        /// 取的数据
        /// </summary>
        /// <param name="e"></param>
        public override void OnGetSourceData(GetSourceDataEventArgs e)
        {
            base.OnGetSourceData(e);
            // An empty selection has nothing to check.
            if (e.SourceData == null || e.SourceData.Count == 0)
            {
                return;
            }
            // ToLookup groups rows by pay state, and more than one group means the selection mixes
            // states.
            if (e.SourceData.ToLookup<DynamicObject, string>(p => p["FPAYSTATE"].ToString()).Count > 1)
            {
                throw new KDException("", "不能同时选择已支付和未支付状态的单据下推！");
            }
            // Only paid rows must come from a single request bill. Unpaid rows skip the source
            // check.
            var list = e.SourceData.Where(p => p["FPAYSTATE"].ToString() == "1").ToList();
            if (list.Count > 0 && ExistsMoreSrcBillID(base.Context, list))
            {
                throw new KDException("", "不能同时选择来自不同源单的已支付状态的单据下推！");
            }
        }
        /// <summary>
        /// 取下推的数据（当下推的时候过滤数据）
        /// </summary>
        /// <param name="e"></param>
        public override void OnGetDrawSourceData(GetDrawSourceDataEventArgs e)
        {
            base.OnGetDrawSourceData(e);
            // Repeats the pay-state and single-source checks on the data drawn during a push.
            if (e.SourceData.ToLookup<DynamicObject, string>(p => p["FPAYSTATE"].ToString()).Count > 1)
            {
                throw new KDException("", "不能同时选择已支付和未支付状态的单据下推！");
            }
           var list=  e.SourceData.Where(p => p["FPAYSTATE"].ToString() == "1").ToList();
            if (list.Count > 0 && ExistsMoreSrcBillID(base.Context, list))
            {
                throw new KDException("", "不能同时选择来自不同源单的已支付状态的单据下推！");
            }
        }

        /// <summary>
        /// 转换后赋值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            // Each bill head in the conversion result is handled on its own.
            var result = e.Result.FindByEntityKey("FBillHead");
            foreach (var row in result)
            {
                SetDistributionData(row);
            }
        }
        /// <summary>
        /// 基于门店、配送中心获取路线，车辆信息
        /// </summary>
        /// <param name="bill"></param>
        private void SetDistributionData(ExtendedDataEntity bill)
        {
            DynamicObject cdOrg = bill["FCDOrgId"] as DynamicObject;
            DynamicObject recOrg = bill["FRecOrgId"] as DynamicObject;
            // Without both orgs there is nothing to look up, so the converted values stay as they
            // are.
            if (cdOrg == null || recOrg == null)
            {
                return;
            }
            var cdOrgId = Convert.ToInt32(cdOrg["Id"]);
            var recOrgId = Convert.ToInt32(recOrg["Id"]);
            // The user's current date in short form is embedded in the SQL and compared against
            // each row's valid and invalid dates.
            var currdate = TimeServiceHelper.GetUserDateTime(base.Context).ToShortDateString();
            // Route rows are filtered by forbid and document status, by distribution org and
            // store, and by a validity range covering today.
            string routeSql = string.Format(
              @"SELECT a.fid FROM t_SCMS_DistributeRouteEntity a
                      LEFT JOIN t_SCMS_DistributeRoute b ON a.FID=b.FID
                      WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId={0} AND a.FSHOPID={1} AND ('{2}' BETWEEN a.FVALIDDATE AND a.FINVALIDDATE)",
              cdOrgId, recOrgId, currdate);
            DynamicObjectCollection routes = DBUtils.ExecuteDynamicObject(base.Context, routeSql);
            // With no route the vehicle lookup is skipped. With several, the first row returned is
            // used, and no ORDER BY fixes which one that is.
            if (routes.Count() == 0)
            { return; }
            var fid = Convert.ToInt32(routes[0]["fid"]);
            // Looks up vehicles of the same distribution org assigned to that route. The validity
            // range here comes from the vehicle header table.
            string vehicleSql = string.Format(
               @"SELECT a.FDistributerouteid,FPlateNumber,FDriver,FDriverPhoneNumber,FHamal,FHamalPhoneNumber,FVehicleScale FROM  t_SCMS_VehicleManageEntity a
                      LEFT JOIN t_SCMS_VehicleManage b ON a.FID=b.FID
                   WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId={0} AND a.FDISTRIBUTEROUTEID={1} AND ('{2}' BETWEEN b.FVALIDDATE AND b.FINVALIDDATE)",
              cdOrgId, fid, currdate);
            DynamicObjectCollection vehicles = DBUtils.ExecuteDynamicObject(base.Context, vehicleSql);
            // With no vehicle, all route and vehicle fields stay unset even though a route was
            // found.
            if (vehicles.Count() == 0)
            { return; }
            //赋值
            bill["DistributeRouteId_id"] = Convert.ToInt32(vehicles[0]["FDistributerouteid"]);
            // Every value comes from the first vehicle row, so route, plate, driver, hamal and
            // scale all describe one vehicle.
            bill["PlateNumber"] = vehicles[0]["FPlateNumber"];
            bill["Driver"] = vehicles[0]["FDriver"];
            bill["DriverPhoneNumber"] = vehicles[0]["FDriverPhoneNumber"];
            bill["Hamal"] = vehicles[0]["FHamal"];
            bill["HamalPhoneNumber"] = vehicles[0]["FHamalPhoneNumber"];
            bill["VehicleScale"] = vehicles[0]["FVehicleScale"];
        }

        /// <summary>
        /// 判断该源单是否是来自不同的门店要货申请单-对应支付单流程
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="srcData"></param>
        /// <returns></returns>
        private bool ExistsMoreSrcBillID(Context ctx, List<DynamicObject> srcData)
        {
            // Collects the entry IDs of the selected paid rows, which go to SQL as one
            // table-valued parameter.
            long[] fids = (from p in srcData select Convert.ToInt64(p["FEntity_FENTRYID"])).ToArray();
            if (fids == null || fids.Length == 0)
            {
                return false;
            }
            // Reads the link rows of these summary entries that point back to the goods request
            // entry table. DISTINCT leaves one row per source request bill.
            string sql = @"select distinct FSBillID from T_SCMH_APPLYGOOLSSUMENTRY_LK  a
                    INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) b ON a.FENTRYID = b.FId 
                    where FSTABLENAME='T_SCMS_ApplyGoolsEntry' ";
            SqlParam[] @params = { new SqlParam("@FID", KDDbType.udt_inttable, fids) };
            DynamicObjectCollection cols = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, @params);
            // Example: entries 11 and 12 both linking to request bill 5 give one row and false.
            // Linking to bills 5 and 6 gives two rows and true.
            return cols != null && cols.Count > 1;
        }
    }
}
