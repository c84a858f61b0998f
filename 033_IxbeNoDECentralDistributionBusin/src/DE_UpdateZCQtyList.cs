/*
 * Keeps the book quantities of stock count input bills, table T_STK_STKCOUNTINPUT, up to date from
 * the list. A toolbar button refreshes the selected bills that are not in status "C" and reports
 * the outcome per bill number. Before the operation with the fixed id shown, the same refresh runs
 * for each selected bill whose stock organization has FIsAuditUpdateStkCount enabled. Both paths
 * load bill headers through GetData and pick the stock service call by the bill's Source: cycle
 * count plan or any other source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.SCM.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 物料盘点作业列表插件
    /// </summary>
    [Description("物料盘点作业列表插件")]
    public class DE_UpdateZCQtyList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The custom button work runs before the base handler, unlike the organization list,
            // which calls base first.
            switch (e.BarItemKey)
            {
                case "tbUpDateListBackUpQty":
                    UpBackUpQty();
                    break;
            }
            base.BarItemClick(e);
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            var service = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            // 反审核单据
            if (e.Operation.FormOperation.Id == "ad221364-f04e-4b31-8a69-debd8f5066bc")
            {
                // The refresh runs before base processing of this operation continues, using the
                // rows selected at that moment.
                var keys = (from p in ListView.SelectedRowsInfo select Convert.ToInt64(p.PrimaryKeyValue)).ToArray();
                //获取要反审核的单据信息
                DynamicObjectCollection dycol = GetData(this.Context, keys);
                foreach (var dy in dycol)
                {
                    // The parameter is read per bill for that bill's stock organization, with
                    // false as the default. Its string form is compared to "true" ignoring case.
                    var m_IsAuditUpdateStkCount = service.GetSystemProfile(this.Context, Convert.ToInt64(dy["StockOrgId_Id"]), "JALMEREN_StockParameter", "FIsAuditUpdateStkCount", false).ToString(); //库存仓库参数：盘点单审核更新账存数   
                    if (StringUtils.EqualsIgnoreCase(m_IsAuditUpdateStkCount, "true"))
                    {
                        var souce = dy["Source"].ToString();//单据来源
                        if(souce == CountSource.CYCLECOUNTPLAN)
                        {
                             // The boolean results of these stock service calls are ignored on
                             // this path, so a failed refresh does not stop the operation.
                             StockServiceHelper.GetBackUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));//周期盘点计划
                        }
                        else
                        {
                             StockServiceHelper.GetDateBackInputUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));//直接录入
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新选中单据账存数
        /// </summary>
        private void UpBackUpQty()
        {
            // An empty or null selection only shows a warning, before any query runs.
            if (this.ListView.SelectedRowsInfo == null || this.ListView.SelectedRowsInfo.Count() == 0)
            {
                this.View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "003043000017583", SubSystemType.SCMC), "");
                return;
            }
            // Results are keyed by BillNo. Dictionary.Add throws if two fetched rows carry the
            // same bill number.
            var IsSucces = new Dictionary<string, bool>();
            var keys = (from p in ListView.SelectedRowsInfo select Convert.ToInt64(p.PrimaryKeyValue)).ToArray();
            //获取要更新账存数的单据信息
            DynamicObjectCollection dycol = GetData(this.Context, keys);
            StringBuilder SBContent = new StringBuilder();
            foreach (var dy in dycol)
            {
                // Bills in status "C" are reported as audited and get no refresh, so they never
                // enter IsSucces.
                if (dy["DOCUMENTSTATUS"].ToString() == "C")
                {
                    SBContent.AppendLine(string.Format(ResManager.LoadKDString("物料盘点作业【{0}】已审核状态，不允许更新帐存数。", "002016072914371", SubSystemType.SCMC), dy["BillNo"].ToString()));
                    continue;
                }

                // UpdateBackUpQty returns the service helper's success flag for that bill.
                IsSucces.Add(dy["BillNo"].ToString(), UpdateBackUpQty(dy));
            }
            if (IsSucces.Count > 0)
            {
                IsSucces.OrderBy(r => r.Value);
                foreach (var item in IsSucces)
                {
                    if (item.Value)
                    {
                        SBContent.AppendLine(string.Format(ResManager.LoadKDString("物料盘点作业【{0}】账存数更新成功。", "002016072914371", SubSystemType.SCMC), item.Key));
                        continue;
                    }
                    SBContent.AppendLine(string.Format(ResManager.LoadKDString("物料盘点作业【{0}】账存数更新失败。", "002016072914371", SubSystemType.SCMC), item.Key));
                }
            }
            // The combined text is always shown as a warning, whether the bills were skipped,
            // succeeded or failed.
            this.View.ShowWarnningMessage(SBContent.ToString(), string.Empty);
        }


        /// <summary>
        /// 获取需要更新账存数的单据
        /// </summary>
        private DynamicObjectCollection GetData(Context Context, long[] pkArray)
        {
            // The joined split function turns the @FID table parameter into rows, so only the
            // selected FIDs come back. Column aliases match the keys the callers read: Id, BillNo,
            // Source, StockOrgId_Id and DOCUMENTSTATUS.
            var querySql = @"SELECT S.FID Id,FBILLNO BillNo,FSOURCE Source,FSTOCKORGID StockOrgId_Id,FDOCUMENTSTATUS AS DOCUMENTSTATUS FROM T_STK_STKCOUNTINPUT S INNER JOIN　TABLE(fn_StrSplit(@FID,',',1)) f on f.FID=S.FID ";
            // The long id array is passed as one integer-table parameter instead of being
            // formatted into the SQL text.
            SqlParam p = new SqlParam("@FID", KDDbType.udt_inttable, pkArray);
            DynamicObjectCollection dycol = DBServiceHelper.ExecuteDynamicObject(Context, querySql, null, null, System.Data.CommandType.Text, p);
            return dycol;
        }

        private bool UpdateBackUpQty(DynamicObject dy)
        {
            bool IsSuccess = false;
            var souce = dy["Source"].ToString();//单据来源
            // CountSource.CYCLECOUNTPLAN selects GetBackUpQty. Every other source value goes to
            // GetDateBackInputUpQty, both called with the bill id and stock organization id.
            if (souce == CountSource.CYCLECOUNTPLAN)
            {
                IsSuccess = StockServiceHelper.GetBackUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));//周期盘点计划
            }
            else
            {
                IsSuccess = StockServiceHelper.GetDateBackInputUpQty(this.View.Context, Convert.ToInt64(dy["Id"]), Convert.ToInt64(dy["StockOrgId_Id"]));//直接录入
            }
            return IsSuccess;
        }
    }
}
