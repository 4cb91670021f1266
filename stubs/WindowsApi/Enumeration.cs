// Stand-in for Windows.Devices.Enumeration: only the called members. The watcher finds one
// Bluetooth LE unit when the environment variable ZENTAZO_BLE_DEVICE holds the command that starts
// the device stand-in (stubs/device); BluetoothLEDevice.FromIdAsync runs that command per link.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind { Unknown, DeviceInterface, DeviceContainer, Device, DeviceInterfaceClass, AssociationEndpoint, AssociationEndpointContainer, AssociationEndpointService }

    public enum DeviceWatcherStatus { Created, Started, EnumerationCompleted, Stopping, Stopped, Aborted }

    public class DeviceInformationPairing
    {
        public bool IsPaired { get; internal set; }
        public bool CanPair { get; internal set; }
    }

    public class DeviceInformation
    {
        internal DeviceInformation(string id, string name)
        {
            Id = id;
            Name = name;
            Properties = new Dictionary<string, object> { { "System.Devices.Aep.IsPresent", true }, { "System.Devices.Aep.IsPaired", false } };
            Pairing = new DeviceInformationPairing { IsPaired = false, CanPair = true };
        }

        public string Id { get; }
        public string Name { get; }
        public IReadOnlyDictionary<string, object> Properties { get; }
        public DeviceInformationPairing Pairing { get; }

        /// <summary>
        /// All three arguments are ignored in this stub, which lists its one unit whatever the
        /// filter; Windows applies the AQS filter, the extra properties and the kind.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind) => new DeviceWatcher();
    }

    public class DeviceInformationUpdate
    {
        public string Id { get; internal set; }
    }

    public class DeviceWatcher
    {
        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        public DeviceWatcherStatus Status { get; private set; } = DeviceWatcherStatus.Created;

        public void Start()
        {
            Status = DeviceWatcherStatus.Started;
            Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(Bluetooth.BluetoothLEDevice.DeviceCommandVariable)))
                {
                    Added?.Invoke(this, new DeviceInformation("BluetoothLE#BluetoothLE00:1a:7d:da:71:13-d8:80:39:f2:4a:11", "ZENTAZO"));
                }
                Status = DeviceWatcherStatus.EnumerationCompleted;
                EnumerationCompleted?.Invoke(this, null);
            });
        }

        /// <summary>
        /// This stub goes straight to Stopped and raises Stopped on the calling thread; Windows
        /// passes through Stopping and raises Stopped later.
        /// </summary>
        public void Stop()
        {
            Status = DeviceWatcherStatus.Stopped;
            Stopped?.Invoke(this, null);
        }
    }
}
