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
        Warning = 3
    }

    public enum MessageBoxOptions
    {
        OK = 0,
        Ok = 0,
        OKCancel = 1,
        YesNo = 2,
        YesNoCancel = 3
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 3,
        No = 4
    }

    public enum ShowType
    {
        Default = 0,
        Modal = 1,
        Floating = 2,
        MainNewTabPage = 3,
        NewTabPage = 4,
        InCurrentForm = 5,
        InContainer = 6,
        NonModal = 7,
        Embedded = 8
    }
}
