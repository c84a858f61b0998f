// Stand-in for the host platform: the warning schedules and message settings, kept in memory by id
// (the stand-in host has no warning service); a run is kept in Runs and sends nothing.
using System.Collections.Generic;
using Kingdee.BOS.Core.Warn;
using Kingdee.BOS.Core.Warn.Enums;

namespace Kingdee.BOS.ServiceHelper
{
    public static class WarnServiceHelper
    {
        public static readonly Dictionary<string, WarnSchedule> Schedules = new Dictionary<string, WarnSchedule>();
        public static readonly Dictionary<string, WarnMessageSetting> MessageSettings = new Dictionary<string, WarnMessageSetting>();
        /// <summary>The runs asked for: the schedule and how it was started.</summary>
        public static readonly List<KeyValuePair<WarnSchedule, WarnEnums.ExecuteType>> Runs = new List<KeyValuePair<WarnSchedule, WarnEnums.ExecuteType>>();

        /// <summary>Null when no schedule has the id.</summary>
        public static WarnSchedule GetWarnScheduleById(Context ctx, string id)
        {
            WarnSchedule schedule;
            return id != null && Schedules.TryGetValue(id, out schedule) ? schedule : null;
        }

        /// <summary>Null when no setting has the id.</summary>
        public static WarnMessageSetting GetWarnMessageSetting(Context ctx, string id)
        {
            WarnMessageSetting setting;
            return id != null && MessageSettings.TryGetValue(id, out setting) ? setting : null;
        }

        public static void Run(Context ctx, WarnSchedule schedule, WarnEnums.ExecuteType executeType)
        {
            Runs.Add(new KeyValuePair<WarnSchedule, WarnEnums.ExecuteType>(schedule, executeType));
        }
    }
}
