/*
 * Checks that the workstation parameter code in field FNumber holds only digits, both when the
 * field changes and before a save. DataChanged and BeforeSave both read FNumber, turn a null value
 * into an empty string and pass it to IsParameterIDValid. When that check fails with a message,
 * the message is shown, and BeforeSave also cancels the save.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    ///工作站参数维护单据插件 
    /// </summary>
    [Description("工作站参数维护单据插件")]
    public class ParameterEdit : AbstractBillPlugIn
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key = e.Field.Key;
            if (key == "FNumber")
            {
                string parameterID = this.View.Model.GetValue("FNumber") == null ? string.Empty : this.View.Model.GetValue("FNumber").ToString();
                var validResult = IsParameterIDValid(parameterID);
                // A blank code returns false with an empty message, so it passes here without an
                // error; only a code with a non-digit character produces a message.
                if (!validResult.Item1 && !string.IsNullOrWhiteSpace(validResult.Item2))
                {
                    this.View.ShowErrMessage(validResult.Item2);
                }
            }
        }

        /// <summary>
        /// <para>Item1：验证结果</para>
        /// <para>Item2：提示信息</para>
        /// </summary>
        protected System.Tuple<bool, string> IsParameterIDValid(string parameterID)
        {
            // Blank or whitespace-only input gets this result: invalid but silent, which both
            // callers treat as no error.
            var defaultResult = Tuple.Create(false, string.Empty);
            if (string.IsNullOrWhiteSpace(parameterID))
            {
                return defaultResult;
            }
            // The pattern is anchored at both ends and needs one or more digits, so "0123" passes
            // while "12a", "-5" or " 12" fail.
            string reg = "^[0-9]+$";
            if (!Regex.IsMatch(parameterID, reg, RegexOptions.None))
            {
                return Tuple.Create(false, string.Format(ResManager.LoadKDString("参数代码[{0}]格式错误，只能输入数字！", "016103000000772", SubSystemType.BD), parameterID));
            }
            return Tuple.Create(true, string.Empty);
        }

        public override void BeforeSave(Kingdee.BOS.Core.Bill.PlugIn.Args.BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            string parameterID = this.View.Model.GetValue("FNumber") == null ? string.Empty : this.View.Model.GetValue("FNumber").ToString();
            var validResult = IsParameterIDValid(parameterID);
            if (!validResult.Item1 && !string.IsNullOrWhiteSpace(validResult.Item2))
            {
                this.View.ShowErrMessage(validResult.Item2);
                // Cancelling here stops the save for a code with a non-digit character; a blank
                // code is not blocked by this check.
                e.Cancel = true;
            }
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace and digits pass through; setting Handled on any other key keeps it out of
            // the text box.
            if (e.KeyChar != '\b' && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }
    }
}
