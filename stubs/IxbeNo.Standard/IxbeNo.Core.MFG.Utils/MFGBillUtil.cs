// Stand-in for the maker's manufacturing module: a form's open parameter read as the type asked for
// (given as text: from its JSON; the default when the form was not given it); the parent form's session, field values and user
// parameters read as the type asked for; a row's field enabled; a filter form opened.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.MFG.EntityHelper;

namespace IxbeNo.Core.MFG.Utils
{
    public static class MFGBillUtil
    {
        public static T GetParam<T>(IDynamicFormView view, string key, T defValue)
        {
            object value = view.OpenParameter.GetCustomParameter(key);
            // A parameter the host was handed as text (a command line) is read from its JSON.
            if (value is string && typeof(T) != typeof(string)) value = Newtonsoft.Json.JsonConvert.DeserializeObject<T>((string)value, new Kingdee.BOS.JSON.DynamicObjectJsonConverter());
            return value is T ? (T)value : defValue;
        }

        /// <summary>A value the parent form keeps in its session (the default without a parent or value).</summary>
        public static T GetParentFormSession<T>(IDynamicFormView view, string key) where T : class
        {
            object value = null;
            if (view.ParentFormView != null) view.ParentFormView.Session.TryGetValue(key, out value);
            return value as T;
        }

        /// <summary>A field's value (of a row of its entry) as the type asked for.</summary>
        public static T GetValue<T>(IDynamicFormModel model, string key, int row = -1, T defValue = default(T), string entityKey = null)
        {
            return model.GetValue(key, row).ConvertTo(defValue);
        }

        /// <summary>The user's parameter of that name as the type asked for.</summary>
        public static T GetUserParam<T>(IDynamicFormView view, string key, T defValue)
        {
            return UserParamterServiceHelper.Load(view.Context, key, view.Context.UserId, null).ConvertTo(defValue);
        }

        public static void SetEnabled(IDynamicFormView view, string key, object row, bool enabled, string reason)
        {
            view.StyleManager.SetEnabled(key, row, reason, enabled);
        }

        /// <summary>Opens the filter form (filterFormId) of a form (formId); the parameter is kept in this form's
        /// session (FormInputParam), where the filter reads it.</summary>
        public static void ShowFilterForm(IDynamicFormView view, string formId, object param, Action<FormResult> callBack, string filterFormId)
        {
            view.Session["FormInputParam"] = param;
            var show = new DynamicFormShowParameter { FormId = filterFormId, ParentPageId = view.PageId };
            show.CustomParams["FormId"] = formId;
            view.ShowForm(show, callBack);
        }
    }
}
