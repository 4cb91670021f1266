/*
 * Wraps either a serial port number or a Bluetooth LE device record as one selectable device, and
 * gives each a display string. The constructor chosen sets Type, and ToString switches on it, so
 * only the fields filled by that constructor are read.
 */
using System;

namespace ElvoVel
{
    class ComBleDevice
    {
        public readonly DeviceType Type;
        public readonly int Port;
        public readonly string Name;
        public readonly string MacAddress;
        public readonly Windows.Devices.Enumeration.DeviceInformation DeviceInformation;
        public ComBleDevice(int port)
        {
            this.Type = DeviceType.Com;
            this.Port = port;
        }

        public ComBleDevice(object deviceInformation)
        {
            this.Type = DeviceType.Ble;
            // The cast throws InvalidCastException if the argument is not a DeviceInformation.
            this.DeviceInformation = (Windows.Devices.Enumeration.DeviceInformation)deviceInformation;
            this.Name = this.DeviceInformation.Name?.Trim();
            // Only devices named T5, in any case, get a MacAddress; others keep it null.
            if (this.Name?.Trim().Equals("T5", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                // Takes the last 17 characters of Id, drops colons and upper-cases, so
                // "aa:bb:cc:dd:ee:ff" becomes "AABBCCDDEEFF"; an Id shorter than 17 throws.
                this.MacAddress = this.DeviceInformation.Id.Substring(this.DeviceInformation.Id.Length - 17, 17).Replace(":", string.Empty).ToUpper();
            }
        }

        public override string ToString()
        {
            string ret = null;
            switch (this.Type)
            {
                case DeviceType.Com:
                    {
                        ret = string.Format(@"COM{0}", this.Port);
                    }
                    break;
                case DeviceType.Ble:
                    {
                        // Trim removes the trailing space when there is no MacAddress, e.g. "T5
                        // (AABBCCDDEEFF)" versus "Other".
                        ret = ((this.Name ?? string.Empty) + " " + (this.MacAddress != null ? "(" + this.MacAddress + ")" : "")).Trim();
                    }
                    break;
            }
            return ret;
        }

        public enum DeviceType
        {
            Com,
            Ble
        }
    }
}
