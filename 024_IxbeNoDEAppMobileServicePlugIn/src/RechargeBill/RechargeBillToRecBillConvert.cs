/*
 * Turns recharge bills into receipt bills. After links are created, it rebuilds each target bill's
 * receipt entry from its source entry, one row per distinct settlement type. Each row carries the
 * sum of that type's real received amounts and the fixed recharge purpose. It then looks up a
 * customer tied to the recharge organization of the linked recharge bills and writes it to both
 * the payer and contact unit fields on the header. The model proxy is pointed at each target bill
 * before any row or field is set, so the base class helpers act on that bill.
 */
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.App.Mobile.ServicePlugIn.RechargeBill
{
    [Kingdee.BOS.Util.HotUpdate]
    [Description("充值单—收款单，单据转换插件")]
    public class RechargeBillToRecBillConvert : IxbeNo.DE.App.Mobile.ServicePlugIn.RechargeBill.AbstractRechargeConvert
    {
        //收款单对应的用途-充值
        private const long purposeId = 20011;

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            var sourceentity = e.SourceBusinessInfo.GetEntryEntity("JALMEREN_Mobile_RechargeBill");
            var values = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DynamicFormModelProxy model = this.GetModelProxy(e);

            foreach (var eachBill in values)
            {
                // New rows and head fields go through the model proxy, so it must point at the
                // current bill before CreateNewEntryRow or SetBillHeadField run.
                model.DataObject = eachBill.DataEntity;
                var targetentry = eachBill.DataEntity["RECEIVEBILLENTRY"] as DynamicObjectCollection;
                if (targetentry != null && targetentry.Count > 0)
                {
                    // Existing receipt rows are dropped so the new rows start at index 0, which
                    // the targetentry[i] writes below rely on.
                    targetentry.Clear();
                }
                var entry = eachBill.DataEntity["RECEIVEBILLSRCENTRY"] as DynamicObjectCollection;
                // Rows with the same SRCSETTLETYPEID_ID count once, and the first such row stands
                // for the group.
                var distinct = entry.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_ID"));
                int i = 0;
                foreach (var data in distinct)
                {
                    var entitys = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals("RECEIVEBILLENTRY", StringComparison.OrdinalIgnoreCase));
                    // The new row is created at index i and then filled through targetentry[i].
                    model.CreateNewEntryRow(entitys, i);
                    // For example, source rows with settlement types 1, 1, 2 and real amounts 100,
                    // 50, 30 give two rows: 150 for type 1 and 30 for type 2. Keys are compared as
                    // strings.
                    var totlerecamt = entry.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString()).Sum(d => System.Convert.ToDecimal(d["REALRECAMOUNT"]));
                    targetentry[i]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    targetentry[i]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    targetentry[i]["RECTOTALAMOUNTFOR"] = totlerecamt;
                    SetBillEntryField(this.Context, (BaseDataField)e.TargetBusinessInfo.GetField("FPURPOSEID"), targetentry[i], purposeId);
                    i++;
                }

                // The same customer id feeds both payer and contact unit, and it is 0 when no
                // customer matches.
                var src_cust_val = (GetSourceBillOrgCustID(this.Context, entry));
                var cust_val = src_cust_val;
                SetBillHeadField(this.Context, model, (BaseDataField)e.TargetBusinessInfo.GetField("FPAYUNIT"), "PAYUNIT", cust_val);

                var contact_cust_val = src_cust_val;
                SetBillHeadField(this.Context, model, (BaseDataField)e.TargetBusinessInfo.GetField("FCONTACTUNIT"), "CONTACTUNIT", contact_cust_val);
            }
        }

        /// <summary>
        /// 获取源单中门店的业务客户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sourceEntry"></param>
        /// <returns></returns>
        protected override long GetSourceBillOrgCustID(Kingdee.BOS.Context ctx, DynamicObjectCollection sourceEntry)
        {
            // Each distinct SRCBILLID of the source entry is collected, so every linked recharge
            // bill appears once in the IN list.
            List<long> ids = new List<long>();
            foreach (DynamicObject row in sourceEntry)
            {
                long fId = Convert.ToInt32(row["SRCBILLID"]);
                if (!ids.Contains(fId))
                {
                    ids.Add(fId);
                }
            }

            StringBuilder sql = new StringBuilder();
            // Each recharge bill is matched to the customer whose corresponding organization is
            // its recharge organization. Organization 0 and bills without such a customer are
            // skipped, and the customer of the latest bill by FDATE is taken.
            sql.AppendLine(string.Format(@"
SELECT TOP 1 BC.FCUSTID
FROM T_MOB_RechargeBill MRB
LEFT JOIN T_BD_CUSTOMER BC ON BC.FCORRESPONDORGID=MRB.FRECHARGEORGID AND MRB.FRECHARGEORGID!=0 
WHERE BC.FCUSTID IS NOT NULL AND MRB.FID IN ({0})
ORDER BY MRB.FDATE DESC
", string.Join(",", ids)));

            {
                DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
                if (rows.Count > 0)
                {
                    // Only the first row matters because the query returns at most one.
                    return Convert.ToInt64(rows[0]["FCUSTID"]);
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
