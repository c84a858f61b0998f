// Stand-in for the host platform: raised after the write-back chose the source fields it reads; a
// plug-in adds more by key.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.BusinessFlow.PlugIn.Args
{
    public class AfterCustomReadFieldsEventArgs : EventArgs
    {
        public List<string> FieldKeys { get; } = new List<string>();

        public void AddFieldKey(string key)
        {
            if (!FieldKeys.Contains(key)) FieldKeys.Add(key);
        }
    }
}
