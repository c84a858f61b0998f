/*
 * Limits trial-version usage by comparing row counts of a feature's bill header tables with counts
 * granted in the platform licence. Veryfy maps the feature rule ID to its bills, reads the granted
 * counts, and counts each header table. Bills whose count exceeds the grant are reported with
 * their granted number. An unknown feature passes, and a feature missing from the licence grants 0
 * for every bill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core.VeryfyDemoVersion
{
    /// <summary>
    /// 试用版单据数量控制：特性的业务单据在库中的记录数不得超过平台许可对该特性授予的数量。
    /// 许可的特性中，校验规则“单据标识:数量”给出各单据的授权记录数；许可中没有该特性（未注册）时授权数为 0。
    /// </summary>
    public class VeryfyDemoVersionService : IVeryfyDemoVersionService
    {
        /// <summary>
        /// 特性对应的业务单据及其表头表
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> FeatureBills = new Dictionary<string, Dictionary<string, string>>
        {
            {
                "CY_WMDDGL", new Dictionary<string, string>
                {
                    { "JALMEREN_MTTakeAwayBill", "T_TALNOVEL_MTTakeAway" },
                    { "JALMEREN_ELMTakeAwayBill", "T_TALNOVEL_ELMTakeAway" },
                    { "JALMEREN_MTTakeAwayOrder", "T_TALNOVEL_MTTakeAwayOrder" },
                    { "JALMEREN_ELMTakeAwayOrder", "T_TALNOVEL_ELMTakeAwayOrder" },
                }
            },
            {
                "CY_TCDHTX", new Dictionary<string, string>
                {
                    { "JALMEREN_CateringMealPlan", "T_GM_CateringMealPlan" },
                }
            },
        };

        /// <summary>
        /// 校验特性的单据数量；超出授权的单据及其授权数放入 dicBillCount，有超出时返回 false
        /// </summary>
        public bool Veryfy(Context ctx, string featureRuleId, out Dictionary<string, int> dicBillCount)
        {
            dicBillCount = new Dictionary<string, int>();
            Dictionary<string, string> bills;
            // A null, empty or unmapped feature rule ID passes without any database query.
            if (string.IsNullOrEmpty(featureRuleId) || !FeatureBills.TryGetValue(featureRuleId, out bills))
            {
                return true;
            }
            Dictionary<string, int> granted = GetGrantedCounts(ctx, featureRuleId);
            foreach (KeyValuePair<string, string> bill in bills)
            {
                int allowed;
                // A bill with no granted entry leaves allowed at 0, so any existing record counts
                // as over the limit.
                granted.TryGetValue(bill.Key, out allowed);
                // Counts every row of the header table, across all organisations and statuses.
                long count = DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(1) FROM " + bill.Value, 0L);
                if (count > allowed)
                {
                    // The value stored is the granted count, not the actual row count.
                    dicBillCount[bill.Key] = allowed;
                }
            }
            return dicBillCount.Count == 0;
        }

        /// <summary>
        /// 平台许可对特性授予的各单据记录数（特性的校验规则“单据标识:数量”）；许可中没有该特性时为空
        /// </summary>
        private static Dictionary<string, int> GetGrantedCounts(Context ctx, string featureRuleId)
        {
            // Keys ignore case, so a rule written with different letter case still matches the
            // bill identifiers.
            Dictionary<string, int> granted = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            ProductModelContainer container = ProductModelContainerFactory.TryGetCurrent(ctx);
            // A missing container or product is treated like an unregistered feature: no grants.
            KDFeature feature = container == null || container.KDProduct == null ? null
                : container.KDProduct.Features.FirstOrDefault(f => f.RuleId == featureRuleId);
            if (feature == null)
            {
                return granted;
            }
            foreach (string rule in feature.RulesContainer.VerificationRules)
            {
                // For example, "JALMEREN_CateringMealPlan:50" grants that bill 50 records. Rules
                // with more than one colon or a non-numeric count are skipped, and a later rule
                // for the same bill overwrites an earlier one.
                string[] parts = (rule ?? string.Empty).Split(':');
                int count;
                if (parts.Length == 2 && int.TryParse(parts[1], out count))
                {
                    granted[parts[0].Trim()] = count;
                }
            }
            return granted;
        }
    }
}
