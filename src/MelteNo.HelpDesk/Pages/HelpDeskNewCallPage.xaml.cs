/*
 * Runs a new help desk call form whose autocomplete pickers cascade: support type, then
 * application, module and category, then sub category and nature. Every handler reads and writes
 * one page model. Selection handlers filter master lists from App.LovCommonDomain by comparing
 * each entry's CharValue fields with the chosen item's KeyString, store the filtered lists on the
 * model, clear dependent text and post focus to the next picker. Unfocused handlers drop typed
 * text that matches no DisplayName in the current list, and when a parent field is blank they also
 * empty its children. Attachment taps open or delete files, and both back paths run the model's
 * BackCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelteNo.HelpDesk.CustomControls;
using MelteNo.HelpDesk.Resx;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpDeskNewCallPage : ContentPage
    {
        /// <summary>
        /// Created in the constructor and set as BindingContext; every handler below reads and
        /// changes this one instance, so it holds all of the form's shared state.
        /// </summary>
        HelpDeskNewCallPageModel helpDeskNewCallPageModel;

        public HelpDeskNewCallPage()
        {
            // A failure at any step is shown in an alert instead of being thrown, and handlers
            // from the steps after the failing one are then never attached.
            try
            {
                InitializeComponent();
                // Pads the page so its content stays inside the iOS safe area.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
                // The model must exist before the events below are attached, because their
                // handlers use it without a null check.
                helpDeskNewCallPageModel = new HelpDeskNewCallPageModel();
                BindingContext = helpDeskNewCallPageModel;

                // The options button only toggles the popup menu; the item picked from that menu
                // arrives as a string in OptionShow_PopupClicked.
                navigationbar.OptionsClicked += Navigationbar_OptionsClicked;

                navigationbar.BackClicked += Navigationbar_BackClicked;

                ucpopup.PopupClicked += OptionShow_PopupClicked;

                // Assigned here, after InitializeComponent has created attachmentItems.
                attachmentItems.ItemTemplate = CreateAttachmentItemTemplate();
            }
            catch (Exception ex)
            {
                DisplayAlert(AppResources.HelpDesk, ex.Message, AppResources.Ok);
            }
        }

        private void Navigationbar_OptionsClicked(object sender, EventArgs e)
        {
            // Each tap flips visibility, so a second tap hides the menu again.
            ucpopup.OptionsVisible = !ucpopup.OptionsVisible;

        }

        async void OptionShow_PopupClicked(object sender, string e)
        {
            try
            {
                // Only the "Settings" option is handled, and it toggles the drawer; any other
                // string does nothing.
                if (e == "Settings")
                {
                    drawer.IsOpen = !drawer.IsOpen;
                }
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
            }
        }

        void Navigationbar_BackClicked(object sender, System.EventArgs e)
        {
            // The toolbar back button and the hardware back button both go through the same
            // command, so back behaves the same either way.
            helpDeskNewCallPageModel.BackCommand.Execute(null);
        }

        protected override bool OnBackButtonPressed()
        {
            helpDeskNewCallPageModel.BackCommand.Execute(null);
            // Returning true marks the press as handled, so Xamarin.Forms does not pop the page
            // itself and navigation is left to BackCommand.
            return true;
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            popup.IsOpen = false;
        }

        private async void DeleteAttachment_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The sender is the tapped Image and its BindingContext is that row's
                // FileAttachment; if the cast fails, the exception goes to the alert below.
                FileAttachment attachment = (FileAttachment)((Image)sender).BindingContext;
                if (attachment != null)
                {
                    // With no connectivity an alert is shown and nothing is removed.
                    if (Global.HasConnectivity)
                    {
                        // A file that is still uploading cannot be deleted; the user gets the
                        // upload message instead.
                        if (!attachment.Isuploading)
                        {
                            // The service call takes a list, so the single attachment is wrapped
                            // in one.
                            List<FileAttachment> files = new List<FileAttachment>();
                            files.Add(attachment);
                            await App.ServiceManager.DeleteLocalAttachment(files);

                            // The row is removed from the model only after the service call has
                            // finished.
                            helpDeskNewCallPageModel.Attachments.Remove(attachment);
                            // Keeps IsAttachments in step with the list: deleting the only
                            // attachment leaves a count of 0, so the flag turns false.
                            if (helpDeskNewCallPageModel.Attachments.Count > 0)
                            {
                                helpDeskNewCallPageModel.IsAttachments = true;
                            }
                            else
                            {
                                helpDeskNewCallPageModel.IsAttachments = false;
                            }
                        }
                        else
                        {
                            Global.CommonAlertAsync(AppResources.FileUploadMessage);
                        }
                    }
                    else
                    {
                        Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                    }
                }

            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
            }

        }

        // Support Type Change
        private void SupportType_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                // If DataItem is not a BaseMaster, the cast gives null, the DisplayName read
                // throws, and the empty catch swallows it, so nothing changes.
                BaseMaster objBasemaster = e.DataItem as BaseMaster;
                // "Not Specified" fills the rest in automatically. Categories whose CharValue1
                // equals the support type's KeyString are kept, and the first of them is chosen.
                // Its KeyString then filters sub categories the same way, and the first sub
                // category is chosen too.
                if (objBasemaster.DisplayName == "Not Specified")
                {
                    helpDeskNewCallPageModel.Category = App.LovCommonDomain?.CategoryMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                    // If LovCommonDomain or its category list is null, Category is null here and
                    // this line throws, which ends the handler silently.
                    helpDeskNewCallPageModel.CategoryString= helpDeskNewCallPageModel.Category.FirstOrDefault()?.DisplayName;

                    helpDeskNewCallPageModel.SubCategory = App.LovCommonDomain?.SubCategoryMasterLovDetails?.Where(c => c.CharValue1 == helpDeskNewCallPageModel.Category.FirstOrDefault()?.KeyString).ToList();
                    helpDeskNewCallPageModel.SubCategoryString= helpDeskNewCallPageModel.SubCategory.FirstOrDefault()?.DisplayName;

                    helpDeskNewCallPageModel.Nature = App.LovCommonDomain?.SupportNatureMasterLovDetails.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                    helpDeskNewCallPageModel.ApplicationType= App.LovCommonDomain?.ApplicationMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();

                    // Nature text is set directly rather than picked from the filtered Nature
                    // list.
                    helpDeskNewCallPageModel.NatureString= "Not Specified";
                }
                else
                {
                    // For any other support type, the category, application and nature lists are
                    // narrowed by its key. All dependent text is then cleared so the user picks
                    // again from the application down.
                    helpDeskNewCallPageModel.Category = App.LovCommonDomain?.CategoryMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                    helpDeskNewCallPageModel.ApplicationType = App.LovCommonDomain?.ApplicationMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                    helpDeskNewCallPageModel.Nature = App.LovCommonDomain?.SupportNatureMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();

                    helpDeskNewCallPageModel.ApplicationString = string.Empty;
                    helpDeskNewCallPageModel.CategoryString= string.Empty;
                    helpDeskNewCallPageModel.SubCategoryString= string.Empty;
                    helpDeskNewCallPageModel.ModuleString = string.Empty;

                    // Focus is queued on the main thread, so it runs after the autocomplete has
                    // finished handling the selection.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        application.Focus();
                    });
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        // Application finalize
        private void Application_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                BaseMaster objBasemaster = e.DataItem as BaseMaster;
                // Modules are narrowed by the application's KeyString; a null result is swapped
                // for an empty list so that Module_Unfocused and the category handler can call Any
                // and IndexOf on it.
                helpDeskNewCallPageModel.Module = App.LovCommonDomain?.ModuleMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                if(helpDeskNewCallPageModel.Module == null)
                {
                    helpDeskNewCallPageModel.Module = new List<BaseMaster>();
                }
                // Sub category and module both depend on the application, so both are cleared.
                helpDeskNewCallPageModel.SubCategoryString = string.Empty;
                helpDeskNewCallPageModel.ModuleString = string.Empty;
                Device.BeginInvokeOnMainThread(() =>
                {
                    module.Focus();
                });
            }
            catch (System.Exception ex)
            {

            }
        }

        // Module finalize
        private void Module_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                BaseMaster objBasemaster = e.DataItem as BaseMaster;
                // Programs are narrowed by the module's KeyString, with the same null-to-empty
                // guard; focus then moves to category, not to program.
                helpDeskNewCallPageModel.Program = App.LovCommonDomain?.ProgramMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                if (helpDeskNewCallPageModel.Program == null)
                {
                    helpDeskNewCallPageModel.Program = new List<BaseMaster>();
                }
                helpDeskNewCallPageModel.SubCategoryString = string.Empty;
                Device.BeginInvokeOnMainThread(() =>
                {
                    category.Focus();
                });
            }
            catch (System.Exception ex)
            {

            }
        }

        // Category select
        private void Category_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                BaseMaster objBasemaster = e.DataItem as BaseMaster;
                // For a "Not Specified" category, sub categories are filtered by the category key
                // alone and the first one is chosen. If none match, SubCategory[0] throws and the
                // catch shows the message.
                if (objBasemaster.DisplayName == "Not Specified")
                {
                    int supportIndex = helpDeskNewCallPageModel.ApplicationSupport.IndexOf(helpDeskNewCallPageModel.ApplicationSupport.FirstOrDefault(c => c.DisplayName == helpDeskNewCallPageModel.SupportTypeText));
                    helpDeskNewCallPageModel.SubCategory = App.LovCommonDomain?.SubCategoryMasterLovDetails?.Where(c => c.CharValue1 == objBasemaster.KeyString).ToList();
                    helpDeskNewCallPageModel.SubCategoryString= helpDeskNewCallPageModel.SubCategory[0].DisplayName;
                }
                else
                {
                    // Finds the chosen application and module by their display text. If there is
                    // no match, FirstOrDefault gives null and IndexOf(null) gives -1 when the list
                    // holds no null, so ElementAtOrDefault gives null as well.
                    int applicationIndex = helpDeskNewCallPageModel.ApplicationType.IndexOf(helpDeskNewCallPageModel.ApplicationType.FirstOrDefault(c => c.DisplayName == helpDeskNewCallPageModel.ApplicationString));
                    int moduleIndex = helpDeskNewCallPageModel.Module.IndexOf(helpDeskNewCallPageModel.Module.FirstOrDefault(c => c.DisplayName == helpDeskNewCallPageModel.ModuleString));
                    // A sub category must match all three keys: CharValue1 equals the
                    // application's key, CharValue2 the module's key, and CharValue3 the
                    // category's key. With application key A, module key M and category key C,
                    // only entries (A, M, C) are kept.
                    helpDeskNewCallPageModel.SubCategory = App.LovCommonDomain?.SubCategoryMasterLovDetails?.Where(c => c.CharValue1 == helpDeskNewCallPageModel.ApplicationType.ElementAtOrDefault(applicationIndex)?.KeyString && c.CharValue2 == helpDeskNewCallPageModel.Module.ElementAtOrDefault(moduleIndex)?.KeyString && c.CharValue3 == objBasemaster.KeyString).ToList();
                    // Clears both the control's text and the model's string in one chained
                    // assignment.
                    subCategory.Text = helpDeskNewCallPageModel.SubCategoryString=string.Empty;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        subCategory.Focus();
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Unlike the other selection handlers, this one shows its errors instead of
                // swallowing them.
                Global.CommonAlertAsync(ex.Message);
            }
        }

        // Sub Category finalize
        private void SubCategory_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                // Selecting a sub category loads nothing; it only moves focus to nature.
                Device.BeginInvokeOnMainThread(() =>
                {
                    nature.Focus();
                });
            }
            catch (System.Exception ex)
            {

            }
        }

        #region Autocomplete focused
        private void SupportType_Focused(object sender, FocusEventArgs e)
        {
            // Opening the suggestions on focus lets the user see the choices without typing.
            supportType.ShowSuggestions();
        }

        private void Category_Focused(object sender, FocusEventArgs e)
        {
            // The initial value is always overwritten. Suggestions appear only when the support
            // type text exactly matches an ApplicationSupport DisplayName; otherwise the category
            // list is emptied, so no category can be picked before a valid support type.
            BaseMaster objBasemaster = new BaseMaster();
            if (!String.IsNullOrEmpty(supportType.Text))
            {
                objBasemaster = helpDeskNewCallPageModel.ApplicationSupport.FirstOrDefault(c => c.DisplayName == supportType.Text);
            }
            else
            {
                objBasemaster = null;
            }

            if (objBasemaster != null)
            {
                category.ShowSuggestions();
            }
            else
            {
                helpDeskNewCallPageModel.Category = new List<BaseMaster>();
            }
        }

        private void SubCategory_Focused(object sender, FocusEventArgs e)
        {
            // Works like Category_Focused one level down, gating sub category suggestions on
            // category text that exists in the current Category list.
            BaseMaster objBasemaster = new BaseMaster();
            if (!String.IsNullOrEmpty(category.Text))
            {
                objBasemaster = helpDeskNewCallPageModel.Category.FirstOrDefault(c => c.DisplayName == category.Text);
            }
            else
            {
                objBasemaster = null;
            }

            if (objBasemaster != null)
            {
                subCategory.ShowSuggestions();
            }
            else
            {
                helpDeskNewCallPageModel.SubCategory= new List<BaseMaster>();
            }
        }

        private void Status_Focused(object sender, FocusEventArgs e)
        {
            status.ShowSuggestions();
        }

        private void Nature_Focused(object sender, FocusEventArgs e)
        {
        }

        private void Application_Focused(object sender, FocusEventArgs e)
        {
            application.ShowSuggestions();
        }

        private void Module_Focused(object sender, FocusEventArgs e)
        {
            module.ShowSuggestions();
        }

        private void Program_Focused(object sender, FocusEventArgs e)
        {
            program.ShowSuggestions();
        }

        #endregion

        #region Autocomplete Unfocused
        private void SupportType_Unfocused(object sender, FocusEventArgs e)
        {
            // Typed text that matches no support type is cleared, so only listed values stay.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.SupportTypeText))
            {
                var support = helpDeskNewCallPageModel.ApplicationSupport.Any(c => c.DisplayName == helpDeskNewCallPageModel.SupportTypeText);
                if (!support)
                {
                    helpDeskNewCallPageModel.SupportTypeText= string.Empty;
                }
            }
            else
            {
                // A blank support type resets every list and string that depends on it.
                helpDeskNewCallPageModel.ApplicationType = new List<BaseMaster>();
                helpDeskNewCallPageModel.Nature = new List<BaseMaster>();
                helpDeskNewCallPageModel.Category = new List<BaseMaster>();
                helpDeskNewCallPageModel.ApplicationString=string.Empty;
                helpDeskNewCallPageModel.CategoryString=string.Empty;
                helpDeskNewCallPageModel.SubCategoryString=string.Empty;
                helpDeskNewCallPageModel.ModuleString=string.Empty;
                helpDeskNewCallPageModel.NatureString=string.Empty;
            }
        }

        private void Category_Unfocused(object sender, FocusEventArgs e)
        {
            // Text that matches no listed category is cleared; a blank category also clears the
            // sub category and its list.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.CategoryString))
            {
                var category = helpDeskNewCallPageModel.Category.Any(c => c.DisplayName == helpDeskNewCallPageModel.CategoryString);
                if (!category)
                    helpDeskNewCallPageModel.CategoryString= string.Empty;
            }
            else if (String.IsNullOrEmpty(helpDeskNewCallPageModel.CategoryString))
            {
                helpDeskNewCallPageModel.SubCategoryString= string.Empty;
                helpDeskNewCallPageModel.SubCategory= new List<BaseMaster>();
            }
        }

        private void SubCategory_Unfocused(object sender, FocusEventArgs e)
        {
            // Sub category has no children, so only the match check runs.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.SubCategoryString))
            {
                var subCategory = helpDeskNewCallPageModel.SubCategory.Any(c => c.DisplayName == helpDeskNewCallPageModel.SubCategoryString);
                if (!subCategory)
                    helpDeskNewCallPageModel.SubCategoryString= string.Empty;
            }
        }

        private void Status_Unfocused(object sender, FocusEventArgs e)
        {
            // Status and severity follow the same rule: text not found among the list's
            // DisplayNames is blanked.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.StatusString))
            {
                var status = helpDeskNewCallPageModel.Status.Any(c => c.DisplayName == helpDeskNewCallPageModel.StatusString);
                if (!status)
                    helpDeskNewCallPageModel.StatusString= string.Empty;
            }
        }

        private void Severity_Unfocused(object sender, FocusEventArgs e)
        {
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.SeverityString))
            {
                var severity = helpDeskNewCallPageModel.Severity.Any(c => c.DisplayName == helpDeskNewCallPageModel.SeverityString);
                if (!severity)
                    helpDeskNewCallPageModel.SeverityString= string.Empty;
            }
        }

        private void Nature_Unfocused(object sender, FocusEventArgs e)
        {
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.NatureString))
            {
                var nature = helpDeskNewCallPageModel.Nature.Any(c => c.DisplayName == helpDeskNewCallPageModel.NatureString);
                if (!nature)
                    helpDeskNewCallPageModel.NatureString= string.Empty;
            }
        }

        private void Application_Unfocused(object sender, FocusEventArgs e)
        {
            // A blank application clears module and sub category together with their lists,
            // because both were filtered through it.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.ApplicationString))
            {
                var application = helpDeskNewCallPageModel.ApplicationType.Any(c => c.DisplayName == helpDeskNewCallPageModel.ApplicationString);
                if (!application)
                    helpDeskNewCallPageModel.ApplicationString= string.Empty;
            }
            else if (String.IsNullOrEmpty(helpDeskNewCallPageModel.ApplicationString))
            {
                helpDeskNewCallPageModel.SubCategoryString= string.Empty;
                helpDeskNewCallPageModel.ModuleString= string.Empty;
                helpDeskNewCallPageModel.Module = new List<BaseMaster>();
                helpDeskNewCallPageModel.SubCategory= new List<BaseMaster>();
            }
        }

        private void Module_Unfocused(object sender, FocusEventArgs e)
        {
            // A blank module clears the program text and the program list, which was narrowed by
            // the module key.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.ModuleString))
            {
                var module = helpDeskNewCallPageModel.Module.Any(c => c.DisplayName == helpDeskNewCallPageModel.ModuleString);
                if (!module)
                    helpDeskNewCallPageModel.ModuleString= string.Empty;
            }
            else if (String.IsNullOrEmpty(helpDeskNewCallPageModel.ModuleString))
            {
                helpDeskNewCallPageModel.ProgramString= string.Empty;
                helpDeskNewCallPageModel.Program= new List<BaseMaster>();
            }
        }

        private void Program_Unfocused(object sender, FocusEventArgs e)
        {
            // Program is the last level, so an unmatched value is simply cleared.
            if (!String.IsNullOrEmpty(helpDeskNewCallPageModel.ProgramString))
            {
                var program = helpDeskNewCallPageModel.Program.Any(c => c.DisplayName == helpDeskNewCallPageModel.ProgramString);
                if (!program)
                    helpDeskNewCallPageModel.ProgramString= string.Empty;
            }
        }

        #endregion

        #region Attachments
        private async void DownloadAttachment_Tapped(object sender, EventArgs e)
        {
            try
            {
                FileAttachment helpdeskAttachment = (FileAttachment)((Image)sender).BindingContext;

                // Opening is blocked while the file is still uploading.
                if (!helpdeskAttachment.Isuploading)
                {
                    helpDeskNewCallPageModel.ShowBusyIndicator(true);
                    // The short await returns control to the UI loop before OpenFile runs, which
                    // lets the busy indicator appear.
                    await Task.Delay(30);
                    if (!string.IsNullOrEmpty(helpdeskAttachment.Path))
                    {
                        // The platform's IUtils implementation opens the file; an empty path skips
                        // this call but still hides the indicator.
                        DependencyService.Get<IUtils>().OpenFile(helpdeskAttachment.Path);

                    }
                    helpDeskNewCallPageModel.ShowBusyIndicator(false);
                }
                else
                {
                    Global.CommonAlertAsync(AppResources.FileUploadMessage);
                }
            }
            catch (Exception ex)
            {
                // Hides the indicator on failure so it is not left showing after the alert.
                helpDeskNewCallPageModel.ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
                
            }
        }

        #endregion
    }
}
