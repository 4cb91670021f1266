// Stand-in for Windows.Devices.Bluetooth and .GenericAttributeProfile: only the called members.
// A BluetoothLEDevice is a link to the device stand-in: FromIdAsync starts the command named by
// ZENTAZO_BLE_DEVICE; the TX characteristic writes to its standard input and its standard output
// comes back as RX notifications of at most 20 bytes, as a BLE notification carries.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus { Disconnected, Connected }

    public class BluetoothLEDevice : IDisposable
    {
        internal const string DeviceCommandVariable = "ZENTAZO_BLE_DEVICE";
        const int NotificationSize = 20;
        static readonly Guid ServiceUuid = new Guid("e81d1701-24f9-42ae-a4f5-f4530e1a918e");
        static readonly Guid TxUuid = new Guid("e81d1702-24f9-42ae-a4f5-f4530e1a918e");
        static readonly Guid RxUuid = new Guid("e81d1703-24f9-42ae-a4f5-f4530e1a918e");

        readonly Process _unit;
        readonly GattDeviceService _service;

        BluetoothLEDevice(Process unit)
        {
            _unit = unit;
            var tx = new GattCharacteristic(TxUuid, bytes => { _unit.StandardInput.BaseStream.Write(bytes, 0, bytes.Length); _unit.StandardInput.BaseStream.Flush(); });
            var rx = new GattCharacteristic(RxUuid, null);
            _service = new GattDeviceService(ServiceUuid, new[] { tx, rx });
            new Thread(() =>
            {
                var buffer = new byte[NotificationSize];
                int count;
                try
                {
                    while ((count = _unit.StandardOutput.BaseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var chunk = new byte[count];
                        Array.Copy(buffer, chunk, count);
                        rx.Notify(chunk);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public static string GetDeviceSelectorFromPairingState(bool pairingState) => "System.Devices.Aep.IsPaired:=" + pairingState;

        /// <summary>
        /// The id is ignored here: each call starts a new process from ZENTAZO_BLE_DEVICE and
        /// returns a device for it, whereas Windows looks the id up and gives null when no device
        /// has it.
        /// </summary>
        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            var command = Environment.GetEnvironmentVariable(DeviceCommandVariable);
            var unit = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"exec " + command + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            return Task.FromResult(new BluetoothLEDevice(unit));
        }

        public BluetoothConnectionStatus ConnectionStatus => _unit.HasExited ? BluetoothConnectionStatus.Disconnected : BluetoothConnectionStatus.Connected;

        public Task<GattDeviceServicesResult> GetGattServicesAsync() => Task.FromResult(new GattDeviceServicesResult(new[] { _service }));

        public void Dispose()
        {
            if (!_unit.HasExited)
            {
                _unit.Kill();
                _unit.WaitForExit();
            }
        }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable, ProtocolError, AccessDenied }

    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify, Indicate }

    public enum GattWriteOption { WriteWithResponse, WriteWithoutResponse }

    public class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(IReadOnlyList<GattDeviceService> services) { Services = services; }
        /// <summary>
        /// Status is fixed at Success in this stub, as it is in GattCharacteristicsResult, while
        /// the Windows results can report Unreachable or another failure.
        /// </summary>
        public GattCommunicationStatus Status => GattCommunicationStatus.Success;
        public IReadOnlyList<GattDeviceService> Services { get; }
    }

    public class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(IReadOnlyList<GattCharacteristic> characteristics) { Characteristics = characteristics; }
        public GattCommunicationStatus Status => GattCommunicationStatus.Success;
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    public class GattWriteResult
    {
        internal GattWriteResult(GattCommunicationStatus status) { Status = status; }
        public GattCommunicationStatus Status { get; }
    }

    public class GattValueChangedEventArgs
    {
        internal GattValueChangedEventArgs(IBuffer value) { CharacteristicValue = value; }
        public IBuffer CharacteristicValue { get; }
    }

    public class GattDeviceService : IDisposable
    {
        readonly IReadOnlyList<GattCharacteristic> _characteristics;

        internal GattDeviceService(Guid uuid, IReadOnlyList<GattCharacteristic> characteristics)
        {
            Uuid = uuid;
            _characteristics = characteristics;
        }

        public Guid Uuid { get; }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync() => Task.FromResult(new GattCharacteristicsResult(_characteristics));

        /// <summary>
        /// Empty here, whereas Windows releases the service's connection on Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public class GattCharacteristic
    {
        readonly Action<byte[]> _write;
        GattClientCharacteristicConfigurationDescriptorValue _configuration;

        internal GattCharacteristic(Guid uuid, Action<byte[]> write)
        {
            Uuid = uuid;
            _write = write;
        }

        public Guid Uuid { get; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// This stub only records the value and reports Success; Windows writes the descriptor to
        /// the device, and that write can fail.
        /// </summary>
        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value)
        {
            _configuration = value;
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        public Task<GattWriteResult> WriteValueWithResultAsync(IBuffer value, GattWriteOption writeOption)
        {
            try
            {
                _write(System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.ToArray(value));
                return Task.FromResult(new GattWriteResult(GattCommunicationStatus.Success));
            }
            catch (Exception)
            {
                return Task.FromResult(new GattWriteResult(GattCommunicationStatus.Unreachable));
            }
        }

        internal void Notify(byte[] value)
        {
            // Values reach ValueChanged only after Notify was configured; in Windows an Indicate
            // subscription raises ValueChanged too.
            if (_configuration == GattClientCharacteristicConfigurationDescriptorValue.Notify)
            {
                ValueChanged?.Invoke(this, new GattValueChangedEventArgs(new ByteBuffer(value)));
            }
        }
    }
}
