/*
 * Checks the rows of an inspection definition while it is edited. A row's default code is checked
 * against its fill type using a fixed table, and a wrong code is rejected with a list of allowed
 * labels. Missing item codes are filled as "00" plus a 1-based position. Duplicate codes block
 * save or submit and disable the grid's add button until the codes are unique again.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [HotUpdate]
    [System.ComponentModel.Description("巡检定义表编辑插件")]
    public class InspectionItemsViewControl : AbstractCKBillPlugin
    {
        /// <summary>
        /// Bar-item key of the grid's add button. It is matched in both bar-click handlers and used
        /// to enable or disable that button.
        /// </summary>
        private const string ADDBT = "addBt";
        private const string DELETEBT = "deleteBt";
        private const string ENABLEBT = "enableBt";
        /// <summary>
        /// Maps each default-value code to the label shown in the mismatch message.
        /// </summary>
        private readonly Dictionary<string, string> dictDefaultValueType = new Dictionary<string, string>()
        {
            {"A","空" },
            {"B","当日" },
            {"C","昨日" },
            {"D","明日" },
            {"E","当时" },
            {"F","当时日" },
            {"G","0"},
            {"H","枚举值"},
            {"I","全部" },
            {"J","登录用户名" },
        };
        /// <summary>
        /// Keys are fill types 0 to 5; each list holds the default codes allowed for that type.
        /// </summary>
        private Dictionary<int, List<string>> refTable = new Dictionary<int, List<string>>()
        {
            {0,new List<string>(){ "A","B","C","D","E","F","G","J" } },
            {1,new List<string>(){ "A","B","C","D" } },
            {2,new List<string>(){ "A","E" } },
            {3,new List<string>(){ "F" } },
            {4,new List<string>(){ "A","G" } },
            {5,new List<string>(){ "A" } }
        };
        /// <summary>
        /// Returns false only when the fill type is in refTable and its list lacks the code,
        /// compared ignoring case. A type missing from the table accepts any code. Example: type 3
        /// with "A" is false, and type 7 with "A" is true.
        /// </summary>
        private bool checkDefaultValueType(int proType, string defaultValueType)
        {
            bool ret = true;
            List<string> defaultValuetypes;
            if (refTable.TryGetValue(proType, out defaultValuetypes) &&
                !defaultValuetypes.Contains(defaultValueType, System.StringComparer.OrdinalIgnoreCase))
            {
                ret = false;
            }
            return (ret);
        }

        /// <summary>
        /// Builds the allowed-label text for the error message. Example: type 2 lists "A" and "E",
        /// giving "空,当时". A type missing from the table gives "".
        /// </summary>
        private string getUsableDefaultValueType(int proType)
        {
            string ret = "";
            List<string> defaultValuetypes;
            if (refTable.TryGetValue(proType, out defaultValuetypes))
            {
                var values = new List<string>();
                foreach (var value in defaultValuetypes)
                {
                    if (dictDefaultValueType.ContainsKey(value))
                    {
                        values.Add(dictDefaultValueType[value]);
                    }
                }
                ret = string.Join(",", values);
            }
            return (ret);
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            var key = e.Key.ToUpper();
            if (key == "FPRODEFAULT")
            {
                int row = e.Row;
                //获取当前值
                int proType = Convert.ToInt32(this.Model.GetValue("FProType", row));
                string defaultValueType = Convert.ToString(e.Value);
                // Clearing the default (null value) is never checked. Cancelling keeps the
                // previous value, and the message shows the row 1-based.
                if (e.Value != null && !checkDefaultValueType(proType, defaultValueType))
                {
                    e.Cancel = true;
                    this.View.ShowErrMessage(
                    $"第{row + 1}行，默认值和填报类型不匹配，请重新填写, " +
                        $"默认值可以填写为({getUsableDefaultValueType(proType)})其中之一");
                }
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // This shows a message when codes repeat and cancels a save or submit. It also fills in
            // any missing line codes.
            bool isReapt = this.isReapt();
            if (isReapt)
            {
                string operation = e.Operation.FormOperation.Operation;
                // Only save and submit are cancelled; other operations go ahead, but the warning
                // still shows.
                if (operation == "Save" || operation == "Submit")
                {
                    e.Cancel = true;
                }
                this.View.ShowMessage("巡检项目明细中存在编码相同行，请重新填写！");
            }
        }


        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            var key = e.Field.Key.ToUpper();
            if (key == "FPRONO")
            {
                // Any code edit re-runs the duplicate check so the add button's state follows the
                // current codes.
                isOldNumber();
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            string key = e.BarItemKey;
            if (key == ADDBT)
            {
                // Runs before the new row is added, so the warning reflects the existing rows.
                bool isReapt = this.isReapt();
                if (isReapt)
                {
                    this.View.ShowMessage("巡检项目明细中存在编码相同行，请重新填写！");
                }
            }
        }
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            string key = e.BarItemKey;

            switch (key)
            {
                case ADDBT:
                    // The added row is the last one, so its index is the count minus one. Example:
                    // after adding a third row, it gets code "003"; a twelfth row gets "0012".
                    int row = this.Model.GetEntryRowCount("FEntity1");
                    string number = "00" + row;
                    this.Model.SetValue("FProNo", number, row - 1);
                    isOldNumber();
                    break;
            }
            // The grid refresh runs for every entry bar item, not only the add button.
            this.View.UpdateView("FEntity1");
        }
        /// <summary>
        /// Fills each missing code with "00" and its 1-based position, then counts distinct codes.
        /// Fewer distinct codes than rows means a repeat. Example: codes 001, 002, 001 give 2
        /// distinct codes for 3 rows, so the result is true.
        /// </summary>
        private bool isReapt()
        {
            int rowCount = this.Model.GetEntryRowCount("FEntity1");
            HashSet<string> FSet = new HashSet<string>();
            for (int i = 0; i < rowCount; i++)
            {
                if (this.Model.GetValue("FProNo", i) == null)
                {
                    var newNumber = "00" + (i + 1);
                    this.Model.SetValue("FProNo", newNumber, i);
                }
                var number = this.Model.GetValue("FProNo", i).ToString();
                FSet.Add(number);
            }
            if (FSet.Count < rowCount)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike isReapt, this stops at the first missing code. It fills that code and returns
        /// without checking for repeats or changing the add button.
        /// </summary>
        private void isOldNumber()
        {
            int rowCount = this.Model.GetEntryRowCount("FEntity1");
            HashSet<string> FSet = new HashSet<string>();
            for (int i = 0; i < rowCount; i++)
            {
                if (this.Model.GetValue("FProNo", i) == null)
                {
                    var newNumber = "00" + (i + 1);
                    this.Model.SetValue("FProNo", newNumber, i);
                    return;
                }
                var number = this.Model.GetValue("FProNo", i).ToString();
                FSet.Add(number);
            }
            if (FSet.Count < rowCount)
            {
                // The message names the grid's current row, which is not necessarily one of the
                // repeated rows.
                int currentRow = this.Model.GetEntryCurrentRowIndex("FEntity1");
                var proNo = this.Model.GetValue("FProNo", currentRow);
                this.View.ShowMessage($"第{currentRow + 1}行，编码重复请重新填写");
                // Once a duplicate is found, the add button is disabled until the codes are
                // unique again.
                this.View.GetBarItem("FEntity1", ADDBT).Enabled = false;
                // The tab holding the grid is refreshed so the button's new enabled state is
                // shown.
                this.View.UpdateView("F_JALMEREN_Tab");
            }
            else
            {
                this.View.GetBarItem("FEntity1", ADDBT).Enabled = true;
                this.View.UpdateView("F_JALMEREN_Tab");
            }
        }
    }
}
