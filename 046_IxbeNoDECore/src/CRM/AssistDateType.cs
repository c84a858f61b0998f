/*
 * Assistant data categories. Values 0 to 6, with NULLTYPE (0) meaning no category.
 */
namespace IxbeNo.DE.Core.CRM
{
    /// <summary>
    /// 辅助资料类型：AssistantDataHelper 按类型取辅助资料（客户等级、卡类型……）。
    /// </summary>
    public enum AssistDateType
    {
        NULLTYPE = 0,
        CUSTLEVEL = 1,
        CARDTYPE = 2,
        SOURCE = 3,
        ExternalSaleChanel = 4,
        GuestLevel = 5,
        CardLevel = 6
    }
}
