// Stand-in for the host platform: the platform's check of a licensed product feature. This stand-in
// holds no licence: every feature is refused.
using System;

namespace Kingdee.BOS.VerificationHelper.Verifiers
{
    public static class FeatureVerifier
    {
        public static void CheckFeature(Context ctx, string featureRuleId)
        {
            throw new KDException("FeatureVerifier", "the feature " + featureRuleId + " is not licensed");
        }
    }
}
