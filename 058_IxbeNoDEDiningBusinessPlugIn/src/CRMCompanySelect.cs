/*
 * Selection dialog for merchant accounts. The opener passes a List<CompanyInfo> as the data_info
 * parameter, BeforeBindData writes one row per item into the F_JALMEREN_Entity entry, and the user
 * ticks rows. The OK button rebuilds a CompanyInfo from each ticked row and returns the list to
 * the parent window before closing, or warns and stays open when nothing is ticked. Cancel closes
 * without returning data.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.O2O;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{

    /// <summary>
    /// 多公众号商户选择插件
    /// </summary>
    [Description("多公众号商户选择插件")]
    public class CRMCompanySelect : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Filled only by the OK handler from ticked rows and handed to the parent as the dialog
        /// result.
        /// </summary>
        List<CompanyInfo> _selectedList = new List<CompanyInfo>(); //选中的商户集合

        #region [事件]
        /// <summary>
        /// 数据绑定前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
            //绑定数据
            var drpPar_content = View.OpenParameter.GetCustomParameter("data_info") as List<CompanyInfo>;
            // Values are written at row index i, which lines up with the row just created as long
            // as the entry holds no rows before the loop.
            for (int i = 0; i < drpPar_content.Count; i++)
            {
                View.Model.CreateNewEntryRow("F_JALMEREN_Entity");
                View.Model.SetValue("FAppSecret", drpPar_content[i].FAppSecret, i);
                View.Model.SetValue("FCompanyID", drpPar_content[i].FCompanyID, i);
                View.Model.SetValue("FAppID", drpPar_content[i].FAppID, i);
                View.Model.SetValue("FGroupID", drpPar_content[i].FGroupID, i);
                View.Model.SetValue("FName", drpPar_content[i].FName, i);
                View.Model.SetValue("FNumber", drpPar_content[i].FNumber, i);
            }
            // Refreshes the grid so the rows filled above are displayed.
            View.UpdateView("F_JALMEREN_Entity");
        }
        #endregion
        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    // With no parent view there is nowhere to return the selection, so OK does
                    // nothing and the dialog stays open.
                    if (this.View.ParentFormView == null) return;

                    Entity entryEntity = View.Model.BillBusinessInfo.GetEntity("F_JALMEREN_Entity");
                    DynamicObjectCollection rows = View.Model.GetEntityDataObject(entryEntity);
                    // rowCount and rows both come from the same entry, so index i addresses the
                    // same row in each.
                    int rowCount = View.Model.GetEntryRowCount("F_JALMEREN_Entity");
                    for (int i = 0; i < rowCount; i++)
                    {
                        // Only ticked rows are returned; a null FCompanyID or FGroupID converts to
                        // 0, and a null text field converts to an empty string.
                        if (Convert.ToBoolean(rows[i]["FCheckSelect"]))
                        {
                            CompanyInfo companyInfo = new CompanyInfo {
                                FAppSecret = Convert.ToString(rows[i]["FAppSecret"]),
                                FAppID = Convert.ToString(rows[i]["FAppID"]),
                                FCompanyID = Convert.ToInt32(rows[i]["FCompanyID"]),
                                FGroupID = Convert.ToInt32(rows[i]["FGroupID"]),
                                FName = Convert.ToString(rows[i]["FName"]),
                                FNumber = Convert.ToString(rows[i]["FNumber"])
                            };

                            _selectedList.Add(companyInfo);
                        }

                    }
                    // The warning leaves the dialog open so the user can tick at least one
                    // merchant.
                    if (_selectedList.Count == 0)
                    {
                        View.ShowWarnningMessage("请勾选商户！", "");
                        return;
                    }
                    // The selection is handed to the parent before the dialog closes.
                    View.ReturnToParentWindow(_selectedList);
                    View.Close();
                    break;
                case "FBTNCANCEL":
                    // Cancel closes without returning data, so the parent gets no selection.
                    View.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
