// Stand-in for the host platform: a service term's answer: whether the install may go on, with a
// code and a message for the user.
using System;

namespace Kingdee.BOS.MC.App.ServiceValidate
{
    public class ServiceTermResult
    {
        public bool IsSuccessfull { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
