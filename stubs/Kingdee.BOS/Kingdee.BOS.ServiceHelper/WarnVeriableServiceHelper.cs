// Stand-in for the host platform: the variables a warning message may name: the data source form's
// header fields and the fields of the entities asked for, each keyed ENTITYKEY.FIELDKEY.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Warn.Message;

namespace Kingdee.BOS.ServiceHelper
{
    public static class WarnVeriableServiceHelper
    {
        /// <summary>None without a data source; the first entity's fields always, another entity's
        /// only when selectEntities names it. extendKeys: more entity keys to take (may be null).</summary>
        public static WarnMessageVeriable[] GetVeriables(Context ctx, BusinessInfo warnInfo, BusinessInfo dataSourceInfo, string[] extendKeys, string[] selectEntities)
        {
            List<WarnMessageVeriable> result = new List<WarnMessageVeriable>();
            if (dataSourceInfo == null) return result.ToArray();
            int lcid = ctx.UserLocale.LCID;
            for (int i = 0; i < dataSourceInfo.Entrys.Count; i++)
            {
                Entity entity = dataSourceInfo.Entrys[i];
                bool asked = (selectEntities != null && selectEntities.Contains(entity.Key)) || (extendKeys != null && extendKeys.Contains(entity.Key));
                if (i > 0 && !asked) continue;
                foreach (Field f in entity.Fields)
                {
                    result.Add(new WarnMessageVeriable
                    {
                        FormName = dataSourceInfo.GetForm().Name,
                        Key = entity.Key + "." + f.Key,
                        Name = f.Name == null ? f.Key : f.Name.ContainsKey(lcid) ? f.Name[lcid] : f.Name.ToString(),
                        EntityKey = entity.Key,
                        EntityName = entity.Name == null ? entity.Key : entity.Name.ToString(),
                        FiledName = f.Key,
                        GroupName = entity.Key
                    });
                }
            }
            return result.ToArray();
        }
    }
}
