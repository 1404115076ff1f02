/*
 * Checks that an encrypted password does not hold the plain text and that the same manager
 * decrypts it back.
 */
using LSMPAK;
using Xunit;

namespace LSMPAK.Tests
{
    public class CryptographyManagerTests
    {
        [Fact]
        public void StoredPasswordIsNotPlainAndDecryptsBack()
        {
            var crypto = new CryptographyManager();
            string stored = crypto.Encrypt("Secret_123");

            Assert.DoesNotContain("Secret_123", stored);
            Assert.Equal("Secret_123", crypto.Decrypt(stored));
        }
    }
}
