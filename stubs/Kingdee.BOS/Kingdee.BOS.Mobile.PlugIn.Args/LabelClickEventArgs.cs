// Stand-in for the host platform: a label of a mobile form was tapped.
using System;

namespace Kingdee.BOS.Mobile.PlugIn.Args
{
    public class LabelClickEventArgs : EventArgs
    {
        public LabelClickEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
