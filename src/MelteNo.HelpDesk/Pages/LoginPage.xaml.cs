/*
 * Drives the login screen: it binds a LoginPageModel as the page's binding context and chains the
 * username and password entries so that Return on the first moves focus to the second, and Return
 * on the second runs the sign-in button's command. It also picks a background image. On iOS that
 * choice uses the screen size and orientation read through the IUtils dependency service; on other
 * platforms one fixed image is used. The focus handlers and OnAppearing keep each entry's floating
 * label and watermark in step with whether the entry holds text. The back button calls
 * IUtils.CloseApplication instead of navigating back.
 */
using MelteNo.HelpDesk.Resx;
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using static Telerik.XamarinForms.Primitives.RadBusyIndicator;

namespace MelteNo.HelpDesk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// View model created once in the constructor and used only as the BindingContext; no other
        /// member here reads it.
        /// </summary>
        LoginPageModel loginPageModel;
       
        public LoginPage()
        {

            try
            {
                InitializeComponent();
                // Created after InitializeComponent, so the XAML controls already exist when the
                // bindings resolve against this context.
                loginPageModel = new LoginPageModel();
                BindingContext = loginPageModel;
                // Keyboard hint for capital letters; ent_Username_TextChanged also forces
                // uppercase, so the hint alone does not decide the casing.
                ent_Username.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                SetBackground();
                ent_Username.Completed += (sender, e) =>
                {
                    ent_Password.Focus();
                };
                // Return in the password field has the same effect as tapping sign-in: it runs the
                // button's bound command with a null parameter.
                ent_Password.Completed += (sender, e) =>
                {
                    but_signin.Command.Execute(null);
                };
                // On iOS the two entries get a fixed height of 40; other platforms keep the height
                // set in the XAML.
                if (Device.RuntimePlatform == "iOS")
                {
                    ent_Username.HeightRequest = 40;
                    ent_Password.HeightRequest = 40;
                }
            }
            catch (Exception ex)
            {
                // Any failure during construction, including in the handler wiring above, shows in
                // an alert instead of escaping the constructor. The alert is not awaited, so the
                // constructor returns while the alert is still open.
                DisplayAlert(AppResources.HelpDesk, ex.Message, AppResources.Ok);
               
            }
        }
        /// <summary>
        /// Called once from the constructor, so the background reflects the orientation when the
        /// page is built and is not re-chosen here on rotation.
        /// </summary>
        public void SetBackground()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    DeviceOrientation orientation = DependencyService.Get<IUtils>().GetOrientation();
                    // The dictionary must hold "Height" and "Width" keys. A missing key throws,
                    // the empty catch swallows it, and the page keeps no background image.
                    Dictionary<string, int> screenSize = DependencyService.Get<IUtils>().Screenresolution();
                    int height = screenSize["Height"];
                    int width = screenSize["Width"];
                    // Height 896 and width 414 give "896x414". Each branch below accepts both
                    // orders of a pair, so the string only selects the device size; orientation
                    // then picks the portrait or landscape file.
                    string resolution = height.ToString() + "x" + width.ToString();
                    if (resolution == "414x896" || resolution == "896x414")
                    {
                        // If orientation is neither Portrait nor Landscape, no image is set in any
                        // branch. A resolution that matches no pair also leaves the background
                        // unset.
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background414x896.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background896x414.png";
                        }
                    }
                    else if (resolution == "375x812" || resolution == "812x375")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background375x812.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background812x375.png";
                        }
                    }
                    else if (resolution == "414x736" || resolution == "736x414")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background414x736.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background736x414.png";
                        }
                    }
                    else if (resolution == "375x667" || resolution == "667x375")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background375x667.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background667x375.png";
                        }
                    }
                    else if (resolution == "1024x1366" || resolution == "1366x1024")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background1024x1366.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background1366x1024.png";
                        }
                    }
                    else if (resolution == "834x1112" || resolution == "1112x834")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background834x1112.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background1112x834.png";
                        }
                    }
                    else if (resolution == "768x1024" || resolution == "1024x768")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background768x1024.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background1024x768.png";
                        }
                    }
                    else if (resolution == "320x568" || resolution == "568x320")
                    {
                        if (orientation == DeviceOrientation.Portrait)
                        {
                            this.BackgroundImageSource = "Background320x568.png";
                        }
                        else if (orientation == DeviceOrientation.Landscape)
                        {
                            this.BackgroundImageSource = "Background568x320.png";
                        }
                    }
                }
                else
                {
                    // Every non-iOS platform uses a single image whatever its screen size or
                    // orientation.
                    this.BackgroundImageSource = "Background.png";
                }
            }
            catch(Exception)
            {
              
            }
        }
        /// <summary>
        /// When the page reappears with text already in an entry, the floating label shows and the
        /// watermark is restored. An empty entry hides its label, matching the unfocused empty
        /// state set by the handlers below.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (!string.IsNullOrEmpty(ent_Username.Text))
                {
                    lbl_username.IsVisible = true;
                    ent_Username.WatermarkText = AppResources.UserID;
                    ent_Username.WatermarkTextColor = Color.FromHex("#5B5B5B");
                }
                else
                {
                    lbl_username.IsVisible = false;
                }
                if (!string.IsNullOrEmpty(ent_Password.Text))
                {
                    lbl_Password.IsVisible = true;
                    ent_Password.WatermarkText = AppResources.Password;
                    ent_Password.WatermarkTextColor = Color.FromHex("#5B5B5B");
                }
                else
                {
                    lbl_Password.IsVisible = false;
                }
            }
            catch (Exception e)
            {
                // Errors go to Global.CommonAlertAsync, which is not awaited, so OnAppearing
                // returns before the alert is dismissed.
                Global.CommonAlertAsync(e.Message);
            }
        }
        /// <summary>
        /// On focus the label appears and the watermark is cleared, so the label stands in for the
        /// placeholder while the user types.
        /// </summary>
        private void Ent_Username_Focused(object sender, FocusEventArgs e)
        {
            lbl_username.IsVisible = true;
            ent_Username.WatermarkText = string.Empty;
            ent_Username.WatermarkTextColor = Color.FromHex("#5B5B5B");
        }
        /// <summary>
        /// The watermark is restored in both branches; only the label's visibility depends on
        /// whether text was entered.
        /// </summary>
        private void Ent_Username_UnFocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(ent_Username.Text))
            {
                lbl_username.IsVisible = false;
                ent_Username.WatermarkText = AppResources.UserID;
                ent_Username.WatermarkTextColor = Color.FromHex("#5B5B5B");
            }
            else
            {
                lbl_username.IsVisible = true;
                ent_Username.WatermarkText = AppResources.UserID;
                ent_Username.WatermarkTextColor = Color.FromHex("#5B5B5B");
            }
        }
        /// <summary>
        /// Mirrors Ent_Username_Focused for the password entry.
        /// </summary>
        private void Ent_Password_Focused(object sender, FocusEventArgs e)
        {
            lbl_Password.IsVisible = true;
            ent_Password.WatermarkText = string.Empty;
            ent_Password.WatermarkTextColor = Color.FromHex("#5B5B5B");
        }
        /// <summary>
        /// Mirrors Ent_Username_UnFocused: the label stays visible only when a password was typed.
        /// </summary>
        private void Ent_Password_UnFocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(ent_Password.Text))
            {
                lbl_Password.IsVisible = false;
                ent_Password.WatermarkText = AppResources.Password;
                ent_Password.WatermarkTextColor = Color.FromHex("#5B5B5B");
            }
            else
            {
                lbl_Password.IsVisible = true;
                ent_Password.WatermarkText = AppResources.Password;
                ent_Password.WatermarkTextColor = Color.FromHex("#5B5B5B");
            }
        }
        /// <summary>
        /// Returning true marks the back press as handled, so the page is not popped. If the
        /// dependency call throws, false lets the platform's default back behaviour run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                DependencyService.Get<IUtils>().CloseApplication();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void PasswordEye_Tapped(object sender, EventArgs e)
        {
            // Each tap flips between masked and plain text.
            ent_Password.IsPassword = !ent_Password.IsPassword;
        }

        private void ent_Username_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uppercases every change, including pasted text or keyboards that ignore the
            // capitalisation hint. Assigning Text here raises TextChanged again, but the value is
            // already uppercase on that pass.
            ent_Username.Text = e.NewTextValue.ToUpper();
        }
    }
}
