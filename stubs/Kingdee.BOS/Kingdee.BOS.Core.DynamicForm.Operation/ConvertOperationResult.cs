// Stand-in for the host platform: the result of a push: the target bills made.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.DynamicForm.Operation
{
    [Serializable]
    public class ConvertOperationResult : OperationResult
    {
        public ConvertOperationResult()
        {
            TargetDataEntities = new List<ExtendedDataEntity>();
        }

        public IEnumerable<ExtendedDataEntity> TargetDataEntities { get; set; }
    }
}
