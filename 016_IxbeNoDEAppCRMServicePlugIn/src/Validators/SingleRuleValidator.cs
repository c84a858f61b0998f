/*
 * Provides a card-upgrade rule validator whose Validate adds no errors.
 */
using System.Linq;
using System.ComponentModel;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;

using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.Validators
{
    [Description("会员卡升级规则唯一校验")]
    public class SingleRuleValidator : AbstractValidator
    {
        /// <summary>
        /// Query template for the numbers of audited, not forbidden, enabled upgrade rules, leaving
        /// out those listed in {0}.
        /// </summary>
        private const string ACTIVEDCOUNTER = "select FNUMBER from t_crm_cardlvlup where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FENABLE='1' and FNUMBER not in ('{0}')";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Kingdee.BOS.Context ctx)
        {
        }
    }
}
