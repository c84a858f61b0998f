/*
 * Rewrites save validation errors on this bill so that messages mentioning production orders read
 * as processing orders instead. After the base handling, each error whose text contains the
 * production order term is replaced by a new error with the substituted text, this page's id,
 * title "保存失败" and error level; other errors stay unchanged.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using IxbeNo.Core.BD;
using DBServiceHelper = Kingdee.BOS.ServiceHelper.DBServiceHelper;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class MorpViewControl : AbstractCKBillPlugin
    {
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.OperationResult == null)
            {
                return;
            }
            List<ValidationErrorInfo> validations = e.OperationResult.ValidationErrors;
            List<ValidationErrorInfo> ModifyList = new List<ValidationErrorInfo>();

            List<ValidationErrorInfo> MorpList = new List<ValidationErrorInfo>();

            foreach (ValidationErrorInfo validationErrorInfo in validations)
            {

                // Matching is by substring, so any message containing the term is rewritten,
                // wherever it appears.
                if (validationErrorInfo.Message.Contains("生产订单"))
                {
                    ModifyList.Add(validationErrorInfo);
                    string v = validationErrorInfo.Message.Replace("生产订单", "加工订单");
                    // The new error carries an empty key and zero row indexes, so links to the
                    // original field or row are not kept.
                    ValidationErrorInfo error = new ValidationErrorInfo("", this.View.PageId, 0, 0, "001",
                        v, "保存失败", ErrorLevel.Error);
                    MorpList.Add(error);
                }

            }
            if (ModifyList != null && ModifyList.Count > 0)
            {
                // Originals are removed first and replacements appended, so rewritten errors end
                // up after the untouched ones.
                validations.RemoveAll(res => ModifyList.Contains(res));
            }
            if (MorpList != null && MorpList.Count > 0)
            {
                validations.AddRange(MorpList);
            }

        }
    }
}
