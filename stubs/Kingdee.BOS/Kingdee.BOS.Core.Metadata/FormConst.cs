// Stand-in for the host platform: names the host uses in form parameters.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    public static class FormConst
    {
        public const string PlugIns = "PlugIns";
        /// <summary>The user id of the stand-in's administrator account.</summary>
        public const long AdministratorID = 1;
        public const string FORMTYPE_TREEREPORT = "TreeReport";
        public const string FORMTYPE_MOVEREPORT = "MoveReport";
        /// <summary>The master id property of a base data object.</summary>
        public const string MASTER_ID = "msterID";
        /// <summary>The user parameter holding the operation log's archive rule.</summary>
        public const string OperateLogBKRule = "OperateLogBKRule";
    }
}
