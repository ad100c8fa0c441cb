/*
 * Exercises the call detail page through the console screen. Each test signs in as USER1, searches
 * the listing for a call taken from the server's Store and opens it, then compares the printed
 * screen with that Store's records. The server collection keeps these tests from running in
 * parallel with others that share the same ServerHost and Store, whose records the app changes.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    [Collection("server")]
    public class DetailTests
    {
        static Store Store => ServerHost.Current.Store;

        // signs in as USER1, finds the call in the listing and opens its detail page
        static string Open(string helpdeskId)
        {
            Phone.SignIn();
            // The search field serviceentry narrows the listing by HelpdeskID, so item 1 of
            // helpDeskItems is the wanted call. The final show returns the detail page's screen
            // text for the asserts.
            return Phone.Do($"type serviceentry {helpdeskId}", "tap Search", "tap helpDeskItems 1", "show");
        }

        [Fact]
        public void DetailPageShowsTheCallsFieldsInItsTabs()
        {
            // HD1031 must be in the Store's seed data, since First throws when no call matches.
            var call = Store.Calls.First(c => c.HelpdeskID == "HD1031");

            var screen = Open(call.HelpdeskID);
            Assert.StartsWith("HelpDeskDetailPage", screen);
            Assert.Contains($"Label \"{call.HelpdeskID}\"", screen);
            Assert.Contains(call.StatusImage, screen);
            Assert.Contains($"Label \"{call.Status.DisplayName}\"", screen);
            Assert.Contains($"Label \"{call.SRCreatedDate}\"", screen);
            Assert.Contains($"Button \"{AppResources.Details}\"", screen);
            Assert.Contains($"Button \"{AppResources.Attachments}\"", screen);
            Assert.Contains("RadListView #responseItems", screen);

            // Tapping the Details tab replaces the response list, so #responseItems no longer
            // appears on the screen.
            var details = Phone.Do($"tap {AppResources.Details}", "show");
            Assert.DoesNotContain("#responseItems", details);
            foreach (var value in new[] { call.SupportType.DisplayName, call.Application.DisplayName, call.Module.DisplayName, call.Category.DisplayName,
                call.Severity.DisplayName, AppConstants.SeverityHigh, call.Occurrence.DisplayName, AppConstants.OccuranceFirst,
                call.ShortDescription, call.Description, call.RequestUser.Code })
                Assert.Contains(value, details);

            // a call without responses opens on its details, with no empty-responses text over them
            var unanswered = Store.Calls.First(c => c.RequestUser.Code == "USER1" && !Store.Responses.Any(r => r.HelpdeskKey == c.Key));
            // back returns to the listing so that a second search can be made. The unanswered call
            // has no Response rows with its Key.
            var opened = Phone.Do("back", $"type serviceentry {unanswered.HelpdeskID}", "tap Search", "tap helpDeskItems 1", "show");
            Assert.Contains(unanswered.Description, opened);
            Assert.DoesNotContain($"Label \"{AppResources.NoRecordMsg}\"", opened);
        }

        [Fact]
        public void ResponsesComeNewestFirstAndOpeningAnUnreadOneMarksItRead()
        {
            // The response must be unread (U), written by user type E, and belong to one of
            // USER1's calls. This is the state in which opening it should mark it read.
            var unread = Store.Responses.First(r => r.ReadStatus.Code == "U" && r.UserType.Code == "E" && Store.Calls.Any(c => c.Key == r.HelpdeskKey && c.RequestUser.Code == "USER1"));
            var responses = Store.Responses.Where(r => r.HelpdeskKey == unread.HelpdeskKey).OrderByDescending(r => r.ResponseDate).ToList();

            var screen = Open(unread.HelpdeskID);
            // The screen numbers list items from 1, so the i-th newest response shows as [i+1].
            // With three responses, the newest is [1] and the oldest is [3].
            for (int i = 0; i < responses.Count; i++)
                Assert.Contains($"[{i + 1}] {responses[i].ResponseDateTimeString} |", screen);

            // IndexOf gives the 0-based place in the newest-first list, and +1 turns it into the
            // screen's numbering. The assert reads the Store's own record, so it shows that the
            // server saw the read.
            Phone.Do($"tap responseItems {responses.IndexOf(unread) + 1}");
            Assert.Equal(AppConstants.ReadCode, unread.ReadStatus.Code);
        }

        [Fact]
        public void DownloadedAttachmentIsSavedOnThePhoneAndOpenedWithTheServersBytes()
        {
            // Needs a call-level attachment (no ResponseKey) ending in .txt, whose call also has a
            // .png. The second download then checks another MIME type.
            var file = Store.Attachments.First(a => a.ResponseKey == null && a.FileName.EndsWith(".txt") && Store.Calls.Any(c => c.Key == a.HelpdeskKey && c.RequestUser.Code == "USER1")
                && Store.Attachments.Any(p => p.HelpdeskKey == a.HelpdeskKey && p.FileName.EndsWith(".png")));
            Open(Store.Calls.First(c => c.Key == file.HelpdeskKey).HelpdeskID);

            Assert.Contains($"[1] {file.FileName}", Phone.Do($"tap {AppResources.Attachments}", "show"));
            // A download prints an OPEN line with the saved path and its MIME type, and the regex
            // captures the path.
            var opened = Regex.Match(Phone.Do("tap DownloadAttachment_Tapped"), @"OPEN (.+) \(text/plain\)");
            Assert.True(opened.Success);
            // The file must lie under the phone's device folder and hold exactly the server's
            // bytes.
            Assert.StartsWith(Phone.Device, opened.Groups[1].Value);
            Assert.Equal(file.AttachmentContent, File.ReadAllBytes(opened.Groups[1].Value));
            // The 2 selects the second attachment's download control.
            Assert.Contains(".png (image/png)", Phone.Do("tap DownloadAttachment_Tapped 2"));
        }
    }
}
