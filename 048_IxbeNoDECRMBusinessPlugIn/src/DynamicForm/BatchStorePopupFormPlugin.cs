/*
 * Collects the parameters for a batch stored-value top-up of the guest cards selected in the
 * calling list and hands them back to the caller. OnLoad turns each selected list row into a grid
 * row. Changing a header field copies its display text into the matching column of every grid row,
 * so the grid previews what will apply. On confirm, the amount and password are checked and
 * returned with the FReceiptId and FWorkSpaceId values in a BatchStoreInfoPopupFormReturnInfo.
 * This form itself writes no records.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{
    /// <summary>
    /// 会员卡批量储值参数设置-弹出框表单插件
    /// </summary>
    [Description("会员卡批量储值参数设置-弹出框表单插件")]
    public class BatchStorePopupFormPlugin : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Expects the opener to pass the selected rows under "SelectedRows". Card number and name
        /// come from each row's Number and Name, and every row shows the current org's name.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            Entity entity_entry = this.View.Model.BillBusinessInfo.GetEntryEntity("FBatchStoreEntity");

            //视图的行数据源
            var selectRows = this.View.OpenParameter.GetCustomParameter("SelectedRows") as Kingdee.BOS.Core.List.ListSelectedRowCollection;
            ///把每一个行数据值添加到控件
            int index = 0;
            foreach (var item in selectRows)
            {
                DynamicObjectType type = entity_entry.DynamicObjectType;
                var row = new Kingdee.BOS.Orm.DataEntity.DynamicObject(type);
                row["FGuestCardNo"] = item.Number;//填充卡号
                row["FSerialNo"] = item.Name;//填充会员姓名
                row["FOrgId"] = Context.CurrentOrganizationInfo.Name;//填充开卡门店信息
                this.View.Model.CreateNewEntryRow(entity_entry, index, row);
                index++;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToLower())
            {
                case "freceiptid":
                    // The receipt picker hides entries whose FSETTLECATEGORY is '201'.
                    e.ListFilterParameter.Filter = "FSETTLECATEGORY!='201' ";
                    break;
            }
        }

        /// <summary>
        /// Maps a header field to its grid column and to the text to copy: the Name of a picked
        /// base data object, or the amount as a string. A cleared field copies an empty string, and
        /// other keys change nothing.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            bool ischange = true;
            string FCheckCea = string.Empty;
            string FText = string.Empty;
            switch (e.Key.ToLower())
            {
                case "fstoreorgid":
                    FCheckCea = "FOrgId";
                    FText = (View.Model.GetValue("FStoreOrgId") is DynamicObject) ?
                        ((DynamicObject)View.Model.GetValue("FStoreOrgId"))["Name"].ToString() :
                        string.Empty;
                    break;
                case "frealfillingamount":
                    FCheckCea = "FAmt";
                    FText = (View.Model.GetValue("frealfillingamount") != null)
                        ? View.Model.GetValue("frealfillingamount").ToString()
                        : string.Empty;
                    break;
                case "freceiptid":
                    FCheckCea = "FSettleTypeID";
                    FText = View.Model.GetValue("freceiptid") is DynamicObject ?
                        ((DynamicObject)View.Model.GetValue("freceiptid"))["Name"].ToString() :
                        string.Empty;
                    break;
                case "fworkspaceid":
                    FCheckCea = "FWorkSpace";
                    FText = View.Model.GetValue("fworkspaceid") is DynamicObject ?
                        ((DynamicObject)View.Model.GetValue("fworkspaceid"))["Name"].ToString() :
                        string.Empty;
                    break;
                default:
                    ischange = false;
                    break;
            }
            if (ischange)
            {
                SetEntity(FCheckCea, FText);
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The result starts as cancelled; only the OK path clears it. Cancel closes without
            // returning a result, and other keys do nothing.
            var returnInfo = new BatchStoreInfoPopupFormReturnInfo();
            returnInfo.IsCanceled = true;
            switch (e.Key.ToUpper())
            {
                case "FBTNCANCEL":
                    this.View.Close();
                    return;
                case "FBTNOK":
                    returnInfo.IsCanceled = false;
                    returnInfo.FReceiptId = View.Model.GetValue("FReceiptId") as DynamicObject;
                    returnInfo.FWorkSpaceId = View.Model.GetValue("FWorkSpaceId") as DynamicObject;
                    // The amount keeps its fraction, so 0.5 is stored as 0.5 and passes as above zero.
                    returnInfo.FRealFillingAmount = Convert.ToDecimal(View.Model.GetValue("FRealFillingAmount"));
                    if (returnInfo.FRealFillingAmount <= 0)
                    {
                        View.ShowErrMessage("储值金额必须大于0！");
                        return;
                    }
                    // An empty password field yields an empty string.
                    returnInfo.Password = Convert.ToString(View.Model.GetValue("FPassword"));
                    //密码核验
                    if (this.CheckPassword(Context.UserId, returnInfo.Password, "密码输入错误，请重新输入！") == false)
                    {
                        return;
                    }
                    var entryEntity = View.BillBusinessInfo.GetEntryEntity("FBatchStoreEntity");
                    var entryData = View.Model.GetEntityDataObject(entryEntity);
                    // With no grid rows, the click ends silently.
                    if (entryData.Count <= 0)
                        return;
                    // The result goes back to the parent only if the user answers OK to the
                    // warning. Cancel leaves the popup open for edits.
                    this.View.ShowWarnningMessage("储值操作保存即审核成功，请谨慎操作！"
                        , string.Format("确定后将生成{0}条储值记录，且不可取消，是否继续？", entryData.Count)
                        , MessageBoxOptions.OKCancel
                        , (CarryOperateResult) =>
                        {
                            if (CarryOperateResult == MessageBoxResult.OK)
                            {
                                this.View.ReturnToParentWindow(new FormResult(returnInfo));
                                this.View.Close();
                            }
                        });
                    break;
            }
        }


        /// <summary>
        /// Writes the same value into the given column of every grid row by row index, then
        /// refreshes that column once.
        /// </summary>
        private void SetEntity(string field, string value)
        {
            Entity entity_entry = this.View.Model.BillBusinessInfo.GetEntryEntity("FBatchStoreEntity");
            var obj = View.Model.GetEntityDataObject(entity_entry);
            for (int i = 0; i < obj.Count; i++)
            {
                this.View.Model.SetValue(field, value, i);
            }
            View.UpdateView(field);
        }
    }

    /// <summary>
    /// Result the parent receives through FormResult. IsCanceled false means the amount is above
    /// zero and the password passed the check.
    /// </summary>
    public class BatchStoreInfoPopupFormReturnInfo
    {
        public bool IsCanceled { get; set; }
        public decimal FRealFillingAmount { get; set; }
        public DynamicObject FReceiptId { get; set; }
        public DynamicObject FWorkSpaceId { get; set; }
        public string Password { get; set; }
    }
}
