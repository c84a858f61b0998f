/*
 * Keeps the flavour entry field of a flavour form from pointing at a top-level group row, and
 * fills the flavour kind enum from the chosen entry's parent. OnInitialize reads the open status,
 * group id and parent id. It loads the group's top-level POS_FEELKIND rows into dictGroup (id to
 * name) and the FEnmFeelKind enum items into dictEnum. BeforeUpdateValue turns away a top-level
 * row before it is stored. NotifyGroupChanged runs after binding in add or edit mode and after
 * each change of the entry field, and it reads both dictionaries, so OnInitialize must run before
 * it.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Bill plug-in for the flavour form; the fields below are filled once in OnInitialize and only
    /// read afterwards.
    /// </summary>
    [System.ComponentModel.Description("餐饮口味维护表单插件")]
    public class FeelInfoEdit:AbstractBillPlugIn
    {
        /// <summary>
        /// 口味组别维护表单标识
        /// </summary>
        private FormGroup _formGroup;

        /// <summary>
        /// 当前口味组别id
        /// </summary>
        string _groupId;
        /// <summary>
        /// 当前值id
        /// </summary>
        private int _parentId;


        /// <summary>
        /// 口味组别枚举
        /// </summary>
        Dictionary<string, string> dictGroup = new Dictionary<string, string>();

        /// <summary>
        /// 口味类型枚举
        /// </summary>
        private Dictionary<string, string> dictEnum = new Dictionary<string, string>();

        /// <summary>
        /// bos创建操作状态
        /// </summary>
        private Kingdee.BOS.Core.Metadata.OperationStatus _status;

        public override void OnInitialize(InitializeEventArgs e)
        {
            // The cast assumes the form is always opened with a BillOpenParameter; any other
            // parameter type throws here.
            var openParmeter = (Kingdee.BOS.Core.Bill.BillOpenParameter)e.Paramter;
            this._status = openParmeter.Status;
            // An empty GroupId falls back to the fixed group id below, so the lookup query always
            // has a group to filter on.
            this._groupId = string.IsNullOrEmpty(openParmeter.GroupId)
                ? "54b40908-5ec4-4329-8059-a7b82b783f00"
                : openParmeter.GroupId;
            // ParentId is parsed from its string form, so a value that is not an integer throws
            // during initialization.
            this._parentId = int.Parse(openParmeter.ParentId.ToString());

            var lockItems = this.GetLockItems();
            // Keys are the row ids as strings; two rows with the same FId would make ToDictionary
            // throw.
            this.dictGroup = lockItems.AsEnumerable().ToDictionary(lockItem => lockItem["FId"].ToString(), lockItem => lockItem["FName"].ToString());

            this.dictEnum = this.GetEnumItemDict("FEnmFeelKind");
        }

        /// <summary>
        /// 获取基础资料实例
        /// </summary>
        /// <returns></returns>
        DynamicObjectCollection GetLockItems()
        {
            // Only rows with FPARENTID=0 are read, and names are taken from the _L table for the
            // user's locale; the group id has its single quotes doubled before it is put into the
            // SQL text.
            string sql = string.Format(@"SELECT a.FID,FNAME 
                                        FROM {0} a LEFT JOIN {0}_L b ON a.FID=b.Fid AND b.FLocaleID={1}  
                                        WHERE FPARENTID=0 And FGROUPID='{2}'", "POS_FEELKIND", this.Context.UserLocale.LCID, this._groupId.Replace("'", "''"));
            DynamicObjectCollection retDos = Kingdee.BOS.ServiceHelper.ListDataServiceHelper.GetData(this.Context, sql);
            return retDos;
        }
        #region IBillPlugIn 接口方法重写

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // In other statuses the enum is left as it was loaded.
            if (_status == Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW ||  //新增
                _status == Kingdee.BOS.Core.Metadata.OperationStatus.EDIT)     //编辑
            {
                this.NotifyGroupChanged();
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            if (e.Key.ToUpper() == "FFEELKINDENTRY")
            {
                if (e.Value != null)
                {
                    var dynObject = e.Value as DynamicObject;
                    // Only a top-level group row is turned away; any other value, or one that is
                    // not a DynamicObject, passes through unchanged.
                    if (dynObject == null || !dictGroup.ContainsKey(dynObject["Id"].ToString()))
                        return;

                    this.View.ShowMessage(ResManager.LoadKDString("请选择特定口味(要求)", "016035000000005", SubSystemType.INVENTORY));
                    // Clearing e.Value stops the group row from being written into the field.
                    e.Value = null;

                    
                    // The enum is reset to item value 1 so the form does not keep a kind that
                    // belongs to the cleared group.
                    this.View.Model.SetValue("FEnmFeelKind", 1);//枚举值置为自定义
                }
            }
            base.BeforeUpdateValue(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // This compares the field name, not the key, which is why the leading F of
            // FFeelKindEntry is absent here.
            if (e.Field.FieldName.ToUpper() == "FEELKINDENTRY")
            {
                this.NotifyGroupChanged();
            }
            base.DataChanged(e);
        }

        #region 私有方法
        /// <summary>
        /// 同步其它控件值
        /// </summary>
        private void NotifyGroupChanged()
        {
            var dynObject = this.View.Model.GetValue("FFeelKindEntry") as DynamicObject; //当前行口味对象
            if (dynObject == null) return;

            // Second guard for values that reached the model without passing BeforeUpdateValue.
            if (dictGroup.ContainsKey(dynObject["Id"].ToString()))  //不能选择口味组别
            {
                this.View.Model.SetValue("FFeelKindEntry", null);
                return;
            }

            var pid = dynObject["ParentId"].ToString(); //当前口味父类id
            // Two lookups: the parent id gives the group name, and that name gives the enum value.
            // For example, parent "7" mapped to name "Spicy" sets the enum to whatever dictEnum
            // holds under "Spicy"; a missing key at either step throws.
            this.View.Model.SetValue("FEnmFeelKind",dictEnum[dictGroup[pid]]); //设置枚举类型
            // The field is refreshed explicitly so the new enum value shows straight away.
            this.View.UpdateView("FEnmFeelKind");
        }
        #endregion
        #endregion
    }
}
