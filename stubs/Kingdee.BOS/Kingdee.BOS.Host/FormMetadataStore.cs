// Stand-in for the host platform: where the host keeps form metadata. The stand-in reads a plain
// form description, METADATAPATH/FORMID.json:
// {"Id","Name","ParameterObjectId","HelpContextId","Entities":[{"Key","Name","HelpContextId","Menu" (an entry's tool bar),"TableName","Entry":bool,"PkFieldName","PropertyName","Fields":[{"Key","FieldName","PropertyName","HelpContextId","Height","ShowEditButton":bool,
//   "Type" (string, int, long, decimal, bool, datetime (empty: null), object),"Scale" (a decimal's places, default 10),"LookUpObjectId","LookUpType","LookUpTable","LookUpPk","Multi":bool,"MainOrg":bool,"OrgBizRel","OrgFuncs","Group":bool,"DefValue","ControlFieldKey","BaseQtyFieldKey" (a quantity field),
//   "LookUpEntries":[{"Property","Sql"}],"Items":[{"Value","Caption"}]}]}],
//  "LinkEntities":[{"Key","PlugIns":["CLASS"]}],"Operations":[{"Key","PlugIns":["CLASS"]}] (an operation's service plug-ins),"ConvertRules":[{"Key","Target","IsDefault":bool,"Map":{"TARGETPROP":"SOURCEPROP","ENTITYKEY.TARGETPROP":"SOURCE ENTRY COLUMN"},"BillTypeMap":{"SOURCETYPE":"TARGETTYPE"},"BusinessServices":[ACTIONID]}],"Menu":[{"Key","Caption","Visible","Children":["KEY"]}],"ListMenu":[...],
//  "Controls":[{"Key","Kind" (Panel, Button, Toolbar),"Caption","HelpContextId","Menu"}]};
// the first entity is the header. Each field and entity has an appearance on the layout (a base data field's its own kind, an
// entry's its grid's) captioned by its name. A field with LookUpObjectId is a base data field, holding its object and
// its id (PROPERTY_Id) (with Multi, one of
// several values; with LookUpTable, its objects' Number and Name are read from that table's row whose
// LookUpPk (default FID) is the id; each of LookUpEntries is an entry of the object, its rows read by
// Sql with the id as @id; with MainOrg, an organization field holding the bill's main organization; with
// OrgBizRel, one the main organization's relation of that type fills, OrgFuncs the function it needs);
// with Group, the field holding a row's group: the form gets a group of that id (the field's key);
// a field with Items is a drop-down; an entry's rows are the header's property PropertyName (default its Key).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Host
{
    public static class FormMetadataStore
    {
        private static readonly Dictionary<string, FormMetadata> cache = new Dictionary<string, FormMetadata>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, List<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement>> convertRules = new Dictionary<string, List<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The conversion rules whose source is the form (from its description).</summary>
        public static IEnumerable<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement> ConvertRulesOf(string sourceFormId)
        {
            Find(sourceFormId);
            lock (cache)
            {
                List<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement> rules;
                return convertRules.TryGetValue(sourceFormId ?? string.Empty, out rules) ? rules.ToArray() : new Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement[0];
            }
        }

        /// <summary>The entity of a described form (among those read) whose rows have the type; null when none.</summary>
        public static Entity EntityOf(DynamicObjectType type)
        {
            lock (cache) return cache.Values.SelectMany(m => m.BusinessInfo.Entrys).FirstOrDefault(e => e.DynamicObjectType == type);
        }

        public static void Register(FormMetadata meta)
        {
            lock (cache) cache[meta.Id] = meta;
        }

        /// <summary>The form's metadata, or null when the host has no description of it.</summary>
        public static FormMetadata Find(string formId)
        {
            if (string.IsNullOrEmpty(formId)) return null;
            lock (cache)
            {
                FormMetadata m;
                if (cache.TryGetValue(formId, out m)) return m;
            }
            string dir = HostSettings.MetadataPath;
            if (dir == null) return null;
            string file = Path.Combine(dir, formId + ".json");
            if (!File.Exists(file)) return null;
            FormMetadata meta = Parse(File.ReadAllText(file));
            Register(meta);
            return meta;
        }

        public static FormMetadata Parse(string json)
        {
            JObject o = JObject.Parse(json);
            var meta = new FormMetadata();
            var form = meta.BusinessInfo.GetForm();
            form.Id = (string)o["Id"];
            form.Name = (string)o["Name"] ?? form.Id;
            form.ParameterObjectId = (string)o["ParameterObjectId"];
            form.ElementType = (int?)o["ElementType"] ?? 0;
            form.HelpContextId = (string)o["HelpContextId"];
            Entity head = null;
            foreach (JObject e in (JArray)o["Entities"] ?? new JArray())
            {
                bool entry = (bool?)e["Entry"] ?? false;
                Entity entity = entry ? (Entity)new EntryEntity() : new HeadEntity();
                entity.Key = (string)e["Key"];
                entity.Name = new LocaleValue((string)e["Name"] ?? entity.Key);
                entity.HelpContextId = (string)e["HelpContextId"];
                var entityAppearance = entry ? new EntryEntityAppearance { Menu = Bar((JArray)e["Menu"]) } : new EntityAppearance();
                entityAppearance.Key = entity.Key;
                entityAppearance.Caption = entity.Name;
                entityAppearance.Entity = entity;
                meta.LayoutInfo.Appearances.Add(entityAppearance);
                entity.TableName = (string)e["TableName"];
                entity.EntryPkFieldName = (string)e["PkFieldName"] ?? (entry ? "FEntryID" : "FID");
                entity.DynamicObjectType = new DynamicObjectType(entry ? entity.Key : form.Id);
                var pk = entity.DynamicObjectType.RegisterSimpleProperty(entity.EntryPkFieldName, typeof(long));
                entity.DynamicObjectType.PrimaryKey = pk;
                foreach (JObject f in (JArray)e["Fields"] ?? new JArray())
                {
                    string lookUp = (string)f["LookUpObjectId"];
                    bool multi = (bool?)f["Multi"] ?? false;
                    bool mainOrg = (bool?)f["MainOrg"] ?? false;
                    Field field = f["Items"] != null ? new ComboField() : lookUp == null ? ((string)f["Type"] == "decimal" ? new DecimalField { FieldScale = (int?)f["Scale"] ?? 10 } : TypeOf((string)f["Type"]) == typeof(string) ? new TextField() : new Field()) : multi ? new MulBaseDataField() : mainOrg || f["OrgBizRel"] != null ? new OrgField { OrgBizRel = (string)f["OrgBizRel"], OrgFuncs = (string)f["OrgFuncs"] } : (bool?)f["Group"] == true ? new GroupField() : new BaseDataField();
                    if (field is OrgField && mainOrg) meta.BusinessInfo.MainOrgField = (OrgField)field;
                    var baseData = field as BaseDataField;
                    if (baseData != null)
                    {
                        baseData.LookUpObjectId = lookUp;
                        baseData.LookUpType = (int?)f["LookUpType"] ?? (int)BOSEnums.Enu_FieldBusinType.BD_B_BASEDATA;
                        baseData.LookUpObject = new LookUpObject { FormId = lookUp, TableName = (string)f["LookUpTable"], PkFieldName = (string)f["LookUpPk"] ?? "FID", NumberFieldName = "FNUMBER", NameFieldName = "FNAME" };
                        foreach (JObject sub in (JArray)f["LookUpEntries"] ?? new JArray()) baseData.LookUpObject.Entries[(string)sub["Property"]] = (string)sub["Sql"];
                    }
                    foreach (JObject item in (JArray)f["Items"] ?? new JArray())
                    {
                        ((EnumObject)((ComboField)field).EnumObject).Items.Add(new EnumItem { EnumId = (string)item["Value"], Value = (string)item["Value"], Caption = new LocaleValue((string)item["Caption"] ?? (string)item["Value"]) });
                    }
                    if (f["BaseQtyFieldKey"] != null) field = new QtyField { BaseQtyFieldKey = (string)f["BaseQtyFieldKey"], FieldScale = (int?)f["Scale"] ?? 10 };
                    field.ControlFieldKey = (string)f["ControlFieldKey"];
                    field.Key = (string)f["Key"];
                    field.FieldName = (string)f["FieldName"] ?? field.Key;
                    field.PropertyName = (string)f["PropertyName"] ?? field.Key;
                    field.Name = new LocaleValue((string)f["Name"] ?? field.Key);
                    field.Entity = entity;
                    field.DefValue.Value = (string)f["DefValue"];
                    if (multi)
                    {
                        var row = new DynamicObjectType(field.Key);
                        row.RegisterSimpleProperty(field.PropertyName, typeof(object));
                        row.RegisterSimpleProperty(field.PropertyName + "_Id", typeof(object));
                        entity.DynamicObjectType.RegisterCollectionProperty(field.PropertyName, row);
                    }
                    else
                    {
                        // A new object holds the field's default (DefValue); a drop-down holds text: empty ("") until an item is chosen.
                        Type type = baseData != null ? typeof(object) : TypeOf((string)f["Type"]);
                        entity.DynamicObjectType.RegisterSimpleProperty(field.PropertyName, type, baseData != null ? null : f["DefValue"] != null ? Convert.ChangeType((string)f["DefValue"], Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture) : field is ComboField ? string.Empty : null);
                        // A base data field also holds its object's id (PROPERTY_Id).
                        if (baseData != null) entity.DynamicObjectType.RegisterSimpleProperty(field.PropertyName + "_Id", typeof(long));
                        // A related organization field's object is loaded as its form's row.
                        if (f["OrgBizRel"] != null) entity.DynamicObjectType.Properties[field.PropertyName].ComplexPropertyType = Find(lookUp).BusinessInfo.GetDynamicObjectType();
                    }
                    entity.Fields.Add(field);
                    field.HelpContextId = (string)f["HelpContextId"];
                    var fieldAppearance = baseData != null ? new BaseDataFieldAppearance() : new FieldAppearance();
                    fieldAppearance.Key = field.Key;
                    fieldAppearance.Caption = new LocaleValue(field.Name);
                    fieldAppearance.EntityKey = entity.Key;
                    fieldAppearance.Field = field;
                    fieldAppearance.Height = (int?)f["Height"] ?? 0;
                    fieldAppearance.ShowEditButton = (bool?)f["ShowEditButton"] ?? false;
                    meta.LayoutInfo.Appearances.Add(fieldAppearance);
                    if (field is GroupField) form.FormGroups.Add(new FormGroup { Id = field.Key, GroupField = field });
                }
                if (head == null)
                {
                    head = entity;
                }
                else
                {
                    var rows = head.DynamicObjectType.RegisterCollectionProperty((string)e["PropertyName"] ?? entity.Key, entity.DynamicObjectType);
                    var entryEntity = entity as EntryEntity;
                    if (entryEntity != null) entryEntity.DynamicProperty = rows;
                }
                meta.BusinessInfo.Entrys.Add(entity);
            }
            if (head != null) form.PkFieldName = head.EntryPkFieldName;
            var rules = new List<Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement>();
            foreach (JObject r in (JArray)o["ConvertRules"] ?? new JArray())
            {
                var rule = new Kingdee.BOS.Core.Metadata.ConvertElement.ConvertRuleElement { Key = (string)r["Key"], IsDefault = (bool?)r["IsDefault"] ?? false, SourceFormId = form.Id, TargetFormId = (string)r["Target"] };
                foreach (var m in (JObject)r["Map"] ?? new JObject()) rule.FieldMap[m.Key] = (string)m.Value;
                var billTypes = new Kingdee.BOS.Core.Metadata.ConvertElement.BillTypeMapPolicyElement();
                foreach (var m in (JObject)r["BillTypeMap"] ?? new JObject()) billTypes.BillTypeMaps.Add(new Kingdee.BOS.Core.Metadata.ConvertElement.BillTypeMapElement { SourceBillTypeId = m.Key, TargetBillTypeId = (string)m.Value });
                if (r["BillTypeMap"] != null) rule.Policies.Add(billTypes);
                foreach (JToken id in (JArray)r["BusinessServices"] ?? new JArray()) rule.BusinessServices.Add(new FormBusinessService { ActionId = (long)id });
                rules.Add(rule);
            }
            lock (cache) convertRules[form.Id] = rules;
            foreach (JObject operation in (JArray)o["Operations"] ?? new JArray())
            {
                var formOperation = new FormOperation { Operation = (string)operation["Key"], OperationId = FormOperation.IdOf((string)operation["Key"]) };
                foreach (JToken c in (JArray)operation["PlugIns"] ?? new JArray()) formOperation.PlugIns.Add(new PlugIn { ClassName = (string)c });
                form.FormOperations.Add(formOperation);
            }
            foreach (JObject link in (JArray)o["LinkEntities"] ?? new JArray())
            {
                var linkEntity = new LinkEntity { Key = (string)link["Key"] };
                foreach (JToken c in (JArray)link["PlugIns"] ?? new JArray()) linkEntity.Plugins.Add(new PlugIn { ClassName = (string)c });
                form.LinkSet.LinkEntitys.Add(linkEntity);
            }
            var appearance = meta.LayoutInfo.GetFormAppearance();
            AddBarItems(appearance.Menu, (JArray)o["Menu"]);
            AddBarItems(appearance.ListMenu, (JArray)o["ListMenu"]);
            foreach (JObject c in (JArray)o["Controls"] ?? new JArray())
            {
                string kind = (string)c["Kind"];
                ControlAppearance control = kind == "Button" ? new ButtonAppearance { Menu = Bar((JArray)c["Menu"]) }
                    : kind == "Toolbar" ? new ToolbarCtrlAppearance { Menu = Bar((JArray)c["Menu"]) } : (ControlAppearance)new PanelAppearance { HelpContextId = (string)c["HelpContextId"] };
                control.Key = (string)c["Key"];
                control.Caption = new LocaleValue((string)c["Caption"] ?? control.Key);
                meta.LayoutInfo.Appearances.Add(control);
            }
            return meta;
        }

        /// <summary>The bar items described (null: none described).</summary>
        private static BarDataManager Bar(JArray items)
        {
            if (items == null) return null;
            var bar = new BarDataManager();
            AddBarItems(bar, items);
            return bar;
        }

        private static void AddBarItems(BarDataManager menu, JArray items)
        {
            foreach (JObject b in items ?? new JArray())
            {
                var item = new BarItem { Key = (string)b["Key"], Caption = new LocaleValue((string)b["Caption"] ?? (string)b["Key"]), Visible = (int?)b["Visible"] ?? -1 };
                foreach (JToken c in (JArray)b["Children"] ?? new JArray()) item.Children.Add(new BarItem { Key = (string)c, ParentKey = item.Key });
                menu.BarItems.Add(item);
            }
        }

        private static Type TypeOf(string name)
        {
            switch ((name ?? "string").ToLowerInvariant())
            {
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "decimal": return typeof(decimal);
                case "bool": return typeof(bool);
                case "datetime": return typeof(DateTime?);
                case "object": return typeof(object);
                default: return typeof(string);
            }
        }
    }
}
