/*
 * Customizes a bill form by removing, as the form initializes, each dependency rule keyed on a
 * fixed sequence of six fields. It also holds two helpers that find a type and method at runtime
 * through reflection and call it. One helper reads its assembly, type and method names from
 * resource strings, and the other uses fixed names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class DEMOBillEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Runs as the view is set up, so the matching rules are gone before a field change can
        /// trigger them.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            Collection<BOSRule> rules = this.View.RuleContainer.Rules;

            // A rule matches only if it has exactly six dependency fields in this order, compared
            // against the uppercased names. The same fields in another order do not match. ToArray
            // collects the matches first, because removing items from the collection while
            // enumerating it would throw.
            BOSRule[] willRemoveRules = rules
                .Where(item => item.DependencyFields.Count == 6
                         && item.DependencyFields[0].Field.FieldName.ToString() == "FWorkShopID".ToUpper()
                         && item.DependencyFields[1].Field.FieldName.ToString() == "FPrdOrgId".ToUpper()
                         && item.DependencyFields[2].Field.FieldName.ToString() == "FMaterialId".ToUpper()
                         && item.DependencyFields[3].Field.FieldName.ToString() == "FPlanStartDate".ToUpper()
                         && item.DependencyFields[4].Field.FieldName.ToString() == "FPlanFinishDate".ToUpper()
                         && item.DependencyFields[5].Field.FieldName.ToString() == "FBaseUnitQty".ToUpper())
                .ToArray();

            foreach (BOSRule willRemoveRul in willRemoveRules)
            {
                this.View.RuleContainer.Rules.Remove(willRemoveRul);
            }


        }

        private void CalcDateWithCalendar(IDynamicFormView view, object raiseEventSource,
            IEnumerable<TreeEntryEntity> rows)
        {
            // This single string is the only argument passed to the invoked method.
            object[] prem = new object[1];
            prem[0] = "a";
            // The assembly, type and method names are looked up through ResManager by these keys.
            Assembly DLL = Assembly.Load(ResManager.LoadKDString("程序集", "016061000000952", (SubSystemType)13));
            foreach (var Ty in DLL.GetTypes()) {
                var t = Ty.Name;
            }
            Type ty1 = DLL.GetType(ResManager.LoadKDString("程序集.类名", "016061000000953", (SubSystemType)13));
            var intance = Activator.CreateInstance(ty1);
            MethodInfo method = ty1.GetMethod((ResManager.LoadKDString("方法名", "016061000000954", (SubSystemType)13)));
            // The target is null, so this is a static call; the instance created above is not
            // used.
            method.Invoke(null, prem);

        }

        private void Ref()
        {
            // Looks up the write-back type by its full name in this plug-in's assembly.
            Assembly assembly = System.Reflection.Assembly.Load("IxbeNo.DE.CentralDistribution.Business.PlugIn");
            Type stuType = assembly.GetType("IxbeNo.DE.CentralDistribution.Business.PlugIn.AskGoodsSumWriteBack");
            object obj = Activator.CreateInstance(stuType);
            MethodInfo method = stuType.GetMethod("WriteBack");
            // Calls WriteBack with no target and no arguments.
            method.Invoke(null, null);
        }

    }
}
