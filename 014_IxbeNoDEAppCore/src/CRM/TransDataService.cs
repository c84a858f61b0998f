/*
 * Serves data-transfer requests by dispatching on the second '/'-separated segment of ActionName.
 * The execproc action runs a stored procedure for a transfer type and timestamp and returns its
 * first result table. The getsettle action returns the enabled settlement types. Any exception in
 * a handler is caught in Process and reported as a failed ResponseInfo.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public class TransDataService : ITransDataService
    {
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo { Result = false };

            try
            {
                // A name such as "x/ExecProc" yields "ExecProc"; with no '/' ElementAt throws and
                // the catch below reports it.
                string action = contactInfo.ActionName.Split('/').ElementAt(1);              

                switch (action.ToLower())
                {
                    case "execproc":
                        responseInfo = ExecProcedure(ctx, contactInfo);
                        break;
                    case "getsettle":
                        responseInfo = GetSettles(ctx, contactInfo);                        
                        break;
                    default:
                        // Unknown actions keep Result false and return message 303.
                        responseInfo.ReturnValue = MessageHelper.BuildMessage(303, "");
                        break;
                }
            }
            catch (Exception ex)
            {
                responseInfo.Result = false;
                responseInfo.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return responseInfo;
        }

        #region ExecProcedure

        private ResponseInfo ExecProcedure(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo { Result = true, ReturnValue = string.Empty };
            string tranType = string.Empty;
            string maxTimestamp = string.Empty;
            // Both values are captured from inside the HandleToken callback; if it never sets them
            // they stay empty and the check below fails.
            contactInfo.PostData.HandleToken(filter =>
            {
                tranType = filter.GetValue<string>("TRANTYPE");
                maxTimestamp = filter.GetValue<string>("MAXTIMESTAMP");
            });
            if (string.IsNullOrEmpty(tranType) || string.IsNullOrEmpty(maxTimestamp))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }
            //CRM时间戳是Int型
            long timestampValue;
            // The timestamp must parse as a long so it can be written into the EXEC text as a bare
            // number.
            if (!long.TryParse(maxTimestamp.Trim(), out timestampValue))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }
            // Single quotes in the transfer type are doubled so it stays inside its SQL string
            // literal.
            string sp = string.Format("EXEC sp_Tran_CloudDataToCRM '{0}', {1}",
                tranType.Replace("'", "''"), timestampValue);
            var dt = DBUtils.ExecuteDataSet(ctx, sp).Tables[0];
            result.ReturnValue = dt;
            return result;
        }

        #endregion

        #region GetSettles
        private ResponseInfo GetSettles(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            
            // Only rows with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A' are returned; the left join
            // keeps a settlement type that has no name row for locale 2052, leaving FNAME null.
            var sql = @"/*dialect*/ select t.FId, FNUMBER, FNAME,FISSYSPRESET from T_BD_SETTLETYPE t
								left join T_BD_SETTLETYPE_L tl on tl.FID=t.FID and tl.FLOCALEID=2052
								where t.FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A'";            
			var tmpdyns = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql);

            // Result is true only when at least one row came back; the collection, possibly empty,
            // is returned either way.
            result.Result = tmpdyns.Count > 0;
            result.ReturnValue = tmpdyns;
            return result;
        }

        #endregion
    }
}
