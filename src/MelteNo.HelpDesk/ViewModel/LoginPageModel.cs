/*
 * Backs a login screen. It holds bindable user name, password, version and busy-state values,
 * checks the credentials, and calls the service manager to sign in. At construction it fills the
 * fields from stored preferences, decrypting the saved password, and starts sign-in by itself when
 * both values are present. A successful sign-in writes the token and account details to
 * preferences, opens the listing page on the main thread and sends push notification details.
 * Every failure becomes a single alert shown after the background work ends, and two more commands
 * open a mail composer with preset text.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using MelteNo.HelpDesk.Resx;

using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Each settable property raises OnPropertyChanged after storing its value, so bound views
    /// refresh whenever the model changes one.
    /// </summary>
    public class LoginPageModel : BindableObject
    {
        #region Fields

        /// <summary>
        /// Set only through ShowBusyIndicator, which changes it together with the layout opacity.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Starts at 1 so the layout is fully opaque until a sign-in marks the model busy.
        /// </summary>
        private double _rootLayoutOpacity = 1;
        /// <summary>
        /// The text fields start as empty strings so the validation checks and bindings have a
        /// value before the constructor assigns one.
        /// </summary>
        private string _versionName = string.Empty;
        private string _userName = string.Empty;
        private string _password = string.Empty;

        #endregion
       
        #region Constructor
        public LoginPageModel()
        {
            // The version text comes from the platform implementation of IUtils that
            // DependencyService resolves.
            VersionName = DependencyService.Get<IUtils>().VersionName();

            // Reads the key that a successful sign-in writes. If nothing is stored, the field
            // stays empty.
            UserName = Preferences.Get("Username", string.Empty);
            
            // The stored password is encrypted. It is decrypted with the same key string that
            // EncryptString uses when saving, so the two calls must keep matching keys.
            Password = EncryptDecrypt.DecryptString(Preferences.Get("Password", string.Empty), "Test");

            // A returning user with both values stored goes straight through the full sign-in
            // command, including its configuration loading and validation.
            if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
            {
                SignIn_Command.Execute(null);
            }
        }
        #endregion

        #region OnPush Notification Details Insert
        /// <summary>
        /// Inserts the notification details.
        /// </summary>
        public async void InsertNotificationDetails()
        {
            try
            {
                // Nothing is sent when there is no player ID or no connectivity.
                if (!string.IsNullOrEmpty(App.PlayerID) && Global.HasConnectivity)
                {
                    var pushRegistrationResult = await App.ServiceManager.PushNotificationDetails(Global.DeviceInformation("Y"),
                            "CreatePushNotificationDetails");

                    // The request counts as failed when the first message's Information is "n" in
                    // any case. Its messages are then turned into alert text.
                    if (pushRegistrationResult?.Messages[0].Information.ToLower() == "n")
                    {
                        await Global.CommonAlertAsync(Global.ValidateErrorString(pushRegistrationResult?.Messages));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region User Action Methods

        #region SignIn_Command
        public Command SignIn_Command
        {
            get
            {
                // Each read of the property builds a new Command around the same async sign-in
                // logic.
                return new Command(async () =>
                {
                    try
                    {
                        // When neither base address is configured, the configuration is loaded
                        // once. If both addresses are still null, the command returns with no
                        // alert.
                        if (App.Configuration.UserBaseAddress == null && App.Configuration.ExecutiveBaseAddress == null)
                        {
                            Global.LoadXML();
                            if (App.Configuration.UserBaseAddress == null && App.Configuration.ExecutiveBaseAddress == null)
                            {
                                return;
                            }
                        }

                        // The checks run in order and each one returns early, so one attempt shows
                        // at most one alert. Both fields empty gives the combined message;
                        // otherwise the first missing field is reported.
                        if (string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password))
                        {
                            await Global.CommonAlertAsync($"{AppResources.UserIDrequiredMsg}\n{AppResources.PasswordRequiredMsg}");
                            return;
                        }

                        if (string.IsNullOrEmpty(UserName))
                        {
                            await Global.CommonAlertAsync(AppResources.UserIDrequiredMsg);
                            return;
                        }

                        if (string.IsNullOrEmpty(Password))
                        {
                            await Global.CommonAlertAsync(AppResources.PasswordRequiredMsg);
                            return;
                        }

                        // Only the user name has a length limit, 150 characters. The password is
                        // not length-checked.
                        if (UserName.Length > 150)
                        {
                            await Global.CommonAlertAsync(AppResources.UserIDlengthMsg);
                            return;
                        }

                        // Set inside the background task and shown after it finishes. It stays
                        // empty on success.
                        var alertMessage = string.Empty;

                        // Moves the network call off the UI thread. Awaiting the task ensures
                        // alertMessage is final before it is read.
                        await Task.Run(async () =>
                        {
                            ShowBusyIndicator(true);
                            if (Global.HasConnectivity)
                            {
                                var _Account = await App.ServiceManager.LoginDetails(UserName, Password, DependencyService.Get<IUtils>().GetDeviceId());
                                // A null account, a null message list or an empty one is reported
                                // as invalid credentials.
                                if ((_Account?.Messages != null) && (_Account?.Messages.Count > 0))
                                {
                                    if (_Account.Messages[0].Information.ToLower() != "n")
                                    {
                                        if (!string.IsNullOrEmpty(_Account.AuxiliaryDetail?.UserMode))
                                        {
                                            // The login is accepted when the server's mode equals
                                            // App.UserMode exactly, or is "b" or "r" in any case.
                                            // For example, App.UserMode "E" with a server mode of
                                            // "U" is rejected with the user-app message.
                                            if ((App.UserMode == _Account.AuxiliaryDetail.UserMode || _Account.AuxiliaryDetail.UserMode.ToLower() == "b") || (_Account.AuxiliaryDetail.UserMode.ToLower() == "r"))
                                            {
                                                // An accepted mode without a token is still a
                                                // failure, with the text built from the server
                                                // messages.
                                                if (!string.IsNullOrEmpty(_Account.Token))
                                                {
                                                    // The constructor reads Username and Password back
                                                    // on the next launch. The password is kept only in
                                                    // encrypted form.
                                                    Xamarin.Essentials.Preferences.Set("Username", UserName);
                                                    Xamarin.Essentials.Preferences.Set("Password", EncryptDecrypt.EncryptString(Password, "Test"));
                                                    Xamarin.Essentials.Preferences.Set("Token", _Account.Token);
                                                    Xamarin.Essentials.Preferences.Set("AuxilaryUsername", _Account.AuxiliaryDetail.UserName);
                                                    Xamarin.Essentials.Preferences.Set("UserCode", _Account.AccountFilter.UserCode);
                                                    Xamarin.Essentials.Preferences.Set("UserAgency", _Account.AccountFilter.Control_Agent);
                                                    Xamarin.Essentials.Preferences.Set("LoginUserType", _Account.AuxiliaryDetail.UserMode);
                                                    Xamarin.Essentials.Preferences.Set("LoggedInUserName", _Account.BasicDetail.UserName);
                                                    Xamarin.Essentials.Preferences.Set("DisplayAgency", _Account.AccountFilter.User_Filter_3);
                                                    // Uses the current tick count, so each sign-in
                                                    // stores a new value.
                                                    Xamarin.Essentials.Preferences.Set("CacheKey", DateTime.Now.Ticks.ToString());//key of the server's cache of listing pages
                                                    // This code runs inside Task.Run, so navigation is
                                                    // sent to the main thread.
                                                    Device.BeginInvokeOnMainThread(async () =>
                                                    {
                                                        await Application.Current.MainPage.Navigation.PushAsync(new HelpDeskListingPage(false));
                                                    });

                                                    // InsertNotificationDetails is async void and is not
                                                    // awaited, so sign-in continues without it. Its
                                                    // exceptions are swallowed inside the method.
                                                    InsertNotificationDetails();
                                                    alertMessage = string.Empty;
                                                }
                                                else
                                                {
                                                    alertMessage = Global.ValidateErrorString(_Account.Messages);
                                                }
                                            }
                                            else
                                            {
                                                // Matches "E" and "U" exactly. A lowercase mode
                                                // falls through to the generic mismatch text.
                                                if (_Account.AuxiliaryDetail.UserMode == "E")
                                                {
                                                    alertMessage = "Login to helpdesk executive app";
                                                }
                                                else if ((_Account.AuxiliaryDetail.UserMode == "U"))
                                                {
                                                    alertMessage = "Login to helpdesk user app";
                                                }
                                                else
                                                {
                                                    alertMessage = "UserMode is different";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the account has no user mode.
                                            alertMessage = "USER NOT FOUND IN ILIS.";
                                        }
                                    }
                                    else
                                    {
                                        alertMessage = Global.ValidateErrorString(_Account.Messages);
                                    }
                                }
                                else
                                {
                                    alertMessage = AppResources.UserIDPasswordinvalidmsg;
                                }
                            }
                            else
                            {
                                // No call is made without connectivity.
                                alertMessage = AppResources.Networkfailedmsg;
                            }
                        });
                        if (!string.IsNullOrEmpty(alertMessage))
                        {
                            await Global.CommonAlertAsync(alertMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Clears the dimmed overlay before the exception alert appears. The
                        // finally block clears it again on every path, including the early
                        // validation returns.
                        ShowBusyIndicator(false);
                        await Global.CommonAlertAsync(ex.Message);
                    }
                    finally
                    {
                        ShowBusyIndicator(false);
                    }
                });
            }
        } 
        #endregion

        #region NewRegistration_Command
        public Command NewRegistration_Command
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        var emailList = new List<string>() { "support@helpdesk-vendor.example" };
                        // Subject and body come from the localized resources, addressed to a
                        // single support recipient.
                        var email = new EmailMessage
                        {
                            Subject = AppResources.Newregistration,
                            Body = AppResources.NewRegBodyText,
                            To = emailList,
                        };
                        // Opens the platform mail composer. FeatureNotSupportedException is caught
                        // separately, and both catch paths show the exception message.
                        await Email.ComposeAsync(email);
                    }
                    catch (FeatureNotSupportedException nsEx)
                    {
                        await Global.CommonAlertAsync(nsEx.Message);
                    }
                    catch (Exception ex)
                    {
                        await Global.CommonAlertAsync(ex.Message);
                    }
                });
            }
        }
        #endregion

        #region ForgetPassword_Command
        public Command ForgetPassword_Command
        {
            get
            {
                // Same flow as the registration command, using the forgot-password subject and
                // body.
                return new Command(async () =>
                {
                    try
                    {
                        var emailList = new List<string>() { "support@helpdesk-vendor.example" };
                        var email = new EmailMessage
                        {
                            Subject = AppResources.ForgotSubjectText,
                            Body = AppResources.ForgotBodyText,
                            To = emailList,
                        };
                        await Email.ComposeAsync(email);
                    }
                    catch (FeatureNotSupportedException nsEx)
                    {
                        await Global.CommonAlertAsync(nsEx.Message);
                    }
                    catch (Exception ex)
                    {
                        await Global.CommonAlertAsync(ex.Message);
                    }
                });
            }
        }
        #endregion

        #endregion

        #region Properties

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public double RootLayoutOpacity
        {
            get { return _rootLayoutOpacity; }
            set
            {
                _rootLayoutOpacity = value;
                OnPropertyChanged(nameof(RootLayoutOpacity));
            }
        }

        /// <summary>
        /// Busy sets opacity to 0.4 to dim the layout, and not busy restores it to 1. It is called
        /// from both the background task and the UI thread.
        /// </summary>
        public void ShowBusyIndicator(bool value)
        {
            if (value)
            {
                IsBusy = true;
                RootLayoutOpacity = 0.4;
            }
            else
            {
                IsBusy = false;
                RootLayoutOpacity = 1;
            }
        }
        /// <summary>
        /// Filled once in the constructor from the platform version.
        /// </summary>
        public string VersionName
        {

            get { return _versionName; }
            set
            {
                _versionName = value;
                OnPropertyChanged(nameof(VersionName));
            }
        }

        /// <summary>
        /// Two-way field for the sign-in form. It is also restored from preferences at
        /// construction.
        /// </summary>
        public string UserName
        {

            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// Holds the plain-text password in memory. Only the preference copy is encrypted.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }
        #endregion
    }
}
