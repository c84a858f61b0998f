namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// The merchant platform's reply envelope: KdCode "200" is success, message the platform's text,
    /// data the reply itself.
    /// </summary>
    public class KdPortalResponse<T>
    {
        public string KdCode { get; set; }

        public string message { get; set; }

        public T data { get; set; }
    }

    /// <summary>
    /// The merchant platform's login reply.
    /// </summary>
    public class KdPortalToken
    {
        public string token { get; set; }
    }
}
