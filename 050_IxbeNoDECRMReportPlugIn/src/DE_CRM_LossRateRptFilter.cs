/*
 * Checks the date span of the member loss rate filter form when its OK button is pressed.
 * ButtonClick takes ten characters from each date bound, and ckDate parses them and reports
 * whether the span exceeds 366 days. A span that does shows an error and cancels the click before
 * the base handling runs. GetDataByKey reads a column of a dynamic object as text and falls back
 * to an empty string.
 */
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using System;

namespace IxbeNo.DE.CRM.Report.PlugIn
{
    /// <summary>
    /// <para>Description: </para>
    /// <para>会员流失率分析过滤框</para>
    /// </summary>
    [Description("会员流失率分析过滤框")]
    public class DE_CRM_LossRateRptFilter : AbstractCommonFilterPlugIn
    {
        #region Method

        /// <summary>
        /// <para>Summary </para>
        /// <para>树节点单击</para>
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            // Only base handling runs; unlike the other filter forms, no organization field is
            // filled here.
            base.TreeNodeClick(e);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            string sBD = string.Empty;
            string eBD = string.Empty;
            // ToUpper makes the comparison case-insensitive, so "FBtnOK" matches "FBTNOK".
            string key = e.Key.ToUpper();
            if (key == "FBTNOK")
            {
                // Both bounds are cut to a ten-character piece starting at index 5; a shorter
                // result leaves the bound empty and the span check is skipped.
                string sRaw = this.GetOrgFilter(false, "FBeginDate", "");
                string eRaw = this.GetOrgFilter(true, "FEndDate", "");
                sBD = sRaw != null && sRaw.Length >= 15 ? sRaw.Substring(5, 10) : string.Empty;
                eBD = eRaw != null && eRaw.Length >= 15 ? eRaw.Substring(5, 10) : string.Empty;
                // ckDate throws if either piece can't be parsed as a date, and that exception
                // leaves ButtonClick before base.ButtonClick runs.
                if (sBD.Length > 0 && eBD.Length > 0 && ckDate(sBD, eBD))
                {
                    this.View.ShowErrMessage("开始时间与结束时间，时间间隔不能超过一年！");
                    // Cancel plus return keeps base.ButtonClick from running, so the OK action
                    // does not go on.
                    e.Cancel = true;
                    return;
                }
            }
            base.ButtonClick(e);
        }

        /// <summary>
        /// Returns dy[key] as text. A null object, a null or blank value, or any exception from the
        /// indexer, such as an unknown key, gives an empty string.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string s = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    s = dy[key].ToString();
                }
            }
            catch
            {
                s = string.Empty;
            }
            return s;
        }

        public bool ckDate(string sdate, string edate)
        {
            bool result = false;
            // Convert.ToDateTime parses with the current culture and throws on text it can't read.
            DateTime startTime = Convert.ToDateTime(sdate);
            DateTime endTime = Convert.ToDateTime(edate);
            double dbCom = (endTime - startTime).TotalDays;
            // The limit is strict: a span of exactly 366 days passes, while 367 days returns true
            // and triggers the error.
            if (dbCom > 366)
            {
                result = true;
            }
            return result;
        }

        #endregion
    }
}
