/*
 * Reads a stream from its current position to the end into an exactly sized byte array, returning
 * null for a null stream.
 */
using System.IO;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] SafeReadToEnd(this Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            var originalPosition = stream.Position;
            var offset = 0;
            var bufferSize = 4096;

            var buffer = new byte[bufferSize];

            int read;
            while ((read = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
            {
                offset += read;
                // A full buffer is probed with ReadByte. If a byte comes back, the buffer doubles
                // and keeps that byte; if not, the next Read asks for zero bytes and the loop
                // ends. For example, with 5000 bytes, 4096 fill the buffer, the probe grows it to
                // 8192 with offset 4097, 903 more are read, and the result is trimmed to 5000.
                if (offset == buffer.Length)
                {
                    var nextByte = stream.ReadByte();
                    if (nextByte != -1)
                    {
                        var tmp = new byte[buffer.Length * 2];
                        System.Buffer.BlockCopy(buffer, 0, tmp, 0, buffer.Length);
                        System.Buffer.SetByte(tmp, offset, (byte)nextByte);
                        buffer = tmp;
                        offset++;
                    }
                }
            }

            var ret = buffer;
            if (buffer.Length != offset)
            {
                ret = new byte[offset];
                System.Buffer.BlockCopy(buffer, 0, ret, 0, offset);
            }
            return ret;
        }
    }
}
