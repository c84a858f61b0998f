// Stand-in for the host platform: what a client signs in with: the data centre (AcctID), the user
// and the password (ciphered by ConfidentialDataSecurityUtil.CipherText when PasswordIsEncrypted).
using System;

namespace Kingdee.BOS.Authentication
{
    [Serializable]
    public class LoginInfo
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string AcctID { get; set; }
        public AuthenticationType AuthenticateType { get; set; }
        public int Lcid { get; set; }
        public bool PasswordIsEncrypted { get; set; }
        public LoginType LoginType { get; set; }
    }

    public enum AuthenticationType
    {
        PwdAuthentication = 1,
        UserPassword,
        Normal
    }

    public enum LoginType
    {
        NormalERPLogin = 0,
        API,
        Form,
        Custom
    }
}
