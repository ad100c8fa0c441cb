/*
 * Tests replies on the call detail page: attaching each media choice, deleting one, submitting,
 * and the listing refresh that follows; replying from a listing row or to a specific earlier
 * response; refused attachments; resolved calls and calls closed in the meantime; and back
 * navigation. The constructor and Dispose both restart the server host, so each test starts and
 * ends on a newly started store, which lets upload counts be exact. Files are generated into a
 * temp folder with content derived from their names. Results are read from the server store and
 * compared with the screen text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xamarin.Essentials;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    /// <summary>Replies on the call detail page; each test runs on a fresh server store and leaves a fresh one.</summary>
    [Collection("server")]
    public class ReplyTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory gives each test instance its own folder, which Dispose deletes.
        /// </summary>
        readonly string files = Directory.CreateTempSubdirectory("reply-files-").FullName;

        /// <summary>
        /// Stopping and starting the host resets the store before the test, so status changes and
        /// responses added by other tests are gone.
        /// </summary>
        public ReplyTests() { ServerHost.Stop(); ServerHost.Start(); }

        /// <summary>
        /// Restarting after the test leaves a newly started store for the other classes in the
        /// server collection.
        /// </summary>
        public void Dispose() { ServerHost.Stop(); ServerHost.Start(); Directory.Delete(files, true); }

        static Store Store => ServerHost.Current.Store;
        static Helpdesk Call(string id) => Store.Calls.First(c => c.HelpdeskID == id);

        string File(string name, int size = 16)
        {
            var path = Path.Combine(files, name);
            // Byte i is the name's first character plus i, truncated to a byte: for invoice.pdf,
            // 'i' is 105, so the bytes run 105, 106 and on, wrapping past 255 in large files such
            // as big.pdf.
            System.IO.File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(name[0] + i)).ToArray());
            return path;
        }

        // signs in as USER1 and finds the call in the listing
        static string Find(string helpdeskId)
        {
            Phone.SignIn();
            // Searching by the id leaves that call as row 1, which the tests then tap.
            return Phone.Do($"type serviceentry {helpdeskId}", "tap Search", "show");
        }

        static string Attach(string media, string path) => Phone.Do($"tap {AppResources.Attach}", $"tap {media}", path);

        [Fact]
        public void ReplyFromTheDetailPageUploadsEachMediaChoiceAndRefreshesTheListing()
        {
            var call = Call("HD1031");
            var before = Find(call.HelpdeskID);
            // Row 1 opens the call's detail page and Reply opens the form.
            Phone.Do("tap helpDeskItems 1", $"tap {AppResources.Reply}", "type responseDetail Taxes are still added twice");
            Assert.Contains("PROMPT", Attach(AppConstants.MediaCamera, File("photo.jpg")));
            Attach(AppConstants.MediaVideo, File("video.mp4"));
            Attach(AppConstants.MediaPickPhoto, File("picked.png"));
            Attach(AppConstants.MediaPickVideo, File("picked.3gp"));
            Attach(AppConstants.MediaDocument, File("invoice.pdf"));
            Attach(AppConstants.MediaAudio, File("voice.mp3"));
            // Each attachment is uploaded as soon as it is chosen, so six uploads exist before the
            // reply is submitted.
            Assert.Equal(6, Store.Uploads.Count);                                                    // SaveLocalAttachment
            Assert.Equal("application/pdf", Store.Uploads.Values.Single(u => u.Info.FileName == "invoice.pdf").Info.ContentType);

            var form = Phone.Do("tap Delete_Tapped", "show");                                      // the newest row: voice.mp3
            Assert.DoesNotContain("voice.mp3", form);
            Assert.Contains("invoice.pdf", form);
            Assert.Equal(5, Store.Uploads.Count);                                                    // DeleteLocalAttachment

            Assert.Contains($"ALERT {AppResources.HelpDesk}: {AppResources.Responsesubmittedsuccessfully}", Phone.Do($"tap {AppResources.Ok}"));
            // The new response is the store's last; it must belong to the call, carry the typed
            // text and the signed-in user, and own the five remaining files.
            var reply = Store.Responses.Last();
            Assert.Equal((call.Key, "Taxes are still added twice", "USER1"), (reply.HelpdeskKey, reply.Description, reply.UserCode));
            var attached = Store.Attachments.Where(a => a.ResponseKey == reply.Key).ToList();
            Assert.Equal(5, attached.Count);
            Assert.Equal(System.IO.File.ReadAllBytes(Path.Combine(files, "invoice.pdf")), attached.Single(a => a.FileName == "invoice.pdf").AttachmentContent);
            Assert.Contains("picked.3gp", attached.Select(a => a.FileName));
            // After the success alert the response list shows the new reply first, tagged User,
            // with the call's description and the reply text.
            Assert.Contains($"[1] {reply.ResponseDateTimeString} | User | {AppResources.ShortDescription} | {call.ShortDescription} | {AppResources.DetailedDescription} | Taxes", Phone.Do("answer OK", "show"));

            var listing = Phone.Do("back", "show");                                                  // RefreshContent
            Assert.StartsWith("HelpDeskListingPage", listing);
            // The listing fetched before the reply lacks the call's new response date and the
            // reloaded one shows it; RefreshContent is back to N once the listing has reloaded.
            Assert.DoesNotContain($"{call.SRResponseDate} | {call.DisplayStatus} | {call.HelpdeskID}", before);
            Assert.Contains($"{call.SRResponseDate} | {call.DisplayStatus} | {call.HelpdeskID}", listing);
            Assert.Equal("N", Preferences.Get(AppConstants.RefreshContent, string.Empty));
        }

        [Fact]
        public void ReplyIconOfAListingRowOpensTheReplyFormAndSubmits()
        {
            var call = Call("HD1027");
            Find(call.HelpdeskID);

            // The row's reply icon opens the detail page directly in the reply form.
            var form = Phone.Do("tap SRReply_tapped", "show");                                      // mode "Add"
            Assert.StartsWith("HelpDeskDetailPage", form);
            Assert.Contains("Editor #responseDetail", form);
            Phone.Do("type responseDetail It failed again tonight");
            // A .txt is accepted here, and its name is kept on the stored attachment.
            Attach(AppConstants.MediaDocument, File("run.txt"));
            Assert.Contains(AppResources.Responsesubmittedsuccessfully, Phone.Do($"tap {AppResources.Ok}"));

            var reply = Store.Responses.Last();
            Assert.Equal((call.Key, "It failed again tonight"), (reply.HelpdeskKey, reply.Description));
            Assert.Equal("run.txt", Store.Attachments.Single(a => a.ResponseKey == reply.Key).FileName);
        }

        [Fact]
        public void ReplyIconOfAResponseShowsItsFilesAndTiesTheReplyToIt()
        {
            var call = Call("HD1028");
            // The call's oldest response and its single attachment, read from the store, are what
            // the reply will be tied to.
            var oldest = Store.Responses.Where(r => r.HelpdeskKey == call.Key).OrderBy(r => r.ResponseDate).First();
            var file = Store.Attachments.Single(a => a.ResponseKey == oldest.Key);
            Find(call.HelpdeskID);
            Phone.Do("tap helpDeskItems 1");

            // The response's reply icon lists that response's files.
            Assert.Contains($"[1] {file.FileName}", Phone.Do("tap ListResponseReply_Tapped 3", "show"));   // row 3: the oldest response
            // Downloading prints OPEN with the local path and the content type; the bytes at the
            // captured path must equal the stored content.
            var opened = Regex.Match(Phone.Do("tap DownloadAttachment_Tapped"), @"OPEN (.+) \(text/plain\)");
            Assert.Equal(file.AttachmentContent, System.IO.File.ReadAllBytes(opened.Groups[1].Value));

            Phone.Do("type responseDetail The battery report is attached", $"tap {AppResources.Ok}");
            var reply = Store.Responses.Last();
            // OldResponseKey links the reply to the response whose icon was tapped.
            Assert.Equal((call.Key, oldest.Key), (reply.HelpdeskKey, reply.OldResponseKey));
            Assert.Contains($"[1] {reply.ResponseDateTimeString} | User", Phone.Do("answer OK", "show"));
        }

        [Fact]
        public void AttachmentOfAnotherTypeOrOverTheSizeLimitIsRefused()
        {
            Find("HD1031");
            Phone.Do("tap helpDeskItems 1", $"tap {AppResources.Reply}");

            // .exe is refused with the allowed-types message, its ';' separators shown as ','.
            Assert.Contains(AppResources.FileNotSupportedMessage.Replace("{0}", App.Configuration.AllowedFileTypes.Replace(';', ',')), Attach(AppConstants.MediaDocument, File("tool.exe")));
            Phone.Do("answer OK");
            // One megabyte over the configured limit: with a limit of 5 this is 6 × 1024 × 1024 =
            // 6,291,456 bytes.
            var big = File("big.pdf", (App.Configuration.AttachmentUploadSize + 1) * 1024 * 1024);
            Assert.Contains($"{AppResources.MaxAllowedFiles} {App.Configuration.AttachmentUploadSize}Mb", Attach(AppConstants.MediaDocument, big));
            // Neither refused file was uploaded, and the form shows no attachment list.
            Assert.Empty(Store.Uploads);
            Assert.DoesNotContain("#responseAttachmentItems", Phone.Do("answer OK", "show"));
        }

        [Fact]
        public void ReplyingToAResolvedCallAsksReopenOrCloseAndTheStatusFollows()
        {
            // The store must hold at least two resolved calls: the first is reopened and the
            // second closed.
            var resolved = Store.Calls.Where(c => c.Status.Code == AppConstants.ResolvedKey).ToList();
            foreach (var (call, answer, status) in new[] { (resolved[0], AppResources.Reopen, "E"), (resolved[1], AppResources.Close, AppConstants.CloseKey) })   // E: Reopen
            {
                Find(call.HelpdeskID);
                Phone.Do("tap helpDeskItems 1", $"tap {AppResources.Reply}", "type responseDetail Checked");

                // Replying to a resolved call asks first, naming the call id and offering Reopen
                // and Close.
                Assert.Contains($"ALERT {AppResources.HelpDesk}: {AppResources.ResolvedAlertMsg.Replace("{0}", call.HelpdeskID)} [{AppResources.Reopen}|{AppResources.Close}]", Phone.Do($"tap {AppResources.Ok}"));
                Assert.Contains(AppResources.Responsesubmittedsuccessfully, Phone.Do($"answer {answer}"));
                // The answer changes the call's status on the server, E for Reopen and the close
                // key for Close, and the reply is saved either way.
                Assert.Equal(status, call.Status.Code);
                Assert.Equal("Checked", Store.Responses.Last(r => r.HelpdeskKey == call.Key).Description);
            }
        }

        [Fact]
        public void ReplyToACallClosedMeanwhileIsRefusedByThePreValidation()
        {
            var call = Call("HD1031");
            Find(call.HelpdeskID);
            Phone.Do("tap helpDeskItems 1", $"tap {AppResources.Reply}", "type responseDetail Any news?");
            var responses = Store.Responses.Count;
            // The call is closed on the server after the form was opened, so only the check made
            // at submit can refuse it.
            call.Status = Store.RefCodes.First(r => r.Domain == "T_LT_HD_HEADER.HDH_STATUS" && r.Code == AppConstants.CloseKey);

            // The refusal names the call and its Closed status, and no response is added.
            Assert.Contains($"ALERT {AppResources.HelpDesk}: Service request {call.HelpdeskID} is Closed", Phone.Do($"tap {AppResources.Ok}"));
            Assert.Equal(responses, Store.Responses.Count);
            // Dismisses the alert, leaves the form with back and confirms discarding it; then
            // Reply on the detail page is refused as well and no form opens.
            Phone.Do("answer OK", "back", $"answer {AppResources.Ok}");
            Assert.Contains("is Closed", Phone.Do($"tap {AppResources.Reply}"));                     // AddReply_Command
            Assert.DoesNotContain("#responseDetail", Phone.Do("answer OK", "show"));
        }

        [Fact]
        public void BackClosesTheAttachPopupAndTheDrawerFirstThenReturnsToTheListing()
        {
            Find("HD1031");
            Phone.Do("tap helpDeskItems 1", $"tap {AppResources.Reply}", $"tap {AppResources.Attach}");

            // The hardware back closes the attach popup, and so does the navigation bar's back.
            Assert.DoesNotContain("#attachpopup", Phone.Do("back", "show"));
            Assert.DoesNotContain("#attachpopup", Phone.Do($"tap {AppResources.Attach}", "tap childback", "show"));    // the navigation bar's back
            // Settings opens the drawer in place of the form; back closes it and the form returns.
            Assert.Contains("Settings", Phone.Do("tap options", "show"));
            var drawer = Phone.Do("tap Settings", "show");
            Assert.Contains("#useragency", drawer);
            Assert.DoesNotContain("#responseDetail", drawer);
            Assert.Contains("#responseDetail", Phone.Do("back", "show"));
            Assert.Contains(AppResources.UnsaveDataAlert, Phone.Do("back"));                         // the open reply form asks first
            Assert.StartsWith("HelpDeskDetailPage", Phone.Do($"answer {AppResources.Ok}", "show"));
            // From the detail page, back returns to the listing, and so does the toolbar back.
            Assert.StartsWith("HelpDeskListingPage", Phone.Do("back", "show"));

            Phone.Do("tap helpDeskItems 1");
            Assert.StartsWith("HelpDeskListingPage", Phone.Do("tap childback", "show"));
        }
    }
}
