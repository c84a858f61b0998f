/*
 * Empty class whose assembly-qualified name ServiceFactory uses as the lookup key for
 * CommonService.
 */
namespace IxbeNo.DE.Mobile.Contracts
{
	public class ICommonService
	{
	}
}
