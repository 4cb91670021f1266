using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElvoVel.Communications
{
    /// <summary>
    /// Reports the serial port names present on this machine, for choosing a PortName. Off
    /// Windows a port name "COMn" opens the file COMn in the working directory, so those are listed.
    /// </summary>
    public class HostInfo
    {
        public string[] GetPortNames() => Environment.OSVersion.Platform == PlatformID.Win32NT
            ? SerialPort.GetPortNames()
            : Directory.GetFiles(".").Select(Path.GetFileName).Where(f => Regex.IsMatch(f, @"^COM\d+$")).ToArray();
    }
}
