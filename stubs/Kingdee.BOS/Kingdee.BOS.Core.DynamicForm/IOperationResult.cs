// Stand-in for the host platform: the result of running an operation.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IOperationResult
    {
        bool IsSuccess { get; set; }
        bool IsShowMessage { get; set; }
        OperateResultCollection OperateResult { get; set; }
        IEnumerable<OperateResult> GetFatalErrorResults();
        IEnumerable<OperateResult> GetWarningResults();
        List<ValidationErrorInfo> ValidationErrors { get; }
        DynamicObject[] SuccessDataEnity { get; set; }
        /// <summary>The rows the operation ran on.</summary>
        List<ExtendedDataEntity> Rows { get; }
        /// <summary>The key of each saved bill with its place among them.</summary>
        Dictionary<object, int> MapSuccessDataEnityIndex { get; }
        void MergeValidateErrors();
        Kingdee.BOS.Core.Interaction.InteractionContext InteractionContext { get; set; }
        /// <summary>Who raised the interaction the result carries.</summary>
        object Sponsor { get; set; }
    }
}
