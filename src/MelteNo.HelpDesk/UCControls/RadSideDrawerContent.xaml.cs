/*
 * Shows the signed-in user's name and agency in a side drawer, and lets the user turn push
 * notifications on or off, switch the language between English and Chinese, clear a server cache,
 * open notification history and log out. The constructor reads stored preferences to set the
 * notification switch, the OneSignal subscription and the language highlight, and the tap handlers
 * write those preferences back. The language and cache actions end by pushing a new listing page,
 * and logout pushes the login page. The two cache handlers share the IsClicked flag, so the cache
 * panel cannot be toggled or the refresh rerun while a refresh is still awaiting the server.
 */
using Com.OneSignal;
using MelteNo.HelpDesk.Resx;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk.UCControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadSideDrawerContent : StackLayout
    {
        /// <summary>
        /// Set while RefreshClearCache_Tapped is awaiting the server; Clearcache_Tapped and
        /// RefreshClearCache_Tapped both ignore taps while it is true.
        /// </summary>
        bool IsClicked = false;
        /// <summary>
        /// Bindable so a host page can show or hide the notification history row through binding.
        /// IsNotificationHistoryVisibleChanged pushes each new value to that row, and the default
        /// is hidden.
        /// </summary>
        public static readonly BindableProperty IsNotificationHistoryVisibleProperty = BindableProperty.Create(
            propertyName: "IsNotificationHistoryVisible",
            returnType: typeof(bool),
            declaringType: typeof(RadSideDrawerContent),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: IsNotificationHistoryVisibleChanged);

        /// <summary>
        /// Raised by NotificationHistoryTapped with the tapped element as sender, so the host page
        /// decides what to do.
        /// </summary>
        public event EventHandler NotificationClicked;
        public RadSideDrawerContent()
        {
            // Any exception during setup, including one from InitializeComponent, is swallowed, so
            // the drawer can appear only partly initialised.
            try
            {
                InitializeComponent();
                username.Text = Preferences.Get("LoggedInUserName", string.Empty);
                useragency.Text = Preferences.Get("DisplayAgency", string.Empty);
                // A missing Notification preference counts as enabled, so a first run subscribes
                // to OneSignal; any stored value other than "Y" unsubscribes.
                if (Preferences.Get("Notification", string.Empty) == "Y"
                    || string.IsNullOrEmpty(Preferences.Get("Notification", string.Empty)))
                {
                    OneSignal.Current.SetSubscription(true);
                    notificationswitch.IsToggled = true;
                }
                else
                {
                    OneSignal.Current.SetSubscription(false);
                    notificationswitch.IsToggled = false;
                }
                // Uses the same default rule: an empty value or "en" shows English, and any other
                // stored value, such as "zh", shows Chinese.
                if (Preferences.Get("Language", string.Empty) == "en" ||
                    string.IsNullOrEmpty(Preferences.Get("Language", string.Empty)))
                {
                    languageText.Text = "English";
                    englishDefault.IsVisible = true;
                    chineseDefault.IsVisible = false;
                    englishText.TextColor = Color.FromHex("#1D529B");
                    chineseText.TextColor = Color.Black;
                }
                else
                {
                    languageText.Text = "中文";
                    englishDefault.IsVisible = false;
                    chineseDefault.IsVisible = true;
                    englishText.TextColor = Color.Black;
                    chineseText.TextColor = Color.FromHex("#1D529B");
                }
            }
            catch (Exception)
            {
            }
        }
        private void Language_Tapped(object sender, EventArgs e)
        {
            // Opens or closes the language options and turns the arrow to match: 180 degrees when
            // open, back to 0 when closed, over 250 ms.
            languageselect.IsVisible = !languageselect.IsVisible;
            if (languageselect.IsVisible)
            {
                iconright.RotateTo(180, 250, null);
            }
            else
            {
                iconright.RotateTo(0, 250, null);
            }
        }

        private async void EnglishLanguage_Tapped(object sender, EventArgs e)
        {
            // Acts only when English is not already shown, judged by the label text.
            if (languageText.Text != "English")
            {
                var netLanguage = "en";
                // The culture is switched before the alert, so the confirmation text appears in
                // the target language.
                AppResources.Culture = new CultureInfo(netLanguage);
                bool changelanguage = await Application.Current.MainPage.DisplayAlert(AppResources.HelpDesk, AppResources.languagealertmsg,
                                               AppResources.Ok, AppResources.Cancel);
                if (changelanguage)
                {
                    AppResources.Culture = new CultureInfo(netLanguage);
                    Preferences.Set("Language", netLanguage);
                    // Pushing a new listing page rebuilds its text under the new culture. This
                    // drawer's own labels are not updated here.
                    await Navigation.PushAsync(new HelpDeskListingPage(false));
                }
                else
                {
                    // On cancel, the culture and the stored preference go back to Chinese, the
                    // language that was shown.
                    netLanguage = "zh";
                    AppResources.Culture = new CultureInfo(netLanguage);
                    Preferences.Set("Language", netLanguage);
                }
            }

        }

        /// <summary>
        /// Mirrors EnglishLanguage_Tapped with "zh" and "en" swapped, so cancelling here goes back
        /// to English.
        /// </summary>
        async private void chineseLanguage_Tapped(object sender, EventArgs e)
        {
            if (languageText.Text != "中文")
            {
                var netLanguage = "zh";
                AppResources.Culture = new CultureInfo(netLanguage);
                bool changelanguage = await Application.Current.MainPage.DisplayAlert(AppResources.HelpDesk, AppResources.languagealertmsg,
                                                              AppResources.Ok, AppResources.Cancel);
                if (changelanguage)
                {
                    AppResources.Culture = new CultureInfo(netLanguage);
                    Preferences.Set("Language", netLanguage);
                    await Navigation.PushAsync(new HelpDeskListingPage(false));
                }
                else
                {
                    netLanguage = "en";
                    AppResources.Culture = new CultureInfo(netLanguage);
                    Preferences.Set("Language", netLanguage);
                }
            }

        }

        private void Clearcache_Tapped(object sender, EventArgs e)
        {
            if (!IsClicked)
            {
                // Uses the same open and rotate pattern as the language panel, with the cache
                // panel and its own arrow.
                clearcache.IsVisible = !clearcache.IsVisible;
                if (clearcache.IsVisible)
                {
                    iconrightclear.RotateTo(180, 250, null);
                }
                else
                {
                    iconrightclear.RotateTo(0, 250, null);
                }
            }
        }

        private async void RefreshClearCache_Tapped(object sender, EventArgs e)
        {
            if (!IsClicked)
            {
                // Set before the first await, so a second tap during the server call is ignored
                // until the flag is reset below.
                IsClicked = true;
                if (Global.HasConnectivity)
                {
                    // Only a true result drops the app-wide LovCommonDomain and pushes a new
                    // listing page. A false result changes nothing and shows no message.
                    if (await App.ServiceManager.RemoveServerCache(App.Configuration.ClearCacheTag))
                    {
                        App.LovCommonDomain = null;
                        await Application.Current.MainPage.Navigation.PushAsync(new HelpDeskListingPage(false));
                    }
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }
                IsClicked = false;
            }
        }

        private async void Logout_Tapped(object sender, EventArgs e)
        {

            try
            {

                // Stored credentials and settings are cleared first, so the next constructor run
                // falls back to English with notifications on.
                Preferences.Set("Username", string.Empty);
                Preferences.Set("Password", string.Empty);
                Preferences.Set("UserAgency", string.Empty);
                Preferences.Set("Language", string.Empty);
                Preferences.Set("Notification", string.Empty);
                App.LovCommonDomain = null;
                AppResources.Culture = new CultureInfo("en");
                // The login page is pushed before the server calls, so the user leaves the drawer
                // without waiting on the network.
                await Application.Current.MainPage.Navigation.PushAsync(new LoginPage());
                OneSignal.Current.SetSubscription(false);
                if (Global.HasConnectivity)
                {
                    PushNotificationDomain pushNotificationDomain = null;
                    if (languageText.Text != "Logout")
                    {
                        AppResources.Culture = new CultureInfo("en");
                    }
                    // Both calls run on a thread-pool thread. The push-notification update
                    // finishes before the logout call, which reads the stored token before finally
                    // clears it.
                    await Task.Run(async () =>
                    {
                        pushNotificationDomain = await App.ServiceManager.PushNotificationDetails(Global.DeviceInformation("N"), "UpdatePushNotificationDetails");
                        await App.ServiceManager.LogoutPreference(Preferences.Get("Token", string.Empty));
                    });
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs whether or not the steps above throw, so the user code and token are
                // blanked either way.
                Preferences.Set("UserCode", string.Empty);
                Preferences.Set("Token", string.Empty);
            }

        }

        public bool IsNotificationHistoryVisible
        {
            get { return (bool)GetValue(IsNotificationHistoryVisibleProperty); }
            set { SetValue(IsNotificationHistoryVisibleProperty, value); }
        }

        static void IsNotificationHistoryVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Ignores any object that is not this control.
            if (!(bindable is RadSideDrawerContent control))
            {
                return;
            }
            control.notificationHistory.IsVisible = (bool)newValue;
        }

        private void NotificationHistoryTapped(object sender, EventArgs e)
        {
            // Forwards the tap only when a handler is attached.
            if (NotificationClicked != null)
                NotificationClicked(sender, e);
        }
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Keeps the OneSignal subscription and the stored "Y"/"N" preference in step with the
            // switch, which the constructor reads on the next load.
            if (e.Value)
            {
                OneSignal.Current.SetSubscription(true);
                Preferences.Set("Notification", "Y");
            }
            else
            {
                OneSignal.Current.SetSubscription(false);
                Preferences.Set("Notification", "N");
            }
        }
    }
}
