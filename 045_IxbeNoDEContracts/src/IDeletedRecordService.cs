using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 功能描述：
    /// 被删除单据的服务
    /// <para>插入被删除的数据</para>
    /// </summary>
    public interface IDeletedRecordService
    {
        /// <summary>
        /// 插入事物表
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dataEntity">数据实体</param>
        /// <param name="businessInfo">业务对象</param>
        /// <returns>返回成功与否</returns>
        bool InsertDeletedRecord(Context ctx, DynamicObject dataEntity, BusinessInfo businessInfo);
        /// <summary>
        /// 插入事物表
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="dataEntity">数据实体</param>
        /// <param name="entityDic">属性名对照</param>
        /// <returns>返回成功与否</returns>
        bool InsertDeletedRecord(Context ctx, DynamicObject dataEntity,
            Dictionary<string, string> entityDic);
        /// <summary>
        /// 插入事物表
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="table">表名</param>
        /// <param name="fid">数据内码</param>
        /// <param name="orgId">组织内码</param>
        /// <returns>返回成功与否</returns>
        bool InsertDeletedRecord(Context ctx, string table, long fid, long orgId);
    }
}
