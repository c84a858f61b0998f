// Stand-in for the host platform: what a mobile form plug-in asks the host to show: a mobile form,
// by its key (PKey) and status, with its parameters.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Mobile
{
    [Serializable]
    public class MobileShowParameter : DynamicFormShowParameter
    {
        public string PKey { get; set; }
    }
}
