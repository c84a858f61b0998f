// Stand-in for the host platform: signing a user in. The data centre (AcctID) is a database of the
// host server; the user is found there by name in T_SEC_USER, whose FPASSWORD holds the password's
// hash (ConfidentialDataSecurityUtil.HashString, or GenSecurityPW with the salt in FMEMO), as the
// product's own password check reads it. A right password gives a new session context (user,
// database, a new token); a wrong one, an unknown user or data centre is refused. Signing out ends
// nothing the host keeps.
using System;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Performance.Common;
using Kingdee.BOS.Util;

namespace Kingdee.BOS.ServiceHelper
{
    public static class LoginServiceHelper
    {
        public static LoginResult Login(PerformanceContext performanceContext, string serverUrl, LoginInfo loginInfo)
        {
            var result = new LoginResult();
            if (string.IsNullOrWhiteSpace(loginInfo.AcctID))
            {
                result.Message = "数据中心不存在！";
                return result;
            }
            var ctx = new Context { DBId = loginInfo.AcctID, DataCenterName = loginInfo.AcctID, UserName = loginInfo.Username, ServerUrl = serverUrl };
            DynamicObject user;
            try
            {
                user = DBUtils.ExecuteDynamicObject(ctx, "SELECT FUSERID, FPASSWORD, FMEMO FROM T_SEC_USER WHERE FNAME = @name", null, null, CommandType.Text,
                    new SqlParam("@name", KDDbType.String, loginInfo.Username ?? string.Empty)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                result.Message = "数据中心不存在！" + ex.Message;
                return result;
            }
            string password = loginInfo.PasswordIsEncrypted ? ConfidentialDataSecurityUtil.Decipher(loginInfo.Password) : loginInfo.Password;
            string salt = user == null ? null : Convert.ToString(user["FMEMO"]);
            string hash = string.IsNullOrWhiteSpace(salt) ? ConfidentialDataSecurityUtil.HashString(password) : ConfidentialDataSecurityUtil.GenSecurityPW(password, salt);
            if (user == null || !hash.Equals(Convert.ToString(user["FPASSWORD"])))
            {
                result.Message = "用户名或密码错误！";
                return result;
            }
            ctx.UserId = Convert.ToInt64(user["FUSERID"]);
            ctx.UserToken = Guid.NewGuid().ToString("N");
            result.Context = ctx;
            result.IsSuccessByAPI = true;
            return result;
        }

        // The stand-in host keeps no sessions of its own (a session is the Context it handed out),
        // so signing out leaves nothing to end here.
        public static void Logout(Context ctx)
        {
        }
    }
}
