// Stand-in for the host platform: ids of the platform's own forms.
using System;

namespace Kingdee.BOS.Core
{
    public static class FormIdConst
    {
        /// <summary>The main console (the main window the other pages open in).</summary>
        public const string BOS_MainConsoleSutra = "BOS_MainConsoleSutra";
    }
}
