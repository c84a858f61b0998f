/*
 * Records deleted data through IDeletedRecordService using three InsertDeletedRecord overloads;
 * each gets the service, forwards its arguments and closes the service in a finally block. The
 * overloads differ in how the deleted row is described: a dynamic entity with its business
 * metadata, the entity with a string dictionary, or a table name with the row's fid and
 * organization id.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.ServiceHelper
{
    public class DeletedRecordServiceHelper
    {
        /// <summary>
        /// 将被删除的记录插入到删除记录表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dataEntity">被删除动态实体</param>
        /// <param name="businessInfo">被删除实体元数据信息</param>
        /// <returns></returns>
        public static bool InsertDeletedRecord(Context ctx, DynamicObject dataEntity, BusinessInfo businessInfo)
        {
            IDeletedRecordService service = ServiceFactory.GetService<IDeletedRecordService>(ctx);
            try
            {
                // The boolean result comes straight from the service; this wrapper adds no check
                // of its own.
                return service.InsertDeletedRecord(ctx, dataEntity, businessInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 将被删除的记录插入到删除记录表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dataEntity">被删除动态实体</param>
        /// <param name="entityDic"></param>
        /// <returns></returns>
        public static bool InsertDeletedRecord(Context ctx, DynamicObject dataEntity, Dictionary<string, string> entityDic)
        {
            IDeletedRecordService service = ServiceFactory.GetService<IDeletedRecordService>(ctx);
            try
            {
                // entityDic maps strings to strings, and the service reads it; nothing here
                // inspects its keys or values.
                return service.InsertDeletedRecord(ctx, dataEntity, entityDic);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 将被删除的记录插入到删除记录表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="table"></param>
        /// <param name="fid"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static bool InsertDeletedRecord(Context ctx, string table, long fid, long orgId)
        {
            IDeletedRecordService service = ServiceFactory.GetService<IDeletedRecordService>(ctx);
            try
            {
                // Takes no entity at all, so it can be used when only the table name and ids are
                // known.
                return service.InsertDeletedRecord(ctx, table, fid, orgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
