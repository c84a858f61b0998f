/*
 * Form plug-in for the Alipay reconciliation flow bill. Row clicks keep FPayNumber equal to the
 * row count of TALNOVEL_AlipayOriginalListEntity. The TBCHECKRECORD button opens a floating
 * account-record list limited to records whose entries reference settlement rows ticked in
 * FCheckFor, as collected by GetFidList. The payment account F7 lookup is narrowed to collection
 * accounts linked to the bill's organization.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 支付宝支付对账流水单单据表单插件
    /// </summary>
    [Description("支付宝支付对账流水单单据表单插件")]
    public class AlipayOriginalBillEdit : AbstractCYBillPlugIn
    {


        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            // The count is refreshed on every row click; if the collection is missing the field
            // keeps its old value.
            DynamicObjectCollection statementRows = ((IDynamicFormModel)base.View.Model).DataObject["TALNOVEL_AlipayOriginalListEntity"] as DynamicObjectCollection;
            if (statementRows != null)
            {
                ((IDynamicFormModel)base.View.Model).SetValue("FPayNumber", statementRows.Count);
            }
           
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            try
            {
                string barItemKey = e.BarItemKey.ToUpperInvariant();
                if (barItemKey != null && barItemKey == "TBCHECKRECORD")
                {
                    //查看对账表(对账成功和对账失败)
                    ListShowParameter listShow = new ListShowParameter();
                    listShow.FormId = "JALMEREN_AccountRecord";
                    listShow.OpenStyle.ShowType = ShowType.Floating;
                    listShow.PageId = SequentialGuid.NewGuid().ToString();
                    //查询引用POSID
                    var posidList = GetFidList();
                    // With no ticked settlement rows the click is cancelled and no list opens;
                    // null and empty lists are handled alike.
                    if (posidList == null || posidList.Count == 0)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // Each Id has its single quotes doubled before joining into a quoted IN
                        // list, so Ids a and b give ('a','b').
                        listShow.ListFilterParameter.Filter = string.Format(@"Fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_AccountRecord  a 
                                            LEFT JOIN  T_TALNOVEL_AccountRecordEntry b ON a.fid=b.fid 
                                   WHERE b.FPOSID IN ('{0}'))", string.Join("','", posidList.Select(k => k.Replace("'", "''"))));
                        // Organization isolation is turned off so the filter alone decides which
                        // records appear.
                        listShow.IsIsolationOrg = false;
                        this.View.ShowForm(listShow);
                    }
                }
                // The base handler runs for every button, including after a cancelled
                // TBCHECKRECORD.
                base.BarItemClick(e);
            }
            catch (Exception ex)
            {
                // Any exception from the handler is shown as an error message instead of
                // propagating.
                this.View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Error);
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FPAYMENTACCOUNT":
                    //获取当前组织Id
                    int orgId = Convert.ToInt32(((IDynamicFormModel)base.View.Model).DataObject["OrgId_id"].ToString());
                    e.DynamicFormShowParameter.IsIsolationOrg = false;
                    // Only accounts with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A' that have an
                    // entry row for this organization are offered, with list isolation switched
                    // off so this filter decides.
                    e.ListFilterParameter.Filter = string.Format(@"fid IN (SELECT DISTINCT a.fid FROM T_TALNOVEL_CollectionAccount a LEFT JOIN T_TALNOVEL_CollectionAccountEntry b ON a.FID=b.FID WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND b.FORGID = {0})", orgId);
                    break;
            }
        }

        /// <summary>
        /// 获取POS号ID集合
        /// </summary>
        private List<string> GetFidList()
        {
            List<string> fidList = new List<string>();

            EntryEntity settlementEntity = ((IDynamicFormView)base.View).BusinessInfo.GetEntryEntity("FSettlementEntity");
            DynamicObjectCollection entityCollection = ((IDynamicFormModel)base.View.Model).GetEntityDataObject(settlementEntity);

            // Returns null rather than an empty list when the grid has no rows or no row has
            // FCheckFor set; FCheckFor is compared by its upper-cased text against TRUE.
            if (entityCollection.Count() == 0)
            {
                return null;
            }

            var listIsCheckFor = entityCollection.Where(a => a["FCheckFor"].ToString().ToUpper() == "TRUE");
            if (listIsCheckFor.Count() == 0)
            {
                return null;
            }
            foreach (var item in listIsCheckFor)
            {
                // The settlement row's Id is what account-record entries store in FPOSID.
                fidList.Add(item["Id"].ToString());
            }
            return fidList;
        }

    }
}
