// Stand-in for the host platform: the variables a message editor is about to offer; plug-ins may
// change the list.
using System.Collections.Generic;
using Kingdee.BOS.Core.Warn.Message;

namespace Kingdee.BOS.Core.Warn.PlugIn.Args
{
    public class BeforeSetVeriableListEventArgs : System.EventArgs
    {
        public BeforeSetVeriableListEventArgs(List<WarnMessageVeriable> veriableList)
        {
            VeriableList = veriableList;
        }

        public List<WarnMessageVeriable> VeriableList { get; private set; }
    }
}
