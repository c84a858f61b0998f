/*
 * Lets the user pick one bulk-editable field of the parent bill, edit its value in an embedded
 * child form, and hand the chosen key and value back to the parent. OnInitialize loads the parent
 * form's metadata, fills the FCombo drop-down with the eligible fields sorted by caption, and
 * remembers the first one. AfterBindData and DataChanged then embed a child form in FPanel for the
 * selected key through AddCtrlForm, which tracks that child by the page id in _fieldPageid. On
 * FOK, after a Yes/No confirmation, the value is read from the child form and returned in a
 * CardEditFieldReturnInfo; FCANCEL returns a canceled result.
 */
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using System.Linq;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{

    /// <summary>
    /// CRM会员卡(客户卡)修改内容插件
    /// </summary>
    public class CRMGuestCardFieldEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Fields that passed the eligibility checks in OnInitialize, kept in metadata order, not
        /// in sorted order.
        /// </summary>
        private List<Field> _lstFields = new List<Field>();

        /// <summary>
        /// 表单元数据
        /// </summary>
        FormMetadata metadata;

        /// <summary>
        /// 下拉框选择的值
        /// </summary>
        private string selectedFielKey;

        /// <summary>
        /// Loads the metadata of the parent view's bill form, so that field flags and layout
        /// appearances can be checked and the FOK handler can resolve the selected key to a field.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            //初始化
            metadata = MetaDataServiceHelper.Load(this.View.Context, View.ParentFormView.BillBusinessInfo.GetForm().Id, true) as FormMetadata;
            string title =string.Format("修改会员卡信息", new object[0]);         
            LocaleValue titleCaption = new LocaleValue();
            titleCaption.Add(new KeyValuePair<int, string>(this.Context.UserLocale.LCID, title));
            View.SetFormTitle(titleCaption);

                       
            List<EnumItem> entity = new List<EnumItem>();
            foreach (var f in metadata.BusinessInfo.GetFieldList())
            {

                //可批量修改字段标志：位按位与之后为1（即控制字段值==控制标志值）
                if ((f.FunControl & Field.FUNCONTROL_BULK_EDIT) == Field.FUNCONTROL_BULK_EDIT)
                {
                    var appearance = metadata.GetLayoutInfo().GetAppearance(f.Key);
                    // Because && binds tighter than ||, a field with no appearance in the layout
                    // is accepted without further checks. Otherwise its appearance needs bit 128
                    // set in Visible and bit 2 clear in Locked.
                    if (appearance == null || (appearance.Visible&128)==128 && (appearance.Locked&2) != 2)
                    {
                        _lstFields.Add(f);
                        EnumItem item = new EnumItem();
                        item.Value = f.Key;
                        item.Caption = f.Name;
                        entity.Add(item);
                        continue;
                    }
                }
            }

            // The list is sorted by the caption in the user's locale, and the first item becomes
            // the default. For example, captions "B" then "A" make "A"'s key the default. If no
            // field qualifies, selectedFielKey stays null and the combo gets an empty list.
            entity = entity.OrderBy(p => p.Caption[this.View.Context.UserLocale.LCID]).ToList();
            if (entity.Count != 0)
            {
                this.selectedFielKey = entity.FirstOrDefault().Value;
            }
            this.View.GetControl<ComboFieldEditor>("FCombo").SetComboItems(entity);
        }

        /// <summary>
        /// Runs only when OnInitialize found a default key: it embeds the editor for that key, then
        /// shows the same key in FCombo.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            //初始化的时候，默认选中编辑的ctrl
            if (!StringUtils.IsEmpty(this.selectedFielKey))
            {
                AddCtrlForm(this.selectedFielKey);
                Model.SetValue("FCombo", this.selectedFielKey);
                this.View.UpdateView("FCombo");

            }
            base.AfterBindData(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            if (e.Field.Key == "FCombo")
            {
                // The key is recorded before the editor is rebuilt, so a later FOK resolves the
                // field that matches the embedded child form.
                this.selectedFielKey = e.NewValue.ToString();
                AddCtrlForm(e.NewValue.ToString());
            }
        }

        /// <summary>
        /// Page id of the child form currently embedded in FPanel; it is empty before the first
        /// AddCtrlForm and gets a new GUID on each call.
        /// </summary>
        private string _fieldPageid = string.Empty;


        private void AddCtrlForm(string strKey)
        {
            // Any previously embedded child is closed first, and SendDynamicFormAction passes that
            // close on, so only the newest editor occupies FPanel. If the lookup finds no view,
            // nothing is closed.
            IDynamicFormView view = this.View.GetView(_fieldPageid);
            if (view != null)
            {
                view.Close();
                View.SendDynamicFormAction(view);
            }
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_ChangeFieldContent";
            showParameter.ParentPageId = View.OpenParameter.PageId;
            showParameter.OpenStyle.ShowType = ShowType.EmbedIntoControl;
            showParameter.OpenStyle.TagetKey = "FPanel";
            _fieldPageid = Guid.NewGuid().ToString();
            showParameter.PageId = _fieldPageid;
            // ChangeFieldContent reads these three keys. FPKValue comes from this view's
            // FGuestCardId open parameter; if that parameter is missing, the ToString call throws.
            showParameter.CustomParams.Add("FormId", View.ParentFormView.BillBusinessInfo.GetForm().Id);
            showParameter.CustomParams.Add("FieldKey", strKey);
            showParameter.CustomParams.Add("FPKValue", View.OpenParameter.GetCustomParameter("FGuestCardId").ToString());
            View.ShowForm(showParameter);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key)
            {
                case "FOK":

                    // The field is resolved when the button is clicked, so the confirmation
                    // callback uses the key that was selected at that moment.
                    Field field = metadata.BusinessInfo.GetField(selectedFielKey);
                    this.View.ShowMessage(ResManager.LoadKDString("您确定要对所选字段进行修改？", "002014030004369", SubSystemType.BOS, new object[0]),
                        MessageBoxOptions.YesNo, (MessageBoxResult cfm) =>
                    {
                        if (cfm == MessageBoxResult.Yes)
                        {
                            // The value is read by the field's PropertyName, not its key, from the
                            // data object of the child form found through _fieldPageid.
                            object fieldValue = this.View.GetView(this._fieldPageid).Model.DataObject[field.PropertyName];
                            
                            View.ReturnToParentWindow(new FormResult(new CardEditFieldReturnInfo(false, this.selectedFielKey, fieldValue)));
                            View.Close();
                        }
                    });

                    break;
                case "FCANCEL":
                    // A canceled result carries an empty key and an empty string as the value.
                    View.ReturnToParentWindow(new FormResult(new CardEditFieldReturnInfo(true, "", "")));
                    View.Close();
                    break;
                default:
                    break;
            }
        }
    }
}
