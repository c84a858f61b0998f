/*
 * Configures the form for points-redemption settings. When a new record is created and whenever
 * the using organization changes, it fills the default local currency and exchange type for that
 * organization. Forbidding is cancelled when the shared schema check on the redemption-scheme
 * column reports a blocking result. Before saving, each coupon-package entry row must name a
 * package, and no package may appear twice. Before a coupon-package or coupon lookup opens, the
 * list filter is set so that only matching records are offered.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper.CRM;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [System.ComponentModel.Description("积分兑换设置表单插件")]
    public class CRMConvertIntegralEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 初始化数据包过后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // The currency and exchange-type defaults are filled only when CreateFrom is 0.
            // Records created any other way skip this step and keep whatever the creation path
            // supplied.
            if (this.View.OpenParameter.CreateFrom == 0)
            {
                this.SetDefLocalCurrencyAndExchangeType();
            }
        }
       
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The field key is upper-cased so the match does not depend on how the key is cased.
            // Each change of the using organization recomputes the dependent currency and exchange
            // type.
            switch (e.Field.Key.ToUpper())
            {
                //使用组织
                case "FUSEORGID":
                    {
                        this.SetDefLocalCurrencyAndExchangeType();
                    }
                    break;
            }
        }
        
        /// <summary>
        /// 表单工具栏以及菜单点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                //禁用方案
                case "TBFORBID":
                    {
                        // The shared helper receives the table, the column that refers to this
                        // scheme and a display name. Its boolean result is stored directly in
                        // Cancel, so a true result stops the forbid action.
                        e.Cancel = this.ValidateSchemaInBill("T_CRM_SetConvertIntegral", "FCONVERTINTEGRALSCHEME", "积分兑换方案");
                        break;
                    }
            };
        }
        
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                //反审核
                case "TBREJECT":
                    {
                        
                        // After an unaudit finishes, the view is reloaded so that the status and
                        // locked fields reflect the stored record.
                        this.View.Refresh();
                        break;
                    }
            };
        }

        /// <summary>
        /// 设置本位币和汇率类型
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            //获取使用组织
            var _useorgid = this.View.Model.GetValue("FUseOrgId");
            //根据使用组织获取对应的本位币和汇率类型
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FUseOrgId", "FExchangeTypeId", "FSettleCurrId");
        }

        /// <summary>
        /// 打开券包、优惠券F7时的过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // The original filter text is captured before either lookup branch assigns its own
            // filter string.
            string _filter = e.ListFilterParameter.Filter;
            if (_filter != "")
            {
                e.ListFilterParameter.Filter += " and ";
            }
            try
            {

                if (e.FieldKey.ToUpper() == "FCOUPONGROUPID")
                {
                    // For the coupon-package lookup, only records that are audited (C), not
                    // forbidden (A), of medium 2 and of kind 3 are listed.
                    var _filterF7 = "FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A'" +
                    "and FCOUPONMEDIUM = 2  and FCOUPONKIND='3' ";

                    e.ListFilterParameter.Filter = _filterF7;
                }
                if (e.FieldKey.ToUpper() == "FCOUPONID")
                {
                    // For the coupon lookup, the same status, medium and kind rules apply. In
                    // addition, the coupon must either not have reached its end time, have enable
                    // type 1 with the dynamic validity options set, or have enable type 2.
                    var _filterF7 = " FCOUPONMEDIUM='2' and FCOUPONKIND='3' and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' \r\n" +
                    "                    and (\r\n" +
                    "                    (FENABLETYPE = '1' and FENDTIME >= curdate())\r\n" +
                    "                    or (FENABLETYPE='1' and FRADIOVALIDTYPEGROUP='2' and FRADIODYNAMICDATEGROUP='1')\r\n" +
                    "                    or FENABLETYPE = '2') ";

                    e.ListFilterParameter.Filter = _filterF7;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message.ToString());
                throw;
            }

            base.BeforeF7Select(e);

        }

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {

            // Validation runs before the base handler. A failed check cancels the save and returns
            // without calling the base handler.
            if (!this.CheckEntityData())
            {
                e.Cancel = true;
                return;
            }

            base.BeforeSave(e);
        }
        /// <summary>
        /// 校验单据体内数据
        /// </summary>
        private bool CheckEntityData()
        {
            // Starts as valid and is set to false by the first empty row or by any duplicate
            // package that is found.
            bool _flagHave = true;
            //获取券包分录行数
            var cnt = this.Model.GetEntryRowCount("F_JALMEREN_CouponGroupEntity");

            List<int> numberList = new List<int>();
            if (cnt > 0)
            {
                for (int i = 0; i < cnt; i++)
                {
                    if (this.View.Model.GetValue("FCouponGroupId", i) != null)
                    {
                        int number = Convert.ToInt32((this.View.Model.GetValue("FCouponGroupId",i) as DynamicObject)["Id"]);
                        // Each package Id is compared against the Ids already seen. For example,
                        // Ids 5, 7, 5 show the duplicate message once, on the third row. The inner
                        // break leaves only the comparison, so the outer loop keeps scanning the
                        // remaining rows.
                        for(int j = 0;j< numberList.Count; j++)
                        {
                            if(numberList[j] == number)
                            {
                                this.View.ShowErrMessage("不能添加重复券包");
                                _flagHave = false;
                                break;
                            }
                            
                        }
                        // The Id is recorded even when it is a duplicate, so later rows are still
                        // compared against it.
                        numberList.Add(number);
                    }
                    else
                    {
                        // An empty package cell stops the scan at once, and the method reports the
                        // entries as invalid.
                        this.View.ShowErrMessage("券包不能为空");
                        _flagHave = false;
                        break;
                    }
                }
            }

            return _flagHave;
        }

    }
}
