using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 描述：预估营业额单据插件
    /// </summary>
    [Description("预估营业额单据插件")]
    public class EsimateTurnoverList : AbstractListPlugIn
    {
        /// <summary>
        /// Holds no value in the code shown; nothing here reads or writes it.
        /// </summary>
        private List<Kingdee.BOS.Orm.DataEntity.DynamicObject> selBomRows { get; set; }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbUnCancela":   //反作废
                case "tbApprove":   //审核
                case "tbSplitApprove":  //拆单审核
                    {
                        var selectList = this.ListView.SelectedRowsInfo;
                        // With no rows selected the operation is cancelled before any lookup is
                        // made.
                        if (selectList.Count <= 0)
                        {
                            e.Cancel = true;
                            break;
                        }
                        string[] billIds = selectList.GetPrimaryKeyValues();
                        var formObj = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.GetFormMetaData(Context, "DE_StoreEstimateTurnover");
                        var datas = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.Context, billIds, formObj.BusinessInfo.GetDynamicObjectType());
                        DateTime selDate;
                        var orgInfos = new List<string>();
                        // Every selected bill is checked against existing rows with the same
                        // organization and month, and each clash adds its bill number to the list.
                        // selDate is reassigned on each pass, so it only ever holds the current
                        // bill's date.
                        foreach (var data in datas)
                        {
                            selDate = Convert.ToDateTime(data["Date"]);
                            var monthStart = new DateTime(selDate.Year, selDate.Month, 1);
                            long orgId = Convert.ToInt64(data["OrgId_Id"]);
                            // Counts approved (status 'C'), not-cancelled (status 'A') estimates
                            // with data source 2 for the organization dated in the bill's month.
                            string sql = " SELECT COUNT(1) FROM T_DE_EstimateTurnover WHERE FDATASOURCE = 2 AND fbillstatus = 'C' AND fcancelstatus = 'A' AND FOrgId = @FOrgId AND FDate >= @FStart AND FDate < @FEnd ";
                            int count = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, new SqlParam("@FOrgId", KDDbType.Int64, orgId), new SqlParam("@FStart", KDDbType.DateTime, monthStart), new SqlParam("@FEnd", KDDbType.DateTime, monthStart.AddMonths(1)));
                            if (count > 0)
                            {
                                orgInfos.Add(data["FBillNo"].ToString());
                            }
                        }
                        // One combined message names all clashing bills, for example "B1,B3", and
                        // cancels the whole action rather than only the clashing rows.
                        if (orgInfos.Count > 0)
                        {
                            this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("单据编号为{0}的预估营业额单已有对应组织有效预估营业额数据！", "016061000005158", SubSystemType.BASE), string.Join(",", orgInfos.ToList())));
                            e.Cancel = true;
                        }
                    }
                    break;              
            }
        }
    }
}
