// Stand-in for the host platform: a form's appearance: its menus.
using System;
using Kingdee.BOS.Core.Metadata.BarElement;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class FormAppearance : Appearance
    {
        public FormAppearance()
        {
            ListMenu = new FormMenu();
            Menu = new FormMenu();
        }

        public FormMenu ListMenu { get; set; }
        public FormMenu Menu { get; set; }
    }
}
