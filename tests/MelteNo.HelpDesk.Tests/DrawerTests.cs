/*
 * Drives the side drawer menu one item at a time and checks the app's Preferences and the server
 * Store after the taps. Tests sign in first. Some restart the app with Phone.Start, so that state
 * written to Preferences is read again on launch. Resource strings are fetched per culture so that
 * the asserts can expect either the English or the Chinese text, whatever the current UI culture
 * is.
 */
using System.Globalization;
using System.Linq;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xamarin.Essentials;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    /// <summary>The side drawer (RadSideDrawerContent), opened from the navigation bar's options or the options popup's Settings.</summary>
    [Collection("server")]
    public class DrawerTests
    {
        /// <summary>
        /// The zh satellite resources give the Chinese text. The invariant culture gives the
        /// neutral, English strings.
        /// </summary>
        static string Zh(string name) => AppResources.ResourceManager.GetString(name, new CultureInfo("zh"));
        static string En(string name) => AppResources.ResourceManager.GetString(name, CultureInfo.InvariantCulture);

        [Fact]
        public void DrawerShowsUserAgencyLanguageAndNotificationState()
        {
            Phone.SignIn();
            var drawer = Phone.Do("tap options", "show");
            Assert.Contains("#username \"Anna Berg\"", drawer);
            Assert.Contains("#useragency \"North Agency\"", drawer);
            Assert.Contains("#languageText \"English\"", drawer);
            Assert.Contains("#notificationswitch on", drawer);

            // The preference is written before the restart so that the app reads N on launch, and
            // the switch shows off.
            Preferences.Set("Notification", "N");
            Phone.Start();
            // Reaches the drawer the second way, through a detail page's options popup and its
            // Settings entry.
            var fromPopup = Phone.Do("tap helpDeskItems 1", "tap options", "tap " + AppResources.Settings, "show");
            Assert.Contains("#notificationswitch off", fromPopup);
        }

        [Fact]
        public void LanguageChoiceReopensTheListingInThatLanguage()
        {
            // Guards the later asserts: if the zh resources were not found, both lookups would
            // give the same English text.
            Assert.NotEqual(En("Search"), Zh("Search"));   // the zh satellite assembly is found
            Phone.SignIn();
            Assert.Contains(Zh("languagealertmsg"), Phone.Do("tap options", "tap " + AppResources.language, "tap 中文"));
            // Cancelling the language alert leaves the drawer in English and the stored Language
            // at en.
            var declined = Phone.Do("answer " + AppResources.Cancel, "show");
            Assert.Contains("#languageText \"English\"", declined);
            Assert.Equal("en", Preferences.Get("Language", string.Empty));

            // The alert was dismissed, so 中文 is tapped again to raise it once more.
            Phone.Do("tap 中文");
            var chinese = Phone.Do("answer " + AppResources.Ok, "show");
            Assert.StartsWith("HelpDeskListingPage", chinese);
            Assert.Contains($"Button \"{Zh("Search")}\"", chinese);
            Assert.Equal("zh", Preferences.Get("Language", string.Empty));

            Assert.Contains("#languageText \"中文\"", Phone.Do("tap options", "tap " + AppResources.language, "show"));
            Phone.Do("tap English");
            var english = Phone.Do("answer " + AppResources.Ok, "show");
            Assert.Contains($"Button \"{En("Search")}\"", english);
            Assert.Equal("en", Preferences.Get("Language", string.Empty));
        }

        [Fact]
        public void ClearCacheRemovesTheServerCacheAndReloadsTheLists()
        {
            Phone.SignIn();
            var store = ServerHost.Current.Store;
            // Opening the filter loads the LOV lists into App.LovCommonDomain and the server's
            // cache under LovCacheTag. back returns to the listing before the references are kept.
            Phone.Do("tap filter", "back");
            var lists = App.LovCommonDomain;
            var cached = store.Cache[Store.LovCacheTag];

            var screen = Phone.Do("tap options", "tap " + AppResources.ClearCache, "tap " + AppResources.Clear, "show");
            Assert.StartsWith("HelpDeskListingPage", screen);
            // A different object under the same tag shows that the server dropped and rebuilt its
            // cache entry.
            Assert.NotSame(cached, store.Cache[Store.LovCacheTag]);
            Phone.Do("tap filter");
            Assert.NotNull(App.LovCommonDomain?.SupportTypeMasterLovDetails);
            // Reopening the filter after clearing must fetch fresh lists, not reuse the earlier
            // instance.
            Assert.NotSame(lists, App.LovCommonDomain);
        }

        [Fact]
        public void NotificationSwitchSetsSubscriptionAndPreference()
        {
            Phone.SignIn();
            // The toggle turns notifications off. A push then carries SRID=HD1031, which must not
            // be stored while they are off.
            Phone.Do("tap options", "toggle notificationswitch", "push SRID=HD1031");
            Assert.Equal("N", Preferences.Get("Notification", string.Empty));
            Assert.Equal(string.Empty, Preferences.Get("NotificationSRID", string.Empty));

            // Toggling back on stores Y, and the same push now saves its SRID.
            Phone.Do("toggle notificationswitch", "push SRID=HD1031");
            Assert.Equal("Y", Preferences.Get("Notification", string.Empty));
            Assert.Equal("HD1031", Preferences.Get("NotificationSRID", string.Empty));
        }

        [Fact]
        public void NotificationHistoryOpensItsPanelThatCloses()
        {
            Phone.SignIn();
            var close = $"Button \"{AppResources.Close}\"";
            var panel = Phone.Do("tap options", "tap Notification History", "show");
            Assert.DoesNotContain("#notificationswitch", panel);
            Assert.Contains(close, panel);
            Assert.DoesNotContain(close, Phone.Do("tap " + AppResources.Close, "show"));
        }

        [Fact]
        public void LogoutOpensLoginClearsTheLoginAndTellsTheServer()
        {
            Phone.SignIn();
            var store = ServerHost.Current.Store;
            var token = Preferences.Get("Token", string.Empty);

            Assert.StartsWith("LoginPage", Phone.Do("tap options", "tap " + AppResources.Logout, "show"));
            // The default "?" makes a missing key fail the assert. Each key must be present and
            // set to empty.
            foreach (var key in new[] { "Username", "Password", "Token", "UserCode" })
                Assert.Equal(string.Empty, Preferences.Get(key, "?"));
            // The last device record for this PlayerID must be marked inactive (N) on the server.
            Assert.Equal("N", store.Devices.Last(d => d.ClientID == App.PlayerID).ActiveStatus);
            Assert.False(store.Tokens.ContainsKey(token));
            // With the login cleared, a fresh start opens on the login page again.
            Assert.StartsWith("LoginPage", Phone.Start());
        }
    }
}
