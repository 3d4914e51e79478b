/*
 * Covers three helpers. CastTo turns a stored object into the target type or returns the given
 * fallback when it can't convert; the object may be DBNull, null, a boxed long, an enum number or
 * name, or a version string. Crc32.Compute can be chained block by block and must agree with
 * Crc32.ComputeFromFile. ToCorporativeNumber formats a decimal with an explicit culture, whatever
 * the thread's culture is.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class ConversionTests
    {
        private enum Color { Red = 1, Blue = 2 }

        [Fact]
        public void CastToConvertsStoredValuesAndFallsBackToTheDefault()
        {
            // DBNull is treated like null, which gives null for a nullable target.
            Assert.Null(DBNull.Value.CastTo<int?>());
            Assert.Equal(-1, ((object)null).CastTo<int>(-1));
            Assert.Equal(42, ((object)42L).CastTo<int?>());
            Assert.Equal(Color.Blue, ((object)2).CastTo<Color>());
            // The enum name matches without regard to case: lowercase "red" gives Red.
            Assert.Equal(Color.Red, ((object)"red").CastTo<Color>());
            Assert.Equal(new Version(9, 1, 2), ((object)"9.1.2").CastTo<Version>());
            Assert.Equal(7, ((object)"not a number").CastTo<int>(7));
        }

        [Fact]
        public void Crc32OfBlocksIsTheChecksumOfTheWholeFile()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            try
            {
                uint crc = 0;
                // Each call takes the complement of the running value, and the first call starts
                // from ~0. The nine ASCII digits give 0xCBF43926, the standard CRC-32 check value
                // for that input.
                crc = Crc32.Compute(~crc, new byte[] { data[0], data[1], data[2], data[3] });
                crc = Crc32.Compute(~crc, new byte[] { data[4], data[5], data[6], data[7], data[8] });

                Assert.Equal(0xCBF43926u, crc);
                Assert.Equal(crc, Crc32.ComputeFromFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        // A share register shows its amounts with the firm's culture, whatever the machine's one.
        [Fact]
        public void CorporativeNumberTakesTheDecimalSeparatorOfTheGivenCulture()
        {
            CultureInfo machine = Thread.CurrentThread.CurrentCulture;
            // With en-US as the thread culture, a point separator would appear if the method
            // ignored its argument. The finally block restores the original culture for later
            // tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.Equal("1234,50", 1234.5m.ToCorporativeNumber(new CultureInfo("fr-CA")));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = machine;
            }
        }
    }
}
