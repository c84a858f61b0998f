// Stand-in for the host platform: the session context handed to every plug-in and service.
// A plain holder of the values the host would fill in at sign-in; BosHost fills it from its settings.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Kingdee.BOS
{
    [Serializable]
    public class Context
    {
        public Context()
        {
            UserLocale = CultureInfo.GetCultureInfo(2052);
            LogLocale = UserLocale;
            CurrentOrganizationInfo = new OrganizationInfo();
            DatabaseType = DatabaseType.MySql;
        }

        /// <summary>Database (schema) name on the server named in the host settings.</summary>
        public string DBId { get; set; }
        public string DataCenterName { get; set; }
        /// <summary>The kind of client the request came from.</summary>
        public ClientType ClientType { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string UserToken { get; set; }
        /// <summary>The signed-in user's mobile phone number.</summary>
        public string UserPhone { get; set; }
        public string ServerUrl { get; set; }
        public string IpAddress { get; set; }
        public string ComputerName { get; set; }
        public string Salt { get; set; }
        public string ContextId { get; set; } = Guid.NewGuid().ToString("N");
        public bool IsMultiOrg { get; set; } = true;
        /// <summary>The kind of client the user works in (the stand-in host is the plain web client).</summary>
        public WebType ServiceType { get; set; }
        public CultureInfo UserLocale { get; set; }
        /// <summary>The language the session writes logs and shared texts in.</summary>
        public CultureInfo LogLocale { get; set; }
        /// <summary>The languages the data is kept in (the stand-in: the user's language).</summary>
        public int[] UseLanguageIds { get { return new[] { UserLocale.LCID }; } }
        public OrganizationInfo CurrentOrganizationInfo { get; set; }
        public DatabaseType DatabaseType { get; set; }
        public KDTimeZone CurrentUserTimeZone { get; set; } = new KDTimeZone(TimeZoneInfo.Local);
        public KDTimeZone SystemTimeZone { get; set; } = new KDTimeZone(TimeZoneInfo.Local);
        public AppInfo ThirdApp { get; set; }
        public AppInfo LightApp { get; set; }
        public string CustomName { get; set; }
        public string DisplayVersion { get; set; }
        public string GDCID { get; set; }
        public bool IsCH_ZH_AutoTrans { get; set; }
        public string SessionId { get; set; }
        public List<CultureInfo> UseLanguages { get; set; }
        public string WeiboAuthInfo { get; set; }

        /// <summary>The organisations the user works in: here the one signed in to.</summary>
        public List<OrgInfo> OrgList
        {
            get { return new List<OrgInfo> { new OrgInfo { Id = CurrentOrganizationInfo.ID, Name = CurrentOrganizationInfo.Name } }; }
        }

        /// <summary>The kinds of data centre database.</summary>
        public enum DataBaseCategory
        {
            Normal = 0
        }

        /// <summary>Cache area key: one cache area per data centre database.</summary>
        public string GetAreaCacheKey()
        {
            return DBId ?? string.Empty;
        }
    }

    /// <summary>The organisation the user signed in to.</summary>
    [Serializable]
    public class OrganizationInfo
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public List<long> FunctionIds { get; set; } = new List<long>();
        /// <summary>The accounting system the organisation belongs to (its organisation row's FACCTORGTYPE).</summary>
        public string AcctOrgType { get; set; }
    }

    /// <summary>The third-party or light app the request came through.</summary>
    [Serializable]
    public class AppInfo
    {
        public string appid { get; set; }
        public string eid { get; set; }
        /// <summary>The user's id in the third-party app (a mini program's openId).</summary>
        public string thirdUserId { get; set; }
        /// <summary>The third-party app's (suite's) own app id.</summary>
        public string suiteid { get; set; }
        public string accesstoken { get; set; }
    }

    /// <summary>An organisation of the user's organisation list.</summary>
    [Serializable]
    public class OrgInfo
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
