// Stand-in for the host platform: the answer of a cloud platform call: message, result, success.
using System;

namespace Kingdee.BOS.BusinessEntity.CloudPlatform
{
    [Serializable]
    public class ResultInfo<T>
    {
        public ResultInfo(string message, T result, bool successful)
        {
            Message = message;
            Result = result;
            Successful = successful;
        }

        public string Message { get; set; }
        public T Result { get; set; }
        public bool Successful { get; set; }
    }

    /// <summary>What the cloud API answered: its code and text.</summary>
    [Serializable]
    public class CloudApiInfo
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
