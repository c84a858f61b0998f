// Stand-in for the host platform: raises a warning solution edit form's events on its plug-ins in turn.
using System.Collections.Generic;
using Kingdee.BOS.Core.Warn.PlugIn.Args;

namespace Kingdee.BOS.Core.Warn.PlugIn
{
    public class WarnSolutionEditPlugInProxy
    {
        private readonly List<AbstractWarnSolutionEditPlugIn> plugIns;

        public WarnSolutionEditPlugInProxy(List<AbstractWarnSolutionEditPlugIn> plugIns)
        {
            this.plugIns = plugIns ?? new List<AbstractWarnSolutionEditPlugIn>();
        }

        public void FireBeforeSetVeriableList(BeforeSetVeriableListEventArgs e)
        {
            foreach (AbstractWarnSolutionEditPlugIn p in plugIns) p.BeforeSetVeriableList(e);
        }
    }
}
