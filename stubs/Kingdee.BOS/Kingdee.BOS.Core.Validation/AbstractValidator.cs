// Stand-in for the host platform: the base of an operation's validators; the host hands it the
// entities and collects its errors.
using System;
using Kingdee.BOS.Core;

namespace Kingdee.BOS.Core.Validation
{
    public abstract class AbstractValidator
    {
        public Context Context { get; set; }
        /// <summary>The entity whose rows are checked (FBillHead: the bills).</summary>
        public virtual string EntityKey { get; set; }
        /// <summary>Whether it checks even when the operation is told to skip validation.</summary>
        public bool AlwaysValidate { get; set; }

        /// <summary>The operations (",tbSave,tbSubmit,") the validator runs at.</summary>
        public string TimingPointString { get; set; }

        /// <summary>The rows the host hands to Validate.</summary>
        public ExtendedDataEntity[] DataEntities { get; set; }

        public virtual void InitializeConfiguration(ValidateContext validateContext, Context ctx)
        {
        }

        public abstract void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx);
    }
}
