/*
 * Adds a user to the mobile ordering licence. It looks up the user's name and phone, registers the
 * pair on the shop-machine platform, and writes the local licence row only after that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Core
{
    public partial class UpdateYddhOrderInformation
    {
        /// <summary>
        /// 新增移动订货许可用户：先把用户（许可类型+电话）下发到 O2O 平台占用许可，平台接受后再写入
        /// T_SCM_YddhLincenseUser（已审核、启用）。平台不接受时返回错误，本地不登记。
        /// </summary>
        private Apiresult CreateYddhUser(Context ctx, int userid, string moduleid)
        {
            DynamicObjectCollection users = DBUtils.ExecuteDynamicObject(ctx, "SELECT FNAME, FPHONE FROM T_SEC_user WHERE FUSERID = @FUSERID",
                null, null, CommandType.Text, new SqlParam("@FUSERID", KDDbType.Int32, userid));
            // The phone is empty when there is no user row or FPHONE is null, and either case
            // stops here before the platform is called.
            string phone = users.Count == 0 || users[0]["FPHONE"] == null ? "" : users[0]["FPHONE"].ToString();
            if (string.IsNullOrEmpty(phone))
            {
                return new Apiresult { errcode = -1, description = "用户电话为空，不能占用移动订货许可！" };
            }
            // machineID joins the module id and the phone, so module "M" with phone "123" gives
            // "M123".
            var device = new DeviceDataInfo
            {
                machineName = users[0]["FNAME"] == null ? "" : users[0]["FNAME"].ToString(),
                machineType = moduleid,
                machineID = string.Format("{0}{1}", moduleid, phone),
                status = "0"
            };
            try
            {
                // Any exception from the platform call counts as a rejection, and no row is
                // written.
                SetShopMachinesData(ctx, new List<DeviceDataInfo> { device });
            }
            catch (Exception ex)
            {
                Logger.Error("移动订货许可-新增用户", ex.Message, ex);
                return new Apiresult { errcode = -1, description = ex.Message };
            }
            // The next FID is the current maximum plus 1, so an empty table starts at 1.
            long fid = DBUtils.ExecuteScalar<long>(ctx, "SELECT COALESCE(MAX(FID), 0) + 1 FROM T_SCM_YddhLincenseUser", 0L);
            DBUtils.Execute(ctx, "INSERT INTO T_SCM_YddhLincenseUser (FID, FUSERID, FLicenseGroup, FDOCUMENTSTATUS, FFORBIDSTATUS) VALUES (@FID, @FUSERID, @FLicenseGroup, 'C', 'A')",
                new List<SqlParam>
                {
                    new SqlParam("@FID", KDDbType.Int64, fid),
                    new SqlParam("@FUSERID", KDDbType.Int32, userid),
                    new SqlParam("@FLicenseGroup", KDDbType.String, moduleid)
                });
            // Success is reported as errcode 200, and both failure paths return -1.
            return new Apiresult { errcode = 200, description = "许可通过" };
        }
    }
}
