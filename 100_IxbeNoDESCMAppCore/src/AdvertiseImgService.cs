/*
 * Returns advertising pictures for the ids in the request: the JSON parameter is read as a long
 * array, passed to the helper, and the list is wrapped as a success response.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using System.Collections.Generic;

namespace IxbeNo.DE.SCM.App.Core
{
    public class AdvertiseImgService
    {
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            var agr = parameter.DeserializeObject<long[]>();
            var pictures = UnitsApplyGoodsServiceHelper.Advertisingpicturelist(ctx, agr);
            // A null from the helper becomes an empty list, so WrapSuccess never receives null.
            pictures = pictures == null ? new List<Advertisingpicture>() : pictures;
            return MobileCommonService.WrapSuccess(pictures);
        }

    }
}
