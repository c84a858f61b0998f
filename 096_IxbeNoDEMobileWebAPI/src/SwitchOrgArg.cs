/*
 * Carries a single integer, OrgId, as the argument of an org switch request.
 */
namespace IxbeNo.DE.Mobile.Web.API
{
    class SwitchOrgArg
    {
        public int OrgId { get; set; }
    }
}
