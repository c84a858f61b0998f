/*
 * Validates the entry rows of a consumption preference scheme before it is saved, and guards the
 * forbid toolbar button. For each entry row, the save handler reads the row's card kind, customer
 * level, period, settle type, preference kind and amount bounds. It then runs two checks against
 * the whole entry collection. The first looks for kind 2 rows in the same group where only some
 * rows have a period. The second looks for later kind 1 rows with the same level, card kind and
 * settle type. Either conflict shows an error and sets e.Cancel to stop the save.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("消费优惠方案资料插件")]
    public class CRMConsPrefSchemeEdit :AbstractCYBillPlugIn
    {
        /// <summary>
        /// Errors from the period check do not leave the loop, so several messages can appear in
        /// one save. The overlap check returns at its first hit.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            string fnumber = string.Empty;
            if (this.View.Model.GetValue("FNumber") != null)
            {
                fnumber = this.View.Model.GetValue("FNumber").ToString();
            }
            string cardTypeId = string.Empty;
            string custLevel = string.Empty;
            long lPeriod = 0;
            long dbtype = 0;

            //获取使用组织
            DynamicObject useOne = this.View.Model.GetValue("FUseOrgId") as DynamicObject;

            var orgid = useOne["Id"].ToString();

            // The collection read here is the same entry data the GetValue calls below index by i,
            // so headOne[i] and those values describe the same row.
            Entity entityOne = this.Model.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection headOne = this.Model.GetEntityDataObject(entityOne);
            for (int i = 0; i < headOne.Count; i++)
            {
                // A row without a card kind gets an empty id rather than null, so the string
                // comparisons below can still run. The customer level is handled the same way,
                // while period and settle type fall back to 0.
                DynamicObject objHead = this.View.Model.GetValue("FCARDKIND", i) as DynamicObject;
                if (objHead != null)
                {
                    cardTypeId = objHead["Id"].ToString();
                }
                else
                {
                    cardTypeId = string.Empty;
                }
                DynamicObject objCustLevel = this.View.Model.GetValue("FCUSTLEVEL", i) as DynamicObject;
                if (objCustLevel != null)
                {
                    custLevel = objCustLevel["Id"].ToString();
                }
                else
                {
                    custLevel = string.Empty;
                }
                
                // lPeriod stays 0 when no period is entered; the check below uses 0 versus greater
                // than 0 to tell rows without a period from rows with one.
                DynamicObject objDype = this.View.Model.GetValue("FTIMENAME", i) as DynamicObject;
                if (objDype != null)
                {
                    lPeriod = Convert.ToInt64(objDype["Id"]);
                }
                else
                {
                    lPeriod = 0;
                }
                DynamicObject objdb = this.View.Model.GetValue("FSETTLETYPE", i) as DynamicObject;
                if (objdb != null)
                {
                    dbtype = Convert.ToInt64(objdb["Id"]);
                }
                else
                {
                    dbtype = 0;
                }
                var privilegeId = Convert.ToInt32(this.View.Model.GetValue("FPrivilegeId", i));
                var prefKind = Convert.ToInt32(this.View.Model.GetValue("FPREFKIND", i));
                decimal lowAmt = Convert.ToDecimal(this.View.Model.GetValue("FLOWERAMT", i));
                decimal upperAmt = Convert.ToDecimal(this.View.Model.GetValue("FUPPERAMT", i));


                // Counts kind 2 rows that share this row's customer level, card kind and both
                // amount bounds, but whose period presence is the opposite of this row's. Row i
                // never matches itself, because its own period cannot be both set and unset.
                // Example: two kind 2 rows with the same level and card, bounds 0 to 100, one with
                // period 5 and one with none, each find the other, and the save is cancelled.
                var PeriodCount = headOne.AsEnumerable().Where(h => h["FCUSTLEVEL_ID"].ToString() == custLevel
                          && h["FCARDKIND_ID"].ToString() == cardTypeId && Convert.ToInt32(h["FPREFKIND"]) == 2 && Convert.ToDecimal(h["FUPPERAMT"]) == upperAmt && Convert.ToDecimal(h["FLOWERAMT"]) == lowAmt && ((lPeriod > 0 && Convert.ToInt64(h["FTIMENAME_Id"]) == 0) ||(lPeriod == 0 && Convert.ToInt64(h["FTIMENAME_Id"]) > 0)));

                bool b = PeriodCount.Count() > 0;
                if (b)
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("相同分组条件（客户级别、卡类别、优惠类别、金额上限、金额下限），时段要么都录入，要么都不录入", "016028000000548", SubSystemType.CRM));
                    e.Cancel = true;
                }
                // Only later rows are compared, so each pair is checked once; the first type 1 row
                // that shares level, card kind and settle type with a type 1 row i cancels the save
                // and stops.
                for (int ik = i + 1; ik < headOne.Count; ik++)
                {
                    DynamicObject objStore = headOne[ik];
                    // Both rows must be kind 1. Unlike the period check, amount bounds and period
                    // are not compared, so two kind 1 rows with the same level, card kind and
                    // settle type conflict whatever their amounts.
                    if (prefKind == 1 && objStore["FCUSTLEVEL_ID"].ToString() == custLevel
                   && objStore["FCARDKIND_ID"].ToString() == cardTypeId && Convert.ToInt32(objStore["FPREFKIND"]) == 1 && Convert.ToInt64(objStore["FSETTLETYPE_Id"]) == dbtype)
                    {
                        // Rows are shown 1-based, so i = 0 and ik = 2 print as rows 1 and 3.
                        this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("分录第{0}行的设置与第{1}行重叠，请重新设置!", "016028000000550", SubSystemType.CRM), i + 1, ik + 1));
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }


        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    // The forbid is cancelled when ValidateSchemaInBill returns true for this
                    // scheme's table and the FCONSUMESCHEME field; every other button passes
                    // through after the base handler.
                    e.Cancel = this.ValidateSchemaInBill("T_CRM_ConsPrefScheme", "FCONSUMESCHEME", "消费优惠方案");
                    break;
            }
        }
    }
}
