/*
 * Drives a popup options menu whose open state and list contents are set through two bindable
 * properties. Setting OptionsVisible runs OptionsVisibleDetailChanged, which opens or closes the
 * inner popup. Setting PageName runs PageNameChanged, which fills or hides the menu list. Tapping
 * a list item or the settings gesture closes the popup and raises PopupClicked with a string
 * naming the choice, so a hosting page subscribes to that event to act on the selection.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MelteNo.HelpDesk.Resx;
namespace MelteNo.HelpDesk.UCControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UCPopup : StackLayout
    {
        public static readonly BindableProperty OptionsVisibleProperty = BindableProperty.Create("OptionsVisible",
            typeof(bool), typeof(UCPopup), default(bool), BindingMode.TwoWay, propertyChanged: OptionsVisibleDetailChanged);

        public static readonly BindableProperty PageNameProperty = BindableProperty.Create("PageName",
           typeof(string), typeof(UCPopup), string.Empty, BindingMode.TwoWay, propertyChanged: PageNameChanged);

        /// <summary>
        /// Raised with a null sender; the string is the tapped item's Name or the literal
        /// "Settings".
        /// </summary>
        public event EventHandler<string> PopupClicked;

        public UCPopup()
        {
            try
            {
                InitializeComponent();
                // Starts closed, so the popup shows only after OptionsVisible changes.
                popup.IsOpen = false;

                popup.AnimationDuration = 0;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private static void OptionsVisibleDetailChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var control = bindable as UCPopup;
                if (null == control)
                {
                    return;
                }
                // While the popup is closed, every change of OptionsVisible opens it, whether the
                // new value is true or false; only an already open popup follows the new value,
                // where false closes it.
                if (control.popup.IsOpen == false)
                {
                    if ((bool)newValue == false)
                    {
                        control.popup.IsOpen = true;
                    }
                    else
                    {
                        control.popup.IsOpen = true;
                    }
                }

                else
                {
                    control.popup.IsOpen = (bool)newValue;
                }

            }
            catch (Exception ex)
            {
            }
        }
        public bool OptionsVisible
        {
            get { return (bool)GetValue(OptionsVisibleProperty); }
            set { SetValue(OptionsVisibleProperty, value); }
        }
        private void NotificationItems_ItemTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            OptionsMenu selectedItem = null;
            if (null != sender)
            {
                selectedItem = e.Item as OptionsMenu;
            }
            if (null != PopupClicked)
            {
                // Passes the tapped OptionsMenu item's Name, which on the detail page is the
                // category-change text from AppResources.
                PopupClicked.Invoke(null, selectedItem.Name);

            }
            // Closes only after the handlers have returned, whereas the settings tap closes first.
            popup.IsOpen = false;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            popup.IsOpen = false;
            if (null != PopupClicked)
            {
                PopupClicked.Invoke(null, "Settings");
            }
        }
        private static void PageNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as UCPopup;
            if (null == control)
            {
                return;
            }
           
            // The list shows only when PageName is "HelpdeskDetail" and App.UserMode is "E"; for
            // example, "HelpdeskDetail" with any other mode hides it.
            if ((string)newValue == "HelpdeskDetail")
            {
                if(App.UserMode == "E")
                {
                    List<OptionsMenu> menuItems = new List<OptionsMenu>();
                   
                    menuItems.Add(new OptionsMenu {
                        Image = "ic_categorychange.png",
                        Name = AppResources.CategoryDetailChangeText,
                    });
                    // Each matching change replaces ItemsSource with a new one-item list.
                    control.notificationItems.ItemsSource = menuItems;
                    control.notificationItems.IsVisible = true;

                }
                else
                {
                    control.notificationItems.IsVisible = false;
                }

            }
            else
            {
                control.notificationItems.IsVisible = false;
            }
        }
        public string PageName
        {
            get { return (string)GetValue(PageNameProperty); }
            set { SetValue(PageNameProperty, value); }
        }
    }
}
