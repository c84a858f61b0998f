/*
 * Contract returning entry rows for a context; ServiceFactory maps it to CreditAccountInitService.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Mobile.Contracts
{
	public interface ICreditAccountInitService
	{
		DynamicObjectCollection GetEntryData(Context ctx);
	}
}
