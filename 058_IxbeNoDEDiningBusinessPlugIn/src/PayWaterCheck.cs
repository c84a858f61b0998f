/*
 * Runs a reconciliation workbench that loads unmatched transaction lines from four payment-channel
 * source tables, and POS bill lines, into two entry grids, then pairs them. AfterBindData uses the
 * "CASEKey" open parameter to limit the pay-method combo to two channel marks. OnLoad sets default
 * filters and caches the auto-query settings. QueryCheckData refills both grids from the database.
 * AutoCheckDoing matches the rows currently on screen, saves the pairs as account records and
 * flags the matched source lines in one transaction, then re-queries so those lines drop out. The
 * difference-bill items pass the rows left in both grids to a service that creates adjustment
 * bills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 支付流水对账单
    /// </summary>
    [Description("支付流水对账动态表单插件")]
    public class PayWaterCheck : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Rows of the auto-query settings table, replaced wholesale by QueryAutoQuerytjsz on load
        /// and whenever the query-settings dialog closes.
        /// </summary>
        DynamicObjectCollection ZdtjDycol;

        /// <summary>
        /// Transaction rows from the last QueryCheckData run that got past the configuration
        /// checks; each row becomes one FJylsEntity line, in the same order.
        /// </summary>
        DynamicObjectCollection ysDycol;

        /// <summary>
        /// POS bill rows returned by the service helper for the last query; each row becomes one
        /// FYscwjzdEntity line, in the same order.
        /// </summary>
        private DynamicObjectCollection dttemp;

        /// <summary>
        /// 界面加载时
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The opener of the form supplies CASEKey to choose the workbench variant. With an
            // empty key, the designed title and combo items stay as they are.
            string caseKey = Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));
            if (string.IsNullOrEmpty(caseKey)) return;
            // This variant offers only pay-method values 1 and 2 and preselects 1. These are the
            // same djlxbz marks that QueryCheckData filters on.
            if (caseKey == "JYDZ")
            {
                this.View.SetFormTitle(new LocaleValue("交易对账工作台"));
                this.View.SetInnerTitle(new LocaleValue("交易对账工作台"));

                ComboFieldEditor comboField = this.View.GetControl<ComboFieldEditor>("FPayMethod");

                List<EnumItem> lstitems = new List<EnumItem>();
                lstitems.Add(new EnumItem()
                {
                    EnumId = "1",
                    Value = "1",
                    Caption = new LocaleValue("微信")
                });
                lstitems.Add(new EnumItem()
                {
                    EnumId = "2",
                    Value = "2",
                    Caption = new LocaleValue("支付宝")
                });
                // SetComboItems replaces the designed items, so only the values added above can be
                // picked and sent on to the query.
                comboField.SetComboItems(lstitems);
                this.View.Model.SetValue("FPayMethod", "1");
                // Refreshes the control so the client shows the new item list and the preselected
                // value together.
                this.View.UpdateView("FPayMethod");
            }
            else if (caseKey == "WMDZ")
            {
                // The takeaway variant offers values 3 and 4 and preselects 3. Any other non-empty
                // key leaves the combo unchanged.
                this.View.SetFormTitle(new LocaleValue("外卖对账工作台"));
                this.View.SetInnerTitle(new LocaleValue("外卖对账工作台"));

                ComboFieldEditor comboField = this.View.GetControl<ComboFieldEditor>("FPayMethod");

                List<EnumItem> lstitems = new List<EnumItem>();
                lstitems.Add(new EnumItem()
                {
                    EnumId = "3",
                    Value = "3",
                    Caption = new LocaleValue("美团")
                });
                lstitems.Add(new EnumItem()
                {
                    EnumId = "4",
                    Value = "4",
                    Caption = new LocaleValue("饿了么")
                });
                comboField.SetComboItems(lstitems);
                this.View.Model.SetValue("FPayMethod", "3");
                this.View.UpdateView("FPayMethod");
            }

        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // One try covers every toolbar action, including the service calls, so a failure
            // appears as an error box. When an exception is thrown, base.BarItemClick is not
            // reached.
            try
            {
                // Keys are compared in upper case, so the casing used in the metadata does not
                // matter.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    // Opens the auto-check settings modally. Its callback does nothing, but
                    // AutoCheckDoing re-reads the settings table on every run, so edits still take
                    // effect on the next match.
                    case "TBAUTODZSET"://自动对账设置
                        DynamicFormShowParameter openset = new DynamicFormShowParameter();
                        openset.ParentPageId = this.View.PageId;
                        openset.OpenStyle.ShowType = ShowType.Modal;
                        // A fresh sequential GUID gives each opening its own page instance, so
                        // repeated clicks do not reuse a page.
                        openset.PageId = SequentialGuid.NewGuid().ToString();
                        openset.FormId = "JALMEREN_TALNOVEL_ZDDZSZ";
                        this.View.ShowForm(openset, new Action<FormResult>(AfterShowLock));
                        break;
                    // Opens the query settings modally. AfterQuerySetShowLock reloads the cached
                    // settings once the dialog closes.
                    case "TBAUTOQUERYSET":
                        DynamicFormShowParameter openquery = new DynamicFormShowParameter();
                        openquery.ParentPageId = this.View.PageId;
                        openquery.OpenStyle.ShowType = ShowType.Modal;
                        openquery.PageId = SequentialGuid.NewGuid().ToString();
                        openquery.FormId = "JALMEREN_TALNOVEL_ZDCZTJSZ";
                        this.View.ShowForm(openquery, new Action<FormResult>(AfterQuerySetShowLock));
                        break;
                    // Matching works on the grid rows as they are now loaded, not on a fresh
                    // database read, so the user should query first.
                    case "TBAUTODZ":
                        AutoCheckDoing();
                        break;
                    case "TBREFRESH":
                        QueryCheckData();
                        break;
                    // This item and the next open their list forms in a new main tab with
                    // organisation isolation on. They pass no callback, so the grids here are not
                    // refreshed afterwards.
                    case "TBDZRECORD":
                        ListShowParameter listds = new ListShowParameter();
                        listds.FormId = "JALMEREN_AccountRecord";
                        listds.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        listds.PageId = SequentialGuid.NewGuid().ToString();
                        listds.IsIsolationOrg = true;
                        this.View.ShowForm(listds);
                        break;
                    case "TBVIEWDIFFERBILL":
                        ListShowParameter listParam = new ListShowParameter();
                        listParam.FormId = "JALMEREN_TALNOVEL_POSCYTZD";
                        listParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        listParam.PageId = SequentialGuid.NewGuid().ToString();
                        listParam.IsIsolationOrg = true;
                        this.View.ShowForm(listParam);
                        break;
                    // The download form depends on CASEKey. "JYDZ" opens the pay-water download,
                    // and any other non-empty key opens the takeaway download. An empty key
                    // returns early, which also skips base.BarItemClick.
                    case "TBDOWNLOADDATA"://下载数据
                        string caseKey1 = Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));
                        if (string.IsNullOrEmpty(caseKey1)) return;
                        if (caseKey1 == "JYDZ")
                        {
                            DynamicFormShowParameter openpawater = new DynamicFormShowParameter();
                            openpawater.ParentPageId = this.View.PageId;
                            openpawater.OpenStyle.ShowType = ShowType.Modal;
                            openpawater.PageId = SequentialGuid.NewGuid().ToString();
                            openpawater.FormId = "JALMEREN_TALNOVEL_PAYWATER";
                            this.View.ShowForm(openpawater, new Action<FormResult>(AfterXzShowLock));
                        }
                        else
                        {
                            DynamicFormShowParameter openpawater = new DynamicFormShowParameter();
                            openpawater.ParentPageId = this.View.PageId;
                            openpawater.OpenStyle.ShowType = ShowType.Modal;
                            openpawater.PageId = SequentialGuid.NewGuid().ToString();
                            openpawater.FormId = "JALMEREN_TakeAwayBillDownload";
                            this.View.ShowForm(openpawater, new Action<FormResult>(AfterShowLock));
                        }
                        break;
                    // Both keys run the same confirmation flow. All the work happens in the
                    // callback, and only after the user answers Yes.
                    case "TBCREATEDIFFERBILL":
                    case "TBCREATEDIFFER":
                        this.View.ShowMessage("是否确认已完成对账，剩余未对账数据生成POS账单差异调整单?", MessageBoxOptions.YesNo, (msgResult) =>
                        {
                            if (msgResult == MessageBoxResult.Yes)
                            {
                                EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FJylsEntity");
                                DynamicObjectCollection transacDycol = this.View.Model.GetEntityDataObject(entryEntity);//交易流水
                                EntryEntity entryEntity1 = this.View.BusinessInfo.GetEntryEntity("FYscwjzdEntity");
                                DynamicObjectCollection posdycol = this.View.Model.GetEntityDataObject(entryEntity1);//POS账单
                                // The service is skipped only when both grids are empty. If only
                                // one grid is empty, it is still passed on together with the
                                // other.
                                if (transacDycol == null || transacDycol.Count == 0)
                                {
                                    if (posdycol == null || posdycol.Count == 0)
                                    {
                                        return;
                                    }
                                }
                                // The service builds the adjustment bills from the rows left in
                                // both grids and returns the bills it created. Null or empty means
                                // nothing is reported.
                                DynamicObject[] posSubmitRes = PayWaterCheckServiceHelper.addPoCytzBill(this.Context, posdycol, transacDycol);
                                if (posSubmitRes != null && posSubmitRes.Count() > 0)
                                {
                                    // Numbers are joined with a trailing comma, which is trimmed
                                    // for display. For example, bills A and B give "A,B," and the
                                    // message shows "A,B".
                                    string billNo = string.Empty;
                                    foreach (DynamicObject obj in posSubmitRes)
                                    {
                                        billNo += obj["FBillNo"].ToString() + ",";
                                    }
                                    this.View.ShowMessage(string.Format("单据编号为{0}的POS对账差异调整单生成成功！", billNo.TrimEnd(',')), MessageBoxType.Notice);
                                }
                                // Re-queries even when no bill came back, so both grids reflect
                                // whatever the service changed.
                                QueryCheckData();
                            }
                        }, "", MessageBoxType.Notice);
                        break;
                    default:
                        break;
                }
                // Runs after the switch for every key, unknown ones included. The only exceptions
                // are the early return on an empty CASEKey and a thrown exception.
                base.BarItemClick(e);
            }
            catch (Exception ex)
            {
                // The null-coalescing keeps the message argument non-null.
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }

        /// <summary>
        /// 初始化工作
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // Defaults the organisation filter to the organisation the user is logged in
                // under.
                this.View.Model.SetValue("FOrgid", this.Context.CurrentOrganizationInfo.ID);
                // Both dates default to yesterday at midnight. Because QueryCheckData adds one day
                // to the upper bound, the default query covers exactly yesterday.
                this.View.Model.SetValue("FDateFrom", Convert.ToDateTime(DateTime.Today.AddDays(-1).ToShortDateString()));
                this.View.Model.SetValue("FDateTo", Convert.ToDateTime(DateTime.Today.AddDays(-1).ToShortDateString()));
                // Caches the auto-query settings once when the form loads. After that, they are
                // refreshed only by the query-settings dialog callback.
                QueryAutoQuerytjsz();

            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }

        /// <summary>
        /// Callback for the pay-water download dialog. It does nothing, so downloaded data appears
        /// only after the next query or refresh.
        /// </summary>
        protected void AfterXzShowLock(FormResult result)
        {

        }
        /// <summary>
        /// Shared callback for the auto-check settings dialog and the takeaway download dialog. It
        /// takes no action.
        /// </summary>
        protected void AfterShowLock(FormResult result)
        {

        }
        /// <summary>
        /// Reloads the cached query settings so they match what the user just saved in the dialog.
        /// </summary>
        protected void AfterQuerySetShowLock(FormResult result)
        {
            QueryAutoQuerytjsz();
        }
        /// <summary>
        /// Only the query button is handled here. Any failure in QueryCheckData becomes an error
        /// box instead of escaping the event.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNQUERY":
                        QueryCheckData(); break;
                    default: break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }
        /// <summary>
        /// 查询自动查询条件设置
        /// </summary>
        private void QueryAutoQuerytjsz()
        {
            // Reads every row with a non-null fid. The result replaces ZdtjDycol entirely rather
            // than being merged into it.
            StringBuilder zdsbSql = new StringBuilder();
            zdsbSql.Append("select * from  T_TALNOVEL_JALMEREN_AUTOQUERYSET where fid IS NOT null;");
            ZdtjDycol = DBUtils.ExecuteDynamicObject(Context, zdsbSql.ToString());
        }

        /// <summary>
        /// 查询需要对账的单据
        /// </summary>
        /// <returns></returns>
        public void QueryCheckData()
        {
            // The checks run in order: dates present, date order, organisations, pay method. Each
            // failure shows a message and returns before either grid is touched, so the previous
            // contents stay.
            if (this.View.Model.GetValue("FDateFrom") == null || this.View.Model.GetValue("FDateTo") == null)
            {
                this.View.ShowErrMessage("起始、结束日期不能为空", "", MessageBoxType.Error);
                return;
            }
            // These casts rely on the null checks above.
            DateTime dtfrom = (DateTime)this.View.Model.GetValue("FDateFrom");
            DateTime dtto = (DateTime)this.View.Model.GetValue("FDateTo");
            // Equal dates are allowed and select a single day.
            if (dtfrom > dtto)
            {
                this.View.ShowErrMessage("起始时间不能大于结束日期", "", MessageBoxType.Error);
                return;
            }
            //营业组织
            DynamicObjectCollection orgCol = this.View.Model.DataObject["FOrgId"] as DynamicObjectCollection;
            // The organisation field is read straight from the data object as a collection of
            // selected rows. Each row supplies its id through FOrgid_Id.
            if (orgCol == null || orgCol.Count == 0)
            {
                this.View.ShowErrMessage("营业组织不能为空", "", MessageBoxType.Error);
                return;
            }
            // Produces a list such as "101,102,". The trailing comma is trimmed before the list is
            // placed inside the SQL IN clause.
            string orgIds = "";
            foreach (DynamicObject item in orgCol)
            {
                orgIds += item["FOrgid_Id"].ToString() + ",";
            }
            //交易方式
            string strmethod = this.View.Model.GetValue("FPayMethod") == null ? "" : this.View.Model.GetValue("FPayMethod").ToString();
            // The pay-method value is the chosen combo value, for example "1". It is later passed
            // as the @PayMethod parameter.
            if (string.IsNullOrEmpty(strmethod))
            {
                this.View.ShowErrMessage("交易方式不能为空", "", MessageBoxType.Error);
                return;
            }
            // Loads the column mapping from configuration rows with status 'C' and forbid status
            // 'A'. Each row names, for one original bill type, the entry column that holds one
            // reconciliation field. ISNULL turns missing names into empty strings.
            string strsql = @"SELECT ISNULL(a.FORIGINALBILLTYPE,'') FORIGINALBILLTYPE,b.FBALANCEACCOUNTFILED,ISNULL(b.FOriginalBillFiled,'') ffieldid  FROM T_TALNOVEL_CreatePayAccount a
            LEFT JOIN T_TALNOVEL_CreatePayAccountentry b ON  a.fid=b.fid WHERE a.fdocumentstatus='C' AND a.fforbidstatus='A' ORDER BY a.FORIGINALBILLTYPE;";
            DynamicObjectCollection dyfield = DBUtils.ExecuteDynamicObject(this.Context, strsql);
            // An empty result skips everything below, including the POS query. The else branch
            // shows an error instead.
            if (dyfield.Count() > 0)
            {
                // Holds three column names for each of four channels. Field codes "1", "3" and "4"
                // fill the columns the SQL aliases as zfsj, zfje and zflsh, in that order.
                string strWechatZfsj = string.Empty;
                string strWechatZffs = string.Empty;
                string strWechatZflsh = string.Empty;
                string strAlipayZfsj = string.Empty;
                string strAlipayZffs = string.Empty;
                string strAlipayZflsh = string.Empty;
                string strMtZfsj = string.Empty;
                string strMtZffs = string.Empty;
                string strMtZflsh = string.Empty;
                string strEleZfsj = string.Empty;
                string strEleZffs = string.Empty;
                string strEleZflsh = string.Empty;
                // Rows arrive sorted by original bill type. If two rows have the same type and
                // field code, the later one overwrites the earlier. Types and field codes not
                // listed below are ignored.
                foreach (DynamicObject item in dyfield)
                {
                    // Original bill types 1, 5, 20 and 25 feed the column names for the union
                    // branches tagged with marks 1, 2, 3 and 4.
                    switch (item["FORIGINALBILLTYPE"].ToString())
                    {
                        case "1"://微信
                            switch (item["FBALANCEACCOUNTFILED"].ToString())
                            {
                                case "1":
                                    strWechatZfsj = item["FFIELDID"].ToString();
                                    break;
                                case "3":
                                    strWechatZffs = item["FFIELDID"].ToString();
                                    break;
                                case "4":
                                    strWechatZflsh = item["FFIELDID"].ToString();
                                    break;
                            }
                            break;
                        case "5"://支付宝
                            switch (item["FBALANCEACCOUNTFILED"].ToString())
                            {
                                case "1":
                                    strAlipayZfsj = item["FFIELDID"].ToString();
                                    break;
                                case "3":
                                    strAlipayZffs = item["FFIELDID"].ToString();
                                    break;
                                case "4":
                                    strAlipayZflsh = item["FFIELDID"].ToString();
                                    break;
                            }
                            break;
                        case "20"://美团
                            switch (item["FBALANCEACCOUNTFILED"].ToString())
                            {
                                case "1":
                                    strMtZfsj = item["FFIELDID"].ToString();
                                    break;
                                case "3":
                                    strMtZffs = item["FFIELDID"].ToString();
                                    break;
                                case "4":
                                    strMtZflsh = item["FFIELDID"].ToString();
                                    break;
                            }
                            break;
                        case "25"://饿了么
                            switch (item["FBALANCEACCOUNTFILED"].ToString())
                            {
                                case "1":
                                    strEleZfsj = item["FFIELDID"].ToString();
                                    break;
                                case "3":
                                    strEleZffs = item["FFIELDID"].ToString();
                                    break;
                                case "4":
                                    strEleZflsh = item["FFIELDID"].ToString();
                                    break;
                            }
                            break;

                    }
                }
                string strsqlTips = "";
                // Concatenating the three names means a channel passes when at least one of its
                // columns is configured. All four channels must pass, whichever pay method was
                // chosen.
                strsqlTips = string.Format("{0}{1}{2}", strWechatZfsj, strWechatZffs, strWechatZflsh);
                if (string.IsNullOrEmpty(strsqlTips))
                {
                    this.View.ShowErrMessage("对账字段配置未配置微信或未审核，无法生成数据！", "", MessageBoxType.Error);
                    return;
                }
                strsqlTips = "";
                strsqlTips = string.Format("{0}{1}{2}", strAlipayZfsj, strAlipayZffs, strAlipayZflsh);
                if (string.IsNullOrEmpty(strsqlTips))
                {
                    this.View.ShowErrMessage("对账字段配置未配置支付宝或未审核，无法生成数据！", "", MessageBoxType.Error);
                    return;
                }
                strsqlTips = "";
                strsqlTips = string.Format("{0}{1}{2}", strMtZfsj, strMtZffs, strMtZflsh);
                if (string.IsNullOrEmpty(strsqlTips))
                {
                    this.View.ShowErrMessage("对账字段配置未配置美团或未审核，无法生成数据！", "", MessageBoxType.Error);
                    return;
                }
                strsqlTips = "";
                strsqlTips = string.Format("{0}{1}{2}", strEleZfsj, strEleZffs, strEleZflsh);
                if (string.IsNullOrEmpty(strsqlTips))
                {
                    this.View.ShowErrMessage("对账字段配置未配置饿了么或未审核，无法生成数据！", "", MessageBoxType.Error);
                    return;
                }

                // Combines the four source tables, each tagged with its mark djlxbz. It keeps
                // confirmed ('C') headers and entry lines whose FCHECKFOR is not '1', the flag
                // that AutoCheckDoing sets. Placeholders {0}-{2}, {6}-{8}, {9}-{11} and {12}-{14}
                // are the channel columns, {3} and {4} are the date bounds, and {5} is the
                // organisation list. The two takeaway branches put FSettleType into the
                // FPaymentMethod column.
                string strsqlJyls = string.Format(@"SELECT p.djlxbz,p.FBILLTYPEID,p.FBILLNO,p.FORGID,p.FDATE,p.FEntryID,p.FPaymentMethod,p.zfsj,p.zfje,p.zflsh  FROM (
                           SELECT  '1' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FPaymentMethod,b.{0} zfsj,b.{1} zfje ,b.{2} zflsh  FROM T_TALNOVEL_WeChatOriginalList a 
                                                     INNER JOIN T_TALNOVEL_WeChatOriginalListEntity b ON a.FID=b.FID 
                                                      where a.FBILLSTATUS='C' AND b.FCHECKFOR <> '1' 
                           UNION ALL                                                       
                           SELECT  '2' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FPaymentMethod,b.{6} zfsj,b.{7} zfje ,b.{8} zflsh  FROM T_TALNOVEL_AlipayOriginalList a 
                                                     INNER JOIN T_TALNOVEL_AlipayOriginalListEntity b ON a.FID=b.FID 
                                                      where a.FBILLSTATUS='C' AND b.FCHECKFOR <> '1' 
                          UNION ALL
                          SELECT '3' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FSettleType,b.{9} zfsj,b.{10} zfje ,b.{11} zflsh  FROM T_TALNOVEL_MTTakeAway a
                                                     INNER JOIN T_TALNOVEL_MTTakeAwayEntry b  ON a.FID=b.FID
                                                     where a.FDOCUMENTSTATUS='C' AND b.FCHECKFOR <> '1' 
                          UNION ALL
                          SELECT '4' djlxbz,a.FBILLTYPEID,a.FBILLNO,a.FORGID,a.FDATE,b.FEntryID,a.FSettleType,b.{12} zfsj,b.{13} zfje ,b.{14} zflsh  FROM T_TALNOVEL_ELMTakeAway a
                                                     INNER JOIN T_TALNOVEL_ELMTakeAwayEntry b  ON a.FID=b.FID
                                                     where a.FDOCUMENTSTATUS='C' AND b.FCHECKFOR <> '1'
                            )p                                                 
                                                      WHERE p.zfsj >= '{3}' 
AND NOT EXISTS (SELECT 1 FROM T_TALNOVEL_POSCYTZDJSFS ajs where ajs.FSOURCEBILLNO = p.FBILLNO AND ajs.FSETTLEMENTENCODING = p.FPaymentMethod)
and p.djlxbz in (@PayMethod)
and p.zfsj < '{4}' and p.FORGID in ({5}) ORDER BY p.FORGID,p.FPaymentMethod,p.zfsj ASC,p.zfje,p.zflsh;", strWechatZfsj, strWechatZffs, strWechatZflsh, dtfrom.ToString("yyyy-MM-dd"), dtto.AddDays(1).ToString("yyyy-MM-dd"), orgIds.TrimEnd(','), strAlipayZfsj, strAlipayZffs, strAlipayZflsh, strMtZfsj, strMtZffs, strMtZflsh, strEleZfsj, strEleZffs, strEleZflsh);

                //执行sql获取结果集
                ysDycol = DBUtils.ExecuteDynamicObject(this.Context, strsqlJyls, null, null, System.Data.CommandType.Text, new SqlParam("@PayMethod", KDDbType.String, strmethod));
                // The time range is half-open: from day D to day D+2 gives zfsj >= D and < D+3.
                // NOT EXISTS drops lines already settled on an adjustment bill with the same bill
                // number and settlement code. The ordering decides which transaction claims a POS
                // row first during matching.
                if (ysDycol.Count() > 0)
                {
                    //清空该对账单的分录数据
                    this.View.Model.DeleteEntryData("FJylsEntity");
                    //向该对账单的表体新建分录
                    this.View.Model.BatchCreateNewEntryRow("FJylsEntity", ysDycol.Count());
                    // pos is both the zero-based row index and, plus one, the displayed sequence.
                    // All rows are created in one batch and then filled by index.
                    int pos = 0;
                    foreach (DynamicObject item in ysDycol)
                    {
                        this.View.Model.SetValue("Fseq", pos + 1, pos);
                        // Stored as an integer id into a base-data field. AutoCheckDoing later
                        // reads the id back through Fjyorgid_id.
                        this.View.Model.SetValue("Fjyorgid", Convert.ToInt32(item["FORGID"]), pos);
                        this.View.Model.SetValue("FBillNo", item["FBILLNO"], pos);
                        this.View.Model.SetValue("FBillTypeId", item["FBILLTYPEID"], pos);
                        this.View.Model.SetValue("FPayTime", item["zfsj"], pos);
                        // The settlement code goes into a reference field. AutoCheckDoing compares
                        // it through its _id property.
                        this.View.Model.SetValue("FPayMethodCode", item["FPaymentMethod"], pos);
                        this.View.Model.SetValue("FPayAmount", item["zfje"], pos);
                        this.View.Model.SetValue("FPaySerialNo", item["zflsh"], pos);
                        // Keeps the source entry id. After a match, AutoCheckDoing uses it to set
                        // FCHECKFOR on that exact source line.
                        this.View.Model.SetValue("FEntityID", item["FEntryID"], pos);
                        // The mark records which of the four source tables the line came from.
                        // AutoCheckDoing uses it to choose the table to update.
                        this.View.Model.SetValue("FPayMethodMark", item["djlxbz"], pos);
                        pos++;
                    }
                }
                else
                {
                    // An empty result still clears the grid, so lines from an earlier query do not
                    // linger.
                    this.View.Model.DeleteEntryData("FJylsEntity");
                }
                this.View.UpdateView("FJylsEntity");

            }
            else
            {
                // Stops before the POS query, so the POS grid keeps its previous contents.
                this.View.ShowErrMessage("对账字段未配置，无法生成数据！", "", MessageBoxType.Error);
                return;
            }
            //查询POS账单数据


            dttemp = PayWaterCheckServiceHelper.GetPosBillData(this.Context, dtfrom, dtto, orgIds.TrimEnd(','), strmethod);
            // The POS rows use the same dates, organisations and pay method. The transaction grid
            // has already been refilled at this point, so if this service call throws, only the
            // POS grid is left stale.
            if (dttemp.Count() > 0)
            {
                //清空该POS账单的分录数据
                this.View.Model.DeleteEntryData("FYscwjzdEntity");
                //向该POS账单的表体新建分录
                this.View.Model.BatchCreateNewEntryRow("FYscwjzdEntity", dttemp.Count());
                int pos = 0;
                foreach (DynamicObject item in dttemp)
                {
                    this.View.Model.SetValue("Fseq", pos + 1, pos);
                    // FSHOPID becomes the POS row's organisation. Matching compares it with the
                    // transaction row's organisation.
                    this.View.Model.SetValue("Fposorgid", Convert.ToInt32(item["FSHOPID"]), pos);
                    this.View.Model.SetValue("FBillNoTo", item["StreamNO"], pos);
                    this.View.Model.SetValue("FBillTypeIdTo", item["FBILLTYPEID"], pos);
                    this.View.Model.SetValue("FPayTimeTo", item["donetime"], pos);
                    this.View.Model.SetValue("FPayMethodCodeTo", item["jsfsfid"], pos);
                    this.View.Model.SetValue("FPayAmountTo", item["ORGAMT"], pos);
                    this.View.Model.SetValue("FPaySerialNoTo", item["Ftradeno"], pos);
                    // The POS line id is what AutoCheckDoing records in posMatch to stop that row
                    // from being claimed twice.
                    this.View.Model.SetValue("FEntityIDTo", item["entityid"], pos);
                    this.View.Model.SetValue("FPayMethodMarkTo", item["djlxbz"], pos);
                    pos++;
                }
            }
            else
            {
                this.View.Model.DeleteEntryData("FYscwjzdEntity");
            }
            this.View.UpdateView("FYscwjzdEntity");
        }

        /// <summary>
        /// 自动对账
        /// </summary>
        public void AutoCheckDoing()
        {
            // Reads the grids from the model as they are now, including any rows the user edited
            // or deleted since the last query.
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity("FJylsEntity");
            DynamicObjectCollection transacDycol = this.View.Model.GetEntityDataObject(entryEntity);//交易流水
            EntryEntity entryEntity1 = this.View.BusinessInfo.GetEntryEntity("FYscwjzdEntity");
            DynamicObjectCollection posdycol = this.View.Model.GetEntityDataObject(entryEntity1);//POS账单
            // Both grids must be non-empty, because every match needs one row from each.
            if (transacDycol.Count == 0 || posdycol.Count == 0)
            {
                this.View.ShowErrMessage("交易流水或者POS账单数据为空，请核查！", "", MessageBoxType.Error);
                return;
            }
            //自动对账条件设置
            StringBuilder zddzSql = new StringBuilder();
            // Only the first settings row is used. No row at all stops the run with an error.
            zddzSql.Append("select * from  T_TALNOVEL_JALMEREN_AUTOCHECKSET where fid IS NOT null;");
            DynamicObjectCollection zddzDycol = DBUtils.ExecuteDynamicObject(Context, zddzSql.ToString());
            bool isZfsj = false;
            bool isZffs = false;
            bool isZflsh = false;
            bool isZfje = false;
            if (zddzDycol.Count() > 0)
            {
                // A flag is on only when its stored value is "1". Each flag that is off removes
                // that field from the comparison.
                isZfsj = zddzDycol[0]["FCheckBoxZfsj"].ToString() == "1" ? true : false;
                isZffs = zddzDycol[0]["FCheckBoxZffs"].ToString() == "1" ? true : false;
                isZflsh = zddzDycol[0]["FCheckBoxZflsh"].ToString() == "1" ? true : false;
                isZfje = zddzDycol[0]["FCheckBoxZfje"].ToString() == "1" ? true : false;
            }
            else
            {
                this.View.ShowErrMessage("自动对账条件设置为空，请核查！", "", MessageBoxType.Error);
                return;
            }
            // Collects two records per match, one for the transaction side and one for the POS
            // side, linked by a shared GUID.
            List<AccountRecordEntity> lstac = new List<AccountRecordEntity>();
            string weChatMatch = string.Empty;
            string alipayMatch = string.Empty;
            string mtMatch = string.Empty;
            string eleMatch = string.Empty;
            // Holds the claimed POS ids as ",17,42". The check below adds a trailing comma and
            // searches for ",id,". So id 42 is found in ",17,42,", while id 4 is not mistaken for
            // it.
            string  posMatch = string.Empty;
            // Greedy nested scan: each transaction row, in query order, takes the first unclaimed
            // POS row that passes every enabled check.
            foreach (DynamicObject item in transacDycol)//交易流水
            {
                foreach (DynamicObject posRow in posdycol)//POS账单
                {
                    // A transaction without a pay time never matches. Neither does a POS row
                    // missing its time or serial number, even when the time and serial checks are
                    // switched off.
                    if (item["FPayTime"] != null && posRow["FPayTimeTo"] != null && posRow["FPaySerialNoTo"] != null && !(posMatch + ",").Contains("," + posRow["FEntityIDto"].ToString() + ","))
                    {
                        // Values are compared as strings, so they must have identical text. A
                        // decimal stored as 10.00 does not equal one stored as 10.
                        if (isZfsj && posRow["FPayTimeTo"].ToString() != item["FPayTime"].ToString())//支付时间
                            continue;
                        if (isZffs && posRow["FPayMethodCodeTo_id"].ToString() != item["FPayMethodCode_id"].ToString())//支付方式
                            continue;
                        if (isZflsh && posRow["FPaySerialNoTo"].ToString() != Convert.ToString(item["FPaySerialNo"]))//支付流水号
                            continue;
                        if (isZfje && posRow["FPayAmountTo"].ToString() != item["FPayAmount"].ToString())//支付金额
                            continue;
                        // The organisation check always applies, whatever the settings flags say.
                        if (posRow["Fposorgid"].ToString() != item["Fjyorgid"].ToString())//营业组织
                            continue;
                        AccountRecordEntity listAcJy = new AccountRecordEntity();
                        listAcJy.forgid = Convert.ToInt32(item["Fjyorgid_id"].ToString());
                        listAcJy.FBILLTYPE = item["FBillTypeId"].ToString();
                        // A new GUID per match is reused on the POS-side record below, so the two
                        // records can be paired later.
                        listAcJy.FGUID = Guid.NewGuid().ToString();
                        listAcJy.FNUMBER = item["FBillNo"].ToString();
                        listAcJy.FPOSID = item["FEntityID"].ToString();
                        listAcJy.FSETTLEAMOUNT = Convert.ToDecimal(item["FPayAmount"].ToString());
                        listAcJy.FSETTLEDATE = item["FPayTime"].ToString();
                        listAcJy.FSETTLELISTNO = item["FPaySerialNo"] == null ? "" : item["FPaySerialNo"].ToString();
                        listAcJy.FSETTLETYPE = Convert.ToInt32(item["FPayMethodCode_id"].ToString());
                        lstac.Add(listAcJy);
                        // The POS-side record is filled from the same grid columns that were just
                        // compared.
                        AccountRecordEntity listAcPos = new AccountRecordEntity();
                        listAcPos.forgid = Convert.ToInt32(posRow["Fposorgid_id"].ToString());
                        listAcPos.FBILLTYPE = posRow["FBillTypeIdTo"].ToString();
                        listAcPos.FGUID = listAcJy.FGUID;
                        listAcPos.FNUMBER = posRow["FBillNoto"] == null ? "" : posRow["FBillNoto"].ToString();
                        listAcPos.FPOSID = posRow["FEntityIDto"].ToString();
                        listAcPos.FSETTLEAMOUNT = Convert.ToDecimal(posRow["FPayAmountto"].ToString());
                        listAcPos.FSETTLEDATE = posRow["FPayTimeto"].ToString();
                        listAcPos.FSETTLELISTNO = posRow["FPaySerialNoto"] == null ? "" : posRow["FPaySerialNoto"].ToString();
                        listAcPos.FSETTLETYPE = Convert.ToInt32(posRow["FPayMethodCodeto_id"].ToString());
                        lstac.Add(listAcPos);
                        // Claims this POS row so no later transaction row can match it.
                        posMatch += "," + posRow["FEntityIDto"].ToString();
                        //跳出循环，减少循环次数】
                        switch (item["FPayMethodMark"].ToString())
                        {
                            case "1":
                                // FPOSID holds the transaction's source entry id. Ids are grouped
                                // by mark into per-table lists such as "5,9," for the flag
                                // updates.
                                weChatMatch += listAcJy.FPOSID + ",";
                                break;
                            case "2":
                                alipayMatch += listAcJy.FPOSID + ",";
                                break;
                            case "3":
                                mtMatch += listAcJy.FPOSID + ",";
                                break;
                            case "4":
                                eleMatch += listAcJy.FPOSID + ",";
                                break;
                        }
                        // Leaves the POS loop after the first hit, so each transaction row matches
                        // at most one POS row.
                        break;
                    }
                }
            }
            // When nothing matched, nothing is written and the grids are not re-queried.
            if (lstac.Count > 0)
            {
                // Creating the records and flagging the source lines share one transaction.
                // Complete is reached only if nothing throws, so a failure rolls back both.
                using (KDTransactionScope tx = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // The service creates the account record bills from the collected pairs and
                    // returns the bills it saved.
                    DynamicObject[] addac = AccountRecordServiceHelper.AddNewBill(Context, lstac);
                    // Builds up to four UPDATE statements, one per source table with matches, and
                    // runs them as one batch. Setting FCHECKFOR to '1' keeps those lines out of
                    // every later query.
                    string strupdac = string.Empty;
                    if (!string.IsNullOrEmpty(weChatMatch))//更新微信交易流水汇总状态
                    {
                        strupdac += string.Format("update T_TALNOVEL_WeChatOriginalListEntity set  FCHECKFOR='1' where FEntryID IN ({0});", weChatMatch.TrimEnd(','));
                    }
                    if (!string.IsNullOrEmpty(alipayMatch))//更新支付宝交易流水汇总状态
                    {
                        strupdac += String.Format("update T_TALNOVEL_AlipayOriginalListEntity set  FCHECKFOR='1' where FEntryID IN ({0});", alipayMatch.TrimEnd(','));
                    }
                    if (!string.IsNullOrEmpty(mtMatch))//更新美团交易流水汇总状态
                    {
                        strupdac += string.Format("update T_TALNOVEL_MTTakeAwayEntry set  FCHECKFOR='1' where FEntryID IN ({0});", mtMatch.TrimEnd(','));
                    }
                    if (!string.IsNullOrEmpty(eleMatch))//更新饿了么交易流水汇总状态
                    {
                        strupdac += string.Format("update T_TALNOVEL_ELMTakeAwayEntry set  FCHECKFOR='1' where FEntryID IN ({0});", eleMatch.TrimEnd(','));
                    }
                    if (!string.IsNullOrEmpty(strupdac))
                        DBUtils.Execute(Context, strupdac);
                    // Lists the created bill numbers, joined the same way as in the
                    // difference-bill message.
                    if (addac != null && addac.Count() > 0)
                    {
                        string strbilllist = "";
                        foreach (DynamicObject item in addac)
                        {
                            strbilllist += item["BillNo"].ToString() + ",";
                        }
                        this.View.ShowMessage(string.Format("单据编号为{0}的对账记录创建成功！", strbilllist.TrimEnd(',')), MessageBoxType.Notice);
                    }
                    tx.Complete();
                }
                // Re-queries after the transaction scope is disposed, so the newly flagged lines
                // no longer appear in the transaction grid.
                QueryCheckData();
            }
            else
                this.View.ShowErrMessage("没有数据可以匹配上自动对账！", "", MessageBoxType.Error);
        }
    }
}
