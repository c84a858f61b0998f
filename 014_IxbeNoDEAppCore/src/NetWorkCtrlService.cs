/*
 * Reads, writes and removes network control lock records in T_BAS_NETWORKCTRLRECORDS using SQL
 * text built by string formatting, and starts a platform network control for a form operation. The
 * record methods identify rows by control id and FINTERID, and quote string values after EscapeSql
 * has doubled their single quotes. GetMutexOperationNetCtlResult fills in a runtime parameter when
 * none is given and finds or registers the matching control object through AddNetCtrlObj and
 * GetNetCtrl. It then passes both to the platform service's BeginNetCtrl.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using ICS = Kingdee.BOS.Contracts.ServiceFactory;
namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 网控服务
    /// </summary>
    public class NetWorkCtrlService: INetWorkCtrlService
    {
        /// <summary>
        /// 获取表单的网控记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billIds">单据Ids</param>
        /// <param name="netCtrlId">网控协议</param>
        public List<string> GetNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId)
        {
            List<string> toReturn = new List<string>();

            // An empty id list or a blank control id returns an empty list without running a
            // query. billIds must not be null.
            if (billIds.Count() <= 0
                 || ObjectUtils.IsNullOrEmptyOrWhiteSpace(netCtrlId))
            {
                return toReturn;
            }

            // Each id is escaped and quoted on its own, so ids 7 and O'K give IN ('7','O''K').
            string sql = string.Format(@" SELECT FINTERID FROM T_BAS_NETWORKCTRLRECORDS
                                            WHERE FNETCTRLID = '{0}' AND FINTERID IN ({1}) "
                                                , EscapeSql(netCtrlId), "'" + string.Join("','", billIds.Select(id => EscapeSql(id))) + "'");
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql))
            {
                while (reader.Read())
                {
                    string interId = Convert.ToString(reader.GetValue(0));

                    // Several records for the same id collapse into one entry, which keeps the
                    // order in which ids were first read.
                    if (!toReturn.Contains(interId))
                    {
                        toReturn.Add(interId);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billIds">单据Ids</param>
        /// <param name="netCtrlId">网控协议</param>
        /// <param name="executiveOrgID">执行组织</param>
        /// <param name="cardNo">物流卡号</param>
        public bool InsertNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId, long executiveOrgID, string cardNo)
        {
            // FTOKEN gets ctx.ContextId here and ctx.UserToken in the card overload. FINTERID is
            // written as a quoted value in both.
            bool toReturn = true;
            // One INSERT statement is built per bill id, each with its own quoted FINTERID value.
            List<string> sqls = billIds.Select(billId => string.Format(@" INSERT INTO T_BAS_NETWORKCTRLRECORDS
                                            (
                                                FID, FNETCTRLID, FUSERID, FYEAR, FPERIOD, FSTATION, FTIME, FINTERID, 
                                                FEXECUTIVEORG, FDETAILFUNCID, FIP, FOPERATIONDESC, FNETCTRLTYPE, FNUMBER, FTOKEN
                                            )
                                          VALUES 
                                            (
                                                NEWID(), '{0}', {1}, 0, 0, '{2}', NOW(), {3},
                                                {4}, '锁卡', '{5}', '卡资料-{6}-业务操作锁卡', 6, '', '{7}'
                                            )"
                                 , EscapeSql(netCtrlId), ctx.UserId, EscapeSql(ctx.ComputerName), "'" + EscapeSql(billId) + "'"
                                 , executiveOrgID, EscapeSql(ctx.IpAddress), EscapeSql(cardNo), ctx.ContextId)).ToList();

            // Each INSERT runs separately. The first exception stops the loop and gives false,
            // later statements are not run, and statements that already ran are not undone here.
            try
            {
                foreach (string sql in sqls)
                {
                    DBUtils.Execute(ctx, sql);
                }
            }
            catch
            {
                toReturn = false;
            }

            return toReturn;
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="cardId">物流卡Id</param>
        /// <param name="cardNo">物流卡号</param>
        /// <param name="netCtrlId">网控协议</param>
        /// <param name="executiveOrgId">执行组织</param>
        public bool InsertNetworkCtrl(Context ctx, long cardId, string cardNo, string netCtrlId, long executiveOrgId)
        {
            // The dialect block first checks for a record with the same control id and card id, so
            // a repeated call inserts nothing. cardId is written quoted, as the bill-id overload
            // also does.
            string sql = string.Format(@"/*dialect*/
						if not exists (select 1 from T_BAS_NETWORKCTRLRECORDS where FNETCTRLID='{0}' and FINTERID='{1}')
						begin
							INSERT INTO T_BAS_NETWORKCTRLRECORDS
							(
								FID, FNETCTRLID, FUSERID, FYEAR, FPERIOD, FSTATION, FTIME, FINTERID, 
								FEXECUTIVEORG, FDETAILFUNCID, FIP, FOPERATIONDESC, FNETCTRLTYPE, FNUMBER, FTOKEN
							)
							VALUES 
							(
								NEWID(), '{0}', {2}, 0, 0, '{3}', GETDATE(), '{1}',
								{4}, '锁卡', '{5}', '卡资料-{6}-业务操作锁卡', 6, '', '{7}'
							);
						end", EscapeSql(netCtrlId), cardId, ctx.UserId, EscapeSql(ctx.ComputerName)
                                 , executiveOrgId, EscapeSql(ctx.IpAddress), EscapeSql(cardNo), ctx.UserToken);

            // Returns true only when the execution reports affected rows, so a skipped insert for
            // a record that already exists gives false.
            return DBUtils.Execute(ctx, sql) > 0;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="cardIds">物流卡Ids</param>
        /// <param name="netCtrlId">网控协议</param>
        public bool DeleteNetworkCtrl(Context ctx, List<long> cardIds, string netCtrlId)
        {
            // Card ids are longs joined without quotes, so 5 and 9 give IN (5,9).
            string sql = string.Format(@" DELETE FROM T_BAS_NETWORKCTRLRECORDS
                                            WHERE FNETCTRLID = '{0}' AND FINTERID IN ({1}) "
                                                , EscapeSql(netCtrlId), string.Join(",", cardIds));

            // Any exception is caught and reported as false. The deleted row count is not used, so
            // a delete that matches nothing still returns true.
            try
            {
                DBUtils.Execute(ctx, sql);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billIds">单据Ids</param>
        /// <param name="netCtrlId">网控协议</param>
        public bool DeleteNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId)
        {
            bool toReturn = true;
            // Uses the same per-id escaping and quoting as GetNetworkCtrl, giving IN ('a','b').
            string sql = string.Format(@" DELETE FROM T_BAS_NETWORKCTRLRECORDS
                                            WHERE FNETCTRLID = '{0}' AND FINTERID IN ({1}) "
                                                , EscapeSql(netCtrlId), "'" + string.Join("','", billIds.Select(id => EscapeSql(id))) + "'");
            // An exception gives false, while a delete that matches no rows still returns true.
            try
            {
                DBUtils.Execute(ctx, sql);
            }
            catch
            {
                toReturn = false;
            }

            return toReturn;
        }

        /// <summary>
        /// interID defaults to a single space. It and the names taken from the form and operation
        /// are used only when para is null; a given para is passed on as it is.
        /// </summary>
        public NetworkCtrlResult GetMutexOperationNetCtlResult(Context ctx, FormMetadata metaObject, FormOperation sourceOperation, NetWorkRunTimeParam para, string interID = " ")
        {
            if (para == null)
            {
                para = new NetWorkRunTimeParam();
                para.BillName = metaObject.Name;
                para.OperationName = sourceOperation.OperationName;
                para.FuncDeatilID = (string)sourceOperation.OperationName;
                para.InterID = interID;
            }

            // Arguments map by position: the form name becomes the control name,
            // sourceOperation.Operation the number, the form id the meta object id, the operation
            // name the description, and the operation Id the operation id used for the lookup.
            NetworkCtrlObject networkCtrlObj = AddNetCtrlObj(ctx, metaObject.Name, sourceOperation.Operation, metaObject.Id, NetworkCtrlType.UNITIACTION, sourceOperation.OperationName, sourceOperation.Id, true, true);
            return BeginNetCtrl(ctx, networkCtrlObj, para);
        }

        private static NetworkCtrlResult BeginNetCtrl(Context ctx, NetworkCtrlObject networkCtrlObj, NetWorkRunTimeParam para)
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.INetworkCtrlService>().BeginNetCtrl(ctx, networkCtrlObj, para);
        }

        private static NetworkCtrlObject AddNetCtrlObj(Context ctx, LocaleValue Name, string Number, string metaObject, NetworkCtrlType type = NetworkCtrlType.UNITIACTION, LocaleValue description = null, string operation = " ", bool isStart = true, bool isDefault = true)
        {
            // A started control that already exists for the same form, operation and type is
            // reused, so the registration below runs only when none is found.
            NetworkCtrlObject ncCtrl = GetNetCtrl(ctx, metaObject, type, operation);
            if (ncCtrl != null)
            {
                return ncCtrl;
            }
            ncCtrl = new NetworkCtrlObject();
            ncCtrl.NetCtrlName = Name;
            ncCtrl.Type = type;
            ncCtrl.NetCtrlNumber = Number;
            ncCtrl.OperationId = operation;
            ncCtrl.Description = description;
            ncCtrl.IsDefault = isDefault;
            ncCtrl.Start = isStart;
            ncCtrl.MetaObjectId = metaObject;
            return Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.INetworkCtrlService>().AddNetCtrlObj(ctx, ncCtrl);
        }

        private static NetworkCtrlObject GetNetCtrl(Context ctx, string metaObjectID, NetworkCtrlType type, string objectOperationID = " ")
        {
            // Only started controls (FStart = '1') match, and the type enum is written as its
            // integer value. The first match returned is used.
            string filter = string.Format(" FMetaObjectID = '{0}' and FoperationID = '{1}'  and ftype={2}  and FStart = '1'  ", EscapeSql(metaObjectID), EscapeSql(objectOperationID), (int)type);
            NetworkCtrlObject netCtlObj = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.INetworkCtrlService>().GetNetCtrlList(ctx, filter).FirstOrDefault();

            return netCtlObj;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null passes through unchanged, and string.Format renders it as empty text.
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
