// Stand-in for the platform maker's standard modules: the finance module's base of operation plug-ins
// that make downstream bills when a bill's operation (audit, cancel...) has run. Per business
// organisation key (-1 when the bills are not split by organisation) a subclass names the target forms
// with their conversion rule (TargetBillWithCoventRuleDic) and, per source bill id, the form it goes to
// (SourceIDWithTargetBillFormIdDic); each such bill that IsCanReduceBill lets through is pushed by that
// rule (the conversion stand-in) and the target bill saved. The results join the operation's result;
// OrgIDCanReduceBillDic counts, per organisation key, the bills and their rows made so far.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.FIN.App.Core
{
    public abstract class AbstractOperationProduceBill : AbstractOperationServicePlugIn
    {
        protected Dictionary<long, Dictionary<string, string>> TargetBillWithCoventRuleDic = new Dictionary<long, Dictionary<string, string>>();
        protected Dictionary<long, Dictionary<long, string>> SourceIDWithTargetBillFormIdDic = new Dictionary<long, Dictionary<long, string>>();

        public virtual void OnInitTargetBillWithConvertRuleDic(long lngOrg = -1) { }
        public virtual void OnInitSourceIDWithTargetBillFormIdDic(DynamicObject[] objs, long lngOrg = -1) { }

        /// <summary>Whether this bill may make its downstream bill; every bill may, unless a subclass says otherwise.</summary>
        public virtual bool IsCanReduceBill(Dictionary<long, Tuple<bool, int, int>> OrgIDCanReduceBillDic, DynamicObject obj, long lngOrg = -1)
        {
            return true;
        }

        /// <summary>Whether the push checks the user's permission on the target bill.</summary>
        protected virtual bool IsValidPermission()
        {
            return true;
        }

        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            base.AfterExecuteOperationTransaction(e);
            DynamicObject[] objs = e.DataEntitys ?? new DynamicObject[0];
            const long lngOrg = -1;
            OnInitTargetBillWithConvertRuleDic(lngOrg);
            OnInitSourceIDWithTargetBillFormIdDic(objs, lngOrg);
            Dictionary<string, string> rules;
            Dictionary<long, string> targets;
            if (!TargetBillWithCoventRuleDic.TryGetValue(lngOrg, out rules) || !SourceIDWithTargetBillFormIdDic.TryGetValue(lngOrg, out targets)) return;
            var made = new Dictionary<long, Tuple<bool, int, int>>();
            string sourceFormId = BusinessInfo.GetForm().Id;
            foreach (DynamicObject obj in objs)
            {
                long id = Convert.ToInt64(obj["ID"]);
                string targetFormId, ruleKey;
                if (!targets.TryGetValue(id, out targetFormId) || !rules.TryGetValue(targetFormId, out ruleKey) || !IsCanReduceBill(made, obj, lngOrg)) continue;
                ConvertRuleElement rule = ConvertServiceHelper.GetConvertRules(Context, sourceFormId, targetFormId).FirstOrDefault(r => r.Key == ruleKey);
                if (rule == null)
                {
                    AddResult(id, false, "no conversion rule " + ruleKey + " from " + sourceFormId + " to " + targetFormId);
                    continue;
                }
                OperateOption option = OperateOption.Create();
                option.SetVariableValue("ValidatePermission", IsValidPermission());
                var row = new ListSelectedRow(id.ToString(), "", 0, sourceFormId);
                DynamicObject[] bills = ConvertServiceHelper.Push(Context, new PushArgs(rule, new[] { row }), option).TargetDataEntities.Select(p => p.DataEntity).ToArray();
                if (bills.Length == 0) continue;
                IOperationResult saved = BusinessDataServiceHelper.Save(Context, MetaDataServiceHelper.Load(Context, targetFormId).BusinessInfo, bills, option, "Save");
                foreach (OperateResult r in saved.OperateResult) AddResult(r.PKValue, r.SuccessStatus, targetFormId + " " + r.Message);
                Tuple<bool, int, int> count;
                made.TryGetValue(lngOrg, out count);
                made[lngOrg] = Tuple.Create(true, (count == null ? 0 : count.Item2) + bills.Length, (count == null ? 0 : count.Item3) + saved.OperateResult.Count);
            }
        }

        private void AddResult(object pk, bool ok, string message)
        {
            if (OperationResult == null) OperationResult = new OperationResult();
            OperationResult.OperateResult.Add(new OperateResult { PKValue = pk, SuccessStatus = ok, Message = message, Name = BusinessInfo.GetForm().Id });
            if (!ok) OperationResult.IsSuccess = false;
        }
    }
}
