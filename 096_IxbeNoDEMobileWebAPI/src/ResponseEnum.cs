/*
 * Status codes that Login passes to the response helpers: SUCCESS, 0, on success and LOGIN_FAIL,
 * 5, when the platform rejects the login.
 */
namespace IxbeNo.DE.Mobile.Web.API
{
    class ResponseEnum
    {
        public static int SUCCESS = 0;
        public static int LOGIN_FAIL = 5;
        public static int UNDEFINE_API = 10;
        public static int ERROR_PARAM = 11;
        public static int ERROR_ACTION = 12;
        public static int ERROR_CONTEXT = 13;
        public static int ERROR_CRM_AUTH = 14;
        public static int OTHER_ERROR = 999;
    }
}
