/*
 * Builds an .xnb file by first serializing the type-reader list, the shared resource count and the
 * caller's content into memory, then writing the fixed header with the total size, followed by
 * that buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace XnbBuilder
{
    /// <summary>
    /// Writes an uncompressed DesktopGL .xnb: the header, the list of type readers, the shared
    /// resource count, then the primary object written by the caller.
    /// </summary>
    public static class Xnb
    {
        public static void Write(string path, bool hiDef, IList<string> readers, int sharedResourceCount, Action<BinaryWriter> writeContent)
        {
            // Buffered so the total file length is known before the header is written.
            var body = new MemoryStream();
            using (var writer = new BinaryWriter(body))
            {
                Write7BitEncodedInt(writer, readers.Count);
                foreach (string reader in readers)
                {
                    writer.Write(reader);
                    // Each reader name is followed by a 4-byte version of zero.
                    writer.Write(0);
                }
                Write7BitEncodedInt(writer, sharedResourceCount);
                writeContent(writer);
            }
            byte[] content = body.ToArray();

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)(hiDef ? 1 : 0) });
                // 10 counts the six header bytes above plus this 4-byte length itself.
                writer.Write(10 + content.Length);
                writer.Write(content);
            }
        }

        public static void Write7BitEncodedInt(BinaryWriter writer, int value)
        {
            // The cast to uint makes negative values encode as their full 32-bit pattern in five
            // bytes.
            uint v = (uint)value;
            // Emits the low 7 bits first, with the high bit marking that more bytes follow, so 300
            // becomes 0xAC then 0x02.
            while (v >= 0x80)
            {
                writer.Write((byte)(v | 0x80));
                v >>= 7;
            }
            writer.Write((byte)v);
        }
    }
}
