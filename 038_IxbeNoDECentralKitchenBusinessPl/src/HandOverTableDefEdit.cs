/*
 * Guards and numbers the item rows of a hand-over item definition. Each row pairs a value-type
 * code (1–6) with a default-value code, and the table of allowed pairs drives two checks in
 * BeforeUpdateValue. Picking a default that the row's value type does not allow is cancelled with
 * a message listing the allowed ones. Switching the value type resets an incompatible default to
 * code 1. Every new detail row takes its item number from a database counter that GetMaxId
 * increments and reads in one SQL batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("交接项目定义编辑插件"), HotUpdate]
    public class HandOverTableDefEdit : AbstractCKBillPlugin
    {
        #region 私有字段
        private const string ITEMNOCODERULEID = "607ce611350fdb";
        private const string HANDOVERTABLEDEFDETAILENTITY = "HandOverTableDefDetail";
        /// <summary>
        /// Captions for value-type codes 1–6; the same codes are the keys of
        /// dictValueTypeOfDefaultValue.
        /// </summary>
        private readonly Dictionary<int, string> dictItemValueType = new Dictionary<int, string>()
        {
            { 1 ,"输入文本"},
            { 2 ,"输入日期"},
            { 3 ,"输入时间"},
            { 4 ,"输入日期+时间"},
            { 5 ,"输入数值"},
            { 6 ,"输入可选值"}
        };
        /// <summary>
        /// Captions for default-value codes; getDefaultValueString joins these to build the error
        /// messages.
        /// </summary>
        private readonly Dictionary<int, string> dictItemDefaultValueType = new Dictionary<int, string>() {
            { 1 ,"空"},
            { 2 ,"当日"},
            { 3 ,"当时"},
            { 4 ,"当时日"},
            { 5 ,"0"},
            { 6 ,"当前用户"}
        };
        /// <summary>
        /// Allowed default codes for each value type. Code 1 (空) is in every list, which is why a
        /// value-type change can always fall back to it; text (1) accepts all six defaults, while
        /// optional values (6) accept only 空.
        /// </summary>
        private readonly Dictionary<int, int[]> dictValueTypeOfDefaultValue = new Dictionary<int, int[]>()
        {
            {1,new int[] {1,2,3,4,5,6 } },
            {2,new int[] {1,2 } },
            {3,new int[] {1,3 } },
            {4,new int[] {1,4 } },
            {5,new int[] {1,5 } },
            {6,new int[] { 1} }
        };
        #endregion

        #region 私有方法
        /// <summary>
        /// Builds the allowed default captions for a value type, joined with 或者; type 2 yields
        /// 空或者当日. A type missing from the table gives an empty string, which BeforeUpdateValue
        /// turns into a generic message.
        /// </summary>
        private string getDefaultValueString(int itemValueType)
        {
            if (dictValueTypeOfDefaultValue.ContainsKey(itemValueType))
            {
                int[] arr = dictValueTypeOfDefaultValue[itemValueType];
                System.Collections.Generic.IList<string> list = new List<string>();
                foreach (int item in arr)
                {
                    list.Add(dictItemDefaultValueType[item]);
                }
                return string.Join("或者", list);
            }
            return "";
        }
        #endregion

        #region 后台事件

        /// <summary>
        /// 数据更新前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            if (e.Key == "FItemDefaultValueType")
            {
                // Only non-negative row indexes are checked.
                if (e.Row >= 0)
                {
                    int valueType = Convert.ToInt32(this.View.Model.GetValue("FItemValueType", e.Row));
                    int itemDefaultValueType = Convert.ToInt32(e.Value);
                    // Example: value type 3 (time) allows 1 and 3, so choosing default 2 (当日) is
                    // rejected.
                    if (!dictValueTypeOfDefaultValue[valueType].Contains(itemDefaultValueType))
                    {
                        string defaultValueString = getDefaultValueString(valueType);
                        if (string.IsNullOrEmpty(defaultValueString))
                        {
                            this.View.ShowErrMessage("默认值选择错误", "");
                        }
                        else
                        {
                            this.View.ShowErrMessage($"默认值只能选择{defaultValueString}", "");
                        }
                        // Cancelling keeps the row's previous default value.
                        e.Cancel = true;
                    }

                }
            }
            else if (e.Key == "FItemValueType")
            {
                if (e.Row >= 0)
                {
                    // The incoming value type is taken from e.Value because it has not yet been
                    // written to the row.
                    int valueType = Convert.ToInt32(e.Value);
                    int itemDefaultValueType = 1;
                    // If the stored default does not parse as an integer nothing is reset;
                    // otherwise an incompatible default is replaced by 1, which every type allows,
                    // and the value-type change itself still goes through.
                    if (int.TryParse(this.View.Model.GetValue("FItemDefaultValueType", e.Row).ToString(), out itemDefaultValueType)
                        && !dictValueTypeOfDefaultValue[valueType].Contains(itemDefaultValueType))
                    {
                        string defaultValueString = this.getDefaultValueString(valueType);
                        this.View.Model.SetValue("FItemDefaultValueType", 1);
                        this.View.UpdateView();
                        this.View.ShowErrMessage($"请重新选择交接项目的默认值!默认值只能选择{defaultValueString}", "");
                    }
                }
            }
        }

        /// <summary>
        /// 新增行后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            if ((e.Entity.EntryName == HANDOVERTABLEDEFDETAILENTITY))
            {
                // Numbers come from a database counter, not from the rows on screen, so a number
                // is consumed even if the row is later deleted; D5 pads 42 to 00042 and leaves
                // six-digit values unchanged.
                long nMaxID = this.GetMaxId();
                this.View.Model.SetValue("FItemNumber", string.Format("{0:D5}", nMaxID), e.Row);
            }
        }
        #endregion

        /// <summary>
        /// Returns the next item number. The T-SQL batch creates the counter row at 0 if it is
        /// missing, then increments it and captures the new value in the same UPDATE, so a counter
        /// at 41 returns 42.
        /// </summary>
        public long GetMaxId()
        {
            IDBService db = ServiceFactory.GetService<IDBService>(this.Context);

            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            strSql.AppendLine("/*dialect*/if(not exists(select null from T_CK_CustomSequence where FTableName = 'T_CK_HandOverTBLDefDetail' and FColumnName = 'FItemNumber'))");
            strSql.AppendLine("Begin");
            strSql.AppendLine("Insert T_CK_CustomSequence(FTableName, FColumnName, FSequence) values('T_CK_HandOverTBLDefDetail', 'FItemNumber', 0)");
            strSql.AppendLine("End");
            strSql.AppendLine("declare @id as bigint");
            strSql.AppendLine("update T_CK_CustomSequence set @id = FSequence + 1, FSequence = ISNULL(FSequence, 0) + 1 where  FTableName = 'T_CK_HandOverTBLDefDetail' and FColumnName = 'FItemNumber'");
            strSql.AppendLine("select @id as MaxId");

            DynamicObjectCollection dyMaxID = db.ExecuteDynamicObject(this.Context, strSql.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            // The batch's final SELECT yields a single row whose MaxId column holds the new
            // number.
            long nMaxID = Convert.ToInt64(dyMaxID[0]["MaxId"]);
            return nMaxID;
        }
    }
}
