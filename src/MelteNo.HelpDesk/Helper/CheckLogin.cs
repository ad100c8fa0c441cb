using System;
using System.Threading.Tasks;
using MelteNo.HelpDesk.Resx;
using Xamarin.Essentials;

namespace MelteNo.HelpDesk.Helper
{
    // Automatic sign-in: is the saved token still accepted by the server?
    public static class CheckLogin
    {
        // "Success" when valid; otherwise the text to show ("Unauthorized" sends the user to the login page).
        public static async Task<string> IsTokenValidOrNot()
        {
            try
            {
                // When offline, this returns the network text rather than "Unauthorized", so a
                // lost connection is not treated as a rejected token.
                if (!Global.HasConnectivity)
                    return AppResources.Networkfailedmsg;
                // The token is an empty string if none was ever saved.
                return await App.ServiceManager.ValidateToken(Preferences.Get("Token", string.Empty)) ? "Success" : "Unauthorized";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
