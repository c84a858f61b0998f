namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// A pair of values a dynamic form returns to its parent (DEPurchaseOrderPush: whether to push,
    /// whether to stop asking, each "1" or "0").
    /// </summary>
    public class ak<T1, T2>
    {
        public ak(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }
}
