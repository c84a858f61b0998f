/*
 * Hides the list's main toolbar items as defined by the list menu in the form layout.
 */
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using System.Collections.Generic;

namespace IxbeNo.DE.Core.PlugIn
{
    public static class AbstractListPlugInExt
    {
        public static void HideToolBar(this Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn plugIn)
        {
            FormAppearance ap = plugIn.View.OpenParameter.FormMetaData.GetLayoutInfo().GetFormAppearance();
            var dict = ap.ListMenu.GetTopLevelBarItems().Values;
            foreach (var item in dict)
            {
                plugIn.View.GetMainBarItem(item.Key).Visible = false;
                // Only top-level items and their direct children are hidden; deeper levels are not
                // visited.
                var children = item.GetChildren();
                foreach (var chi in children)
                {
                    plugIn.View.GetMainBarItem(chi.Key).Visible = false;
                }
            }
        }
    }
}
