// Stand-in for the host platform: the options an operation runs with: named variables.
// interaction flags.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Orm
{
    [Serializable]
    public class OperateOption
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public static OperateOption Create()
        {
            return new OperateOption();
        }

        public void SetVariableValue(string name, object value)
        {
            variables[name] = value;
        }

        public bool TryGetVariableValue<T>(string name, out T value)
        {
            object v;
            if (variables.TryGetValue(name, out v) && v is T)
            {
                value = (T)v;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>The variable's value; the type's default when it is not set.</summary>
        public T GetVariableValue<T>(string name)
        {
            T value;
            TryGetVariableValue(name, out value);
            return value;
        }

        /// <summary>The variable's value; the default given when it is not set.</summary>
        public T GetVariableValue<T>(string name, T defaultValue)
        {
            T value;
            return TryGetVariableValue(name, out value) ? value : defaultValue;
        }

        /// <summary>Whether the operation skips interaction (confirmation) prompts.</summary>
        public void SetIgnoreInteractionFlag(bool ignore)
        {
            SetVariableValue("IgnoreInteractionFlag", ignore);
        }

        /// <summary>Marks the interaction (by its name) as raised, so that the operation run again on
        /// the user's answer passes it.</summary>
        public void AddInteractionFlag(string interactionName)
        {
            SetVariableValue("Interaction:" + interactionName, true);
        }

        public bool HasInteractionFlag(string interactionName)
        {
            return variables.ContainsKey("Interaction:" + interactionName);
        }

        /// <summary>The interactions marked as raised, by name.</summary>
        public HashSet<string> GetInteractionFlag()
        {
            var flags = new HashSet<string>();
            foreach (string name in variables.Keys)
            {
                if (name.StartsWith("Interaction:", StringComparison.Ordinal)) flags.Add(name.Substring("Interaction:".Length));
            }
            return flags;
        }

        /// <summary>Marks each of the interactions as raised.</summary>
        public void SetInteractionFlag(IEnumerable<string> interactionNames)
        {
            foreach (string name in interactionNames) AddInteractionFlag(name);
        }
    }
}
