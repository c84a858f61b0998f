/*
 * Builds an attachment download URL from the media id alone, ignoring the context and the access
 * token.
 */
using Kingdee.BOS;

namespace IxbeNo.DE.App.Mobile.Core.MobileAttachment
{
	public class CloudHubAttachmentService : MobileAttachmentService
	{
		protected override string GetMobilePlatformUrl(Context ctx, string accessToken, string mediaId)
		{
			return string.Format("https://yunzhijia.com/openfile/download/media/{0}", mediaId);
		}
	}
}
