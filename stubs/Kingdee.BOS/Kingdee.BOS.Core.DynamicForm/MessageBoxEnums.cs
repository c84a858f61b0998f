// Stand-in for the host platform: the kinds, buttons and answers of the message boxes a form
// shows.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public enum MessageBoxType
    {
        Notice = 0,
        Advise = 1,
        Error = 2
    }

    public enum MessageBoxOptions
    {
        OK = 0
    }

    public enum MessageBoxResult
    {
    }

    public enum ShowType
    {
        Floating = 1,
        MainNewTabPage = 3,
        Embedded = 8
    }
}
