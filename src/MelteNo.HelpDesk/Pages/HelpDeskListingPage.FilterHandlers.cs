/*
 * Handles the help desk listing page's filter drawer and toolbar: token-based autocomplete boxes
 * hold the chosen filter values as BaseMaster items, and the page model holds the suggestion lists
 * behind them. Choosing a support type, application or module rebuilds the dependent lists from
 * App.LovCommonDomain by matching a child's CharValue fields against the parent's KeyString.
 * Adding or removing support-type and category tokens cascades into the category and subcategory
 * lists and tokens. Unfocus handlers wipe dependent state when typed text matches no known entry,
 * and many handlers mark helpDeskListingPageModel.IsFilterApplied. The navigation handlers wrap
 * page pushes in the busy indicator.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using MelteNo.HelpDesk.Resx;
using Telerik.XamarinForms.Input;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Telerik.XamarinForms.Primitives;

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Help desk listing page
    /// </summary>
    public partial class HelpDeskListingPage : ContentPage
    {
        #region Private Methods

        /// <summary>
        /// Triggeres when tapped on token functionality
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void RemoveTokenContainer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender is expected to be the token's remove container, whose BindingContext
                // is the token itself; any other sender leaves everything unchanged.
                var iconContainer = sender as StackLayout;

                if (iconContainer != null)
                {
                    var basemaster = iconContainer.BindingContext as BaseMaster;
                    if (basemaster != null)
                    {
                        // The boxes are checked in a fixed order and the token is removed only
                        // from the first box that contains it, so an instance held by two boxes
                        // leaves the later one untouched.
                        if (this.usertype.Tokens.Contains(basemaster))
                        {
                            this.usertype.Tokens.Remove(basemaster);
                        }
                        else if (this.category.Tokens.Contains(basemaster))
                        {
                            this.category.Tokens.Remove(basemaster);
                        }
                        else if (this.subCategory.Tokens.Contains(basemaster))
                        {
                            this.subCategory.Tokens.Remove(basemaster);
                        }
                        else if (this.nature.Tokens.Contains(basemaster))
                        {
                            this.nature.Tokens.Remove(basemaster);
                        }
                        else if (this.status.Tokens.Contains(basemaster))
                        {
                            this.status.Tokens.Remove(basemaster);
                        }
                        else if (this.supportgroup.Tokens.Contains(basemaster))
                        {
                            this.supportgroup.Tokens.Remove(basemaster);
                        }
                        else if (this.supportexecutive.Tokens.Contains(basemaster))
                        {
                            this.supportexecutive.Tokens.Remove(basemaster);
                        }
                        else if (this.occurence.Tokens.Contains(basemaster))
                        {
                            this.occurence.Tokens.Remove(basemaster);
                        }
                        else if (this.severity.Tokens.Contains(basemaster))
                        {
                            this.severity.Tokens.Remove(basemaster);
                        }
                    }

                    // Set whenever the sender is a StackLayout, even if the binding context was
                    // null or no box held the token.
                    this.helpDeskListingPageModel.IsFilterApplied = true;
                }
            }
            catch (Exception exception)
            {
                // Not awaited, because this handler is synchronous; the alert is started and the
                // handler returns.
                Global.CommonAlertAsync(exception.Message);
            }
        }

        /// <summary>
        /// Options Show PopUpClicked
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private async void OptionShow_PopupClicked(object sender, string e)
        {
            try
            {
                // Only the "Settings" option toggles the drawer; any other option does nothing
                // here, though the finally block still runs.
                if (e == "Settings")
                {
                    this.drawer.IsOpen = !this.drawer.IsOpen;
                }
            }
            catch (Exception exception)
            {
                await Global.CommonAlertAsync(exception.Message);
            }
            finally
            {
                // Runs on every path, so the busy indicator is hidden whether or not the toggle or
                // the alert succeeded.
                this.helpDeskListingPageModel.ShowBusyIndicator(false);
            }
        }

        /// <summary>
        /// When tapped on the total count, slides it down or back up
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void TotalItems_Tapped(object sender, EventArgs e)
        {
            try
            {
                // isAnimated records whether the total-count view is currently slid down; each tap
                // flips it.
                if (!this.isAnimated)
                {
                    // Slides the view 30 units down over 400 ms; TranslateTo is not awaited, so
                    // the flag changes before the animation ends.
                    this.totalitems.TranslateTo(0, 30, 400, null);
                    this.isAnimated = true;
                }
                else
                {
                    // The resting position is 0 on Android and 10 on other platforms.
                    this.totalitems.TranslateTo(0, Device.RuntimePlatform == Device.Android ? 0 : 10, 400, null);
                    this.isAnimated = false;
                }

                // Any exception from the animation or the command is swallowed by the empty catch
                // below, leaving the flag as it was last set.
                totalitems.RestorePositionCommand.Execute(null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Button Event : New call
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private async void NewCall_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The drag view is disabled while the new page is pushed; both the success path
                // and the catch re-enable it and hide the indicator, so neither stays stuck.
                this.dragView.IsEnabled = false;
                this.helpDeskListingPageModel.ShowBusyIndicator(true);
                // Awaiting a short delay on the UI thread yields once so the busy indicator can
                // render before the new page is built.
                await Task.Delay(30);
                await Navigation.PushAsync(new HelpDeskNewCallPage());
                this.helpDeskListingPageModel.ShowBusyIndicator(false);
                this.dragView.IsEnabled = true;
            }
            catch (Exception ex)
            {
                this.helpDeskListingPageModel.ShowBusyIndicator(false);
                this.dragView.IsEnabled = true;
                await Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Opens the detail page in "Add" mode for the ticket bound to the tapped image, showing
        /// the busy indicator meanwhile.
        /// </summary>
        private async void SRReply_tapped(object sender, EventArgs e)
        {
            try
            {
                this.helpDeskListingPageModel.ShowBusyIndicator(true);
                await Task.Delay(30);
                // The hard casts throw if the sender is not an Image or its context is not a
                // HelpdeskBase; the catch below then only hides the indicator, with no alert.
                var helpDeskBaseDetail = (HelpdeskBase)((Image)sender).BindingContext;
                if (helpDeskBaseDetail != null)
                {
                    await Navigation.PushAsync(new HelpDeskDetailPage(helpDeskBaseDetail, "Add"));
                }

                this.helpDeskListingPageModel.ShowBusyIndicator(false);
            }
            catch (Exception)
            {
                this.helpDeskListingPageModel.ShowBusyIndicator(false);
            }
        }
        /// <summary>
        /// Settings Popup Show event
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Options_Tapped(object sender, EventArgs e)
        {
            // Same toggle as the "Settings" option of the popup, without busy-indicator handling.
            this.drawer.IsOpen = !this.drawer.IsOpen;
        }

        /// <summary>
        /// FromdateImage ClickEvent
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void FromDateImage_Clicked(object sender, EventArgs e)
        {
            // Focusing the from-date control lets the icon beside it act like a tap on the field
            // itself.
            this.fromDate.Focus();
        }

        /// <summary>
        /// ToDateImage Clickevent
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void ToDateImage_Clicked(object sender, EventArgs e)
        {
            // Same approach as the from-date icon, for the to-date control.
            this.toDate.Focus();
        }

        /// <summary>
        /// FilterIcon ClickEvent
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Navigationbar_FilterClicked(object sender, EventArgs e)
        {
            // Reuses the page's Appearing handler before the LOV details are loaded, so the filter
            // drawer starts from the same state as a fresh appearance.
            this.ContentPage_Appearing(sender, e);
            this.helpDeskListingPageModel.LoadLovDetails();

            // Preferences.Get returns the empty default when the key is missing, so defaults are
            // appended only when the stored flag is exactly "Y", and only after LoadLovDetails has
            // been called.
            if (Preferences.Get("IsFilterPreferenceSaved", string.Empty) == "Y")
            {
                this.AppendDefaultValues();
            }
        }

        /// <summary>
        /// Exit IconClick event
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Navigationbar_ExitClicked(object sender, EventArgs e)
        {
            // The page model owns the exit behaviour; this handler only forwards the tap.
            this.helpDeskListingPageModel.ExitCommand.Execute(null);
        }

        /// <summary>
        /// Textchange Event
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private async void Usertype_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Declared outside the lambda so the result assigned inside Task.Run is still visible
            // after the await.
            CommonDomain commonDomain;
            try
            {
                // Without connectivity no search starts and a network-failure alert is shown
                // instead (not awaited).
                if (Global.HasConnectivity)
                {
                    // Clearing the suggestions first keeps results from an earlier search from
                    // showing while the new one runs.
                    this.usertype.ItemsSource = null;
                    commonDomain = new CommonDomain();
                    // The flag acts as a gate: it is cleared when a search starts and set again
                    // when it ends or fails, so text changes during an in-flight search only clear
                    // the suggestions and start no second request.
                    if (this.isRemoteSearchRunning)
                    {
                        // Task.Run moves the service call off the UI thread; the code after the
                        // await resumes on the calling context, where ItemsSource is assigned.
                        await Task.Run(async () =>
                        {
                            this.isRemoteSearchRunning = false;
                            var searchTerm = e.NewTextValue;
                            var domain = new CommonDomain();
                            domain.UserCode = searchTerm;
                            domain.UserType = "U";
                            commonDomain = await App.ServiceManager.GetUserTypeDetails(domain);
                            bool isCurrentUserListed = false;
                            // When the service returns null or no list, an empty list is created
                            // so the current user can still be appended below.
                            if (commonDomain?.UserMasterLovDetails != null)
                            {
                                // string.Contains with an empty argument is true, so when the
                                // AuxilaryUsername preference is unset any non-empty result counts
                                // as already listing the current user.
                                isCurrentUserListed = commonDomain.UserMasterLovDetails.Any(c => c.DisplayName
                                                                                         .Contains(Preferences.Get("AuxilaryUsername", string.Empty)));
                            }
                            else
                            {
                                commonDomain = commonDomain ?? new CommonDomain();
                                commonDomain.UserMasterLovDetails = new List<BaseMaster>();
                            }

                            // Appends an entry built from the stored UserCode and AuxilaryUsername
                            // when no result matched; for example results [A, B] without the user
                            // become [A, B, current user].
                            if (!isCurrentUserListed)
                            {
                                commonDomain.UserMasterLovDetails.Add(new BaseMaster()
                                {
                                    Code = Preferences.Get("UserCode", string.Empty),
                                    Description = Preferences.Get("AuxilaryUsername", string.Empty),
                                    DisplayName = Preferences.Get("UserCode", string.Empty)
                                });
                            }
                        });

                        if (commonDomain.UserMasterLovDetails != null)
                        {
                            // Copied into a new list each search, so the suggestion objects differ
                            // between searches; the selection handler below compares users by Code
                            // for that reason.
                            this.helpDeskListingPageModel.UserType = new List<BaseMaster>(commonDomain.UserMasterLovDetails);
                            this.usertype.ItemsSource = this.helpDeskListingPageModel.UserType;
                        }
                        else
                        {
                            this.usertype.ItemsSource = new List<string>();
                        }

                        // Reopens the gate so the next text change may start a new search.
                        this.isRemoteSearchRunning = true;
                        this.helpDeskListingPageModel.IsFilterApplied = true;
                    }
                }
                else
                {
                    Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }
            }
            catch (Exception)
            {
                // Reopening the gate on failure keeps later typing able to search; the error
                // itself is dropped without a message.
                this.isRemoteSearchRunning = true;
            }
        }

        /// <summary>
        /// Tokencollection change event 
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void ApplicationSupport_TokensCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // The KeyString of each added support type is matched against the CharValue1
                    // of every category LOV entry, and matches are appended to the existing
                    // Category list.
                    var addedSupportTypes = e.NewItems.OfType<BaseMaster>().ToList();
                    // If App.LovCommonDomain is null the null-conditional yields null, AddRange
                    // throws, and the catch resets Category to an empty list.
                    this.helpDeskListingPageModel.Category.AddRange(App.LovCommonDomain?.CategoryMasterLovDetails.Where(c => addedSupportTypes.Any(m => m.KeyString == c.CharValue1)).ToList());
                    // Removes DisplayName duplicates by walking a copy: with two entries both
                    // named "Net", the first sees a count of 2 and is removed, the second then
                    // sees 1 and stays, so the last duplicate survives.
                    foreach (var baseMaster in new List<BaseMaster>(this.helpDeskListingPageModel.Category))
                    {
                        if (this.helpDeskListingPageModel.Category.Count(c => c.DisplayName == baseMaster.DisplayName) > 1)
                        {
                            this.helpDeskListingPageModel.Category.Remove(baseMaster);
                        }
                    }

                    this.helpDeskListingPageModel.IsFilterApplied = true;
                    // Replaced rather than appended: the list holds only applications for the
                    // support types added in this event.
                    this.helpDeskListingPageModel.ApplicationType = App.LovCommonDomain?.ApplicationMasterLovDetails.Where(c => addedSupportTypes.Any(m => m.KeyString == c.CharValue1)).ToList();
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Only the first removed support type's KeyString is used to choose which
                    // categories to drop.
                    var removedSupportTypes = e.OldItems.OfType<BaseMaster>().ToList();
                    // A copy is iterated because Category is modified inside the loop.
                    foreach (var basemaster in new List<BaseMaster>(this.helpDeskListingPageModel.Category.Where(c => c.CharValue1 == removedSupportTypes.FirstOrDefault().KeyString)))
                    {
                        this.helpDeskListingPageModel.Category.Remove(basemaster);
                        if (this.category.Tokens.Count > 0)
                        {
                            // For each selected category token sharing the removed category's
                            // CharValue1, subcategory tokens whose CharValue3 equals that token's
                            // KeyString are removed first, then the category token itself, so no
                            // subcategory token outlives its category.
                            foreach (BaseMaster bm in this.category.Tokens.ToList())
                            {
                                if (bm.CharValue1 == basemaster.CharValue1)
                                {
                                    if (this.subCategory.Tokens.Count > 0)
                                    {
                                        foreach (BaseMaster item in this.subCategory.Tokens.ToList())
                                        {
                                            if (bm.KeyString == item.CharValue3)
                                            {
                                                this.subCategory.Tokens.Remove(item);

                                                // The loop runs over a copy, so breaking when the
                                                // box empties only skips the remaining iterations.
                                                if (this.subCategory.Tokens.Count == 0)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    this.category.Tokens.Remove(bm);
                                    if (this.category.Tokens.Count == 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    this.helpDeskListingPageModel.IsFilterApplied = true;
                }
                else
                {
                    // Any other action, such as the Reset raised when the tokens are cleared,
                    // empties the Category list entirely.
                    this.helpDeskListingPageModel.Category = new List<BaseMaster>();
                }
            }
            catch (Exception)
            {
                this.helpDeskListingPageModel.Category = new List<BaseMaster>();
            }
        }

        /// <summary>
        /// Tokencollection change event 
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Category_TokensCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Subcategories are added only when both an application and a module have been
                    // chosen, since each subcategory is keyed on both.
                    if (!string.IsNullOrEmpty(this.helpDeskListingPageModel.ApplicationSearchText) && !string.IsNullOrEmpty(this.helpDeskListingPageModel.ModuleSearchText))
                    {
                        // FindIndex returns -1 when no entry matches; indexing with -1 below then
                        // throws, and the catch shows the message as an alert.
                        int applicationindex = this.helpDeskListingPageModel.ApplicationType.FindIndex(this.IsApplicationType);

                        int moduleindex = this.helpDeskListingPageModel.Module.FindIndex(this.IsModuleType);

                        // Loops over every current category token, not only the added ones, and
                        // adds subcategories whose CharValue1, CharValue2 and CharValue3 equal the
                        // application, module and category keys.
                        foreach (BaseMaster catbaseMaster in this.category.Tokens)
                        {
                            this.helpDeskListingPageModel.SubCategory.AddRange(App.LovCommonDomain?.SubCategoryMasterLovDetails.Where(c => c.CharValue1 == this.helpDeskListingPageModel.ApplicationType[applicationindex].KeyString && c.CharValue2 == this.helpDeskListingPageModel.Module[moduleindex].KeyString && c.CharValue3 == catbaseMaster.KeyString).ToList());
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // As with support types, only the first removed category's KeyString picks the
                    // subcategories to drop; each is removed from both the suggestion list and the
                    // token box.
                    var removedCategories = e.OldItems.OfType<BaseMaster>().ToList();
                    foreach (var basemaster in new List<BaseMaster>(this.helpDeskListingPageModel.SubCategory.Where(c => c.CharValue3 == removedCategories.FirstOrDefault().KeyString)))
                    {
                        this.helpDeskListingPageModel.SubCategory.Remove(basemaster);
                        this.subCategory.Tokens.Remove(basemaster);
                    }

                    this.helpDeskListingPageModel.IsFilterApplied = true;
                }
            }
            catch (Exception ex)
            {
                Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Tokencollection change event 
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void SubCategory_TokensCollectionChangedAsync(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// autocomplete event of application support type
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void SupportType_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            try
            {
                var basemaster = e.DataItem as BaseMaster;

                // Category, application and nature suggestions are rebuilt from the LOV lists
                // whose CharValue1 equals the chosen support type's KeyString.
                this.helpDeskListingPageModel.Category = App.LovCommonDomain?.CategoryMasterLovDetails.Where(c => c.CharValue1 == basemaster.KeyString).ToList();
                this.helpDeskListingPageModel.ApplicationType = App.LovCommonDomain?.ApplicationMasterLovDetails.Where(c => c.CharValue1 == basemaster.KeyString).ToList();
                this.helpDeskListingPageModel.Nature = App.LovCommonDomain?.SupportNatureMasterLovDetails.Where(c => c.CharValue1 == basemaster.KeyString).ToList();
                // Application, module, category and subcategory choices belong to the previous
                // support type, so they are all reset here.
                this.helpDeskListingPageModel.ApplicationSearchText = string.Empty;
                this.helpDeskListingPageModel.ModuleSearchText = string.Empty;
                this.category.Tokens.Clear();
                this.subCategory.Tokens.Clear();
                this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                this.helpDeskListingPageModel.IsFilterApplied = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// autocomplete event of application
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Application_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var basemaster = e.DataItem as BaseMaster;
            // Modules are filtered by CharValue1 against the chosen application's KeyString; the
            // null check below covers a null App.LovCommonDomain.
            this.helpDeskListingPageModel.Module = App.LovCommonDomain?.ModuleMasterLovDetails.Where(c => c.CharValue1 == basemaster.KeyString).ToList();
            if (this.helpDeskListingPageModel.Module == null)
            {
                this.helpDeskListingPageModel.Module = new List<BaseMaster>();
            }

            // Module and subcategory depend on the application, so both are cleared; unlike the
            // sibling handlers this one does not set IsFilterApplied.
            this.helpDeskListingPageModel.ModuleSearchText = string.Empty;
            this.subCategory.Tokens.Clear();
            this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
        }

        /// <summary>
        /// autocomplete event of module
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Module_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            var basemaster = e.DataItem as BaseMaster;

            // Both lookups are null-conditional here, so a missing LOV domain or program list
            // yields null, which is replaced with an empty list below.
            this.helpDeskListingPageModel.Program = App.LovCommonDomain?.ProgramMasterLovDetails?.Where(c => c.CharValue1 == basemaster.KeyString).ToList();
            if (this.helpDeskListingPageModel.Program == null)
            {
                this.helpDeskListingPageModel.Program = new List<BaseMaster>();
            }

            // Subcategories are keyed on the module, so a new module invalidates the chosen ones.
            this.subCategory.Tokens.Clear();
            this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
            this.helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// autocomplete event of status
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Status_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            // Choosing an item that is already a token removes that token.
            if (this.status.Tokens.Contains(e.DataItem))
            {
                this.status.Tokens.Remove(e.DataItem);
            }

            this.helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// autocomplete event of user type
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Usertype_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            try
            {
                var basemaster = e.DataItem as BaseMaster;

                // Compared by Code rather than by reference because the user suggestions are
                // rebuilt as new objects on every search; a copy is iterated so removal inside the
                // loop is allowed.
                foreach (var item in this.usertype.Tokens.OfType<BaseMaster>().ToList())
                {
                    if (item.Code == basemaster.Code)
                    {
                        this.usertype.Tokens.Remove(item);
                    }
                }

                this.helpDeskListingPageModel.IsFilterApplied = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// autocomplete event of nature
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Nature_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            // Same already-a-token removal as the status box.
            if (this.nature.Tokens.Contains(e.DataItem))
            {
                this.nature.Tokens.Remove(e.DataItem);
            }

            this.helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// autocomplete event of category
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Category_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            if (this.category.Tokens.Contains(e.DataItem))
            {
                this.category.Tokens.Remove(e.DataItem);
            }

            this.helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// autocomplete event of subcategory
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void SubCategory_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            if (this.subCategory.Tokens.Contains(e.DataItem))
            {
                this.subCategory.Tokens.Remove(e.DataItem);
            }

            this.helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// Autocomplete event of occurence
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Occurence_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            if (this.occurence.Tokens.Contains(e.DataItem))
            {
                this.occurence.Tokens.Remove(e.DataItem);
            }

            this.helpDeskListingPageModel.IsFilterApplied = true;
        }

        /// <summary>
        /// Focus of supporttype
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void SupportType_Focused(object sender, FocusEventArgs e)
        {
            // Opening the suggestions on focus lets the user browse the full list without typing;
            // the other focus handlers below do the same for their boxes.
            this.supportType.ShowSuggestions();
        }

        /// <summary>
        /// Focus of category
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Category_Focused(object sender, FocusEventArgs e)
        {
            this.category.ShowSuggestions();
        }

        /// <summary>
        /// Focus of subcategory
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void SubCategory_Focused(object sender, FocusEventArgs e)
        {
            this.subCategory.ShowSuggestions();
        }

        /// <summary>
        /// focus of status
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Status_Focused(object sender, FocusEventArgs e)
        {
            this.status.ShowSuggestions();
        }

        /// <summary>
        /// Focus of severity
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Severity_Focused(object sender, FocusEventArgs e)
        {
            this.severity.ShowSuggestions();
        }

        /// <summary>
        /// focus of nature
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Nature_Focused(object sender, FocusEventArgs e)
        {
            this.nature.ShowSuggestions();
        }

        /// <summary>
        /// focus of application
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Application_Focused(object sender, FocusEventArgs e)
        {
            this.application.ShowSuggestions();
        }

        /// <summary>
        /// focus of user type
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Usertype_Focused(object sender, FocusEventArgs e)
        {
            // When the box already shows the stored AuxilaryUsername the suggestions are hidden
            // instead of shown.
            if (this.usertype.Text != Preferences.Get("AuxilaryUsername", string.Empty))
            {
                this.usertype.ShowSuggestions();
            }
            else
            {
                this.usertype.HideSuggestions();
            }
        }

        /// <summary>
        /// focus of module
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Module_Focused(object sender, FocusEventArgs e)
        {
            this.module.ShowSuggestions();
        }

        /// <summary>
        /// focus of program
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Program_Focused(object sender, FocusEventArgs e)
        {
            this.program.ShowSuggestions();
        }

        /// <summary>
        /// focus of support group
        /// </summary>
        /// <param name="sender"> sender</param>
        /// <param name="e"> arguments </param>
        private void supportGroup_Focused(object sender, FocusEventArgs e)
        {
            this.supportgroup.ShowSuggestions();
        }

        /// <summary>
        /// focus of support executive
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void supportexecutive_Focused(object sender, FocusEventArgs e)
        {
            this.supportexecutive.ShowSuggestions();
        }

        /// <summary>
        /// Focusout of supporttype
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void SupportType_Unfocused(object sender, FocusEventArgs e)
        {
            // An empty support type invalidates everything that depends on it, so dependent
            // tokens, texts and lists are cleared.
            if (string.IsNullOrEmpty(this.helpDeskListingPageModel.SearchSupportType))
            {
                // Queued on the main thread, so the clearing runs after the current focus event
                // has finished.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.category.Tokens.Clear();
                    this.subCategory.Tokens.Clear();
                    this.application.Text = string.Empty;
                    this.module.Text = string.Empty;
                    this.helpDeskListingPageModel.Category = new List<BaseMaster>();
                    this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                    this.helpDeskListingPageModel.ApplicationType = new List<BaseMaster>();
                    this.helpDeskListingPageModel.Module = new List<BaseMaster>();
                    this.helpDeskListingPageModel.Nature = new List<BaseMaster>();
                });
            }
            else
            {
                // Text that matches no support type's DisplayName exactly is discarded along with
                // all dependent state; text that does match leaves everything as it is.
                if (!this.helpDeskListingPageModel.ApplicationSupport.Any(c => c.DisplayName == this.helpDeskListingPageModel.SearchSupportType))
                {
                    this.helpDeskListingPageModel.SearchSupportType = string.Empty;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.category.Tokens.Clear();
                        this.subCategory.Tokens.Clear();
                        this.application.Text = string.Empty;
                        this.module.Text = string.Empty;
                        // This branch also clears the nature tokens and both search texts, which
                        // the empty-text branch above does not.
                        this.nature.Tokens.Clear();
                        this.helpDeskListingPageModel.Category = new List<BaseMaster>();
                        this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                        this.helpDeskListingPageModel.ApplicationType = new List<BaseMaster>();
                        this.helpDeskListingPageModel.Module = new List<BaseMaster>();
                        this.helpDeskListingPageModel.ModuleSearchText = string.Empty;
                        this.helpDeskListingPageModel.ApplicationSearchText = string.Empty;
                        this.helpDeskListingPageModel.Nature = new List<BaseMaster>();
                    });
                }
            }
        }

        /// <summary>
        /// Focusout of category
        /// </summary>
        /// <param name="sender"> sender </param>
        /// <param name="e"> arguments </param>
        private void Category_Unfocused(object sender, FocusEventArgs e)
        {
            // With no category tokens left, no subcategory can apply, so subcategory tokens and
            // suggestions are cleared.
            if (this.category.Tokens.Count <= 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.subCategory.Tokens.Clear();
                    this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                });
            }

            // Leftover typed text must equal a category DisplayName exactly; for example "Netw"
            // with only "Network" in the list does not match, so the text and subcategories are
            // cleared.
            if (!string.IsNullOrEmpty(this.category.Text))
            {
                if (!this.helpDeskListingPageModel.Category.Any(c => c.DisplayName == this.category.Text))
                {
                    this.category.Text = string.Empty;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.subCategory.Tokens.Clear();
                        this.helpDeskListingPageModel.SubCategory = new List<BaseMaster>();
                    });
                }
            }
        }

        #endregion
    }
}
