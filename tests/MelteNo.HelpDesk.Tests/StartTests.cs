/*
 * Checks that a fresh device opens on the login page with both fields, the Login button and the
 * version text, and that the user ID field upper-cases what is typed.
 */
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    public class StartTests
    {
        [Fact]
        public void EmptyDeviceStartsOnTheLoginPage()
        {
            Phone.NewDevice();
            var screen = Phone.Start();

            Assert.StartsWith("LoginPage", screen);
            // In the screen text, a leading "#" marks an entry field by name.
            Assert.Contains("#ent_Username", screen);
            Assert.Contains("#ent_Password", screen);
            Assert.Contains("\"Login\"", screen);
            Assert.Contains("1.0.0.1", screen);
        }

        [Fact]
        public void UserIdIsUpperCased()
        {
            Phone.NewDevice();
            Phone.Start();

            Assert.Contains("#ent_Username ABC", Phone.Do("type ent_Username abc", "show"));
        }
    }
}
