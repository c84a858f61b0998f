// Stand-in for the host platform: a warning's message setting: how it is sent, to whom, its title and
// its text.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Warn.Enums;

namespace Kingdee.BOS.Core.Warn
{
    [Serializable]
    public class WarnMessageSetting
    {
        public string Id { get; set; }
        public WarnEnums.SendModes SendModes { get; set; }
        public List<long> Receivers { get; set; }
        public string TitleSetting { get; set; }
        public string ContentSetting { get; set; }
    }
}
