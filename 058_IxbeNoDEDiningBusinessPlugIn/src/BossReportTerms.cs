/*
 * Shows the boss-report upload terms text read from T_DE_TERMREADSTATUS and keeps the agree button
 * disabled until the FCheckAgree box is ticked. AfterBindData loads the text. DataChanged switches
 * the button with the checkbox. ButtonClick runs CheckAgree again and then marks the term row as
 * read, with the current user and the database time. After a successful update it asks whether to
 * open the DE_ScheduleBossReportUpload list in a new main tab, and the form then closes whichever
 * answer is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("老板报表数据上传条款和条件阅读插件")]
    public class BossReportTerms : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 数据加载完毕
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The button starts disabled; only DataChanged on FCheckAgree turns it on, so
            // agreement cannot be submitted before the box is ticked.
            View.GetControl("FBtnAgree").SetEnabled("FBtnAgree", false);
            // The content box is read-only for the user; its text is filled by code below.
            View.GetControl("FTxtTermContent").SetEnabled("FTxtTermContent", false);
            // Only one row is read for the term name 'BossReportUpLoadTerms'; the update in
            // ButtonClick matches rows by the same name.
            string strSql = "select top 1 * from  T_DE_TERMREADSTATUS where FtermName='BossReportUpLoadTerms'";
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, strSql);
            // When no term row exists, the warning is shown and the content stays empty; a later
            // agree click would update zero rows and show no prompt.
            if (objs == null || objs.Count <= 0)
            {
                this.View.ShowWarnningMessage(ResManager.LoadKDString("获取阅读协议信息失败！", "003043000020031", SubSystemType.SCMMULTI));
                return;
            }
            View.GetControl("FTxtTermContent").SetValue(objs[0]["FTermContent"].ToString());
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (StringUtils.EqualsIgnoreCase(e.Key, "FBtnAgree"))
            {
                List<SqlParam> sqlParamters = new List<SqlParam>();
                // The user name goes in as a SQL parameter, not as text joined into the statement.
                sqlParamters.Add(new SqlParam("@OperName", KDDbType.String, this.Context.UserName));

                // The checkbox is checked again here, so the update needs the tick at the moment
                // of the click, not only when the button was enabled.
                if (!CheckAgree())
                    return;
                // Getdate() takes the database server's clock. The WHERE clause updates every row
                // with this term name, not just the single row read in AfterBindData.
                string updateSql = "update T_DE_TERMREADSTATUS set OperName = @OperName ,FReadStatus='1' ,OperTime = Getdate() where FtermName='BossReportUpLoadTerms'";
                int rowCount = DBUtils.Execute(this.Context, updateSql, sqlParamters);
                // With zero rows updated nothing is shown and the form stays open.
                if (rowCount > 0)
                {
                    this.View.ShowMessage(ResManager.LoadKDString("已同意条款和条件，立即打开老板报表上传服务任务列表？", "003192000020022", SubSystemType.BOS), MessageBoxOptions.YesNo, result =>
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            // The list is opened only when GetView returns null for the parent
                            // form's page id; otherwise the form just closes.
                            if (this.View.GetView(this.View.ParentFormView.PageId) == null)
                            {
                                ListShowParameter para = new ListShowParameter();
                                para.FormId = "DE_ScheduleBossReportUpload";
                                para.OpenStyle.ShowType = ShowType.MainNewTabPage;
                                this.View.ShowForm(para);
                            }
                        }
                        // Close runs for both Yes and No, after the optional ShowForm.
                        this.View.Close();

                    });
                }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            if (StringUtils.EqualsIgnoreCase(e.Field.FieldName, "FCheckAgree"))
            {
                var checkAgree = this.View.Model.GetValue("FCheckAgree");
                this.View.GetControl("FBtnAgree").SetEnabled("FBtnAgree", Convert.ToBoolean(checkAgree));
            }
        }

        /// <summary>
        /// 检查是否点击我已阅读条款和条件
        /// </summary>
        protected bool CheckAgree()
        {
            // Convert.ToBoolean(null) returns false, so an unset checkbox counts as not agreed.
            if (!Convert.ToBoolean(this.View.Model.GetValue("FCheckAgree")))
            {
                View.ShowMessage(ResManager.LoadKDString("请先阅读上述所有条款和条件！", "003192000020026", SubSystemType.BOS), MessageBoxType.Notice);
                return false;
            }
            return true;
        }
    }
}
