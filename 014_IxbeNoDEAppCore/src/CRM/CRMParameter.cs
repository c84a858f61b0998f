/*
 * Keeps one commission-settings record per data center (ctx.DBId) in a static list. GetFxSet loads
 * the record from t_crm_fxset the first time a data center asks, and returns the cached object on
 * later calls. When the table is empty, GetFxSet caches an all-zero record, so the query is not
 * repeated for that data center. ModifyFxSet changes only the cached entry, updating it in place
 * or appending the given object, and writes nothing to the database. CommissionEntity holds the
 * settings and ShareJournalEntity describes one commission flow record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// CRM相关参数类
    /// </summary>
    [Description("CRM相关参数类")]
    public class CRMParameter
    {
        /// <summary>
        /// 共享分销参数
        /// </summary>
        public static List<CommissionEntity> FxSetList = new List<CommissionEntity>();
        /// <summary>
        /// 获取分销参数集信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static CommissionEntity GetFxSet(Context ctx)
        {
            // Placeholder only; every branch below replaces it, so these constructor defaults
            // never reach the caller.
            CommissionEntity commissionEntity = new CommissionEntity();
            // Once an entry exists for ctx.DBId the table is not read again; later database
            // changes reach the cache only through ModifyFxSet.
            if (!FxSetList.Exists(m => (m.FDbId == ctx.DBId)))
            {
                string fxSetSql = "/*dialect*/select * from t_crm_fxset";
                DynamicObjectCollection fxSetObj = DBUtils.ExecuteDynamicObject(ctx, fxSetSql);
                // Only the first row is read, and the Group columns feed FShareRule and
                // FShareStyle. A NULL in a numeric column makes Convert throw before anything is
                // cached, while a NULL FCardtype becomes an empty string.
                if (fxSetObj.Count > 0)
                {
                    commissionEntity = new CommissionEntity
                    {
                        FDbId = ctx.DBId,
                        FStatue = Convert.ToInt32(fxSetObj[0]["FStatue"]),
                        FShareRule = Convert.ToInt32(fxSetObj[0]["FShareRuleGroup"]),
                        FAmt = Convert.ToDecimal(fxSetObj[0]["FAmt"]),
                        FRate = Convert.ToDecimal(fxSetObj[0]["FRate"]),
                        FShareStyle = Convert.ToInt32(fxSetObj[0]["FShareStyleGroup"]),
                        FCardtype = fxSetObj[0]["FCardtype"].ToString()
                    };
                    FxSetList.Add(commissionEntity);
                }
                else
                {
                    // An empty table is cached as an all-zero record whose FCardtype is "" rather
                    // than the constructor's "0", so the query is not repeated for this data
                    // center.
                    commissionEntity = new CommissionEntity
                    {
                        FDbId = ctx.DBId,
                        FStatue = 0,
                        FShareRule = 0,
                        FAmt = 0,
                        FRate = 0,
                        FShareStyle = 0,
                        FCardtype = ""
                    };
                    FxSetList.Add(commissionEntity);
                }
            }
            else
            {
                // Returns the cached instance itself, so a caller that changes its fields changes
                // what every later call sees.
                commissionEntity = FxSetList.Find(m => (m.FDbId == ctx.DBId));
            }
            return commissionEntity;
        }

        /// <summary>
        /// 修改分销参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ce"></param>
        public static void ModifyFxSet(Context ctx, CommissionEntity ce)
        {
            if (FxSetList.Exists(m => (m.FDbId == ctx.DBId)))
            {
                // Fields are copied onto the cached object instead of replacing it, so references
                // already handed out by GetFxSet see the new values.
                FxSetList.Find(m => (m.FDbId == ctx.DBId)).FStatue = ce.FStatue;
                FxSetList.Find(m => (m.FDbId == ctx.DBId)).FShareRule = ce.FShareRule;
                FxSetList.Find(m => (m.FDbId == ctx.DBId)).FAmt = ce.FAmt;
                FxSetList.Find(m => (m.FDbId == ctx.DBId)).FRate = ce.FRate;
                FxSetList.Find(m => (m.FDbId == ctx.DBId)).FShareStyle = ce.FShareStyle;
                FxSetList.Find(m => (m.FDbId == ctx.DBId)).FCardtype = ce.FCardtype;
            }
            else
            {
                // Stored by reference with whatever FDbId it carries; later lookups find it only
                // by comparing that value with ctx.DBId.
                FxSetList.Add(ce);
            }
        }
    }

    /// <summary>
    /// 分销参数实体
    /// </summary>
    [Description("分销参数实体")]
    public class CommissionEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CommissionEntity()
        {
            this.FDbId = "";
            this.FStatue = 0;
            this.FShareRule = 0;
            this.FAmt = 0;
            this.FRate = 0;
            this.FShareStyle = 0;
            // Defaults used when a caller builds its own instance; GetFxSet sets every field
            // itself in both of its branches.
            this.FCardtype = "0";
        }
        /// <summary>
        /// 数据中心ID
        /// </summary>
        public string FDbId { get; set; }
        /// <summary>
        /// 分销申请状态   0-无需审核|1-审核
        /// </summary>
        public int FStatue { get; set; }
        /// <summary>
        /// 分佣规则
        /// </summary>
        public int FShareRule { get; set; }
        /// <summary>
        /// 分佣金额
        /// </summary>
        public decimal FAmt { get; set; }
        /// <summary>
        /// 分佣比例
        /// </summary>
        public decimal FRate { get; set; }
        /// <summary>
        /// 分佣方式
        /// </summary>
        public int FShareStyle { get; set; }
        /// <summary>
        /// 分佣卡类型  1-粉丝卡  2-销售卡
        /// </summary>
        public string FCardtype { get; set; }
    }

    /// <summary>
    /// 分佣流水实体
    /// </summary>
    [Description("分佣流水实体")]
    public class ShareJournalEntity
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public int GuestId;
        /// <summary>
        /// 使用组织ID
        /// </summary>
        public long UseOrgId;
        /// <summary>
        /// 消费日期
        /// </summary>
        public DateTime ConsumeTime;
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal BillAmt;
        /// <summary>
        /// 佣金
        /// </summary>
        public decimal ShareAmt;
        /// <summary>
        /// 分佣规则
        /// </summary>
        public int Sharerule;
        /// <summary>
        /// 被返佣用户
        /// </summary>
        public int Referees;
        /// <summary>
        /// 流水是否取消
        /// </summary>
        public char IsCancel;
        /// <summary>
        /// 流水id
        /// </summary>
        public string ConsumeFlowId;
    }
}
