// Stand-in for the host platform: the base of the platform's transaction scopes.
using System;

namespace Kingdee.BOS
{
    public abstract class CommonTransactionScope : IDisposable
    {
        public abstract void Complete();

        public abstract void Dispose();
    }
}
