namespace IxbeNo.DE.Common.BusinessEntity.WebApi
{
    /// <summary>
    /// The body of a web API save request: the bill (or, for a batch save, the bills) under "Model".
    /// </summary>
    public class WebApiSaveData<T>
    {
        public T Model { get; set; }
    }

    /// <summary>
    /// A base data reference in a web API request, given by its number.
    /// </summary>
    public class WebApiNumber
    {
        public string FNumber { get; set; }
    }
}
