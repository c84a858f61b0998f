// Stand-in for the host platform: the platform's licence service. This stand-in holds no licence:
// every check refuses, and every user counts as a view-only (query-only) licence user.
using System;

namespace Kingdee.BOS.VerificationHelper
{
    public static class LicenseVerifier
    {
        public static bool IsViewOnlyUser(Context ctx)
        {
            return true;
        }

        public static bool IsHaveSystemLicense(Context ctx, string systemName)
        {
            return false;
        }

        public static bool IsHaveLicense(Context ctx, LicenseVerifierArgs args)
        {
            return false;
        }
    }
}
