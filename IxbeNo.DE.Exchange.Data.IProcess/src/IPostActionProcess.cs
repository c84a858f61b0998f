using IxbeNo.DE.Exchange.Model;

namespace IxbeNo.DE.Exchange.Data.IProcess
{
    /// <summary>
    /// Runs a posted action (PostAction) on the database; returns a ReturnCode value.
    /// </summary>
    public interface IPostActionProcess
    {
        int DataDeal(PostRequest postRequest);
    }
}
