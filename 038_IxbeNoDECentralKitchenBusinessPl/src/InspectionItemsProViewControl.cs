/*
 * Fills in an inspection record from a chosen inspection definition and collects each item's value
 * through a pop-up form. When the definition field changes, the header fields and the item grid
 * are cleared, then reloaded from the definition's stored header and detail rows, with a starting
 * value made from each row's default code. Focusing or double-clicking a value cell opens a modal
 * picker chosen by the row's fill type, unless the record's status codes block editing. The picker
 * sends back a dictionary whose entry is written into the row it was opened for.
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
using System.Data.SqlTypes;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [HotUpdate]
    [System.ComponentModel.Description("巡检表编辑插件")]
    public class InspectionItemsProViewControl : AbstractCKBillPlugin
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Upper-casing the key lets the match below work however the field key is cased in the
            // event.
            string key = e.Key.ToUpper();
            #region 巡检项目
            if (key.Equals("FITEM"))
            {
                // Every dependent header field and the whole grid are cleared first, so clearing
                // the definition leaves an empty record and a new one never mixes with rows from
                // the old one.
                this.Model.SetValue("FUser", null);
                this.Model.SetValue("FWorkShop", null);
                this.Model.SetValue("FEquipment", null);
                this.Model.SetValue("FProduct", null);
                this.Model.SetValue("FWORK", null);
                this.Model.DeleteEntryData("FEntity");
                if (this.Model.GetValue("FItem") != null)
                {
                    DynamicObject dy = this.Model.GetValue("FItem") as DynamicObject;
                    object id = dy["Id"];
                    // The left join repeats the definition's header columns on every detail row,
                    // so the first result row is enough for the header. The IsNull(...,'') = '0'
                    // filter keeps only detail rows whose disable flag is exactly '0', so rows
                    // with a null flag are dropped as well. Rows come back in detail entry order.
                    string strSql = @"SELECT a.FWorkShop workshop, a.FPRODUCT product, a.FWORK work, a.FEquipment ep, 
                                                     a.FUser workuser, b.FPRONO no, b.FItemGroupId igroup, b.FPROCHOICE choice, 
                                                     b.FPRODEFAULT idefault, b.FPROTYPE itype, b.FProName name FROM T_CK_InspectionTableDefine 
                                                     a LEFT OUTER JOIN T_CK_InspectionDefineDTL b ON a.FID = b.FID WHERE 
                                                     a.FID = @FID AND IsNull(b.FISDISABLE, '') = '0' ORDER BY b.FEntryID ASC";
                    DynamicObjectCollection dos = DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, CommandType.Text, new SqlParam("@FID", KDDbType.Int64, id));
                    if (dos.Count > 0)
                    {
                        DynamicObject ods = dos[0];
                        this.Model.SetValue("FWorkShop", ods["workShop"]);
                        this.Model.SetValue("FUser", ods["workUser"]);
                        this.Model.SetValue("FEquipment", ods["ep"]);
                        this.Model.SetValue("FProduct", ods["product"]);
                        this.Model.SetValue("FWORK", ods["work"]);
                        // The grid was emptied above, so the i-th new row has index i and the
                        // SetValue calls can address it by the loop counter. Loading stops at the
                        // first detail row with no number, and later rows are not added.
                        for (int i = 0; i < dos.Count(); i++)
                        {
                            DynamicObject dob = dos[i];
                            if (dob["No"] == null || dob["No"] == (object)"")
                                break;
                            this.Model.CreateNewEntryRow("FEntity");
                            // Each new row gets its own fresh GUID as its row id.
                            string uuid = Guid.NewGuid().ToString();
                            this.Model.SetValue("FROWID", uuid, i);
                            this.Model.SetValue("FROWEXPANDTYPE", "16", i);
                            this.Model.SetValue("FProNo", dob["No"], i);
                            this.Model.SetValue("FProName", dob["name"], i);
                            this.Model.SetValue("FProType", dob["itype"], i);
                            this.Model.SetValue("FAll", dob["choice"], i);
                            // A null default code becomes an empty string, which getDefaultValue
                            // maps to an empty value.
                            var idefault = dob["idefault"] != null ? dob["idefault"].ToString() : "";
                            var defaultValue = getDefaultValue(idefault);
                            this.Model.SetValue("FProValue", defaultValue, i);
                        }
                    }
                }
                // The grid is refreshed whether or not rows were loaded, so a cleared grid also
                // shows as empty.
                this.View.UpdateView("FEntity");
            }
            #endregion
        }
        /// <summary>
        /// Returns true when the document status is "C" or the cancel status is "B". Both cell
        /// handlers stop on true, so no picker opens for such records.
        /// </summary>
        private bool isAuditOrForbid()
        {
            if (StringUtils.EqualsIgnoreCase(this.Model.GetValue("FDOCUMENTSTATUS").ToString(), "C") || StringUtils.EqualsIgnoreCase(this.Model.GetValue("FCancelStatus").ToString(), "B"))
            {
                return true;
            }
            return false;
        }
        public override void EntryCellFocued(EntryCellFocuedEventArgs e)
        {
            base.EntryCellFocued(e);
            #region 嵌套框

            if (isAuditOrForbid())
            {
                return;
            }
            // NewRow can be negative when focus leaves the grid; clickeve ignores negative rows.
            string fieldKey = e.NewFieldKey.ToUpper();
            int selectRow = e.NewRow;
            clickeve(fieldKey, selectRow);
            #endregion
        }
        public override void EntityRowDoubleClick(EntityRowClickEventArgs e)
        {
            base.EntityRowDoubleClick(e);
            #region 嵌套框
            if (isAuditOrForbid())
            {
                return;
            }
            // Double-clicking reaches the same picker logic as focusing a cell. The column key is
            // passed on as received.
            string fieldKey = e.ColKey;
            int selectRow = e.Row;
            clickeve(fieldKey, selectRow);
            #endregion
        }
        /// <summary>
        /// Acts only on the FPROVALUE column. It reads the row's current value and fill type, then
        /// opens a modal form for types "1", "2", "3" and "5". Any other type opens nothing.
        /// </summary>
        private void clickeve(string key, int rowIndex)
        {
            #region 嵌套框
            if (rowIndex < 0)
            {
                return;
            }
            if (key == "FPROVALUE")
            {
                #region 巡检项目明细
                var value = this.Model.GetValue("FProValue", rowIndex);
                var catetype = this.Model.GetValue("FProType", rowIndex);
                BillShowParameter bill = new BillShowParameter();
                switch (catetype.ToString())
                {
                    case "1":
                        bill.OpenStyle.ShowType = ShowType.Modal;
                        bill.FormId = "JALMEREN_ItemTime";
                        bill.ParentPageId = this.View.PageId;
                        // The current value goes to the picker as text, with null sent as "". The
                        // row index is sent too and comes back in the result, so the callback
                        // writes to the row the picker was opened for even if focus has moved.
                        bill.CustomParams.Add("value", value == null ? "" : value.ToString());
                        bill.CustomParams.Add("rowIndex", rowIndex.ToString());
                        this.View.ShowForm(bill, (formResult) =>
                        {
                            #region 表单返回值
                            // A null or non-dictionary result, such as a closed picker, leaves the
                            // cell unchanged. A null "main" entry writes an empty string, which
                            // clears the cell.
                            Dictionary<string, Object> myData = formResult.ReturnData as Dictionary<string, Object>;
                            if (myData == null)
                                return;
                            string dat = string.Empty;
                            if (myData["main"] != null)
                                dat = DateTime.Parse(myData["main"].ToString()).ToString("yyyy-MM-dd");
                            this.Model.SetValue("FProValue", dat, int.Parse(myData["rowIndex"].ToString()));
                            this.View.UpdateView("FProValue");
                            #endregion
                        });
                        break;
                    case "2":
                        bill.OpenStyle.ShowType = ShowType.Modal;
                        bill.FormId = "JALMEREN_ItemDate";
                        bill.ParentPageId = this.View.PageId;
                        bill.CustomParams.Add("value", value == null ? "" : value.ToString());
                        bill.CustomParams.Add("rowIndex", rowIndex.ToString());
                        this.View.ShowForm(bill, (formResult) =>
                        {
                            #region 表单返回值
                            Dictionary<string, Object> myData = formResult.ReturnData as Dictionary<string, Object>;
                            if (myData == null)
                                return;
                            string dat = string.Empty;
                            if (myData["main"] != null)
                                dat = DateTime.Parse(myData["main"].ToString()).ToString("HH:mm:ss");
                            this.Model.SetValue("FProValue", dat, int.Parse(myData["rowIndex"].ToString()));
                            this.View.UpdateView("FProValue");
                            #endregion
                        });
                        break;
                    case "3":
                        bill.OpenStyle.ShowType = ShowType.Modal;
                        bill.FormId = "JALMEREN_DateAndTime";
                        bill.ParentPageId = this.View.PageId;
                        bill.CustomParams.Add("value", value == null ? "" : value.ToString());
                        bill.CustomParams.Add("rowIndex", rowIndex.ToString());
                        this.View.ShowForm(bill, (formResult) =>
                        {
                            #region 表单返回值
                            Dictionary<string, Object> myData = formResult.ReturnData as Dictionary<string, Object>;
                            if (myData == null)
                                return;
                            string dat = string.Empty;
                            if (myData["main"] != null)
                                dat = DateTime.Parse(myData["main"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                            this.Model.SetValue("FProValue", dat, int.Parse(myData["rowIndex"].ToString()));
                            this.View.UpdateView("FProValue");
                            #endregion
                        });
                        break;
                    case "5":
                        bill.OpenStyle.ShowType = ShowType.Modal;
                        bill.FormId = "JALMEREN_ItemEnum";
                        bill.ParentPageId = this.View.PageId;

                        // Only the enumeration picker also receives FAll, the choice list copied
                        // from the definition's FPROCHOICE column when the rows were loaded.
                        var fall = this.Model.GetValue("FAll", rowIndex);
                        bill.CustomParams.Add("value", value == null ? "" : value.ToString());
                        bill.CustomParams.Add("rowIndex", rowIndex.ToString());
                        bill.CustomParams.Add("fall", fall.ToString());
                        this.View.ShowForm(bill, (formResult) =>
                        {
                            #region 表单返回值
                            Dictionary<string, Object> myData = formResult.ReturnData as Dictionary<string, Object>;
                            if (myData == null)
                                return;
                            // The returned "main" object is stored unchanged, with no date parsing
                            // or formatting.
                            object dat = myData["main"];
                            this.Model.SetValue("FProValue", dat, int.Parse(myData["rowIndex"].ToString()));
                            this.View.UpdateView("FProValue");
                            #endregion
                        });
                        break;
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Turns a default code into a starting value. "B", "C" and "D" give the current date, one
        /// day earlier and one day later, as yyyy-MM-dd. "E" gives the long time string and "F"
        /// gives midnight of today in the default format. "G" gives "0" and "J" gives the login
        /// user name. "A" and every other code, including "H" and "I", give "".
        /// </summary>
        private string getDefaultValue(string defaultValueType)
        {
            switch (defaultValueType)
            {
                case "A":
                    break;
                case "B":
                    return DateTime.Now.ToString("yyyy-MM-dd");
                case "C":
                    return DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                case "D":
                    return DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                case "E":
                    return DateTime.Now.ToLongTimeString().ToString();
                case "F":
                    return DateTime.Now.Date.ToString();
                case "G":
                    return "0";
                case "J":
                    return Context.UserName;
            }
            return "";
        }
        private string getDefault(string idefault, DynamicObject n)
        {
            var ret = "";
            if (idefault != null && idefault != "")
            {
                switch (idefault)
                {
                    case "A":
                        break;
                    case "B":
                        ret = DateTime.Now.ToString("yyyy-MM-dd");
                        break;
                    case "C":
                        ret = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                        break;
                    case "D":
                        ret = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                        break;
                    case "E":
                        ret = DateTime.Now.ToLongTimeString().ToString();
                        break;
                    case "F":
                        ret = DateTime.Now.Date.ToString();
                        break;
                    case "G":
                        ret = "0";
                        break;
                    case "I":
                        ret = n["choice"].ToString();
                        break;
                    case "J":
                        ret = Context.UserName;
                        break;
                }
            }
            return ret;
        }
    }
}
