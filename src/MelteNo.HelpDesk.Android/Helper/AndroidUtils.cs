/*
 * Implements the app's IUtils service on Android. It creates folders under external storage named
 * after the app, moves and saves files, and hands files to other apps through view intents. It
 * also reads device facts and shows dialogs, toasts and status bar colours. Each directory method
 * and SaveFileAsync overwrites the shared static App._dir, and the instance field path keeps the
 * last directory string returned. SaveFileAsync calls OpenFile after writing, and
 * ChangePrimaryColor depends on GetCurrentWindow preparing the window first.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MelteNo.HelpDesk;
using MelteNo.HelpDesk.Droid.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Window = Android.Views.Window;

namespace MelteNo.HelpDesk.Droid.Helper
{
    public class AndroidUtils : IUtils
    {
        /// <summary>
        /// Last directory path produced by a directory method. While storage is unmounted, the
        /// methods return this field as it stands: empty on a fresh instance, or the folder from an
        /// earlier successful call.
        /// </summary>
        string path = string.Empty;

        /// <summary>
        /// Resolves the Config folder under the app's external storage folder, creating it if
        /// absent, and returns its path as a string.
        /// </summary>
        public string CreateDirectory()
        {
            try
            {
                // "mounted" is the state Android reports when external storage is readable and
                // writable; any other state skips directory work.
                if (!Android.OS.Environment.ExternalStorageState.Equals("mounted"))
                {
                    Console.WriteLine(Resx.AppResources.AppName, "No SDCARD");
                }
                else
                {
                    // For a storage root "/storage/emulated/0", this gives
                    // "/storage/emulated/0/<AppName>/Config". It replaces whatever App._dir held
                    // before.
                    App._dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + Java.IO.File.Separator + Resx.AppResources.AppName + Java.IO.File.Separator + "Config");
                    if (App._dir.Exists())
                    {
                        Console.WriteLine("enter", "clear");
                    }
                    else
                    {
                        // Directory.CreateDirectory also creates missing parents, so the app
                        // folder itself is made on first use. Java.IO.File's string form is its
                        // path.
                        System.IO.Directory.CreateDirectory($"{App._dir}");
                    }
                    // Convert.ToString on the Java file yields the same path string used to create
                    // the folder.
                    path = Convert.ToString(App._dir);
                }
                return path;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finishes the current activity and every activity beneath it in the task that shares its
        /// affinity, which closes the app's visible screens. A cast failure when Forms.Context is
        /// not an Activity is rethrown.
        /// </summary>
        public void CloseApplication()
        {
            try
            {
                ((Activity)Forms.Context).FinishAffinity();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as CreateDirectory but for the Pictures subfolder. On unmounted storage it
        /// falls through to the final return of the field.
        /// </summary>
        public string CreateDirectoryForPictures()
        {
            try
            {
                if (!Android.OS.Environment.ExternalStorageState.Equals("mounted"))
                {
                    Console.WriteLine(Resx.AppResources.AppName, "No SDCARD");
                }
                else
                {
                    App._dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + Java.IO.File.Separator + Resx.AppResources.AppName + Java.IO.File.Separator + "Pictures");
                    if (App._dir.Exists())
                    {
                        Console.WriteLine("enter", "clear");
                    }
                    else
                    {

                        System.IO.Directory.CreateDirectory($"{App._dir}");
                    }
                    return path = Convert.ToString(App._dir);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return path;
        }

        /// <summary>
        /// Same flow for the Videos subfolder, with the same fallback to the stored field when
        /// storage is not mounted.
        /// </summary>
        public string CreateDirectoryForVideos()
        {
            try
            {
                if (!Android.OS.Environment.ExternalStorageState.Equals("mounted"))
                {
                    Console.WriteLine(Resx.AppResources.AppName, "No SDCARD");
                }
                else
                {
                    App._dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + Java.IO.File.Separator + Resx.AppResources.AppName + Java.IO.File.Separator + "Videos");
                    if (App._dir.Exists())
                    {
                        Console.WriteLine("enter", "clear");
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory($"{App._dir}");
                    }
                    return path = Convert.ToString(App._dir);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return path;
        }

        /// <summary>
        /// Moves source into the destination folder and returns the resulting path. Example: source
        /// "/a/img.jpg" and destination "/b" yield "/b/img.jpg". There is no await, so the work
        /// runs synchronously before the task completes.
        /// </summary>
        public async Task<string> MovePictures(string source, string destination)
        {
            try
            {
                string filename = System.IO.Path.GetFileName(source);
                string Destinationpath = destination + "/";
                // True only when the source exists and does not already sit at the target path.
                // Moving a file onto itself would otherwise delete it.
                bool isOtherFile = System.IO.File.Exists(source) && System.IO.Path.GetFullPath(Destinationpath + filename) != System.IO.Path.GetFullPath(source);
                // An existing file at the target is removed first, because File.Copy without
                // overwrite throws when the target exists.
                if (isOtherFile && System.IO.File.Exists(Destinationpath + filename))
                {
                    System.IO.File.Delete(Destinationpath + filename);
                }
                destination = destination + "/";
                // If source is blank or missing, the result is just destination plus "/", for
                // example "/b/", and nothing is touched.
                if (!string.IsNullOrWhiteSpace(source) && System.IO.File.Exists(source))
                {
                    destination = destination + System.IO.Path.GetFileName(source);
                    // Copy-then-delete rather than a single move. When source equals target, the
                    // path is returned unchanged and no file operation runs.
                    if (isOtherFile)
                    {
                        System.IO.File.Copy(source, destination);
                        System.IO.File.Delete(source);
                    }
                }
                return destination;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the Settings.Secure ANDROID_ID value for this device.
        /// </summary>
        public string GetDeviceId()
        {
            return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        /// <summary>
        /// Throws on every call, so callers must not rely on it on Android.
        /// </summary>
        public Dictionary<string, int> Screenresolution()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rotation90 or Rotation270 of the default display counts as landscape; 0 and 180 count as
        /// portrait. Rotation is measured from the device's natural orientation, and any failure
        /// reports Portrait.
        /// </summary>
        public DeviceOrientation GetOrientation()
        {
            try
            {
                var windowManagerService = Android.App.Application.Context.GetSystemService("window");
                var windowManager = windowManagerService.JavaCast<IWindowManager>();
                var screenRotation = windowManager.DefaultDisplay.Rotation;
                var isLandscape = screenRotation == SurfaceOrientation.Rotation90 || screenRotation == SurfaceOrientation.Rotation270;

                return isLandscape == true ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            }
            catch (Exception)
            {
                return DeviceOrientation.Portrait;
            }
        }

        /// <summary>
        /// Launches a chooser to view the file at url, picking a MIME type from substrings of the
        /// path.
        /// </summary>
        public void OpenFile(string url)
        {
            try
            {
                Java.IO.File file = new Java.IO.File(url);
                Intent intent = new Intent(Intent.ActionView);
                Android.Net.Uri uri;
                uri = Android.Net.Uri.FromFile(file);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    uri = FileProvider.GetUriForFile(Forms.Context, Forms.Context.ApplicationContext.PackageName + ".fileprovider", file);
                }
                // The tests use Contains and run in order, so the first match wins. For example,
                // "report.docx" is caught here through ".doc", and "data.xlsx" is caught later
                // through ".xls".
                if (url.Contains(".doc") || url.Contains(".docx"))
                {
                    // Word document
                    intent.SetDataAndType(uri, "application/msword");
                }
                else if (url.Contains(".pdf"))
                {
                    // PDF file
                    intent.SetDataAndType(uri, "application/pdf");
                }
                else if (url.Contains(".ppt") || url.Contains(".pptx"))
                {
                    // Powerpoint file
                    intent.SetDataAndType(uri, "application/vnd.ms-powerpoint");
                }
                else if (url.Contains(".xls") || url.Contains(".xlsx") || url.Contains(".csv"))
                {
                    // Excel file
                    intent.SetDataAndType(uri, "application/vnd.ms-excel");
                }
                else if (url.Contains(".zip") || url.Contains(".rar"))
                {
                    // Archive file
                    intent.SetDataAndType(uri, "application/zip");
                }
                else if (url.Contains(".rtf"))
                {
                    // RTF file
                    intent.SetDataAndType(uri, "application/rtf");
                }
                else if (url.Contains(".wav") || url.Contains(".mp3"))
                {
                    // Audio file
                    intent.SetDataAndType(uri, url.Contains(".mp3") ? "audio/mpeg" : "audio/x-wav");
                }
                else if (url.Contains(".gif"))
                {
                    // GIF file
                    intent.SetDataAndType(uri, "image/gif");
                }
                else if (url.Contains(".jpg") || url.Contains(".jpeg") || url.Contains(".png") || url.Contains(".bmp"))
                {
                    // Image file
                    intent.SetDataAndType(uri, url.Contains(".png") ? "image/png" : url.Contains(".bmp") ? "image/bmp" : "image/jpeg");
                }
                else if (url.Contains(".txt"))
                {
                    // Text file
                    intent.SetDataAndType(uri, "text/plain");
                }
                else if (url.Contains(".3gp") || url.Contains(".mpg") || url.Contains(".mpeg") || url.Contains(".mpe") || url.Contains(".mp4") || url.Contains(".avi") || url.Contains(".flv") || url.Contains(".wmv") || url.Contains(".svi") || url.Contains(".3g2") || url.Contains(".m4v"))
                {
                    // Video files
                    intent.SetDataAndType(uri, "video/*");
                }
                else
                {
                    // Unknown extensions let the chooser offer any app that accepts a generic view
                    // intent.
                    intent.SetDataAndType(uri, "*/*");
                }
                // NewTask lets the activity start from a context that may not be an Activity.
                intent.AddFlags(ActivityFlags.NewTask);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    // Grants the receiving app access to the FileProvider URI. Without this, it
                    // cannot open the content URI.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                    intent.AddFlags(ActivityFlags.NoHistory);
                }
                Forms.Context.StartActivity(Intent.CreateChooser(intent, "Choose an Application:"));
            }
            catch (Exception e)
            {
                // Failures, such as no app being able to handle the intent, are shown as an alert
                // instead of being thrown.
                Global.CommonAlertAsync(e.Message);
            }
        }

        /// <summary>
        /// Writes content to the app's root folder on external storage and optionally opens it. The
        /// path argument is ignored and replaced with that folder. The method returns an empty
        /// string on success.
        /// </summary>
        public async Task<string> SaveFileAsync(byte[] content, string path, string filenamestring, bool IsopenFile)
        {
            try
            {
                // Slashes become underscores so the name cannot point into subfolders. For
                // example, "a/b.pdf" is saved as "a_b.pdf".
                filenamestring = filenamestring.Replace('/', '_');
                App._dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + Java.IO.File.Separator + Resx.AppResources.AppName);
                if (App._dir.Exists())
                {
                    Console.WriteLine("enter", "clear");
                }
                else
                {

                    System.IO.Directory.CreateDirectory($"{App._dir}");
                }
                path = Convert.ToString(App._dir);

                filenamestring = System.IO.Path.Combine(path, filenamestring);
                // Any existing file with the same name is deleted so the new bytes fully replace
                // it.
                if (System.IO.File.Exists(filenamestring))
                {
                    System.IO.File.Delete(filenamestring);
                }
                // The using block closes the stream after the write, before OpenFile hands the
                // file to another app.
                using (var output = new Java.IO.FileOutputStream(filenamestring))
                {
                    await output.WriteAsync(content);
                }
                if (IsopenFile == true)
                    OpenFile(filenamestring);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads versionName from the app's own package info; flags 0 request no extra data.
        /// </summary>
        public string VersionName()
        {
            Context context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        /// <summary>
        /// Sums attachment sizes in megabytes. For example, 1,572,864 bytes gives 1572864 / 1024 /
        /// 1024 = 1.5.
        /// </summary>
        public double FileSize(List<FileAttachment> attachments)
        {
            double _size = 0;
            try
            {
                foreach (var s in attachments)
                {
                    // Java's File.Length returns 0 for a path that does not exist, so missing
                    // files add nothing instead of failing.
                    long filesize = new Java.IO.File(s.Path).Length();
                    _size += filesize / 1024.00 / 1024.00;
                }
                return _size;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null list or null path, makes the total 0 and discards
                // the partial sum.
                return 0;
            }
        }

        /// <summary>
        /// Returns an empty string on Android.
        /// </summary>
        public string GetTimeZone()
        {
            return string.Empty;
        }

        /// <summary>
        /// Deletes the file if it exists; a missing file is a no-op, and other errors propagate.
        /// </summary>
        public void DeleteFile(string file)
        {
            try
            {
                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Shows a non-cancelable native dialog whose OK button only dismisses it. If building or
        /// showing fails, only the message is shown through the shared alert helper.
        /// </summary>
        public void ShowAlert(string title, string message)
        {
            try
            {
                var dialog = new AlertDialog.Builder(Forms.Context, Resource.Style.Theme_Holo_Dialog_Alert).Create();
                dialog.SetTitle(title);
                dialog.SetIcon(Resource.Drawable.helpdesk);
                dialog.SetMessage(message);
                dialog.SetCancelable(false);
                dialog.SetButton("OK", (c, ev) => { });
                dialog.Show();
            }
            catch (Exception)
            {
                Global.CommonAlertAsync(message);
            }
        }

        /// <summary>
        /// Sets the status bar to colorvalue on the UI thread, which window changes require.
        /// ParseColor accepts forms such as "#RRGGBB". A bad value throws inside the posted action,
        /// outside this try block.
        /// </summary>
        public void ChangePrimaryColor(string colorvalue)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var window = GetCurrentWindow();
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                    {
                        // LightStatusBar switches status bar icons to a dark tint so they stay
                        // readable on a light colour.
                        window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                        window.SetStatusBarColor(Android.Graphics.Color.ParseColor(colorvalue));
                    }
                    else
                    {

                        window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                        // Below API 23, the colour is applied only above API 19.
                        if ((int)Android.OS.Build.VERSION.SdkInt > 19)
                        {
                            window.SetStatusBarColor(Android.Graphics.Color.ParseColor(colorvalue));
                        }
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Gets the window of the activity tracked by the CrossCurrentActivity plugin. It prepares
        /// the window so a status bar colour can take effect.
        /// </summary>
        public Window GetCurrentWindow()
        {
            Window window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            try
            {
                // SetStatusBarColor only shows when the window draws system bar backgrounds and
                // the status bar is not translucent. Errors here are ignored, and the window is
                // still returned.
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }
            catch (Exception)
            {
            }
            return window;
        }

        /// <summary>
        /// Returns the MIME types a picker should accept for "Document" or "Audio". The match is
        /// exact and case-sensitive, and any other action yields null.
        /// </summary>
        public string[] MimeTypes(string action)
        {
            string[] mimeTypes = null;
            try
            {
                if (action == "Document")
                    mimeTypes = new String[] { "application/msword", "application/pdf", "application/vnd.openxmlformats", "text/plain", "application/vnd.oasis.opendocument.text", "application/vnd.oasis.opendocument.spreadsheet", "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/xml", "text/xml", "application/EDI-X12", "application/EDIFACT", "message/rfc822", "application/eml", "application/zip", "application/rtf", "application/octet-stream", "text/rtf", "application/x-rar-compressed", "application/excel", "text/csv", "application/CSV", "text/x-csv" };
                else if (action == "Audio")
                    mimeTypes = new String[] { "audio/mpeg", "audio/x-wav", "audio/mp4", "audio/webm", "audio/wav" };
                else
                    mimeTypes = null;
            }
            catch (Exception ex)
            {
                mimeTypes = null;
            }
            return mimeTypes;
        }

        /// <summary>
        /// Shows a two-button, non-cancelable dialog and returns a task that completes with true
        /// for the positive button and false for the negative one. The task is returned at once;
        /// the dialog is shown later on the UI thread.
        /// </summary>
        public Task<bool> CustomDisplayAlert(string title, string content, string positive, string negative)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            var builder = new Android.App.AlertDialog.Builder(Forms.Context);
            builder.SetTitle(title);
            builder.SetMessage(content);
            builder.SetCancelable(false);
            builder.SetPositiveButton(positive, delegate (object senderAlert, DialogClickEventArgs args) { tcs.SetResult(true); });
            builder.SetNegativeButton(negative, delegate (object sender, DialogClickEventArgs e) { tcs.SetResult(false); });
            Device.BeginInvokeOnMainThread(() =>
            {
                builder.Show();
            });
            return tcs.Task;
        }

        /// <summary>
        /// Shows a short toast with a dark background tint and white text, centred horizontally and
        /// offset 100 pixels up from the bottom. This depends on the toast having a default view
        /// containing the standard message TextView.
        /// </summary>
        public void ShowToastAlert(string message)
        {
            Toast toast = Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short);
            toast.View.Background.SetColorFilter(Android.Graphics.Color.ParseColor("#1d1d1e"), PorterDuff.Mode.SrcIn);
            TextView text = (TextView)toast.View.FindViewById(Android.Resource.Id.Message);
            text.SetTextColor(Android.Graphics.Color.White);
            toast.SetGravity(GravityFlags.CenterHorizontal | GravityFlags.Bottom, 0, 100);
            toast.Show();
        }

    }

    /// <summary>
    /// Static holders shared across the app. _dir is overwritten by each AndroidUtils directory or
    /// save call, so it reflects only the latest one.
    /// </summary>
    public static class App
    {
        public static Java.IO.File _file;
        public static Java.IO.File _dir;
        public static Bitmap bitmap;
    }
}
