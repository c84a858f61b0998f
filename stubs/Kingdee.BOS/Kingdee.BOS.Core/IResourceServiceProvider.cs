// Stand-in for the host platform: the services a form view is initialised with.
using System;

namespace Kingdee.BOS.Core
{
    public interface IResourceServiceProvider : IServiceProvider
    {
    }
}
