/*
 * Enumerations for the states of BLE scanning and of a device connection.
 */
namespace Valbedor.BLE {
    public enum BleScanningState {
        NotScanning,
        Scanning,
    }

    public enum BleConnectState
    {
        Disconnected,
        Connected,
        NotConnected,
        Connecting,
        Disconnecting,
    }

}
