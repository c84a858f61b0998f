// Stand-in for the host platform: an item of a drop-down list, a view over its DynamicObject.
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class EnumItem
    {
        public static readonly DynamicObjectType EnumItemType = MakeType();

        private static DynamicObjectType MakeType()
        {
            var t = new DynamicObjectType("EnumItem");
            t.RegisterSimpleProperty("EnumId", typeof(string));
            t.RegisterSimpleProperty("Value", typeof(string));
            t.RegisterSimpleProperty("Caption", typeof(LocaleValue));
            t.RegisterSimpleProperty("Seq", typeof(int));
            return t;
        }

        public EnumItem() : this(new DynamicObject(EnumItemType)) { }

        public EnumItem(DynamicObject obj)
        {
            DataEntity = obj;
        }

        public DynamicObject DataEntity { get; private set; }
        public string EnumId { get { return (string)DataEntity["EnumId"]; } set { DataEntity["EnumId"] = value; } }
        public string Value { get { return (string)DataEntity["Value"]; } set { DataEntity["Value"] = value; } }
        public LocaleValue Caption { get { return (LocaleValue)DataEntity["Caption"]; } set { DataEntity["Caption"] = value; } }
        public int Seq { get { return (int)DataEntity["Seq"]; } set { DataEntity["Seq"] = value; } }
    }
}
