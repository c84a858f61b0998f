/*
 * Registers MarketingActivityValidator for this operation on the bill header. It also adds
 * FActiveType to the fields the server loads for the operation's entities. As a result, any code
 * that reads that field during the operation finds it loaded. The checks themselves are in the
 * validator class.
 */
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 营销活动管理--营销活动引用和释放
    /// </summary>
    [Description("营销活动管理")]
    public class MarketingActivityOperation : AbstractOperationServicePlugIn
    {

        #region OnAddValidators
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {

            MarketingActivityValidator validator = new MarketingActivityValidator();
            validator.AlwaysValidate = true;
            // EntityKey FBillHead points the validator at the bill header entity, not at entry
            // rows.
            validator.EntityKey = "FBillHead";

            e.Validators.Add(validator);
        }
        #endregion

        #region PreparePropertys
        /// <summary>
        /// 服务端准备字段属性附加字段。
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Only fields that are prepared here or in the form's own setup are loaded into the
            // entities the operation receives.
            e.FieldKeys.Add("FActiveType");
        }
        #endregion

    }
}
