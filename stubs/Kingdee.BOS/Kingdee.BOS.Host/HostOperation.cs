// Stand-in for the host platform: how the host runs an operation of a form on its bills, as BosHost's
// `operation` and the web API's custom operations (WebApiServiceCall.Execute) do: the operation's
// service plug-ins, their validators, then the transaction events.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Host
{
    public static class HostOperation
    {
        /// <summary>Runs an operation on data entities: the service plug-ins set the service's options, name their fields and add
        /// validators; the validators (theirs and the given ones) check every entity; the transaction events
        /// follow on the entities with no error. The result holds the validators' errors.</summary>
        public static IOperationResult Run(Context ctx, string formId, string operation, IEnumerable<string> servicePlugInTypes, DynamicObject[] dataEntities, IEnumerable<string> validatorTypes = null)
        {
            FormMetadata meta = FormMetadataStore.Find(formId) ?? new FormMetadata();
            var result = new OperationResult();
            var option = OperateOption.Create();
            var op = new FormOperation { Operation = operation, OperationId = FormOperation.IdOf(operation) };
            var plugIns = servicePlugInTypes.Select(t => (AbstractOperationServicePlugIn)Create(t)).ToList();
            foreach (var p in plugIns)
            {
                p.Context = ctx;
                p.BusinessInfo = meta.BusinessInfo;
                p.FormOperation = op;
                p.Option = option;
                p.OperationResult = result;
            }
            foreach (var p in plugIns) p.OnPrepareOperationServiceOption(new OnPrepareOperationServiceEventArgs());
            var prepare = new PreparePropertysEventArgs { FieldKeys = new List<string>() };
            foreach (var p in plugIns) p.OnPreparePropertys(prepare);
            var add = new AddValidatorsEventArgs { Validators = new List<AbstractValidator>(), DataEntities = dataEntities };
            foreach (var p in plugIns) p.OnAddValidators(add);
            if (validatorTypes != null) add.Validators.AddRange(validatorTypes.Select(t => (AbstractValidator)Create(t)));

            var extended = dataEntities.Select((d, i) => new ExtendedDataEntity(d, i, 0)).ToArray();
            result.Rows.AddRange(extended);
            foreach (AbstractValidator v in add.Validators)
            {
                var vc = new ValidateContext { BusinessInfo = meta.BusinessInfo };
                v.Context = ctx;
                v.DataEntities = extended;
                v.InitializeConfiguration(vc, ctx);
                v.Validate(extended, vc, ctx);
                result.ValidationErrors.AddRange(vc.Errors);
            }
            // A bill that fails a validator (its DataEntityIndex) is left out; the operation runs on the rest.
            var refused = result.ValidationErrors.Where(x => x.Level != ErrorLevel.Warning).Select(x => x.DataEntityIndex).ToList();
            result.IsSuccess = refused.Count == 0;
            extended = extended.Where(x => !refused.Contains(x.DataEntityIndex)).ToArray();
            dataEntities = extended.Select(x => x.DataEntity).ToArray();
            if (dataEntities.Length == 0) return result;
            var beforeTx = new BeforeExecuteOperationTransaction(dataEntities) { SelectedRows = extended };
            foreach (var p in plugIns) p.BeforeExecuteOperationTransaction(beforeTx);
            if (beforeTx.Cancel)
            {
                result.IsSuccess = false;
                return result;
            }
            var begin = new BeginOperationTransactionArgs(dataEntities);
            foreach (var p in plugIns) p.BeginOperationTransaction(begin);
            if (begin.CancelOperation)
            {
                result.IsSuccess = false;
                return result;
            }
            foreach (var p in plugIns) p.EndOperationTransaction(new EndOperationTransactionArgs(dataEntities));
            foreach (var p in plugIns) p.AfterExecuteOperationTransaction(new AfterExecuteOperationTransaction(dataEntities) { SelectedRows = extended });
            result.SuccessDataEnity = dataEntities;
            return result;
        }

        /// <summary>A new instance of the class named "Namespace.Class, Assembly".</summary>
        private static object Create(string typeAndAssembly)
        {
            Type t = ServicesContainer.ResolveType(typeAndAssembly);
            if (t == null) throw new KDException("Host", "class not found: " + typeAndAssembly);
            return Activator.CreateInstance(t);
        }
    }
}
