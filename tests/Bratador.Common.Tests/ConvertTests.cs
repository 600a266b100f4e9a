/*
 * Checks that string encryption round-trips under each overload: implicit password, explicit
 * password, and explicit password with salt. It also checks that decrypting with a wrong password
 * throws, and that byte formatting writes uppercase two-digit hex with an optional delimiter and
 * per-byte prefix.
 */
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Bratador.Common.Tests
{
    public class ConvertTests
    {
        [Fact]
        public void EncryptStringRoundTripsThroughDecryptString()
        {
            // The non-ASCII characters make the round trip depend on the same encoding being used
            // on both sides.
            const string text = "Grüße aus Köln, 東京";
            var encoding = Encoding.UTF8;
            var salt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            var ciphers = new[]
            {
                Convert.EncryptString(text, encoding),
                Convert.EncryptString(text, "secret", encoding),
                Convert.EncryptString(text, "secret", salt, encoding)
            };

            foreach (var cipher in ciphers)
                Assert.NotEqual(encoding.GetBytes(text), cipher);
            Assert.Equal(text, Convert.DecryptString(ciphers[0], encoding));
            Assert.Equal(text, Convert.DecryptString(ciphers[1], "secret", encoding));
            Assert.Equal(text, Convert.DecryptString(ciphers[2], "secret", salt, encoding));
            // A wrong password is expected to surface as CryptographicException.
            Assert.Throws<CryptographicException>(() => Convert.DecryptString(ciphers[1], "wrong", encoding));
        }

        [Fact]
        public void BytesToStringWritesHexWithDelimiterAndPrefix()
        {
            var bytes = new byte[] { 0x0A, 0xFF };
            // 0x0A and 0xFF become 0A and FF, each prefixed with 0x and joined by a hyphen. With
            // no delimiter or prefix, the hex pairs are simply concatenated.
            Assert.Equal("0x0A-0xFF", Convert.BytesToString(bytes, "-", "0x"));
            Assert.Equal("0AFF", Convert.BytesToString(bytes));
        }
    }
}
