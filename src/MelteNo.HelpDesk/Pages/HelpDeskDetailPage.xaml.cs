/*
 * Drives the help desk ticket detail page: the constructor builds a page model from the ticket and
 * mode, makes it the binding context, wires navigation and popup events and assigns the list item
 * templates. Back handling closes the attachment popup first, then the drawer, and only then runs
 * the model's back command. Attachment taps open a local file, download through the model or
 * delete, and all three refuse while an upload is running. The autocomplete handlers form a
 * cascade: picking a support type, application, module, category or support group filters the next
 * lookup list from App.LovCommonDomain by matching CharValue fields against the picked key, clears
 * the dependent fields and queues focus to the next box. Most Focused handlers then hide the
 * previous box's suggestions and show their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls.ListView;
using MelteNo.HelpDesk.Resx;
using Plugin.FilePicker;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace MelteNo.HelpDesk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpDeskDetailPage : ContentPage
    {
        /// <summary>
        /// Page model that is also the BindingContext; every handler reads and writes its lists and
        /// search texts, so the controls and the model stay in step.
        /// </summary>
        HelpDeskDetailPageModel helpDeskDetailPageModel;
        /// <summary>
        /// Last response row tapped in the response list, set in ResponseItems_ItemTapped.
        /// </summary>
        HelpdeskResponseBase helpdeskResponseBase;
        HelpdeskBase glbHelpdeskBase;
        #region Constructor
        //Helpdesk Detail Page
        public HelpDeskDetailPage(HelpdeskBase helpdeskBase, string mode)
        {
            // Any failure during setup is shown as an alert instead of escaping the constructor;
            // DisplayAlert is not awaited, so construction still returns at once.
            try
            {
                // Must run before everything below, because the named controls used here only
                // exist after the XAML is loaded.
                InitializeComponent();
             
                // On iOS this keeps the page content inside the safe area, clear of the status bar
                // and screen edges.
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
                helpDeskDetailPageModel = new HelpDeskDetailPageModel(helpdeskBase,mode);
                glbHelpdeskBase = helpdeskBase;
                BindingContext = helpDeskDetailPageModel;
                navigationbar.OptionsClicked += Navigationbar_OptionsClicked;

                navigationbar.BackClicked += Navigationbar_BackClicked;
                ucpopup.PopupClicked += OptionShow_PopupClicked;
                // The response list builds each cell through a factory method, while the other
                // lists get ready-made templates.
                responseItems.ItemTemplate = new DataTemplate(CreateResponseCell);
                initialAttachmentItems.ItemTemplate = CreateAttachmentTemplate();
                responseAttachmentItems.ItemTemplate = CreateEditableAttachmentTemplate();
                severityItems.ItemTemplate = CreateSeverityItemTemplate();
                occuranceItems.ItemTemplate = CreateOccurrenceItemTemplate();
                // Template the support executive box shows while it is searching for suggestions.
                SupportExecutive.LoadingTemplate = CreateSearchingTemplate();
                helpDeskDetailPageModel.IsCategorizedVisible = false;
                // User mode "U" gets a grey response field; every other mode gets white.
                if (App.UserMode == "U")
                {
                    responseField.BackgroundColor = Xamarin.Forms.Color.FromHex("#D3D3D3");
                }
                else
                {
                    responseField.BackgroundColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert(AppResources.HelpDesk, ex.Message, AppResources.Ok);
            }
        }

        /// <summary>
        /// Returning true always consumes the hardware back press, so the page only navigates
        /// through the model's BackCommand, and only when neither the attachment popup nor the
        /// drawer is open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (attachpopup.IsVisible)
            {
                attachpopup.IsVisible = false;
                // Closing the popup also turns the navigation bar back on.
                navigationbar.IsEnabled = true;
            }
            else if (drawer.IsOpen)
            {
                drawer.IsOpen = false;
            }
            else
            {
                helpDeskDetailPageModel.BackCommand.Execute(null);
            }
            return true;
        }

        /// <summary>
        /// Each press toggles the options popup: open if closed, closed if open.
        /// </summary>
        private void Navigationbar_OptionsClicked(object sender, EventArgs e)
        {
            ucpopup.OptionsVisible = !ucpopup.OptionsVisible;
        }

        private void Navigationbar_BackClicked(object sender, EventArgs e)
        {
            helpDeskDetailPageModel.BackCommand.Execute(null);
        }

        /// <summary>
        /// Only the "Settings" option is handled, and it toggles the drawer; any other option
        /// string does nothing here.
        /// </summary>
        private async void OptionShow_PopupClicked(object sender, string e)
        {
            try
            {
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
        #endregion
        #region Response and attachment rows
        /// <summary>
        /// Draws one dashed diagonal across the canvas. The dash array gives 10 px on and 10 px
        /// off, so one cycle is 20 px, and a phase of 20 lands back at the start of a dash.
        /// </summary>
        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            using SKPathEffect dash = SKPathEffect.CreateDash(new float[] { 10, 10 }, 20);
            using SKPaint paint = new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                Color = Color.FromHex("#ACADAF").ToSKColor(),
                StrokeWidth = 8,
                PathEffect = dash,
            };
            using SKPath path = new SKPath();
            // Clearing first stops each repaint from drawing over the previous frame.
            canvas.Clear();
            // With no MoveTo, Skia starts the path at (0,0), so the line runs from the top-left
            // corner to the bottom-right corner in pixel size.
            path.LineTo(args.Info.Width, args.Info.Height);
            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Turns on the media picker section of the model.
        /// </summary>
        private void Attachment_Clicked(object sender, EventArgs e)
        {
            helpDeskDetailPageModel.IsMediaVisible = true;
        }

        /// <summary>
        /// Only unread responses are passed to the model's HelpdeskCategoryUpdate, so tapping a
        /// response that is already read triggers no update.
        /// </summary>
        private void ResponseItems_ItemTapped(object sender, ItemTapEventArgs e)
        {
            helpdeskResponseBase = (HelpdeskResponseBase)e.Item;
            if (helpdeskResponseBase.ReadStatus?.Code == AppConstants.UnReadCode)
            {
                helpDeskDetailPageModel.HelpdeskCategoryUpdate(helpdeskResponseBase);
            }
        }

        private void ListResponseReply_Tapped(object sender, EventArgs e)
        {
            // The reply icon's BindingContext is the response row it sits in.
            var response = (HelpdeskResponseBase)((Image)sender).BindingContext;
            if (response != null)
            {
                helpDeskDetailPageModel.OpenResponseForm(response, AppConstants.Reply);
            }
        }

        /// <summary>
        /// Deletion needs connectivity and refuses while the file is uploading. When a matching
        /// FileAttachment exists, its local copy is deleted and it is removed from Attachments; the
        /// row always leaves ResponseAttachments.
        /// </summary>
        private async void Delete_Tapped(object sender, EventArgs e)
        {
            try
            {
                HelpdeskAttachment attachment = (HelpdeskAttachment)((Image)sender).BindingContext;
                // Matched by FileUniqueID; null when the row has no pending local file.
                FileAttachment file = helpDeskDetailPageModel.Attachments.FirstOrDefault(c => c.FileUniqueID == attachment.FileUniqueID);
                if (attachment.Isuploading)
                {
                    await Global.CommonAlertAsync(AppResources.FileUploadMessage);
                }
                else if (Global.HasConnectivity)
                {
                    if (file != null)
                    {
                        // The local copy is deleted before the list entry is dropped, so a failure
                        // here leaves both lists unchanged and ends in the alert below.
                        await App.ServiceManager.DeleteLocalAttachment(new List<FileAttachment>() { file });
                        helpDeskDetailPageModel.Attachments.Remove(file);
                    }
                    helpDeskDetailPageModel.ResponseAttachments.Remove(attachment);
                    // Hides the attachment area once the last attachment is removed, for example
                    // when the count goes from 1 to 0.
                    helpDeskDetailPageModel.IsResponseAttachmentVisible = helpDeskDetailPageModel.ResponseAttachments.Count > 0;
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Three cases: uploading shows a message, a local attachment opens from its file path, and
        /// anything else is downloaded through the model.
        /// </summary>
        private async void DownloadAttachment_Tapped(object sender, EventArgs e)
        {
            HelpdeskAttachment attachment = (HelpdeskAttachment)((Image)sender).BindingContext;
            if (attachment.Isuploading)
            {
                await Global.CommonAlertAsync(AppResources.FileUploadMessage);
            }
            else if (attachment.IsLocalAttachment)
            {
                DependencyService.Get<IUtils>().OpenFile(attachment.FilePath);
            }
            else
            {
                // A null ResponseKey is sent as 0.
                helpDeskDetailPageModel.DownloadAttachment(attachment.Key, attachment.ResponseKey ?? 0);
            }
        }
        #endregion
        #region AutoComplete Events
        //Support Type event
        private void SupportType_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            // Choosing "Not Specified" preselects the first matching category and sets nature to
            // "Not Specified". Any other choice reloads category, nature and application lists for
            // the support type key, clears the fields below it and moves focus to application.
            try
            {
                // The 'as' cast gives null for a non-BaseMaster item, and the next line then
                // throws into the catch.
                BaseMaster selectedItem = e.DataItem as BaseMaster;
                if (selectedItem.DisplayName == "Not Specified")
                {
                    helpDeskDetailPageModel.CategoryItems = App.LovCommonDomain?.CategoryMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    // Null when no category matches the support type key.
                    helpDeskDetailPageModel.ACSearchCategory = helpDeskDetailPageModel.CategoryItems.FirstOrDefault()?.DisplayName;
                    helpDeskDetailPageModel.NatureItems = App.LovCommonDomain?.SupportNatureMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    helpDeskDetailPageModel.ACSearchNature = "Not Specified";
                }
                else
                {
                    helpDeskDetailPageModel.CategoryItems = App.LovCommonDomain?.CategoryMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    // Chained assignment clears both the control text and the model's search text,
                    // so neither keeps a value from the old support type.
                    category.Text = helpDeskDetailPageModel.ACSearchCategory = string.Empty;
                    application.Text = helpDeskDetailPageModel.ACApplicationSearchText = string.Empty;
                    Module.Text = helpDeskDetailPageModel.ACModuleSearchText = string.Empty;
                    SubCategory.Text = helpDeskDetailPageModel.ACSearchSubCategory = string.Empty;
                    helpDeskDetailPageModel.NatureItems = App.LovCommonDomain?.SupportNatureMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    helpDeskDetailPageModel.ApplicationTypeItems = App.LovCommonDomain?.ApplicationMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    // Focus is queued on the main thread so it runs after this selection event
                    // finishes.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        application.Focus();
                    });
                }
            }
            catch (Exception ex)
            {
                Global.CommonAlertAsync(ex.Message);
            }
        }

        //Application event
        private void Application_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                BaseMaster selectedItem = e.DataItem as BaseMaster;
                // Modules are filtered by CharValue1 equal to the chosen application's key; module
                // and subcategory are then cleared because they depended on the old application.
                helpDeskDetailPageModel.ModuleItems = App.LovCommonDomain?.ModuleMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                Module.Text = helpDeskDetailPageModel.ACModuleSearchText = string.Empty;
                SubCategory.Text = helpDeskDetailPageModel.ACSearchSubCategory = string.Empty;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Module.Focus();
                });
            }
            catch (Exception)
            {
            }
        }

        //Module event
        private void Module_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                BaseMaster selectedItem = e.DataItem as BaseMaster;
                // The null-conditional chain yields null when the program lookup is missing, and
                // the next lines swap that for an empty list so the program box always has a
                // source.
                helpDeskDetailPageModel.ProgramItems = App.LovCommonDomain?.ProgramMasterLovDetails?.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                if (helpDeskDetailPageModel.ProgramItems == null)
                {
                    helpDeskDetailPageModel.ProgramItems = new List<BaseMaster>();
                }
                Program.Text = helpDeskDetailPageModel.ACProgramSearchText = string.Empty;
                SubCategory.Text = helpDeskDetailPageModel.ACSearchSubCategory = string.Empty;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // After a module, focus moves to category rather than program.
                    category.Focus();
                });
            }
            catch (Exception)
            {
            }
        }
        //Category event
        private void Category_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                BaseMaster selectedItem = e.DataItem as BaseMaster;
                // "Not Specified" picks the first subcategory and narrows nature by three keys; an
                // empty subcategory list makes the index [0] throw, which ends in the alert below.
                if (selectedItem.DisplayName == "Not Specified")
                {
                    helpDeskDetailPageModel.SubCategoryItems = App.LovCommonDomain?.SubCategoryMasterLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    helpDeskDetailPageModel.ACSearchSubCategory = helpDeskDetailPageModel.SubCategoryItems[0].DisplayName;
                    // Finds the position of the support type currently typed, matched by display
                    // name.
                    int supportIndex = helpDeskDetailPageModel.ApplicationSupportItems.IndexOf(helpDeskDetailPageModel.ApplicationSupportItems.FirstOrDefault(c => c.DisplayName == helpDeskDetailPageModel.ACSearchSupportType));
                    // Nature entries must match all three keys: CharValue1 the support type,
                    // CharValue2 the category and CharValue3 the first subcategory.
                    helpDeskDetailPageModel.NatureItems = App.LovCommonDomain?.SupportNatureMasterLovDetails.Where(c =>
                    c.CharValue3 == helpDeskDetailPageModel.SubCategoryItems[0].KeyString && c.CharValue2 == selectedItem.KeyString && c.CharValue1 == helpDeskDetailPageModel.ApplicationSupportItems[supportIndex].KeyString).ToList();
                    helpDeskDetailPageModel.ACSearchNature = "Not Specified";
                }
                else
                {
                    // IndexOf gives -1 when no item has that display name. ElementAtOrDefault(-1)
                    // then returns null, so the filter below compares against a null key and keeps
                    // only entries whose CharValue is null.
                    int applicationIndex = helpDeskDetailPageModel.ApplicationTypeItems.IndexOf(helpDeskDetailPageModel.ApplicationTypeItems.FirstOrDefault(c => c.DisplayName == helpDeskDetailPageModel.ACApplicationSearchText));
                    int moduleIndex = helpDeskDetailPageModel.ModuleItems.IndexOf(helpDeskDetailPageModel.ModuleItems.FirstOrDefault(c => c.DisplayName == helpDeskDetailPageModel.ACModuleSearchText));
                    // Subcategories are keyed by application (CharValue1), module (CharValue2) and
                    // the chosen category (CharValue3).
                    helpDeskDetailPageModel.SubCategoryItems = App.LovCommonDomain?.SubCategoryMasterLovDetails.Where(c => c.CharValue1 == helpDeskDetailPageModel.ApplicationTypeItems.ElementAtOrDefault(applicationIndex)?.KeyString && c.CharValue2 == helpDeskDetailPageModel.ModuleItems.ElementAtOrDefault(moduleIndex)?.KeyString && c.CharValue3 == selectedItem.KeyString).ToList();
                    SubCategory.Text = helpDeskDetailPageModel.ACSearchSubCategory = string.Empty;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SubCategory.Focus();
                    });
                }
            }
            catch (Exception ex)
            {
                Global.CommonAlertAsync(ex.Message);
            }
        }
        //Subcategory event
        private void SubCategory_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            try
            {
                // Picking a subcategory loads nothing; it only moves focus on to nature.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Nature.Focus();
                });
            }
            catch (Exception)
            {

            }
        }

        //Nature Event
        private void Nature_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            // Focus jumps to program only when no application text has been entered.
            if (string.IsNullOrEmpty(helpDeskDetailPageModel.ACApplicationSearchText))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Program.Focus();
                });
            }
        }
        //Support Group Event
        private void SupportGroup_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            // Executives are filtered by CharValue1 equal to the group key; any failure, such as a
            // null selection, is silently ignored.
            try
            {
                try
                {
                    BaseMaster selectedItem = e.DataItem as BaseMaster;
                    helpDeskDetailPageModel.SupportExecutiveItems = App.LovCommonDomain?.SupportGroupExecutiveLovDetails.Where(c => c.CharValue1 == selectedItem.KeyString).ToList();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SupportExecutive.Focus();
                    });
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Focused Events
        //Category focused event
        private void Category_Focused(object sender, FocusEventArgs e)
        {
            // The focused handlers follow the cascade category, subcategory, nature, application,
            // module, and each one after the first hides the previous box's suggestions before
            // showing its own.
            category.ShowSuggestions();
        }
        //SubCategory focused event
        private void SubCategory_Focused(object sender, FocusEventArgs e)
        {
            category.HideSuggestions();
            SubCategory.ShowSuggestions();
        }
        //Nature Focused Event
        private void Nature_Focused(object sender, FocusEventArgs e)
        {
            SubCategory.HideSuggestions();
            Nature.ShowSuggestions();
        }
        //Application Focused Event
        private void Application_Focused(object sender, FocusEventArgs e)
        {
            Nature.HideSuggestions();
            application.ShowSuggestions();
        }
        //Module Focused Event
        private void Module_Focused(object sender, FocusEventArgs e)
        {
            application.HideSuggestions();
            Module.ShowSuggestions();
        }
        //Program Focused Event
        private void Program_Focused(object sender, FocusEventArgs e)
        {
            Program.ShowSuggestions();
        }
        //Support Executive Focused Event
        private void SupportExecutive_Focused(object sender, FocusEventArgs e)
        {
            // An executive depends on a group, so with no group text the group's suggestions are
            // shown instead of the executive list.
            if (string.IsNullOrEmpty(SupportGroup.Text))
            {
                SupportExecutive.HideSuggestions();
                SupportGroup.ShowSuggestions();
            }
            else
            {
                SupportExecutive.ShowSuggestions();
            }
        }
        #endregion
    }
}
