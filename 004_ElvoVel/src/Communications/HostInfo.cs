using System.IO.Ports;

namespace ElvoVel.Communications
{
    /// <summary>
    /// Reports the serial port names present on this machine, for choosing a PortName.
    /// </summary>
    public class HostInfo
    {
        public string[] GetPortNames() => SerialPort.GetPortNames();
    }
}
