// Stand-in for the host platform: what a validator reports its failures to.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Validation
{
    public class ValidateContext
    {
        public ValidateContext()
        {
            Errors = new List<ValidationErrorInfo>();
        }

        public BusinessInfo BusinessInfo { get; set; }
        public List<ValidationErrorInfo> Errors { get; private set; }

        public void AddError(object dataEntity, ValidationErrorInfo error)
        {
            Errors.Add(error);
        }
    }
}
