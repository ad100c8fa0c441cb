// Stand-in for Plugin.FilePicker: the document picker is the screen's prompt for a path; an empty answer cancels.
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath) { FilePath = filePath; }
        public string FilePath { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();
    }

    class FilePickerImplementation : IFilePicker
    {
        /// <summary>
        /// allowedTypes is ignored in this stub; the plugin limits the choice to those file types.
        /// </summary>
        public async Task<FileData> PickFile(string[] allowedTypes = null)
        {
            var path = await Screen.PromptAsync("Pick a file (path):");
            if (string.IsNullOrWhiteSpace(path)) return null;
            if (File.Exists(path)) return new FileData(Path.GetFullPath(path));
            Screen.Print("?? no such file: " + path);
            return null;
        }
    }
}
