/*
 * Result holder that pairs a success flag with the item it concerns.
 */
namespace Valbedor.BLE
{
    public class ConfigurationStoreResponse
    {
        public bool Successful { get; set; }
        public string Item { get; set; }
    }
}
