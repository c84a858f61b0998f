/*
 * Supports uploads to the big-data platform. CombJson turns each DataTable row into an encrypted
 * data item of a request body. For each row it also appends an update statement that marks the
 * same cloud row FIsTran=1, matching on that row's non-null column values. GetTimeStamp supplies
 * Unix seconds for the body. Post sends the JSON and returns the reply text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Newtonsoft.Json;

namespace IxbeNo.DE.App.Core.UpLoadBigData
{
    /// <summary>
    /// 大数据平台上传的公共方法：时间戳、请求报文组装、POST
    /// </summary>
    public static class BaseFunc
    {
        /// <summary>
        /// UTC 时间戳（秒）
        /// </summary>
        public static long GetTimeStamp()
        {
            // Whole seconds since 1970-01-01 UTC; the fractional part is truncated by the cast.
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// 组装一批数据的请求报文：每行为一条 data（行内容 JSON 加密后放入 message），
        /// 同时为每行生成回写 FIsTran=1 的语句（按该行各列的值定位）
        /// </summary>
        public static string CombJson(DataTable dt, string logType, string dbName, string cloudTable, string bigDataTable, string timestamp, EncryptDecrypt ed, ref List<SqlObject> ltSql)
        {
            var data = new List<object>();
            foreach (DataRow dr in dt.Rows)
            {
                var row = new Dictionary<string, object>();
                var where = new List<string>();
                var ps = new List<SqlParam>();
                foreach (DataColumn col in dt.Columns)
                {
                    object value = dr.IsNull(col) ? null : dr[col];
                    // JSON keys are the column names in lower case. DateTime values become
                    // "yyyy-MM-dd HH:mm:ss" text, and DB nulls become null.
                    row[col.ColumnName.ToLowerInvariant()] = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : value;
                    // Null columns and the FIsTran column itself are left out of the WHERE clause.
                    // They still appear in the uploaded row.
                    if (value == null || string.Equals(col.ColumnName, "FIsTran", StringComparison.OrdinalIgnoreCase))
                        continue;
                    where.Add(string.Format("{0}=@p{1}", col.ColumnName, ps.Count));
                    // Every match value is bound as a string parameter, whatever the column type.
                    ps.Add(new SqlParam("@p" + ps.Count, KDDbType.String, value));
                }
                data.Add(new { logtype = logType, table = bigDataTable, timestamp = timestamp, message = ed.Encrypt(JsonConvert.SerializeObject(row)) });
                // For example, columns FID=5 and FName='a' give "update T set FIsTran=1 where
                // FIsTran=0 and FID=@p0 and FName=@p1". One statement is appended per row, in row
                // order, to the caller's ltSql list.
                ltSql.Add(new SqlObject(string.Format("update {0} set FIsTran=1 where FIsTran=0{1}", cloudTable, string.Concat(where.Select(w => " and " + w))), ps));
            }
            // The data list holds one item per DataTable row, so an empty table yields an empty
            // data array.
            return JsonConvert.SerializeObject(new { logtype = logType, dbname = dbName, timestamp = timestamp, data = data });
        }

        /// <summary>
        /// 以 JSON 报文 POST 到地址，返回应答文本
        /// </summary>
        public static string Post(string url, string json)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";
            byte[] body = Encoding.UTF8.GetBytes(json);
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            // Both the response and its reader are disposed here, unlike CreateHttpResponse in the
            // VIP service.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
