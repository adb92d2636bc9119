/*
 * Checks two KeyStore rules. Its key derivation must give the same bytes as the framework's PBKDF2
 * with SHA-256 for equal password, salt, iteration count and length. Before anything sets a root
 * key, it must return an empty string.
 */
using MemoSpace.Core;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Recreation.Tests
{
    public class AppCoreTests
    {
        [Fact]
        public void KeyStoreDerivesThePbkdf2Key()
        {
            byte[] password = Encoding.UTF8.GetBytes("password");
            byte[] salt = Encoding.UTF8.GetBytes("salt");
            Assert.Equal(Rfc2898DeriveBytes.Pbkdf2(password, salt, 2, HashAlgorithmName.SHA256, 40), KeyStore.DeriveKey(password, salt, 2, 40));
        }

        [Fact]
        public void KeyStoreGivesNoRootKeyBeforeInit()
        {
            Assert.Equal(string.Empty, KeyStore.GetRootKey());
        }
    }
}
