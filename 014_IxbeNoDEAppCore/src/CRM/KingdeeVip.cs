/*
 * Decides whether a phone number belongs to a user of one of a few fixed organizations by chaining
 * three HTTP GET calls to a cloud API: phone to user id, user id to access token, and token to the
 * user's organization list. Each step parses the JSON reply with Newtonsoft.Json into the entry
 * types declared after the namespace. A step returns an empty string or false on an exception, a
 * non-zero errcode or missing data. IsKingdeeEmployee runs the steps in that order and returns
 * false as soon as one yields nothing. The base address and client credentials are public static
 * fields placed in each query string.
 */
using System;
using System.Collections.Generic;
namespace IxbeNo.DE.App.Core.CRM
{
    public class KingdeeVip
    {
        /// <summary>
        /// Static and writable, so a change affects every instance and every later request.
        /// </summary>
        public static string cloudApiSer_Url = "https://api.cloudservice.example/";
        public static string cloud_appid = "YOUR_APP_ID";//星空appid
        public static string cloud_appsecret = "YOUR_APP_SECRET";//星空 appsecret

        /// <summary>
        /// Returns the user id for a phone number, or "" when the request fails, the reply is empty
        /// or the user does not exist.
        /// </summary>
        private string GetUid(string cellPhone)
        {
            PhoneEntry pe = new PhoneEntry();
            string url = string.Format("{0}passport/user/phone/info?client_id={1}&client_secret={2}&phone={3}",
                cloudApiSer_Url, cloud_appid, cloud_appsecret, cellPhone);
            string result = string.Empty;
            try
            {
                result = IxbeNo.DE.Core.O2O.HttpHelper.HttpGetString(url, "application/json", 300000);
                // An empty reply returns before any logging or parsing.
                if (string.IsNullOrEmpty(result))
                {
                    return "";
                }
                // The raw reply is logged in full before parsing.
                Kingdee.BOS.Log.Logger.Info("CY_GetPhoneEntry", result);
                pe = Newtonsoft.Json.JsonConvert.DeserializeObject<PhoneEntry>(result);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error("CY_GetPhoneEntry_Error", result, ex);
                return "";
            }
            // Only the first data entry is read; a missing response or an empty data list yields "".
            if (pe != null && pe.errcode == 0 && pe.data != null && pe.data.Count > 0 && pe.data[0].is_exist == "1")
            {
                return pe.data[0].uid;
            }
            return "";
        }

        /// <summary>
        /// Unlike GetUid, this has no empty-reply check: an empty reply deserializes to null and
        /// ends in "", and an exception from the request or parsing is caught the same way.
        /// </summary>
        private string GetToken(string uid)
        {
            UidEntry ue = new UidEntry();
            string url = string.Format("{0}auth/uid/access_token?client_id={1}&client_secret={2}&uid={3}",
                cloudApiSer_Url, cloud_appid, cloud_appsecret, uid);
            string result = string.Empty;
            try
            {
                result = IxbeNo.DE.Core.O2O.HttpHelper.HttpGetString(url, "application/json", 5000);
                Kingdee.BOS.Log.Logger.Info("CY_GetUidEntry", "access token response received");
                ue = Newtonsoft.Json.JsonConvert.DeserializeObject<UidEntry>(result);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error("CY_GetUidEntry_Error", result, ex);
                return "";
            }
            // A missing response or data object yields "".
            if (ue != null && ue.errcode == 0 && ue.data != null)
            {
                return ue.data.access_token;
            }
            return "";
        }

        /// <summary>
        /// Fetches the organizations of the user behind the token and checks their tid values.
        /// </summary>
        private bool IsKingdee(string token)
        {
            CompanyEntry ce = new CompanyEntry();
            string url = string.Format("{0}passport/user/orgs?access_token={1}", cloudApiSer_Url, token);
            string result = string.Empty;
            try
            {
                result = IxbeNo.DE.Core.O2O.HttpHelper.HttpGetString(url, "application/json", 8000);
                ce = Newtonsoft.Json.JsonConvert.DeserializeObject<CompanyEntry>(result);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error("CY_GetImployeeEntry_Error", result, ex);
                return false;
            }
            // True when any organization of the user has one of these fixed tid values; an error
            // code or a null data list yields false.
            return ce != null && ce.errcode == 0 && ce.data != null
                && ce.data.Exists(m => (m.tid == "5" || m.tid == "836290" || m.tid == "5323114"));
        }

        /// <summary>
        /// 是否为本公司员工
        /// </summary>
        /// <param name="cellPhone"></param>
        /// <returns></returns>
        public bool IsKingdeeEmployee(string cellPhone)
        {
            bool info = false;
            string uid = GetUid(cellPhone);
            // A uid of "0" counts as missing, the same as an empty one, and no token is requested.
            if (string.IsNullOrEmpty(uid) || uid == "0")
            {
                info = false;
            }
            else
            {
                string returnStr = GetToken(uid);
                // A token of "0" or "" skips the organization check, so the result stays false.
                if (!string.IsNullOrEmpty(returnStr) && returnStr != "0")
                {
                    info = IsKingdee(returnStr);
                }
            }
            return info;
        }
    }
}

/// <summary>
/// Declared in the global namespace, outside the CRM namespace. Newtonsoft.Json fills its
/// properties from the phone lookup reply, and errcode 0 marks success.
/// </summary>
public class PhoneEntry
{
    public int errcode { get; set; }

    public string description { get; set; }

    public List<PhoneEntryInfo> data { get; set; }
}

public class PhoneEntryInfo
{
    public string atavar { get; set; }

    public string email { get; set; }

    public string gender { get; set; }

    /// <summary>
    /// GetUid accepts only the string "1" here.
    /// </summary>
    public string is_exist { get; set; }

    public string name { get; set; }

    public string nickname { get; set; }

    public string phone { get; set; }

    public string uid { get; set; }
}

/// <summary>
/// Reply of the token request; GetToken reads only errcode and data.access_token.
/// </summary>
public class UidEntry
{
    public int errcode { get; set; }

    public string description { get; set; }

    public UidEntryInfo data { get; set; }
}

public class UidEntryInfo
{
    public string access_token { get; set; }

    public string avatar { get; set; }

    public string expires { get; set; }

    public string expires_in { get; set; }

    public string gender { get; set; }

    public string nickname { get; set; }

    public string uid { get; set; }
}

/// <summary>
/// Reply of the organization request; IsKingdee reads errcode and each entry's tid.
/// </summary>
public class CompanyEntry
{
    public int errcode { get; set; }

    public string description { get; set; }

    public List<CompanyEntryInfo> data { get; set; }
}

public class CompanyEntryInfo
{
    public string avatar { get; set; }

    public string eid { get; set; }

    public string is_admin { get; set; }

    public string is_auth { get; set; }

    public string is_creator { get; set; }

    public string is_yzj_hide { get; set; }

    public string name { get; set; }

    public string secret { get; set; }

    /// <summary>
    /// Compared as a string against fixed values in IsKingdee.
    /// </summary>
    public string tid { get; set; }

    public string type { get; set; }
}
