// Stand-in for the maker's manufacturing module: the base of its bill conversion plug-ins. It adds
// nothing to the host's conversion events here; subclasses override them and call back.
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;

namespace IxbeNo.MFG.App.ConvertPlugIn
{
    public class BaseBillConvertServicePlugIn : AbstractConvertPlugIn
    {
    }
}
