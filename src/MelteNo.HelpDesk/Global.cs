/*
 * Gathers app-wide static helpers: a connectivity check, loading the embedded XML configuration,
 * turning API messages into alert text and showing it, and building a device descriptor. It also
 * holds a size-capped log file, media capture options, attachment icon and type checks, and the
 * loading of LOV data. The helpers share state only through App: LoadXML sets App.Configuration,
 * which ValidateAttachment reads later, and LoadLovDetails stores its result in
 * App.LovCommonDomain. Error text flows from ValidateErrorString into CommonAlertAsync, which
 * queues every alert on the main thread.
 */
using MelteNo.HelpDesk.Resx;
using Newtonsoft.Json;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MelteNo.HelpDesk
{
    public class Global
    {
        static Stopwatch stopWatch = new Stopwatch();
        static string usertype = string.Empty;
        static string lovTime;

        /// <summary>
        /// Check for Internet Connection
        /// </summary>
        public static bool HasConnectivity
        {
            get
            {
                // Any access level other than None counts as connected, including Local and
                // ConstrainedInternet, so true does not guarantee the server is reachable.
                return Connectivity.NetworkAccess != NetworkAccess.None;
            }
        }

        /// <summary>
        /// Read Configuration Details
        /// </summary>
        public static async void LoadXML()
        {
            // The method is async void, so callers cannot await it and errors never surface.
            // Everything before the first await runs synchronously, so App.Configuration is
            // already set when the call returns, provided loading succeeded.
            try
            {
                // The resource name must match the embedded Config.xml exactly. Otherwise the
                // stream is null and StreamReader throws; the catch swallows the exception, and
                // both the configuration and the permission step are skipped.
                using (StreamReader stream = new StreamReader(typeof(Global).GetTypeInfo().Assembly.GetManifestResourceStream("MelteNo.HelpDesk.Config.xml")))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Config));
                    App.Configuration = (Config)serializer.Deserialize(stream);
                }

                // Storage permission is requested only when not already granted, and a refusal is
                // not reported to the caller.
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                    status = results[Permission.Storage];
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Common Alert for handling the common error messages
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public async static Task CommonAlertAsync(string content)
        {
            try
            {
                // Null or empty content shows nothing. The returned task completes once the UI
                // work is queued, not when the user dismisses the alert.
                if (!string.IsNullOrEmpty(content))
                {

                    // Only the exact, case-sensitive text "Unauthorized" replaces the whole page
                    // stack with a new LoginPage instead of showing an alert.
                    if (content == "Unauthorized")
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.Current.MainPage = new NavigationPage(new LoginPage());
                        });

                        return;
                    }

                    // That phrase is the standard AggregateException message. ToUpper makes the
                    // match case-insensitive, and such text is replaced by the generic ErrorTitle
                    // resource instead of being shown raw.
                    if (content.ToUpper().Contains("ONE OR MORE ERRORS OCCURRED"))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.HelpDesk, AppResources.ErrorTitle, AppResources.Ok);
                        });

                        return;
                    }

                    Device.BeginInvokeOnMainThread(async () =>
                     {
                         await App.Current.MainPage.DisplayAlert(AppResources.HelpDesk, content, AppResources.Ok);
                     });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds the error text from the messages returned by the API
        /// </summary>
        /// <param name="messages"></param>
        /// <returns></returns>
        public static string ValidateErrorString(IList<Message> messages)
        {
            // Joins every message whose Display is true, separated by blank lines. A message with
            // both fields contributes Information then Solution; otherwise it contributes
            // whichever field is non-empty. Example: displayed messages {Information "A", Solution
            // "B"} and {Information "C"} give "A\n\nB\n\nC".
            try
            {
                string error = string.Empty;
                //Validating the Error messages from API
                foreach (Message message in messages)
                {
                    if (message.Display == true)
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            error += "\n\n";
                        }
                        if (!string.IsNullOrEmpty(message.Solution) && !string.IsNullOrEmpty(message.Information))
                        {
                            error += message.Information + "\n\n" + message.Solution;
                        }
                        else
                        {
                            error += !string.IsNullOrEmpty(message.Solution) ? message.Solution : message.Information;
                        }
                    }
                }

                // When the first message's Information is "N" and nothing displayable was
                // produced, a generic message keeps the alert from being blank. An empty list
                // makes messages[0] throw, and a null list fails the loop; both land in the catch
                // and return an empty string, which CommonAlertAsync ignores.
                if (messages[0].Information == "N" && string.IsNullOrEmpty(error))
                {
                    error = AppResources.SomethingWentWrongMsg;
                }

                return error;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Device Information
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static PushNotification DeviceInformation(string action)
        {
            // Takes a snapshot at call time. UserCode and Token come from Preferences and default
            // to empty strings, and the timestamp is UTC. DeviceVersion and OSVersion both take
            // DeviceInfo.VersionString, ClientID and UserTag both take App.PlayerID, and action
            // becomes ActiveStatus.
            var notification = new PushNotification
            {
                UserCode = Preferences.Get("UserCode", string.Empty),
                DeviceVersion = DeviceInfo.VersionString,
                DeviceType = Xamarin.Essentials.DeviceInfo.DeviceType.ToString(),
                OSVersion = Xamarin.Essentials.DeviceInfo.VersionString,
                Language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                TimeZone = System.TimeZoneInfo.Local.Id,
                TimeStamp = DateTime.UtcNow,
                ApplicationMode = "m",
                ApplicationName = "HELPDESK",
                ApplicationModule = "HELPDESK",
                ActiveStatus = action,
                Token = Preferences.Get("Token", string.Empty),
                ClientID = App.PlayerID,
                UserTag = App.PlayerID
            };
            return notification;
        }

        /// <summary>
        /// Write log file
        /// </summary>
        /// <param name="logstring"></param>
        public static void WriteLog(string logstring)
        {
            try
            {

                // The log folder comes from the IUtils dependency service, so a platform
                // registration must exist; without one, the failure is caught and nothing is
                // written.
                var fileName = Path.Combine(DependencyService.Get<IUtils>().CreateDirectory(), "Log.txt");
                if (File.Exists(fileName))
                {
                    FileInfo logFileinfo = new FileInfo(fileName);

                    // Caps the file at 1 MiB by deleting it and restarting with only the new
                    // entry. Example: 1,100,000 bytes / 1024 / 1024 ≈ 1.05 > 1 resets the file,
                    // while exactly 1,048,576 bytes gives 1.0 and still appends.
                    if ((logFileinfo.Length / 1024d) / 1024d > 1)
                    {
                        File.Delete(fileName);
                        File.WriteAllText(fileName, logstring);
                        return;
                    }

                    string logAllString = System.IO.File.ReadAllText(fileName) + "\n" + logstring;
                    File.WriteAllText(fileName, logAllString);
                }
                else
                    File.WriteAllText(fileName, logstring);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// File size calculation
        /// </summary>
        /// <param name="attachments"></param>
        /// <returns></returns>
        public static double FileSize(List<FileAttachment> attachments)
        {
            // Sums the sizes in MiB of the files at each attachment's Path. Example: files of
            // 524,288 and 1,572,864 bytes give 0.5 + 1.5 = 2.0. A missing file, a null Path or a
            // null list throws, and the whole result becomes 0, dropping any partial sum.
            double filesize = 0;
            try
            {
                foreach (var attachment in attachments)
                {
                    var fileInfo = new FileInfo(attachment.Path);
                    long size = fileInfo.Length;
                    filesize += (size / 1024d) / 1024d;
                }
                return filesize;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Camera Options
        /// </summary>
        /// <returns></returns>
        public static StoreCameraMediaOptions CameraMediaOption()
        {
            // Names the photo from local time to the second, year first, so two captures within
            // the same second get the same name.
            string photoName = DateTime.Now.ToString("yyyyMMddHHmmss");
            // CustomPhotoSize takes effect only because PhotoSize is Custom; PickMediaOptions uses
            // the same 70 and 40, so captured and picked photos are scaled alike.
            var options = new StoreCameraMediaOptions
            {
                Name = photoName,
                CompressionQuality = 40,
                PhotoSize = PhotoSize.Custom,
                CustomPhotoSize = 70,
                SaveToAlbum = true
            };
            return options;
        }

        /// <summary>
        /// Video Options
        /// </summary>
        /// <returns></returns>
        public static StoreVideoOptions VideoOptions()
        {
            // Video names put the day first, unlike photo names, so the two kinds do not sort by
            // name in the same order.
            string videoName = DateTime.Now.ToString("ddMMyyyyHHmmss");
            var options = new StoreVideoOptions
            {
                Name = videoName,
                CompressionQuality = 40,
                Quality = VideoQuality.Medium,
                SaveToAlbum = true
            };
            return options;
        }

        /// <summary>
        /// Pick Media Options
        /// </summary>
        /// <returns></returns>
        public static PickMediaOptions PickMediaOptions()
        {
            var options = new PickMediaOptions
            {
                PhotoSize = PhotoSize.Custom,
                CustomPhotoSize = 70,
                CompressionQuality = 40
            };
            return options;
        }

        /// <summary>
        /// Attachment Extension Image
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isNew"></param>
        /// <returns></returns>
        public static string ExtensionImage(string path, bool isNew)
        {
            // Matches on the lower-cased extension including its dot, so "Report.PDF" with isNew
            // true yields "ic_pdf_new.png". A missing or unlisted extension falls through to the
            // ic_others images. A null or empty path makes FileInfo throw, and nothing here
            // catches that.
            FileInfo fileInfo = new FileInfo(path);
            string extension = fileInfo.Extension.ToLower();

            if (extension == ".pdf")
            {
                return !isNew ? "ic_pdf.png" : "ic_pdf_new.png";
            }
            if (extension == ".doc" || extension == ".docx" || extension == ".odt" || extension == ".ods")
            {
                return !isNew ? "ic_doc.png" : "ic_doc_new.png";
            }
            if (extension == ".edi")
            {
                return !isNew ? "ic_edi.png" : "ic_edi_new.png";
            }
            if (extension == ".eml")
            {
                return !isNew ? "ic_eml.png" : "ic_eml_new.png";
            }
            if (extension == ".rtf")
            {
                return !isNew ? "ic_rtf.png" : "ic_rtf_new.png";
            }
            if (extension == ".zip")
            {
                return !isNew ? "ic_zip.png" : "ic_zip_new.png";
            }
            if (extension == ".xml")
            {
                return !isNew ? "ic_xml.png" : "ic_xml_new.png";
            }
            if (extension == ".txt")
            {
                return !isNew ? "ic_txt.png" : "ic_txt_new.png";
            }
            if (extension == ".xls" || extension == ".xlsx")
            {
                return !isNew ? "ic_excel.png" : "ic_excel_new.png";
            }
            if (extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".bmp")
            {
                return !isNew ? "ic_attach_old.png" : "ic_attach_new.png";
            }
            if (extension == ".webm" || extension == ".mpg" || extension == ".mp2" || extension == ".mpeg" || extension == ".mp4" || extension == ".avi" || extension == ".wmv" || extension == ".mov" || extension == ".flv" || extension == ".3gp")
            {
                return !isNew ? "ic_video.png" : "ic_video_new.png";
            }

            return !isNew ? "ic_others.png" : "ic_others_new.png";

        }

        /// <summary>
        /// Common Attachment Validation
        /// </summary>
        /// <returns></returns>
        public static bool ValidateAttachment(FileAttachment attachment)
        {
            try
            {
                // Reads App.Configuration, so LoadXML must have succeeded first; otherwise the
                // null reference lands in the catch and every file is rejected.
                string[] types = App.Configuration.AllowedFileTypes.Split(';');
                FileInfo fileInfo = new FileInfo(attachment.Path);
                string extension = fileInfo.Extension.ToLower();

                // Passes when the extension contains any configured entry as a substring; for
                // example, with ".pdf;.jpg" a ".pdf" file passes. Entries are compared as written
                // while the extension is lower-cased, so ".PDF" in the configuration never
                // matches. An empty entry, such as one left by a trailing ";", is contained in
                // every string and lets any file through.
                if (types.Any(extension.Contains))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public static async Task LoadLovDetails()
        {
            try
            {
                // Requests only the user master and response template lists, plus the support
                // group executive and location agent lists when App.UserMode is "U"; the remaining
                // master lists are switched off explicitly.
                CommonDomain commonDomain = new CommonDomain();
                commonDomain.HasApplicationMasterLov = false;
                commonDomain.HasCategoryMasterLov = false;
                commonDomain.HasProgramMasterLov = false;
                commonDomain.HasSubCategoryMasterLov = false;
                commonDomain.HasSupportGroupMasterLov = false;
                commonDomain.HasSupportNatureMasterLov = false;
                commonDomain.HasSupportTypeMasterLov = false;
                commonDomain.HasModuleMasterLov = false;

                commonDomain.HasUserMasterLov = true;
                commonDomain.HasResponseTemplateLov = true;

                commonDomain.UserType = App.UserMode;
                commonDomain.HasSupportGroupExecutiveLov = App.UserMode == "U" ? true : false;
                commonDomain.HasLocationAgentLov = App.UserMode == "U" ? true : false;

                if (Global.HasConnectivity)
                {
                    var result = await App.ServiceManager.GetLovData(commonDomain);
                    if (result != null)
                    {
                        // With no connectivity, a null result, or a first message whose
                        // Information is "N", App.LovCommonDomain keeps its previous value. Only
                        // the "N" case shows the error text.
                        if (result.Messages.Count > 0 && result.Messages[0].Information == "N")
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(result.Messages));
                            return;
                        }

                        App.LovCommonDomain = result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed request, is shown through CommonAlertAsync,
                // which turns an AggregateException-style message into the generic error title.
                await Global.CommonAlertAsync(ex.Message);
            }
        }
    }
}
