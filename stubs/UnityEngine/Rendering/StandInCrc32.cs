// Stand-in helper (no Unity counterpart): the CRC-32 checksum behind Animator.StringToHash and the PNG chunks that ScreenCapture writes.
using System;
using System.Text;

namespace UnityEngine
{
    internal static class StandInCrc32
    {
        private static readonly uint[] s_table = BuildTable();

        private static uint[] BuildTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        /// <summary>
        /// Passing a finished checksum back in as crc continues it, so chunks hashed one after
        /// another give the same result as hashing them joined.
        /// </summary>
        public static uint Update(uint crc, byte[] data, int offset, int count)
        {
            uint c = crc ^ 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                c = s_table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }

        public static uint Compute(byte[] data)
        {
            return Update(0u, data, 0, data.Length);
        }

        public static uint Compute(string text)
        {
            return Compute(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
