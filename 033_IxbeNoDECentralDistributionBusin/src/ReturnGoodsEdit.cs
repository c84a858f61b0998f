/*
 * Keeps a return bill's currencies and exchange rate consistent and opens a price lookup from its
 * entry toolbar. A new bill that was not copied gets its default currencies and exchange rate type
 * through SetDefault, which then calls SetExchangeRate. Later edits to either currency, the rate
 * type or the application date recompute only the rate, while a change of application organization
 * reruns the defaults. The TBSEARCHPRICE entry button calls ShowCover, which opens
 * DE_SCMS_AllotPriceList and passes, when known, the current entry row's material, the application
 * organization, the dispatch organization and the application date.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;
using IxbeNo.Core.SCM.Args;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class ReturnGoodsEdit : AbstractCYBillPlugIn
    {
        public override void AfterCreateModelData(EventArgs e)
        {
            // Copied bills skip the defaults and keep the currency fields brought over from the
            // source bill.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW && View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                SetDefault();
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // Field keys are upper-cased, so the cases below match whatever casing the metadata
            // uses.
            switch (e.Field.Key.ToUpper())
            {
                case "FCURRENCYID":
                case "FCURRENCYIDBASE":
                case "FEXCHANGETYPEID":
                case "FAPPDATE":
                    SetExchangeRate();
                    break;
                case "FAPPLICATIONORGID":
                    // A new application organization can mean a new local currency, so the
                    // defaults are derived again and SetDefault refreshes the rate.
                    SetDefault();
                    break;
            }
            base.DataChanged(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            // Copied new bills skipped SetDefault, so this lookup is what gives them a rate for
            // their carried currencies and date.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                SetExchangeRate();
            }
        }

        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSEARCHPRICE":
                    ShowCover("DE_SCMS_AllotPriceList");
                    break;
            }
        }
        /// 默认币别、汇率体系与汇率
        private void SetDefault()
        {
            GetLocalCurrencyArgs getLocalCurrencyArgs = new GetLocalCurrencyArgs("1", "FApplicationOrgId", "FExchangeTypeId", "FCurrencyIdBase", "FCurrencyId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, getLocalCurrencyArgs);
            SetExchangeRate();
        }

        /// <summary>
        /// Looks up the rate from FCurrencyId to FCurrencyIdBase for the rate type on FAppDate. If
        /// any of the three fields is empty it returns and leaves FExchangeRate unchanged. FAppDate
        /// must hold a date, since casting null to DateTime throws.
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject currency = (DynamicObject)this.View.Model.GetValue("FCurrencyIdBase");
            DynamicObject exchangeType = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            DynamicObject orgCurrency = (DynamicObject)this.View.Model.GetValue("FCurrencyId");
            if (currency == null || exchangeType == null || orgCurrency == null)
            {
                return;
            }
            long currencyId = Convert.ToInt64(currency["Id"]);
            int rateTypeId = Convert.ToInt32(exchangeType["Id"]);
            long orgCurrencyId = Convert.ToInt64(orgCurrency["Id"]);
            DateTime appDate = (DateTime)this.View.Model.GetValue("FAppDate");
            // Equal currencies need no lookup: for example, both ids 7 give a rate of 1 and leave
            // the editor's scale as it was.
            if (currencyId == orgCurrencyId)
            {
                View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            KeyValuePair<decimal, int> exchangeRateAndDecimal = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, orgCurrencyId, currencyId, rateTypeId, appDate, appDate);
            View.Model.SetValue("FExchangeRate", exchangeRateAndDecimal.Key);
            // The returned Value is the rate's number of decimal places, so a Value of 6 makes the
            // editor show six decimals.
            View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchangeRateAndDecimal.Value);
        }

        #region 物料查询价目
        /// <summary>
        /// Opens formID as a single-select child of this page, with filter values taken from the
        /// current FEntity row. Zero ids and an empty date text are left out, so the lookup gets
        /// only known criteria. Without a current row the form opens with no custom parameters.
        /// </summary>
        private void ShowCover(string formID)
        {
            int rowIndex;
            DynamicObject rowData;
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.MultiSelect = false;
            showParameter.ParentPageId = base.View.PageId;
            showParameter.FormId = formID;
            if (base.Model.TryGetEntryCurrentRow("FEntity", out rowData, out rowIndex))
            {
                long materialID = Convert.ToInt32(rowData["MaterialId_id"]);
                long ordOrgID = Convert.ToInt32((base.Model.DataObject["ApplicationOrgId"] as DynamicObject)["Id"]);
                long origOrgID = Convert.ToInt32(rowData["FDispatchOrgId_id"]);
                string date = (base.Model.GetValue("FAppDate")).ToString();
                if (materialID != 0)
                {
                    showParameter.CustomParams.Add("MaterialID", materialID.ToString());
                }
                if (ordOrgID != 0)
                {
                    showParameter.CustomParams.Add("ReqOrgID", ordOrgID.ToString());
                }
                if (origOrgID != 0)
                {
                    showParameter.CustomParams.Add("DistributionOrgId", origOrgID.ToString());
                }
                if (date != "")
                {
                    showParameter.CustomParams.Add("ApplicationDate", date);
                }
            }
            View.ShowForm(showParameter, new Action<FormResult>(this.AfterShowLock));
        }
        protected void AfterShowLock(FormResult result)
        {

        }
        #endregion

    }
}
