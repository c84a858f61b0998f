// Stand-in for the host platform: the filter form's model as the host sets it up: the form whose
// filter it is.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    public interface ICommonFilterModelService
    {
        string FormId { get; set; }
    }
}
