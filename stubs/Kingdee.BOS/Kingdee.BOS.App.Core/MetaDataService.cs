// Stand-in for the host platform: the metadata service class itself, as app-side code news it up;
// the same form descriptions as Kingdee.BOS.Host.PlatformMetaDataService.
namespace Kingdee.BOS.App.Core
{
    public class MetaDataService : Kingdee.BOS.Host.PlatformMetaDataService
    {
    }
}
