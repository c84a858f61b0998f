/*
 * Restricts the F7 lookup of the FSOURCEBILL field so that eight fixed form ids can't be picked.
 * The excluded ids are loaded once during initialization and are later turned into a quoted NOT IN
 * clause appended to the lookup filter.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 轻表单编辑插件
    /// </summary>
    [Description("轻表单编辑插件")]
    public class LightFormEdit : AbstractMDIBillPlugIn
    {
        /// <summary>
        /// This list is filled by InitFilterBill in OnInitialize, and BeforeF7Select reads it
        /// later. An empty list would produce the clause "not in ('')".
        /// </summary>
        List<string> filterBillList = new List<string>();
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            InitFilterBill();
        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            switch (e.FieldKey.ToUpper())
            {
                case "FSOURCEBILL":
                    // For example, ["A","B"] joins to "A,B", the replace turns it into "A','B",
                    // and the outer quotes give "'A','B'".
                    string fidList = $"'{string.Join(",", this.filterBillList).Replace(",", "','")}'";
                    // The clause is appended with a leading "and", so any conditions already in
                    // the lookup filter stay in force.
                    e.ListFilterParameter.Filter += string.Format(" and FID not in ({0}) ", fidList);
                    break;
                default:
                    break;
            }
            
        }

        private void InitFilterBill()
        {
            this.filterBillList.Add("DE_SCMS_ApplyGools");
            this.filterBillList.Add("DE_SCMS_ALLOTRECEIPT");
            this.filterBillList.Add("DE_SCMS_DRB");
            this.filterBillList.Add("STK_InStock");
            this.filterBillList.Add("PUR_MRB");
            this.filterBillList.Add("STK_StockCountInput");
            this.filterBillList.Add("STK_TransferDirect");
            this.filterBillList.Add("DE_SCMH_DamageOutStock");
        }
    }
}
