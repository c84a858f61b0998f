/*
 * Declares an empty public helper class with no members, so nothing here runs.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    public class CommonServiceHelper
    {

    }
}
