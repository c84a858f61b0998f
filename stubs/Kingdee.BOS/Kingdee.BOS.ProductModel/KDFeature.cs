// Stand-in for the host platform: a feature of the installed product and the verification rules
// its licence carries.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.ProductModel
{
    public class KDFeature
    {
        public string RuleId { get; set; }
        public KDRulesContainer RulesContainer { get; set; } = new KDRulesContainer();
    }

    public class KDRulesContainer
    {
        public List<string> VerificationRules { get; private set; } = new List<string>();
    }
}
