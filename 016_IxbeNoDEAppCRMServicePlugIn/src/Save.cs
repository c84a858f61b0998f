/*
 * Adds a must-input validator to the scheme center save operation. OnAddValidators registers
 * MustInputValidator against the FEntity entry, with timing points for save, submit and split
 * save. OnPreparePropertys only calls the base method and requests no extra fields.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using System.ComponentModel;

namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 方案中心保存时，无过滤器Tab页签保留优惠券方案的数据校验
    /// </summary>
    [Description("方案中心保存操作插件")]
    public class Save : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 方案中心单据体标识
        /// </summary>
        private const string ORMENTITYKEY_RULEDATA = "SchemeCenterEntry";

        /// <summary>
        /// 方案中心单据体标识
        /// </summary>
        private const string ENTITYKEY_RULEDATA = "FEntity";

        #region 添加额外请求字段
        /// <summary>
        /// 添加额外请求字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
        }
        #endregion

        #region 不为空校验方法
        /// <summary>
        /// 不为空校验方法
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            // The timing points are joined with commas and wrapped in a leading and a trailing
            // comma, giving text like ",tbSave,tbSubmit,tbSplitSave,", where every point is
            // enclosed by commas on both sides.
            e.Validators.Add(new MustInputValidator() // 添加“不为空”校验器
            {
                EntityKey = ENTITYKEY_RULEDATA // 校验需要针对的实体标识
                // 校验触发时机，针对保存、提交、分单操作
                , TimingPointString = "," + EnumValidationTimingPoint.tbSave + ","
                        + EnumValidationTimingPoint.tbSubmit + ","
                        + EnumValidationTimingPoint.tbSplitSave + ","
            });
        }
        #endregion
    }
}
