/*
 * Customizes the guest list around encrypted phone numbers. The list decrypts stored numbers for
 * display, masks them for roles flagged for encryption, encrypts them on import and rewrites phone
 * filters into matches on parts of the encrypted text. OnInitialize fixes the masking flag once
 * per list instance. BeforeDoOperation sets an export flag that BeforeExportDataNew reads, so
 * exported numbers are decrypted only for unmasked users during the two export operations. Filter
 * preparation also restricts the list to FISMEMBER 1 in one subsystem. Toolbar clicks open the
 * coupon-issue form after a permission check, and block transfer for selected guests whose FID
 * differs from FMASTERID.
 */
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Bill;
using IxbeNo.DE.Core.CRM;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 客户(餐饮)列表插件
    /// </summary>
    [Description("客户(餐饮)列表插件")]
    public class CRMGuestList : AbstractListPlugIn
    {
        /// <summary>
        /// Form opened by the tbCouponIssueEdit button; the permission check runs against it as
        /// well.
        /// </summary>
        const string CouponIssueFormId = "JALMEREN_DE_CRM_CouponIssue";
        /// <summary>
        /// Read by FormatCellValue to decide masking and by BeforeExportDataNew to decide whether
        /// exported numbers are decrypted.
        /// </summary>
        private bool needEcryptPhoneNumber; // 是否需要手机号加密, 如果用户设置手机号加密, 则需要加密
        /// <summary>
        /// True only while the latest operation started is ExportData or
        /// ExportDataByImportTemplate.
        /// </summary>
        private bool needShowPhoneNumber;
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Computed once, when the list opens, for the current organization and user.
            needEcryptPhoneNumber = CRMCommonHelper.IsRolePhoneNeedEncryted(this.Context, this.Context.CurrentOrganizationInfo.ID, this.Context.UserId);
        }

        public override void FormatCellValue(FormatCellValueArgs args)
        {
            base.FormatCellValue(args);

            if (args.Header.FieldName.Equals("FMOBILE", StringComparison.OrdinalIgnoreCase))
            {
                // Only values of exactly 20 characters are treated as encrypted; any other value,
                // such as a plain 11-digit number, is shown as stored.
                if (args.DataRow["FMobile"] != null && args.DataRow["FMobile"].ToString().Length == 20)
                {
                    // Masked roles see the decrypted number passed through GetPhoneShowStr;
                    // everyone else sees the full decrypted number.
                    args.FormateValue = needEcryptPhoneNumber ? GetPhoneShowStr(CRMPhoneEncrypt.Decrypt(args.DataRow["FMobile"].ToString())) : CRMPhoneEncrypt.Decrypt(args.DataRow["FMobile"].ToString());
                }
            }
        }

        /// <summary>
        /// If the filter already mentions FISMEMBER in any letter case, the method returns at once,
        /// so the phone rewrite at the end is skipped as well.
        /// </summary>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            //防止重复拼接
            if (e.FilterString.ToLower().IndexOf("FISMEMBER=2".ToLower()) > -1)
                return;
            //防止重复拼接
            if (e.FilterString.ToLower().IndexOf("FISMEMBER".ToLower()) > -1)
                return;
            switch (this.View.Model.SubSytemId)
            {
                case "4a323a2291194326b8434f2a5f7036e4"://  餐饮
                    // Other subsystems get no member condition.
                    e.AppendQueryFilter(" FISMEMBER=1 ");
                    break;
            }
            // Quick filter and main filter are rewritten separately; the main filter is rewritten
            // from e.FilterString, so it keeps the appended member condition.
            ListModel.FilterParameter.QuickFilterString = PraseFilterStrForPhone(ListModel.FilterParameter.QuickFilterString);
            e.FilterString = PraseFilterStrForPhone(e.FilterString);
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string barItemKey = e.BarItemKey;
            if (barItemKey == "tbCouponIssueEdit")
            {
                // Without the permission the button does nothing and no message is shown.
                if (IsCanViewAmount(CouponIssueFormId))
                {
                    // 送券
                    SelOtherRpt(CouponIssueFormId);
                }
            }
            // Checks every selected row and reports all offending names together rather than
            // stopping at the first one.
            if (e.BarItemKey.ToUpper() == "TBTRANSCLOUDGUEST")
            {
                string IDNames = string.Empty;
                ListSelectedRowCollection listSelectedRow = this.ListView.SelectedRowsInfo;
                foreach (ListSelectedRow item in listSelectedRow)
                {
                    if (item.DataRow["FID"].ToString() != item.DataRow["FMASTERID"].ToString())
                    {
                        IDNames += (item.Name + ",");
                    }
                }
                if (!string.IsNullOrEmpty(IDNames))
                {
                    // Names are joined with trailing commas, e.g. "A,B,". Cancelling stops the
                    // operation behind the button.
                    this.View.ShowErrMessage(IDNames + "创建组织不等于使用组织的客户不允许进行转交易!");
                    e.Cancel = true;
                }
            }
            base.BarItemClick(e);
        }
        /// <summary>
        /// Opens the given form in a new main tab with this list page as its parent.
        /// </summary>
        private void SelOtherRpt(string repFormID)
        {
            DynamicFormShowParameter reportParam = new DynamicFormShowParameter();
            reportParam.FormId = repFormID;
            reportParam.ParentPageId = this.View.PageId;
            reportParam.OpenStyle.ShowType = ShowType.MainNewTabPage;
            this.View.ShowForm(reportParam);
        }
        public override void BeforeImportData(BeforeImportDataArgs e)
        {
            base.BeforeImportData(e);
            string tmpStr = "";
            // Every table in the import data set that has an FMobile column gets each non-empty
            // value encrypted in place before the import continues; null or empty values are left
            // alone.
            for (int i = 0; i < e.DataSource.Tables.Count; i++)
            {
                if (e.DataSource.Tables[i].Columns.Contains("FMobile"))
                {
                    for (int j = 0; j < e.DataSource.Tables[i].Rows.Count; j++)
                    {
                        if (e.DataSource.Tables[i].Rows[j]["FMobile"] != null
                            && !string.IsNullOrEmpty(e.DataSource.Tables[i].Rows[j]["FMobile"].ToString()))
                        {
                            tmpStr = "";
                            tmpStr = CRMPhoneEncrypt.Encrypt(e.DataSource.Tables[i].Rows[j]["FMobile"].ToString(), true);
                            // Logs the encrypted value, its length and the row's FNumber for each
                            // converted row.
                            Logger.Info("CY_GetEntry", "|" + tmpStr + "|--" + tmpStr.Length + "--" + e.DataSource.Tables[i].Rows[j]["FNumber"].ToString());
                            e.DataSource.Tables[i].Rows[j]["FMobile"] = tmpStr;
                        }
                    }
                }
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            // Any other operation resets the flag, so a later non-export operation clears it.
            if ((e.Operation.FormOperation.Id == "ExportData") ||
                (e.Operation.FormOperation.Id == "ExportDataByImportTemplate"))
            {
                needShowPhoneNumber = true;
            }
            else
            {
                needShowPhoneNumber = false;
            }
        }

        // 有报表查看权限
        protected bool IsCanViewAmount(string fromId)
        {
            IPermissionService permissionService = ServiceFactory.GetPermissionService(Context);
            // Checks one fixed function permission on the given form's business object. The
            // service is closed before the result is returned.
            PermissionAuthResult pr = permissionService.FuncPermissionAuth(Context, new BusinessObject()
            {
                Id = fromId
            }, "6e44119a58cb4a8e86f6c385e14a17ad");
            ServiceFactory.CloseService(permissionService);
            return pr.Passed;
        }

        public override void BeforeExportDataNew(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeExportDataNewArgs e)
        {
            base.BeforeExportDataNew(e);
            // Decryption happens only when the user is not masked and an export operation is
            // running; otherwise the export data set is left as it is.
            if (!needEcryptPhoneNumber && needShowPhoneNumber)
            {
                var exportData = e.obj as DataSet;
                if (exportData != null && exportData.Tables[0].Columns.Contains("FMOBILE"))
                {
                    for (int index = 0; index < exportData.Tables[0].Rows.Count; ++index)
                    {
                        if (index > 1)
                        {
                            string tmpStr = CRMPhoneEncrypt.Decrypt(exportData.Tables[0].Rows[index]["FMOBILE"].ToString());
                            exportData.Tables[0].Rows[index]["FMOBILE"] = tmpStr;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least 11 characters, otherwise Substring throws. For example, 13812345678
        /// becomes 138****5678.
        /// </summary>
        private string GetPhoneShowStr(string phone)
        {
            return string.Format("{0}****{1}", phone.Substring(0, 3), phone.Substring(7, 4));
        }

        /// <summary>
        /// 手机区号加密处理
        /// </summary>
        /// <param name="filterStr"></param>
        /// <returns></returns>
        private string PraseFilterStrForPhone(string filterStr)
        {
            // Only filters that contain FMobile and do not yet contain "substring" are rewritten,
            // so an already rewritten filter is not changed again. Only the first FMobile
            // condition is handled.
            if (!string.IsNullOrEmpty(filterStr) && filterStr.IndexOf("FMobile") >= 0 && filterStr.IndexOf("substring") < 0)
            {
                #region 取出过滤表达式中的关键字
                // The keyword runs from FMobile to the closing quote of the first N'...' literal
                // after it. For example, in FMobile like N'%5678%' that whole text is the keyword,
                // and the value is 5678 once the % signs are removed.
                int indexEqu = filterStr.IndexOf("FMobile");
                int indexTagA = filterStr.IndexOf("N'", indexEqu);
                int indexTagB = filterStr.IndexOf("'", indexTagA + 2);
                string wantChgKeyWord = filterStr.Substring(indexEqu, (indexTagB - indexEqu + 1));

                string valueTag = filterStr.Substring(indexTagA + 2, indexTagB - indexTagA - 2);
                valueTag = valueTag.Replace("%", "");

                #endregion

                // A non-numeric value leaves the filter unchanged.
                if (CRMCommonHelper.IsNumericFromTryParseDouble(valueTag))
                {
                    string enValue = string.Empty;
                    string retStr = string.Empty;
                    if (valueTag.Length == 4)
                    {
                        // A 4-digit tail gets a fixed 7-digit prefix to make an 11-digit number.
                        // Characters 16–19 of its ciphertext are then compared with SQL
                        // substring(FMobile, 17, 4), because SQL substring is 1-based.
                        enValue = CRMPhoneEncrypt.Encrypt(string.Format("1868211{0}", valueTag), true);
                        retStr = filterStr.Replace(wantChgKeyWord, string.Format("substring(FMobile, 17, 4) in (N'{0}')", enValue.Substring(16, 4)));
                    }
                    else if (valueTag.Length == 11)
                    {
                        enValue = CRMPhoneEncrypt.Encrypt(valueTag, true);
                        // A full 11-digit number is encrypted, and characters 9–19 of the
                        // ciphertext are compared with substring(FMobile, 10, 11).
                        retStr = filterStr.Replace(wantChgKeyWord, string.Format("substring(FMobile, 10, 11) in (N'{0}')", enValue.Substring(9, 11)));
                    }
                    else
                    {
                        // Only 4 and 11 digit values are accepted.
                        this.View.ShowErrMessage("手机号只支持后4位匹配或11位全匹配。");
                    }
                    filterStr = retStr;
                }
            }
            return filterStr;
        }
    }
}
