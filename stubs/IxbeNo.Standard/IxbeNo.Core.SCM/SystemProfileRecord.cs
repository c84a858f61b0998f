// Stand-in for the platform maker's standard modules: one organization's value of a supply chain
// system parameter.
using System;

namespace IxbeNo.Core.SCM
{
    [Serializable]
    public class SystemProfileRecord
    {
        public long FOrgId { get; set; }
        public string FValue { get; set; }
    }
}
