/*
 * Edits the message settings kept in a single JALMEREN_SPMatCustMsg record, loaded by the fixed
 * primary key 100000. Before data binds, the record is loaded and its FMsgConfigEntry rows are
 * copied into this form's entry of the same key, one row per stored row, with receiver and
 * organisation. On btnSave, empty rows are dropped and a fresh copy of the record is loaded. The
 * form's rows then replace the stored rows, and the record is saved before a notice is shown. Both
 * the load and the save go through GetDynamicObjects, so they always work on the same record.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("耗用单即时生成消息配置")]
    [DisplayName("耗用单即时生成消息配置")]
    public class SPMatCustMsgSettings : AbstractDynamicFormPlugIn
    {
        public override void BeforeBindData(EventArgs e)
        {
            // 刷新动态单据体
            DynamicObjectCollection configData = GetDynamicObjects()[0]["FMsgConfigEntry"] as DynamicObjectCollection;

            Entity msgConfigEntry = this.View.BusinessInfo.GetEntity("FMsgConfigEntry");
            DynamicObjectCollection entityData = this.View.Model.GetEntityDataObject(msgConfigEntry);

            // The form entry is emptied first so its rows are replaced, not appended. For each
            // receiver and organisation, both the _Id value and the reference object are copied.
            entityData.Clear();
            foreach (DynamicObject config in configData)
            {
                DynamicObject newRow = new DynamicObject(msgConfigEntry.DynamicObjectType);
                newRow["FMsgReceiver_Id"] = config["FMsgReceiver_Id"];
                newRow["FMsgReceiver"] = config["FMsgReceiver"];
                newRow["FOrgId_Id"] = config["FOrgId_Id"];
                newRow["FOrgId"] = config["FOrgId"];
                entityData.Add(newRow);
            }
        }

        /// <summary>
        /// 获取到当前单据的动态数据包对象数组
        /// </summary>
        /// <returns></returns>
        private DynamicObject[] GetDynamicObjects()
        {
            // The metadata of JALMEREN_SPMatCustMsg is loaded so the record is read with that
            // form's object type, not this form's.
            FormMetadata metadata = MetaDataServiceHelper.Load(base.Context, "JALMEREN_SPMatCustMsg", true) as FormMetadata;
            DynamicObject[] objectiveArray = BusinessDataServiceHelper.Load(
                this.Context,
                new object[] { 100000 },
                metadata.BusinessInfo.GetDynamicObjectType());
            return objectiveArray;
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            if (e.BarItemKey.Equals("btnSave", StringComparison.InvariantCultureIgnoreCase))
            {
                View.Model.ClearNoDataRow();    // 先删除没有数据的行
                DynamicObjectCollection entityData = GetConfigDynamicObjectCollection();  //获取表单配置的数据包
                // The record is loaded again here rather than kept from BeforeBindData, and its
                // stored rows are replaced wholesale by the form's rows.
                DynamicObject[] dynObject = GetDynamicObjects();
                SetConfigToDynamicObject(dynObject, entityData); // 把数据包传到表头的数据包体
                SaveDynamicObject(dynObject);
                View.ShowMessage("消息配置成功！", MessageBoxType.Notice);
            }
        }

        /// <summary>
        ///  得到配置数据包体
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetConfigDynamicObjectCollection()
        {
            Entity msgConfigEntry = this.View.BusinessInfo.GetEntity("FMsgConfigEntry");
            DynamicObjectCollection entityData = this.View.Model.GetEntityDataObject(msgConfigEntry);
            return entityData;
        }

        /// <summary>
        /// 保存数据包
        /// </summary>
        /// <param name="dynObjs"></param>
        private void SaveDynamicObject(DynamicObject[] dynObjs)
        {
            BusinessDataServiceHelper.Save(this.Context, dynObjs);
        }

        /// <summary>
        /// 将配置数据包体传到数据库
        /// </summary>
        /// <param name="entityData"></param>
        private void SetConfigToDynamicObject(DynamicObject[] dynObjs, DynamicObjectCollection entityData)
        {
            // All stored rows are replaced. For example, three rows in the form and five stored
            // leave exactly three stored rows. Unlike BeforeBindData, only the _Id values are
            // copied.
            DynamicObjectCollection configData = dynObjs[0]["FMsgConfigEntry"] as DynamicObjectCollection;
            configData.Clear();
            foreach (var item in entityData)
            {
                DynamicObject newRow = new DynamicObject(configData.DynamicCollectionItemPropertyType);
                newRow["FMsgReceiver_Id"] = item["FMsgReceiver_Id"];
                newRow["FOrgId_Id"] = item["FOrgId_Id"];
                configData.Add(newRow);
            }
            // The record is saved here, and BarItemClick then passes the same array to
            // SaveDynamicObject, so each click saves it twice.
            BusinessDataServiceHelper.Save(this.Context, dynObjs);
        }
    }
}
