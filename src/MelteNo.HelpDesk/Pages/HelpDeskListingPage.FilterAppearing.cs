/*
 * When the page appears, copies the saved search parameters in
 * helpdeskDomainGlobal.HelpdeskRequestParam back into the page's entries, token controls and
 * view-model properties, so the filter panel shows the last-used criteria. The handler first shows
 * the busy indicator and yields briefly. It then restores the dates, the text fields and the
 * agency, and rebuilds each token list. Next it highlights the chosen date-range and categorized
 * chips, and fills the search texts. The four predicate helpers compare a code or display name
 * against the same shared parameter object and the model's search texts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Com.OneSignal;
using MelteNo.HelpDesk.UCControls;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskListingPage : ContentPage
    {
        /// <summary>
        /// True when the item's code equals SearchBasedOn.Code; if HelpdeskRequestParam is null the
        /// right side short-circuits to null, so only an item whose Code is null would match.
        /// </summary>
        private bool IsReferenceCodeforSearch(ReferenceCodes c) => c.Code == helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.SearchBasedOn.Code;
        private bool IsReferenceCodeforCategorized(ReferenceCodes c) => c.Code == helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Categorized.Code;
        /// <summary>
        /// Exact, case-sensitive comparison of DisplayName with ApplicationSearchText; IsModuleType
        /// below does the same against ModuleSearchText.
        /// </summary>
        private bool IsApplicationType(BaseMaster c) => c.DisplayName == helpDeskListingPageModel.ApplicationSearchText;
        private bool IsModuleType(BaseMaster c) => c.DisplayName == helpDeskListingPageModel.ModuleSearchText;
        /// <summary>
        /// An async void event handler has no caller that could observe a thrown exception, so the
        /// whole body sits inside the try and any failure ends in the catch.
        /// </summary>
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // Awaiting the short delay hands control back to the UI loop, so the busy
                // indicator can be drawn before the synchronous restore work below runs.
                helpDeskListingPageModel.ShowBusyIndicator(true);
                await Task.Delay(30);
                // HelpdeskRequestParam is dereferenced here without a null check, so a missing
                // parameter object throws and the catch ends the restore with every control
                // unchanged.
                helpDeskListingPageModel.FromDate = (DateTime)(helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.FromDate);
                helpDeskListingPageModel.ToDate = (DateTime)(helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.ToDate);
                // The null-conditional chain yields null when Application or the parameter object
                // is missing, which blanks the entry instead of throwing; the next three lines
                // follow the same rule.
                this.application.Text = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Application?.DisplayName;
                this.module.Text = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Module?.DisplayName;
                this.program.Text = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Program?.DisplayName;
                this.supportType.Text = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.SupportType?.DisplayName;

                // Agency is synced only when agencies are enabled; otherwise the model's Agency
                // keeps whatever value it already had.
                if (this.helpDeskListingPageModel.IsAgencyEnabled)
                {
                    // Empty and null are treated alike and stored as string.Empty, so Agency is
                    // never left null by this branch.
                    if (!String.IsNullOrEmpty(this.helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.Agency))
                    {
                        this.helpDeskListingPageModel.Agency = this.helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Agency;
                    }
                    else
                    {
                        this.helpDeskListingPageModel.Agency = string.Empty;
                    }
                }

                // Count is a nullable int here, so a null list gives null > 0, which is false, and
                // falls to the clearing branch. Clearing before re-adding keeps tokens from an
                // earlier appearance from piling up: a control showing 3 old tokens with 2 saved
                // severities ends with exactly those 2.
                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.Severity?.Count > 0)
                {
                    severity.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Severity)
                    {
                        severity.Tokens.Add(item);
                    }
                }
                else
                {
                    severity.Tokens.Clear();
                }

                // Same clear-and-refill rule for Status; the blocks below repeat it for
                // RequestUser, Category, SubCategory, SupportNature and Occurrence.
                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.Status?.Count > 0)
                {
                    status.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.Status)
                    {
                        status.Tokens.Add(item);
                    }
                }
                else
                {
                    status.Tokens.Clear();
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.RequestUser?.Count > 0)
                {
                    usertype.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.RequestUser)
                    {
                        usertype.Tokens.Add(item);
                    }
                }
                else
                {
                    usertype.Tokens.Clear();
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.Category?.Count > 0)
                {
                    category.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Category)
                    {
                        category.Tokens.Add(item);
                    }
                }
                else
                {
                    category.Tokens.Clear();
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.SubCategory?.Count > 0)
                {
                    subCategory.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.SubCategory)
                    {
                        subCategory.Tokens.Add(item);
                    }
                }
                else
                {
                    subCategory.Tokens.Clear();
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.SupportNature?.Count > 0)
                {
                    nature.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.SupportNature)
                    {
                        nature.Tokens.Add(item);
                    }
                }
                else
                {
                    nature.Tokens.Clear();
                }

                if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.Occurrence?.Count > 0)
                {
                    occurence.Tokens.Clear();
                    foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Occurrence)
                    {
                        occurence.Tokens.Add(item);
                    }
                }
                else
                {
                    occurence.Tokens.Clear();
                }

                // Every date-range chip is dimmed to 0.4 first, so at most one chip ends up at
                // full opacity after the match below.
                helpDeskListingPageModel.SelectDateRangeItems.ForEach((c) =>
                {
                    c.Opacity = .4;
                });

                // FirstOrDefault returns null when no chip's Code matches SearchBasedOn.Code, and
                // IndexOf then gives -1. In that case no chip is lit and DateRangeSelectedIndex
                // keeps its previous value.
                var index = helpDeskListingPageModel.SelectDateRangeItems.IndexOf(helpDeskListingPageModel.SelectDateRangeItems.FirstOrDefault(c => c.Code == helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.SearchBasedOn.Code));
                if (index != -1)
                {
                    helpDeskListingPageModel.SelectDateRangeItems[index].Opacity = 1;
                    helpDeskListingPageModel.DateRangeSelectedIndex = index;
                }

                // The categorized chips are only restyled while that section is visible; when it
                // is hidden their opacity and CategorizedSelectedIndex are left untouched.
                if (helpDeskListingPageModel.IsCategorizedVisible)
                {
                    helpDeskListingPageModel.CategorizedItems.ForEach((c) =>
                    {
                        c.Opacity = .4;
                    });

                    var index1 = helpDeskListingPageModel.CategorizedItems.IndexOf(helpDeskListingPageModel.CategorizedItems.FirstOrDefault(c => c.Code == helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.Categorized.Code));
                    if (index1 != -1)
                    {
                        helpDeskListingPageModel.CategorizedItems[index1].Opacity = 1;
                        helpDeskListingPageModel.CategorizedSelectedIndex = index1;
                    }
                }

                // Support group and support executive tokens are only rebuilt when App.UserMode
                // equals "E"; in any other mode those controls keep their existing tokens.
                if (App.UserMode == "E")
                {
                    if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.SupportGroup?.Count > 0)
                    {
                        supportgroup.Tokens.Clear();
                        foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam?.SupportGroup)
                        {
                            supportgroup.Tokens.Add(item);
                        }
                    }
                    else
                    {
                        supportgroup.Tokens.Clear();
                    }

                    if (helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.SupportExecutive?.Count > 0)
                    {
                        supportexecutive.Tokens.Clear();
                        foreach (var item in helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.SupportExecutive)
                        {
                            supportexecutive.Tokens.Add(item);
                        }
                    }
                    else
                    {
                        supportexecutive.Tokens.Clear();
                    }
                }

                // A null or empty HelpdeskID becomes string.Empty, so SRSearchText never receives
                // null from this method.
                if (string.IsNullOrEmpty(helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.HelpdeskID))
                {
                    helpDeskListingPageModel.SRSearchText = string.Empty;
                }
                else
                {
                    helpDeskListingPageModel.SRSearchText = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.HelpdeskID;
                }

                // Same normalisation for TicketNumber into TicketSearchText.
                if (string.IsNullOrEmpty(helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.TicketNumber))
                {
                    helpDeskListingPageModel.TicketSearchText = string.Empty;
                }
                else
                {
                    helpDeskListingPageModel.TicketSearchText = helpDeskListingPageModel.helpdeskDomainGlobal.HelpdeskRequestParam.TicketNumber;
                }

                // The model's TicketNumber is cleared on every appearance, whatever the saved
                // parameters hold; it is a different property from TicketSearchText set just
                // above.
                helpDeskListingPageModel.TicketNumber = string.Empty;

                // The entry gets the saved short description, or an empty string when none is
                // stored, so text typed earlier and not saved does not survive a reappearance.
                if (!string.IsNullOrEmpty(helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam?.ShortDescription))
                {
                    this.shortDescription.Text = helpDeskListingPageModel.helpdeskDomainGlobal?.HelpdeskRequestParam.ShortDescription;
                }
                else
                {
                    this.shortDescription.Text = string.Empty;
                }

                // Hidden here on success. The catch hides it as well, so a failure partway through
                // never leaves the indicator on screen.
                helpDeskListingPageModel.ShowBusyIndicator(false);

            }
            catch (Exception)
            {
                // Controls updated before the exception keep their new values, while those after
                // it keep their old ones; nothing is rolled back.
                helpDeskListingPageModel.ShowBusyIndicator(false);
            }

        }

    }
}
