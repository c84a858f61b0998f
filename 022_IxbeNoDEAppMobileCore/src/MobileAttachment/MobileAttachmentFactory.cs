/*
 * Maps a mobile app type to a newly created attachment service for that platform, so the caller's
 * app type decides which download address is used.
 */
using System;
using IxbeNo.DE.Mobile.Common.Core;

namespace IxbeNo.DE.App.Mobile.Core.MobileAttachment
{
    /// <summary>
    /// 按移动端类型取附件服务
    /// </summary>
    public static class MobileAttachmentFactory
    {
        public static MobileAttachmentService Create(MobileAppType mobileAppType)
        {
            switch (mobileAppType)
            {
                case MobileAppType.WeChat:
                    return new WeChatAttachmentService();
                case MobileAppType.CloudHub:
                    return new CloudHubAttachmentService();
                case MobileAppType.CompanyWeChat:
                    return new CompanyWeChatAttachmentService();
                default:
                    // Any other value, including a number outside the enum, throws here instead of
                    // returning null.
                    throw new ArgumentException(string.Format("移动端类型{0}没有附件服务", mobileAppType));
            }
        }
    }
}
