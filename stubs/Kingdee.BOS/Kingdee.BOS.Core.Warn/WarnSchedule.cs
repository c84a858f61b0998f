// Stand-in for the host platform: a warning's schedule: its id and whether it runs.
using System;

namespace Kingdee.BOS.Core.Warn
{
    [Serializable]
    public class WarnSchedule
    {
        public string Id { get; set; }
        public bool IsRun { get; set; }
    }
}
