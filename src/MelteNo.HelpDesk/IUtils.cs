/*
 * Lists the phone-side calls that the shared code needs. These cover creating folders for files,
 * pictures and videos; moving, saving, opening and deleting files; the device id; screen
 * resolution and orientation; app version and time zone; mime types per picker action; and native
 * alerts and toasts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace MelteNo.HelpDesk
{
    // The phone's own services; the platform head registers its implementation with DependencyService.
    public interface IUtils
    {
        string CreateDirectory();
        string CreateDirectoryForPictures();
        string CreateDirectoryForVideos();
        Task<string> MovePictures(string source, string destination);
        void CloseApplication();
        string GetDeviceId();
        Dictionary<string, int> Screenresolution();
        DeviceOrientation GetOrientation();
        void OpenFile(string url);
        Task<string> SaveFileAsync(byte[] content, string path, string filenamestring, bool IsopenFile);
        string VersionName();
        string GetTimeZone();
        void DeleteFile(string file);
        string[] MimeTypes(string action);
        Task<bool> CustomDisplayAlert(string title, string content, string positive, string negative);
        void ShowToastAlert(string message);
    }
}
