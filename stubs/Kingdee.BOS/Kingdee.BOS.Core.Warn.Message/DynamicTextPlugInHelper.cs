// Stand-in for the host platform: turns a message text between its design form ({Name}) and its
// run-time form ({Key}) by the variables it is given, and checks a text names known variables only.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Warn.Message
{
    public class DynamicTextPlugInHelper
    {
        private readonly List<WarnMessageVeriable> veriables;

        public DynamicTextPlugInHelper(IDynamicFormView view, List<WarnMessageVeriable> veriables)
        {
            this.veriables = veriables ?? new List<WarnMessageVeriable>();
        }

        public LocaleValue DynamicTextDesignToRunTime(LocaleValue text)
        {
            return Convert(text, v => v.Name, v => v.Key);
        }

        public LocaleValue DynamicTextRunTimeToDesigner(LocaleValue text)
        {
            return Convert(text, v => v.Key, v => v.Name);
        }

        /// <summary>False, with the field's caption and a message, when the text names a variable in
        /// braces that is neither a variable's name nor its key.</summary>
        public bool CheckDynamicText(string text, string fieldCaption, out string errField, out string message)
        {
            errField = null;
            message = null;
            foreach (Match m in Regex.Matches(text ?? "", "\\{([^{}]+)\\}"))
            {
                string name = m.Groups[1].Value;
                if (!veriables.Exists(v => v.Name == name || v.Key == name))
                {
                    errField = fieldCaption;
                    message = string.Format("{0}: unknown variable {1}", fieldCaption, m.Value);
                    return false;
                }
            }
            return true;
        }

        private LocaleValue Convert(LocaleValue text, System.Func<WarnMessageVeriable, string> from, System.Func<WarnMessageVeriable, string> to)
        {
            if (text == null) return null;
            LocaleValue result = new LocaleValue();
            foreach (KeyValuePair<int, string> kv in text)
            {
                string value = kv.Value;
                foreach (WarnMessageVeriable v in veriables)
                {
                    if (value != null && !string.IsNullOrEmpty(from(v))) value = value.Replace("{" + from(v) + "}", "{" + to(v) + "}");
                }
                result[kv.Key] = value;
            }
            return result;
        }
    }
}
