/*
 * Bill plug-in for a group definition form that is opened from different parent forms. A static
 * table maps each parent form id to edit lengths for text fields and a validator for FNumber, with
 * the "Empty" entry as fallback. PreOpenForm records the parent's FormId in grpFormName, applies
 * that entry's edit lengths to this form's cached metadata, and saves the metadata. When tbSave is
 * clicked, a parent id that is in the table has its FNumber checked, and a mismatch shows an error
 * and cancels the save.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core;
using System.Text.RegularExpressions;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using IxbeNo.DE.Core;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.Business;
using IxbeNo.Core.SCM.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.List.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Resource;

/// <summary>
/// 饮食分组定义编辑界面插件
/// </summary>
namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Each instance's save rule depends on grpFormName, which is set in PreOpenForm, so that event
    /// has to run before BarItemClick.
    /// </summary>
    [Description("分组条件约束")]
    public class DEFormGroupEdit : AbstractBillPlugIn
    {

        /// <summary>
        /// Runs once per AppDomain. Three parent form ids get alphanumeric codes, and the "Empty"
        /// fallback allows any code with longer name and description lengths.
        /// </summary>
        static DEFormGroupEdit()
        {
            if (dictTextField == null)
                dictTextField = new Dictionary<string, Tuple<Dictionary<string, int>, KeyValidator>>();
            var inputDict = new Dictionary<string, int>();
            inputDict.Add("FNumber", 10);
            inputDict.Add("FName", 8);
            dictTextField.Add("DE_TALNOVEL_POSFeelInfo", Tuple.Create(inputDict, KeyValidator.AlphaAndNumber));

            var inputDict2 = new Dictionary<string, int>();
            inputDict2.Add("FNumber", 10);
            inputDict2.Add("FName", 50);
            dictTextField.Add("DE_POS_Source", Tuple.Create(inputDict2, KeyValidator.AlphaAndNumber));

            var inputDict3 = new Dictionary<string, int>();
            inputDict3.Add("FNumber", 10);
            inputDict3.Add("FName", 10);
            inputDict3.Add("FDescription", 50);
            dictTextField.Add("DE_POS_Weather", Tuple.Create(inputDict3, KeyValidator.AlphaAndNumber));

            var inputDict4 = new Dictionary<string, int>();
            inputDict4.Add("FNumber", 10);
            inputDict4.Add("FName", 50);
            inputDict4.Add("FDescription", 255);
            dictTextField.Add("Empty", Tuple.Create(inputDict4, KeyValidator.Any));


        }
        //动态表单类型--控件配置
        private static Dictionary<string, Tuple<Dictionary<string, int>, KeyValidator>> dictTextField;


        //获取控件校验配置信息
        private Dictionary<string, int> GetLayoutInfo(string key)
        {
            // Any parent id not in the table, including an empty one, uses the "Empty" entry. For
            // example, an unknown form gets FNumber 10, FName 50 and FDescription 255.
            var dict = (dictTextField.ContainsKey(key) ? dictTextField[key] : dictTextField["Empty"]);
            return dict.Item1;
        }

        //打开时，动态修改编码校验规则
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);

            // If no parent view is found, grpFormName stays empty and the metadata is left
            // unchanged.
            var view = this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId);
            if (view != null)
            {
                grpFormName = view.OpenParameter.FormId;

                //设置业务对象
                var formMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId);
                TextField fieldInfo = null;
                var boInfo = formMetaData.BusinessInfo;
                var dict = GetLayoutInfo(grpFormName);
                foreach (var def in dict)
                {
                    //获取表字段信息
                    fieldInfo = boInfo.GetField(def.Key) as TextField;
                    fieldInfo.DataScope = string.Empty;
                    // Example: a parent "DE_POS_Weather" sets FName to 10 and FDescription to 50.
                    fieldInfo.Editlen = def.Value; // FName 有不同长度编辑控件
                }
                // The adjusted metadata is written back through the metadata service, so the
                // changed lengths go beyond this form's in-memory copy.
                MetaDataServiceHelper.Save(e.Context, formMetaData);
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            if (e.BarItemKey == "tbSave")
            {
                // Only parents listed by their own id are validated. Fallback parents are not
                // checked, which matches the "Any" rule of the "Empty" entry.
                if (dictTextField.ContainsKey(grpFormName))
                {
                    // Convert.ToString turns a null FNumber into an empty string. Both patterns
                    // end in "*", so an empty code passes.
                    var key = Convert.ToString(this.Model.GetValue("FNumber"));
                    var validate = dictTextField[grpFormName].Item2;
                    if (!validate.IsValid(key))
                    {
                        // Placeholder {1} takes the FNumber field's display name and {0} takes the
                        // validator's error text.
                        var error = string.Format(
                            ResManager.LoadKDString("[{1}]格式错误,{0}!", "016035000000002", SubSystemType.SCM),
                            validate.ErrorMsg,
                            this.View.BusinessInfo.GetField("FNumber").Name);
                        this.View.ShowErrMessage(error, error, MessageBoxType.Advise);
                        // Cancelled before base.BarItemClick runs, so the save does not go ahead.
                        e.Cancel = true;
                    }
                }
            }
            base.BarItemClick(e);
        }

        /// <summary>
        /// Empty until PreOpenForm finds a parent view, and kept per plug-in instance.
        /// </summary>
        private string grpFormName = string.Empty;



        /// <summary>
        /// 编码格式设置
        /// </summary>
        private class KeyValidator
        {
            // 正则式
            public string RegExp { get; set; }
            //错误信息
            public string ErrorMsg { get; set; }

            //任意
            public static KeyValidator Any
            {
                // Each of these properties builds a new instance on every access, so no validator
                // is shared or changed between forms.
                get { return new KeyValidator { RegExp = string.Empty, ErrorMsg = string.Empty }; }
            }
            //编码规则为纯数字
            public static KeyValidator NumberOnly
            {
                get { return new KeyValidator { RegExp = "^[0-9]*$", ErrorMsg = ResManager.LoadKDString("只能输入数字", "016035000000003", SubSystemType.SCM) }; }
            }
            //编码规则为字母加数字
            public static KeyValidator AlphaAndNumber
            {
                get { return new KeyValidator { RegExp = "^[0-9a-zA-Z]*$", ErrorMsg = ResManager.LoadKDString("只能输入字母或数字", "016035000000004", SubSystemType.SCM) }; }
            }

            /// <summary>
            /// An empty pattern accepts any input. Otherwise the whole string must match: "AB12"
            /// passes AlphaAndNumber and "AB-12" fails.
            /// </summary>
            public bool IsValid(string input)
            {
                if (RegExp == string.Empty)
                    return true;
                return Regex.IsMatch(input, RegExp);
            }
        }
    }




}
