/*
 * Stores a user's POS password in T_SEC_USER as a lowercase MD5 hex digest, along with a
 * system-generated flag, on the row whose FUSERID matches. The five-argument overload always
 * hashes its input; the six-argument one skips hashing when the caller says the value is already
 * hashed.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web.Security;

namespace IxbeNo.DE.App.Core
{
    public class POSPasswordPolicyService
    {
        public void SavePOSPassword(Context ctx, long userId, string password, string isSystemGen, string salt)
        {
            SavePOSPassword(ctx, userId, password, isSystemGen, salt, false);
        }

        public void SavePOSPassword(Context ctx, long userId, string password, string isSystemGen, string salt, bool hasEncrypted)
        {
            // Callers passing an existing digest must set hasEncrypted, or the stored value
            // becomes a hash of the hash.
            if (!hasEncrypted)
            {
                password = Encrypt(password);
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("UPDATE {0} SET FPOSPASSWORD = @FPOSPASSWORD,  FISSYSTEMGEN = @FISSYSTEMGEN", "T_SEC_USER");
            List<SqlParam> parameters = new List<SqlParam>();
            parameters.Add(new SqlParam("@FPOSPASSWORD", DbType.String, password));
            parameters.Add(new SqlParam("@FISSYSTEMGEN", DbType.String, isSystemGen));

            // The WHERE clause limits the update to rows with the given user id.
            builder.AppendFormat(" WHERE FUSERID = @FUSERID");
            parameters.Add(new SqlParam("@FUSERID", DbType.Int64, userId));
            DBUtils.Execute(ctx, builder.ToString(), parameters);
        }

        public static string Encrypt(string password)
        {
            // The framework returns uppercase hex, so lowering it gives a 32-character lowercase
            // digest.
            password = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5").ToLower();
            return password;
        }
    }
}
