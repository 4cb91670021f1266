/*
 * Declares the contract a Bluetooth Low Energy device offers the library: connection state,
 * discovered services, a serial-port-style receive buffer with timeouts and packet sizes, and an
 * asynchronous write. Connection results and write completion arrive through events rather than
 * return values.
 */
using System;
using System.Collections.Generic;

namespace ElvoVel.Bluetooth.BLE
{
    public class DeviceConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Typed as object so each platform can carry its own native handle; the Windows device
        /// raises its connected event with all three fields left unset.
        /// </summary>
        public object GattServer;
        public IDevice Device;
        public string ErrorMessage;
    }

    public delegate void BTDeviceConnectedHandler(object sender, DeviceConnectionEventArgs e);
    /// <summary>
    /// The success flag travels beside the arguments; the Windows device sets it from whether the
    /// GATT write reported Success.
    /// </summary>
    public delegate void BTValueWrittenHandler(object sender, CharacteristicEventArgs e, bool success);

    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected
    }

    /// <summary>
    /// Each value is one bit, so properties combine with bitwise OR, e.g. Read | Notify gives 0x12.
    /// </summary>
    [Flags]
    public enum CharacteristicPropertyType
    {
        Broadcast = 0x01,
        Read = 0x02,
        AppleWriteWithoutResponse = 0x04, // only supported on CoreBluetooth
        WriteWithoutResponse = 0x08,
        Notify = 0x10,
        Indicate = 0x20,
        AuthenticatedSignedWrites = 0x40,
        ExtendedProperties = 0x80,
        NotifyEncryptionRequired = 0x100,// only supported on CoreBluetooth
        IndicateEncryptionRequired = 0x200, // only supported on CoreBluetooth
    }

    public interface IService
    {
        event EventHandler CharacteristicsDiscovered;

        Guid ID { get; }
        string Name { get; }
        bool IsPrimary { get; }

        IList<ICharacteristic> Characteristics { get; }

        ICharacteristic FindCharacteristic(KnownCharacteristic characteristic);

        void DiscoverCharacteristics();
    }

    public interface ICharacteristic
    {
    }

    public interface IDescriptor
    {
        Guid ID { get; }
        string Name { get; }
        object NativeDescriptor { get; }
    }

    public interface IDevice : IDisposable
    {
        event EventHandler ServicesDiscovered;
        event BTDeviceConnectedHandler OnBTDeviceConnected;
        event BTValueWrittenHandler OnBTValueWritten;

        Guid ID { get; }
        string Name { get; }
        int Rssi { get; }
        object NativeDevice { get; } //As DeviceInformation
        /// <summary>
        /// The Windows device only ever reports Connected or Disconnected, never Connecting.
        /// </summary>
        DeviceState State { get; }
        IList<IService> Services { get; }

        void DiscoverServices();

        /// <summary>
        /// The Windows device returns the byte count held in its receive buffer and ignores
        /// assignments.
        /// </summary>
        int BytesToRead { get; set; }
        int ReadBufferSize { get; set; }
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        int MaxReceivePacketSize { get; set; }
        int MaxTransmitPacketSize { get; set; }

        System.Threading.Tasks.Task OpenConnection();

        void CloseConnection();
        void DiscardInBuffer();
        void DiscardOutBuffer();

        int Read(byte[] buffer, int length);

        System.Threading.Tasks.Task Write(byte[] pTxBuffer, int offset, int length);
    }

    public struct KnownCharacteristic
    {
        public string Name;
        public Guid ID;
    }
}
