using MelteNo.HelpDesk.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using MelteNo.HelpDesk.Models;
using Xamarin.Essentials;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskTapPage : ContentPage
    {
    }
}
