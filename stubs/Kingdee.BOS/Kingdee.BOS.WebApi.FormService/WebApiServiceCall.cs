// Stand-in for the host platform: the web API's form services, called in the host's process.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.WebApi.FormService
{
    public static class WebApiServiceCall
    {
        /// <summary>
        /// Saves an aux property combination ({"Model":{FIELD:value,...}}; a base data value may be {"FNumber":..,"FID":..},
        /// whose id is kept) as a new row of the form's header table, and answers as the web API does:
        /// Result.ResponseStatus.IsSuccess and SuccessEntitys [{Id}].
        /// </summary>
        public static object FlexSave(Context ctx, string formId, string data)
        {
            JObject root = JObject.Parse(data);
            JObject model = root["Model"] as JObject ?? root;
            var head = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo.Entrys[0];
            long id = new SequenceReader(ctx).GetSequence(head.TableName, 1).First();
            var cols = new List<string> { head.EntryPkFieldName };
            var ps = new List<SqlParam> { new SqlParam("@p0", KDDbType.Int64, id) };
            foreach (var p in model.Properties().Where(p => !string.Equals(p.Name, head.EntryPkFieldName, System.StringComparison.OrdinalIgnoreCase)))
            {
                var f = head.Fields.FirstOrDefault(x => string.Equals(x.Key, p.Name, System.StringComparison.OrdinalIgnoreCase));
                JToken v = p.Value is JObject o ? (o["FID"] ?? o["Id"] ?? o["FNumber"]) : p.Value;
                cols.Add(f == null ? p.Name : f.FieldName);
                ps.Add(new SqlParam("@p" + ps.Count, KDDbType.String, v == null ? null : v.ToString()));
            }
            DBUtils.Execute(ctx, string.Format("INSERT INTO {0} ({1}) VALUES ({2})", head.TableName, string.Join(",", cols),
                string.Join(",", ps.Select(x => x.Name))), ps);
            var entity = new Dictionary<string, object> { { "Id", id } };
            var status = new Dictionary<string, object> { { "IsSuccess", true }, { "SuccessEntitys", new List<object> { entity } } };
            return new Dictionary<string, object> { { "Result", new Dictionary<string, object> { { "ResponseStatus", status }, { "Id", id } } } };
        }
    }
}
