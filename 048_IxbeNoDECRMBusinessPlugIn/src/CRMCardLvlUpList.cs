/*
 * Customizes the list for automatic card-level schemes. After binding it hides the allocation
 * buttons, and the query filter restricts rows by FUPDOWNTYPE according to the form the list was
 * opened for. The Start operation and both toolbar cases require exactly one selected row. Reject
 * is blocked when the scheme's number appears in the log table or the scheme is enabled. Start is
 * blocked when an enabled, audited scheme of the same up/down type already exists.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("会员卡自动升级列表插件")]
    public class CRMCardLvlUpList : AbstractListPlugIn
    {
        /// <summary>
        /// Hides the allocation, allocation query and handover buttons so they cannot be used on
        /// this list.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            //隐藏工具栏上面的按钮
            this.View.GetMainBarItem("tbAllocate").Visible = false;//分配
            this.View.GetMainBarItem("tbCancelAllocate").Visible = false;//取消分配
            this.View.GetMainBarItem("tbAutoAllocInfo").Visible = false;//自动分配信息
            this.View.GetMainBarItem("tbAllocateInquire").Visible = false;//分配状态查询
            this.View.GetMainBarItem("tbUnAllocate").Visible = false;//离职转交
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            //更改状态操作执行前判断
            if (e.Operation.FormOperation.Operation.Equals("Start", StringComparison.CurrentCultureIgnoreCase))//x-判断是否为启用操作
            {
                // With the null-conditional, a missing selection compares as false, so only more
                // than one row is refused here; an empty selection is not cancelled at this point.
                if (this.GetSelectedIds(this.View as IListView)?.Length > 1)
                {
                    this.View.ShowMessage(ResManager.LoadKDString("请选择唯一条目进行业务处理", "016108000001073", SubSystemType.CRM));
                    e.Cancel = true;
                }
            }
            // The base handler runs after the check, whether or not the operation was cancelled.
            base.BeforeDoOperation(e);
        }

        public override void PrepareFilterParameter(FilterArgs e)
        {
            //如果列表适用于不同的上级动作单独显示就额外添加如下的过滤条件，否则 可以将过滤条件添加到列表的过滤方案中
            var updownType = 1;
            // Opening the list as DE_CRM_CardLvlUp gives the filter " FUPDOWNTYPE = 0 "; any other
            // form id gets 1.
            if (StringUtils.EqualsIgnoreCase(this.View.OpenParameter.FormId, "DE_CRM_CardLvlUp"))
                updownType = 0;
            e.AppendQueryFilter(string.Format(" FUPDOWNTYPE = {0} ", updownType));

            base.PrepareFilterParameter(e);
        }
        /// <summary>
        /// 反审核会员等级操作状态判断：会员卡等级只有“启用”的单据才能执行“反审核”操作
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            //根据业务规则：会员卡等级只有“启用”的单据才能执行“反审核”操作
            string strResult = string.Empty;
            string number = string.Empty;
            string sql = string.Empty;
            // Lower-casing lets the button keys match the lower-case case labels.
            switch (e.BarItemKey.ToLower())
            {
                case "tbreject":
                    var rows = ListView.SelectedRowsInfo.ToList();
                    // Zero or several rows are refused, so the single-row indexing below is always
                    // valid.
                    if (rows.Count != 1)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请选择唯一条目进行业务处理", "016108000001073", SubSystemType.CRM));
                        e.Cancel = true;
                        return;
                    }
                    //x-检查会员等级升降级是否已启用
                    var fenable = Convert.ToInt32(ListView.SelectedRowsInfo[0].DataRow["FEnable"].ToString());//获取选中行的是否启用字段
                    number = ListView.SelectedRowsInfo[0].DataRow["FNumber"].ToString();//获取选中行的编号
                    sql = "select fid from t_Crm_CardLvlUpLog where fnumber = @FNumber ";
                    Logger.Info("CY_CRMCardLvlUpList_tbreject", sql.ToString());
                    // The number is passed as a SQL parameter, and any log row with the same
                    // number blocks the reject.
                    var enableResult = DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, number));
                    if (enableResult.Count > 0)
                    {
                        strResult = "该方案已启用，不允许反审核操作！";
                        this.View.ShowErrMessage(string.Format(strResult, number));
                        e.Cancel = true;
                        return;
                    }
                    // Checked after the log lookup: a scheme flagged FEnable = 1 must be disabled
                    // first.
                    if (fenable == 1)
                    {
                        strResult = "该方案已启用，请先停用此方案再进行反审核操作！";
                        this.View.ShowErrMessage(string.Format(strResult, number));
                        e.Cancel = true;
                        return;
                    }
                    // Passing both checks leaves e.Cancel false, so the base handler continues the
                    // reject.
                    break;
                case "tbstart":
                    //x-启用操作，执行“会员等级升降级自动化”插件。将配置方案写入对应的会员等级业务数据库中。
                    var rowlist = ListView.SelectedRowsInfo.ToList();
                    if (rowlist.Count != 1)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请选择唯一条目进行业务处理", "016108000001073", SubSystemType.CRM));
                        e.Cancel = true;
                        return;
                    }
                    //检查会员等级升降级是否已启用
                    var upDownType = Convert.ToInt32(ListView.SelectedRowsInfo[0].DataRow["FUpDownType"].ToString());//获取选中行的是否启用字段
                    try
                    {
                        // Looks for an enabled, audited ('C') scheme of the same type; the query
                        // does not exclude the selected scheme itself, so re-starting an already
                        // enabled scheme is also refused.
                        sql = string.Format("/*dialect*/select FNUMBER,FENABLE,FUPDOWNTYPE,FDOCUMENTSTATUS from t_Crm_CardLvlUp where FENABLE = 1 and FUPDOWNTYPE = {0} and FDOCUMENTSTATUS = 'C' ;", upDownType);
                        Logger.Info("CY_CRMCardLvlUpList", sql.ToString());
                        var enableNumberResult = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(base.Context, sql);
                        if (enableNumberResult.Count > 0)
                        {
                            // Only the first match's number is reported.
                            var enableNumberrow = enableNumberResult[0];
                            number = enableNumberrow["FNUMBER"].ToString();
                            // Type 0 uses the upgrade message; any other type uses the downgrade
                            // message.
                            if (upDownType == 0)
                            {
                                strResult = "已启用编号为'{0}'的升级方案:请先停用已启用方案";
                            }
                            else
                            {
                                strResult = "已启用编号为'{0}'的降级方案:请先停用已启用方案";
                            }
                            this.View.ShowErrMessage(string.Format(strResult, number));
                            e.Cancel = true;
                        }
                    }
                    catch (Exception exp)
                    {
                        // A query failure shows an error but leaves e.Cancel unchanged.
                        this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("审核操作失败，请联系管理员！", "016028000000590", SubSystemType.CRM), exp.Message));
                    }

                    break;
            }

            // Reached only when no case returned early, so cancelled rejects skip the base handler
            // while cancelled starts still reach it.
            base.BarItemClick(e);
        }
    }
}
