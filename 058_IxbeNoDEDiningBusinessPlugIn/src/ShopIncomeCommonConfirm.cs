/*
 * Shows a simple confirm dialog whose message and title come from the opener's FMsg and Title
 * custom parameters. Its confirm and cancel buttons return "CONFIRM" or "Cancel" to the parent
 * view, when there is one, and then close the form.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店收银确认匡
    /// </summary>
    [Description("门店收银业务确认框")]
    public class ShopIncomeCommonConfirm : AbstractDynamicFormPlugIn
    {
        #region Property&Pow
        private String FMsg { get; set; }

        private String Title { get; set; }
        #endregion

        #region base
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpper())
            {
                case "FCONFIRM":
                    // With no parent view the form just closes, and nothing is returned.
                    if (View.ParentFormView != null)
                    {
                        View.ReturnToParentWindow("CONFIRM");
                    }
                    View.Close();
                    break;
                case "FCANCEL":
                    if (View.ParentFormView != null)
                    {
                        View.ReturnToParentWindow("Cancel");
                    }
                    View.Close();
                    break;

            }
        }
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // A missing parameter becomes an empty string, so AfterBindData skips setting that
            // text.
            FMsg = (e.OpenParameter.GetCustomParameter("FMsg") ?? "").ToString();
            Title = (e.OpenParameter.GetCustomParameter("Title") ?? "").ToString();
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (!String.IsNullOrEmpty(FMsg))
            {
                var textControl = this.View.GetControl("FMsg");
                textControl.SetValue(FMsg);
            }
            if (!string.IsNullOrEmpty(Title))
            {
                View.SetFormTitle(new LocaleValue(Title));
            }
        }
        #endregion
    }
}
