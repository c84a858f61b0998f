// Stand-in for the host platform: the kinds, buttons and answers of the message boxes a form
// shows.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public enum MessageBoxType
    {
        Notice = 0,
        Advise = 1,
        Error = 2,
        MsgBox = 3,
        FormTips = 4,
        Warn = 5,
        Tips = 6
    }

    public enum MessageBoxOptions
    {
        OK = 0,
        Ok = OK,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public enum ShowType
    {
        Default = 0,
        Floating = 1,
        InCurrentForm = 2,
        MainNewTabPage = 3,
        NewTabPage = 4,
        NonModal = 5,
        Modal = 6,
        InContainer = 7,
        Embedded = 8,
        EmbedIntoControl = 9,
        NewWindow = 10
    }
}
