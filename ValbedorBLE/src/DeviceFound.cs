/*
 * Plain holder pairing a Plugin.BLE device with a name string.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace Valbedor.BLE
{
    public class DeviceFound
    {
        public IDevice Device { get; set; }
        public string FriendlyName { get; set; }
    }
}
