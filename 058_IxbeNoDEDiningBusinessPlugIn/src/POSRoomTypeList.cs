/*
 * List plug-in for POS room types with two publish buttons. The sync button first checks
 * permission. It then gathers each qualifying selected room type together with its rooms and its
 * currently active food lines, and asks the user to confirm the counts. On confirmation it posts
 * the bundle through SyncO2OManager and sets FHASSENDO2O to 1 for every posted type. The
 * customer-platform button logs in with the platform parameters, sends the selected ids through
 * PostRoomType and sets FHasSendPlatform to 1. Each status update runs only after its post reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("房台类型列表插件")]
    public class POSRoomTypeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are matched exactly as written, case included, unlike the upper-cased matching
            // in the room list plug-in.
            switch (e.BarItemKey)
            {
                case "tbSyncToO2O":
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“房台类型”的“同步O2O”权限！");
                        return;
                    }
                    this.SyncRoomTypeInfoToO2O();
                    break;
                case "tbSendCustomerPlatform":
                    this.SyncToPosOnline();
                    break;
            }
        }

        private void SyncRoomTypeInfoToO2O()
        {
            int[] selectPKIds = null;
            string message = string.Empty;
            int count = 0;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                selectPKIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = selectPKIds.Count();
            }
            if (count == 0)
            {
                message = "请选择需发布的房台类型信息！";
                this.View.ShowWarnningMessage(message);
                return;
            }

            List<RoomTypeInfo> syncingRooms = new List<RoomTypeInfo>();
            if (selectPKIds != null && selectPKIds.Count() > 0)
            {
                // The result can differ from the selection in both directions: rows failing the
                // query's filters drop out, and master records of selected types are added.
                syncingRooms = this.GetRoomTypeInfo(this.View.Context, selectPKIds);
            }

            int roomTypeInfoCount = syncingRooms.Count();
            if (roomTypeInfoCount == 0)
            {
                message = string.Format("你选择的房台类型数量为【{0}】，可以上传的房台类型数量为【0】", count);
                this.View.ShowWarnningMessage(message);
                return;
            }
            // For example, 3 selected with one filtered out shows 3 and 2; the list already held
            // in syncingRooms is what the Yes callback posts, with no second read.
            message = string.Format("你选择的房台类型数量为【{0}】，可以上传的房台类型数量为【{1}】", count, roomTypeInfoCount);
            this.View.ShowWarnningMessage(message, string.Empty, Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.YesNo, r =>
            {
                // Any answer but Yes closes the dialog with nothing posted and no status changed.
                if (r == Kingdee.BOS.Core.DynamicForm.MessageBoxResult.Yes)
                {
                    this.PostFoodInfo(this.View.Context, syncingRooms);
                }
            });
        }

        /// <summary>
        /// Sends all loaded room types in one contract of data type RoomTypeInfo; only a status of
        /// "ok" marks them published and refreshes the list, while any other status shows the
        /// returned description and leaves the database untouched.
        /// </summary>
        private void PostFoodInfo(Kingdee.BOS.Context context, List<RoomTypeInfo> roomTypeInfo)
        {
            SyncResult syncResult = null;
            SyncContract syncContract = new SyncContract();
            syncContract.data_Type = "RoomTypeInfo";
            syncContract.data_Name = "房台类型";
            syncContract.data_info = roomTypeInfo;

            try
            {
                SyncO2OManager syncO2OManager = new SyncO2OManager(this.View.Context);
                syncResult = syncO2OManager.PostRoomInfo(syncContract, "", "");
                if (syncResult.status == "ok")
                {
                    // The flag is written before Refresh so the reloaded list already shows it.
                    this.UpdateSyncO2OStatus(roomTypeInfo);
                    this.View.Refresh();
                    string errInfo = ResManager.LoadKDString("发布成功！", "002016072914374", SubSystemType.BOS);
                    this.View.ShowMessage(errInfo);
                }
                else
                {
                    string errInfo = string.Format(ResManager.LoadKDString("发布信息失败！详细错误：{0}", "002016072914375", SubSystemType.BOS), syncResult.description);
                    this.View.ShowErrMessage(errInfo);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the manager, posting or the status update are shown as
                // a warning and nothing is rethrown.
                this.View.ShowWarnningMessage(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Reads qualifying room types and, for each row, runs two more queries for its rooms and
        /// food lines, so 3 room types cost 1 + 2×3 = 7 queries.
        /// </summary>
        private List<RoomTypeInfo> GetRoomTypeInfo(Kingdee.BOS.Context context, int[] selectFoodIds)
        {
            List<RoomTypeInfo> roomTypeInfo = new List<RoomTypeInfo>();
            StringBuilder strSql = new StringBuilder();
            // Only types with FDOCUMENTSTATUS 'C' and a name row in the user's locale are read;
            // FUSEORGID becomes the shop number, and FDelete is 0 when FFORBIDSTATUS is 'A' and 1
            // for any other value.
            strSql.AppendFormat(@"SELECT  RT.FUSEORGID AS FOrgId ,
        RT.FID ,
        RT.FNUMBER AS ROOMTYPENO,
        tl.FName AS RTNAME ,
        CASE WHEN RT.FFORBIDSTATUS = 'A' THEN 0
             ELSE 1
        END AS FDelete
FROM   POS_ROOMTYPE RT
INNER JOIN POS_ROOMTYPE_L tL ON RT.FID = tL.FID AND tL.FLOCALEID = {0}
WHERE  RT.FDOCUMENTSTATUS = 'C' ", context.UserLocale.LCID);

            // A type is kept if it was selected, or if it is the master of a selected type whose
            // FID differs from its FMASTERID; selecting type 5 with master 2 therefore returns 2
            // and 5, provided both pass the filters above.
            strSql.Append(" and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@fid, ',',1)) B INNER JOIN POS_ROOMTYPE BF ON B.FID = BF.FID\r\nWHERE B.FID=RT.FID OR (BF.FID<>BF.FMASTERID AND RT.FID=BF.FMASTERID)) ");
            // The selected ids travel as one integer-table parameter rather than being formatted
            // into the SQL text.
            List<SqlParam> pams = new List<SqlParam>()
            {
                new SqlParam("@fid", KDDbType.udt_inttable, selectFoodIds)
            };
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, strSql.ToString(), pams))
            {
                while (dataReader.Read())
                {
                    RoomTypeInfo m = new RoomTypeInfo();
                    m.ShopNumber = dataReader["FOrgId"].ToString();
                    m.RoomTypeID = Convert.ToInt32(dataReader["FID"]);
                    m.RoomTypeNo = dataReader["ROOMTYPENO"].ToString();
                    m.RoomTypeName = dataReader["RTNAME"].ToString();
                    m.FDelete = Convert.ToInt32(dataReader["FDelete"]);

                    // Both child lists are filled while this reader is still open, so each nested
                    // query runs during the outer read.
                    m.Rooms = this.GetRoomsByRoomType(context, m.RoomTypeID);
                    m.Foods = this.GetRoomFood(context, m.RoomTypeID);
                    roomTypeInfo.Add(m);
                }
            }
            return roomTypeInfo;
        }

        /// <summary>
        /// Returns number and name of every room with FDOCUMENTSTATUS 'C' whose FROOMTYPEINFO
        /// equals the given type id, named in the user's locale; a type with no such rooms gets an
        /// empty list.
        /// </summary>
        private List<Room> GetRoomsByRoomType(Kingdee.BOS.Context context, int roomTypeID)
        {
            List<Room> rooms = new List<Room>();
            string sql = string.Format(@"SELECT R.FNUMBER AS ROOMNO , RL.FNAME AS ROOMNAME
FROM  POS_ROOMS R 
INNER JOIN POS_ROOMS_L RL ON R.FID = RL.FID AND RL.FLOCALEID = {0}
WHERE  R.FDOCUMENTSTATUS = 'C' AND R.FROOMTYPEINFO = {1}", context.UserLocale.LCID, roomTypeID);
            using (IDataReader reader = DBServiceHelper.ExecuteReader(context, sql))
            {
                while (reader.Read())
                {
                    Room room = new Room();
                    room.RoomNo = reader["ROOMNO"].ToString();
                    room.RoomName = reader["ROOMNAME"].ToString();

                    rooms.Add(room);
                }
            }
            return rooms;
        }

        private List<OpenRoomFoodInfo> GetRoomFood(Kingdee.BOS.Context context, int roomTypeID)
        {
            List<OpenRoomFoodInfo> roomFoodInfos = new List<OpenRoomFoodInfo>();
            StringBuilder strSql = new StringBuilder();
            // Keeps food lines of this room type whose STARTDATE is today or earlier and whose
            // time window holds the database server's current time, compared as hh:mm:ss text from
            // CONVERT style 8; with 10:00 to 14:00, a run at 12:30:00 includes the line and one at
            // 15:00:00 leaves it out.
            strSql.AppendFormat(@"/*dialect*/ SELECT DEF.FNUMBER AS FOODNO, DEF.FOODID, L.FNAME AS FOODNAME,
RF.CHGRATE, RF.CHGAMT, RF.FTOTALPRICE, RF.QTY, RF.QTYFLAG FROM POS_ROOMFOOD RF
INNER JOIN POS_FOODDEF DEF ON RF.FOODID = DEF.FOODID
INNER JOIN POS_FOODDEF_L L ON L.FOODID = DEF.FOODID AND L.FLOCALEID = {0}
WHERE DateDiff(day,RF.STARTDATE,GetDate())>=0 AND
CONVERT(VARCHAR(100),GETDATE(), 8) BETWEEN CONVERT(VARCHAR(100),STARTTIME, 8) AND CONVERT(VARCHAR(100),ENDFTIME, 8) AND RF.FID = {1}",
                this.View.Context.UserLocale.LCID, roomTypeID
                );

            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, strSql.ToString()))
            {
                while (dataReader.Read())
                {
                    OpenRoomFoodInfo m = new OpenRoomFoodInfo();
                    m.FoodNumber = dataReader["FOODNO"].ToString();
                    // Convert.ToInt32 and Convert.ToDecimal throw on DBNull, so these columns must
                    // hold values for every matched line.
                    m.FoodID = Convert.ToInt32(dataReader["FOODID"]);
                    m.FoodName = dataReader["FOODNAME"].ToString();
                    m.ChgRate = Convert.ToDecimal(dataReader["CHGRATE"]);
                    m.ChgAmt = Convert.ToDecimal(dataReader["CHGAMT"]);
                    m.TotalPrice = Convert.ToDecimal(dataReader["FTOTALPRICE"]);
                    m.Qty = Convert.ToDecimal(dataReader["QTY"]);
                    m.QtyFlag = Convert.ToInt32(dataReader["QTYFLAG"]);
                    
                    roomFoodInfos.Add(m);
                }
            }
            return roomFoodInfos;
        }

        private void UpdateSyncO2OStatus(List<RoomTypeInfo> syncFoods)
        {
            // Every id in the posted list is flagged, including master types the query added; ids
            // 2 and 5 give "... WHERE FID IN (2,5)".
            string strSql = string.Format(@"UPDATE POS_RoomType SET FHASSENDO2O = 1 WHERE FID IN ({0})",
                string.Join(",", syncFoods.Select(x => x.RoomTypeID)));
            DBServiceHelper.Execute(this.Context, strSql);
        }

        /// <summary>
        /// Follows the room list's platform publish flow with PostRoomType and POS_RoomType,
        /// sending the selected ids as they are, without the status, locale or master filtering of
        /// GetRoomTypeInfo.
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] selectPKIds = null;
            int count = 0;
            var message = string.Empty;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Each PrimaryKeyValue must parse as an Int32; the parse runs before the try
                // block, so its error escapes the handler below.
                selectPKIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = selectPKIds.Count();
            }
            if (count == 0)
            {
                message = "请选择需发布房台类型！";
                this.View.ShowWarnningMessage(message);
                return;
            }

            try
            {
                var platformParameter = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                var loginMessage = string.Empty;
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParameter, ref loginMessage);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(loginMessage, "");
                    return;
                }
                // FHasSendPlatform changes only when PostRoomType returns true; the message filled
                // by reference is appended to either result.
                if (YunDianTongPosOnlineServiceHelper.PostRoomType(this.Context, selectPKIds, token, platformParameter, ref message))
                {
                    UpdateSyncPlatformStatus(selectPKIds.ToList(), 1);
                    this.View.ShowMessage("发布成功！" + message);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + message, "");
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布异常！" + ex.Message, "");
            }
        }


        /// <summary>
        /// 更新发布平台状态
        /// </summary>
        /// <param name="orgIdList"></param>
        /// <param name="status">0 默认，1 已发布 2 发布不成功</param>
        private void UpdateSyncPlatformStatus(List<int> orgIdList, Int32 status)
        {
            // Only reached with a non-empty list, so the IN clause always holds at least one id;
            // ids 4 and 9 give "FID IN (4,9)".
            string sql = string.Format(@"UPDATE POS_RoomType SET FHasSendPlatform = {0} WHERE FID IN ({1})",
                status, string.Join(",", orgIdList));

            DBServiceHelper.Execute(this.Context, sql);
        }
    }
}
