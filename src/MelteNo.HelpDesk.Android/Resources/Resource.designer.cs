// Stands in for the Resource class that aapt generates from Resources/ at build time (Debian's aapt cannot build
// here: it needs the Android platform's android.jar, which no Debian package ships). One id per resource, numbered
// as aapt numbers them (0x7fTTNNNN: package, type, entry).
namespace MelteNo.HelpDesk.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int helpdesk = 0x7f020000;
        }

        public partial class Style
        {
            public const int Theme_Holo_Dialog_Alert = 0x7f030000;
        }

        public partial class Xml
        {
            public const int file_paths = 0x7f040000;
        }
    }
}
