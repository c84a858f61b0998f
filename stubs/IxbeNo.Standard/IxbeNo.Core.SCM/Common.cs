// Stand-in for the platform maker's standard modules: the supply chain's common form helpers and
// lookup filters.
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

        /// <summary>The supplier filter of a business type: suppliers of that supply class or of the
        /// general one (ZH).</summary>
        public static string GetSupplyClassifyFilter(string businessType)
        {
            return string.Format("FSupplyClassify IN ('{0}', 'ZH')", (businessType ?? string.Empty).Replace("'", "''"));
        }
    }
}
