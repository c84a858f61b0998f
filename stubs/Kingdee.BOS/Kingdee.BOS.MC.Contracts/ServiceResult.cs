// Stand-in for the host platform: a management centre service's answer: whether it succeeded and
// what it gives back.
using System;

namespace Kingdee.BOS.MC.Contracts
{
    public class ServiceResult<T>
    {
        public bool Successful { get; set; }
        public T Result { get; set; }
    }
}
