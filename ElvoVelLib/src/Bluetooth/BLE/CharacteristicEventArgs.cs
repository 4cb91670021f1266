/*
 * Event data that carries the characteristic a Bluetooth event concerns.
 */
using System;

namespace ElvoVel.Bluetooth.BLE
{
    public class CharacteristicEventArgs : EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
    }
}
