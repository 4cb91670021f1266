using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;
using ElvoVel.Helpers;

namespace ElvoVel.Bluetooth.BLE
{
    /// <summary>
    /// The service enum is used as a lookup key into the dictionary
    /// It allows the code to remain decoupled from the service uuids
    /// </summary>
    public enum BluetoothServiceType
    {
        Nebula,
        Nebula2,
        Nebula3
    }

    /// <summary>
    /// Holds the UUID strings for one service and its TX and RX characteristics. They are parsed to
    /// Guid only in OpenConnection, so a malformed string throws a FormatException there rather
    /// than here.
    /// </summary>
    public class NebulaServiceData
    {
        public readonly string ServiceUuid;
        public readonly string TxCharacteristicUuid;
        public readonly string RxCharacteristicUuid;

        public NebulaServiceData(string serviceUuid, string txCharacteristicUuid, string rxCharacteristicUuid)
        {
            ServiceUuid = serviceUuid;
            TxCharacteristicUuid = txCharacteristicUuid;
            RxCharacteristicUuid = rxCharacteristicUuid;
        }
    }

    /// <summary>
    /// Received bytes go into _rxBuffer from the notification handler, and BytesToRead, Read and
    /// DiscardInBuffer all work on that buffer.
    /// </summary>
    public class WindowsBLEDevice : IDevice
    {
        private readonly bool _shouldLog;

        protected DeviceInformation _deviceInfo;
        protected BluetoothLEDevice _device;

        protected GattDeviceService _Service;
        protected GattCharacteristic _TXCharacteristic;
        protected GattCharacteristic _RXCharacteristic;

        public event EventHandler ServicesDiscovered = (e, g) => { };
        public event BTDeviceConnectedHandler OnBTDeviceConnected;
        public event BTValueWrittenHandler OnBTValueWritten;

        /// <summary>
        /// Created here so that Read and BytesToRead work before OpenConnection. It is replaced
        /// once the notification subscription succeeds.
        /// </summary>
        private BLECommsBuffer _rxBuffer = new BLECommsBuffer();

        protected readonly Guid _id = Guid.NewGuid();

        /// <summary>
        /// Data structure used to look up TX/RX characteristics to a service
        /// </summary>
        private static readonly Dictionary<BluetoothServiceType, NebulaServiceData> bluetoothServiceData = new Dictionary<BluetoothServiceType, NebulaServiceData>
        {
            {
                BluetoothServiceType.Nebula,
                new NebulaServiceData(
                    "49535343-fe7d-4ae5-8fa9-9fafd205e455",
                    "49535343-8841-43f4-a8d4-ecbe34729bb3",
                    "49535343-1e4d-4bd9-ba61-23c647249616"
                )
            },
            {
                BluetoothServiceType.Nebula2,
                new NebulaServiceData(
                    "f000bb00-0451-4000-b000-000000000000",
                    "f000bb05-0451-4000-b000-000000000000",
                    "f000bb06-0451-4000-b000-000000000000"
                )
            },
            {
                BluetoothServiceType.Nebula3,
                new NebulaServiceData(
                    "e81d1701-24f9-42ae-a4f5-f4530e1a918e",
                    "e81d1702-24f9-42ae-a4f5-f4530e1a918e",
                    "e81d1703-24f9-42ae-a4f5-f4530e1a918e"
                )
            }
        };

        public WindowsBLEDevice(DeviceInformation deviceInfo, bool shouldLog = true)
        {
            _deviceInfo = deviceInfo;
            _shouldLog = shouldLog;
        }

        public Guid ID => _id;

        public string Name => _deviceInfo.Name;

        public int Rssi => throw new NotImplementedException();

        public object NativeDevice => _deviceInfo;

        /// <summary>
        /// If the device is null, then we couldn't connect to the service
        /// </summary>
        public DeviceState State => _device?.ConnectionStatus == BluetoothConnectionStatus.Connected
            ? DeviceState.Connected
            : DeviceState.Disconnected;

        public IList<IService> Services => throw new NotImplementedException();

        public int BytesToRead
        {
            get { return _rxBuffer.BytesToRead; }
            // The count always comes from the receive buffer, and any assigned value is discarded.
            set { }
        }

        public int ReadBufferSize { get; set; }

        public int ReadTimeout { get; set; }

        public int WriteTimeout { get; set; }

        public int MaxReceivePacketSize { get; set; }

        public int MaxTransmitPacketSize { get; set; }

        public void DiscardOutBuffer()
        {

        }

        public void DiscoverServices()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Connects to the service by searching for the known services uuid
        /// known as bluetoothServices. This allows for the device to be decoupled from
        /// the service.
        /// Once the service has been isolated, the service is searched again for a
        /// known read uuid and write uuid (corresponding with TX and RX respectively).
        /// From the GattCharacteristic, we listen for data on the ValueChanged event
        /// and enable notifications to be received.
        /// </summary>
        /// <returns></returns>
        public async Task OpenConnection()
        {
            if (_shouldLog)
            {
                Console.WriteLine($"Device State (IsPaired): {_deviceInfo.Properties["System.Devices.Aep.IsPaired"]}");
            }

            // _device is assigned before the service lookup, so State shows the link even when no
            // known service matches.
            _device = await BluetoothLEDevice.FromIdAsync(_deviceInfo.Id);
            var gatt = await _device.GetGattServicesAsync();
            if (gatt.Status == GattCommunicationStatus.Success)
            {
                var services = gatt.Services;

                // Outer source is the device's services, so if several known services are present,
                // FirstOrDefault picks whichever the device listed first.
                var matched = from service in services
                              join data in bluetoothServiceData.Values
                              on service.Uuid equals new Guid(data.ServiceUuid)
                              select new { GattService = service, TxCharacteristicUuid = new Guid(data.TxCharacteristicUuid), RxCharacteristicUuid = new Guid(data.RxCharacteristicUuid) };

                var matchedData = matched.FirstOrDefault();
                // With no known service the method just returns: no exception is thrown and
                // OnBTDeviceConnected is not raised.
                if (matchedData != null)
                {
                    _Service = matchedData.GattService;
                    var service = await _Service.GetCharacteristicsAsync();
                    if (service.Status == GattCommunicationStatus.Success)
                    {
                        // TX and RX are matched independently. If a UUID appears more than once,
                        // the last characteristic with it is kept.
                        foreach (var characteristic in service.Characteristics)
                        {
                            if (characteristic.Uuid == matchedData.TxCharacteristicUuid)
                            {
                                _TXCharacteristic = characteristic;
                            }

                            if (characteristic.Uuid == matchedData.RxCharacteristicUuid)
                            {
                                _RXCharacteristic = characteristic;
                            }
                        }

                        // The device sends notifications only after Notify is written to the RX
                        // descriptor. ValueChanged never fires before this step.
                        var status = await _RXCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
                        if (status == GattCommunicationStatus.Success)
                        {
                            // A fresh buffer drops bytes left from a previous connection. It is
                            // set before the handler is attached so the first notification lands
                            // in it.
                            _rxBuffer = new BLECommsBuffer();
                            _RXCharacteristic.ValueChanged += _RXCharacteristic_ValueChanged;

                            //Wait for up to 2000 ms to handle the case where the device is paired but not permissions for the
                            //service, which causes the service to error on the subsequent call
                            Task.Delay(2000).Wait();
                            // Raised only after the subscription succeeded and the delay elapsed.
                            // The sender is this object and the event args are left at their
                            // defaults.
                            OnBTDeviceConnected?.Invoke(this, new DeviceConnectionEventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each notification payload is appended whole, in the order the events arrive.
        /// </summary>
        private void _RXCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            byte[] data = args.CharacteristicValue.ToArray();
            _rxBuffer.Write(data);

            if (_shouldLog)
                Console.WriteLine("Characteristic Data Received: " + data.ToAggregate(true, true, " "));
        }

        public void CloseConnection()
        {
            // The device is disposed before the service it came from.
            _device?.Dispose();
            _Service?.Dispose();
        }

        public void DiscardInBuffer()
        {
            _rxBuffer.Clear();
        }

        public int Read(byte[] buffer, int length)
        {
            return _rxBuffer.Read(buffer, length);
        }

        public async Task Write(byte[] pTxBuffer, int offset, int length)
        {
            DataWriter writer = new DataWriter();
            writer.WriteBytes(pTxBuffer.Skip(offset).Take(length).ToArray());

            // WriteWithResponse completes only after the peripheral acknowledges the write.
            var result = await _TXCharacteristic.WriteValueWithResultAsync(writer.DetachBuffer(), GattWriteOption.WriteWithResponse);
            // Any status other than Success is reported as false. Here the sender is the
            // BluetoothLEDevice, not this object.
            OnBTValueWritten?.Invoke(_device, new CharacteristicEventArgs(), result.Status == GattCommunicationStatus.Success);
        }

        public void Dispose()
        {
            // Handlers are dropped first so nothing is raised to subscribers during teardown.
            ServicesDiscovered = null;
            OnBTDeviceConnected = null;
            OnBTValueWritten = null;

            if (_RXCharacteristic != null)
            {
                // Turns notifications off on the device before the link is disposed; a device
                // already gone refuses it, and the link is disposed all the same.
                try
                {
                    _RXCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None).GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                }
            }

            CloseConnection();

            // All references are cleared, so the object cannot be opened or read again after
            // Dispose.
            _deviceInfo = null;
            _device = null;
            _rxBuffer = null;
            _Service = null;
            _RXCharacteristic = null;
            _TXCharacteristic = null;
        }
    }
}
