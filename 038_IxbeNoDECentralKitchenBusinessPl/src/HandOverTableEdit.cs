/*
 * Fills and edits a production hand-over sheet from a chosen hand-over item definition. Choosing a
 * definition in DataChanged clears the detail grid and rebuilds it from the definition's items,
 * copying header links and seeding each hand-over value from its default-value code through
 * GetDefaultValue. AfterBindData re-reads value types, default types and option lists from the
 * definition when a sheet is bound. Text and numeric items are typed into the grid and mirrored to
 * the accept value. Date, time, date-time and option items open the JALMEREN_TypeInputForm popup
 * on row click, and its result is written to both values.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Linq;
namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("生产交接表编辑插件"), HotUpdate]
    public class HandOverTableEdit : AbstractCKBillPlugin
    {
        /// <summary>
        /// Turns a default-value code into the text placed in a hand-over value, using the same
        /// codes as the definition plugin. 1 gives an empty string, 2 today's date, 3 the current
        /// time, 4 date and time, 5 "0" and 6 the logged-in user name. Any other code also gives an
        /// empty string.
        /// </summary>
        private string GetDefaultValue(int itemDefaultValueType)
        {
            string defaultValue = "";
            switch (itemDefaultValueType)
            {
                case 1:
                    defaultValue = "";
                    break;
                case 2:
                    defaultValue = DateTime.Now.Date.ToLocalTime().ToString("yyyy-MM-dd");
                    break;
                case 3:
                    defaultValue = DateTime.Now.ToLocalTime().ToString("HH:mm:ss");
                    break;
                case 4:
                    defaultValue = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                    break;
                case 5:
                    defaultValue = "0";
                    break;
                case 6:
                    defaultValue = this.Context.UserName;
                    break;
                default:
                    break;
            }
            return defaultValue;
        }


        #region 后台事件

        /// <summary>
        /// 绑定数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The definition reference is a base-data object whose Id is read only when the field
            // is set; 0 skips the refresh.
            int HandOverTBLDefId = this.Model.GetValue("FHandOverTableId") == null ? 0 : Convert.ToInt32((this.Model.GetValue("FHandOverTableId") as DynamicObject)["Id"]);
            if (HandOverTBLDefId > 0)
            {
                // Loads the full definition so per-item settings can be refreshed onto rows saved
                // earlier.
                var hOverTabelDef = BusinessDataServiceHelper.Load(this.Context, new object[] { HandOverTBLDefId }, (MetaDataServiceHelper.Load(this.Context, "JALMEREN_HandOverTableDef", true) as FormMetadata).BusinessInfo.GetDynamicObjectType()).First();
                int rowCount = (this.Model.DataObject["HandOverTableDetail"] as DynamicObjectCollection).Count();
                for (int row = 0; row < rowCount; row++)
                {
                    // Rows are matched to definition items by item number, compared as strings; a
                    // row whose number is no longer in the definition keeps its saved settings.
                    var itemDef = ((DynamicObjectCollection)hOverTabelDef["HandOverTableDefDetail"]).Where(item => ((item["ItemNumber"]).ToString() == Convert.ToString(this.Model.GetValue("FItemNumber", row)))).FirstOrDefault();
                    if (itemDef != null)
                    {
                        this.Model.SetValue("FItemValueType", itemDef["ItemValueType"], row);
                        this.Model.SetValue("FItemDefaultValueType", itemDef["ItemDefaultValueType"], row);
                        this.Model.SetValue("FOptionalValue", itemDef["OptionalValue"], row);
                    }
                }
            }
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            if (StringUtils.EqualsIgnoreCase(e.Field.Key, "FHandOverTableId"))
            {
                if (e.OldValue != e.NewValue)
                {
                    // Existing rows are removed first so that rows from the previously chosen
                    // definition do not remain.
                    this.Model.DeleteEntryData("FHandOverTableDetail");
                    // Nothing loads when the field is cleared, so the null check below skips
                    // filling rows.
                    var hOverTabelDef = BusinessDataServiceHelper.Load(this.Context, new object[] { e.NewValue }, (MetaDataServiceHelper.Load(this.Context, "JALMEREN_HandOverTableDef", true) as FormMetadata).BusinessInfo.GetDynamicObjectType()).FirstOrDefault();
                    if (hOverTabelDef != null)
                    {
                        this.Model.SetValue("FDeptId", hOverTabelDef["DEPTID"]);
                        this.Model.SetValue("FProcessId", hOverTabelDef["ProcessId"]);
                        this.Model.SetValue("FMaterialId", hOverTabelDef["MaterialId"]);
                        this.Model.SetValue("FEquipmentId", hOverTabelDef["EquipmentId"]);
                        var hOverTabelDefDetails = hOverTabelDef["HandOverTableDefDetail"] as DynamicObjectCollection;
                        // row counts the rows created so far and serves as the index for every
                        // SetValue in the loop.
                        int row = 0;
                        string fRowID = "";
                        var colControl = this.View.GetControl<EntryGrid>("FHandOverTableDetail");
                        //设置录入焦点在第1行第1列
                        JSONObject param = new JSONObject();
                        param["colKey"] = "FItemNumber".ToUpper();
                        colControl.InvokeControlMethod("Focus", param);//Grid控件定位行列

                        colControl.SetFocusRowIndex(0);//设置当前行

                        // Items are ordered by group Id, with ungrouped items first via
                        // long.MinValue; OrderBy is stable, so items in the same group keep their
                        // definition order.
                        foreach (var item in hOverTabelDefDetails.OrderBy(item =>
                        {
                            if (item["ItemGroupId"] == null)
                            {
                                return long.MinValue;
                            }
                            return Convert.ToInt64((item["ItemGroupId"] as DynamicObject)["Id"]);
                        }))
                        {
                            this.Model.CreateNewEntryRow("FHandOverTableDetail");
                            // FROWID is the 1-based position padded to five digits, so the third
                            // row gets 00003.
                            fRowID = (row + 1).ToString("D5");
                            this.Model.SetValue("FItemGroupId", item["ItemGroupId"], row);
                            this.Model.SetValue("FITEMNUMBER", item["ITEMNUMBER"], row);
                            this.Model.SetValue("FITEMNAME", item["ITEMNAME"], row);
                            this.Model.SetValue("FITEMVALUETYPE", item["ITEMVALUETYPE"], row);
                            this.Model.SetValue("FITEMDEFAULTVALUETYPE", item["ItemDefaultValueType"], row);
                            // The hand-over value starts from the item's default code, so a date
                            // item with code 2 opens with today's date.
                            this.Model.SetValue("FHANDOVERVALUE", GetDefaultValue(Convert.ToInt32(item["ItemDefaultValueType"])), row);
                            this.Model.SetValue("FReferenceValue", item["ReferenceValue"], row);
                            this.Model.SetValue("FOptionalValue", item["OptionalValue"], row);
                            this.Model.SetValue("FROWID", fRowID, row);
                            this.Model.SetValue("FROWEXPANDTYPE", 0, row);
                            row++;
                        }
                        this.View.UpdateView();
                    }
                }
            }
            //如果交接值改变
            else if (StringUtils.EqualsIgnoreCase(e.Field.Key, "FHandOverValue"))
            {
                // Only text (1) and numeric (5) items are edited in the grid cell, so only they
                // copy the typed value to FAcceptValue here; other types get both values from the
                // popup callback.
                int itemValueType = Convert.ToInt32(this.Model.GetValue("FItemValueType", e.Row));
                //格子控件输入数值、输入文本值
                if (itemValueType == 1 || itemValueType == 5)
                {
                    this.Model.SetValue("FAcceptValue", this.Model.GetValue("FHandOverValue", e.Row), e.Row);
                }
            }
        }
        /// <summary>
        /// 行点击或者双击时触发
        /// </summary>
        /// <param name="e"></param>
        private void DoEntityRowClick(EntityRowClickEventArgs e)
        {
            //已确认，已作废的不可以编辑
            if (StringUtils.EqualsIgnoreCase(this.Model.GetValue("FDOCUMENTSTATUS").ToString(), "C") || StringUtils.EqualsIgnoreCase(this.Model.GetValue("FCancelStatus").ToString(), "B"))
            {
                return;
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "FHandOverTableDetail"))
            {
                string focusFieldKey = this.View.Model.GetEntryCurrentFieldKey("FHandOverTableDetail");
                // The popup opens only when the hand-over value cell has focus; the focused key is
                // compared in upper case.
                if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(focusFieldKey) && focusFieldKey == "FHandOverValue".ToUpper())
                {
                    int itemValueType = Convert.ToInt32(this.Model.GetValue("FITEMVALUETYPE", e.Row));
                    string fOptionalValue = (this.Model.GetValue("FOPTIONALVALUE", e.Row) ?? "").ToString();

                    //如果输入类型不是1"输入文本",5"输入数值"，则需要弹窗; 或者弹窗类型是输入下拉框

                    if (itemValueType != 1 && itemValueType != 5 && (itemValueType != 6 || !ObjectUtils.IsNullOrEmptyOrWhiteSpace(fOptionalValue)))
                    {
                        DynamicFormShowParameter param = new DynamicFormShowParameter
                        {
                            FormId = "JALMEREN_TypeInputForm"
                        };
                        // All parameters travel as strings; TypeInputEditor converts the type
                        // codes back to integers and builds its input field from them.
                        param.CustomParams.Add("RowIndex", e.Row.ToString());
                        param.CustomParams.Add("ItemValueType", itemValueType.ToString());
                        param.CustomParams.Add("ItemDefaultValueType", this.Model.GetValue("FITEMDEFAULTVALUETYPE", e.Row).ToString());
                        param.CustomParams.Add("ItemDefaultValue", GetDefaultValue(Convert.ToInt32(this.Model.GetValue("FITEMDEFAULTVALUETYPE", e.Row))));
                        param.CustomParams.Add("ItemOptionValue", fOptionalValue);
                        this.View.ShowForm(param, formResult =>
                        {
                            // A null ReturnData leaves the row untouched. FAcceptValue is set here
                            // directly because the FHandOverValue branch of DataChanged copies
                            // only for types 1 and 5.
                            if (formResult.ReturnData != null)
                            {
                                this.Model.SetValue("FHandOverValue", formResult.ReturnData, e.Row);
                                this.Model.SetValue("FAcceptValue", formResult.ReturnData, e.Row);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 实体控件行点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            // Single and double clicks share one handler.
            DoEntityRowClick(e);
        }

        /// <summary>
        /// 实体行控件双击事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            base.EntityRowDoubleClick(e);
            DoEntityRowClick(e);
        }
        #endregion 后台事件
    }
}
