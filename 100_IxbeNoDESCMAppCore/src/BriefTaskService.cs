/*
 * Builds a mobile to-do summary for one organisation and optional department on a given day, and
 * returns it wrapped as a success response. ExecuteService stores the context, fills in a missing
 * date and calls getTasks. getTasks runs one query method per document type and adds a key only
 * when that query returns rows; five of the types are also gated by a module license check. Each
 * query method reads the shared ctx field, so ctx must be set before getTasks or any get* method
 * is called. Apart from the order-scheduling check, each method looks at only the latest non-'C'
 * document and returns its distinct material names.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Contracts;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    ///  待办单任务
    /// </summary>
    public class BriefTaskService
    {
        /// <summary>
        /// Shared by every query method and by the license service lookup. ExecuteService assigns
        /// it, so calling getTasks directly on a fresh instance leaves it null.
        /// </summary>
        public Context ctx { get; set; }

        /// <summary>
        /// Entry point: deserializes the JSON parameter into TaskArg, defaults Date to today's date
        /// in "yyyy-MM-dd" form when it is null, empty or whitespace, and wraps the getTasks
        /// result.
        /// </summary>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            this.ctx = ctx;
            TaskArg parameters = KDObjectConverter.DeserializeObject<TaskArg>(parameter);
            var date = this.getToday();
            if (string.IsNullOrWhiteSpace(parameters.Date))
            {
                parameters.Date = date.ToString("yyyy-MM-dd");
            }
            // The converted value is discarded; the call only makes an unparseable Date throw
            // before any query runs.
            Convert.ToDateTime(parameters.Date);
            JSONObject result = getTasks(parameters);
            return MobileCommonService.WrapSuccess(result);
        }

        /// <summary>
        /// 获取待办单任务
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONObject getTasks(TaskArg arg)
        {
            // One license service instance serves all five module checks below. The two document
            // types checked before it (order scheduling and allot receipts) are not license-gated.
            IMobileOrderLicenseService licenseService = IxbeNo.DE.Contracts.ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);
            JSONObject ret = new JSONObject();
            // For order scheduling the key's value is an empty array, so its presence alone
            // signals the task. getOrderScheduling returns rows only when a schedule exists and no
            // approved application was found.
            DynamicObjectCollection data = getOrderScheduling(arg);
            if (data.Count > 0)
            {
                ret.Add("DE_SCMS_ApplyGools", new JSONArray());
            }

            data = getAllotReceipt(arg);
            if (data.Count > 0)
            {
                // Select is deferred, but it binds to the collection instance current at this
                // point, so reassigning data below does not alter this entry. A header with no
                // entry rows still yields one row whose FName is null through the left joins, so
                // the key can map to a single null name.
                ret.Add("DE_SCMS_ALLOTRECEIPT", data.Select(x => x["FName"]));
            }

            data = getDRB(arg);
            if (data.Count > 0)
            {
                ret.Add("DE_SCMS_DRB", data.Select(x => x["FName"]));
            }

            // When the module is unavailable the query is skipped entirely, and the key is absent
            // rather than empty.
            if (licenseService.IsModuleCanUse(ctx, "InventoryCheck"))
            {
                data = getStockCountInput(arg);
                if (data.Count > 0)
                {
                    ret.Add("STK_StockCountInput", data.Select(x => x["FName"]));
                }
            } 

            if (licenseService.IsModuleCanUse(this.ctx, "Transfer"))
            {
                data = getStockTransferIn(arg);
                if (data.Count > 0)
                {
                    ret.Add("STK_TransferDirect", data.Select(x => x["FName"])); 
                }
            }

            if (licenseService.IsModuleCanUse(this.ctx, "PurchaseInStock"))
            {
                data = getPurInStock(arg);
                if (data.Count > 0)
                {
                    ret.Add("STK_InStock", data.Select(x => x["FName"])); 
                }
            }

            if (licenseService.IsModuleCanUse(this.ctx, "PurchaseOutStock"))
            {
                data = getPurOutStock(arg);
                if (data.Count > 0)
                {
                    ret.Add("PUR_MRB", data.Select(x => x["FName"])); 
                }
            }

            if (licenseService.IsModuleCanUse(this.ctx, "InventoryDamage"))
            {
                data = getDamageOutStock(arg);
                if (data.Count > 0)
                {
                    ret.Add("DE_SCMH_DamageOutStock", data.Select(x => x["FName"])); 
                }
            }
            // Keys with no matching data are omitted, so an empty object means no pending tasks.
            return ret;
        }

        /// <summary>
        /// 订货计划
        /// </summary>
        /// <param name="arg"></param>
        public DynamicObjectCollection getOrderScheduling(TaskArg arg)
        {
            // Date is bound as a string parameter. A null Date becomes an empty string here, while
            // FOrgId and FDeptId are formatted straight into the SQL text.
            SqlParam dateParam = new SqlParam("@Date", KDDbType.String, Convert.ToString(arg.Date) ?? string.Empty);
            // Finds approved ('C') application bills of the organisation whose approve date falls
            // on the same calendar day as @Date (day difference of zero).
            string sql = $"select FId, FBillNo from T_SCMS_ApplyGools where FApplicationOrgId = {arg.FOrgId} and DATEDIFF(d, FApproveDate, @Date) = 0 and FDocumentStatus = 'C'";
            // FDeptId 0 means no department filter; any other value narrows by the applying
            // department.
            if (arg.FDeptId != 0)
            {
                sql += $" and FApplicationDeptId = {arg.FDeptId}";
            }
            DynamicObjectCollection oriApplyBills = DBUtils.ExecuteDynamicObject(this.ctx, sql, null, null, CommandType.Text, dateParam);

            // No approved application that day: the result becomes the order-scheduling rows whose
            // FDATE equals @Date exactly for this organisation. A non-empty result means a plan
            // exists with nothing applied yet.
            if (oriApplyBills.Count <= 0)
            {
                //此处，未找到对应的申请单，需追加查询订货计划
                sql = $"select FDate from T_CD_OrderScheduling where FDATE = @Date and FOrgId = {arg.FOrgId}";
                oriApplyBills = DBUtils.ExecuteDynamicObject(this.ctx, sql, null, null, CommandType.Text, dateParam);
            }
            else
            {
                // An approved application already covers the day, so the rows are emptied and
                // getTasks adds no order-scheduling key.
                oriApplyBills.Clear();
            }

            return oriApplyBills;
        }

        /// <summary>
        /// 调拨收货单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getAllotReceipt(TaskArg arg)
        {
            // Picks the single most recent (by FDate) allot receipt not in status 'C' for the
            // stock organisation; older pending receipts are not reported.
            string sql = $"select top 1 FId from T_SCMS_ALLOTRECEIPT where FStockOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FStockDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            // Only when a receipt was found is the collection replaced by its material names.
            // Otherwise the empty header result is returned, which getTasks treats as no task.
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_SCMS_ALLOTRECEIPT t");
                msql.AppendLine("left join T_SCMS_ALLOTRECEIPTENTRY e on t.FID = e.FID");
                // Restricting the name table to one locale keeps one name row per material, and
                // distinct removes repeats across entry lines.
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                // The header's FId fills the {0} placeholder, so the second query reads only that
                // one document's entries.
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }

        /// <summary>
        /// 到货通知单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getDRB(TaskArg arg)
        {
            // Same two-step pattern as getAllotReceipt applied to arrival notices; the department
            // filter uses FMRDeptId.
            string sql = $"select top 1 FId from T_SCMS_DRB where FStockOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FMRDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_SCMS_DRB t");
                msql.AppendLine("left join T_SCMS_DRBETY e on t.FID = e.FID");
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }


        /// <summary>
        /// 库存盘点
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getStockCountInput(TaskArg arg)
        {
            // Stock count input follows the same pattern, filtering department on FDeptId and
            // reading entries from T_STK_STKCOUNTINPUTENTRY.
            string sql = $"select top 1 FId from T_STK_STKCOUNTINPUT where FStockOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_STK_STKCOUNTINPUT t");
                msql.AppendLine("left join T_STK_STKCOUNTINPUTENTRY e on t.FID = e.FID");
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }

        /// <summary>
        /// 直接调拨入库
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getStockTransferIn(TaskArg arg)
        {
            // Unlike the other queries, the organisation is matched on FStockOutOrgId and rows are
            // limited to object type STK_TransferDirect, because this table is filtered by that
            // object type.
            string sql = $"select top 1 FId from T_STK_STKTRANSFERIN where FStockOutOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C' and FOBJECTTYPEID = 'STK_TransferDirect'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_STK_STKTRANSFERIN t");
                msql.AppendLine("left join T_STK_STKTRANSFERINENTRY e on t.FID = e.FID");
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }

        /// <summary>
        /// 采购入库
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getPurInStock(TaskArg arg)
        {
            // Purchase in-stock: same latest-pending-document lookup, with the department matched
            // on FStockDeptId.
            string sql = $"select top 1 FId from T_STK_InStock where FStockOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FStockDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_STK_InStock t");
                msql.AppendLine("left join T_STK_INSTOCKENTRY e on t.FID = e.FID");
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }

        /// <summary>
        /// 采购退料单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getPurOutStock(TaskArg arg)
        {
            // Purchase return (MRB): same pattern, with the department matched on FMRDeptId as in
            // getDRB.
            string sql = $"select top 1 FId from T_PUR_MRB where FStockOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FMRDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_PUR_MRB t");
                msql.AppendLine("left join T_PUR_MRBENTRY e on t.FID = e.FID");
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }

        /// <summary>
        /// 报废出库单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getDamageOutStock(TaskArg arg)
        {
            // Damage out-stock: same pattern, with the department on FDeptId and entries from
            // T_SCMH_DamageOutStockEntry.
            string sql = $"select top 1 FId from T_SCMH_DamageOutStock where FStockOrgId = {arg.FOrgId} and FDOCUMENTSTATUS != 'C'";
            if (arg.FDeptId != 0)
            {
                sql += $" and FDeptId = {arg.FDeptId}";
            }
            sql += " order by FDate desc";
            DynamicObjectCollection isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            if (isData.Count > 0)
            {
                StringBuilder msql = new StringBuilder();
                msql.AppendLine("select distinct m.FName from T_SCMH_DamageOutStock t");
                msql.AppendLine("left join T_SCMH_DamageOutStockEntry e on t.FID = e.FID");
                msql.AppendLine("left join T_BD_MATERIAL_L m on e.FMATERIALID = m.FMATERIALID and m.FLOCALEID = 2052");
                msql.AppendLine("where t.FID = {0}");
                sql = string.Format(msql.ToString(), isData[0]["FId"]);
                isData = DBUtils.ExecuteDynamicObject(this.ctx, sql);
            }
            return isData;
        }


        //获取年月日，去除时分秒
        private DateTime getToday()
        {
            DateTime time = DateTime.Now;
            // Rebuilds the date from its parts to drop the time of day; for example, month 3 and
            // day 7 are written unpadded as "-3-7" and parse back to midnight of that day.
            time = Convert.ToDateTime(string.Format("{0}-{1}-{2}", time.Year, time.Month, time.Day));
            return time;
        }

        public BriefTaskService()
        {
        }
    }
}
