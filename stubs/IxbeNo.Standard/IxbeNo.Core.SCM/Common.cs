// Stand-in for the platform maker's standard modules: the supply chain's common form helpers.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.Core.SCM
{
    public static class Common
    {
        /// <summary>Forms a supply chain plug-in opens show in a new tab of the main window.</summary>
        public static void SetFormOpenStyle(IDynamicFormView view, DynamicFormShowParameter param)
        {
            param.OpenStyle.ShowType = ShowType.MainNewTabPage;
        }
    }
}
