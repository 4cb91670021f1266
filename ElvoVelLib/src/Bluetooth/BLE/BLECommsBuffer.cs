using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ElvoVel.Bluetooth.BLE
{
    /// <summary>
    /// Byte queue between the BLE receive side and Read; one static lock serializes all reads and
    /// another all writes across every instance.
    /// </summary>
    internal class BLECommsBuffer
    {
        private static Object _padlock = new Object();
        private static Object _writeLock = new Object();
        private BlockingCollection<byte> _buffer = new BlockingCollection<byte>();
        public int BytesToRead => _buffer.Count;
        /// <summary>
        /// Clearing empties the collection in place, so a Read already waiting on it gets the bytes
        /// that arrive afterwards.
        /// </summary>
        public void Clear() { while (_buffer.TryTake(out _)) { } }

        internal int Read(byte[] buffer, int length)
        {
            var data = new List<byte>();
            lock (_padlock)
            {
                // Take blocks until a byte arrives, so Read waits for the full length while
                // holding the read lock; Write goes on adding bytes meanwhile.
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
            lock (_writeLock)
            {
                foreach (var val in value)
                {
                    _buffer.Add(val);
                }
            }
        }
    }
}
