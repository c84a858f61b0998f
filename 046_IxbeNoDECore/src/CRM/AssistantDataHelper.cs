/*
 * Loads the entries of the auxiliary-data types mapped in the switches from the database and keeps
 * them in a static per-type cache that expires thirty minutes after each load. GetAssistDataEntity
 * is the entry point. Under a lock, it calls Init to refresh a type that is missing or expired,
 * then returns the cached list. The two switch methods map each enum value to its type key and
 * back, and Init puts that key into its query. GetDefaultValueOfAssistType reads the cached list
 * to pick the entry flagged as the system default.
 */
using Kingdee.BOS;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Core.CRM
{
    /// <summary>
    /// 动态表单辅助资料数据帮助类。
    /// </summary>
    public class AssistantDataHelper
    {
        /// <summary>
        /// 缓存过期时间，1800秒。
        /// </summary>
        static readonly double ExpireMilliSeconds = 30 * 60 * 1000;

        /// <summary>
        /// 缓存的字典Tuple属性过期时间。
        /// </summary>
        static Dictionary<AssistDateType, Tuple<List<AssistDataEntity>, DateTime>> dataCaches = new Dictionary<AssistDateType, Tuple<List<AssistDataEntity>, DateTime>>();

        /// <summary>
        /// 获取辅助资料编码
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssistDateTypeStr(AssistDateType type)
        {
            // Only CUSTLEVEL and CARDTYPE have keys, and any other value falls through to an empty
            // string. Keep this switch and GetTypeFromString in step, because each maps the
            // other's output back.
            switch (type)
            {
                case AssistDateType.CUSTLEVEL: return "9d69a3b847634a2dbeec2bea1e8edd88";
                case AssistDateType.CARDTYPE: return "a5e912a75ed143d39d8eb68cb4008208";  
            }
            return "";
        }

        /// <summary>
        /// 获取辅助资料编码类型
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public static AssistDateType GetTypeFromString(string typeid)
        {
            // Inverse of GetAssistDateTypeStr; any unknown key, including null, yields NULLTYPE.
            switch (typeid)
            {
                case "a5e912a75ed143d39d8eb68cb4008208": return AssistDateType.CARDTYPE;
                case "9d69a3b847634a2dbeec2bea1e8edd88": return AssistDateType.CUSTLEVEL;
            }
            return AssistDateType.NULLTYPE;
        }

        /// <summary>
        /// 从数据库中获取动态表单辅助资料数据。
        /// </summary>
        /// <param name="ctx">上下文。</param>
        /// <param name="type">辅助资料编码。</param>
        static void Init(Context ctx, AssistDateType type)
        {
            // The query reads labels only for locale 2052, and ISNULL turns missing value and
            // description text into empty strings, so the ToString calls below see non-null
            // values.
            var ret = new List<AssistDataEntity>();
            // 从数据库取出系统预设的动态表单辅助资料数据
            string sSql = string.Format(@"select e.FIsSysPreset, e.FEntryId, ISNULL(el.FDATAVALUE, '') FDataValue, ISNULL(el.FDESCRIPTION, '') FDescription,F_JALMEREN_SYSDEFAULTED
									from T_BAS_ASSISTANTDATA t 
									left join T_BAS_ASSISTANTDATAENTRY e on e.FID = t.FID
									left join T_BAS_ASSISTANTDATAENTRY_L el on el.FENTRYID = e.FENTRYID and el.FLOCALEID = 2052
									where t.FID in ('{0}') and e.FDOCUMENTSTATUS='C' and e.FFORBIDSTATUS='A';", GetAssistDateTypeStr(type));
            DynamicObjectCollection assistEntries = DBUtils.ExecuteDynamicObject(ctx, sSql);
            AssistDataEntity adEntity;
            foreach (DynamicObject entity in assistEntries)
            {
                // Numeric flags become booleans by testing for a value above zero, so 1 gives true
                // and 0 gives false.
                adEntity = new AssistDataEntity
                {
                    EntryId = entity["FEntryId"].ToString(),
                    DateValue = entity["FDataValue"].ToString(),
                    Description = entity["FDescription"].ToString(),
                    IsSysPreset = Convert.ToInt16(entity["FIsSysPreset"]) > 0,
                    IsSysDefaulted = Convert.ToInt16(entity["F_JALMEREN_SYSDEFAULTED"]) > 0//系统默认值
                };
                ret.Add(adEntity);
            }
            // An empty result is never cached, so a type with no rows is queried again on every
            // call, and an earlier cached list for that type stays in place.
            if (ret.Count > 0)
            {
                // The expiry is stamped at load time, so a load at 10:00 expires at 10:30 local
                // time.
                dataCaches[type] = new Tuple<List<AssistDataEntity>, DateTime>(ret, DateTime.Now.AddMilliseconds(ExpireMilliSeconds));
            }
        }

        /// <summary>
        /// 获取动态表单辅助资料数据。先从缓存中获取，如果数据不存在或超时过期，则重新从数据库获取并更新缓存。
        /// </summary>
        /// <param name="ctx">上下文。</param>
        /// <param name="type">辅助资料编码。</param>
        /// <returns>返回动态表单辅助资料数据。</returns>
        public static List<AssistDataEntity> GetAssistDataEntity(Context ctx, AssistDateType type)
        {
            // The dictionary is static and shared by all contexts and threads; reads and writes
            // are made under a lock on it.
            lock (dataCaches)
            {
                // A reload is triggered when the entry is missing or its expiry is at or before
                // now; the query runs while the lock is held, so callers for every type wait for
                // it.
                if (!dataCaches.ContainsKey(type) || dataCaches[type].Item2 <= DateTime.Now)
                {
                    Init(ctx, type);
                }
                // The entry is still missing only when no load has ever returned rows; in that
                // case a new empty list is returned and is not cached.
                if (!dataCaches.ContainsKey(type))
                {
                    return new List<AssistDataEntity>();
                }
                // Returns the cached list itself, which all callers share until the next reload,
                // so callers must not modify it.
                return dataCaches[type].Item1;
            }
        }

        /// <summary>
        /// 获取系默认设置的值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetDefaultValueOfAssistType(Context ctx, AssistDateType type)
        {
            var values = GetAssistDataEntity(ctx, type);
            // The first flagged entry, in the order the query returned the rows, wins; with no
            // flagged entry or no entries at all, the result is an empty string.
            var defaultValue = values.Where(r => r.IsSysDefaulted).FirstOrDefault();
            if (defaultValue != null)
            {
                return defaultValue.EntryId;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// 动态表单辅助资料数据实体类。
    /// </summary>
    public class AssistDataEntity
    {
        /// <summary>
        /// 分录ID。
        /// </summary>
        public string EntryId { get; set; }

        /// <summary>
        /// 辅助资料值。
        /// </summary>
        public string DateValue { get; set; }

        /// <summary>
        /// 描述。
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 是否系统预制，是的话为True，否为False。
        /// </summary>
        public bool IsSysPreset { get; set; }

        /// <summary>
        /// 是否为系统设置默认值
        /// </summary>
        public bool IsSysDefaulted { get; set; }
    }
}
