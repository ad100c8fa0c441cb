/*
 * Covers start-up paths that depend on outside input: a launch from a push notification that
 * carries a service request id, a push for an unknown call, registration of the device's player id
 * with the server at sign-in and its deactivation at logout, and the store-version check. The
 * pushed id is kept in the NotificationSRID preference until sign-in consumes it. SignInHere
 * therefore signs in on the device that is already started, where Phone.SignIn would begin on a
 * new device.
 */
using System;
using System.Linq;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    [Collection("server")]
    public class PushTests
    {
        static string SignInHere() => Phone.Do("type ent_Username USER1", "type ent_Password Passw0rd1", "tap Login", "show");

        [Fact]
        public void AppStartedFromANotificationOpensItsCallAfterSignIn()
        {
            Phone.NewDevice();
            // The lowercase id in the launch arguments must still open HD1031.
            Phone.Start("--push", "SRID=hd1031");

            var screen = SignInHere();

            Assert.StartsWith("HelpDeskDetailPage", screen);
            Assert.Contains("Label \"HD1031\"", screen);
            // After use the preference holds an empty string; it is not removed, or the 'unset'
            // default would come back.
            Assert.Equal(string.Empty, Preferences.Get("NotificationSRID", "unset"));
        }

        [Fact]
        public void NotificationOfAnUnknownCallIsAlertedNoRecord()
        {
            Phone.NewDevice();
            Phone.Start();
            // A push that arrives before sign-in only stores the id.
            Phone.Do("push SRID=HD9999");
            Assert.Equal("HD9999", Preferences.Get("NotificationSRID", string.Empty));

            Assert.Contains($"ALERT {AppResources.HelpDesk}: {AppResources.NoRecordMsg}", SignInHere());
            Assert.Equal(string.Empty, Preferences.Get("NotificationSRID", "unset"));
            var listing = Phone.Do("answer OK", "show");     // no detail page of an empty call, the user's listing instead
            Assert.StartsWith("HelpDeskListingPage", listing);
            Assert.Contains(" HD1031 |", listing);
        }

        [Fact]
        public void PlayerIdReachesTheServerAtSignInAndLogoutUpdatesIt()
        {
            Phone.SignIn();
            var devices = ServerHost.Current.Store.Devices;
            // status looks up the device row of the current player id on each call, so it reads
            // the server's value at that moment.
            Func<string> status = () => devices.Single(d => d.ClientID == App.PlayerID).ActiveStatus;

            Assert.False(string.IsNullOrEmpty(App.PlayerID));
            Assert.Equal("USER1", devices.Single(d => d.ClientID == App.PlayerID).UserCode);
            Assert.Equal("Y", status());

            Assert.StartsWith("LoginPage", Phone.Do("tap options", "tap " + AppResources.Logout, "show"));
            // Logout marks the same device row N, and the row is still found.
            Assert.Equal("N", status());
        }

        [Fact]
        public void NewerStoreVersionAsksToUpdate()
        {
            const string question = "ALERT New Version: There is a new version of this app available. Would you like to update now? [Yes|No]";
            Phone.NewDevice();
            Assert.DoesNotContain(question, Phone.Start());
            var v = DependencyService.Get<IUtils>().VersionName().Split('.');
            v[3] = (int.Parse(v[3]) + 1).ToString();
            Environment.SetEnvironmentVariable("HELPDESK_STORE_VERSION", string.Join(".", v));
            try
            {
                Assert.Contains(question, Phone.Start());
                // Yes opens the store page; after a restart, No continues to the login page
                // without it.
                Assert.Contains("STORE market://details?id=", Phone.Do("answer Yes"));
                Phone.Start();
                var screen = Phone.Do("answer No", "show");
                Assert.DoesNotContain("STORE", screen);
                Assert.StartsWith("LoginPage", screen);
            }
            finally
            {
                // Cleared in finally, so later starts see no newer version.
                Environment.SetEnvironmentVariable("HELPDESK_STORE_VERSION", null);
            }
        }
    }
}
