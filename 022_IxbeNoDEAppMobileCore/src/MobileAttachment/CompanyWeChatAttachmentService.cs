/*
 * Builds an attachment download URL whose token comes from the context's third-party app instead
 * of the accessToken argument, which is ignored. It throws ArgumentException when that app is null
 * or its token is blank.
 */
using System;
using Kingdee.BOS;

namespace IxbeNo.DE.App.Mobile.Core.MobileAttachment
{
	public class CompanyWeChatAttachmentService : MobileAttachmentService
	{
		protected override string GetMobilePlatformUrl(Context ctx, string accessToken, string mediaId)
		{
			if (ctx.ThirdApp == null)
			{
				throw new ArgumentException("ctx.ThirdApp is null");
			}
			if (string.IsNullOrWhiteSpace(ctx.ThirdApp.accesstoken))
			{
				throw new ArgumentException("ctx.ThirdApp.accesstoken is NullOrWhiteSpace");
			}
			return string.Format("https://qyapi.weixin.qq.com/cgi-bin/media/get?access_token={0}&media_id={1}", ctx.ThirdApp.accesstoken, mediaId);
		}
	}
}
