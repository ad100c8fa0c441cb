/*
 * Drives the app through sign-in on a simulated phone and checks the screen text, alerts, outgoing
 * emails and values saved in Preferences. Phone.Do runs scripted steps and returns the resulting
 * screen, whose text starts with the current page name. ServerHost is stopped and restarted to
 * test an unreachable server and a token the server no longer knows. Preferences persist between
 * tests, so tests that need a signed-out start call Phone.NewDevice first.
 */
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xamarin.Essentials;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    /// <summary>
    /// xUnit never runs tests in the same named collection in parallel, which matters here because
    /// these tests stop the shared server and change device preferences.
    /// </summary>
    [Collection("server")]
    public class SignInTests
    {
        [Fact]
        public void SignInOpensTheUsersCallsAndSavesTheLogin()
        {
            // Signing in saves the user's ID, code, agency, display name and token in Preferences.
            var screen = Phone.SignIn("USER1", "Passw0rd1");

            Assert.StartsWith("HelpDeskListingPage", screen);
            Assert.Contains("HD1031", screen);
            Assert.Equal("USER1", Preferences.Get("Username", string.Empty));
            Assert.Equal("USER1", Preferences.Get("UserCode", string.Empty));
            Assert.Equal("NORTH", Preferences.Get("UserAgency", string.Empty));
            Assert.Equal("Anna Berg", Preferences.Get("LoggedInUserName", string.Empty));
            Assert.False(string.IsNullOrEmpty(Preferences.Get("Token", string.Empty)));
        }

        [Fact]
        public void MissingOrWrongCredentialsAreAlerted()
        {
            Phone.NewDevice();
            Phone.Start();

            // With both fields empty, the two messages come in one alert, joined by a newline.
            Assert.Contains($"{AppResources.UserIDrequiredMsg}\n{AppResources.PasswordRequiredMsg}", Phone.Do("tap Login"));
            // Each later script begins with "answer OK" to close the alert left by the step
            // before.
            Assert.Contains(AppResources.PasswordRequiredMsg, Phone.Do("answer OK", "type ent_Username USER1", "tap Login"));
            // Typing only a space after the field name sets the user ID to empty text, so only its
            // message appears.
            Assert.Contains(AppResources.UserIDrequiredMsg, Phone.Do("answer OK", "type ent_Username ", "type ent_Password x", "tap Login"));
            var wrong = Phone.Do("answer OK", "type ent_Username USER1", "type ent_Password wrong", "tap Login");
            Assert.Contains("ALERT HelpDesk: Invalid user ID or password.", wrong);
            Assert.StartsWith("LoginPage", Phone.Do("answer OK", "show"));
        }

        [Fact]
        public void ServerDownIsAlertedOnTheLoginPage()
        {
            Phone.NewDevice();
            Phone.Start();
            // The finally block restarts the server so later tests in the collection can reach it.
            ServerHost.Stop();
            try
            {
                var screen = Phone.Do("type ent_Username USER1", "type ent_Password Passw0rd1", "tap Login");
                Assert.Contains("ALERT HelpDesk:", screen);
                Assert.StartsWith("LoginPage", Phone.Do("answer OK", "show"));
            }
            finally
            {
                ServerHost.Start();
            }
        }

        [Fact]
        public void SavedLoginOpensTheListingAtStart()
        {
            Phone.SignIn();

            Assert.StartsWith("HelpDeskListingPage", Phone.Start());
        }

        [Fact]
        public void TokenUnknownToTheServerSignsInAgain()
        {
            Phone.SignIn();
            var oldToken = Preferences.Get("Token", string.Empty);
            ServerHost.Stop();
            // After the restart the server no longer knows the saved token, yet starting the app
            // must still open the listing and save a new token.
            ServerHost.Start();

            var screen = Phone.Start();

            Assert.StartsWith("HelpDeskListingPage", screen);
            Assert.Contains("HD1031", screen);
            Assert.NotEqual(oldToken, Preferences.Get("Token", string.Empty));
        }

        [Fact]
        public void ForgetPasswordAndNewRegistrationMailSupport()
        {
            Phone.NewDevice();
            Phone.Start();

            Assert.Contains($"EMAIL to: support@helpdesk-vendor.example | subject: {AppResources.ForgotSubjectText}", Phone.Do("tap " + AppResources.ForgetPassword));
            Assert.Contains($"EMAIL to: support@helpdesk-vendor.example | subject: {AppResources.Newregistration}", Phone.Do("tap " + AppResources.Newregistration));
        }
    }
}
