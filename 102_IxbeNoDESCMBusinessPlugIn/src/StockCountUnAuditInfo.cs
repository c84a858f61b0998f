/*
 * Toolbar handler for a stock-count scheme form. On tbUnAuditInfo it lists transfer bills that
 * involve the form's stock org, are dated on or before a cutoff and are not in document status
 * 'C'. The cutoff is the server's current time, or the form's FBackUpDATE when FBackUpType is
 * "CloseDate". Three queries over the transfer-in and transfer-out tables produce one message line
 * per row, and all lines appear together in a single error dialog; nothing is shown when no rows
 * match. The base handler runs afterwards for every key.
 */
using System;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 盘点方案插件
    /// 类说明：
    ///     （餐厅项目）展示盘点涉及的分部个式（调出、调入、回写调拔）未审核单据信息
    /// </summary>
    [Description("盘点方案插件-展示分布式单据未审核信息")]
    public class StockCountUnAuditInfo : AbstractListPlugIn
    {
        /// <summary>
        /// 菜单按钮响应
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string barItemKey = e.BarItemKey;
            switch (barItemKey)
            {
                case "tbUnAuditInfo":
                    //餐厅单位
                    var stockOrgId = Convert.ToInt64((this.View.Model.GetValue("FSTOCKORGID") as DynamicObject)["Id"]);
                    // The cutoff defaults to the server time and is replaced only for the
                    // CloseDate backup type.
                    DateTime date = TimeServiceHelper.GetSystemDateTime(Context);
                    var backUpType = this.View.Model.GetValue("FBackUpType").ToString();
                    //获取平台日期
                    if (backUpType == "CloseDate")  //封存库存按截至日期
                    {
                        //获取主页面的日期
                        date = Convert.ToDateTime(this.View.Model.GetValue("FBackUpDATE"));
                    }
                    StringBuilder sb = new StringBuilder();
                    //暂存单据
                    string sqlALlOut = $@"SELECT FSTOCKORGID,TOOL.FNAME,FBILLNO FROM T_STK_STKTRANSFERIN TSSI 
                    INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON TSSI.FSTOCKORGID = TOOL.FORGID AND TOOL.FLOCALEID = '{Context.UserLocale.LCID.ToString()}' 
                    WHERE FSTOCKOUTORGID = {stockOrgId}  AND FDate <= '{date}' AND FDOCUMENTSTATUS <> 'C' ORDER BY FSTOCKOUTORGID,FBILLNO;";
                    // Transfer-in bills in which this org is the receiving org, named after the
                    // org joined on FSTOCKORGID.
                    string sqlAllIn = $@"SELECT FSTOCKOUTORGID,TOOL.FNAME,FBILLNO FROM T_STK_STKTRANSFERIN TSSI 
                    INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON TSSI.FSTOCKORGID = TOOL.FORGID AND TOOL.FLOCALEID = '{Context.UserLocale.LCID.ToString()}' 
                    WHERE FSTOCKORGID = {stockOrgId}  AND FDate <= '{date}' AND FDOCUMENTSTATUS <> 'C' ORDER BY FSTOCKOUTORGID,FBILLNO;";
                    // Transfer-out bills issued by this org, named after the receiving org in
                    // FSTOCKINORGID.
                    string sqlAllOut = $@"SELECT FSTOCKINORGID,TOOL.FNAME,FBILLNO FROM T_STK_STKTRANSFEROUT TSSO
                    INNER JOIN T_ORG_ORGANIZATIONS_L TOOL ON TSSO.FSTOCKINORGID = TOOL.FORGID AND TOOL.FLOCALEID = '{Context.UserLocale.LCID.ToString()}'
                    WHERE FSTOCKORGID = {stockOrgId} AND FDate <= '{date}' AND FDOCUMENTSTATUS <> 'C' ORDER BY FSTOCKINORGID,FBILLNO;";
                    // allOut holds the sqlAllIn rows and is reported as transfer-in bills; allIn
                    // holds the sqlAllOut rows and is reported as transfer-out bills; all holds
                    // the sqlALlOut rows and is reported as transfer-in bills.
                    DynamicObjectCollection allOut = DBUtils.ExecuteDynamicObject(Context, sqlAllIn);
                    DynamicObjectCollection allIn = DBUtils.ExecuteDynamicObject(Context, sqlAllOut);
                    DynamicObjectCollection all = DBUtils.ExecuteDynamicObject(Context, sqlALlOut);
                    foreach (DynamicObject item in allOut)
                    {
                        sb.AppendLine(string.Format(@"组织【{0}】的分布式调入单{1}未审核", item["FName"].ToString(), item["FBILLNO"].ToString()));
                    }
                    foreach (DynamicObject item in allIn)
                    {
                        sb.AppendLine(string.Format(@"组织【{0}】的分布式调出单{1}未审核", item["FName"].ToString(), item["FBILLNO"].ToString()));
                    }
                    foreach (DynamicObject item in all)
                    {
                        sb.AppendLine(string.Format(@"组织【{0}】的分布式调入单{1}未审核", item["FName"].ToString(), item["FBILLNO"].ToString()));
                    }
                    // The dialog appears only when at least one unaudited bill was found.
                    // AppendLine ends each entry with a newline, so each bill is on its own line.
                    if (sb.Length > 0)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString(sb.ToString(), "016061000005016", Kingdee.BOS.Resource.SubSystemType.K3CLOUD, new Object[0]), "");
                    }
                    break;
                default:
                    break;
            }
            // The base handler runs after the switch for every key, including tbUnAuditInfo.
            base.BarItemClick(e);
        }
    }
}
