/*
 * Lists the ways a batch of cost cards can be substituted.
 */
namespace IxbeNo.DE.Core.TALNOVEL
{
    /// <summary>
    /// 成本卡批量替代方式：替换、取消、按配置条件替换、多成本卡。
    /// </summary>
    public enum FCCSubType
    {
        Replace = 0,
        Cancel = 1,
        ReplaceConfigCondition = 2,
        MutilFCC = 3
    }
}
