/*
 * Drives a bill form that maps a chosen original-bill type to reconciliation fields. The type
 * value picks a bill form key and three default field keys, and the chosen form's field list
 * becomes the options of the FOriginalBillFiled combo. The FFilterItems entry is rebuilt with one
 * row per enum value read from the database. On a new bill or a type change, the rows are rebuilt
 * first and the three defaults are then written into rows 0 to 2; a saved bill keeps its rows and
 * only has its combo options reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("生成支付流水对账配置表单插件")]
    public class CreatePayConfigEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// GetFilterFiledsKey has to run before FillFilterFieldData because it also sets strvar,
        /// which FillFilterFieldData writes into the rows when newBill is true.
        /// </summary>
        public override void AfterBindData(System.EventArgs e)
        {     
            var type = this.View.Model.GetValue("FOriginalBillType").ToString();
            if(this.View.OpenParameter.Status== Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW)
            {
                // FFilterItems is rebuilt before the defaults are written, since the defaults go
                // into rows 0 to 2 of the rows created here.
                this.SetDefaultBalanceField();
                this.FillFilterFieldData(GetFilterFiledsKey(type), true);
            }
            else
            {
                // For a saved bill the stored row values are kept (newBill is false) and only the
                // combo options are reloaded for the stored type.
                this.FillFilterFieldData(GetFilterFiledsKey(type), false);
            }
            base.AfterBindData(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                // A new type discards the existing rows and writes that type's defaults, because
                // the default for newBill is true; e.g. switching to "20" puts FOrderTime,
                // FBusinessReceivable and FOrderNo into rows 0, 1 and 2.
                case "FOriginalBillType":
                    this.SetDefaultBalanceField();
                    this.FillFilterFieldData(GetFilterFiledsKey(e.NewValue.ToString()));
                    break;
            }
        }

        /// <summary>
        /// 根据选择单据类型获取对应的标识字段对应的表单Key
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetFilterFiledsKey(string type)
        {
            string filterFiledsKey = string.Empty;
            // Besides returning the form key, each case overwrites strvar with that bill's time,
            // amount and number field keys, in that order; an unmatched type returns an empty
            // string and leaves strvar as it was.
            switch (type)
            {
                //微信原始账单
                case "1":
                    filterFiledsKey = "JALMEREN_TALNOVEL_WeChatOriginalList";
                    this.strvar[0] = "FTradingTime";//默认为交易时间
                    this.strvar[1] = "FTotelAmount";//默认为订单金额
                    this.strvar[2] = "FWeChatOrderNumber";//默认为交易单号 
                    break;
                //支付宝原始账单 
                case "5":
                    filterFiledsKey = "JALMEREN_TALNOVEL_AlipayOriginalList";
                    this.strvar[0] = "FCompleteTime";//默认为交易时间
                    this.strvar[1] = "FOrderAmount";//订单金额
                    this.strvar[2] = "FAliOrderNumber";//交易单号
                    break;
                // 美团收货宝原始账单
                case "10":
                    filterFiledsKey = "JALMEREN_TALNOVEL_MTSHOriginalList";
                    this.strvar[0] = "FPayTime";  // 交易时间
                    this.strvar[1] = "FOriginalPrice";//原价
                    this.strvar[2] = "FBusinissOrderNo";//商户订单号
                    break;
                // 美团团购卷原始账单
                case "15":
                    filterFiledsKey = "JALMEREN_TALNOVEL_MTTGJOriginalList";
                    this.strvar[0] = "FCheckJuantime";//交易时间
                    this.strvar[1] = "FTgjPrice";//订单金额
                    this.strvar[2] = "FTgjCode";//消费码
                    break;
                // 美团外卖- 账单
                case "20":
                    filterFiledsKey = "JALMEREN_MTTakeAwayBill";
                    this.strvar[0] = "FOrderTime";  //交易时间
                    this.strvar[1] = "FBusinessReceivable";// 订单金额
                    this.strvar[2] = "FOrderNo";//交易单号
                    break;
                // 饿百配送-账单
                case "25":
                    filterFiledsKey = "JALMEREN_ELMTakeAwayBill";
                    this.strvar[0] = "FOrderTime";  //交易时间
                    this.strvar[1] = "FSettlementAmount";// 订单金额
                    this.strvar[2] = "FOrderNo";//交易单号
                    break;
            }
            return filterFiledsKey;
        }
        /// <summary>
        /// Holds the default time, amount and number field keys at index 0, 1 and 2. It is shared
        /// state that GetFilterFiledsKey overwrites and FillFilterFieldData reads, so its contents
        /// follow the last type looked up.
        /// </summary>
        private string[] strvar = new string[3] { "FTradingTime", "FTotelAmount", "FMerchantOrderNo" };
        /// <summary>
        /// 动态加载原始账单单据对应的 标识字段、余额账户标识下拉框的值
        /// </summary>
        private void FillFilterFieldData(string filterFiledsKey, bool newBill = true)
        {
            // 加载原始账单类型单据表单     
            var metaData = MetaDataServiceHelper.GetFormMetaData(this.Context, filterFiledsKey);
            var fieldList = metaData.BusinessInfo.GetFieldList();
            var enumItem = new List<EnumItem>();
            // Every field of the loaded form becomes one combo option whose id and value are the
            // field key and whose caption is the field name.
            foreach (Field field in fieldList)
            {
                EnumItem item = new EnumItem();
                item.EnumId = field.Key;
                item.Value = field.Key;
                item.Caption = new LocaleValue(field.Name.ToString());
                enumItem.Add(item);
            }

            if(newBill)
            {
                // Writes strvar[i] into row i; for type "1" this sets FTradingTime, FTotelAmount
                // and FWeChatOrderNumber in rows 0, 1 and 2.
                for (var i = 0; i < this.strvar.Count(); i++)
                {
                    this.View.Model.SetValue("FOriginalBillFiled", this.strvar[i], i);
                }
            }
            this.View.UpdateView("FFilterItems");
            // The options are applied through the editor fetched for row 0, after the entry view
            // has been refreshed.
            this.View.GetFieldEditor<ComboFieldEditor>("FOriginalBillFiled", 0).SetComboItems(enumItem);
        }

        /// <summary>
        /// 设置余额账户标识默认值
        /// </summary>
        private void SetDefaultBalanceField()
        {
            // Reads the values of one enum definition whose FINVALID is 0, sorted by value, to
            // seed the balance-account column.
            string sql = @"SELECT FVALUE FROM T_META_FORMENUMITEM  WHERE FID = '571c65fc-47c7-480d-bcd0-48f372000d74' AND FINVALID = 0 order by FVALUE";
            var result = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, sql);
            // Existing rows are cleared first so that counter i matches the index of each row
            // created below; if there are no enum values, the entry is left empty.
            this.View.Model.DeleteEntryData("FFilterItems");
            var i = 0;
            foreach (var item in result)
            {
                this.View.Model.CreateNewEntryRow("FFilterItems");
                this.View.Model.SetValue("FBalanceAccountFiled", item["FVALUE"].ToString(), i);  //第i行   // 余额账户标识
                i++;
            }
            this.View.UpdateView("FFilterItems");
        }

    }
}
