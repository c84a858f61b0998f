// Stand-in for the host platform: the result of archiving a log table: whether rows were moved,
// how many, and a message for the user.
using System;

namespace Kingdee.BOS.Core.Log
{
    public class BackupResult
    {
        public bool Backuped { get; set; }
        public int Count { get; set; }
        public string Message { get; set; }
    }
}
