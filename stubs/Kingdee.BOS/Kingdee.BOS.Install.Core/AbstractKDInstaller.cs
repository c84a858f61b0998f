// Stand-in for the host platform: the base of install plug-ins, run by the host's installer after a
// package is installed.
using System;

namespace Kingdee.BOS.Install.Core
{
    public abstract class AbstractKDInstaller
    {
        public Context Context { get; set; }

        public virtual void OnPostInstall(object s, AbstractKDInstaller e)
        {
        }
    }
}
