using System;
using System.IO;
using OBVATO.Licensing;
using Xunit;

namespace OBVATO.Tests.Licensing
{
    /// <summary>
    /// The local licensing package file (.lic) that LicensingModule reads before asking the
    /// licensing server: a file changed after it was written, or of another format, is not read.
    /// The packages here hold no licensed module.
    /// </summary>
    public class LicensingPackageFileTests : IDisposable
    {
        private readonly string m_file = Path.Combine(Path.GetTempPath(), "lic-test-" + Guid.NewGuid().ToString("N") + ".lic");

        public void Dispose()
        {
            if (File.Exists(m_file))
                File.Delete(m_file);
        }

        [Fact]
        public void APackageIsReadBackUntilItsContentIsChanged()
        {
            var package = new LicensingPackageFile1_0 { ClientNumber = "C-100", PackageData = new LicensingData1_0() };
            package.Save(m_file);

            LicensingPackageFile1_0 read = LicensingPackageFile1_0.Load(m_file);
            Assert.NotNull(read);
            Assert.Equal("C-100", read.ClientNumber);
            Assert.Empty(read.PackageData.Modules);

            byte[] bytes = File.ReadAllBytes(m_file);
            bytes[bytes.Length - 5] ^= 0x01;
            File.WriteAllBytes(m_file, bytes);

            Assert.Null(LicensingPackageFile1_0.Load(m_file));
        }

        [Fact]
        public void AFileOfAnotherFormatVersionIsNotRead()
        {
            new LicensingPackageFile1_0 { ClientNumber = "C-100", PackageData = new LicensingData1_0() }.Save(m_file);
            byte[] bytes = File.ReadAllBytes(m_file);
            bytes[0] = 0x02;
            File.WriteAllBytes(m_file, bytes);

            Assert.Null(LicensingPackageFile1_0.Load(m_file));
            Assert.Null(LicensingPackageFile1_0.Load(m_file + ".missing"));
        }
    }
}
