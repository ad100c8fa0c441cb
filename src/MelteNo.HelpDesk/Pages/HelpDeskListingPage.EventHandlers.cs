/*
 * Code-behind event handlers for the help desk listing page, which work on the shared
 * helpDeskListingPageModel. Unfocus handlers blank any autocomplete text that matches no
 * DisplayName in its source list, and clearing Application or Module also clears the fields that
 * depend on it. Tap, text, date and suggestion handlers set IsFilterApplied, and that flag decides
 * whether saving a filter preference is allowed and how refresh and load-on-demand call LoadCalls.
 * The filter preference is stored as JSON in Xamarin.Essentials Preferences, keyed by the current
 * user's code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskListingPage : ContentPage
    {
        #region “Unfocused” event handlers for AutoCompletes
        /// <summary>
        /// Text that matches no SubCategory DisplayName exactly (case-sensitive) is cleared, so
        /// free text is not kept as a selection; empty text is left as it is.
        /// </summary>
        void SubCategory_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(subCategory.Text))
                if (!helpDeskListingPageModel.SubCategory.Any(c => c.DisplayName == subCategory.Text))
                    subCategory.Text = string.Empty;
        }
        /// <summary>
        /// Application is the top of a cascade: when it is empty or invalid, the Module, Program
        /// and SubCategory lists and the Module and Program search texts are reset, so no child
        /// value stays from an earlier application.
        /// </summary>
        void Application_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(helpDeskListingPageModel.ApplicationSearchText))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    helpDeskListingPageModel.ModuleSearchText = string.Empty;
                    helpDeskListingPageModel.Module = new List<BaseMaster>();
                    helpDeskListingPageModel.ProgramSearchText = string.Empty;
                    helpDeskListingPageModel.Program = new List<BaseMaster>();
                    helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                });
            }
            else if (!helpDeskListingPageModel.ApplicationType.Any(c => c.DisplayName == helpDeskListingPageModel.ApplicationSearchText))
            {
                // The invalid text is cleared at once, while the dependent resets are queued to
                // the main thread.
                helpDeskListingPageModel.ApplicationSearchText = string.Empty;
                Device.BeginInvokeOnMainThread(() =>
                {
                    helpDeskListingPageModel.ModuleSearchText = string.Empty;
                    helpDeskListingPageModel.Module = new List<BaseMaster>();
                    helpDeskListingPageModel.ProgramSearchText = string.Empty;
                    helpDeskListingPageModel.Program = new List<BaseMaster>();
                    helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                });
            }
        }
        /// <summary>
        /// Module is the middle of the cascade. An empty or unmatched module clears only Program
        /// and its search text; SubCategory is left alone.
        /// </summary>
        void Module_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(helpDeskListingPageModel.ModuleSearchText))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    helpDeskListingPageModel.ProgramSearchText = string.Empty;
                    helpDeskListingPageModel.Program = new List<BaseMaster>();
                });
            }
            else if (!helpDeskListingPageModel.Module.Any(c => c.DisplayName == helpDeskListingPageModel.ModuleSearchText))
            {
                helpDeskListingPageModel.ModuleSearchText = string.Empty;
                Device.BeginInvokeOnMainThread(() =>
                {
                    helpDeskListingPageModel.ProgramSearchText = string.Empty;
                    helpDeskListingPageModel.Program = new List<BaseMaster>();
                });
            }
        }
        /// <summary>
        /// Program has no dependents, so an unmatched value only clears its own search text.
        /// </summary>
        void Program_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(helpDeskListingPageModel.ProgramSearchText))
                if (!helpDeskListingPageModel.Program.Any(c => c.DisplayName == helpDeskListingPageModel.ProgramSearchText))
                    helpDeskListingPageModel.ProgramSearchText = string.Empty;
        }
        void Nature_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(nature.Text))
                if (!helpDeskListingPageModel.Nature.Any(c => c.DisplayName == nature.Text))
                    nature.Text = string.Empty;
        }

        void Supportexecutive_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(supportexecutive.Text))
                if (!helpDeskListingPageModel.SupportExecutive.Any(c => c.DisplayName == supportexecutive.Text))
                    supportexecutive.Text = string.Empty;
        }

        void Supportgroup_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(supportgroup.Text))
                if (!helpDeskListingPageModel.SupportGroup.Any(c => c.DisplayName == supportgroup.Text))
                    supportgroup.Text = string.Empty;
        }

        void Severity_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(severity.Text))
                if (!helpDeskListingPageModel.Severity.Any(c => c.DisplayName == severity.Text))
                    severity.Text = string.Empty;
        }
        void Status_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(status.Text))
                if (!helpDeskListingPageModel.Status.Any(c => c.DisplayName == status.Text))
                    status.Text = string.Empty;
        }
        void Occurence_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(occurence.Text))
                if (!helpDeskListingPageModel.Occurence.Any(c => c.DisplayName == occurence.Text))
                    occurence.Text = string.Empty;
        }
        /// <summary>
        /// The check against the UserType list runs first. The required alert then checks
        /// UserTypeText on the model, not usertype.Text, so it fires whenever that model value is
        /// empty after unfocus.
        /// </summary>
        void Usertype_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(usertype.Text))
                if (!helpDeskListingPageModel.UserType.Any(c => c.DisplayName == usertype.Text))
                    usertype.Text = string.Empty;
            if (string.IsNullOrEmpty(helpDeskListingPageModel.UserTypeText))
                Global.CommonAlertAsync("Request by is required");
        }
        #endregion



        #region event handlers
        /// <summary>
        /// Pull-to-refresh reloads on a background task. With no SR or ticket search text, it
        /// reloads through LoadCalls, passing the saved filter domain only when a filter is
        /// applied. Otherwise it runs Get_Command.
        /// </summary>
        private async void HelpDeskItems_RefreshRequested(System.Object sender, PullToRefreshRequestedEventArgs e)
        {
            try
            {
                await Task.Run(async () =>
                {
                    if (string.IsNullOrEmpty(helpDeskListingPageModel.SRSearchText) && string.IsNullOrEmpty(helpDeskListingPageModel.TicketSearchText))
                        if (helpDeskListingPageModel.IsFilterApplied)
                            await helpDeskListingPageModel.LoadCalls(false, helpDeskListingPageModel.helpdeskDomainGlobal, false);
                        else
                            await helpDeskListingPageModel.LoadCalls(true, null, false);
                    else
                        helpDeskListingPageModel.Get_Command.Execute(null);
                });
                // The refresh spinner is turned off on both success and failure. Exceptions are
                // swallowed without an alert.
                helpDeskItems.IsPullToRefreshActive = false;
            }
            catch (Exception)
            {
                helpDeskItems.IsPullToRefreshActive = false;
            }
        }
        /// <summary>
        /// Single-select highlight by opacity. For example, tapping the third of four items leaves
        /// opacities 0.4, 0.4, 1.0, 0.4 and stores index 2.
        /// </summary>
        private void Categorized_ItemTapped(object sender, ItemTapEventArgs e)
        {
            var item = e.Item as ReferenceCodes;
            helpDeskListingPageModel.CategorizedItems.ForEach(c => { c.Opacity = 0.4; });
            var index = helpDeskListingPageModel.CategorizedItems.IndexOf(item);
            helpDeskListingPageModel.CategorizedItems[index].Opacity = 1.0;
            helpDeskListingPageModel.CategorizedSelectedIndex = index;

            // Choosing a category counts as a filter change, which enables saving the preference.
            helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// Same dim-and-highlight scheme as the category strip, applied to the date range choices.
        /// </summary>
        private void DateRange_ItemTapped(object sender, ItemTapEventArgs e)
        {
            var item = e.Item as ReferenceCodes;
            helpDeskListingPageModel.SelectDateRangeItems.ForEach(c => { c.Opacity = 0.4; });
            var index = helpDeskListingPageModel.SelectDateRangeItems.IndexOf(item);
            helpDeskListingPageModel.SelectDateRangeItems[index].Opacity = 1.0;
            helpDeskListingPageModel.DateRangeSelectedIndex = index;

            helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// A tapped row either opens its detail page or, when it is the load-on-demand row, loads
        /// more calls with the filter domain. The busy indicator is shown first and is hidden on
        /// every path.
        /// </summary>
        private async void HelpdeskCalls_ItemTapped(object sender, ItemTapEventArgs e)
        {
            try
            {
                await Task.Run(() =>
                {
                    helpDeskListingPageModel.ShowBusyIndicator(true);
                });
                var selectedItem = e.Item as HelpdeskBase;
                // A tap on an item that is not a HelpdeskBase does nothing but toggle the busy
                // indicator.
                if (selectedItem != null)
                    if (selectedItem.IsLoadonDemand == false)
                    {
                        await Navigation.PushAsync(new HelpDeskDetailPage(selectedItem, string.Empty));
                    }
                    else
                        await helpDeskListingPageModel.LoadCalls(false, helpDeskListingPageModel.helpdeskDomainGlobal, true);

                helpDeskListingPageModel.ShowBusyIndicator(false);
            }
            catch (Exception ex)
            {
                helpDeskListingPageModel.ShowBusyIndicator(false);
                // Any failure in navigation or loading is shown to the user as an alert with the
                // exception message.
                await Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same filter-dependent choice of LoadCalls arguments as refresh, but passes true
        /// as the third argument where refresh passes false.
        /// </summary>
        private async void HelpDeskItems_LoadOnDemand(object sender, EventArgs e)
        {
            if (helpDeskListingPageModel.IsFilterApplied)
                await helpDeskListingPageModel.LoadCalls(false, helpDeskListingPageModel.helpdeskDomainGlobal, true);
            else
                await helpDeskListingPageModel.LoadCalls(true, null, true);
        }

        /// <summary>
        /// Only non-blank text sets the flag. Clearing the field later does not reset
        /// IsFilterApplied.
        /// </summary>
        private void ShortDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                helpDeskListingPageModel.IsFilterApplied = true;
        }

        private void Agency_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                helpDeskListingPageModel.IsFilterApplied = true;
        }

        private void TicketID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                helpDeskListingPageModel.IsFilterApplied = true;
        }

        private void Severity_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            helpDeskListingPageModel.IsFilterApplied = true;
        }
        private void Supportgroup_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            helpDeskListingPageModel.IsFilterApplied = true;
        }
        private void Supportexecutive_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            helpDeskListingPageModel.IsFilterApplied = true;
        }

        private void Program_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// mode is compared case-insensitively through ToUpper, so "save" and "Save" behave the
        /// same. Any other value does nothing, and a null mode throws inside the try and is shown
        /// as an alert.
        /// </summary>
        void SaveOrResetFilterPreference(string mode)
        {
            try
            {
                if (mode.ToUpper() == "SAVE")
                {
                    // The stored JSON maps user codes to HelpdeskDomain. When nothing is stored,
                    // deserializing gives null and the branch below creates an empty dictionary.
                    var FilterDict = JsonConvert.DeserializeObject<Dictionary<string, HelpdeskDomain>>(Preferences.Get("FilterPreference", string.Empty));
                    if (FilterDict != null && FilterDict.ContainsKey(Preferences.Get("UserCode", string.Empty)))
                    {
                        // The existing entry is removed first because Dictionary.Add throws on a
                        // duplicate key.
                        FilterDict.Remove(Preferences.Get("UserCode", string.Empty));
                    }
                    else if (FilterDict == null)
                    {
                        FilterDict = new Dictionary<string, HelpdeskDomain>();
                    }
                    var userCode = Preferences.Get("UserCode", string.Empty);
                    FilterDict.Add(userCode, helpDeskListingPageModel.helpdeskDomainGlobal);
                    // Null properties of the domain are left out of the stored JSON.
                    var Savedata = JsonConvert.SerializeObject(FilterDict, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    Preferences.Set("FilterPreference", Savedata);
                    Preferences.Set("IsFilterPreferenceSaved", "Y");
                    DependencyService.Get<IUtils>().ShowToastAlert("Preferences saved successfully");
                    // After a save, the flag is cleared, so a second save needs a new filter
                    // change.
                    helpDeskListingPageModel.IsFilterApplied = false;
                }
                else if (mode.ToUpper() == "RESET")
                {
                    // Reset empties the whole stored dictionary, which drops the entries of every
                    // user code, not only the current one.
                    Preferences.Set("FilterPreference", string.Empty);
                    Preferences.Set("IsFilterPreferenceSaved", "N");
                    // Reset sets the flag, so the current filter can be saved again right away.
                    helpDeskListingPageModel.IsFilterApplied = true;
                }
            }
            catch (Exception ex)
            {
                Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// The busy indicator is shown, and the short delay yields control before the filter work
        /// begins.
        /// </summary>
        async void SaveFilterPreference_Tapped(object sender, EventArgs e)
        {
            helpDeskListingPageModel.ShowBusyIndicator(true);
            await Task.Delay(40);
            if (helpDeskListingPageModel.IsFilterApplied)
            {
                // FilteredItems must return true before anything is stored; a false result saves
                // nothing and shows no toast here.
                if (await FilteredItems())
                {
                    SaveOrResetFilterPreference("SAVE");
                }
            }
            else
            {
                // When no filter change is flagged, this toast is shown and no preference is
                // stored.
                DependencyService.Get<IUtils>().ShowToastAlert("Max allowed date duration is 7 days");
            }
            helpDeskListingPageModel.ShowBusyIndicator(false);
        }

        void ClearFilterPreference_Tapped(object sender, EventArgs e)
        {
            SaveOrResetFilterPreference("RESET");
        }

        /// <summary>
        /// The from-date counts as a filter change only when it differs from seven days before
        /// today. Selecting that default date again does not clear the flag.
        /// </summary>
        void FromDateSelected(object sender, DateChangedEventArgs e)
        {
            helpDeskListingPageModel.FromDate = e.NewDate;
            if (helpDeskListingPageModel.FromDate != DateTime.Now.Date.AddDays(-7))
                helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// The to-date counts as a filter change only when it is not today.
        /// </summary>
        void ToDateSelected(object sender, DateChangedEventArgs e)
        {
            helpDeskListingPageModel.ToDate = e.NewDate;
            if (helpDeskListingPageModel.ToDate != DateTime.Now.Date)
                helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// Preference details are awaited before the panel is made visible, so it opens with the
        /// loaded values.
        /// </summary>
        private async void navigationbar_NotificationClicked(object sender, EventArgs e)
        {
            await helpDeskListingPageModel.GetUserNotificationPreferenceDetails();
            helpDeskListingPageModel.IsNotificationVisible = true;
        }

        /// <summary>
        /// The side drawer is closed before the notification history is shown.
        /// </summary>
        private void RadSideDrawerContent_NotificationClicked(object sender, EventArgs e)
        {
            drawer.IsOpen = false;
            helpDeskListingPageModel.IsNotificationHistoryVisible = true;
        }

        /// <summary>
        /// The switch's BindingContext is its row, which is found in NotificationItems by IndexOf.
        /// A row not found (index -1) is ignored.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            var item = (UserNotificationPreference)(sender as Switch).BindingContext;
            if (item != null)
            {
                var index = helpDeskListingPageModel.NotificationItems.IndexOf(item);
                if (index != -1)
                    if (e.Value)
                        helpDeskListingPageModel.NotificationItems[index].PushNotificationMobile = "E";
                    else
                        helpDeskListingPageModel.NotificationItems[index].PushNotificationMobile = "D";
            }
        }
        #endregion
    }
}
