/*
 * Starts the help-desk app and holds its shared static state, such as configuration, service
 * manager, lookup domains and the push-notification player ID. The constructor applies the saved
 * language, then opens the listing page or the login page depending on what Preferences hold.
 * OnStart registers OneSignal push handling and then offers a store update when a newer build
 * exists. EncryptDecrypt turns strings into Base64 AES ciphertext and back using static key and IV
 * fields.
 */
using MelteNo.HelpDesk.Resx;
using Com.OneSignal;
using Plugin.LatestVersion;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    public partial class App : Application
    {
        #region Props
        public static string UserMode { get; } = "U";

        public static Config Configuration { get; set; } = new Config();
        /// <summary>
        /// Stays empty until the OneSignal callback in OnStart delivers an ID, so code reading it
        /// earlier gets an empty string.
        /// </summary>
        public static string PlayerID { get; private set; } = string.Empty;
        public static IServices ServiceManager { get; private set; } = Services.Create();
        public static CommonDomain LovCommonDomain { get; set; }
        public static CommonDomain CGRefCommonDomain { get; set; } = new CommonDomain();
        #endregion

        public App()
        {
            // A missing or "en" preference selects English; any other stored value is used as a
            // culture name, e.g. "fr" gives French resources.
            if (string.IsNullOrEmpty(Preferences.Get("Language", string.Empty)) || Preferences.Get("Language", string.Empty) == "en")
                AppResources.Culture = new CultureInfo("en");
            else
                AppResources.Culture = new CultureInfo(Preferences.Get("Language", string.Empty));

            InitializeComponent();

            var telerikFontProperty = TelerikFont.UseEmbeddedFontProperty;
            Global.LoadXML();

            // The listing page opens only when all three of Username, Password and Token are
            // non-empty; if any one is missing, the user gets the login page.
            if (!string.IsNullOrEmpty(Preferences.Get("Username", string.Empty)) && !string.IsNullOrEmpty(Preferences.Get("Password", string.Empty)) && !string.IsNullOrEmpty(Preferences.Get("Token", string.Empty)))
                MainPage = new NavigationPage(new HelpDeskListingPage(true));
            else
                MainPage = new NavigationPage(new LoginPage());
        }

        /// <summary>
        /// This will get onstart method checks version and update
        /// </summary>
        protected override async void OnStart()
        {
            try
            {
                string appid;
                // The comparison is case-insensitive, so "beta" or "Beta" in AppRelease also picks
                // the beta OneSignal app ID.
                if (AppResources.AppRelease.ToUpper() == "BETA")
                    appid = "ONESIGNAL_BETA_APP_ID_PLACEHOLDER";
                else
                    appid = "ONESIGNAL_APP_ID_PLACEHOLDER";

                //One signal for Push Notification
                OneSignal.Current.StartInit(appid)
                .InFocusDisplaying(Com.OneSignal.Abstractions.OSInFocusDisplayOption.Notification)
                .HandleNotificationOpened((result) =>
                {
                    var data = result.notification.payload.additionalData;
                    // Only notifications that carry an SRID key leave a trace; the value is saved
                    // upper-cased under NotificationSRID in Preferences.
                    if (data.ContainsKey("SRID"))
                    {
                        var SRID = data["SRID"].ToString();
                        Preferences.Set("NotificationSRID", SRID.ToUpper());
                    }
                })
                .HandleNotificationReceived(notification => { //when notification is recieved in app
                })
                .EndInit();

                //to get arrived playerID
                OneSignal.Current.IdsAvailable((playerID, pushToken) =>
                {
                    PlayerID = playerID;
                });

                if (!await CrossLatestVersion.Current.IsUsingLatestVersion())
                {
                    var aVer = (await CrossLatestVersion.Current.GetLatestVersionNumber()).Split('.');
                    var bVer = DependencyService.Get<IUtils>().VersionName().Split('.');

                    if (Convert.ToInt32(aVer[3]) > Convert.ToInt32(bVer[3]))
                    {
                        if (await App.Current.MainPage.DisplayAlert("New Version", "There is a new version of this app available. Would you like to update now?", "Yes", "No"))
                        {
                            await CrossLatestVersion.Current.OpenAppInStore();
                        }
                    }
                }

            }
            catch (Exception)
            { }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }

    public static class EncryptDecrypt
    {
        private const int keysize = 128;
        private static byte[] IVkey = Encoding.UTF8.GetBytes(@"IV_PLACEHOLDER__");
        private static byte[] key = Encoding.UTF8.GetBytes(@"KEY_PLACEHOLDER_");

        /// <summary>
        /// Encrypts with AES in CBC mode with PKCS7 padding, using the static key and IV, and
        /// returns the ciphertext as Base64. Because the IV is fixed, the same plaintext always
        /// yields the same output.
        /// </summary>
        public static string EncryptString(string plainText, string passPhrase)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            var password = new PasswordDeriveBytes(passPhrase, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);
            using (var symmetricKey = Aes.Create())
            {
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                symmetricKey.IV = IVkey;
                symmetricKey.Key = key;

                var encryptor = symmetricKey.CreateEncryptor(key, IVkey);
                var memoryStream = new MemoryStream();
                var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Reverses EncryptString: decodes the Base64 input, then decrypts with the same static
        /// key, IV, mode and padding. Input that is not Base64 or not a multiple of the block size
        /// throws.
        /// </summary>
        public static string DecryptString(string cipherText, string passPhrase)
        {
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            var password = new PasswordDeriveBytes(passPhrase, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);
            using (var symmetricKey = Aes.Create())
            {
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                symmetricKey.IV = IVkey;
                symmetricKey.Key = key;
                var decryptor = symmetricKey.CreateDecryptor(key, IVkey);
                var memoryStream = new MemoryStream(cipherTextBytes);
                var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // The buffer is as long as the ciphertext, which is enough because the plaintext
                // is always shorter after padding is removed.
                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                // With throwOnEndOfStream false, the read returns the real plaintext length, e.g.
                // 5 for a 16-byte block holding "hello". That count then limits the UTF-8 decoding
                // to the plaintext bytes.
                int decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
            }
        }
    }
}
