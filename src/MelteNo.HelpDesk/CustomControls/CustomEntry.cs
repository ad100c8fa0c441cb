using Telerik.XamarinForms.Input;

namespace MelteNo.HelpDesk.CustomControls
{
    // The login page's entry: Telerik's RadEntry, which its own platform renderer draws without the native underline.
    public class CustomEntry : RadEntry
    {
    }
}
