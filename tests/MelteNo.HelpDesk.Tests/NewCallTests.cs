/*
 * Exercises the new-call page opened from the listing's + button: the cascading lists of values,
 * saving a call with one attachment of each media choice, the required-field and attachment
 * checks, and back and drawer navigation. Each test instance makes its own temp folder for
 * generated files and deletes it in Dispose. Expected list contents are computed from the server
 * store's lists of values through Offers, and created calls, uploads and attachments are read back
 * from the same store. Tests share the store with the rest of the collection, so they locate their
 * own results by name, by keys taken before, or as the last call.
 */
using System;
using System.IO;
using System.Linq;
using HelpDeskServer;
using MelteNo.HelpDesk.Resx;
using Xunit;

namespace MelteNo.HelpDesk.Tests
{
    [Collection("server")]
    public class NewCallTests : IDisposable
    {
        static Store Store => ServerHost.Current.Store;
        /// <summary>
        /// A Guid-named folder per test instance, so this test's files cannot clash with leftovers
        /// from another; Dispose deletes it with its contents.
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "newcall-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(folder, true);

        // a file of the given size under this test's temp folder
        string NewFile(string name, int size = 100)
        {
            var path = Path.Combine(folder, name);
            var bytes = new byte[size];
            // Seeding Random with the size makes the content repeatable: the same size always
            // gives the same bytes, and doc.pdf's bytes are later compared with the stored
            // attachment.
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // signs in as USER1 and taps the listing's new-call button
        static string Open()
        {
            Phone.SignIn();
            return Phone.Do("tap +", "show");
        }

        /// <summary>
        /// Opens the attach popup, picks the media choice and answers the file chooser with the
        /// path; the returned text holds any prompt or alert.
        /// </summary>
        static string Attach(string choice, string path) => Phone.Do("tap " + AppResources.Attach, "tap " + choice, path);

        // what the autocomplete offers: the names of a list of values the choice before allows
        static string Offers(string list, Func<BaseMaster, bool> allowed) => "v " + string.Join(" | ", Store.Lov[list].Where(allowed).Select(b => b.DisplayName));

        [Fact]
        public void NewCallButtonOpensThePageWithTheCascadingListsOfValues()
        {
            var screen = Open();
            Assert.StartsWith("HelpDeskNewCallPage", screen);
            // A new call starts with status New and severity Normal already set.
            Assert.Contains("#status New", screen);
            Assert.Contains("#severity Normal", screen);

            Assert.Contains("#supportType " + Offers("SupportType", b => true), Phone.Do("tap supportType", "show"));
            // Each pick narrows the next list: applications whose CharValue1 is the support type
            // key ST1, modules of application AP1, categories of ST1, sub categories matching
            // application, module and category all together, and programs of module MD1.
            Assert.Contains("#application " + Offers("Application", b => b.CharValue1 == "ST1"), Phone.Do("pick supportType Application Support", "show"));
            Assert.Contains("#module " + Offers("Module", b => b.CharValue1 == "AP1"), Phone.Do("pick application Billing", "show"));
            Assert.Contains("#category " + Offers("Category", b => b.CharValue1 == "ST1"), Phone.Do("pick module Invoices", "show"));
            Assert.Contains("#subCategory " + Offers("SubCategory", b => b.CharValue1 == "AP1" && b.CharValue2 == "MD1" && b.CharValue3 == "CA1"), Phone.Do("pick category Error", "show"));
            Assert.Contains("#program " + Offers("Program", b => b.CharValue1 == "MD1"), Phone.Do("pick subCategory Screen error", "tap program", "show"));
            // a category picked with the module cleared offers no sub categories of the one before
            Assert.Contains("#subCategory v (no suggestions)", Phone.Do("type module ", "pick category Question", "show"));
        }

        [Fact]
        public void SaveCreatesTheCallWithItsAttachmentsAndTheListingShowsItFirst()
        {
            Open();
            // The short description ends with the folder's last six characters, so the new row can
            // be told apart from calls that earlier runs added to the shared store.
            Phone.Do("pick supportType Application Support", "pick application Billing", "pick module Invoices", "pick category Error",
                "pick subCategory Screen error", "pick nature Incident", "pick program Invoice Entry", "pick severity High",
                "type \"Short Description\" Invoice total wrong " + folder.Substring(folder.Length - 6), "type \"Detailed Description\" Total is 3.00 too high.");
            var doc = NewFile("doc.pdf");
            // The upload keys present beforehand, so the new uploads, and the camera photo among
            // them, can be picked out afterwards.
            var before = Store.Uploads.Keys.ToList();
            // Six attachments, one per media choice; only video.mp4 is 200 bytes. Each must answer
            // with a PROMPT.
            foreach (var (choice, path) in new[] { (AppConstants.MediaCamera, NewFile("photo.jpg")), (AppConstants.MediaVideo, NewFile("video.mp4", 200)),
                (AppConstants.MediaPickPhoto, NewFile("pick.png")), (AppConstants.MediaPickVideo, NewFile("clip.3gp")), (AppConstants.MediaDocument, doc),
                (AppConstants.MediaAudio, NewFile("sound.mp3")) })
                Assert.Contains("PROMPT", Attach(choice, path));
            // The camera photo's stored name is looked up by its .jpg extension among the new
            // uploads.
            var photo = Store.Uploads.Where(u => !before.Contains(u.Key)).Single(u => u.Value.Info.FileName.EndsWith(".jpg")).Value.Info.FileName;

            // The delete tap removes the photo, the first attachment; the remaining five renumber
            // so sound.mp3 becomes row 5, and the upload leaves the server store too.
            var removed = Phone.Do("tap DeleteAttachment_Tapped", "show");
            Assert.DoesNotContain(photo, removed);
            Assert.Contains("[5] sound.mp3", removed);
            Assert.DoesNotContain(Store.Uploads.Values, u => u.Info.FileName == photo);

            Assert.Contains(AppResources.ServiceRequestcreatedsuccess, Phone.Do("tap " + AppResources.Ok));
            // The new call is the store's last; its keys must match every pick, with status N and
            // severity H.
            var call = Store.Calls.Last();
            Assert.Equal(("USER1", "ST1", "AP1", "MD1", "PG1", "CA1", "SC02", "NA1", "N", "H", "Total is 3.00 too high."),
                (call.RequestUser.Code, call.SupportType.KeyString, call.Application.KeyString, call.Module.KeyString, call.Program.KeyString, call.Category.KeyString,
                call.SubCategory.KeyString, call.SupportNature.KeyString, call.Status.Code, call.Severity.Code, call.Description));
            var files = Store.Attachments.Where(a => a.HelpdeskKey == call.Key).ToList();
            // The video is compared by extension only, the other files by full name; the deleted
            // photo must be absent.
            Assert.Equal(new[] { ".mp4", "clip.3gp", "doc.pdf", "pick.png", "sound.mp3" }, files.Select(a => a.FileName.EndsWith(".mp4") ? ".mp4" : a.FileName).OrderBy(n => n));
            Assert.Equal(File.ReadAllBytes(doc), files.Single(a => a.FileName == "doc.pdf").AttachmentContent);

            var listing = Phone.Do("answer OK", "show");
            Assert.StartsWith("HelpDeskListingPage", listing);
            // After the success alert the listing returns with the new call as row 1.
            Assert.Contains($"| New | {call.HelpdeskID} | Short Description | {call.ShortDescription} |", listing.Split('\n').Single(l => l.Contains("[1] ")));
        }

        [Fact]
        public void SaveAndAttachChecksRaiseAlertsAndCreateNothing()
        {
            Open();
            // Counts taken before, to prove that neither the failed saves nor the refused
            // attachments added a call or an upload.
            int calls = Store.Calls.Count, uploads = Store.Uploads.Count;
            // The required message lists the fields in this order, each on its own line, inside
            // the alert before its buttons.
            var required = string.Concat(new[] { AppResources.SupportType, AppResources.Category, AppResources.SubCategory, AppResources.Nature,
                AppResources.Application, AppResources.Module, AppResources.ShortDescription }.Select(f => $"{f} - {AppResources.Required}\n"));
            Assert.Contains($"ALERT {AppResources.HelpDesk}: {required} [", Phone.Do("tap " + AppResources.Ok));
            // 241 characters exceed the 240-character limit.
            Assert.Contains($"{AppResources.ShortDescription} - {AppResources.MaxLength240Character}",
                Phone.Do("answer OK", "type \"Short Description\" " + new string('x', 241), "tap " + AppResources.Ok));

            // .exe is not among the configured types; the message lists them with each ';' shown
            // as ','.
            Assert.Contains(AppResources.FileNotSupportedMessage.Replace("{0}", App.Configuration.AllowedFileTypes.Replace(';', ',')),
                Attach(AppConstants.MediaDocument, NewFile("tool.exe")));
            // The file is one megabyte over the limit: shifting left by 20 multiplies by
            // 1,048,576, so a limit of 5 gives 6,291,456 bytes.
            Assert.Contains($"{AppResources.MaxAllowedFiles} {App.Configuration.AttachmentUploadSize}Mb",
                Attach(AppConstants.MediaDocument, NewFile("big.pdf", (App.Configuration.AttachmentUploadSize + 1) << 20)));
            // Neither refused file reaches the attachment list.
            Assert.DoesNotContain("#attachmentItems", Phone.Do("show"));
            Assert.Equal((calls, uploads), (Store.Calls.Count, Store.Uploads.Count));
        }

        [Fact]
        public void BackAsksBeforeReturningToTheListingAndSettingsOpensTheDrawer()
        {
            Open();
            // The toolbar back and the hardware back both ask about unsaved data; Cancel stays on
            // the page and Ok returns to the listing.
            Assert.Contains(AppResources.UnsaveDataAlert, Phone.Do("tap childback"));
            Assert.StartsWith("HelpDeskNewCallPage", Phone.Do("answer " + AppResources.Cancel, "show"));
            Assert.Contains(AppResources.UnsaveDataAlert, Phone.Do("back"));
            Assert.StartsWith("HelpDeskListingPage", Phone.Do("answer " + AppResources.Ok, "show"));

            // Settings in the options menu opens the drawer over the new-call page, which stays
            // current and shows the signed-in user's name.
            var drawer = Phone.Do("tap +", "tap options", "tap " + AppResources.Settings, "show");
            Assert.StartsWith("HelpDeskNewCallPage", drawer);
            Assert.Contains("Label #username \"Anna Berg\"", drawer);
        }
    }
}
