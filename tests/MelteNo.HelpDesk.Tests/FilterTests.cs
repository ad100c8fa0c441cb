/*
 * Drives the listing's filter drawer, the saved filter preference and the notification panel
 * through Phone's screen commands, then checks the printed screen text, the device Preferences and
 * the shared server store. Each test signs in on a new device first. A test applies or saves a
 * filter, then reopens the drawer, restarts the app or signs in as another user to see what was
 * kept. The helpers build dates relative to today and count literal occurrences of a text in the
 * screen output.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xamarin.Essentials;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    /// <summary>The listing's filter, its saved preference and the notification preferences (the bell).</summary>
    [Collection("server")]
    public class FilterTests
    {
        const string TokenRemove = "\uE80A"; // the remove icon of a filter token
        /// <summary>
        /// Date drops the time of day, so the string depends only on the calendar day: Day(-10) is
        /// ten days before today, in the form the date pickers accept.
        /// </summary>
        static string Day(int days) => DateTime.Now.Date.AddDays(days).ToString("yyyy-MM-dd");
        /// <summary>
        /// Escaping makes characters such as '|' and quotes match literally, so Count(listed, "|
        /// HD") counts listing rows by the separator before each call number.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        [Fact]
        public void FilterListsOnlyTheMatchingCallsAndCancelKeepsTheApplied()
        {
            Phone.SignIn();
            Assert.Contains("Label \"USER1\"", Phone.Do("tap filter", "show")); // the applied request user, from the first open on
            // The picks run in cascade order, so each later list already holds the value picked
            // before it.
            var form = Phone.Do("tap dateRangeItems 2", $"pick fromDate {Day(-10)}", $"pick toDate {Day(0)}",
                "pick supportType Application Support", "pick application Billing", "pick module Invoices", "pick program Invoice Entry",
                "pick category Error", "pick subCategory Wrong result", "pick nature Incident", "pick severity High", "pick occurence First Time",
                "type ticketID TCK-5001", "type shortDescription invoice total", "show");
            Assert.Contains("Label \"Wrong result\"", form); // sub categories of the picked application, module and category
            // Ok applies the filter and reloads the listing; no check may fail, and exactly one
            // row, HD1031, must remain with a total label of 1.
            var listed = Phone.Do("tap " + AppResources.Ok, "show");

            Assert.DoesNotContain("ALERT", listed);
            Assert.Contains("HD1031", listed);
            Assert.Equal(1, Count(listed, "| HD"));
            Assert.Contains("Label \"1\"", listed);

            // The drawer is edited (a new description, a token removed) and then cancelled; the
            // reopened drawer must show the applied values, with each token shown once.
            var cancelled = Phone.Do("tap filter", "type shortDescription printer", $"tap {TokenRemove}", "tap " + AppResources.Cancel, "show");
            Assert.DoesNotContain("#shortDescription", cancelled);
            var reopened = Phone.Do("tap filter", "show");
            Assert.Contains("Entry #shortDescription \"invoice total\"", reopened);
            Assert.Equal(1, Count(reopened, "Label \"USER1\""));
            Assert.Equal(1, Count(reopened, "Label \"High\""));
        }

        [Fact]
        public void FilterChecksRaiseTheirAlerts()
        {
            Phone.SignIn();
            // Apply opens the drawer, runs the steps, taps Ok and returns all the printed output,
            // so an ALERT raised by a check is visible; each later call passes 'answer OK' first
            // to dismiss the previous alert.
            string Apply(params string[] steps) => Phone.Do(new[] { "tap filter" }.Concat(steps).Concat(new[] { "tap " + AppResources.Ok }).ToArray());

            int days = App.Configuration.DateFilterThresholdValue;
            // One day beyond the configured threshold: with a threshold of 30, the from date is 31
            // days back and {0} in the message becomes 30.
            Assert.Contains(AppResources.DateIntervalDefaultValidationMsg.Replace("{0}", days.ToString()), Apply($"pick fromDate {Day(-days - 1)}"));
            // A from date of tomorrow lies in the future and raises the from-period message.
            Assert.Contains(AppResources.FromPeriodValidationMsg, Apply("answer OK", $"pick fromDate {Day(1)}"));
            // 26 characters exceed the ticket number limit of 25, which the app reports with the
            // 240-character message and the number changed.
            Assert.Contains(AppResources.ticketnumber + " - " + AppResources.MaxLength240Character.Replace("240", "25"),
                Apply("answer OK", $"pick fromDate {Day(-1)}", "type ticketID " + new string('T', 26)));
            // a program left from another module is unknown to the one picked now
            Assert.Contains(AppResources.Program + " - " + AppResources.Required, Apply("answer OK", "type ticketID ",
                "pick supportType Application Support", "pick application Billing", "pick module Invoices", "pick program Invoice Entry", "pick module Payments"));
            // Removing the only request-user token leaves the request-by field empty.
            Assert.Contains(AppResources.RequestBy + " - " + AppResources.Required, Apply("answer OK", $"tap {TokenRemove}"));
            // a filter that fails its checks leaves the applied one: Cancel puts that back
            Assert.DoesNotContain("ALERT", Phone.Do("answer OK", "tap filter", "tap " + AppResources.Cancel));
            // No filter was ever applied successfully, so the drawer still holds the default,
            // whose from date is the threshold number of days back.
            Assert.Contains($"DatePicker #fromDate {Day(-days)}", Phone.Do("tap filter", "show"));
        }

        [Fact]
        public void SavedFilterPreferenceIsPutBackAfterARestartUntilCleared()
        {
            Phone.SignIn();
            // The check looks only for the quoted request user code inside the stored preference
            // string.
            Assert.Contains("TOAST Preferences saved successfully", Phone.Do("tap filter", "pick severity High", "tap " + AppResources.SavePreference));
            Assert.Contains("\"USER1\"", Preferences.Get("FilterPreference", string.Empty));

            // Start relaunches on the same device without signing in again; the listing it prints
            // already has the saved High filter applied, so HD1031 is shown and HD1030 is not.
            var restarted = Phone.Start();
            Assert.Contains("HD1031", restarted);
            Assert.DoesNotContain("HD1030", restarted); // Very High
            Assert.Equal(1, Count(Phone.Do("tap filter", "show"), "Label \"High\""));

            // Clearing sets IsFilterPreferenceSaved to N, and the next start lists the unfiltered
            // calls again, HD1030 included.
            Phone.Do("tap " + AppResources.ClearPreference);
            Assert.Equal("N", Preferences.Get("IsFilterPreferenceSaved", string.Empty));
            Assert.Contains("HD1030", Phone.Start());
        }

        [Fact]
        public void FilterPreferenceSavedByAnotherUserLeavesTheDefaultListing()
        {
            Phone.SignIn();
            // USER1 saves a High-severity filter and logs out on the same device, so the
            // preference is still stored when USER2 signs in.
            Phone.Do("tap filter", "pick severity High", "tap " + AppResources.SavePreference, "tap options", "tap " + AppResources.Logout);

            Assert.Contains(" HD1029 |", Phone.Do("type ent_Username USER2", "type ent_Password Passw0rd2", "tap Login", "show")); // USER2's newest call
        }

        [Fact]
        public void NotificationPreferencesAreToggledAndSavedOnTheServer()
        {
            Phone.SignIn("USER2", "Passw0rd2");
            // The panel prints each notification as 'text | state'; USER2 starts with the resolved
            // notice switched off.
            var panel = Phone.Do("tap notification", "show");
            Assert.Contains("My service request is resolved | off", panel);

            // 'toggle off' flips the switch shown as off; Ok saves it on the server, where the
            // mobile push flag of HD_RESOLVED becomes E, and the reopened panel shows it on.
            Phone.Do("toggle off", "tap " + AppResources.Ok);
            Assert.Equal("E", ServerHost.Current.Store.Preferences["USER2"].Single(p => p.NotificationKey == "HD_RESOLVED").PushNotificationMobile);
            Assert.Contains("My service request is resolved | on", Phone.Do("tap notification", "show"));
            // Close must hide the panel's list of notifications.
            Assert.DoesNotContain("#notificationItems", Phone.Do("tap " + AppResources.Close, "show"));
        }
    }
}
