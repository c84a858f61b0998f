// Stand-in for the host platform: what a licence check asks about: an application group and a
// form.
using System;

namespace Kingdee.BOS.VerificationHelper
{
    public class LicenseVerifierArgs
    {
        public LicenseVerifierArgs(string applicationGroupId, string formId)
        {
            ApplicationGroupId = applicationGroupId;
            FormId = formId;
        }

        public string ApplicationGroupId { get; set; }
        public string FormId { get; set; }
    }
}
