/*
 * Returns an empty string as the auto-close delivery organization setting.
 */
namespace IxbeNo.DE.App.Service
{
    public class ParameterService
    {
        public string GetAutoCloseDeliveryOrg()
        {
            return "";
        }
    }
}
