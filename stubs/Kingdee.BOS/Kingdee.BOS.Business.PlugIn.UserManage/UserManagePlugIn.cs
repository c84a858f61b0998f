// Stand-in for the host platform: the user form's (SEC_User) plug-in; the product's subclass skips
// its initialisation for a POS user, the platform's own handling is not had here.
using Kingdee.BOS.Core.Bill.PlugIn;

namespace Kingdee.BOS.Business.PlugIn.UserManage
{
    public class UserManagePlugIn : AbstractBillPlugIn
    {
    }
}
