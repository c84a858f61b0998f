// Stand-in for the host platform: raised before a lookup checks permission.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AuthPermissionBeforeF7SelectEventArgs : CancelEventArgs
    {
        public AuthPermissionBeforeF7SelectEventArgs(string fieldKey)
        {
            FieldKey = fieldKey;
        }

        public string FieldKey { get; set; }
        public bool IsAuthPermission { get; set; } = true;
        /// <summary>Whether the list is limited to the organisations the user may see (the host's default).</summary>
        public bool IsIsolationOrg { get; set; } = true;
    }
}
