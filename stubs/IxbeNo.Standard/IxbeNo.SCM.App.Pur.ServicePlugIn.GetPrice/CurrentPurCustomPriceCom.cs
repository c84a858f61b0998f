// Stand-in for the platform maker's standard modules: the custom price dimensions of a purchase bill.
// The price lists' dimensions are fed by the bill's fields of the same keys (FDefBaseDataOId,
// FDefBaseDataTId, FDefAssistantOId, FDefAssistantTId, FDefTextO, FDefTextT); a bill with none of them
// has no configuration. A dimension's value is read where its field stands: the row of the priced entry,
// the finance row or the head.
using System;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.App.Pur.ServicePlugIn.GetPrice
{
    public static class CurrentPurCustomPriceCom
    {
        public static PurCustomPriceCfg GetPurCustomPriceCfg(BusinessInfo info, string qtyKey)
        {
            Func<string, Field> field = key => info.ContainsKey(key) ? info.GetField(key) : null;
            var cfg = new PurCustomPriceCfg
            {
                DefBaseDataOId_Field = field("FDefBaseDataOId"), DefBaseDataTId_Field = field("FDefBaseDataTId"),
                DefAssistantOId_Field = field("FDefAssistantOId"), DefAssistantTId_Field = field("FDefAssistantTId"),
                DefTextO_Field = field("FDefTextO"), DefTextT_Field = field("FDefTextT"),
            };
            bool any = new[] { cfg.DefBaseDataOId_Field, cfg.DefBaseDataTId_Field, cfg.DefAssistantOId_Field, cfg.DefAssistantTId_Field, cfg.DefTextO_Field, cfg.DefTextT_Field }.Any(f => f != null);
            return any ? cfg : null;
        }

        public static long GetCustomGetPriceFieldValues_BaseData(DynamicObject head, DynamicObject finance, DynamicObject entry, Field field, DynamicObject subEntry, string entryKey)
        {
            object value = Value(head, finance, entry, field, "_Id");
            return value == null ? 0 : Convert.ToInt64(value);
        }

        public static string GetCustomGetPriceFieldValues_Assistant(DynamicObject head, DynamicObject finance, DynamicObject entry, Field field, DynamicObject subEntry, string entryKey)
        {
            return Convert.ToString(Value(head, finance, entry, field, "_Id")) ?? string.Empty;
        }

        public static string GetCustomGetPriceFieldValues_Text(DynamicObject head, DynamicObject finance, DynamicObject entry, Field field, DynamicObject subEntry, string entryKey)
        {
            return Convert.ToString(Value(head, finance, entry, field, string.Empty)) ?? string.Empty;
        }

        private static object Value(DynamicObject head, DynamicObject finance, DynamicObject entry, Field field, string suffix)
        {
            if (field == null) return null;
            string property = field.PropertyName + suffix;
            DynamicObject holder = new[] { entry, finance, head }.FirstOrDefault(o => o != null && o.DynamicObjectType.Properties.Contains(property));
            return holder == null ? null : holder[property];
        }
    }
}
