// Stand-in for the host platform: the plain result of an operation.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    /// <summary>
    /// Starts as a success with empty lists; MergeValidateErrors moves each validation error into
    /// OperateResult as a failed line, which GetFatalErrorResults then yields.
    /// </summary>
    [Serializable]
    public class OperationResult : IOperationResult
    {
        public OperationResult()
        {
            IsSuccess = true;
            OperateResult = new OperateResultCollection();
            ValidationErrors = new List<ValidationErrorInfo>();
            Rows = new List<ExtendedDataEntity>();
        }

        public bool IsSuccess { get; set; }
        public bool IsShowMessage { get; set; }
        public OperateResultCollection OperateResult { get; set; }
        public List<ValidationErrorInfo> ValidationErrors { get; private set; }
        public DynamicObject[] SuccessDataEnity { get; set; }
        public List<ExtendedDataEntity> Rows { get; private set; }

        /// <summary>
        /// Rebuilt on every read, so later changes show; a repeated PkValue keeps its last index.
        /// </summary>
        public Dictionary<object, int> MapSuccessDataEnityIndex
        {
            get
            {
                var map = new Dictionary<object, int>();
                var done = SuccessDataEnity ?? new DynamicObject[0];
                for (int i = 0; i < done.Length; i++) map[done[i].PkValue] = i;
                return map;
            }
        }

        /// <summary>Adds each validation error to the operation results as a failed result.</summary>
        public void MergeValidateErrors()
        {
            foreach (ValidationErrorInfo e in ValidationErrors)
            {
                OperateResult.Add(new OperateResult { Name = e.Title, PKValue = e.BillPKID, SuccessStatus = false, Message = e.Message });
            }
            ValidationErrors.Clear();
        }

        /// <summary>The lines that failed.</summary>
        public IEnumerable<OperateResult> GetFatalErrorResults()
        {
            foreach (OperateResult r in OperateResult) if (!r.SuccessStatus) yield return r;
        }

        /// <summary>The lines that passed with a warning.</summary>
        public IEnumerable<OperateResult> GetWarningResults()
        {
            foreach (OperateResult r in OperateResult) if (r.SuccessStatus && r.MessageType == MessageType.Warning) yield return r;
        }
        public Kingdee.BOS.Core.Interaction.InteractionContext InteractionContext { get; set; }
        public object Sponsor { get; set; }
    }
}
