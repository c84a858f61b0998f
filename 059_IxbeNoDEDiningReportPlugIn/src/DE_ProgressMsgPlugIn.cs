/*
 * Shows a progress dialog that polls for a percentage and a caption kept in a form session. When
 * the layout has a progress bar, initialization starts its polling. Each poll reads the values
 * from the parent form's session when there is a parent. Without a parent, it reads this form's
 * own session and adds 10 on every poll. The dialog closes itself once the parent's stored
 * ProcessRateValue reaches 100.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{


    [DisplayName("进度条")]
    [Description("进度条")]
    public class DE_ProgressMsgPlugIn : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 进度条标题
        /// </summary>
        private string _caption = "";

        /// <summary>
        /// 进度条
        /// </summary>
        private ProgressBar _progressBar;
        /// <summary>
        /// 进度值
        /// </summary>
        private int _processRate;

        /// <summary>
        /// 界面初始化，创建界面时加载
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // The appearance lookup guards GetControl, so a layout without FProgressBar leaves
            // _progressBar null and polling never starts.
            if (View.LayoutInfo.GetAppearance("FProgressBar") != null)
            {
                _progressBar = View.GetControl<ProgressBar>("FProgressBar");
                if (_progressBar != null)
                {
                    //启动进度条
                    _progressBar.Start(1);
                }
            }
        }

        /// <summary>
        /// 查询进度值
        /// </summary>
        /// <param name="e"></param>
        public override void OnQueryProgressValue(QueryProgressValueEventArgs e)
        {
            base.OnQueryProgressValue(e);
            e.Caption = _caption;
            if (View.ParentFormView != null)
            {
                // On the first poll both keys are seeded with 0 and an empty caption, and the
                // cached _processRate (initially 0) is reported.
                if (!View.ParentFormView.Session.ContainsKey("ProcessRateValue"))
                {
                    View.ParentFormView.Session.Add("ProcessRateValue", 0);
                    View.ParentFormView.Session.Add("ProcessCaption", "");
                }
                else
                {
                    // The unboxing cast needs an int in the session; any other stored type throws
                    // InvalidCastException.
                    _processRate = (int)View.ParentFormView.Session["ProcessRateValue"];
                    _caption = View.ParentFormView.Session["ProcessCaption"].ToString();
                }
                e.Value = _processRate;
                e.Caption = _caption;
                if (View.ParentFormView != null)
                {
                    // The view closes only here, based on the parent's stored rate, because the
                    // value sent to the bar is capped below.
                    if (View.ParentFormView.Session.ContainsKey("ProcessRateValue")&&((int)View.ParentFormView.Session["ProcessRateValue"] >= 100))
                    {
                        View.Close();
                    }
                }
                // Capped at 99 so the bar never shows completion itself; a stored 100 is displayed
                // as 99 in the poll that closes the view.
                if (e.Value >= 100)
                {
                    e.Value = 99;
                }
            }
            else
            {
                if (!View.Session.ContainsKey("ProcessRateValue"))
                {
                    View.Session.Add("ProcessRateValue", 0);
                    View.Session.Add("ProcessCaption", "");
                }
                else
                {
                    //查询值
                    _processRate = (int)View.Session["ProcessRateValue"];
                    _caption = View.Session["ProcessCaption"].ToString();
                }
                //每次手动加10返回像前台显示的进度值
                e.Value = _processRate + 10;
                e.Caption = _caption;
                //存储当前进度值
                View.Session["ProcessRateValue"] = e.Value;
                if (View.ParentFormView != null)
                {
                    if (View.ParentFormView.Session.ContainsKey("ProcessRateValue") && ((int)View.ParentFormView.Session["ProcessRateValue"] >= 100))
                    {
                        View.Close();
                    }
                }
                // Traced from an empty session: polls report 10, 20 … 90, then store 100 but
                // display 99. Later polls keep adding 10 to the stored value while the display
                // stays at 99.
                if (e.Value >= 100)
                {
                    e.Value = 99;
                }
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            // The label is filled only when the opener passed a non-empty caption, and UpdateView
            // pushes the new text to the client.
            if (!ObjectUtils.IsNullOrEmpty(View.OpenParameter.Caption))
            {
                View.GetControl<Control>("FLabel").Text = View.OpenParameter.Caption + "，" + ResManager.LoadKDString("请耐心等待...", "002420030026389", SubSystemType.BOS);
                View.UpdateView("FLabel");
            }
        }
    }
}
