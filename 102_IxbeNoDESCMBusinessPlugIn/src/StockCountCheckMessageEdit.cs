/*
 * Presents the results of the checks run before a stock count is confirmed, and lets the user
 * confirm or cancel. After data binds, the CheckItemResult list passed as checkItemResultList is
 * kept in itemList and shown as one FEntity row per item. OK is disabled when any item has result
 * 2. Clicking a row's FResultDetail cell finds that item in itemList by its FCheckItem value and
 * opens the detail form with the item's FDetails. OK returns a true FormResult to the parent and
 * closes the form, while Cancel only closes it.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("盘点结果确认前检查插件")]
    public class StockCountCheckMessageEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Kept after binding so that a click on a detail cell can find the item for the clicked
        /// row.
        /// </summary>
        List<IxbeNo.DE.Core.CheckItemResult> itemList;
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            itemList = (List<IxbeNo.DE.Core.CheckItemResult>)View.OpenParameter.GetCustomParameter("checkItemResultList");
            if (itemList != null && itemList.Count > 0)
            {
                View.Model.DeleteEntryData("FEntity");
                int i = 0;
                foreach (var item in itemList)
                {
                    View.Model.CreateNewEntryRow("FEntity");
                    View.Model.SetValue("FCheckItem", item.FCheckItem, i);
                    View.Model.SetValue("FCheckItemName", item.FCheckItemName, i);
                    View.Model.SetValue("FCheckResult", item.FCheckResult, i);
                    // The detail column gets a fixed label as the text of its button cell.
                    View.Model.SetValue("FResultDetail", "明细", i);
                    i++;
                }
            }
            else
            {
                View.Model.DeleteEntryData("FEntity");
            }
            View.UpdateView("FEntity");
            // Only result code 2 disables OK. With a null list the value is false, so the button
            // stays enabled.
            bool hasFailedCheck = itemList != null && itemList.Where(p => p.FCheckResult == 2).ToList().Count > 0;//检查结果有存在：检查未通过，则菜单变灰

            View.GetControl("FbtnOK").SetCustomPropertyValue("disabled", hasFailedCheck);
        }

        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);
            // A negative row index is not a data row, so the click is ignored.
            if (e.Row < 0) return;
            if (e.FieldKey.ToUpperInvariant() == "FRESULTDETAIL")
            { //显示详细信息
                String checkItemId = View.Model.GetValue("FCHECKITEM", e.Row).ToString();

                // Takes the first item whose FCheckItem matches the row's value, so items with a
                // duplicated id all open the first one's details.
                IxbeNo.DE.Core.CheckItemResult checkItemResult = itemList.Where(p => p.FCheckItem == checkItemId).FirstOrDefault();

                List<IxbeNo.DE.Core.CheckItemResultDetail> detailList = checkItemResult.FDetails;
                Kingdee.BOS.Core.DynamicForm.DynamicFormShowParameter formShowParameter = new Kingdee.BOS.Core.DynamicForm.DynamicFormShowParameter();
                formShowParameter.ParentPageId = View.PageId;
                formShowParameter.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.MainNewTabPage;
                formShowParameter.FormId = "JALMEREN_StockCountCheckMessageDetail";
                formShowParameter.CustomComplexParams.Add("checkItemResultDetail", detailList);
                View.ShowForm(formShowParameter);
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    // The true result is returned before the form closes. Cancel closes without
                    // returning any result.
                    View.ReturnToParentWindow(new Kingdee.BOS.Core.DynamicForm.FormResult(true));
                    View.Close();
                    break;
                case "FBTNCANCEL":
                    View.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
