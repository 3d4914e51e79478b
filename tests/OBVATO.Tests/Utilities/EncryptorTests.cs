using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class EncryptorTests
    {
        // The static methods work only for a calling assembly signed with the same certificate as
        // OBVATO (the build signs it): called straight from this unsigned test assembly they refuse.
        // Through an Encryptor instance the caller is OBVATO itself, and the text goes round trip.
        [Fact]
        public void RoundTripsThroughAnInstanceAndRefusesAnUnsignedCaller()
        {
            byte[] iv = new byte[16];
            byte[] key = new byte[32];
            for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 7 + 1);

            Assert.Null(Encryptor.Encrypt("secret", key, iv));

            Encryptor encryptor = new Encryptor(key, iv);
            string crypted = encryptor.Encrypt("secret", "salt1234");
            Assert.NotNull(crypted);
            Assert.NotEqual("secret", crypted);
            Assert.Equal("secret", encryptor.Decrypt(crypted, "salt1234"));
        }
    }
}
