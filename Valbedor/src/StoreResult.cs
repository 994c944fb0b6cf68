namespace Valbedor
{
    /// <summary>
    /// The outcome of a store, sent with the "StoreResponse" message.
    /// </summary>
    public class StoreResult
    {
        public bool IsSet { get; set; }
        public string StoreItem { get; set; }
    }
}
