/*
 * Publishes selected room/table records to a remote O2O service. SyncToO2O turns the selected list
 * rows into integer ids, GetRoomInfo reads the matching rooms with their type, localized name and
 * org, and the list is posted as JSON. The return value reports success, and the out message
 * carries the failure text.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 房台相关业务
    /// </summary>
    public class POSRoomService : IPOSRoomService
    {
        /// <summary>
        /// O2O同步房台信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectRowCollection"></param>
        /// <param name="url"></param>
        /// <param name="accessToken"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SyncToO2O(Context ctx, ListSelectedRowCollection selectRowCollection, string url, string accessToken, out string message)
        {
            message = "";
            // With nothing selected the method returns false at once, without touching the
            // database.
            if (selectRowCollection.Count <= 0)
            {
                message = "未勾选发布数据！";
                return false;
            }
            // Int32.Parse throws on a primary key that is not an integer, and that exception is
            // not caught here.
            List<int> selectIds = selectRowCollection.Select(r => Int32.Parse(r.PrimaryKeyValue)).ToList();
            //获取房台信息
            List<RoomInfo> roomInfoList = GetRoomInfo(ctx, selectIds);

            // If no room matches, the method falls through to return false with message still
            // empty.
            if (roomInfoList.Count > 0)
            {
                // The base url is joined directly to the path, so it must already end with a
                // slash.
                url = $"{url}api/base/sync/deskInfo.action?access_token={accessToken}";
                //序列化对象
                string strRequestBody = KDObjectConverter.SerializeObject(new
                {
                    data = roomInfoList
                });
                try
                {
                    // Posts the body, which wraps the room list in a single data property, with
                    // the timeout argument 300000.
                    string responseBody = HttpHelper.PostGetString(url, strRequestBody, "application/json", 300000);
                    Logger.Info(this.GetType().FullName, $"房台信息发布O2O！url:{url},response:{responseBody}");
                    JSONObject jsonResult = JSONObject.Parse(responseBody);
                    string errCode = jsonResult.GetValue<string>("error", "");
                    // Only an "error" field equal to "ok" counts as success; a missing field reads
                    // as empty and fails, and the description field then becomes the message.
                    if (errCode == "ok")
                    {
                        return true;
                    }
                    else
                    {
                        message = jsonResult.GetValue<string>("description", "");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the request or the parsing is logged and handed back as
                    // the message, and the method returns false.
                    message = ex.Message;
                    Logger.Error(GetType().FullName, "请求远程服务失败！", ex);
                }
            }
            return false;
        }
        /// <summary>
        /// 获取本门店房台信息
        /// </summary>
        /// <returns></returns>
        private List<RoomInfo> GetRoomInfo(Context ctx, List<int> selectIds)
        {
            List<RoomInfo> roomList = new List<RoomInfo>();
            List<SqlParam> paramList = new List<SqlParam>();
            // FDelete is 0 when the forbid status is 'A' and 1 for any other status. Names come
            // from POS_ROOMS_L for the current user's locale, so the inner join drops rooms that
            // have no name in that locale.
            string sql = @"SELECT R.FID, R.FNUMBER AS ROOMNO, L.FNAME
, RT.FNUMBER AS ROOMTYPENO, R.FUSEORGID
, ORG.FNUMBER, CASE WHEN R.FFORBIDSTATUS = 'A' THEN 0 ELSE 1 END AS FDelete
 FROM POS_ROOMS R
INNER JOIN POS_ROOMTYPE RT ON R.FROOMTYPEINFO = RT.FID
INNER JOIN POS_ROOMS_L L ON R.FID = L.FID AND L.FLOCALEID = @localID
INNER JOIN T_ORG_ORGANIZATIONS ORG ON R.FUSEORGID = ORG.FORGID";
            if (selectIds != null && selectIds.Count() > 0)
            {
                // This is appended to the ON clause of the last join and works as a filter. A room
                // is kept if it was selected itself, or if it is the master of a selected
                // non-master copy. Without selected ids, every room is returned.
                sql += @" and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B INNER JOIN POS_ROOMS BF ON B.FID = BF.FID
WHERE B.FID=R.FID OR (BF.FID<>BF.FMASTERID AND R.FID=BF.FMASTERID)) ";
                paramList.Add(new SqlParam("@FID", KDDbType.udt_inttable, selectIds));
            }
            paramList.Add(new SqlParam("@localID", KDDbType.Int32, ctx.UserLocale.LCID));

            using (IDataReader reader = DBServiceHelper.ExecuteReader(ctx, sql, paramList))
            {
                while (reader.Read())
                {
                    RoomInfo room = new RoomInfo();

                    room.RoomID = Convert.ToInt32(reader["FID"]);
                    room.RoomNo = reader["ROOMNO"].ToString();
                    room.RoomName = reader["FNAME"].ToString();
                    room.RoomTypeNo = reader["ROOMTYPENO"].ToString();
                    room.ShopID = Convert.ToInt32(reader["FUSEORGID"]);
                    room.ShopNo = reader["FNUMBER"].ToString();
                    room.FDelete = Convert.ToInt32(reader["FDelete"]);

                    roomList.Add(room);
                }
                reader.Close();
            }

            return roomList;
        }
    }
}
