// Stand-in for the host platform: the database session a block's work tables live in. Work tables
// here are ordinary tables that their reports drop, so the scope only marks the block.
using System;

namespace Kingdee.BOS.App.Data
{
    public class SessionScope : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
