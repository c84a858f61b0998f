// Stand-in for the host platform: the management centre's licence service. Like the platform's
// licence service here it always refuses: it answers that an import of the asked type is being
// recorded, so a check that lets an unlicensed environment go on only when nothing is being
// imported never lets it go on.
using System;
using Kingdee.BOS.MC.Contracts;

namespace Kingdee.BOS.MC.App
{
    public class LicenseService
    {
        public ServiceResult<bool> ExistsImportRecording(Context ctx, int importType)
        {
            return new ServiceResult<bool> { Successful = true, Result = true };
        }
    }
}
