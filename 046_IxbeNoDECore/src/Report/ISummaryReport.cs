/*
 * Lets a statistics report name its subtotal sort field and its subtotal rules as field/expression
 * pairs.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 需要进行订单级别小计的统计报表：小计排序字段与小计规则（字段、取值表达式）。
    /// </summary>
    public interface ISummaryReport
    {
        string FGOrder { get; }

        KeyValuePair<string, string>[] SummaryRules { get; }
    }
}
