using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ElvoVel.Bluetooth.BLE
{
    /// <summary>
    /// Byte queue between the BLE receive side and Read; one static lock serializes all reads and
    /// writes across every instance.
    /// </summary>
    internal class BLECommsBuffer
    {
        private static Object _padlock = new Object();
        private BlockingCollection<byte> _buffer = new BlockingCollection<byte>();
        public int BytesToRead => _buffer.Count;
        /// <summary>
        /// Clearing swaps in a new collection instead of emptying the old one, so bytes held by the
        /// old one are dropped.
        /// </summary>
        public void Clear() => _buffer = new BlockingCollection<byte>();

        internal int Read(byte[] buffer, int length)
        {
            var data = new List<byte>();
            lock (_padlock)
            {
                // Take blocks until a byte arrives, so Read waits for the full length while
                // holding the lock, which also stalls Write.
                for (int i = 0; i < length; i++)
                {
                    data.Add(_buffer.Take());
                }
            }

            // Bytes land from index zero of buffer, which must hold at least length bytes.
            for (int i = 0; i < data.Count(); i++)
            {
                buffer[i] = data.ElementAt(i);
            }

            return data.Count;
        }

        internal void Write(byte[] value)
        {
            lock (_padlock)
            {
                foreach (var val in value)
                {
                    _buffer.Add(val);
                }
            }
        }
    }
}
