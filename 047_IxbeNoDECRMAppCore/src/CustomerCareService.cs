/*
 * Finds guests whose memorial date falls on today's month and day in any year, and builds the
 * message text to send them. The parameterless overload joins each guest's organization care
 * settings to the message scheme chosen for the memorial type. It then fills that scheme's
 * template for each row into a table of mobile number and message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.CRM.Contracts;
using System.Data;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.CRM.ServiceHelper;

namespace IxbeNo.DE.CRM.App.Core
{
    public class CustomerCareService : ICustomerCareService
    {
        /// <summary>
        /// Binds metaObjectTypeID as the message scheme id, so every returned entry carries that
        /// one scheme's set content in the user's locale.
        /// </summary>
        public DataTable GetMemorialGuest(Context ctx, string metaObjectTypeID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT TGME.FID, TGME.FMEMORIALID, TGME.FMEMORIALDATE, TCSL.FCONTENT");
            strSql.AppendLine(" FROM T_CRM_GUESTMEMORIALENTRY TGME");
            strSql.AppendLine(" LEFT JOIN T_CRM_MessageScheme TCMS ON TCMS.FID = @FSchemeID");
            strSql.AppendLine(string.Format(" LEFT JOIN T_CRM_MessageSet_L TCSL ON TCMS.FCRMMSGID = TCSL.FID AND TCSL.FLocaleID = {0}", ctx.UserLocale.LCID.ToString()));
            strSql.AppendLine(" WHERE MONTH(TGME.FMEMORIALDATE) = MONTH(CURDATE()) AND DAYOFMONTH(TGME.FMEMORIALDATE) = DAYOFMONTH(CURDATE())");
            List<SqlParam> paramList = new List<SqlParam> { new SqlParam("@FSchemeID", KDDbType.String, metaObjectTypeID) };
            return DBUtils.ExecuteDataSet(ctx, strSql.ToString(), paramList).Tables[0];
        }

        public DataTable GetMemorialGuest(Context ctx)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("/*dialect*/ SELECT TGME.*, TCMSL.FCONTENT AS FMSGTEMPLATE");
            strSql.AppendLine(" FROM V_CRM_GUEST TGME");
            strSql.AppendLine(" LEFT JOIN T_CRM_CustCareModelSet TCCMS ON TGME.FUSEORGID = TCCMS.FUSEORGID ");
            strSql.AppendLine(" LEFT JOIN T_CRM_CustCareModelSetEntry TCCMSE ON TCCMS.FID = TCCMSE.FID AND TGME.FMEMORIALID = TCCMSE.FFMEMORIALTYPE");
            strSql.AppendLine(" LEFT JOIN T_CRM_MessageScheme TCMS ON TCMS.FID = TCCMSE.FUSESMSMODEL");
            strSql.AppendLine(string.Format(" LEFT JOIN T_CRM_MessageScheme_L TCMSL ON TCMS.FID = TCMSL.FID AND TCMSL.FLocaleID = {0}", ctx.UserLocale.LCID.ToString()));
            strSql.AppendLine(" WHERE MONTH(FMEMORIALDATE) = MONTH(GETDATE()) AND DATEPART(DD, FMEMORIALDATE) = DATEPART(DD, GETDATE())");
            // Rows without a matching care setting or scheme keep a DBNull template, and so a
            // DBNull message.
            DataTable source = DBUtils.ExecuteDataSet(ctx, strSql.ToString()).Tables[0];

            DataTable result = new DataTable();
            // The mobile column copies the source column's type, so values move across unchanged.
            result.Columns.Add("FMOBILE", source.Columns["FMOBILE"].DataType);
            result.Columns.Add("FMSGTEXT", typeof(string));
            foreach (DataRow row in source.Rows)
            {
                DataRow target = result.NewRow();
                target["FMOBILE"] = row["FMOBILE"];
                target["FMSGTEXT"] = FillMessageTemplate(row, "FMSGTEMPLATE");
                result.Rows.Add(target);
            }
            return result;
        }

        /// <summary>
        /// Replaces every {FBillHead.Column} placeholder with that column's value in the same row:
        /// with FNUMBER equal to C001, Card {FBillHead.FNUMBER} becomes Card C001. A placeholder
        /// naming a column the row lacks is left as written. A DBNull value makes the whole result
        /// DBNull, so a partly filled message is never returned. A null template also returns
        /// DBNull.
        /// </summary>
        private static object FillMessageTemplate(DataRow row, string templateColumn)
        {
            if (row[templateColumn] == DBNull.Value) return DBNull.Value;
            bool hasNull = false;
            string message = Regex.Replace(row[templateColumn].ToString(), @"\{FBillHead\.([^{}]*)\}", m =>
            {
                string column = m.Groups[1].Value;
                if (!row.Table.Columns.Contains(column)) return m.Value;
                object value = row[column];
                if (value == DBNull.Value) { hasNull = true; return string.Empty; }
                return value.ToString();
            });
            return hasNull ? (object)DBNull.Value : message;
        }
    }
}
