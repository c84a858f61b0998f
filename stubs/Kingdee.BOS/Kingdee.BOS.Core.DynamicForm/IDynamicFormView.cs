// Stand-in for the host platform: a form as a plug-in sees it: its model, parameters, controls, and
// the messages and forms it shows.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDynamicFormView
    {
        Context Context { get; }
        IDynamicFormModel Model { get; }
        DynamicFormOpenParameter OpenParameter { get; }
        BusinessInfo BusinessInfo { get; }
        BusinessInfo BillBusinessInfo { get; }
        LayoutInfo LayoutInfo { get; }
        string PageId { get; }
        string UserParameterKey { get; }
        IDynamicFormView ParentFormView { get; }
        IStyleManager StyleManager { get; }
        void ShowMessage(string msg, MessageBoxOptions options = MessageBoxOptions.OK, Action<MessageBoxResult> action = null, string title = "", MessageBoxType type = MessageBoxType.Notice);
        void ShowMessage(string msg, MessageBoxType type);
        /// <summary>A value of the report grid's current row.</summary>
        object GetCurrentRowValue(string fieldKey);
        void ShowMessage(string msg, MessageBoxOptions options, string title, MessageBoxType type = MessageBoxType.Notice);
        Kingdee.BOS.Core.DependencyRules.RuleContainer RuleContainer { get; }
        void ShowWarnningMessage(string msg, string title = "", MessageBoxOptions options = MessageBoxOptions.OK, Action<MessageBoxResult> action = null, MessageBoxType type = MessageBoxType.Advise);
        void ShowErrMessage(string msg, string title = "", MessageBoxType type = MessageBoxType.Error);
        /// <summary>A notice shown a moment at the form's corner.</summary>
        void ShowNotificationMessage(string msg, string title = "", MessageBoxType type = MessageBoxType.Notice);
        /// <summary>A menu bar of the form by its key (e.g. ToolBar): a click on its item is the bar item's click.</summary>
        FormMenuControl GetMenu(string key);
        /// <summary>The data rows of an entry's selected rows.</summary>
        Kingdee.BOS.Orm.DataEntity.DynamicObject[] GetSelectedRowDatas(string entryKey);
        void ShowOperateResult(OperateResultCollection results, string formId = "BOS_BatchTips");
        /// <summary>Values kept for the session of the form's page.</summary>
        Dictionary<string, object> Session { get; }
        bool InvokeFormOperation(string operation);
        bool InvokeFormOperation(FormOperationEnum operation);
        /// <summary>Sends the client an action to run (e.g. a print preview) with its parameters.</summary>
        void AddAction(string actionName, object parameter);
        List<string> GetChildenPageIds();
        void SendDynamicFormAction(IDynamicFormView view);
        /// <summary>Sends the view's actions to the client without waiting for it.</summary>
        void SendAynDynamicFormAction(IDynamicFormView view);
        void Refresh();
        BarItemControl GetBarItem(string toolbarKey, string key);
        T GetBarItem<T>(string toolbarKey, string key) where T : BarItemControl;
        void ShowForm(DynamicFormShowParameter param, Action<FormResult> action = null);
        void ShowOperateResult(OperateResultCollection results, Action<FormResult> action, string formId = "BOS_BatchTips");
        void UpdateView();
        void UpdateView(string key);
        void LockBill();
        void UpdateView(string key, int row);
        void InvokeFieldUpdateService(string key, int row);
        void UpdateViewState();
        void SetEntityFocusRow(string entryKey, int row);
        void Close();
        void ReturnToParentWindow(object returnData);
        IDynamicFormView GetView(string pageId);
        Control GetControl(string key);
        T GetControl<T>(string key) where T : Control;
        BarItemControl GetMainBarItem(string key);
        FieldEditor GetFieldEditor(string key, int row);
        T GetFieldEditor<T>(string key, int row) where T : FieldEditor;
        void SetFormTitle(Kingdee.BOS.LocaleValue title);
        Kingdee.BOS.LocaleValue GetFormTitle();
        void SetInnerTitle(Kingdee.BOS.LocaleValue title);
    }
}
