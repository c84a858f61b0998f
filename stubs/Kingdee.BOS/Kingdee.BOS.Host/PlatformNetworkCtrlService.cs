// Stand-in for the host platform: network control objects in T_BAS_NETWORKCTRLOBJECT (the filter is
// SQL over its columns); a lock is a row of T_BAS_NETWORKCTRLRECORDS, refused while another row holds
// the same object and record, until CommitNetCtrl deletes it.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Host
{
    public class PlatformNetworkCtrlService : INetworkCtrlService
    {
        public List<NetworkCtrlObject> GetNetCtrlList(Context ctx, string filter)
        {
            string sql = "SELECT FID, FNAME, FTYPE, FNUMBER, FOPERATIONID, FDESCRIPTION, FISDEFAULT, FSTART, FMETAOBJECTID FROM T_BAS_NETWORKCTRLOBJECT"
                + (string.IsNullOrWhiteSpace(filter) ? "" : " WHERE " + filter);
            return DBUtils.ExecuteDynamicObject(ctx, sql).Select(r => new NetworkCtrlObject
            {
                Id = Convert.ToString(r["FID"]),
                NetCtrlName = new LocaleValue(Convert.ToString(r["FNAME"])),
                Type = (NetworkCtrlType)Convert.ToInt32(r["FTYPE"]),
                NetCtrlNumber = Convert.ToString(r["FNUMBER"]),
                OperationId = Convert.ToString(r["FOPERATIONID"]),
                Description = new LocaleValue(Convert.ToString(r["FDESCRIPTION"])),
                IsDefault = Convert.ToString(r["FISDEFAULT"]) == "1",
                Start = Convert.ToString(r["FSTART"]) == "1",
                MetaObjectId = Convert.ToString(r["FMETAOBJECTID"]),
            }).ToList();
        }

        public NetworkCtrlObject AddNetCtrlObj(Context ctx, NetworkCtrlObject obj)
        {
            obj.Id = Guid.NewGuid().ToString();
            DBUtils.Execute(ctx, "INSERT INTO T_BAS_NETWORKCTRLOBJECT (FID, FNAME, FTYPE, FNUMBER, FOPERATIONID, FDESCRIPTION, FISDEFAULT, FSTART, FMETAOBJECTID) VALUES (@id, @name, @type, @number, @op, @desc, @def, @start, @meta)",
                new List<SqlParam>
                {
                    new SqlParam("@id", KDDbType.String, obj.Id),
                    new SqlParam("@name", KDDbType.String, Convert.ToString(obj.NetCtrlName)),
                    new SqlParam("@type", KDDbType.Int32, (int)obj.Type),
                    new SqlParam("@number", KDDbType.String, obj.NetCtrlNumber),
                    new SqlParam("@op", KDDbType.String, obj.OperationId),
                    new SqlParam("@desc", KDDbType.String, Convert.ToString(obj.Description)),
                    new SqlParam("@def", KDDbType.String, obj.IsDefault ? "1" : "0"),
                    new SqlParam("@start", KDDbType.String, obj.Start ? "1" : "0"),
                    new SqlParam("@meta", KDDbType.String, obj.MetaObjectId),
                });
            return obj;
        }

        public NetworkCtrlResult BeginNetCtrl(Context ctx, NetworkCtrlObject obj, NetWorkRunTimeParam para)
        {
            var taken = DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(*) FROM T_BAS_NETWORKCTRLRECORDS WHERE FNETCTRLID = @ctrl AND FINTERID = @inter", 0,
                new SqlParam("@ctrl", KDDbType.String, obj.Id), new SqlParam("@inter", KDDbType.String, para.InterID));
            if (taken > 0)
            {
                return new NetworkCtrlResult { StartSuccess = false, InterID = para.InterID, Message = string.Format("{0} {1} is in use", para.BillName, para.OperationName) };
            }
            string id = Guid.NewGuid().ToString();
            DBUtils.Execute(ctx, "INSERT INTO T_BAS_NETWORKCTRLRECORDS (FID, FNETCTRLID, FUSERID, FINTERID, FDETAILFUNCID, FTIME) VALUES (@id, @ctrl, @user, @inter, @func, NOW())",
                new List<SqlParam>
                {
                    new SqlParam("@id", KDDbType.String, id),
                    new SqlParam("@ctrl", KDDbType.String, obj.Id),
                    new SqlParam("@user", KDDbType.Int64, ctx.UserId),
                    new SqlParam("@inter", KDDbType.String, para.InterID),
                    new SqlParam("@func", KDDbType.String, para.FuncDeatilID),
                });
            return new NetworkCtrlResult { StartSuccess = true, RecordId = id, InterID = para.InterID };
        }

        /// <summary>Releases the lock a BeginNetCtrl took (its record row).</summary>
        public void CommitNetCtrl(Context ctx, NetworkCtrlResult result)
        {
            if (result == null || string.IsNullOrEmpty(result.RecordId)) return;
            DBUtils.Execute(ctx, "DELETE FROM T_BAS_NETWORKCTRLRECORDS WHERE FID = @id",
                new List<SqlParam> { new SqlParam("@id", KDDbType.String, result.RecordId) });
        }
    }
}
