/*
 * Returns announcements for a mobile request. The JSON parameter is deserialized into
 * AnnouncementArgEntity and passed with the context to
 * UnitsApplyGoodsServiceHelper.Announcementlist, and the resulting list is wrapped as a success
 * response.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using System.Collections.Generic;


namespace IxbeNo.DE.SCM.App.Core
{
    public class NoticeService
    {
        /// <summary>
        /// 分页获取公告信息
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            var arg = KDObjectConverter.DeserializeObject<AnnouncementArgEntity>(parameter);
            List<Announcement> announcementlist = UnitsApplyGoodsServiceHelper.Announcementlist(ctx, arg);
            // A null list is replaced with an empty one, so the response carries an empty array
            // rather than null data.
            announcementlist = announcementlist == null ? new List<Announcement>() : announcementlist;
            return MobileCommonService.WrapSuccess(announcementlist);
        }
    }
}
