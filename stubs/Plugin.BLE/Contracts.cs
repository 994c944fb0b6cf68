// Stand-in for the Plugin.BLE package (not served): the types and members that the app calls,
// written from those calls. CrossBluetoothLE.Current is the phone's Bluetooth radio, with one
// simulated product in range (SimulatedProduct.cs).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>
        /// The package gives the platform's own radio here, but this stub always gives one
        /// simulated radio.
        /// </summary>
        public static IBluetoothLE Current { get; } = new SimulatedBluetoothLE();
    }
}

namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// The package's enum also has Unauthorized, TurningOn and TurningOff, while this stub has just
    /// these four states.
    /// </summary>
    public enum BluetoothState { Unknown, Unavailable, Off, On }

    public enum ScanMode { LowLatency }

    /// <summary>
    /// One record of an advertisement: here, the service UUIDs a device advertises.
    /// </summary>
    public class AdvertisementRecord
    {
        /// <summary>
        /// A package record carries a record type and raw data bytes, while this stub's record
        /// carries only one service UUID.
        /// </summary>
        public AdvertisementRecord(Guid serviceUuid) { ServiceUuid = serviceUuid; }
        public Guid ServiceUuid { get; }
        public override string ToString() => "Adv rec [Type ServiceUuids; Data " + ServiceUuid + "]";
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(Guid deviceId, string deviceName, string message)
            : base(message + " (" + deviceName + " " + deviceId + ")") { }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic) { Characteristic = characteristic; }
        public ICharacteristic Characteristic { get; }
    }

    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothStateChangedArgs(BluetoothState oldState, BluetoothState newState) { OldState = oldState; NewState = newState; }
        public BluetoothState OldState { get; }
        public BluetoothState NewState { get; }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        BluetoothState State { get; }
        IAdapter Adapter { get; }
        event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        int ScanTimeout { get; set; }
        ScanMode ScanMode { get; set; }
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        Task StartScanningForDevicesAsync(Guid[] serviceUuids);
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        object NativeDevice { get; }
        IList<AdvertisementRecord> AdvertisementRecords { get; }
        Task<IList<IService>> GetServicesAsync();
        Task<IService> GetServiceAsync(Guid id);
        Task<int> RequestMtuAsync(int requestValue);
    }

    public interface IService
    {
        Guid Id { get; }
        Task<IList<ICharacteristic>> GetCharacteristicsAsync();
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        Guid Id { get; }
        byte[] Value { get; }
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        Task StartUpdatesAsync();
        Task<bool> WriteAsync(byte[] data);
    }
}
