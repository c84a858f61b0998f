/*
 * Keeps the agreement bill's currency and exchange-rate type in step with its use organization.
 * The default is applied when a bill is newly created in the default way. It is applied again each
 * time FUseOrgId changes. Both paths go through one private helper, which passes the organization,
 * exchange-type and currency field keys to DECommon.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [System.ComponentModel.Description("协议管理插件")]
    public class CRMAgreeManageEdit : AbstractCYBillPlugIn
    {
        #region 界面事件

        /// <summary>
        /// 创建新数据包时触发,用于设置新单据的一些默认值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // Bills created any other way keep the currency and exchange type they arrive with,
            // because this plugin does not set them.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                SetDefLocalCurrencyAndExchangeType();
            }
        }

        /// <summary>
        /// 界面数据模型的属性值发生变化后触发
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Field keys are upper-cased before matching, so every case label must be written in
            // upper case.
            switch (e.Field.Key.ToUpper())
            {
                case "FUSEORGID":
                    SetDefLocalCurrencyAndExchangeType();
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 本地函数
        /// <summary>
        /// 设置结算币别，汇率类型为默认值
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            //组织本位币
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FUseOrgId", "FExchangeTypeId", "FCurrencyId");
        }
        #endregion
        }
    }
