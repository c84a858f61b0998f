/*
 * List plug-in for food price schemes that changes document status around import and load, and
 * blocks the forbid button for schemes still in use. Before an import, each distinct scheme id
 * found in the first column of the imported data is set to status 'D'. Each later list load sets
 * status 'C' on every row in 'D' whose FFORBIDSTATUS is 'A'. On the TBFORBID button, selected
 * schemes that are referenced by a calendar of the same use organization are listed in an error
 * message, and the click is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.Core.SCM;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("食品价格方案列表插件")]
    public class FoodPriceSchemeList : AbstractListPlugIn
    {
        public override void BeforeImportData(BeforeImportDataArgs e)
        {
            base.BeforeImportData(e);
            this.SetUnAudit(e.DataSource);
        }

        public override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Runs on every list load, so rows left in 'D' by an earlier import are set back to
            // 'C' when their FFORBIDSTATUS is 'A'.
            this.SetAudit();
        }

        /// <summary>
        /// 界面列表工具栏按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    // {0} is the user locale LCID used by the three name joins, and {1} is the
                    // comma list of selected ids. Only calendars with FDOCUMENTSTATUS 'C' and
                    // FFORBIDSTATUS 'A' whose use org equals the scheme's are matched, and the
                    // left join lets the org name be null.
                    string sql = @"SELECT DISTINCT ORG.FNAME ORGNAME, SC.FNUMBER, SCL.FNAME,t.fid, T.FNUMBER SCHNUMBER, TL.FNAME SCHNAME FROM T_CRM_SchemeCalendarEntry SCE
INNER JOIN T_CRM_SchemeCalendar SC ON SCE.FID = SC.FID AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS = 'A'
INNER JOIN T_CRM_SchemeCalendar_L SCL ON SC.FID = SCL.FID AND SCL.FLOCALEID = {0}
INNER JOIN T_TALNOVEL_FOODPRICESCHEME T ON T.FID = SCE.FFOODPRICESCHEME AND T.FUSEORGID = SC.FUSEORGID
INNER JOIN T_TALNOVEL_FOODPRICESCHEME_L TL ON T.FID = TL.FID AND TL.FLOCALEID = {0}
LEFT JOIN T_ORG_ORGANIZATIONS_L ORG ON ORG.FORGID = T.FUSEORGID AND ORG.FLOCALEID = {0}
WHERE T.FID IN({1})";
                    var selectors = this.ListView.SelectedRowsInfo;
                    if (selectors.Count > 0)
                    {
                        string ids = string.Empty;
                        for (int i = 0; i < selectors.Count; i++)
                        {
                            long id;
                            // Keys that do not parse as long are skipped; e.g. selected keys 100
                            // and 200 give "100,200,", which is trimmed to "100,200" below.
                            if (long.TryParse(Convert.ToString(selectors[i].PrimaryKeyValue), out id))
                            {
                                ids = ids + id + ",";
                            }
                        }
                        // If no key parsed, the click goes ahead without the usage check.
                        if (string.IsNullOrEmpty(ids))
                        {
                            break;
                        }

                        sql = string.Format(sql,base.Context.UserLocale.LCID, ids.TrimEnd(','));
                        DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(base.Context, sql);
                        if (result != null && result.Count > 0)
                        {
                            string msg = string.Empty;

                            foreach (DynamicObject obj in result)
                            {
                                //当前使用组织【{0}】,使用的营销方案日历【{1}】【{2}】，使用了【{3}】【{4}】食品价格方案
                                msg += string.Format(ResManager.LoadKDString("当前使用组织【{0}】,使用的营销方案日历【{1}】【{2}】，使用了【{3}】【{4}】食品价格方案\n","016028000000555",SubSystemType.TALNOVEL), obj["ORGNAME"], obj["FNUMBER"], obj["FNAME"],obj["SCHNUMBER"], obj["SCHNAME"]);
                            }
                            msg += "以上方案无法失效，如果需要失效请先禁用对应的下游营销方案日历";
                            this.View.ShowErrMessage(msg);
                            // Cancelling the click stops the forbid action whenever any selected
                            // scheme is still referenced.
                            e.Cancel = true;

                        }
                    }

                    break;
            }

        }

        /// <summary>
        /// 设置未审核
        /// </summary>
        /// <param name="ds"></param>
        private void SetUnAudit(DataSet ds)
        {
            List<long> list = new List<long>();
            // Only the first column of the first table is read as the scheme id; a missing table
            // or an empty table leaves every status untouched.
            if (ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                long key = 0;
                foreach (DataRow r in dt.Rows)
                {
                    key = 0;
                    if (r[0] != null && long.TryParse(r[0].ToString(), out key))
                    {
                        // Duplicates are dropped so that each id appears once in the IN list.
                        if (!list.Contains(key))
                        {
                            list.Add(key);
                        }
                    }
                }
                if (list.Count > 0)
                {
                    string sql = string.Format(@"UPDATE T_TALNOVEL_FOODPRICESCHEME SET FDOCUMENTSTATUS = 'D' WHERE FID IN ({0})", string.Join(",", list));
                    DBUtils.Execute(this.Context, sql);
                }
            }
        }

        /// <summary>
        /// 设置已审核
        /// </summary>
        private void SetAudit()
        {
            string sql = "UPDATE T_TALNOVEL_FOODPRICESCHEME SET FDOCUMENTSTATUS = 'C' WHERE FFORBIDSTATUS = 'A' AND FDOCUMENTSTATUS = 'D'";
            DBUtils.Execute(this.Context, sql);
        }

    }
}
