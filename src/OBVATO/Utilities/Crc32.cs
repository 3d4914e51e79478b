using System.IO;

namespace OBVATO.Utilities
{
    /// <summary>
    /// The CRC-32 checksum (IEEE 802.3, the one of zip files) that both ends of a file transfer
    /// compute to check the file arrived whole. Compute takes the running register and gives the
    /// checksum, so a file sent in blocks is checked with crc = Compute(~crc, block), crc starting
    /// at 0, and gives the same value as ComputeFromFile.
    /// </summary>
    public static class Crc32
    {
        private static readonly uint[] s_Table = CreateTable();

        public static uint Compute(uint crc, byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                crc = s_Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }

        public static uint ComputeFromFile(string path)
        {
            uint crc = 0;
            byte[] buffer = new byte[64 * 1024];
            using (FileStream stream = File.OpenRead(path))
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] block = buffer;
                    if (read < buffer.Length)
                    {
                        block = new byte[read];
                        System.Array.Copy(buffer, block, read);
                    }
                    crc = Compute(~crc, block);
                }
            }
            return crc;
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
