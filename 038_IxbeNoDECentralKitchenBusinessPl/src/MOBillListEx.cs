/*
 * Production order list plug-in that adds toolbar actions for production process documents,
 * electronic scale data and a BOM view, and narrows the rows sent when pushing down to a procedure
 * send-out document. Push-down filtering runs one database lookup per selected entry row and keeps
 * only rows with no routing source and no parent row. Generating process documents first loads the
 * selected orders' entry rows, checks each row for a material production sequence setting and each
 * order for a picking document, and then calls the service helper once per order that passed.
 * Failure and outcome texts are collected in one buffer and shown together at the end.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.Data;
using Kingdee.BOS.Core.SqlBuilder;
using System.Text;
using Kingdee.BOS.ServiceHelper;
using System.ComponentModel;
using Kingdee.BOS.Core.Permission;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Common;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    #region 生产订单列表扩展插件
    [Description("生产订单列表扩展插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class MOBillListEx : AbstractListPlugIn
    {
        #region 下推生产过程单

        /// <summary>
        /// Only defers to the base class, so the conversion dialog behaves as it does by default.
        /// </summary>
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
        }

        /// <summary>
        /// 当发起下推参数之前
        /// 根据具体的业务来重新筛选一下单据上的所有可操作的数据行
        /// 加工过程单 只限生产订单分录中没有工艺路线并且没有配方的分录
        /// </summary>
        /// <param name="e"></param>
        public override void OnGetConvertRule(GetConvertRuleEventArgs e)
        {
            base.OnGetConvertRule(e);
            // The target form id is compared case-insensitively, and push-downs to any other
            // target keep the user's full selection.
            if (Kingdee.BOS.Util.StringUtils.EqualsIgnoreCase(e.TargetFormId, "JALMEREN_ProcedureSendOut"))
            {
                ListSelectedRowCollection selectedRows = this.ListView.SelectedRowsInfo;//下推时已选的行集合
                ListSelectedRowCollection newSelectedRows = new ListSelectedRowCollection();//过滤后要保存的行集合
                foreach (ListSelectedRow selectedRow in selectedRows)
                {
                    // The entry key is used rather than the header key, so filtering works line by
                    // line and an order can be pushed with only some of its entries.
                    int entryId = Convert.ToInt32(selectedRow.EntryPrimaryKeyValue);//生产订单分录ID
                    var billRow = GetSourceInfo(entryId);  //查询生产订单行
                    // A zero source BOM entry id together with a blank parent row id marks the
                    // line as free-standing; any other combination drops the row.
                    int sourceId = Convert.ToInt32(billRow["FSRCBOMENTRYID"]);
                    string parentRowId = billRow["FPARENTROWID"].ToString().Trim();
                    //工艺路线及配方为空时，才可以下推生产过程单
                    if (sourceId.Equals(0) && parentRowId.Equals(""))
                    {
                        newSelectedRows.Add(selectedRow);
                    }
                }
                // Replacing the selection means rows filtered out are never converted, and if no
                // row qualifies an empty array is passed on.
                e.SelectedRows = newSelectedRows.ToArray();
            }
        }

        /// <summary>
        /// 查询行有关联数据，用于判断行是否符合生产过程单
        /// </summary>
        /// <param name="entryId"></param>
        /// <returns></returns>
        private DynamicObject GetSourceInfo(int entryId)
        {
            StringBuilder sb = new StringBuilder();
            // The left join keeps the entry in the result even without a matching row in the
            // quality side table, and top 1 limits the result to a single row.
            sb.AppendLine(@"
select top 1 m.FPARENTROWID,mq.FSRCBOMENTRYID 
from T_PRD_MOENTRY m 
left join T_PRD_MOENTRY_Q mq on mq.FENTRYID=m.FENTRYID 
where m.FENTRYID=@FENTRYID
");
            DynamicObjectCollection objs = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context,
                sb.ToString(), null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.Int32, entryId));
            // Returns null when no entry with that id exists.
            if (objs.Count > 0)
            {
                return objs[0];
            }
            return null;
        }

        #endregion 下推生产过程单

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are upper-cased first, so toolbar keys match whatever casing the menu defines;
            // unknown keys fall through to the base handler only.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBQUERYPRODUCTPROCESS":
                    QueryProductProcess();
                    break;
                case "TBGENERATEPRODUCTPROCESS":
                    GenerateProductProcess();
                    break;
                case "TBELECSCALEDATA":   //查询电子秤数据
                    QueryElecScaleData();
                    break;
                case "TBVIEWPPBOMBILL"://查看Bom单
                    QueryBomList();
                    break;
                default:
                    break;
            }
            // The base handler runs after the custom actions for every key.
            base.BarItemClick(e);
        }


        private void QueryBomList()
        {
            // With nothing selected the BOM view does nothing.
            if (this.ListView.CurrentSelectedRowInfo == null)
            {
                return;
            }
            DynamicObjectCollection dataEntities = this.ListModel.GetData(this.ListView.SelectedRowsInfo);
            foreach (DynamicObject orderRow in dataEntities)
            {

                // Status Z marks a temporarily saved order; the first one found stops the loop
                // with a notice.
                if (orderRow["FDOCUMENTSTATUS"].ToString() == "Z")
                {
                    this.View.ShowErrMessage("暂存的单据不允许查询，请先保存单据！", "", MessageBoxType.Notice);
                    return;
                }

            }
        }
        /// <summary>
        /// 查询生产过程单
        /// </summary>
        private void QueryProductProcess()
        {
            #region 构建显示生产过程单的显示服务
            Context ctx = this.View.Context;
            BusinessObject businessObject = new BusinessObject
            {
                Id = "JALMEREN_ProductProcess"
            };
            // A function permission check on the process document's business object; without it
            // the list is not opened.
            PermissionAuthResult permissionAuthResult = PermissionServiceHelper.FuncPermissionAuth(ctx, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");
            if (!permissionAuthResult.Passed)
            {
                this.View.ShowErrMessage("对不起您没有生产过程单的查看权限！", "", MessageBoxType.Notice);
                return;
            }
            #endregion
            #region 构建过滤条件

            DynamicObjectCollection dataEntities = this.ListModel.GetData(this.ListView.SelectedRowsInfo);
            // Org ids are taken per fetched row, so duplicates are kept when several rows share an
            // organization.
            List<long> orgIdList = dataEntities.Select(m => m.GetDynamicObjectItemValue<long>("FPrdOrgId", 0)).ToList<long>();
            List<string> BillNoList = dataEntities.Select(m => m.GetDynamicObjectItemValue<string>("FBillNo", null)).ToList<string>();

            // Quotes are doubled before joining, then every comma becomes ',' and outer quotes are
            // added; bill numbers MO001 and MO002 give 'MO001','MO002' for the IN list.
            string filter = "'" + String.Join(",", BillNoList.Select(b => (b ?? "").Replace("'", "''")).ToArray()).Replace(",", "','") + "'";
            #endregion
            #region 传参
            ListShowParameter showParameter = new ListShowParameter();
            showParameter.FormId = "JALMEREN_ProductProcess";
            showParameter.MutilListUseOrgId = string.Join(",", orgIdList);
            // A single fixed use organization is set only when exactly one row was fetched;
            // otherwise only the multi-org list applies.
            if (orgIdList.Count == 1)
            {
                showParameter.UseOrgId = orgIdList[0];
            }
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(this.View, showParameter);
            // The process list is filtered by its order number field against the selected bill
            // numbers.
            showParameter.ListFilterParameter.Filter = String.Format(" FProcessOrderNo in ({0}) ", filter);
            #endregion
            #region 显示生产过程单
            this.View.ShowForm(showParameter);
            #endregion
        }

        /// <summary>
        /// 生成生产过程单
        /// 1、对选中的生产订单进行检测，没有物料生产顺序设置的，不能生成生产过程单，提示信息
        /// 2、没有生成加工领料单的生产订单，不能生成生产过程单，提示信息
        /// </summary>
        private void GenerateProductProcess()
        {
            // Guards against an empty selection before any query runs.
            if (this.ListView.SelectedRowsInfo == null || this.ListView.SelectedRowsInfo.Count() == 0)
            {
                this.View.ShowWarnningMessage("没有选择任何数据，请先选择数据！");
                return;
            }
            #region 查询生产订单的数据
            // Several selected entry rows can share one header, so header keys are de-duplicated
            // before loading.
            long[] pkArray = this.ListView.SelectedRowsInfo.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).Distinct().ToArray();
            DynamicObjectCollection dataEntities = GetData(this.Context, pkArray);
            // Entry rows are grouped by header id, organization and bill number, giving one record
            // per order for the per-order checks and generation.
            var opt = dataEntities.GroupBy(p => new { FID = p["FID"], FOrgID = p["FOrgID"], FBillNo = p["FBillNo"] })
                .Select(s => new
                {
                    FID = s.Select(p => p["FID"]).First(),
                    FOrgID = s.Select(p => p["FOrgID"]).First(),
                    FBillNo = s.Select(p => p["FBillNo"]).First()
                }).ToList();

            #endregion
            #region 数据验证 
            StringBuilder msg = new StringBuilder();
            HashSet<string> failedBillNos = new HashSet<string>();
            #region 生产订单是否存在，工艺顺序设置
            // This check is per entry row, so an order with any failing line is marked failed as a
            // whole.
            foreach (DynamicObject item in dataEntities)
            {
                //工艺顺序设置存在条件
                //1、生产订单分录中的物料ID存在
                //2、BOM存在
                string MaterialId = item["MaterialId_Id"].ToString();
                string MaterialName = item["FMaterialName"].ToString();
                string BOMId = item["BOMId_Id"].ToString();
                string BOMNumber = item["FNumber"].ToString();
                if (!MOBillServiceHelper.IsExistProcessSequenceSet(Context, MaterialId, BOMId))//如果不存在物料生产顺序
                {
                    msg.AppendLine(string.Format("生产订单【{0}】中的名称为【{1}】版本为【{2}】的物料生产顺序设置不存在，不能生成生产过程单！", item["FBillNo"], MaterialName, BOMNumber));
                    failedBillNos.Add(item["FBillNo"].ToString());
                }
            }
            #endregion
            #region 检验生产订单是否下推了领料单
            // The picking check runs once per order; its message also covers an order that already
            // has a process document.
            foreach (var item in opt)
            {
                if (!MOBillServiceHelper.IsExistPICKMTRL(Context, item.FBillNo.ToString()))
                {
                    msg.AppendLine(string.Format("生产订单【{0}】未下推生成加工领料单或已生成生产过程单，不能生成生产过程单！", item.FBillNo));
                    failedBillNos.Add(item.FBillNo.ToString());
                }
            }
            #endregion
            #endregion

            // Validation failures are shown as a warning, and generation below skips the orders
            // that failed.
            if (msg.Length > 0)
            {
                // Validation failures are shown here, but the buffer is not cleared, so the same
                // lines appear again in the final message.
                View.ShowWarnningMessage(msg.ToString());
            }
            #region 根据生产订单生成生产过程单
            foreach (var opts in opt)
            {
                if (failedBillNos.Contains(opts.FBillNo.ToString()))
                {
                    continue;
                }
                // Collects only the entry rows that belong to this order and passes them to the
                // generator with its organization and bill number.
                var item = dataEntities.ToList().Where(p => Convert.ToInt64(p["FID"]) == Convert.ToInt64(opts.FID)).ToList();
                if (MOBillServiceHelper.GenerateProductProcess(Context, Convert.ToInt64(opts.FOrgID), opts.FBillNo.ToString(), item))
                {
                    msg.AppendLine(string.Format("生产订单【{0}】生成生产过程单成功！", opts.FBillNo));
                }
                else
                {
                    msg.AppendLine(string.Format("生产订单【{0}】生成生产过程单失败！", opts.FBillNo));
                }
            }
            #endregion 根据生产订单生成生产过程单
            if (msg.Length > 0)
            {
                // If any order succeeded the whole buffer is shown as a plain message, failure
                // lines included; for example one failed and one generated order gives a normal
                // message listing both.
                if (msg.ToString().Contains("成功"))
                {
                    View.ShowMessage(msg.ToString());
                    return;
                }
                View.ShowWarnningMessage(msg.ToString());
            }
        }

        /// <summary>
        /// 查询生产订单分录相关信息
        /// </summary>
        /// <param name="pkArray"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetData(Context ctx, long[] pkArray)
        {
            // Inner joins drop entries with no material name row or no BOM matching both material
            // and BOM id, so such lines are neither checked nor generated.
            string sql = @"SELECT ME.FID,M.FPrdOrgId FOrgID,M.FBILLNO,ME.FMaterialID MaterialId_Id,ML.FName FMaterialName,ME.FBOMID BOMId_Id,BO.FNumber,ME.FUnitID  UnitId_Id
                FROM T_PRD_MOENTRY ME 
                INNER JOIN  T_PRD_MO M on ME.FID=M.FID
                INNER JOIN  T_BD_Material_L ML on ML.FMaterialID=ME.FMaterialID 
                INNER JOIN T_ENG_BOM BO on ME.FMaterialID=BO.FMaterialID and ME.FBOMID=BO.FID
                INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) f on f.FID=M.FID ";
            // The header keys go in as an integer table parameter, and the split function's rows
            // are joined to restrict results to those headers.
            DynamicObjectCollection data = DBServiceHelper.ExecuteDynamicObject(ctx, sql,
                null, null, CommandType.Text, new SqlParam("@FID", KDDbType.udt_inttable, pkArray));
            return data;
        }
        private void QueryElecScaleData() //查询电子秤数据
        {
            ListShowParameter showParameter = new ListShowParameter();
            showParameter.FormId = "JALMEREN_ElectronicScaleData";
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(this.View, showParameter);
            // The source and target form ids are handed to the scale data list as custom
            // parameters.
            showParameter.CustomParams.Add("SourceBillId", "PRD_MO");
            showParameter.CustomParams.Add("TargetBillId", "PRD_MORPT");
            this.View.ShowForm(showParameter);
        }
    }

    #endregion
}
