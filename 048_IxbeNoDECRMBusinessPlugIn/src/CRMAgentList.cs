/*
 * Formats the agent list's FMobile1 column by decrypting stored values that are exactly 20
 * characters long; other values are shown as stored. PraseFilterStrForPhone rewrites an FMobile
 * clause in a filter string as a comparison against part of the encrypted column, for either a
 * 4-digit or an 11-digit number.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Core.CRM;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("经纪人列表插件")]
    public class CRMAgentList : AbstractListPlugIn
    {
        public override void FormatCellValue(FormatCellValueArgs args)
        {
            base.FormatCellValue(args);
            if (args.Header.FieldName.Equals("FMobile1", StringComparison.OrdinalIgnoreCase))
            {
                // Length 20 is the only length decrypted here; null or other lengths keep the
                // default display.
                if (args.DataRow["FMobile1"] != null && args.DataRow["FMobile1"].ToString().Length == 20)
                {
                    args.FormateValue = CRMPhoneEncrypt.Decrypt(args.DataRow["FMobile1"].ToString());
                }
            }
        }


        public override void PrepareFilterParameter(FilterArgs e)
        {
        }

        private string PraseFilterStrForPhone(string filterStr)
        {
            // Filters that already contain substring are returned unchanged, so a rewritten filter
            // is not rewritten again.
            if (!string.IsNullOrEmpty(filterStr) && filterStr.IndexOf("FMobile") >= 0 && filterStr.IndexOf("substring") < 0)
            {
                // Locates the first FMobile clause and its N'...' literal. sFirstStr runs from
                // FMobile to the closing quote, and sPhone is the literal with % removed; for
                // example, FMobile LIKE N'%1234%' gives sPhone 1234.
                int phone = filterStr.IndexOf("FMobile");
                int iFirstN = filterStr.IndexOf("N'", phone);
                int iFirstDot = filterStr.IndexOf("'", iFirstN + 2);
                string sFirstStr = filterStr.Substring(phone, iFirstDot - phone + 1);
                string sPhone = filterStr.Substring(iFirstN + 2, iFirstDot - iFirstN - 2);
                sPhone = sPhone.Replace("%", "");
                //是数值？
                if (CRMCommonHelper.IsNumericFromTryParseDouble(sPhone))
                {
                    string sPhoneUpper = string.Empty;
                    string sTempFilter = string.Empty;
                    // A 4-digit value is encrypted with a fixed 7-digit prefix, and FMobile
                    // characters 17–20 are compared with characters 17–20 of the result
                    // (Substring(16, 4)).
                    if (sPhone.Length == 4)
                    {
                        sPhoneUpper = CRMPhoneEncrypt.Encrypt("1868211" + sPhone, true);
                        sTempFilter = filterStr.Replace(sFirstStr, string.Format("substring(FMobile, 17, 4) in (N'{0}')", sPhoneUpper.Substring(16, 4)));
                    }
                    else if (sPhone.Length == 11)
                    {
                        sPhoneUpper = CRMPhoneEncrypt.Encrypt(sPhone, true);
                        sTempFilter = filterStr.Replace(sFirstStr, string.Format("substring(FMobile, 10, 11) in (N'{0}')", sPhoneUpper.Substring(9, 11)));
                    }
                    else
                    {
                        this.View.ShowErrMessage("手机号只支持后4位匹配或11位全匹配。");
                    }
                    // For any other length sTempFilter is still empty here, so after the error
                    // message the method returns an empty filter; a non-numeric value returns the
                    // filter unchanged.
                    filterStr = sTempFilter;
                }
            }
            return filterStr;
        }
    }
}
