/*
 * Holds login request values as settable strings: user name, password, account id and three
 * WX-prefixed values.
 */
namespace IxbeNo.DE.Mobile.Web.API
{
    public class LoginArg
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AcctId { get; set; }
        public string WXAppId { get; set; }
        public string WXModuleCode { get; set; }
        public string WXCode { get; set; }
    }
}
