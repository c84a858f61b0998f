/*
 * Bill conversion plug-in for turning a receipt bill into an in-stock bill. At conversion start it
 * stores the key of the rule being applied. Before field mapping it turns on per-field mapping
 * events, and OnFieldMapping then receives each target field by key. Each override finishes by
 * calling the base implementation, so the platform's default handling still runs after the custom
 * step.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
namespace IxbeNo.DE.App.ServicePlugIn
{
    [Description("收料单——入库单 单据转换插件")]
    public class ConvertRecieveToInStockService : AbstractConvertPlugIn
    {
        /// <summary>
        /// 单据转换规则主键
        /// </summary>
        private string _rule;

        /// <summary>
        /// 用在单据转换一开始，用来设置初始化的信息
        /// </summary>
        /// <param name="e"></param>
        override public void OnInitVariable(InitVariableEventArgs e)
        {
            // The key is stored before the base call, so it is already set when later handlers of
            // this conversion run.
            _rule = e.Rule.Key;
            base.OnInitVariable(e);
        }

        /// <summary>
        /// 在KSQL生成后，执行字段值的CLR操作前。可以通过e.FieldMapping筛选掉不想执行CLR的行。
        /// </summary>
        /// <param name="e"></param>
        public override void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e)
        {
            // Setting this flag asks the platform to raise the field mapping event for the mapped
            // fields.
            e.FireFieldMappingEvent = true;
            base.OnBeforeFieldMapping(e);
        }


        /// <summary>
        /// 转换的时候给字段赋值
        /// </summary>
        /// <param name="e"></param>
        public override void OnFieldMapping(FieldMappingEventArgs e)
        {
            // Keys are upper-cased with the invariant culture, so a key written as "FBillTypeId"
            // still matches the "FBILLTYPEID" case.
            switch (e.TargetField.Key.ToUpperInvariant())
            {
                case "FBILLTYPEID":
                    break;
                default:
                    break;
            }

            base.OnFieldMapping(e);
        }

    }
}
