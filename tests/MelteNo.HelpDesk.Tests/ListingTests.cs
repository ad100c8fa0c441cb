/*
 * Checks the call listing after sign-in: the first page of ten calls with its trailing load-more
 * rows, paging and pull-to-refresh, search by service request or ticket number, the exit question,
 * and the back button closing open overlays first. Row renders a call the way the screen prints a
 * template row, so expected text can be built from server data. Call reads calls straight from the
 * shared server store.
 */
using System.Linq;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    [Collection("server")]
    public class ListingTests
    {
        static Helpdesk Call(string id) => ServerHost.Current.Store.Calls.First(c => c.HelpdeskID == id);

        // A row of the call template (LoadDataTemplate) as the screen prints it, after its number (other tests may add calls).
        static string Row(Helpdesk c) =>
            $"] {c.SRCreatedDate} | {c.SRResponseDate} | {c.DisplayStatus} | {c.HelpdeskID} | {AppResources.ShortDescription} | {c.ShortDescription} | {AppResources.DetailedDescription} | {c.MobileDescription}";

        [Fact]
        public void SignInListsTheUsersCallsAndLoadsTheFiltersLists()
        {
            var screen = Phone.SignIn();

            Assert.Contains(Row(Call("HD1031")), screen);
            // Rows 1 to 10 hold the first page; row 11 is a placeholder item the page model adds
            // and row 12 the list's load-more row, so the two extra rows always follow the last
            // call.
            Assert.Contains("[10] ", screen);
            Assert.Contains("[11] - | - | ", screen);                      // the model's load-more placeholder item
            Assert.Contains("[12] " + AppResources.LoadMore, screen);      // the list's own load-more row
            // No call of another request user may appear; the space before the id and ' |' after
            // it prevent matching inside a longer id.
            Assert.All(ServerHost.Current.Store.Calls.Where(c => c.RequestUser.Code != "USER1"), c => Assert.DoesNotContain($" {c.HelpdeskID} |", screen));
            // The total label counts only real calls, not the two extra rows.
            Assert.Contains("DraggableView #totalitems\n      Label \"10\"", screen);
            Assert.Contains("#supportType v Application Support | Infrastructure", Phone.Do("tap filter", "tap supportType", "show"));   // GetLovData
            Assert.Contains("#status v New | Open | ", Phone.Do("tap status", "show"));                                                   // GetCGRefData
            // The user-type field is typed first so its list gets filled from the user master
            // lookup; 'answer OK' dismisses the dialog that appears.
            Assert.Contains("#usertype v USER1 | USER2", Phone.Do("type usertype U", "answer OK", "tap usertype", "show"));           // GetUserMasterLovDetails
        }

        [Fact]
        public void LoadMoreBringsTheNextPageAndRefreshReloads()
        {
            Phone.SignIn();

            // 'more' triggers load-more and appends page two: calls run to row 20, then
            // placeholder 21 and load-more 22, and the total reads 20.
            var more = Phone.Do("more helpDeskItems", "show");
            Assert.Contains("[20] ", more);
            Assert.Contains("[21] - | - | ", more);
            Assert.Contains("[22] " + AppResources.LoadMore, more);
            Assert.Contains("Label \"20\"", more);

            var call = Call("HD1031");
            var title = call.ShortDescription;
            // The server copy is changed so that seeing it in the listing proves a real re-fetch;
            // finally restores it because the collection shares the store.
            call.ShortDescription = "Changed on the server";
            try
            {
                var refreshed = Phone.Do("refresh helpDeskItems", "show");
                Assert.Contains(Row(call), refreshed);
                // Refresh starts again from the first page, so load-more is row 12 again and the
                // total is back to 10.
                Assert.Contains("[12] " + AppResources.LoadMore, refreshed);
                Assert.Contains("Label \"10\"", refreshed);
            }
            finally { call.ShortDescription = title; }
        }

        [Fact]
        public void SearchBySrAndTicketNumberShowsOnlyTheMatchingCall()
        {
            Phone.SignIn();

            // The lowercase hd1027 must still find HD1027.
            var bySr = Phone.Do("type serviceentry hd1027", "tap Search", "show");
            // Row begins with '] ', so '[1' pins the match to row 1, and load-more at row 2 shows
            // it is the only result, with no placeholder row.
            Assert.Contains("[1" + Row(Call("HD1027")), bySr);
            Assert.Contains("[2] " + AppResources.LoadMore, bySr);
            Assert.Contains("Label \"1\"", bySr);

            // Typing an empty value clears the service request field, so only the ticket number
            // filters.
            var byTicket = Phone.Do("type serviceentry ", "type ticketentry TCK-5007", "tap Search", "show");
            Assert.Contains("[1" + Row(Call("HD1023")), byTicket);
            Assert.Contains("[2] " + AppResources.LoadMore, byTicket);

            // An unknown ticket raises the no-record alert; after dismissing it, the total is 0
            // and the empty list shows the same message.
            Assert.Contains($"ALERT {AppResources.HelpDesk}: {AppResources.NoRecordMsg}", Phone.Do("type ticketentry TCK-0000", "tap Search"));
            var none = Phone.Do("answer OK", "show");
            Assert.Contains("Label \"0\"", none);
            Assert.Contains($"Label \"{AppResources.NoRecordMsg}\"", none);
        }

        [Fact]
        public void ExitAsksFirstCancelStaysOkCloses()
        {
            Phone.SignIn();
            var question = $"ALERT {AppResources.HelpDesk}: {AppResources.CloseApplication} [{AppResources.Ok}|{AppResources.Cancel}]";

            // Exit asks first; Cancel keeps the listing, the hardware back asks the same question,
            // and Ok closes the app.
            Assert.Contains(question, Phone.Do("tap Exit"));
            Assert.StartsWith("HelpDeskListingPage", Phone.Do("answer " + AppResources.Cancel, "show"));
            Assert.Contains(question, Phone.Do("back"));
            Assert.Contains("(the app closed)", Phone.Do("answer " + AppResources.Ok));
        }

        [Fact]
        public void BackClosesTheOpenFilterDrawerOrNotificationPanelFirst()
        {
            Phone.SignIn();

            // Each pair is a command that opens an overlay and an element id only that overlay
            // prints; back must close it without reaching the exit question.
            foreach (var (open, shown) in new[] { ("tap filter", "#shortDescription"), ("tap options", "#useragency"), ("tap notification", "#notificationItems") })
            {
                Assert.Contains(shown, Phone.Do(open, "show"));
                var after = Phone.Do("back", "show");
                Assert.DoesNotContain(shown, after);
                Assert.DoesNotContain(AppResources.CloseApplication, after);
            }
        }
    }
}
