/*
 * Validates the room-type bill before Save or Submit, and keeps food selections unique across
 * entry rows. BeforeDoOperation calls DoBeforeSave. That method rewrites the time fields of the
 * FEntity and FEntityAutoDiscPer rows onto a fixed date and checks each row's end against its
 * start. It also checks discount time ranges and bonus amount ranges for overlap, and collects
 * every problem into one message. BeforeF7Select and BeforeUpdateValue handle FFoodNo through
 * Common.SetNoUniqe. They handle FFoodID by filtering the lookup and by rejecting values already
 * used in other FEntityFree rows. The dct field is scratch space, filled and cleared within one
 * IsCancelUpdateValue call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    ///房台类型维护单据插件 
    /// </summary>
    [Description("房台类型维护单据插件")]
    public class RoomTypeEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Holds the overall result of DoBeforeSave; it is reset to true at the start of each call
        /// and set false by any failed check.
        /// </summary>
        private bool bIsGoOn;
        /// <summary>
        /// Holds the last NOT IN clause built by SetFilter; it is kept between calls but only read
        /// in the same call that sets it.
        /// </summary>
        string filter;
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            // Operation codes are compared upper-cased, so only save and submit run the row
            // checks; any other operation goes straight to the base handler.
            if (e.Operation.FormOperation.Operation.ToUpper() == "SAVE" ||
                e.Operation.FormOperation.Operation.ToUpper() == "SUBMIT")
            {
                if (!DoBeforeSave())
                {
                    e.Cancel = true;
                }
            }
            base.BeforeDoOperation(e);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpper())
            {
                case "FFOODNO":
                    {
                        Common common = new Common();
                        // For FFoodNo the lookup event is passed with no update-value args, while
                        // BeforeUpdateValue passes the opposite pair; the returned flag is used
                        // only on the update path.
                        common.SetNoUniqe(this.View, null, e, "FEntity", "FoodID");
                    }
                    break;
                case "FFOODID":
                    {
                        SetFilter(e, "FEntityFree");
                    }
                    break;
                default:
                    break;
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            switch (e.Key.ToUpper())
            {
                case "FFOODNO":
                    {
                        Common common = new Common();
                        e.Cancel = common.SetNoUniqe(this.View, e, null, "FEntity", "");
                    }
                    break;
                case "FFOODID":
                    {
                        e.Cancel = IsCancelUpdateValue(e, "FEntityFree");
                    }
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Returns true when the incoming value's Number matches the Number of the same field in
        /// any other row of sEntity. Rows with no value add an empty string, and an empty incoming
        /// value never cancels. Example: rows 0 and 1 hold numbers F01 and F02, and row 2 is set to
        /// F02; F02 is in the map, so the update is cancelled.
        /// </summary>
        private bool IsCancelUpdateValue(BeforeUpdateValueEventArgs e,string sEntity)
        {
            bool bIsCancel = false;
            DynamicObject objOld = e.Value as DynamicObject;
            Kingdee.BOS.Core.Metadata.EntityElement.Entity currentEntity = this.View.Model.BillBusinessInfo.GetEntity(sEntity);
            DynamicObjectCollection entityDyns = this.View.Model.GetEntityDataObject(currentEntity);
            int iRowCount = this.View.Model.GetEntryRowCount(sEntity);
            string strNoValue = "";
            for (int i = 0; i < iRowCount; i++)
            {
                // Skipping the row being edited lets a row be set again to its own current value.
                if (i != e.Row)
                {
                    DynamicObject objCurrent = entityDyns[i][e.Key] as DynamicObject;
                    strNoValue = objCurrent == null ? "" : Convert.ToString(objCurrent["Number"]);
                    dct.Add(i, strNoValue);
                }
            }
            string newValue = objOld == null ? "" : objOld["Number"].ToString();
            if (newValue.Length > 0 && dct.ContainsValue(newValue))
            {
                bIsCancel = true;
            }
            // Clearing is needed because dct is a field and Add throws on an existing key, so the
            // row indexes from this call must be gone before the next one.
            dct.Clear();
            return bIsCancel;
        }

        Dictionary<int, string> dct = new Dictionary<int, string>();


        /// <summary>
        /// Adds a NOT IN condition on FoodID listing the Id of this field in every other row of
        /// sEntity, so the lookup hides foods already chosen; empty rows add 0. Example: with other
        /// rows holding Ids 101 and 205 plus one empty row, the clause is FoodID NOT IN
        /// (101,205,0). With only one row, nothing is added.
        /// </summary>
        private void SetFilter(BeforeF7SelectEventArgs e, string sEntity)
        {
            Kingdee.BOS.Core.Metadata.EntityElement.Entity currentEntity = this.View.Model.BillBusinessInfo.GetEntity(sEntity);
            DynamicObjectCollection entityDyns = this.View.Model.GetEntityDataObject(currentEntity);
            int iRowCount = this.View.Model.GetEntryRowCount(sEntity);
            string sFoodID = "";
            for (int i = 0; i < iRowCount; i++)
            {
                if (i!=e.Row)
                {
                    DynamicObject objValue = entityDyns[i][e.FieldKey] as DynamicObject;
                    long iValue = objValue == null ? 0 : Convert.ToInt64(objValue["Id"]);
                    sFoodID += iValue.ToString() + ",";
                }                
            }
            if (sFoodID.Length > 0)
            {
                // Drops the trailing comma left by the loop.
                sFoodID = sFoodID.Substring(0,sFoodID.Length-1);
                filter = string.Format("  FoodID NOT IN ({0}) ", sFoodID);
                // An existing filter is joined with AND so both conditions apply; an empty filter
                // takes the clause alone.
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter += filter;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + filter;
                }                                
            }
        }

        /// <summary>
        /// Returns false when any check failed; the time fields are rewritten on the model even
        /// when the result is false.
        /// </summary>
        private bool DoBeforeSave()
        {
            bIsGoOn = true;
            //第一件事:验证2个单据体中只要输入时间，去掉年月日的信息
            //验证单据体'开台送食品'中，
            //结束时间必须大于开台时间
            Kingdee.BOS.Core.Metadata.EntityElement.Entity currentEntity = this.View.Model.BillBusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection entityDyns = this.View.Model.GetEntityDataObject(currentEntity);
            int iRowCount = this.View.Model.GetEntryRowCount("FEntity");
            currentEntity = this.View.Model.BillBusinessInfo.GetEntity("FEntity");
            System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();

            #region --处理'开台送食品'时间--
            for (int i = 0; i < iRowCount; i++)
            {
                // Convert.ToDateTime turns a null field into DateTime.MinValue, whose time of day
                // is midnight.
                DateTime dtStart = System.Convert.ToDateTime(entityDyns[i]["FStartTime"]);
                DateTime dtEnd = System.Convert.ToDateTime(entityDyns[i]["FEndTime"]);
                // This keeps only the time of day and pins the date to 1899-12-30. With every row
                // on the same day, a pure time comparison is possible. For example, a start of
                // 2020-05-01 10:00:00 becomes 1899-12-30 10:00:00.
                this.View.Model.SetValue("FStartTime", new System.DateTime(1899, 12, 30).Add(dtStart.TimeOfDay), i);
                this.View.Model.SetValue("FEndTime", new System.DateTime(1899, 12, 30).Add(dtEnd.TimeOfDay), i);
                DateTime storedStart = System.Convert.ToDateTime(entityDyns[i]["FStartTime"]);
                DateTime storedEnd = System.Convert.ToDateTime(entityDyns[i]["FEndTime"]);
                // An end equal to the start also fails. Because only the time of day is kept, a
                // range across midnight such as 22:00 to 02:00 is rejected.
                if (storedEnd <= storedStart)
                {
                    bIsGoOn = false;
                    sbMsg.AppendLine(string.Format(ResManager.LoadKDString("单据体'开台送食品'第{0}条分录字段结束时间[{1}]必须大于开始时间[{2}]", ""),
                        (i + 1).ToString(), storedEnd.ToString("HH:mm:ss"), storedStart.ToString("HH:mm:ss")));
                }
            }
            #endregion

            #region --处理'自动打折'时间--
            currentEntity = this.View.Model.BillBusinessInfo.GetEntity("FEntityAutoDiscPer");
            entityDyns = this.View.Model.GetEntityDataObject(currentEntity);
            iRowCount = this.View.Model.GetEntryRowCount("FEntityAutoDiscPer");

            currentEntity = this.View.Model.BillBusinessInfo.GetEntity("FEntityAutoDiscPer");
            entityDyns = this.View.Model.GetEntityDataObject(currentEntity);
            iRowCount = this.View.Model.GetEntryRowCount("FEntityAutoDiscPer");
            for (int i = 0; i < iRowCount; i++)
            {
                DateTime dtStart = System.Convert.ToDateTime(entityDyns[i]["FBeginTimeAuto"]);
                DateTime dtEnd = System.Convert.ToDateTime(entityDyns[i]["FEndTimeAuto"]);
                this.View.Model.SetValue("FBeginTimeAuto", new System.DateTime(1899, 12, 30).Add(dtStart.TimeOfDay), i);
                this.View.Model.SetValue("FEndTimeAuto", new System.DateTime(1899, 12, 30).Add(dtEnd.TimeOfDay), i);
                DateTime storedStart = System.Convert.ToDateTime(entityDyns[i]["FBeginTimeAuto"]);
                DateTime storedEnd = System.Convert.ToDateTime(entityDyns[i]["FEndTimeAuto"]);
                if (storedEnd <= storedStart)
                {
                    bIsGoOn = false;
                    sbMsg.AppendLine(string.Format(ResManager.LoadKDString("单据体'自动打折'第{0}条分录字段结束时间[{1}]必须大于开始时间[{2}]", ""),
                        (i + 1).ToString(), storedEnd.ToString("HH:mm:ss"), storedStart.ToString("HH:mm:ss")));
                }

                //处理同分录行间的重叠问题
                for (int j = i + 1; j < iRowCount; j++)
                {
                    // Row j's times are normalised here too, so the comparison below uses the same
                    // fixed date as row i's stored values.
                    DateTime dtStartA = System.Convert.ToDateTime(entityDyns[j]["FBeginTimeAuto"]);
                    DateTime dtEndA = System.Convert.ToDateTime(entityDyns[j]["FEndTimeAuto"]);
                    this.View.Model.SetValue("FBeginTimeAuto", new System.DateTime(1899, 12, 30).Add(dtStartA.TimeOfDay), j);
                    this.View.Model.SetValue("FEndTimeAuto", new System.DateTime(1899, 12, 30).Add(dtEndA.TimeOfDay), j);
                    DateTime dtStartB = System.Convert.ToDateTime(entityDyns[j]["FBeginTimeAuto"]);
                    DateTime dtEndB = System.Convert.ToDateTime(entityDyns[j]["FEndTimeAuto"]);
                    // A later row is flagged when it has a forward range, starts at or before
                    // row i ends and ends at or after row i starts. Touching ends count as
                    // overlap: 10:00–12:00 followed by 12:00–14:00 is rejected.
                    if (dtEndB > dtStartB && dtStartB <= storedEnd && dtEndB >= storedStart)
                    {
                        bIsGoOn = false;
                        sbMsg.AppendLine(string.Format(ResManager.LoadKDString("同一房台类型下，不允许自动打折的时间段重叠", ""), 
                            "", "", ""));
                    }
                }
            }
            #endregion

            #region --处理'员工提成'
            currentEntity = this.View.Model.BillBusinessInfo.GetEntity("FEntityOpenBouns");
            entityDyns = this.View.Model.GetEntityDataObject(currentEntity);
            iRowCount = this.View.Model.GetEntryRowCount("FEntityOpenBouns");
            for (int i = 0; i < iRowCount; i++)
            {
                // These hold the row's bill amount range as decimals.
                decimal dtStart = System.Convert.ToDecimal(entityDyns[i]["FBounsBegin"]);
                decimal dtEnd = System.Convert.ToDecimal(entityDyns[i]["FBounsEnd"]);
                // A row with both bounds zero is skipped as row i. As row j, its zero range fails
                // the dtEndB > dtStartB test, so empty rows never trigger range or overlap errors.
                if (dtStart != 0 || dtEnd != 0)
                {
                    if (dtStart >= dtEnd)
                    {
                        bIsGoOn = false;
                        sbMsg.AppendLine(string.Format(ResManager.LoadKDString("单据体'员工开台提成'第{0}条分录字段账单金额终止值[{1}]必须大于账单金额起始值[{2}]", ""),
                            (i + 1).ToString(), dtEnd.ToString(), dtStart.ToString()));
                    }

                    //处理同分录行间的重叠问题
                    for (int j = i + 1; j < iRowCount; j++)
                    {
                        decimal dtStartB = System.Convert.ToDecimal(entityDyns[j]["FBounsBegin"]);
                        decimal dtEndB = System.Convert.ToDecimal(entityDyns[j]["FBounsEnd"]);
                        // This uses the same inclusive rule as the discount check. For example,
                        // 0–100 and 100–200 overlap because 100 <= 100 and 200 >= 0, while 0–100
                        // and 101–200 do not, since 101 <= 100 fails.
                        if (dtEndB > dtStartB && dtStartB <= dtEnd && dtEndB >= dtStart)
                        {
                            bIsGoOn = false;
                            sbMsg.AppendLine(string.Format(ResManager.LoadKDString("同一房台类型下，不允许账单金额的起止范围重叠", ""),
                                "", "", ""));
                        }
                    }
                }
            }
            #endregion

            // All messages collected above are shown together in one error box, so the user sees
            // every failing row at once.
            if (sbMsg.Length > 0)
            {
                this.View.ShowErrMessage(sbMsg.ToString(), ResManager.LoadKDString("操作失败！", ""));
                bIsGoOn = false;
            }
            
            return bIsGoOn;
        }
    }
}
