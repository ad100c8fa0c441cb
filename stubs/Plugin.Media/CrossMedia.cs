// Stand-in for Plugin.Media: the camera and the gallery are the screen's prompt for a path. A photo or video taken
// is a copy of that file saved under the device's external storage (Pictures/, Movies/) with the option's Name;
// a picked one is the file itself. An empty answer cancels (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Custom = 4 }

    public enum VideoQuality { Medium = 1 }

    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; } = 100;
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; }
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public void Dispose() { }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsPickVideoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> PickVideoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        /// <summary>
        /// These five flags are always true in this stub; the plugin reports what the device's
        /// camera and gallery support.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsTakeVideoSupported => true;
        public bool IsPickPhotoSupported => true;
        public bool IsPickVideoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Take("Take a photo (path):", "Pictures", options);
        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Take("Take a video (path):", "Movies", options);
        /// <summary>
        /// The options are ignored here, so a picked photo is never resized or compressed the way
        /// the plugin would do it.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Pick("Pick a photo (path):");
        public Task<MediaFile> PickVideoAsync() => Pick("Pick a video (path):");

        static async Task<string> Ask(string question)
        {
            var path = await Screen.PromptAsync(question);
            if (string.IsNullOrWhiteSpace(path)) return null;
            if (File.Exists(path)) return Path.GetFullPath(path);
            Screen.Print("?? no such file: " + path);
            return null;
        }

        static async Task<MediaFile> Take(string question, string folder, StoreCameraMediaOptions options)
        {
            var source = await Ask(question);
            if (source == null) return null;
            var dir = Path.Combine(Screen.DeviceFolder, "storage", folder);
            Directory.CreateDirectory(dir);
            var name = string.IsNullOrEmpty(options?.Name) ? Path.GetFileNameWithoutExtension(source) : options.Name;
            var target = Path.Combine(dir, name + Path.GetExtension(source));
            // The file is copied unchanged, and compression, photo size and SaveToAlbum are
            // ignored; the plugin resizes and compresses the photo and can also save it to the
            // gallery.
            File.Copy(source, target, true);
            return new MediaFile(target);
        }

        static async Task<MediaFile> Pick(string question)
        {
            var source = await Ask(question);
            return source == null ? null : new MediaFile(source);
        }
    }
}
