/*
 * Reads a stream from its current position to the end into a byte array and leaves the stream
 * open.
 */
using System.IO;

namespace Evvoto.Mobile.Core
{
    public static class StreamExtensions
    {
        public static byte[] ToByteArray(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
