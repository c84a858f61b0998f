/*
 * Form logic for a WeChat payment reconciliation bill. A row click copies the number of
 * TALNOVEL_WeChatOriginalListEntity rows into FPayNumber. Choosing FPaymentAccount is limited to
 * active, audited collection accounts whose entries include the bill's organization. The
 * TBCHECKRECORD button opens the account record list, filtered to records whose entries point at
 * the settlement rows ticked in FCheckFor, with GetFidList supplying the ticked row ids.
 * Exceptions in the row-click and toolbar handlers are shown as advisory messages instead of being
 * rethrown.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 微信支付对账流水单单据表单插件
    /// </summary>
    [Description("微信支付对账流水单单据表单插件")]
    public class WeChatOriginalBillEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        #region event
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            try
            {
                base.EntityRowClick(e);
                DynamicObjectCollection detailEntities = this.View.Model.DataObject["TALNOVEL_WeChatOriginalListEntity"] as DynamicObjectCollection;
                if (detailEntities != null)
                {
                    // The count is rewritten on every row click, whether or not it changed.
                    this.View.Model.SetValue("FPayNumber", detailEntities.Count);
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Advise);
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                //选财务收款账户时
                case "FPAYMENTACCOUNT":
                    // OrgId_id must hold numeric text, since it becomes the org id compared with
                    // the account entries' FORGID.
                    int id = Convert.ToInt32(this.View.Model.DataObject["OrgId_id"].ToString());//获取门店id
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;
                    // 筛选条件
                    e.ListFilterParameter.Filter = $"fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_CollectionAccount a LEFT JOIN T_TALNOVEL_CollectionAccountEntry b ON a.FID=b.FID WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND b.FORGID = {id})";
                    break;
                default:
                    break;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            try
            {
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBCHECKRECORD"://查看对账记录
                        var vas = new Kingdee.BOS.Core.List.ListShowParameter();
                        vas.FormId = "JALMEREN_AccountRecord";
                        vas.OpenStyle.ShowType = ShowType.MainNewTabPage;
                        // A new sequential GUID on each click gives every opened list its own page
                        // id.
                        vas.PageId = SequentialGuid.NewGuid().ToString();

                        var fidList = GetFidList();
                        if (fidList == null || fidList.Count == 0)
                        {
                            // With no ticked row the click is cancelled and no list opens, though
                            // base still runs with Cancel set.
                            e.Cancel = true;
                        }
                        else
                        {
                            // Ids are joined into a quoted list, so ids 5 and 7 give FPOSID IN
                            // ('5','7').
                            vas.ListFilterParameter.Filter = $@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                            LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                   WHERE b.FPOSID IN ('{String.Join("','", fidList)}'))";
                            // Org isolation is switched off for the opened list.
                            vas.IsIsolationOrg = false;
                            this.View.ShowForm(vas);
                        }
                        break;
                    default:
                        break;
                }
                // Base runs after the switch and inside the try, so its exceptions are shown as
                // well.
                base.BarItemClick(e);
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Advise);
            }
        }

        private List<string> GetFidList()
        {
            List<string> strFidList = new List<string>();

            EntryEntity settlementEntry = this.View.BusinessInfo.GetEntryEntity("FSettlementEntity");
            DynamicObjectCollection rows = this.View.Model.GetEntityDataObject(settlementEntry);
            // Null is returned both for an empty entry and when no row is ticked, and the caller
            // treats null and an empty list alike.
            if (rows.Count() == 0)
            {
                return null;
            }
            // FCheckFor is compared as upper-cased text, so a boolean true, which prints as True,
            // matches.
            var rowsFilter = rows.Where(a => a["FCheckFor"].ToString().ToUpper() == "TRUE");
            if (rowsFilter.Count() == 0)
            {
                return null;
            }

            foreach (var ord in rowsFilter)
            {
                // Single quotes are doubled so that each id can sit inside the quoted SQL list.
                strFidList.Add(ord["Id"].ToString().Replace("'", "''"));
            }
            return strFidList;
        }

        #endregion
    }
}
