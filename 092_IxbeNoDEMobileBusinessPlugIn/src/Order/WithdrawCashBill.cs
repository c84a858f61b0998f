/*
 * Fills in defaults on a bill for withdrawing from an account balance: currency, exchange type,
 * exchange rate and paying organization. New bills that are not copies get their currency,
 * exchange type and rate when they are created. The paying organization comes from an approved,
 * non-forbidden store order setting that matches the account type, the withdrawing organization
 * and the department. DataChanged repeats that lookup whenever one of its inputs changes.
 * SetExchangeRate recomputes the rate from the currency fields and the date that the other steps
 * and the user set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Log;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.Core;
using IxbeNo.DE.Mobile.ServiceHelper;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("账户余额提现单插件")]
    public class WithdrawCashBill : AbstractBillPlugIn
    {

        /// <summary>
        /// Copied bills keep their copied currency and rate; only a fresh new bill gets defaults.
        /// </summary>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW && this.View.OpenParameter.CreateFrom != CreateFrom.CopyCreate)
            {
                SetDefault();
            }
        }

        private void SetChargeType()
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendLine("select a.FENUMID,a.FVALUE,b.FCAPTION from T_META_FORMENUMITEM a ");
            sql.AppendLine(" inner join T_META_FORMENUMITEM_L b on a.FENUMID=b.FENUMID ");
            sql.AppendLine(" where a.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' and a.FENUMID in ('20c345e3-fb84-4fee-9084-a0472e3632c5','1a69c6c9-1338-45fe-b2ad-dcda55a7df98')");
            sql.AppendLine(" and a.FINVALID='0' ");
            sql.AppendLine(" order by a.FSEQ asc");

            DynamicObjectCollection ChargeDyc = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString(), null, null, System.Data.CommandType.Text, new SqlParam[] { });
            List<EnumItem> enumItems = new List<EnumItem>();
            EnumItem enumItem;
            foreach (DynamicObject charge in ChargeDyc)
            {
                enumItem = new EnumItem();
                enumItem.EnumId = charge["FENUMID"].ToString();
                enumItem.Value = charge["FVALUE"].ToString();
                enumItem.Caption = new LocaleValue(charge["FCAPTION"].ToString());
                enumItems.Add(enumItem);
            }

            View.GetFieldEditor<ComboFieldEditor>("FDrawCashAccType", -1).SetComboItems(enumItems);
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.View.Model.SetValue("FDrawCashAccType", "0");
            }
            this.View.UpdateView("FDrawCashAccType");
        }
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A bill whose paying organization is still empty has it set to 0 before the lookup,
            // so an unmatched lookup leaves 0 in the field.
            if (this.View.Model.GetValue("FPayOrgId") == null)
            {
                this.View.Model.SetValue("FPayOrgId", 0);
                SetPayOrgId();
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FWITHDRAWCASHORGID":  //提现经营组织
                case "FWITHDRAWCASHDEPTID":   //提现经营部门
                case "FDRAWCASHACCTYPE":   //账户类型
                    // Resetting first means that when the new combination has no matching setting,
                    // the field does not keep the organization found for the old one.
                    this.View.Model.SetValue("FPayOrgId", 0);
                    SetPayOrgId();
                    break;
                // A new settlement organization re-derives currency and exchange type, and through
                // SetDefault also the rate.
                case "FSETTLEORGID":
                    SetDefault();
                    break;
                case "FLOCALCURRID":
                case "FEXCHANGETYPEID":
                case "FCURRENCYID":
                case "FDATE":
                    // Any input of the rate lookup changing recomputes the rate.
                    SetExchangeRate();
                    break;
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
        }

        private void SetPayOrgId()
        {
            string drawCashAccType = Convert.ToString(this.View.Model.GetValue("FDrawCashAccType"));
            var drawCashAppDept = this.View.Model.GetValue("FWithdrawCashOrgId") as DynamicObject;
            var drawCashAppDep = this.View.Model.GetValue("FWithdrawCashDeptId") as DynamicObject;

            // With no account type or no withdrawing organization the lookup is skipped and the
            // field keeps its current value.
            if (string.IsNullOrEmpty(drawCashAccType))
            {
                return;
            }
            if (drawCashAppDept == null)
            {
                return;
            }

            long lDrawCashAppDeptId = Convert.ToInt64(drawCashAppDept["Id"]);
            // A missing department is matched as 0, e.g. organization 100 with no department looks
            // for entries with FAPPLYORGID = 100 and FAPPLYDEPID = 0.
            long lDrawCashAppDepId = drawCashAppDep == null ? 0 : Convert.ToInt64(drawCashAppDep["Id"]);

            var soSetSql = new StringBuilder();
            soSetSql.AppendLine("select");
            soSetSql.AppendLine("sos.FAllowToWithdraw,");
            soSetSql.AppendLine("sos.FPayOrgId");
            soSetSql.AppendLine("from T_SCMS_StoreOrderSet sos");
            soSetSql.AppendLine("left join T_SCMS_StoreOrderSetEntry sose on sos.FID = sose.FID");
            soSetSql.AppendLine("where sos.FDOCUMENTSTATUS = 'C' and sos.FFORBIDSTATUS = 'A'");
            // Both ids are Int64 values formatted into the text, while the account type is passed
            // as the @AccountType parameter.
            soSetSql.AppendLine(string.Format(" and sos.FACCOUNTTYPE = @AccountType and sose.FAPPLYORGID = {0} and sose.FAPPLYDEPID = {1}", lDrawCashAppDeptId, lDrawCashAppDepId));

            DynamicObjectCollection cashBillRes = DBUtils.ExecuteDynamicObject(this.Context, soSetSql.ToString(), null, null, System.Data.CommandType.Text, new SqlParam[] { new SqlParam("@AccountType", KDDbType.String, drawCashAccType) });
            // Only the first returned row counts, and only when its FAllowToWithdraw is '1'; with
            // no row or any other value the paying organization stays as it was, which is 0 after
            // the callers' reset.
            if (cashBillRes.Count > 0
                && cashBillRes[0]["FAllowToWithdraw"] != null
                && cashBillRes[0]["FAllowToWithdraw"].ToString() == "1")//允许提现
            {
                long lPayOrgId = Convert.ToInt64(cashBillRes[0]["FPayOrgId"]);
                this.View.Model.SetValue("FPayOrgId", lPayOrgId);
            }
        }
        /// <summary>
        /// 设置汇率和币种
        /// </summary>
        private void SetDefault()
        {
            // Passes the keys of this bill's settlement organization, exchange type, local
            // currency and currency fields to the shared SCM helper; SetExchangeRate then reads
            // those fields.
            GetLocalCurrencyArgs getLocalCurrencyArgs = new GetLocalCurrencyArgs("1", "FSettleOrgId", "FExchangeTypeId", "FLocalCurrId", "FCurrencyId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, getLocalCurrencyArgs);
            SetExchangeRate();
        }

        /// <summary>
        ///根据币别+汇率类型+日期获取汇率值并赋值
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject localCurrDynamic = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            DynamicObject exchangeTypeDynamic = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            DynamicObject currencyDynamic = (DynamicObject)this.View.Model.GetValue("FCurrencyId");
            // If any of the three currency fields is empty, the rate is left unchanged.
            if (localCurrDynamic == null || exchangeTypeDynamic == null || currencyDynamic == null) return;
            int iSettleCurrLocalId = Convert.ToInt32(localCurrDynamic["Id"]);
            int iExchangeTypeId = Convert.ToInt32(exchangeTypeDynamic["Id"]);
            int iCurrencyId = Convert.ToInt32(currencyDynamic["Id"]);
            DateTime dtDate = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : Convert.ToDateTime(this.View.Model.GetValue("FDate"));
            // Same local and transaction currency, or no date, gives rate 1 without a lookup, e.g.
            // local currency id 1 with currency id 1 sets 1.
            if (iSettleCurrLocalId == iCurrencyId || dtDate == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The returned pair holds the rate as Key and its number of decimal places as Value,
            // looked up for the single day dtDate.
            KeyValuePair<decimal, int> dExchangeRate = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, iCurrencyId, iSettleCurrLocalId, iExchangeTypeId, dtDate, dtDate);
            this.View.Model.SetValue("FExchangeRate", dExchangeRate.Key);
            // The rate editor's display scale follows the returned decimals, e.g. a Value of 4
            // shows the rate to four places.
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(dExchangeRate.Value);

        }
    }
}
