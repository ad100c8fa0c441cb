/*
 * Provides a navigation header grid whose logo depends on App.UserMode and whose buttons and
 * column split depend on the PageName bindable property. Changing PageName runs a static handler
 * that shows or hides the exit, filter, back and notification elements and resizes the two
 * columns. Each tap handler re-raises its gesture as a public event, so the hosting page
 * subscribes to those events instead of touching the inner controls.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk.UCControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBar : Grid
    {
        public NavigationBar()
        {
            InitializeComponent();

            // The logo is chosen once at construction, so a later change to App.UserMode does not
            // update it.
            if (App.UserMode == "E")
            {
                logo.Source = "ic_admin_logo.png";
            }
            else
            {
                logo.Source = "ic_user_logo.png";
            }

        }

        /// <summary>
        /// Defaults to an empty string, and the handler runs only when the value actually changes,
        /// so assigning the same name again leaves the layout untouched.
        /// </summary>
        public static readonly BindableProperty PageNameProperty = BindableProperty.Create(propertyName: "PageName",
typeof(string),
typeof(NavigationBar),
string.Empty, propertyChanged: PageNameChanged);
        private static void PageNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigation = bindable as NavigationBar;
            if (navigation == null)
                return;


            // Both the detail and new-call pages get the same child layout: back and options
            // shown, exit, filter and notification hidden, and the columns split 4.5 to 5.5 of the
            // star width.
            if ((string)newValue == "HelpdeskDetail")
            {
                navigation.exit.IsVisible = false;
                navigation.filter.IsVisible = false;
                navigation.options.IsVisible = true;
                navigation.childback.IsVisible = true;
                navigation.notification.IsVisible = false;

                navigation.column1.Width =new GridLength(4.5,GridUnitType.Star);
                navigation.column2.Width =new GridLength(5.5, GridUnitType.Star);

            }
            else if((string)newValue == "HelpdeskNewCall")
            {
                navigation.exit.IsVisible = false;
                navigation.filter.IsVisible = false;
                navigation.options.IsVisible = true;
                navigation.childback.IsVisible = true;
                navigation.notification.IsVisible = false;

                navigation.column1.Width = new GridLength(4.5, GridUnitType.Star);
                navigation.column2.Width = new GridLength(5.5, GridUnitType.Star);
            }
            else
            {
                // Any other page name, including empty, gets the top-level layout, with back
                // hidden and a wider second column at 3.8 to 6.2.
                navigation.exit.IsVisible = true;
                navigation.filter.IsVisible = true;
                navigation.options.IsVisible = true;
                navigation.childback.IsVisible = false;
                navigation.notification.IsVisible = true;

                
                navigation.column1.Width = new GridLength(3.8, GridUnitType.Star);
                navigation.column2.Width = new GridLength(6.2, GridUnitType.Star);

                navigation.ymlogo.Padding = new Thickness(4, 4, 2, 4);
            }
        }
        public string PageName
        {
            get => (string)GetValue(PageNameProperty);
            set => SetValue(PageNameProperty, value);
        }

        public event EventHandler ExitClicked;
        private void Exit_Tapped(object sender, EventArgs e)
        {
            // The sender passed on is the tapped element, not this NavigationBar.
            ExitClicked?.Invoke(sender, e);
        }

        public event EventHandler FilterClicked;
        private void Filter_Tapped(object sender, EventArgs e)
        {
            FilterClicked?.Invoke(sender, e);
        }

        public event EventHandler OptionsClicked;
        private void Options_Tapped(object sender, EventArgs e)
        {
            OptionsClicked?.Invoke(sender, e);
        }

        public event EventHandler BackClicked;
        private void Back_Tapped(object sender, EventArgs e)
        {
            BackClicked?.Invoke(sender, e);
        }

        public event EventHandler NotificationClicked;
        private void notification_Clicked(object sender, EventArgs e)
        {
            NotificationClicked?.Invoke(sender, e);
        }

    }
}
