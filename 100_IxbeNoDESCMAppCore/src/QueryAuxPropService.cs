/*
 * Returns auxiliary-property details for selected entry rows of one of several bill forms, for
 * mobile callers. ExecuteService deserializes a JSON list of bill ids, each with optional entry
 * ids, and stores the context. It then calls SelectAuxPropByBill, which merges the list per bill,
 * looks up the form's header and entry tables in hashForm, and runs one SQL query. The rows go to
 * BaseFunc.GetAuxPropDetail and the result is wrapped as a success; any exception becomes a common
 * error response. ServiceUtil adds reflection helpers that read an int property from list items.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.SCM.App.Core.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 查询辅助属性
    /// </summary>
    public class QueryAuxPropService
    {
        /// <summary>
        /// Assigned on every ExecuteService call before any query runs; both GetAuxPropId overloads
        /// and GetAuxPropDetail read it.
        /// </summary>
        private Context ctx;
        private static string TABLE = null;
        private static string TABLE_ENTITY = null;

        /// <summary>
        /// 前台传form，返回form表头和表体表
        /// </summary>
        private Dictionary<string, Tuple<string,string>> hashForm
        {
            // Fills the static map on first access, so all instances share it. A form id that is
            // not listed throws KeyNotFoundException at the lookup, and ExecuteService turns that
            // into an error response.
            get
            {
                if (HashForm == null)
                {
                    HashForm = new Dictionary<string, Tuple<string, string>>
                    {
                        { "DE_SCMS_ApplyGools", Tuple.Create("T_SCMS_ApplyGools","T_SCMS_ApplyGoolsEntry")},
                        { "JALMEREN_SCM_OrderTemplet", Tuple.Create("T_SCM_OrderTemplet","T_SCM_OrderTempletEntry")} ,
                        { "DE_SCMS_ALLOTRECEIPT", Tuple.Create("T_SCMS_ALLOTRECEIPT","T_SCMS_ALLOTRECEIPTENTRY") },
                        { "DE_SCMS_DRB", Tuple.Create("T_SCMS_DRB","T_SCMS_DRBETY") },
                        { "STK_StockCountInput", Tuple.Create("T_STK_STKCOUNTINPUT","T_STK_STKCOUNTINPUTENTRY") },
                        { "STK_TransferDirect", Tuple.Create("T_STK_STKTRANSFERIN","T_STK_STKTRANSFERINENTRY") },
                        { "DE_SCMH_DamageOutStock", Tuple.Create("t_SCMH_DamageOutStock","t_SCMH_DamageOutStockEntry") },
                        { "STK_InStock", Tuple.Create("t_STK_InStock","T_STK_INSTOCKENTRY") },
                        { "PUR_MRB", Tuple.Create("t_PUR_MRB","T_PUR_MRBENTRY") },
                        { "STK_StockCountGain", Tuple.Create("T_STK_STKCOUNTGAIN","T_STK_STKCOUNTGAINENTRY") },
                        { "STK_StockCountLoss", Tuple.Create("T_STK_STKCOUNTLOSS","T_STK_STKCOUNTLOSSENTRY") },
                    };
                    return HashForm;
                }
                return HashForm;
            }
        }
        private static Dictionary<string, Tuple<string, string>> HashForm=null;
      
        public JSONObject ExecuteService(string formId,string param,Context context)
        {
            JSONObject result = new JSONObject();
            try
            {
                List<QueryAuxPropArg> lstArg = KDObjectConverter.DeserializeObject<List<QueryAuxPropArg>>(param);

                ctx = context;
                result = SelectAuxPropByBill(formId, lstArg);

            }
            catch (Exception ex)
            {
                // The error detail carries both the exception message and its stack trace.
                result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError,$"{ex.Message},{ex.StackTrace}");
            }
            return result;

        }
        /// <summary>
        /// 根据不同的单据，查询辅助属性的描述和属性
        /// </summary>
        private JSONObject SelectAuxPropByBill(string formId,List<QueryAuxPropArg> lstArg)
        {
            // An empty list returns an empty success without querying. A null list throws inside
            // Count() and ends up as an error response.
            if (lstArg.Count() <= 0)
            {
                return MobileCommonService.WrapSuccess(new JSONArray(), 0, "");
            }
            List<Dictionary<string,object>> lstBill = new List<Dictionary<string, object>>();
            // Args with the same FId are merged, and their entry ids are concatenated. For
            // example, {5,[1]}, {5,[2]}, {7,null} becomes bill 5 with [1,2] and bill 7 with [].
            foreach (var arg in lstArg)
            {
                var dicBill = lstBill.FirstOrDefault(item => Convert.ToInt64(item["FId"]) == arg.FId);
                if (dicBill == null)
                {
                    dicBill = new Dictionary<string, object>();
                    dicBill["FId"] = arg.FId;
                    dicBill["FEntryIds"] = new List<long>();
                    lstBill.Add(dicBill);
                }

                var lstEntryId = dicBill["FEntryIds"] as List<long>;
                // A null or empty entry list adds nothing, and an empty list later means "all
                // entries of the bill". Once any arg for that bill has entry ids, the bill is
                // restricted to those ids.
                if((arg.FEntryIds!=null)&&(arg.FEntryIds.Count>0))
                    lstEntryId.AddRange(arg.FEntryIds);
            }
            var tpTable = hashForm[formId];
            var rs = GetAuxPropId(lstBill, tpTable);

            List<Dictionary<string, object>> lstRs = BaseFunc.GetAuxPropDetail(ctx, rs);
            return MobileCommonService.WrapSuccess(lstRs, 0, "");
        }

        /// <summary>
        /// Selects every entry of the given bill ids, joined into one IN list, from the form's
        /// entry table (Item2) and header table (Item1).
        /// </summary>
        private DynamicObjectCollection GetAuxPropId(List<long> lstFID, Tuple<string, string> tpTable)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(
                $@"
SELECT T.FID,TE.FENTRYID,TE.FMATERIALID,TE.FAUXPROPID 
FROM {tpTable.Item2} TE 
LEFT JOIN {tpTable.Item1} T ON TE.FID=T.FID
WHERE T.FID IN ({string.Join(",",lstFID)})
");
            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, System.Data.CommandType.Text);
        }

        /// <summary>
        /// Builds one OR clause per bill after the seed "1!=1", so every clause can start with
        /// "or". Bills 5 [1,2] and 7 [] give "WHERE 1!=1 or (T.FID = 5 and TE.FENTRYID in (1,2)) or
        /// (T.FID = 7)". With no bills, nothing matches. The ids are longs formatted straight into
        /// the SQL text.
        /// </summary>
        private DynamicObjectCollection GetAuxPropId(List<Dictionary<string, object>> lstBills, Tuple<string, string> tpTable)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(
                $@"
SELECT T.FID,TE.FENTRYID,TE.FMATERIALID,TE.FAUXPROPID 
FROM {tpTable.Item2} TE 
LEFT JOIN {tpTable.Item1} T ON TE.FID=T.FID
");
            StringBuilder sbCondition = new StringBuilder();
            sbCondition.AppendLine($"WHERE 1!=1");
            foreach (var bill in lstBills)
            {
                var sub = " or (T.FID = {0}{1})";
                var subCondition = "";
                var lstEntryId = bill["FEntryIds"] as List<long>;
                if (lstEntryId.Count > 0)
                {
                    var ids = string.Join(",", lstEntryId);
                    subCondition = $" and TE.FENTRYID in ({ids})";
                }

                sbCondition.AppendLine(string.Format(sub, bill["FId"], subCondition));

            }

            sb.AppendLine(sbCondition.ToString());
                
            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, System.Data.CommandType.Text);
        }
    }
    public class QueryAuxPropArg
    {
        /// <summary>
        /// 单据内码
        /// </summary>
        public long FId { get; set; }
        /// <summary>
        /// 单据分录ID
        /// </summary>
        public List<long> FEntryIds { get; set; }
        
    }
    internal static class ServiceUtil
    {
       
        /// <summary>
        /// Reads the named property from each item through reflection and unboxes it as int, so the
        /// property must be an int. Distinct values are kept in first-seen order: 3, 1, 3 gives
        /// "3,1".
        /// </summary>
        public static string GetWhereValue<T>(this List<T> lst,string propertyName)
        {
            ArrayList al = new ArrayList();
            Type t = typeof(T);
            PropertyInfo f = t.GetProperty(propertyName);
            
            foreach (var item in lst)
            {
                int v = (int)f.GetValue(item,null);
                if (!al.Contains(v))
                    al.Add(v);
            }
            return al.ToSQLWhereString();

        }
        
        /// <summary>
        /// Every element must be a boxed int, or ToArray(typeof(int)) throws.
        /// </summary>
        public  static string ToSQLWhereString(this ArrayList al)
        {
               return
                string.Join(",", (int[])al.ToArray(typeof(int)));
        }
        /// <summary>
        /// Stops at the first item whose property is 0. An empty list returns false.
        /// </summary>
        public static bool IsExitEmptyByList<T>(this List<T> lst,string propertyName)
        {
            bool result = false; 
            foreach (var item in lst)
            {
                if (IsEmptyByObject<T>(item,propertyName))
                {
                    result = true;
                    break;
                }
            }
            return result;
            
        }
        /// <summary>
        /// Only the int value 0 counts as empty; the property must be an int.
        /// </summary>
        public static bool IsEmptyByObject<T>(this T obj,string propertyName)
        {
            Type t = typeof(T);
            PropertyInfo f = t.GetProperty(propertyName);

            int v = (int)f.GetValue(obj, null);
            if (v == 0)
                return true;
            else
                return false;
        }
    }
}
