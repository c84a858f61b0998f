/*
 * Bill plug-in for the food cost card. A new card is put in add-new status. After binding, a card
 * whose FCardStatus is "B" gets default currency and exchange type, and changing the sales org
 * applies those defaults again. Every save first sets the status to "A". After the save, the
 * card's Id goes to a service helper that updates POS sales bill data, and a failed update shows
 * an advisory error.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Core.PlugIn;
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.DynamicForm;
using System.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class CustomFoodCostCardEdit : AbstractBillPlugIn
    {
      

        public override void OnInitialize(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.InitializeEventArgs e)
        {
            base.OnInitialize(e);
         
        }

        public override void AfterCreateNewData(EventArgs e)
        {
            // Set before the base call, so later handlers already see the form in add-new status.
            View.OpenParameter.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
            base.AfterCreateNewData(e);
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // ToString() throws if FCardStatus is null, so the field must always hold a value.
            // Saved cards carry "A" (see BeforeSave), so only status-"B" cards are given defaults
            // here.
            if (View.Model.GetValue("FCardStatus").ToString() == "B")
            {
                SetDefault();
            }
        }


        //保存前修改卡别状态，并在下推POS销售单时判断该卡别是否已保存，避免重复下推
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // Written before the platform persists the record, so every stored card carries "A"
            // whatever status it was opened with.
            View.Model.SetValue("FCardStatus", "A");
            View.UpdateView("FCardStatus");//处理文本    FCardStatus 的显示

        }

        public override void DataChanged(DataChangedEventArgs e)
        { 
            // Upper-cased so the match does not depend on how the field key is cased in the
            // metadata.
            string fieldKey=e.Field.Key.ToUpper();
            switch (fieldKey)
            {
                case "FSALEORGID":
                    SetDefault();
                    break;                 
            }
            base.DataChanged(e);
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);

            DynamicObject FoodCostCard =View.Model.DataObject;            
            // This is the primary key of the card that was just saved, whatever the local name
            // suggests.
            long _orgId = Convert.ToInt64(FoodCostCard["Id"]);
            Boolean falg=ImportCustomerFoodServiceHelper.UpdatePOSSalesBillData(Context,_orgId);
            if (!falg)
            {
                View.ShowErrMessage(ResManager.LoadKDString(" 更新POS销售单异常，请检查原因","016035000000000", SubSystemType.SCM), "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 币别、汇率类型、非必录、默认给值
        /// </summary>
        private void SetDefault()
        {
            // Argument order follows GetLocalCurrencyArgs: org field, exchange type field, base
            // currency field, then settlement currency field.
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FApplicationOrgId", "FExchangeTypeId", "FBaseCurrId", "FSettleCurrID", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this as AbstractBillPlugIn, args);
        }
    }
}
