/*
 * Lets the user pick rows of a parent form's entry and hands their Seq values back to that parent
 * form. On initialize it reads custom open parameters (entry key, key-field ORM name, field type
 * and an optional combo text map), then keeps the parent's entry rows and the Seq of the parent's
 * current row. After binding it rebuilds the local FEntity from those rows, leaving out rows with
 * blocking statuses, rows with an empty key and the current row. OK returns the ticked rows'
 * SourceSeq values through FormResult and closes; cancel closes without a result. FillView depends
 * on the fields set by InitPageData.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn.MaterialRack
{
    /// <summary>
    /// 添加门店应用到更多父单据体明细
    /// </summary>
    [Description("添加门店应用到更多父单据体明细")]
    public class PolicyOrgToMoreEntrysEdit : AbstractDynamicFormPlugIn
    {

        /// <summary>
        /// Stays null when the parent model, the entity or its data is missing; FillView then lists
        /// nothing.
        /// </summary>
        private DynamicObjectCollection allEntryList;
        /// <summary>
        /// Keeps -1 when the parent entry could not be read.
        /// </summary>
        private int currCopyEntrySeq = -1;
        private string ParEntrys = string.Empty;
        private string ParMainIdORM = string.Empty;
        private string ParMainIdFieldType = string.Empty;
        /// <summary>
        /// Replaces substrings in combo values with display text; stays empty unless the field type
        /// contains "ComboField".
        /// </summary>
        private Dictionary<string, string> ParMainIdSelectDic = new Dictionary<string, string>();
        #region 初始化加载
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            InitPageData();
        }
        /// <summary>
        /// 界面控件属性设置及插入数据
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only base data keys get a Number value in FillView, so the column is hidden for
            // other field types.
            if (ParMainIdFieldType != "BaseDataField")
            {
                this.View.GetControl("FNumber").Visible = false;
            }
            FillView();
        }


        /// <summary>
        /// 界面操作按钮
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Keys are upper-cased so the match does not depend on how the button keys are cased.
            switch (e.Key.ToUpper())
            {
                case "FBTNOK":
                    {
                        // The selection is read from this dialog's model before it is closed.
                        var selRows = GetSelectRowIndex();
                        //返回给调用页面处理结果。完成数据交换。
                        View.ReturnToParentWindow(new FormResult(selRows));
                        //关闭当前页面。
                        this.View.Close();
                    }
                    break;
                case "FBTNCANCEL": //取消按钮
                    this.View.Close();
                    break;
            }
        }
        #endregion
        #region 方法

        /// <summary>
        /// 页面基础数据初始化
        /// </summary>
        private void InitPageData()
        {
            UpdateTitle();
            ParEntrys = View.OpenParameter.GetCustomParameter("ParEntrys") as String;//明细单据体
            ParMainIdORM = View.OpenParameter.GetCustomParameter("ParMainFieldOrm") as String;//父单据体主键
            ParMainIdFieldType = View.OpenParameter.GetCustomParameter("ParMainIdFieldType") as String;
            // Other field types keep the empty default map, so isSelectDic is false in FillView.
            if (ParMainIdFieldType.Contains("ComboField"))
            {
                ParMainIdSelectDic = View.OpenParameter.GetCustomParameter("ParMainIdSelectDic") as Dictionary<string, string>;
            }


            // The entity is looked up in the parent form's metadata, not in this dialog's.
            var parentEntity = View.ParentFormView.BillBusinessInfo.GetEntity(ParEntrys);
            if (View.ParentFormView.Model != null && parentEntity != null && View.ParentFormView.Model.GetEntityDataObject(parentEntity) != null)
            {
                allEntryList = View.ParentFormView.Model.GetEntityDataObject(parentEntity);
                //当前复制行
                var curSelRow = View.ParentFormView.Model.GetEntryCurrentRowIndex(ParEntrys);
                // The Seq is stored rather than the index because FillView drops the current row
                // by comparing Seq values.
                currCopyEntrySeq = CommonExpand.GetDynamicValue<int>(allEntryList[curSelRow], "Seq");
            }


        }

        /// <summary>
        /// 页面标题
        /// </summary>
        private void UpdateTitle()
        {
            var parentTitle = View.OpenParameter.GetCustomParameter("subTitle") as string;
            // The same parameter text is used for both the form title and the inner title.
            View.SetFormTitle(new LocaleValue(ResManager.LoadKDString(parentTitle, "016061000003001")));
            View.SetInnerTitle(new LocaleValue(ResManager.LoadKDString(parentTitle, "016061000003001")));

        }

        /// <summary>
        /// 填充数据至FEntity
        /// </summary>
        private void FillView()
        {
            // With fewer than two rows there is no row left to list once the current row is
            // dropped.
            if (allEntryList == null || allEntryList.Count < 2)
                return;
            var Entrys = Model.GetEntityDataObject(View.BillBusinessInfo.GetEntity("FEntity"));
            // Cleared first so that repeated fills do not duplicate rows.
            Entrys.Clear();
            int seq = 0;
            var isBaseDataField = ParMainIdFieldType == "BaseDataField";
            var isSelectDic = ParMainIdSelectDic.Count > 0;
            allEntryList.ToList().ForEach(item =>
            {
                #region 未审核、执行完毕、当前序号的物料行去掉
                // Each status check applies only when the parent row type has that property. Rows
                // with RowAuditStatus "A", or with RowCancelStatus or ExecuteStatus "B", are
                // skipped.
                if (item.DynamicObjectType.Properties.Contains("RowAuditStatus")
                    && CommonExpand.GetDynamicValue<string>(item, "RowAuditStatus") == "A")
                {
                    return;
                }
                if (item.DynamicObjectType.Properties.Contains("RowCancelStatus")
                    && CommonExpand.GetDynamicValue<string>(item, "RowCancelStatus") == "B")
                {
                    return;
                }
                if (item.DynamicObjectType.Properties.Contains("ExecuteStatus")
                    && CommonExpand.GetDynamicValue<string>(item, "ExecuteStatus") == "B")
                {
                    return;
                }
                // The row that was current in the parent is left out.
                if (currCopyEntrySeq == CommonExpand.GetDynamicValue<int>(item, "Seq"))
                {
                    return;
                }
                #endregion
                //判断父单据体中主键是否为空
                object mainValue = item[ParMainIdORM];
                // Rows whose key field is empty are not listed.
                if (mainValue != null)
                {
                    DynamicObject newRow = Entrys.DynamicCollectionItemPropertyType.CreateInstance() as DynamicObject;
                    // SourceSeq keeps the parent's Seq, so GetSelectRowIndex returns parent row
                    // numbers rather than positions in this dialog.
                    newRow["SourceSeq"] = item["Seq"];

                    if (isBaseDataField)
                    {
                        // A base data value is a DynamicObject, so its Number and Name are copied.
                        newRow["Number"] = (mainValue as DynamicObject)["Number"];
                        newRow["Name"] = (mainValue as DynamicObject)["Name"].ToString();
                    }
                    else
                    {
                        if (isSelectDic)
                        {
                            var selectStr = mainValue.ToString();
                            // The keys are replaced in turn as substrings. For example, with the
                            // map {"1":"X"} the value "1" shows as "X".
                            foreach (var dic in ParMainIdSelectDic)
                            {
                                selectStr = selectStr.Replace(dic.Key, dic.Value);
                            }
                            newRow["Name"] = selectStr;
                        }
                        else
                        {
                            newRow["Name"] = mainValue.ToString();
                        }
                    }
                    // seq counts the inserted rows, so each new row goes at the end and parent
                    // order is kept.
                    Entrys.Insert(seq, newRow);
                    seq++;
                }
            });
            View.UpdateView("FEntity");
        }

        /// <summary>
        /// 获取所选行所有的序号
        /// </summary>
        /// <returns></returns>
        private List<int> GetSelectRowIndex()
        {
            List<int> selectRowIndexs = new List<int>();
            var Model = this.View.Model.DataObject;
            var Entrys = (DynamicObjectCollection)Model["FEntity"];
            foreach (DynamicObject item in Entrys)
            {
                // "Select" is the tick column and is cast straight to bool.
                if ((bool)item["Select"])
                {
                    var seq = Convert.ToInt32(item["SourceSeq"]);
                    selectRowIndexs.Add(seq);
                }
            }
            return selectRowIndexs;
        }
        #endregion
    }

}
