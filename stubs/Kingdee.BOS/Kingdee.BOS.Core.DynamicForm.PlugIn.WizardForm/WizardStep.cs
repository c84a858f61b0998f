// Stand-in for the host platform: a step of a wizard form, named by its panel's key.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm
{
    public class WizardStep
    {
        public WizardStep(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

}
