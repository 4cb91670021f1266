// Stand-in for Windows.Storage.Streams (IBuffer, DataWriter), Windows.Foundation.TypedEventHandler
// and System.Runtime.InteropServices.WindowsRuntime's IBuffer.ToArray: only the called members.
using System.Collections.Generic;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal class ByteBuffer : IBuffer
    {
        internal readonly byte[] Bytes;
        internal ByteBuffer(byte[] bytes) { Bytes = bytes; }
        public uint Length => (uint)Bytes.Length;
    }

    public class DataWriter
    {
        readonly List<byte> _bytes = new List<byte>();

        public void WriteBytes(byte[] value) => _bytes.AddRange(value);

        public IBuffer DetachBuffer()
        {
            var buffer = new ByteBuffer(_bytes.ToArray());
            _bytes.Clear();
            return buffer;
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        /// <summary>
        /// Only a ByteBuffer made by this stub converts; any other IBuffer fails the cast, unlike
        /// the library method.
        /// </summary>
        public static byte[] ToArray(this IBuffer source) => (byte[])((ByteBuffer)source).Bytes.Clone();
    }
}
