/*
 * Wraps a remote passport and SMS HTTP service: it looks up a user by phone, sends and checks
 * verification codes, sends templated SMS and registers an account. Each call builds a URL with
 * the shared client id and secret, sends a GET or a form-encoded POST through HttpWebRequest,
 * reads the body with GetWebResponseText and turns it into a JsonInfo. SendRegCheckCode and
 * RegistCloudPass also call QueryCloudPassInfo to copy user fields into their result. Only
 * QueryCloudPassInfo catches request failures; the other calls let network and parse exceptions
 * reach the caller.
 */
using System;



using System.Text;


using System.Net;

using System.IO;

using System.Web;



using IxbeNo.DE.Log;



namespace IxbeNo.DE.Utils

{
	public class SMS

	{

		
		
		 /// <summary>
		 /// Sends a GET with the phone escaped into the query string. If the request or read fails,
		 /// the error is logged and the body stays empty, so the caller still gets a JsonInfo,
		 /// never an exception from the network step. When the first data entry has is_exist 1, its
		 /// fields are copied to the top level and errorMsg is "success"; otherwise errorMsg is
		 /// "fail".
		 /// </summary>
		 public static JsonInfo QueryCloudPassInfo(string phone)//查询蜜蜂用户信息

        {

			string url = "http://cloud.example/openapi/passport/user/phone/info?client_id=" + appid + "&client_secret=" + appsecret + "&phone=" + Uri.EscapeDataString(phone);



            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            request.Method = "GET";

            request.ContentType = "application/x-www-form-urlencoded";

            string Return = string.Empty;



            try

            {

                HttpWebResponse response = request.GetResponse() as HttpWebResponse;//返回接收到的Internet资源的Response

                Return = GetWebResponseText(response);//从资源中获得响应

            }

            catch (Exception ex)

            {

                LogHelper.WriteErrorLog("SMS", string.Format("{0},{1},{2}", "QueryCloudPassInfo", "获取HttpWebRequest对象的响应报文失败", ex));

            }

            // If deserialization yields null, a fresh JsonInfo is used so the field assignments
            // below have an object to write to.
            JsonInfo jsonInfo = JSONHelper.DeserializeObject<JsonInfo>(Return) ?? new JsonInfo();

            if (jsonInfo.data != null)

            {

                // Only the first element of data is read; any further entries are ignored.
                if (jsonInfo.data[0].is_exist == 1)

                {

                    // errorCode mirrors errcode in all three branches, which is why callers can
                    // test errorCode == 0 after this method.
                    jsonInfo.errorCode = jsonInfo.errcode;

                    jsonInfo.errorMsg = "success";

                    jsonInfo.is_exist = jsonInfo.data[0].is_exist;

                    jsonInfo.email = jsonInfo.data[0].email;

                    jsonInfo.name = jsonInfo.data[0].name;

                    jsonInfo.phone = jsonInfo.data[0].phone;

                    jsonInfo.uid = jsonInfo.data[0].uid;

                   

                }

                else

                {

                    jsonInfo.errorCode = jsonInfo.errcode;

                    jsonInfo.errorMsg = "fail";

                }

            }

            else

            {

                jsonInfo.errorCode = jsonInfo.errcode;

                jsonInfo.errorMsg = "fail";

            }

            return jsonInfo;

        }



        /// <summary>
        /// Credentials go in the query string while phone and type go in the POST body. When the
        /// service answers errcode 1502, the user is looked up by phone and is_exist, uid, email
        /// and name are copied into the response that is returned.
        /// </summary>
        public static JsonInfo SendRegCheckCode(string phone, int type)

		{

			//{"errcode":0,"description":"sent success","description_cn":"发送成功"}



			//{

			//    "errcode":5001,

			//    "description":"at least one of required parameters (code, access_token) missing",

			//    "description_cn":"缺少必填参数,参数【code,access_token】至少有一项必需传"

			//}



			//{

			//    "errcode":5005,

			//    "description":"wrong client_id or client_secret",

			//    "description_cn":"client_id或者client_secret错误"

			//}

			#region 发送短信验证码

			string url = "http://cloud.example/openapi/passport/account/phone/vcode?client_id=" + appid + "&client_secret=" + appsecret;

			// type is an int, so it needs no escaping; the phone is escaped so characters such as
			// "+" survive form decoding.
			string param = "phone=" + Uri.EscapeDataString(phone) + "&type=" + type;

			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

			request.Method = "POST";

			request.ContentType = "application/x-www-form-urlencoded";

			byte[] buffer = Encoding.UTF8.GetBytes(param);

			using (Stream stream = request.GetRequestStream())

			{

				stream.Write(buffer, 0, buffer.Length);

			}

			HttpWebResponse response = request.GetResponse() as HttpWebResponse;

			string Return = GetWebResponseText(response).Trim();

			JsonInfo jsoninfo = JSONHelper.DeserializeObject<JsonInfo>(Return);
			if (jsoninfo.errcode == 1502)
			{
				JsonInfo jsonInfo = QueryCloudPassInfo(phone);
				// errorCode here is the lookup's own errcode, copied by QueryCloudPassInfo.
				if (jsonInfo.errorCode == 0)
				{
					jsoninfo.is_exist = jsonInfo.is_exist;
					jsoninfo.uid = jsonInfo.uid;
					jsoninfo.email = jsonInfo.data[0].email;
					jsoninfo.name = jsonInfo.data[0].name;
				}
			}
			


			return jsoninfo;
			#endregion

		}

		
		
		/// <summary>
		/// Joins msgParams with "|" in array order, e.g. {"1234","5"} gives "1234|5". The join
		/// tests whether the text built so far is empty, so leading empty entries vanish: {"","a"}
		/// gives "a", while {"a","","b"} gives "a||b".
		/// </summary>
		public static JsonInfo SendPhoneMsg(string phoneNumber, string smscode, string[] msgParams)

		{

			//[
			//	{
			//		"return_code": "0",
			//		"description": "sent successfully",
			//		"description_cn": "发送成功",
			//		"smscode": ""
			//	}
			//]

			string param = string.Empty;

			for (int i = 0; i < msgParams.Length; i++)

			{

				if (param == null || param == "")

				{

					param = msgParams[i];

				}

				else

				{

					param = param + "|" + msgParams[i];

				}

			}

			string url = "https://api.example/msgsrv/sms?client_id=" + appid + "&client_secret=" + appsecret;

			// The country code is fixed at 86, and client_id is sent both in the query string and
			// in the body. Content is escaped so the "|" separators reach the service intact.
			string postData = "country_code=86&phone=" + Uri.EscapeDataString(phoneNumber) + "&smscode=" + smscode + "&client_id=" + appid + "&content=" + Uri.EscapeDataString(param);

			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

			request.Method = "POST";

			request.ContentType = "application/x-www-form-urlencoded";

			byte[] buffer = Encoding.UTF8.GetBytes(postData);

			using (Stream stream = request.GetRequestStream())

			{

				stream.Write(buffer, 0, buffer.Length);

			}

			HttpWebResponse response = request.GetResponse() as HttpWebResponse;

			return JSONHelper.DeserializeObject<JsonInfo>(GetWebResponseText(response));

		}



		/// <summary>
		/// Reads the whole response stream into one string, closes the stream and reader in
		/// finally, and returns the text trimmed. The catch only rethrows, so read errors reach the
		/// caller unchanged.
		/// </summary>
		private static string GetWebResponseText(HttpWebResponse webResponse)

        {

            StreamReader sr = null;

            string content = "";



            try

            {

                sr = new StreamReader(webResponse.GetResponseStream());

                content = sr.ReadToEnd();

            }

            catch { throw; }

            finally

            {

                webResponse.GetResponseStream().Close();

                sr.Close();

                sr = null;

            }



            return content.Trim();

        }

        

        

        

        /// <summary>
        /// POSTs phone, vcode and password, parses the raw reply as a JSON object, then always
        /// looks the user up by phone.
        /// </summary>
        public static JsonInfo RegistCloudPass(string phone, string vcode, string password)

        {

            //非超时的应答内容包括:

            //uid:云通行证UID

           // errorCode:0. 成功
           //errcode:异常码，参见后文下面的列表(如果该字段存在则说明发生了异常，客户端直接以异常返回)
           // errorMsg:http status被预留用做传输层(HTTPS)状态码， 不再做业务系统错误码透传

            string url = "https://api.example/passport/account/phone?client_id=" + appid + "&client_secret=" + appsecret;

            string param = "phone=" + Uri.EscapeDataString(phone) + "&vcode=" + Uri.EscapeDataString(vcode) + "&password=" + Uri.EscapeDataString(password);



            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            request.Method = "POST";

            request.ContentType = "application/x-www-form-urlencoded";

            byte[] buffer = Encoding.UTF8.GetBytes(param);



            using (Stream stream = request.GetRequestStream())

            {

                stream.Write(buffer, 0, buffer.Length);

            }



            HttpWebResponse response = request.GetResponse() as HttpWebResponse;



            JsonInfo result = new JsonInfo();

            string resultJson = GetWebResponseText(response);

            // JObject.Parse throws when the body is not a JSON object, for example an array or an
            // empty string.
            Newtonsoft.Json.Linq.JObject obj = Newtonsoft.Json.Linq.JObject.Parse(resultJson);

            JsonInfo jsonInfo = QueryCloudPassInfo(phone);
            
            // Success when the reply has no errcode, has errcode "0", or the lookup reported
            // errorCode 1502; errcode is compared as text, so "0" matches but "00" would not.
            if (obj != null && (obj["errcode"] == null || obj["errcode"].ToString().Equals("0") || jsonInfo.errorCode == 1502))

            {

                    result.errorCode = 0;
                    result.errorMsg = "success";
                    // User fields are filled only when the lookup succeeded; a success can still
                    // carry an empty uid.
                    if (jsonInfo.errcode == 0)
                            {
                                result.uid = jsonInfo.data[0].uid;
                                result.email = jsonInfo.data[0].email;
                                result.name = jsonInfo.data[0].name;
                                result.phone = jsonInfo.data[0].phone;

                            }

            }

            else

            {

                // Failure is signalled only by errcode 1; errorCode and errorMsg keep their
                // defaults.
                result.errcode = 1;

            }



            return result;

        }



        /// <summary>
        /// Uses the same path as SendRegCheckCode but as a GET, with phone, type and vcode in the
        /// query string. The deserialized reply is returned as is.
        /// </summary>
        public static JsonInfo CheckVCodeIsRight(string phone, string vcode, int type)

        {

            //非超时的应答内容包括:

            //code:必需。 例输入:(0:验证成功 1502:验证码错误 1503:验证码过期1501:未发送验证码)

            //errorCode:0. 成功

            //errcode:异常码，参见后文下面的列表(如果该字段存在则说明发生了异常，客户端直接以异常返回)

            //errorMsg:http status被预留用做传输层(HTTPS)状态码， 不再做业务系统错误码透传



            //返回json

            //{ code: 0, errorCode: 0, errcode: "", errorMsg: "success" }



            //{ code: 0, errorCode: 1, errcode: 1502, errorMsg: "errcode=1502" }

            string url = "http://cloud.example/openapi/passport/account/phone/vcode?client_id=" + appid + "&client_secret=" + appsecret + "&phone=" + Uri.EscapeDataString(phone) + "&type=" + type + "&vcode=" + Uri.EscapeDataString(vcode);



            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            request.Method = "GET";

            request.ContentType = "application/x-www-form-urlencoded";



            HttpWebResponse response = request.GetResponse() as HttpWebResponse;



            return JSONHelper.DeserializeObject<JsonInfo>(GetWebResponseText(response));

        }
        
        
         /// <summary>
         /// Client id and secret are shared by every request and are placed in each URL's query
         /// string.
         /// </summary>
         static string appid = "YOUR_APP_ID";

       static string appsecret = "YOUR_APP_SECRET";

	}

}
