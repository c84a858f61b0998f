/*
 * Declares calls that send selected records to an online POS service or a portal, plus two calls
 * that return a token. Most methods take a Context, an int array of selected ids, an access token
 * string and a PlatformAccessParamInfo, and they end with a ref string message. Each of these
 * returns either a bool or an int. The token methods take the same PlatformAccessParamInfo and
 * return a string, which matches the type of the accessToken parameter.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.CRM;
namespace IxbeNo.DE.TALNOVEL.Contracts {
    public interface  IYunDianTongPosOnlineService {
        /// <summary>
        /// Because message is passed by ref, callers must pass an assigned string variable, and the
        /// method can both read it and replace it. The token comes back as the return value.
        /// </summary>
        string GetPortalToken(Context ctx, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        /// <summary>
        /// Has the same signature as GetPortalToken.
        /// </summary>
        string GetBasePortalToken(Context ctx, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        /// <summary>
        /// Unlike the other members, it takes a ready-made companyInfo string and an explicit url
        /// instead of ids, a token and PlatformAccessParamInfo. It has no ref message, so the bool
        /// result is its only reported outcome.
        /// </summary>
        bool PostCompanyInfoToLocalPos(Context ctx, string companyInfo, string url);

        /// <summary>
        /// selectIds holds the int ids of the records to send, and the signature also accepts an
        /// empty array.
        /// </summary>
        bool PostUserToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostUserToPortal(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);

        /// <summary>
        /// This is the only member that also takes a CRMAccessParamInfo, alongside the platform
        /// parameters.
        /// </summary>
        bool PostShopToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, CRMAccessParamInfo crmAccessParamInfo, ref string message);
        bool PostFoodKindToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        /// <summary>
        /// One of six members that return an int rather than a bool. The others are
        /// PostFoodFeelToPosOnLine, PostFoodCombineToPosOnLine, PostFoodPrintToPosOnLine,
        /// PostPrintServerToPosOnLine and PostFoodGroupFoodToPosOnLine.
        /// </summary>
        int PostKindPrintToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostFoodToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        int PostFoodFeelToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        int PostFoodCombineToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        int PostFoodPrintToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        /// <summary>
        /// Takes an extra printType string between the platform parameters and message, which no
        /// other member has.
        /// </summary>
        int PostPrintServerToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, string printType, ref string message);
        bool PostFoodGroupToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        int PostFoodGroupFoodToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostBlncToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);

        bool PostTakeawaySettleToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);

        bool PostRoleToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        /// <summary>
        /// Its id array is named userIds rather than selectIds, but its type and position match the
        /// other Post methods.
        /// </summary>
        bool PostUserRoleMapToPosOnLine(Context ctx, int[] userIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostPurposeToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostPosRolePurpMapHasPermissionToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool UpLoadFoodPictureToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostShopBusinessSetToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostPosCauseToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostPosAttrToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostDiscPrefSchemeToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);

        bool PostGiftFoodSchemeToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);

        bool PostFoodBarCodeRule(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool SyncTakeoutShop(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        /// <summary>
        /// Takes a single long orgId instead of an int array, so it addresses one organisation per
        /// call. It is the only member with a 64-bit id.
        /// </summary>
        bool SyncTakeoutFood(Context ctx, long orgId, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostBuySendScheme(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostFloor(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostRoomType(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostRoom(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostConvertIntegralScheme(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostCommonConst(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
        bool PostDeptToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message);
    }
}
