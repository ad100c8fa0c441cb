/*
 * Shows a popup with a one-item options list. The bindable OptionsVisible property drives whether
 * the popup is open, and tapping an item raises PopupClicked with that item's name and then closes
 * the popup. The constructor fills the list after InitializeComponent, which has to run first so
 * that the popup and notificationItems elements exist.
 */
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk.UCControls
{
    /// <summary>
    /// UCDetailPopup
    /// UC Detail Popup
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UCDetailPopup : StackLayout
    {
        #region -- Properties --  
        /// <summary>
        /// Defaults to false and binds two-way; the change callback below runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly BindableProperty OptionsVisibleProperty = BindableProperty.Create("OptionsVisible",
                                                                                       typeof(bool),
                                                                                       typeof(UCDetailPopup),
                                                                                       default(bool),
                                                                                       BindingMode.TwoWay, null,
                                                                                       OptionsVisibleDetailChanged);

        private static void OptionsVisibleDetailChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentView = bindable as UCDetailPopup;
            if (currentView == null) return;
            // A change to false while the popup is already closed opens it, for example after a
            // tap closed the popup but left OptionsVisible true; any other change copies the new
            // value to IsOpen.
            if (currentView.popup.IsOpen == false && (bool)newValue == false)
                currentView.popup.IsOpen = true;
            else
                currentView.popup.IsOpen = (bool)newValue;
        }

        /// <summary>
        /// Gets or sets the options visible.
        /// </summary>
        /// <value>The options visible.</value>
        public bool OptionsVisible
        {
            get { return (bool)GetValue(OptionsVisibleProperty); }
            set { SetValue(OptionsVisibleProperty, value); }
        }

        public event EventHandler<string> PopupClicked;
        #endregion

        #region -- Constructor --  
        public UCDetailPopup()
        {
            try
            {
                InitializeComponent();
                popup.IsOpen = false;
                // Zero duration makes opening and closing immediate.
                popup.AnimationDuration = 0;

                // The list holds a single entry, so a tap can only report this one name.
                List<OptionsMenu> menuItems = new List<OptionsMenu>
                {
                    new OptionsMenu
                    {
                        Image = "ic_cache.png",
                        Name = Resx.AppResources.CategoryDetailChangeText,
                    }
                };
                notificationItems.ItemsSource = menuItems;
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        #endregion

        private void NotificationItems_ItemTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {

            OptionsMenu selectedItem = null;

            if (sender != null)
            {
                selectedItem = e.Item as OptionsMenu;
            }
            // Raised with a null sender, so subscribers get only the tapped item's Name.
            if (PopupClicked != null)
                PopupClicked(null, selectedItem.Name);
            // Closing here leaves OptionsVisible unchanged, keeping its last value.
            popup.IsOpen = false;
        }
    }
}
