/*
 * Lists help desk requests and runs a filter popup that turns the user's filter entries into a
 * HelpdeskRequestParam kept on the page model as helpdeskDomainGlobal. The constructor builds item
 * and token templates in code and wires the navigation bar events. OnAppearing reloads the list
 * when the "RefreshContent" preference is "Y". Apply_Clicked calls FilteredItems, which validates
 * the popup's fields and replaces helpdeskDomainGlobal only if every check passes, then reloads
 * the list. AppendDefaultValues works the other way: it copies helpdeskDomainGlobal back into the
 * popup's controls, so cancelling or going back drops edits that were never applied.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using MelteNo.HelpDesk.Resx;
using System.ComponentModel;
using System.IO;
using SkiaSharp.Views.Forms;
using SkiaSharp;

namespace MelteNo.HelpDesk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpDeskListingPage : ContentPage
    {
        /// <summary>
        /// Page model that is also the binding context; every handler reads and writes filter state
        /// through it, including the shared helpdeskDomainGlobal.
        /// </summary>
        HelpDeskListingPageModel helpDeskListingPageModel;
        bool isRemoteSearchRunning = true;
        bool isAnimated;
        /// <summary>
        /// AutoLogin is passed straight to the page model. Any exception during setup is shown as
        /// an alert, and the page still gets constructed.
        /// </summary>
        public HelpDeskListingPage(bool AutoLogin)
        {
            try
            {
                InitializeComponent();

                // Keeps content out of the iOS notch and status bar areas.
                On<iOS>().SetUseSafeArea(true);

                helpDeskListingPageModel = new HelpDeskListingPageModel(AutoLogin);
                BindingContext = helpDeskListingPageModel;

                // Starts from an empty parameter object so that AppendDefaultValues can read its
                // properties before any filter has been applied; the unset dates then fall back to
                // the default window.
                helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam = new HelpdeskRequestParam();

                // Category_TokensCollectionChanged runs on every category token added or removed,
                // including the tokens AppendDefaultValues adds when it restores the filter.
                category.Tokens.CollectionChanged += Category_TokensCollectionChanged;

                helpDeskItems.ItemTemplate = LoadDataTemplate();
                helpDeskItems.LoadOnDemandItemTemplate = CreateLoadMoreTemplate();
                dateRangeItems.ItemTemplate = CreateDateRangeItemTemplate();
                categorizedItems.ItemTemplate = CreateCategorizedItemTemplate();
                notificationItems.ItemTemplate = LoadNotificationPreferenceTemplate();
                // The same nine autocomplete controls get the shared token template here, are
                // cleared together in AppendDefaultValues and are searched in
                // RemoveTokenLabel_Tapped, so a new filter control must be added to all three
                // places.
                foreach (var autoComplete in new[] { usertype, category, subCategory, nature, status, severity, occurence, supportgroup, supportexecutive })
                    autoComplete.TokenTemplate = CreateDisplayNameTemplate();

                navigationbar.ExitClicked += Navigationbar_ExitClicked;
                navigationbar.FilterClicked += Navigationbar_FilterClicked;
                navigationbar.OptionsClicked += Options_Tapped;

                // Ticket, service, ticket ID and agency entries open a keyboard that capitalizes
                // every character.
                serviceentry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                ticketentry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                ticketID.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
                agency.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

                // Starting value only; AppendDefaultValues resets this to 0 and then counts the
                // restored user types.
                helpDeskListingPageModel.UserSelectedIndex = 1;

                // On iOS, the agency and ticket ID entries get an explicit height: 40 on phones
                // and 60 on other idioms.
                if(Device.RuntimePlatform == "iOS")
                {
                    agency.HeightRequest = Device.Idiom == TargetIdiom.Phone ? 40 : 60;
                    ticketID.HeightRequest = Device.Idiom == TargetIdiom.Phone ? 40 : 60;
                }

            }
            catch (Exception ex)
            {
                // The constructor cannot await, so this alert is started and not awaited.
                DisplayAlert(AppResources.HelpDesk, ex.Message, AppResources.Ok);
            }
        }

        #region Helpdesk Requests Listing related

        /// <summary>
        /// Runs on every return to the page, but reloads only when the "RefreshContent" preference
        /// is "Y"; the filter popup is hidden each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {

                // Another screen sets this flag to request a reload. It is reset to "N" only after
                // the reload work finishes, so it triggers one reload per request.
                if (Preferences.Get($"RefreshContent", string.Empty) == "Y" && helpDeskListingPageModel != null)
                {
                    // The reload runs on a thread-pool thread through Task.Run, so the model calls
                    // below are made off the UI thread.
                    await Task.Run(async () =>
                    {
                        if(helpDeskListingPageModel != null)
                        {
                            helpDeskListingPageModel.ShowBusyIndicator(true);
                            // Picks how to refresh. With both SRSearchText and TicketSearchText
                            // empty, the full list is reloaded through LoadCalls(true, null). If
                            // either one holds text, for example a ticket number typed in the
                            // search box, Get_Command runs that search again instead.
                            if (String.IsNullOrEmpty(helpDeskListingPageModel.SRSearchText))
                            {
                                if (String.IsNullOrEmpty(helpDeskListingPageModel.TicketSearchText))
                                {
                                    await helpDeskListingPageModel.LoadCalls(true, null);
                                }
                                else
                                {
                                    helpDeskListingPageModel.Get_Command.Execute(null);
                                }
                            }
                            else
                            {
                                helpDeskListingPageModel.Get_Command.Execute(null);
                            }

                            helpDeskListingPageModel.ShowBusyIndicator(false);
                        }
                    });
                    Preferences.Set("RefreshContent", "N");
                    
                }

                // Hidden on every appearance, so the popup never reopens over a page that has just
                // come into view.
                helpDeskListingPageModel.IsFilterVisible = false;
            }
            catch (Exception ex)
            {
                // Turns the busy indicator off again, because the exception may have skipped the
                // call inside the task.
                await Global.CommonAlertAsync(ex.Message);
                helpDeskListingPageModel.ShowBusyIndicator(false);
            }
        }

        /// <summary>
        /// Back closes the topmost layer first, checked in this order: filter popup, side drawer,
        /// notification panel. Only when none of them is open does it run ExitCommand. Returning
        /// true stops Xamarin.Forms from doing its own back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if(helpDeskListingPageModel.IsFilterVisible)
            {
                // Restores the popup from the last applied parameters before hiding it, so edits
                // that were never applied are discarded.
                AppendDefaultValues();
                helpDeskListingPageModel.IsFilterVisible = false;
                helpDeskListingPageModel.RootLayoutOpacity = 1;
            }
            else if (drawer.IsOpen)
                drawer.IsOpen = false;
            else if (helpDeskListingPageModel.IsNotificationVisible)
                helpDeskListingPageModel.IsNotificationVisible = false;
            else
            {
                helpDeskListingPageModel.ExitCommand.Execute(null);
            }
            return true;
        }

        #endregion

        #region Filter PopUp Operations

        /// <summary>
        /// Draws a grey dashed stroke, 8 pixels wide, from the canvas origin to its bottom-right
        /// corner. Any exception is swallowed, so a failed paint leaves the surface as it was.
        /// </summary>
        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
                SKCanvas canvas = surface.Canvas;

                // The phase of 20 equals one full dash period (10 + 10), so the pattern begins
                // with a full dash at the origin.
                float[] dashArray = { 10, 10 }; // Dash and Space
                using SKPathEffect dash = SKPathEffect.CreateDash(dashArray, 20);
                using SKPaint paint = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = Xamarin.Forms.Color.FromHex("#ACADAF").ToSKColor(),
                    StrokeWidth = 8,
                    StrokeCap = SKStrokeCap.Butt,
                    PathEffect = dash,
                };
                using SKPath path = new SKPath();
            
                // Clears the previous frame to transparent before drawing again.
                canvas.Clear();
                // No MoveTo is issued, so the line starts at (0,0) and ends at the canvas's pixel
                // width and height.
                path.LineTo(info.Width, info.Height);
                canvas.DrawPath(path, paint);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Validates and applies the popup filter on a background task. Opacity and the busy
        /// indicator are restored on success, on failure and in the finally block, so the popup
        /// cannot stay invisible after an error.
        /// </summary>
        private async void Apply_Clicked(object sender, EventArgs e)
        {
            try
            {
               
                await Task.Run(async () =>
                {
                    helpDeskListingPageModel.ShowBusyIndicator(true);
                    // Makes the popup invisible while validation and loading run; it is set back
                    // to 1 once the task ends.
                    helpDeskListingPageModel.PopUpOpacity = 0;
                    // On a validation failure, FilteredItems has already shown its own alert and
                    // left helpdeskDomainGlobal unchanged, so the list is not reloaded.
                    if (await FilteredItems())
                    {
                        // Reloads the list with the parameters FilteredItems has just stored in
                        // helpdeskDomainGlobal.
                        await helpDeskListingPageModel.LoadCalls(false, helpDeskListingPageModel.helpdeskDomainGlobal, false);
                    }
                    // The popup closes whether or not validation passed.
                    helpDeskListingPageModel.IsFilterVisible = false;
                });

                helpDeskListingPageModel.PopUpOpacity = 1;
                helpDeskListingPageModel.ShowBusyIndicator(false);
            }
            catch (Exception ex)
            {
                helpDeskListingPageModel.IsFilterVisible = false;
                helpDeskListingPageModel.PopUpOpacity = 1;
                helpDeskListingPageModel.ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
            finally
            {
                helpDeskListingPageModel.PopUpOpacity = 1;
                helpDeskListingPageModel.ShowBusyIndicator(false);
            }
        }

        /// <summary>
        /// Builds a new HelpdeskDomain from the popup's controls and the model. Checks run in this
        /// order: dates, support type, executive-mode fields, request user, ticket number, agency,
        /// tokens, application/module/program. The first failed check shows an alert and returns
        /// false, leaving helpdeskDomainGlobal untouched. Only after every check passes is the new
        /// object stored and true returned.
        /// </summary>
        private async Task<bool> FilteredItems()
        {
            var helpdeskDomain = new HelpdeskDomain();
            helpdeskDomain.HelpdeskRequestParam = new HelpdeskRequestParam();


            // Compares whole days between the date parts. For example, with a threshold of 30, a
            // span of 31 days is rejected. A From date later than To gives a negative span, which
            // passes here and is caught by the next check.
            if ((helpDeskListingPageModel.ToDate.Date - helpDeskListingPageModel.FromDate.Date).Days > App.Configuration.DateFilterThresholdValue)
            {
                await Global.CommonAlertAsync(AppResources.DateIntervalDefaultValidationMsg.Replace("{0}", App.Configuration.DateFilterThresholdValue.ToString()));
                return false;
            }
            
            // Equal dates are accepted; the stored values have their time of day removed through
            // .Date.
            if (helpDeskListingPageModel.FromDate <= helpDeskListingPageModel.ToDate)
            {
                helpdeskDomain.HelpdeskRequestParam.FromDate = helpDeskListingPageModel.FromDate.Date;
                helpdeskDomain.HelpdeskRequestParam.ToDate = helpDeskListingPageModel.ToDate.Date;
            }
            else
            {
                await Global.CommonAlertAsync(AppResources.FromPeriodValidationMsg);
                return false;
            }


            // Typed text must exactly match the DisplayName of an ApplicationSupport entry, case
            // included. Text with no match is reported as required, while empty text leaves
            // SupportType null.
            if (!string.IsNullOrEmpty(helpDeskListingPageModel.SearchSupportType))
            {
                int foundIndex = helpDeskListingPageModel.ApplicationSupport.FindIndex(c => c.DisplayName == helpDeskListingPageModel.SearchSupportType);
                if (foundIndex != -1 ){ helpdeskDomain.HelpdeskRequestParam.SupportType = helpDeskListingPageModel.ApplicationSupport[foundIndex]; }
                else
                {
                    await Global.CommonAlertAsync(AppResources.SupportType + " - " + AppResources.Required);
                    return false;
                }
            }

            // Support executive, support group and Categorized are read only in user mode "E".
            // Categorized is also skipped when the login type is "B", and then stays null.
            if (App.UserMode == "E")
            {
                // OfType keeps only tokens of that type. An empty result leaves the property null,
                // so on restore AppendDefaultValues adds no tokens for it.
                var se = supportexecutive.Tokens.OfType<BaseMaster>().ToList();
                if (se.Count > 0)
                {
                    helpdeskDomain.HelpdeskRequestParam.SupportExecutive = se;
                }

                var sg = supportgroup.Tokens.OfType<BaseMaster>().ToList();
                if (sg.Count > 0)
                {
                    helpdeskDomain.HelpdeskRequestParam.SupportGroup = sg;
                }

                if (Preferences.Get($"LoginUserType", string.Empty) != "B")
                {
                    helpdeskDomain.HelpdeskRequestParam.Categorized = helpDeskListingPageModel.Categorized[helpDeskListingPageModel.CategorizedSelectedIndex];
                }
            }

            // A request user is required only when none is selected, the user mode is "U" and the
            // login type is "U" or "B". In every other case an empty selection leaves RequestUser
            // null.
            var ru = usertype.Tokens.OfType<BaseMaster>().ToList();
            if (ru.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.RequestUser = ru;
            }
            else if (App.UserMode == "U")
            {
                if ( (Preferences.Get($"LoginUserType", string.Empty) == "U") || (Preferences.Get($"LoginUserType", string.Empty) == "B"))
                {
                    await Global.CommonAlertAsync(AppResources.RequestBy + " - " + AppResources.Required);
                    return false;
                }
            }


            // Ticket numbers longer than 25 characters are rejected. The message reuses the
            // 240-character text with "240" replaced by "25".
            if (!string.IsNullOrEmpty(helpDeskListingPageModel.TicketNumber))
            {
                if (helpDeskListingPageModel.TicketNumber.Length > 25)
                {
                    await Global.CommonAlertAsync(AppResources.ticketnumber + " - " + AppResources.MaxLength240Character.Replace("240", "25"));
                    return false;
                }
                helpdeskDomain.HelpdeskRequestParam.TicketNumber = helpDeskListingPageModel.TicketNumber;
            }

            // The login type is compared in lower case. Types e, b and r use the Agency typed in
            // the popup; every other type gets the "UserAgency" preference instead.
            if(Preferences.Get($"LoginUserType", string.Empty).ToLower() == "e" ||
                Preferences.Get($"LoginUserType", string.Empty).ToLower() == "b" ||
                Preferences.Get($"LoginUserType", string.Empty).ToLower() == "r")
            {
                // Same message pattern as the ticket number, with a limit of 10 characters.
                if (helpDeskListingPageModel.Agency.Length > 10)
                {
                    await Global.CommonAlertAsync(AppResources.Agency + " - " + AppResources.MaxLength240Character.Replace("240", "10"));
                    return false;
                }

                // For login types b and r in user mode "U", a non-empty agency is required.
                // Everyone else in this branch gets the typed value as it is, even when it is
                // empty.
                if ((Preferences.Get($"LoginUserType", string.Empty).ToLower() == "b" || Preferences.Get($"LoginUserType", string.Empty).ToLower() == "r") && App.UserMode == "U")
                {
                    if(!string.IsNullOrEmpty(helpDeskListingPageModel.Agency))
                    {
                        helpdeskDomain.HelpdeskRequestParam.Agency = helpDeskListingPageModel.Agency;
                    }
                    else {
                        await Global.CommonAlertAsync(AppResources.Agency + " - " + AppResources.Required);
                        return false;
                    }
                    
                }
                else
                {
                    helpdeskDomain.HelpdeskRequestParam.Agency = helpDeskListingPageModel.Agency;
                }

            }
            else
            {
                helpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get($"UserAgency", string.Empty);
            }

            // The module type is the upper-cased user mode, so "e" and "E" send the same value.
            helpdeskDomain.HelpdeskRequestParam.ModuleType = App.UserMode.ToUpper();

            var ca = category.Tokens.OfType<BaseMaster>().ToList();
            if (ca.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.Category = ca;
            }


            var sc = subCategory.Tokens.OfType<BaseMaster>().ToList();
            if (sc.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.SubCategory = sc;
            }


            var sn = nature.Tokens.OfType<BaseMaster>().ToList();
            if (sn.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.SupportNature = sn;
            }



            // Status, severity and occurrence tokens are ReferenceCodes rather than BaseMaster, so
            // they are filtered by that type.
            var st = status.Tokens.OfType<ReferenceCodes>().ToList();
            if (st.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.Status = st;
            }


            var sev = severity.Tokens.OfType<ReferenceCodes>().ToList();
            if (sev.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.Severity = sev;
            }


            var ot = occurence.Tokens.OfType<ReferenceCodes>().ToList();
            if (ot.Count > 0)
            {
                helpdeskDomain.HelpdeskRequestParam.Occurrence = ot;
            }


            // Application, module and program use the same exact DisplayName match as support
            // type: empty text is skipped, and unmatched text is rejected as required.
            if (!string.IsNullOrEmpty(helpDeskListingPageModel.ApplicationSearchText))
            {

                int foundIndex = helpDeskListingPageModel.ApplicationType.FindIndex(c => c.DisplayName == helpDeskListingPageModel.ApplicationSearchText);
                if (foundIndex != -1) { helpdeskDomain.HelpdeskRequestParam.Application = helpDeskListingPageModel.ApplicationType[foundIndex]; }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Application + " - " + AppResources.Required);
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(helpDeskListingPageModel.ModuleSearchText))
            {
                int foundIndex = helpDeskListingPageModel.Module.FindIndex(c => c.DisplayName == helpDeskListingPageModel.ModuleSearchText);
                if (foundIndex != -1) { helpdeskDomain.HelpdeskRequestParam.Module = helpDeskListingPageModel.Module[foundIndex]; }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Module + " - " + AppResources.Required);
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(helpDeskListingPageModel.ProgramSearchText))
            {
                int foundIndex = helpDeskListingPageModel.Program.FindIndex(c => c.DisplayName == helpDeskListingPageModel.ProgramSearchText);
                if (foundIndex != -1 ) { helpdeskDomain.HelpdeskRequestParam.Program = helpDeskListingPageModel.Program[foundIndex]; }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Program + " - " + AppResources.Required);
                    return false;
                }
            }


            // An empty description leaves the property null, and AppendDefaultValues maps null
            // back to an empty string.
            if (!string.IsNullOrEmpty(helpDeskListingPageModel.ShortDescription))
            {
                helpdeskDomain.HelpdeskRequestParam.ShortDescription = helpDeskListingPageModel.ShortDescription;
            }

            // The date-range choice is the item at the selected index of SelectDateRangeItems.
            helpdeskDomain.HelpdeskRequestParam.SearchBasedOn = helpDeskListingPageModel.SelectDateRangeItems[helpDeskListingPageModel.DateRangeSelectedIndex];
            // The only point where the applied filter changes. From here on, AppendDefaultValues
            // restores from this object.
            helpDeskListingPageModel.helpdeskDomainGlobal = helpdeskDomain;

            // Clears both quick-search texts, so a later reload in OnAppearing goes through
            // LoadCalls with no search text set.
            helpDeskListingPageModel.SRSearchText = string.Empty;
            helpDeskListingPageModel.TicketSearchText = string.Empty;
            return true;
        }

        /// <summary>
        /// Copies helpdeskDomainGlobal back into the popup controls, field for field, mirroring
        /// FilteredItems. It is async void, so callers such as OnBackButtonPressed and
        /// Cancel_Clicked continue without waiting for it. Errors end in an alert.
        /// </summary>
        public async void AppendDefaultValues()
        {
            try
            {
                // The model sets the date-range selection from the stored SearchBasedOn value.
                helpDeskListingPageModel.SetDefaultForDateRange(helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SearchBasedOn);

                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.TicketNumber != null)
                    helpDeskListingPageModel.TicketNumber = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.TicketNumber;
                else
                    helpDeskListingPageModel.TicketNumber = string.Empty;


                // Copied as it is, so Agency can become null if no agency was stored.
                helpDeskListingPageModel.Agency = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Agency;

                // Unset dates fall back to today minus the threshold days, and to today for
                // ToDate. That is a span exactly equal to the threshold, the widest span
                // FilteredItems accepts.
                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.FromDate.HasValue) helpDeskListingPageModel.FromDate = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.FromDate.Value;
                else helpDeskListingPageModel.FromDate = DateTime.Now.Date.AddDays(-1 * App.Configuration.DateFilterThresholdValue);

                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.ToDate.HasValue) helpDeskListingPageModel.ToDate = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.ToDate.Value;
                else helpDeskListingPageModel.ToDate = DateTime.Now.Date;

                // Unset support type, application, description, module and program are shown as
                // empty text, which FilteredItems treats as "no filter".
                helpDeskListingPageModel.SearchSupportType = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportType != null ? helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportType.DisplayName : string.Empty;

                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Application != null)
                    helpDeskListingPageModel.ApplicationSearchText = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Application.DisplayName;
                else
                    helpDeskListingPageModel.ApplicationSearchText = string.Empty;

                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.ShortDescription != null)
                    helpDeskListingPageModel.ShortDescription = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.ShortDescription;
                else
                    helpDeskListingPageModel.ShortDescription = string.Empty;



                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Module != null)
                    helpDeskListingPageModel.ModuleSearchText = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Module.DisplayName;
                else
                    helpDeskListingPageModel.ModuleSearchText = string.Empty;


                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Program != null)
                    helpDeskListingPageModel.ProgramSearchText = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Program.DisplayName;
                else
                    helpDeskListingPageModel.ProgramSearchText = string.Empty;

                // Every token list is cleared before restoring, so tokens added or removed since
                // the last apply are discarded rather than mixed in.
                foreach (var autoComplete in new[] { usertype, category, subCategory, nature, status, severity, occurence, supportgroup, supportexecutive })
                    autoComplete.Tokens.Clear();
                // Starts at 0 and rises by one for each restored user type, so two matched users
                // leave it at 2.
                helpDeskListingPageModel.UserSelectedIndex = 0;

                var selectedUserTypes = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.RequestUser;
                if (selectedUserTypes != null)
                {
                    // Adds the model's own UserType instances whose Code matches a stored entry,
                    // rather than the stored objects themselves. Stored entries with no matching
                    // Code are dropped.
                    foreach (var user in helpDeskListingPageModel.UserType)
                    {
                        if (selectedUserTypes.Any(c => c.Code == user.Code))
                        { helpDeskListingPageModel.UserSelectedIndex++; usertype.Tokens.Add(user); }
                    }
                }


                // A Categorized DisplayName of "Yes" selects index 0. Anything else, including a
                // null Categorized, selects 1.
                var selectedIndex = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Categorized?.DisplayName == "Yes" ? 0 : 1;

                helpDeskListingPageModel.CategorizedSelectedIndex = selectedIndex;


                // Support executives and groups are matched by Code against the model's lists, the
                // same way as user types.
                var supexe = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportExecutive;
                if (supexe != null)
                {
                    foreach (var pro in helpDeskListingPageModel.SupportExecutive)
                    {
                        if (supexe.Any(c => c.Code == pro.Code))
                        { supportexecutive.Tokens.Add(pro); }
                    }
                }

                var supgrp = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportGroup;
                if (supgrp != null)
                {
                    foreach (var pro in helpDeskListingPageModel.SupportGroup)
                    {
                        if (supgrp.Any(c => c.Code == pro.Code))
                        { supportgroup.Tokens.Add(pro); }
                    }
                }

                // Category, sub-category, nature, status, severity and occurrence are re-added
                // directly from the stored lists, without being matched against any model list.
                if(helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Category != null)
                {
                    foreach(var ca in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Category)
                    {
                        category.Tokens.Add(ca);
                    }
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SubCategory != null)
                {
                    foreach (var ca in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SubCategory)
                    {
                        subCategory.Tokens.Add(ca);
                    }
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportNature != null)
                {
                    foreach (var ca in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportNature)
                    {
                        nature.Tokens.Add(ca);
                    }
                }


                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Status != null)
                {
                    foreach (var st in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Status)
                    {
                        status.Tokens.Add(st);
                    }
                }


                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Severity != null)
                {
                    foreach (var st in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Severity)
                    {
                        severity.Tokens.Add(st);
                    }
                }


                if (helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Occurrence != null)
                {
                    foreach (var st in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Occurrence)
                    {
                        occurence.Tokens.Add(st);
                    }
                }

            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Discards unapplied popup edits by restoring the last applied filter, then runs the
        /// model's back command.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            AppendDefaultValues();
            helpDeskListingPageModel.BackCommand.Execute(null);
        }

        /// <summary>
        /// The tapped label's binding context is the token to remove. The controls are searched in
        /// a fixed order, and the token is removed only from the first control that contains it.
        /// </summary>
        private void RemoveTokenLabel_Tapped(object sender, EventArgs e)
        {
            try
            {
                Label label = sender as Label;
                if (label != null)
                {
                    BaseMaster baseMaster = label.BindingContext as BaseMaster;
                    if (baseMaster != null)
                    {
                        if (usertype.Tokens.Contains(baseMaster))
                        {
                            usertype.Tokens.Remove(baseMaster);
                        }
                        else if (category.Tokens.Contains(baseMaster))
                        {
                            category.Tokens.Remove(baseMaster);
                        }
                        else if (subCategory.Tokens.Contains(baseMaster))
                        {
                            subCategory.Tokens.Remove(baseMaster);
                        }
                        else if (nature.Tokens.Contains(baseMaster))
                        {
                            nature.Tokens.Remove(baseMaster);
                        }
                        else if (status.Tokens.Contains(baseMaster))
                        {
                            status.Tokens.Remove(baseMaster);
                        }
                        else if (supportgroup.Tokens.Contains(baseMaster))
                        {
                            supportgroup.Tokens.Remove(baseMaster);
                        }
                        else if (supportexecutive.Tokens.Contains(baseMaster))
                        {
                            supportexecutive.Tokens.Remove(baseMaster);
                        }
                        else if (occurence.Tokens.Contains(baseMaster))
                        {
                            occurence.Tokens.Remove(baseMaster);
                        }
                        else if (severity.Tokens.Contains(baseMaster))
                        {
                            severity.Tokens.Remove(baseMaster);
                        }
                    }
                    // Set whenever the sender is a Label, even if its binding context was not a
                    // BaseMaster or no control held it.
                    helpDeskListingPageModel.IsFilterApplied = true;
                }
            }
            catch (Exception ex)
            {
                Global.CommonAlertAsync(ex.Message);
            }
        }
        #endregion
    }
}
