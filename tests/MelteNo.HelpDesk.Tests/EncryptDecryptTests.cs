/*
 * Round-trips a semicolon-separated login record through EncryptString and DecryptString with one
 * key, and requires the cipher text to differ from the input.
 */
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    public class EncryptDecryptTests
    {
        [Fact]
        public void LoginCredentialsComeBackWhole()
        {
            var plain = "USER1;Passw0rd1;3f9a2c7e-device;en;blue;Europe/Berlin;M";
            var cipher = EncryptDecrypt.EncryptString(plain, "Test");

            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, EncryptDecrypt.DecryptString(cipher, "Test"));
        }
    }
}
