/*
 * Acts as a single shared entry point to the online member platform. Each public call gets an
 * adapter through GetAdapter, which reads FOutUrl from the development parameters and returns null
 * when it is empty. The public method then returns null without contacting the platform. The two
 * message-sending methods also return null when the adapter reports that the member message option
 * is closed. Adapters are cached per data centre, server and client id under a lock, so concurrent
 * requests share one adapter and its token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.O2O;

namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 线上会员平台消息管理：平台地址、账套与密钥取自开发参数（FOutUrl、FOutClientID、FOutToken），
    /// 每个数据中心与平台一个服务商客户端，其令牌在进程内复用。
    /// </summary>
    public class WechatManager
    {
        /// <summary>
        /// The parameter form from which every FOut* key is read.
        /// </summary>
        private const string ParameterFormId = "JALMEREN_DevelopParameters";

        private static readonly WechatManager instance = new WechatManager();

        /// <summary>
        /// Keyed by "DBId|server|clientId"; entries are never removed.
        /// </summary>
        private readonly Dictionary<string, JALMERENCustomAdapter> adapters = new Dictionary<string, JALMERENCustomAdapter>();

        public static WechatManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 开发参数的值，未设置时为空串
        /// </summary>
        public static string GetSysParam(Context ctx, string key)
        {
            object value = SystemParameterServiceHelper.GetParamter(ctx, 0, 0, ParameterFormId, key);
            // Unset parameters come back as "", so callers test them with IsNullOrEmpty.
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// 批量发送返还提醒（分期付款模板消息）：每行一条消息，字段名即列名。
        /// 未设平台地址或未开启会员微信消息选项时不发送，返回null。
        /// </summary>
        public WechatContract ReMsgBatch(Context ctx, DataTable dt)
        {
            // An empty or null table returns before any parameter is read.
            if (dt == null || dt.Rows.Count == 0) return null;
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            if (adapter == null || !adapter.IsSendMsgOptionOpened(ctx)) return null;
            // Each row becomes a dictionary of column name to value, with DBNull turned into null.
            // A row with columns openid and amount, where amount is null, gives {openid: value,
            // amount: null}.
            var rows = dt.Rows.Cast<DataRow>()
                .Select(r => dt.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r.IsNull(c) ? null : r[c]))
                .ToList();
            return adapter.SendWechatTemplateMsgBatch(rows);
        }

        /// <summary>
        /// 发送一条会员模板消息（储值、消费等提醒）。
        /// 未设平台地址或未开启会员微信消息选项时不发送，返回null。
        /// </summary>
        public WechatContract PostMessage(Context ctx, WechatTemplateMessage message)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            // A null result here can mean either no URL or a closed option, and the caller cannot
            // tell which.
            if (adapter == null || !adapter.IsSendMsgOptionOpened(ctx)) return null;
            return adapter.SendWechatTemplateMsg(message);
        }

        /// <summary>
        /// 通知平台券已核销（券规则、券类型、券号及活动信息）。未设平台地址时不通知，返回null。
        /// </summary>
        public WechatContract ConsumeCoupon(Context ctx, int ruleId, int type, string code, string activeId = "", decimal publishDate = 0, decimal endTime = 0, string prizeString = "")
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            if (adapter == null) return null;
            return adapter.ConsumeWxCoupon(ruleId, type, code, activeId, publishDate, endTime, prizeString);
        }

        /// <summary>
        /// 向平台申请 CRM 退款（原卡交易流水号、第三方标识）；未设平台地址时返回null。
        /// </summary>
        public WechatRefoundContract Refund(Context ctx, string flowId, string thirdPartyId)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            return adapter == null ? null : adapter.RefundCrm(flowId, thirdPartyId);
        }

        /// <summary>
        /// 平台上开通某模块的门店；未设平台地址时返回null。
        /// </summary>
        public IxbeNo.DE.Core.Wechat.Entity.OrgIdInfoPermit GetOrgIdInfoPermit(Context ctx, string moduleCode)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            return adapter == null ? null : adapter.GetOrgIdInfoPermit(moduleCode);
        }

        /// <summary>
        /// 在平台建立券规则（微信券）。未设平台地址时不建立，返回null。
        /// </summary>
        public WechatContract CreateWxCouponRule(Context ctx, IxbeNo.DE.Core.Wechat.Entity.WechatCouponEntity entity)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            return adapter == null ? null : adapter.CreateWxCouponRule(entity);
        }

        /// <summary>
        /// 删除平台上的券规则。未设平台地址时不删除，返回null。
        /// </summary>
        public WechatContract DeleteWxCouponRule(Context ctx, int ruleId, int type)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            return adapter == null ? null : adapter.DeleteWxCouponRule(ruleId, type);
        }

        /// <summary>
        /// 问平台券规则是否被营销活动引用。未设平台地址时返回null。
        /// </summary>
        public CRMQuoteResult CrmQuoteResult(Context ctx, string couponRuleId)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            return adapter == null ? null : adapter.CrmQuoteResult(couponRuleId);
        }

        /// <summary>
        /// An empty server returns null without creating or caching an entry.
        /// </summary>
        private JALMERENCustomAdapter GetAdapter(Context ctx)
        {
            string server = GetSysParam(ctx, "FOutUrl");
            if (string.IsNullOrEmpty(server)) return null;
            string clientId = GetSysParam(ctx, "FOutClientID");
            // A change of server or client id gives a new key, and so a new adapter, while the old
            // one stays cached.
            string key = ctx.DBId + "|" + server + "|" + clientId;
            // Dictionary is not thread-safe, and this singleton is shared by all requests.
            lock (adapters)
            {
                JALMERENCustomAdapter adapter;
                if (!adapters.TryGetValue(key, out adapter))
                {
                    // FOutToken is read only here, when the first adapter for a key is created.
                    adapter = new JALMERENCustomAdapter(server, clientId, GetSysParam(ctx, "FOutToken"));
                    adapters[key] = adapter;
                }
                return adapter;
            }
        }

        /// <summary>
        /// 解析会员二维码（卡券 code）；未设平台地址时返回null。
        /// </summary>
        public DecodeEntity DecodeWechatMembershipQRCode(Context ctx, string code, int orgId)
        {
            JALMERENCustomAdapter adapter = GetAdapter(ctx);
            return adapter == null ? null : adapter.DecodeWechatCode(code, orgId);
        }
    }
}
