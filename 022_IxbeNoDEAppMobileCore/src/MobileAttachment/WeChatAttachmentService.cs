/*
 * Builds a media download URL from the access token and media id passed in. It gets that token
 * from the JSON reply of GetBaseAccessToken, and a blank token is rejected before any URL is
 * formed.
 */
using Kingdee.BOS.JSON;
using System;
using System.Text;
using Kingdee.BOS;

namespace IxbeNo.DE.App.Mobile.Core.MobileAttachment
{
	public class WeChatAttachmentService : MobileAttachmentService
	{
		protected override string GetMobilePlatformUrl(Context ctx, string accessToken, string mediaId)
		{
			if (string.IsNullOrWhiteSpace(accessToken))
			{
				throw new ArgumentException("accessToken is NullOrWhiteSpace");
			}
			return string.Format("https://api.weixin.qq.com/cgi-bin/media/get?access_token={0}&media_id={1}", accessToken, mediaId);
		}

		protected override string GetAccessToken()
		{
			JSONObject baseAccessToken = GetBaseAccessToken();
			// Any non-zero code aborts, with the reply's msg as the exception text. On code 0 the
			// token is read from data.access_token.
			if (baseAccessToken.GetInt("code") != 0)
			{
				throw new Exception(baseAccessToken.GetString("msg"));
			}
			return baseAccessToken.GetJSONObject("data").GetString("access_token");
		}
	}
}
