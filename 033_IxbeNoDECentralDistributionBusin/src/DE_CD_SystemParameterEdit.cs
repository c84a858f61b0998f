/*
 * Keeps a read-only label in sync with four checkboxes, showing how net demand is derived from
 * gross demand.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;


namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{

    public class DE_CD_SystemParameterEdit : AbstractDynamicFormPlugIn

    {
        /// <summary>
        /// After the first label build, this makes later AfterBindData calls skip the rebuild,
        /// while changes to the four checkboxes still rebuild the label.
        /// </summary>
        private bool IsUpdate = false;
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The keys are matched case-sensitively, so they must match the field keys exactly.
            switch (e.Field.Key)
            {
                case "FIsInInvStock":
                case "FIsInSafeStock":
                case "FIsInMinStock":
                case "FIsInWayQty":
                    this.ChangeLabel();
                    break;
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (!IsUpdate)
            {
                this.ChangeLabel();
            }
        }

        private void ChangeLabel()
        {
            string strEx = "";
            bool FIsInInvStock = Convert.ToBoolean(this.View.Model.GetValue("FIsInInvStock"));
            bool FIsInSafeStock = Convert.ToBoolean(this.View.Model.GetValue("FIsInSafeStock"));
            bool FIsInMinStock = Convert.ToBoolean(this.View.Model.GetValue("FIsInMinStock"));
            bool FIsInWayQty = Convert.ToBoolean(this.View.Model.GetValue("FIsInWayQty"));

            // Terms are appended in a fixed order. For example, with every box checked except
            // safety stock, the label reads "净需求=毛需求-现有库存+最小库存-在途量".
            strEx = string.Format("净需求=毛需求{0}{1}{2}{3}",
                    FIsInInvStock ? "-现有库存" : "",
                    FIsInSafeStock ? "+安全库存" : "",
                    FIsInMinStock ? "+最小库存" : "",
                    FIsInWayQty ? "-在途量" : ""
                    );

            this.View.GetControl("FExpressionLabel").SetValue(strEx);

            IsUpdate = true;
            this.View.UpdateView();
        }
    }
}
