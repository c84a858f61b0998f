/*
 * Declares a class with no members, so its instances carry no data.
 */
namespace IxbeNo.DE.Exchange.Model
{
    public class ExchangeExceptionLogModel
    {
    }
}
