/*
 * Stores one row of takeaway reconciliation settings in T_TALNOVEL_TAKEAWAYPARAM and shows it on a
 * dynamic form as two flag checkboxes and a group of business-type checkboxes. After binding, the
 * form first builds the checkbox-to-code map, then reads the stored row and pushes it into the
 * controls. On save, it turns the controls back into "1"/"0" flags and a comma-joined code list
 * and replaces the table contents. Load and save share the map field, so save relies on
 * AfterBindData having run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖对账参数设置插件")]
    public class TakeAwayParameSet : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 用一个字典来存储界面上的复选框控件及账单来源的对应关系
        /// </summary>
        Dictionary<string, string> fBusinessTypeDic;
        /// <summary>
        /// The map is built before SetTakeAwaySetData runs, because that method walks the map to
        /// tick the business-type boxes.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //设置业务类型字典的值
            SetBusinessTypeDicValue();
            //获取外卖参数设置
            var obj = GetTakeAwaySetData();
            //设置外卖参数界面
            SetTakeAwaySetData(obj);
        }
      
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                //保存
                case "TBSAVE":
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // A null or false value becomes "0" and true becomes "1". The load side only
                    // treats "1" as checked.
                    var takeAwayCbx = this.View.Model.GetValue("FTakeAwayCbx") == null ? "0" : Convert.ToBoolean(this.View.Model.GetValue("FTakeAwayCbx")) ? "1" : "0";
                    dic.Add("FTAKEAWAYCBX", takeAwayCbx);
                    var takeAwayPosZero = this.View.Model.GetValue("FTakeAwayPosZero") == null ? "0" : Convert.ToBoolean(this.View.Model.GetValue("FTakeAwayPosZero")) ? "1" : "0";
                    dic.Add("FTAKEAWAYPOSZERO", takeAwayPosZero);
                    string businessType = "";
                    // Codes are appended in map order, each followed by a comma. For example,
                    // ticking boxes One, Two and Nine gives "1,2,29,", and the trailing comma is
                    // trimmed below.
                    foreach(var item in fBusinessTypeDic)
                    {
                        if (Convert.ToBoolean(this.View.Model.GetValue(item.Key)))
                        {
                            businessType += item.Value + ",";
                        }
                    }
                    if (String.IsNullOrEmpty(businessType)) //如果业务类型中复选框都没打钩，那么默认为外卖类型，外卖类型为：1,2,6
                    {
                        // When the data is reloaded, this default ticks the boxes mapped to 1, 2
                        // and 6, so a saved selection is never empty.
                        businessType = "1,2,6";
                    }
                    dic.Add("FBUSINESSTYPE", businessType.TrimEnd(','));
                    SaveTakeAwaySetData(dic);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取外卖参数设置（只有一条数据）
        /// </summary>
        private DynamicObject GetTakeAwaySetData()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FTAKEAWAYCBX,FTAKEAWAYPOSZERO,FBUSINESSTYPE from  T_TALNOVEL_TAKEAWAYPARAM where fid IS NOT null;");
            // Only the first returned row is used. When there are no rows, null is returned and
            // the form keeps its defaults.
            DynamicObjectCollection dy = DBUtils.ExecuteDynamicObject(this.Context, strSql.ToString());
            if (dy.Count() > 0)
            {
                return dy.First();
            }
            return null;
        }

        /// <summary>
        /// 设置参数界面
        /// </summary>
        /// <param name="obj"></param>
        private void SetTakeAwaySetData(DynamicObject obj)
        {
            if (obj == null)
            {
                return;
            }
            // A stored "1" maps to "True". Any other value, or null, maps to "False".
            this.View.Model.SetValue("FTakeAwayCbx", obj["FTAKEAWAYCBX"] == null ? "False" : obj["FTAKEAWAYCBX"].ToString() == "1" ? "True" : "False");
            this.View.Model.SetValue("FTakeAwayPosZero", obj["FTAKEAWAYPOSZERO"] == null ? "False" : obj["FTAKEAWAYPOSZERO"].ToString() == "1" ? "True" : "False");
            this.View.UpdateView("FTakeAwayCbx");
            this.View.UpdateView("FTakeAwayPosZero");
            //设置业务类型复选框
            string fBusinessType = obj["FBUSINESSTYPE"] == null ? "" : obj["FBUSINESSTYPE"].ToString();
            // A null or empty code list leaves every business-type box as it was. Otherwise every
            // box is set, so boxes whose code is absent are cleared.
            if (!string.IsNullOrEmpty(fBusinessType))
            {
                string[] fBusinessTypeArry = fBusinessType.Split(',');
                foreach (var item in fBusinessTypeDic)
                {
                    // Matching uses whole split items, so code "2" does not match "29". For
                    // example, "1,29" ticks only boxes One and Nine.
                    if (fBusinessTypeArry.Contains(item.Value))
                    {
                        this.View.Model.SetValue(item.Key, "True");
                    }
                    else
                    {
                        this.View.Model.SetValue(item.Key, "False");
                    }
                    this.View.UpdateView(item.Key);
                }
            }
        }


        /// <summary>
        /// The delete and the insert are sent as one batch, which leaves at most one row in the
        /// table; the read side expects this and takes the first row. All three dictionary keys
        /// must be present, because a missing key throws before any SQL runs.
        /// </summary>
        private void SaveTakeAwaySetData(Dictionary<string, object> dic)
        {         
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete  from T_TALNOVEL_TAKEAWAYPARAM;");
            strSql.Append("INSERT  INTO T_TALNOVEL_TAKEAWAYPARAM (Fid,FTAKEAWAYCBX,FTAKEAWAYPOSZERO,FBUSINESSTYPE,FMODIFYDATE) VALUES(NEWID(),@FTAKEAWAYCBX,@FTAKEAWAYPOSZERO,@FBUSINESSTYPE,GETDATE());");
            SqlParam[] p = new SqlParam[] {
              new SqlParam("@FTAKEAWAYCBX", KDDbType.String, dic["FTAKEAWAYCBX"].ToString()),
              new SqlParam("@FTAKEAWAYPOSZERO",KDDbType.String, dic["FTAKEAWAYPOSZERO"].ToString()),
              new SqlParam("@FBUSINESSTYPE", KDDbType.String, dic["FBUSINESSTYPE"].ToString())
            };
            DBUtils.Execute(this.Context, strSql.ToString(), p);
            this.View.ShowMessage("保存成功！", MessageBoxType.Notice);
        }

        /// <summary>
        /// 设置业务类型字典的值
        /// </summary>
        private void SetBusinessTypeDicValue()
        {
            // The map is rebuilt on every bind, so calling AfterBindData again does not cause
            // duplicate-key failures from Add.
            fBusinessTypeDic = new Dictionary<string, string>();
            fBusinessTypeDic.Add("FBusinessTypeOne", "1");
            fBusinessTypeDic.Add("FBusinessTypeTwo", "2");
            fBusinessTypeDic.Add("FBusinessTypeThree", "3");
            fBusinessTypeDic.Add("FBusinessTypeFour", "4");
            fBusinessTypeDic.Add("FBusinessTypeFive", "5");
            fBusinessTypeDic.Add("FBusinessTypeSix", "6");
            fBusinessTypeDic.Add("FBusinessTypeSeven", "7");
            // Keys are form field names and values are stored codes. The codes are not
            // consecutive; for example, box Eight stores "9".
            fBusinessTypeDic.Add("FBusinessTypeEight", "9");
            fBusinessTypeDic.Add("FBusinessTypeNine", "29");
            fBusinessTypeDic.Add("FBusinessTypeTen", "30");
        }
    }
}
