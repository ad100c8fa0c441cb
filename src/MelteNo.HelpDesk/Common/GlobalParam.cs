/*
 * Groups global display settings as unvalidated string auto-properties on a BaseCompositePoco:
 * default server, date format and delimiter, culture, theme and module access. All of them stay
 * null until something assigns them.
 */
namespace MelteNo.HelpDesk
{
    public class GlobalParam : BaseCompositePoco
    {
        

        public string DefaultServer
        {
            get;
            set;
        }
        public string DateFormat
        {
            get;
            set;
        }
        public string DateDelimiterFormat
        {
            get;
            set;
        }

        public string DefaultCulture
        {
            get;
            set;
        }

        public string DefaultTheme
        {
            get;
            set;
        }

        public string ModuleAccess
        {
            get;
            set;
        }


    }
}
