// Stand-in for the host platform: what a data clear was asked for: the chosen organisations.
using System.Collections.Generic;

namespace Kingdee.BOS.ClearAndInitData.Plugin.Args
{
    public class ClearAndInitArgs
    {
        public ClearAndInitArgs()
        {
            SelectedOrgs = new List<long>();
        }

        public List<long> SelectedOrgs { get; set; }
    }
}
