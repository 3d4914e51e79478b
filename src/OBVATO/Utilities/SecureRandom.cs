using System;
using System.Security.Cryptography;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Random numbers drawn from the system's cryptographic generator, for values that must not
    /// be guessed (generated passwords and keys).
    /// </summary>
    public class SecureRandom
    {
        private readonly RandomNumberGenerator m_Generator = RandomNumberGenerator.Create();

        /// <summary>
        /// A number from minValue included to maxValue excluded, as Random.Next gives, without the
        /// bias of a plain modulo.
        /// </summary>
        public int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(minValue));
            }
            uint range = (uint)((long)maxValue - minValue);
            if (range == 0)
            {
                return minValue;
            }
            // Draws again above the last whole multiple of the range, so every value is as likely.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] bytes = new byte[4];
            uint value;
            do
            {
                lock (m_Generator)
                {
                    m_Generator.GetBytes(bytes);
                }
                value = BitConverter.ToUInt32(bytes, 0);
            }
            while (value >= limit);
            return (int)(minValue + value % range);
        }
    }
}
