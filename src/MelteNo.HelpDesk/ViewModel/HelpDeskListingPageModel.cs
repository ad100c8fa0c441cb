/*
 * Backs a Xamarin.Forms help desk call listing screen. It holds the bindable state for the call
 * list, the filter panel, the quick search and the notification preference popup, and fetches all
 * data through App.ServiceManager. The constructor resets the fields and starts LoadCommonDetails,
 * which checks the login token and sets visibility flags from the stored login type. It then loads
 * reference codes and support executives and finally loads calls in one of three ways: a
 * notification's single call, a saved per-user filter, or a default filter. Paging shares the
 * PageNo counter with a placeholder item flagged IsLoadonDemand, which stays at the end of
 * HelpDeskCalls while more pages may follow. Settings such as UserCode, UserAgency, LoginUserType
 * and CacheKey are read from Xamarin.Essentials Preferences each time a request is built.
 */
using MelteNo.HelpDesk.Helper;
using MelteNo.HelpDesk.Resx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MelteNo.HelpDesk
{
    public class HelpDeskListingPageModel : BindableObject
    {
        /// <summary>
        /// The filter currently in effect. LoadHelpdeskCalls and the initial branch of LoadCalls
        /// replace it with the default request they build, and LoadCommonDetails replaces it with a
        /// filter restored from preferences. Get_Command writes the searched SR id and ticket
        /// number into its HelpdeskRequestParam, so that request object has to be non-null before a
        /// search runs.
        /// </summary>
        public HelpdeskDomain helpdeskDomainGlobal;
        /// <summary>
        /// lovTime and cgRefTime are read only in the failure log line of LoadHelpdeskCalls, next
        /// to initialCallTime, which that method fills with the elapsed time of the listing
        /// request.
        /// </summary>
        private string lovTime;
        private string cgRefTime;
        private string usertype;
        private string initialCallTime;
        private string totaltime = string.Empty;

        /// <summary>
        /// Static, so one timer is shared by every instance of this class. LoadHelpdeskCalls starts
        /// it around the listing request and then calls Reset, because Start after Stop would
        /// otherwise keep adding to the earlier elapsed time.
        /// </summary>
        static Stopwatch stopWatch = new Stopwatch();
        static Stopwatch stopWatch1 = new Stopwatch();

        /// <summary>
        /// The backing fields are assigned directly, so no change notifications fire for them;
        /// autologin decides whether LoadCommonDetails validates the stored token before loading
        /// anything.
        /// </summary>
        public HelpDeskListingPageModel(bool autologin)
        {
            helpdeskDomainGlobal = new HelpdeskDomain();
            UserMode = string.Empty;
            PageNo = 1;
            _helpDeskCalls = new ObservableCollection<HelpdeskBase>();
            _applicationSupport = new List<BaseMaster>();
            _category = new List<BaseMaster>();
            _userType = new List<BaseMaster>();
            _subCategory = new List<BaseMaster>();
            _nature = new List<BaseMaster>();
            _status = new List<ReferenceCodes>();
            _severity = new List<ReferenceCodes>();
            _occurence = new List<ReferenceCodes>();
            _application = new List<BaseMaster>();
            _module = new List<BaseMaster>();
            _program = new List<BaseMaster>();
            // Example: with a DateFilterThresholdValue of 30, FromDate starts 30 days before today
            // and ToDate is today, both at midnight because Date drops the time of day.
            fromDate = DateTime.Now.Date.AddDays(-1 * App.Configuration.DateFilterThresholdValue);
            toDate = DateTime.Now.Date;
            _popUpOpacity = 1;
            _searchSupportType = string.Empty;
            _applicationSearchText = string.Empty;
            _moduleSearchText = string.Empty;
            _programSearchText = string.Empty;
            _agency = string.Empty;
            _supportGroup = new List<BaseMaster>();
            _autoSupportExecutive = new List<BaseMaster>();
            _supportExecutive = new List<BaseMaster>();
            // Index 2 is the last entry when the categorized codes hold three items, which is the
            // entry LoadCommonDetails highlights by giving the last item full opacity.
            _categorizedSelectedIndex = 2;
            _categorized = new List<ReferenceCodes>();
            _categorizedItems = new ObservableCollection<ReferenceCodes>();
            _selectDateRangeItems = new ObservableCollection<ReferenceCodes>();
            _selectedCategory = new ReferenceCodes();
            _statusTokenItems = new List<ReferenceCodes>();
            _userTypeItems = new List<BaseMaster>();
            _ticketNumber = string.Empty;
            _totalItems = "0";
            _sRSearchText = string.Empty;
            _ticketSearchText = string.Empty;
            _shortDescription = string.Empty;
            _rootLayoutOpacity = 1;
            glbAutoLogin = autologin;
            // LoadCommonDetails is async void and its first await is a Task.Run, so the
            // constructor returns before the token check and the data loads finish, and the date
            // range items below are built while that work may still be running.
            LoadCommonDetails();
            List<ReferenceCodes> datelists = new List<ReferenceCodes>
            {
                new ReferenceCodes{ Code="L", DisplayName= "Last Activity" },
                new ReferenceCodes{ Code="R", DisplayName= "Requested"},
                new ReferenceCodes{ Code="E", DisplayName= "Estimated"},
            };
            // The first option, Last Activity, starts at full opacity with IsContentVisible false,
            // and the other two are dimmed to 0.4 with IsContentVisible true. LoadCalls later
            // picks the item with code "l" (compared in lower case) as the default SearchBasedOn.
            for (int i = 0; i < datelists.Count; i++)
            {
                datelists[i].Opacity = i == 0 ? 1.0 : 0.4;
                datelists[i].IsContentVisible = i == 0 ? false : true;
            }
            SelectDateRangeItems = new ObservableCollection<ReferenceCodes>(datelists);
        }

        /// <summary>
        /// Fetches one call by its id, asking for page 1 with a page size of 1 and ReadFromCache
        /// false. It returns the first entry of MobileHelpdeskDetails. After an alert, it returns
        /// null when there is no connection, when the service reports an "N" message, or when no
        /// details come back. LoadCommonDetails uses that null to fall back to the normal list.
        /// </summary>
        public async Task<HelpdeskBase> GetNotificationDetailID(string helpdeskId)
        {
            HelpdeskBase helpdeskBase = null;
            HelpdeskDomain helpdeskDomain = new HelpdeskDomain();
            helpdeskDomain.HelpdeskRequestParam = new HelpdeskRequestParam();
            helpdeskDomain.HelpdeskRequestParam.ApplicationType = "M";
            helpdeskDomain.HelpdeskRequestParam.Flag = "G";
            // UserCode fills both UserCode and CurrentUser, as it does in every request built in
            // this class.
            helpdeskDomain.HelpdeskRequestParam.UserCode = Preferences.Get("UserCode", string.Empty);
            helpdeskDomain.HelpdeskRequestParam.CurrentUser = Preferences.Get("UserCode", string.Empty);
            helpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get("UserAgency", string.Empty);
            helpdeskDomain.HelpdeskRequestParam.HelpdeskID = helpdeskId;
            helpdeskDomain.PageNo = 1;
            helpdeskDomain.PageSize = 1;
            helpdeskDomain.ReadFromCache = false;
            helpdeskDomain.CacheKey = Preferences.Get("CacheKey", string.Empty);
            helpdeskDomain.HelpdeskRequestParam.ModuleType = Preferences.Get("LoginUserType", string.Empty);
            if (Global.HasConnectivity)
            {
                var helpdeskData = await App.ServiceManager.GetHelpdeskCalls(helpdeskDomain, "GetHelpdeskDetails");
                if (helpdeskData?.MobileHelpdeskDetails != null)
                {
                    helpdeskBase = helpdeskData?.MobileHelpdeskDetails[0];
                }
                else
                {
                    // Only the first message's Information flag is checked. Any other response
                    // without details, including a null response, shows the generic no-record
                    // alert.
                    if (helpdeskData?.Messages?.Count > 0 && helpdeskData.Messages[0].Information == "N")
                    {
                        await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskData.Messages));
                    }
                    else
                    {
                        await Global.CommonAlertAsync(AppResources.NoRecordMsg);
                    }
                }
            }
            else
            {
                await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
            }
            return helpdeskBase;
        }

        public bool IsFilterApplied;

        /// <summary>
        /// Highlights the date range option whose Code matches searchBasedOn.Code. It dims every
        /// option to 0.4, raises the match to 1.0 and selects its index. When no option matches,
        /// all options stay dimmed and DateRangeSelectedIndex keeps its previous value.
        /// </summary>
        public void SetDefaultForDateRange(ReferenceCodes searchBasedOn)
        {
            SelectDateRangeItems.ForEach(c => c.Opacity = 0.4);
            var index = SelectDateRangeItems.IndexOf(SelectDateRangeItems.FirstOrDefault(c => c.Code == searchBasedOn.Code));
            if (index != -1)
            {
                SelectDateRangeItems[index].Opacity = 1.0;
                DateRangeSelectedIndex = index;
            }
        }

        /// <summary>
        /// Startup sequence: after the token check it sets control visibility, loads reference
        /// codes and support executives, then takes one of three paths. A pending notification id
        /// loads that single call, a saved filter for the current user code reloads the list with
        /// it, and otherwise the default filter is used. Order matters because LoadCalls copies
        /// Status, reads Categorized and uses UserTypeItems, so those must be filled first. The
        /// notification detail page is pushed only after the background work has completed.
        /// </summary>
        public async void LoadCommonDetails()
        {
            try
            {
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    string token = string.Empty;
                    if (glbAutoLogin)
                    {
                        // With autologin the stored token is checked, and any result other than
                        // "Success" is shown as the alert text below. Without autologin the check
                        // is skipped.
                        token = await CheckLogin.IsTokenValidOrNot();
                    }
                    else
                    {
                        token = "Success";
                    }
                    if (token == "Success")
                    {
                        ShowBusyIndicator(true);
                        // Runs before any list load because it fills UserTypeItems and
                        // IsCategorizedVisible, both of which are read later in this method and in
                        // LoadCalls.
                        LoadControlChanges();
                        CommonDomain commonDomain = new CommonDomain();
                        if (Global.HasConnectivity)
                        {
                            commonDomain.HasReferenceCodeLov = false;
                            var data = await App.ServiceManager.GetCGRefData(commonDomain);
                            if (data != null)
                            {
                                // When the first message carries Information "N", its text is
                                // shown and none of the lists below are replaced, so Status keeps
                                // its earlier value, which is an empty list after construction.
                                if (data.Messages?.Count != 0 && data.Messages[0].Information == "N")
                                {
                                    await Global.CommonAlertAsync(Global.ValidateErrorString(data.Messages));
                                }
                                else
                                {
                                    // Stores the whole reference code response on
                                    // App.CGRefCommonDomain and splits ReferenceCodeDetails into
                                    // Status, Severity and Occurence by exact Description match. A
                                    // code whose Description differs in any way lands in none of
                                    // them.
                                    App.CGRefCommonDomain = data;
                                    Status = data.ReferenceCodeDetails.Where(c => c.Description == "T_LT_HD_HEADER.HDH_STATUS").ToList();
                                    Severity = data.ReferenceCodeDetails.Where(c => c.Description == "T_LT_HD_HEADER.HDH_SEVERITY").ToList();
                                    Occurence = data.ReferenceCodeDetails.Where(c => c.Description == "T_LT_HD_HEADER.HDH_OCCURRENCE").ToList();
                                    if (Preferences.Get("LoginUserType", string.Empty) == "E")
                                    {
                                        // Only for login type "E". The categorized codes are
                                        // dimmed to 0.4 except the last one, which gets full
                                        // opacity, and every item except the first gets
                                        // IsContentVisible true. Example: with three codes A, B
                                        // and C, C is highlighted and only A hides its content.
                                        Categorized = data.ReferenceCodeDetails.Where(c => c.Description == "ADVANCED_SEARCH_CATEGORIZED").ToList();
                                        for (int i = 0; i < Categorized.Count; i++)
                                        {
                                            Categorized[i].Opacity = i == Categorized.Count - 1 ? 1.0 : 0.4;
                                            Categorized[i].IsContentVisible = i == 0 ? false : true;
                                        }
                                        // ReferenceCodes has to be a class for the indexer
                                        // assignments above to be legal, so CategorizedItems holds
                                        // the same objects as Categorized and later opacity
                                        // changes show through both.
                                        CategorizedItems = new ObservableCollection<ReferenceCodes>(Categorized);
                                    }
                                }
                            }

                            // Runs before the branch below so that SupportExecutive and
                            // AutoSupportExecutive are already set when a list load starts.
                            await GetUserTypeDetails();
                            // A non-empty NotificationSRID preference selects the single-call
                            // path. If that call can't be fetched, the id is cleared so the next
                            // start does not retry it, and the default list loads instead. If the
                            // call is found, no list load happens in this method.
                            if (!string.IsNullOrEmpty(Preferences.Get("NotificationSRID", string.Empty)))
                            {
                                notificationHelpdesk = await GetNotificationDetailID(Preferences.Get("NotificationSRID", string.Empty));
                                if (notificationHelpdesk == null)
                                {
                                    Preferences.Set("NotificationSRID", string.Empty);
                                    await LoadCalls(true, null);
                                }
                            }

                            else if (Preferences.Get("IsFilterPreferenceSaved", string.Empty) == "Y")
                            {
                                // FilterPreference holds a JSON dictionary from user code to
                                // HelpdeskDomain, so each user code can keep its own saved filter.
                                // When the current user code has no entry, or the string is empty,
                                // the default filter is loaded.
                                string savedFilter = Preferences.Get("FilterPreference", string.Empty);
                                if (!string.IsNullOrEmpty(savedFilter))
                                {
                                    Dictionary<string, HelpdeskDomain> savedFilters = JsonConvert.DeserializeObject<Dictionary<string, HelpdeskDomain>>(savedFilter);
                                    if (savedFilters.ContainsKey(Preferences.Get("UserCode", string.Empty)))
                                    {
                                        helpdeskDomainGlobal = savedFilters[Preferences.Get("UserCode", string.Empty)];
                                        // Restores the highlighted categorized option to match the
                                        // saved filter's Categorized.Code. If nothing matches,
                                        // every option stays dimmed and CategorizedSelectedIndex
                                        // is unchanged.
                                        if (IsCategorizedVisible)
                                        {
                                            CategorizedItems.ForEach(c => c.Opacity = 0.4);
                                            var selected_index = CategorizedItems.IndexOf(CategorizedItems.FirstOrDefault(c => c.Code == helpdeskDomainGlobal.HelpdeskRequestParam?.Categorized.Code));
                                            if (selected_index != -1)
                                            {
                                                CategorizedItems[selected_index].Opacity = 1.0;
                                                CategorizedSelectedIndex = selected_index;
                                            }
                                        }

                                        await LoadCalls(false, helpdeskDomainGlobal);
                                    }
                                    else
                                    {
                                        await LoadCalls(true, null);
                                    }
                                }
                                else
                                {
                                    await LoadCalls(true, null);
                                }
                            }

                            else
                            {
                                await LoadCalls(true, null);
                            }
                        }
                        else
                        {
                            await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                        }
                    }
                    else
                    {
                        await Global.CommonAlertAsync(token);
                        ShowBusyIndicator(false);
                    }
                });
                // notificationHelpdesk is set only on the single-call path. After the detail page
                // is pushed, RefreshContent is set to "Y" and NotificationSRID is cleared, so a
                // later LoadCommonDetails does not take that path for the same id again.
                if (notificationHelpdesk != null)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new HelpDeskDetailPage(notificationHelpdesk, string.Empty));
                    Preferences.Set("RefreshContent", "Y");
                    Preferences.Set("NotificationSRID", string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Both the catch and the finally clear the busy indicator, so any failure,
                // including one thrown by the navigation, restores full opacity.
                await Global.CommonAlertAsync(ex.Message);
                ShowBusyIndicator(false);
            }
            finally
            {
                ShowBusyIndicator(false);
            }
        }

        /// <summary>
        /// Prepares the filter panel and toggles its visibility. The shared list data is loaded
        /// once through Global.LoadLovDetails while App.LovCommonDomain is still null.
        /// ApplicationSupport is then filled when it is empty or when that data was just loaded,
        /// and SupportGroup is filled only in App.UserMode "E". Calling this twice opens and then
        /// closes the panel, because IsFilterVisible is inverted each time.
        /// </summary>
        public async Task LoadLovDetails()
        {
            bool isLovRefreshed = false;
            try
            {
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);

                    if (App.LovCommonDomain == null)
                    {
                        await Global.LoadLovDetails();
                        isLovRefreshed = true;
                    }

                    // A null ApplicationSupport does not count as empty here, because null?.Count
                    // <= 0 is a lifted comparison that evaluates to false. The constructor starts
                    // it as an empty list, so the first call assigns it.
                    if (ApplicationSupport?.Count <= 0 || (isLovRefreshed && App.LovCommonDomain.SupportTypeMasterLovDetails != null))
                    {
                        ApplicationSupport = App.LovCommonDomain.SupportTypeMasterLovDetails;
                    }
                    if (App.UserMode == "E" && App.LovCommonDomain.SupportGroupMasterLovDetails != null)
                    {
                        SupportGroup = App.LovCommonDomain.SupportGroupMasterLovDetails;
                    }

                    isLovRefreshed = false;
                    IsFilterVisible = !IsFilterVisible;
                    ShowBusyIndicator(false);
                });
            }
            catch (Exception ex)
            {
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
            finally
            {
                ShowBusyIndicator(false);
            }
        }

        /// <summary>
        /// Runs only in App.UserMode "E". It loads the executive list into SupportExecutive and
        /// picks the entry whose Code equals the stored UserCode ignoring case (both sides are
        /// upper-cased). That entry becomes AutoSupportExecutive, the one-item list
        /// LoadHelpdeskCalls sends as the default SupportExecutive filter. With no match,
        /// AutoSupportExecutive keeps its previous value, which is an empty list after
        /// construction.
        /// </summary>
        private async Task GetUserTypeDetails()
        {
            if (App.UserMode == "E")
            {
                CommonDomain commonDomain = new CommonDomain();
                commonDomain.UserType = App.UserMode;
                commonDomain = await App.ServiceManager.GetUserTypeDetails(commonDomain);
                stopWatch.Stop();

                // An "N" flag on the first message shows the errors and leaves both executive
                // lists untouched.
                if (commonDomain.Messages.Count > 0 && commonDomain.Messages[0].Information == "N")
                {
                    await Global.CommonAlertAsync(Global.ValidateErrorString(commonDomain.Messages));
                }
                else
                {
                    SupportExecutive = commonDomain.UserMasterLovDetails;
                    var usercode = Preferences.Get("UserCode", string.Empty);
                    var executiveIndex = SupportExecutive.IndexOf(SupportExecutive.FirstOrDefault(c => c.Code.ToUpper() == usercode.ToUpper()));
                    if (executiveIndex != -1)
                    {
                        AutoSupportExecutive = new List<BaseMaster>() { SupportExecutive[executiveIndex] };
                    }
                }
            }
        }

        /// <summary>
        /// Sets what the screen shows from the stored LoginUserType. "U" gets the new request
        /// option, a fixed agency taken from UserAgency and a one-item UserTypeItems holding the
        /// current user. "E" gets the agency field plus the support group, support executive and
        /// categorized controls. "B" in App.UserMode "U" enables new requests, locks the agency and
        /// sets the same one-item UserTypeItems, leaving Agency and the other flags as they were.
        /// "B" in any other mode matches "E" except that categorized is hidden. Any other login
        /// type changes nothing.
        /// </summary>
        public void LoadControlChanges()
        {
            try
            {
                if (Preferences.Get("LoginUserType", string.Empty) == "U")
                {
                    IsNewRequestVisible = true;
                    Agency = Preferences.Get("UserAgency", string.Empty);
                    IsAgencyEnabled = false;
                    IsSupportGroupVisible = false;
                    IsSupportExecutiveVisible = false;
                    IsCategorizedVisible = false;
                    // UserTypeItems becomes the RequestUser filter whenever App.UserMode is "U"
                    // (in LoadCalls, LoadHelpdeskCalls and FilterApply), so user-mode requests
                    // send this single entry built from UserCode and AuxilaryUsername.
                    UserTypeItems = new List<BaseMaster>
                    {
                        new BaseMaster { Code = Preferences.Get("UserCode", string.Empty), Description = Preferences.Get("AuxilaryUsername", string.Empty), DisplayName = Preferences.Get("UserCode", string.Empty) }
                    };
                }
                else if (Preferences.Get("LoginUserType", string.Empty) == "E")
                {
                    IsNewRequestVisible = false;
                    IsAgencyEnabled = true;
                    IsSupportExecutiveVisible = true;
                    IsSupportGroupVisible = true;
                    IsCategorizedVisible = true;
                }
                else if (Preferences.Get("LoginUserType", string.Empty) == "B")
                {
                    if (App.UserMode == "U")
                    {
                        IsNewRequestVisible = true;
                        IsAgencyEnabled = false;
                        IsNewRequestVisible = true;
                        UserTypeItems = new List<BaseMaster>
                        {
                            new BaseMaster { Code = Preferences.Get("UserCode", string.Empty), Description = Preferences.Get("AuxilaryUsername", string.Empty), DisplayName = Preferences.Get("UserCode", string.Empty) }
                        };
                    }
                    else
                    {
                        IsNewRequestVisible = false;
                        IsAgencyEnabled = true;
                        IsCategorizedVisible = false;
                        IsNewRequestVisible = false;
                        IsSupportExecutiveVisible = true;
                        IsSupportGroupVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The method is synchronous, so the alert task is started here without being
                // awaited and the method returns at once.
                Global.CommonAlertAsync(ex.Message);
            }
        }

        private ObservableCollection<UserNotificationPreference> _notificationItems;
        public ObservableCollection<UserNotificationPreference> NotificationItems
        {
            get => _notificationItems;
            set
            {
                _notificationItems = value;
                OnPropertyChanged("NotificationItems");
            }
        }

        /// <summary>
        /// Replaced as a whole on a fresh load and appended to on load-on-demand. While more pages
        /// may exist, its last element is a placeholder HelpdeskBase with IsLoadonDemand true, and
        /// every count of real calls filters that placeholder out.
        /// </summary>
        private ObservableCollection<HelpdeskBase> _helpDeskCalls;
        public ObservableCollection<HelpdeskBase> HelpDeskCalls
        {
            get => _helpDeskCalls;
            set
            {
                _helpDeskCalls = value;
                OnPropertyChanged("HelpDeskCalls");
            }
        }

        private List<BaseMaster> _applicationSupport;
        public List<BaseMaster> ApplicationSupport
        {
            get => _applicationSupport;
            set
            {
                _applicationSupport = value;
                OnPropertyChanged("ApplicationSupport");
            }
        }

        private List<BaseMaster> _category;
        public List<BaseMaster> Category
        {
            get => _category;
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        private List<BaseMaster> _userType;
        public List<BaseMaster> UserType
        {
            get => _userType;
            set
            {
                _userType = value;
                OnPropertyChanged("UserType");
            }
        }

        private string _userTypeText;
        public string UserTypeText
        {
            get => _userTypeText;
            set
            {
                _userTypeText = value;
                OnPropertyChanged("UserTypeText");
            }
        }

        private List<BaseMaster> _subCategory;
        public List<BaseMaster> SubCategory
        {
            get => _subCategory;
            set
            {
                _subCategory = value;
                OnPropertyChanged("SubCategory");
            }
        }

        private List<BaseMaster> _nature;
        public List<BaseMaster> Nature
        {
            get => _nature;
            set
            {
                _nature = value;
                OnPropertyChanged("Nature");
            }
        }

        private List<ReferenceCodes> _status;
        public List<ReferenceCodes> Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        private List<ReferenceCodes> _severity;
        public List<ReferenceCodes> Severity
        {
            get => _severity;
            set
            {
                _severity = value;
                OnPropertyChanged("Severity");
            }
        }

        private List<ReferenceCodes> _occurence;
        public List<ReferenceCodes> Occurence
        {
            get => _occurence;
            set
            {
                _occurence = value;
                OnPropertyChanged("Occurence");
            }
        }

        private List<BaseMaster> _application;
        public List<BaseMaster> ApplicationType
        {
            get => _application;
            set
            {
                _application = value;
                OnPropertyChanged("ApplicationType");
            }
        }

        private List<BaseMaster> _module;
        public List<BaseMaster> Module
        {
            get => _module;
            set
            {
                _module = value;
                OnPropertyChanged("Module");
            }
        }

        private List<BaseMaster> _program;
        public List<BaseMaster> Program
        {
            get => _program;
            set
            {
                _program = value;
                OnPropertyChanged("Program");
            }
        }

        private bool _isFilterVisible;
        public bool IsFilterVisible
        {
            get => _isFilterVisible;
            set
            {
                _isFilterVisible = value;
                OnPropertyChanged("IsFilterVisible");
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter skips the notification when the value is
        /// unchanged. The loaders set it to true when they find HelpDeskCalls empty and to false
        /// when the list has items.
        /// </summary>
        private bool _isCallsVisible;
        public bool IsCallsVisible
        {
            get => _isCallsVisible;
            set
            {
                if (_isCallsVisible != value)
                {
                    _isCallsVisible = value;
                    OnPropertyChanged("IsCallsVisible");
                }
            }
        }

        private DateTime fromDate;
        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }

        private DateTime toDate;
        public DateTime ToDate
        {
            get => toDate;
            set
            {
                toDate = value;
                OnPropertyChanged("ToDate");
            }
        }

        private double _popUpOpacity;
        public double PopUpOpacity
        {
            get => _popUpOpacity;
            set
            {
                _popUpOpacity = value;
                OnPropertyChanged("PopUpOpacity");
            }
        }

        private string _searchSupportType;
        public string SearchSupportType
        {
            get => _searchSupportType;
            set
            {
                _searchSupportType = value;
                OnPropertyChanged("SearchSupportType");
            }
        }

        private string _applicationSearchText;
        public string ApplicationSearchText
        {
            get => _applicationSearchText;
            set
            {
                _applicationSearchText = value;
                OnPropertyChanged("ApplicationSearchText");
            }
        }

        private string _moduleSearchText;
        public string ModuleSearchText
        {
            get => _moduleSearchText;
            set
            {
                _moduleSearchText = value;
                OnPropertyChanged("ModuleSearchText");
            }
        }

        private string _programSearchText;
        public string ProgramSearchText
        {
            get => _programSearchText;
            set
            {
                _programSearchText = value;
                OnPropertyChanged("ProgramSearchText");
            }
        }

        private int _userSelectedIndex;
        public int UserSelectedIndex
        {
            get => _userSelectedIndex;
            set
            {
                _userSelectedIndex = value;
                OnPropertyChanged("UserSelectedIndex");
            }
        }

        public string UserMode;

        private bool _isNewRequestVisible;
        public bool IsNewRequestVisible
        {
            get => _isNewRequestVisible;
            set
            {
                _isNewRequestVisible = value;
                OnPropertyChanged("IsNewRequestVisible");
            }
        }

        private string _agency;
        public string Agency
        {
            // Reads return the agency upper-cased while the stored value keeps the case it was set
            // with, so the values FilterApply copies from Agency are upper case.
            get => _agency.ToUpper();
            set
            {
                _agency = value;
                OnPropertyChanged("Agency");
            }
        }

        private bool _isAgencyEnabled;
        public bool IsAgencyEnabled
        {
            get => _isAgencyEnabled;
            set
            {
                _isAgencyEnabled = value;
                OnPropertyChanged("IsAgencyEnabled");
            }
        }

        private List<BaseMaster> _supportGroup;
        public List<BaseMaster> SupportGroup
        {
            get => _supportGroup;
            set
            {
                _supportGroup = value;
                OnPropertyChanged("SupportGroup");
            }
        }

        private bool _isSupportGroupVisible;
        public bool IsSupportGroupVisible
        {
            get => _isSupportGroupVisible;
            set
            {
                _isSupportGroupVisible = value;
                OnPropertyChanged("IsSupportGroupVisible");
            }
        }

        private List<BaseMaster> _autoSupportExecutive;
        public List<BaseMaster> AutoSupportExecutive
        {
            get => _autoSupportExecutive;
            set
            {
                _autoSupportExecutive = value;
                OnPropertyChanged("AutoSupportExecutive");
            }
        }

        private List<BaseMaster> _supportExecutive;
        public List<BaseMaster> SupportExecutive
        {
            get => _supportExecutive;
            set
            {
                _supportExecutive = value;
                OnPropertyChanged("SupportExecutive");
            }
        }

        private bool _isSupportExecutiveVisible;
        public bool IsSupportExecutiveVisible
        {
            get => _isSupportExecutiveVisible;
            set
            {
                _isSupportExecutiveVisible = value;
                OnPropertyChanged("IsSupportExecutiveVisible");
            }
        }

        private int _categorizedSelectedIndex;
        public int CategorizedSelectedIndex
        {
            get => _categorizedSelectedIndex;
            set
            {
                _categorizedSelectedIndex = value;
                OnPropertyChanged("CategorizedSelectedIndex");
            }
        }

        private int _dateRangeSelectedIndex;
        public int DateRangeSelectedIndex
        {
            get => _dateRangeSelectedIndex;
            set
            {
                _dateRangeSelectedIndex = value;
                OnPropertyChanged("DateRangeSelectedIndex");
            }
        }

        private bool _isCategorizedVisible;
        public bool IsCategorizedVisible
        {
            get => _isCategorizedVisible;
            set
            {
                _isCategorizedVisible = value;
                OnPropertyChanged("IsCategorizedVisible");
            }
        }

        private List<ReferenceCodes> _categorized;
        public List<ReferenceCodes> Categorized
        {
            get => _categorized;
            set
            {
                _categorized = value;
                OnPropertyChanged("Categorized");
            }
        }

        private ObservableCollection<ReferenceCodes> _categorizedItems;
        public ObservableCollection<ReferenceCodes> CategorizedItems
        {
            get => _categorizedItems;
            set
            {
                _categorizedItems = value;
                OnPropertyChanged("CategorizedItems");
            }
        }

        private ObservableCollection<ReferenceCodes> _selectDateRangeItems;
        public ObservableCollection<ReferenceCodes> SelectDateRangeItems
        {
            get => _selectDateRangeItems;
            set
            {
                _selectDateRangeItems = value;
                OnPropertyChanged("SelectDateRangeItems");
            }
        }

        private ReferenceCodes _selectedCategory;
        public ReferenceCodes SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
            }
        }

        private List<ReferenceCodes> _statusTokenItems;
        public List<ReferenceCodes> StatusTokenItems
        {
            get => _statusTokenItems;
            set
            {
                _statusTokenItems = value;
                OnPropertyChanged("StatusTokenItems");
            }
        }

        private List<BaseMaster> _userTypeItems;
        public List<BaseMaster> UserTypeItems
        {
            get => _userTypeItems;
            set
            {
                _userTypeItems = value;
                OnPropertyChanged("UserTypeItems");
            }
        }

        /// <summary>
        /// Page counter shared by LoadHelpdeskCalls, LoadCalls and FilterApply. A fresh load resets
        /// it to 1, and each load-on-demand call adds one before requesting, so the first
        /// load-on-demand call asks for page 2.
        /// </summary>
        int PageNo;
        private string _ticketNumber;
        public string TicketNumber
        {
            // Upper-cased on read, like SRSearchText and TicketSearchText, so the filter and
            // search requests send upper-case values while the stored text keeps what was typed.
            get => _ticketNumber.ToUpper();
            set
            {
                _ticketNumber = value;
                OnPropertyChanged("TicketNumber");
            }
        }

        /// <summary>
        /// The number of real calls as text, excluding the load-more placeholder. Example: 20 calls
        /// plus the placeholder give "20".
        /// </summary>
        private string _totalItems;
        public string TotalItems
        {
            get => _totalItems;
            set
            {
                _totalItems = value;
                OnPropertyChanged("TotalItems");
            }
        }

        private string _sRSearchText;
        public string SRSearchText
        {
            get => _sRSearchText.ToUpper();
            set
            {
                _sRSearchText = value;
                OnPropertyChanged("SRSearchText");
            }
        }

        private string _ticketSearchText;
        public string TicketSearchText
        {
            get => _ticketSearchText.ToUpper();
            set
            {
                _ticketSearchText = value;
                OnPropertyChanged("TicketSearchText");
            }
        }

        private string _shortDescription;
        public string ShortDescription
        {
            get => _shortDescription;
            set
            {
                _shortDescription = value;
                OnPropertyChanged("ShortDescription");
            }
        }

        /// <summary>
        /// Set only by LoadCommonDetails when a notification's call was found, and read after its
        /// background work to open that call's detail page.
        /// </summary>
        HelpdeskBase notificationHelpdesk;

        /// <summary>
        /// Loads the default call list, or the next page when IsLoadOnDemand is true. A fresh load
        /// builds the default filter and stores it in helpdeskDomainGlobal: statuses other than
        /// Closed and Cancelled, the user's own executive entry, and the last categorized code for
        /// executives. A next-page request is built new and sends only the base fields with
        /// ReadFromCache true, with no status or executive filter. Being async void, it can't be
        /// awaited by callers.
        /// </summary>
        public async void LoadHelpdeskCalls(bool IsLoadOnDemand = false)
        {
            try
            {
                HelpdeskDomain helpdeskDomain = new HelpdeskDomain();
                helpdeskDomain.HelpdeskRequestParam = new HelpdeskRequestParam();
                helpdeskDomain.HelpdeskRequestParam.Key = 0;
                helpdeskDomain.HelpdeskRequestParam.ApplicationType = "M";
                helpdeskDomain.HelpdeskRequestParam.Flag = "G";
                // An empty stored agency is sent as null instead of an empty string.
                helpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get("UserAgency", string.Empty) == string.Empty ? null : Preferences.Get("UserAgency", string.Empty);
                helpdeskDomain.HelpdeskRequestParam.RequestUser = App.UserMode == "U" ? UserTypeItems : null;
                helpdeskDomain.HelpdeskRequestParam.UserCode = Preferences.Get("UserCode", string.Empty);
                helpdeskDomain.HelpdeskRequestParam.CurrentUser = Preferences.Get("UserCode", string.Empty);
                helpdeskDomain.HelpdeskRequestParam.FromDate = FromDate.Date;
                // ToDate here is always today rather than the ToDate property, while FromDate
                // comes from the FromDate property.
                helpdeskDomain.HelpdeskRequestParam.ToDate = DateTime.Now.Date;
                if (IsLoadOnDemand)
                {
                    PageNo = PageNo + 1;
                    helpdeskDomain.PageNo = PageNo;
                    helpdeskDomain.PageSize = 10;
                    helpdeskDomain.ReadFromCache = true;
                }
                else
                {
                    helpdeskDomain.PageNo = PageNo = 1;
                    helpdeskDomain.PageSize = 10;
                    helpdeskDomain.ReadFromCache = false;
                }
                helpdeskDomain.CacheKey = Preferences.Get("CacheKey", string.Empty);
                helpdeskDomain.HelpdeskRequestParam.ModuleType = Preferences.Get("LoginUserType", string.Empty);
                if (!IsLoadOnDemand)
                {
                    // The copy keeps Status itself intact. For a missing display name
                    // FirstOrDefault returns null, and Remove(null) just returns false, so absent
                    // statuses do no harm. Example: from A, Closed and Cancelled, the request and
                    // StatusTokenItems get only A.
                    var statuselist = new List<ReferenceCodes>(Status);
                    statuselist.Remove(statuselist.FirstOrDefault(c => c.DisplayName == "Closed"));
                    statuselist.Remove(statuselist.FirstOrDefault(c => c.DisplayName == "Cancelled"));
                    StatusTokenItems = helpdeskDomain.HelpdeskRequestParam.Status = statuselist;
                    // Only an executive login in executive mode gets a default categorized value,
                    // the last code in Categorized. The Count check avoids indexing into an empty
                    // list.
                    if (Preferences.Get("LoginUserType", string.Empty) == "E" && App.UserMode == "E" && Categorized.Count > 0)
                    {
                        helpdeskDomain.HelpdeskRequestParam.Categorized = Categorized[Categorized.Count - 1];
                    }
                    // A new list, so later edits to the request's executives don't change
                    // AutoSupportExecutive.
                    helpdeskDomain.HelpdeskRequestParam.SupportExecutive = new List<BaseMaster>(AutoSupportExecutive);
                    helpdeskDomainGlobal = helpdeskDomain;
                }
                if (Global.HasConnectivity)
                {
                    // The timer is started, stopped and reset around the request alone, so
                    // initialCallTime is the duration of this one service call, and that duration
                    // is written to the log.
                    stopWatch.Start();
                    var helpdeskData = await App.ServiceManager.GetHelpdeskCalls(helpdeskDomain, "GetHelpdeskDetails");
                    stopWatch.Stop();
                    initialCallTime = stopWatch.Elapsed.ToString();
                    stopWatch.Reset();
                    Global.WriteLog($"LoadHelpdeskCalls - {initialCallTime}");
                    // Count >= 0 is true for any non-null list, so this only checks that a details
                    // list came back.
                    if (helpdeskData != null && helpdeskData.MobileHelpdeskDetails?.Count >= 0)
                    {
                        bool canLoadMore = true;
                        if (!IsLoadOnDemand)
                        {
                            // On a fresh load every returned call is marked as real before the
                            // list is replaced. On load-on-demand the placeholder is removed and
                            // the page appended, while an empty page removes the placeholder and
                            // stops a new one from being added.
                            helpdeskData.MobileHelpdeskDetails.ForEach(c => c.IsLoadonDemand = false);
                            HelpDeskCalls = new ObservableCollection<HelpdeskBase>(helpdeskData.MobileHelpdeskDetails);
                            IsCallsVisible = HelpDeskCalls.Count > 0 ? false : true;
                        }
                        else
                        {
                            if (helpdeskData.MobileHelpdeskDetails.Count > 0)
                            {
                                HelpDeskCalls.Remove(HelpDeskCalls.FirstOrDefault(c => c.IsLoadonDemand));
                                for (int i = 0; i < helpdeskData.MobileHelpdeskDetails.Count; i++)
                                {
                                    HelpDeskCalls.Add(helpdeskData.MobileHelpdeskDetails[i]);
                                }
                            }
                            else
                            {
                                // Works on a ToList snapshot because removing from HelpDeskCalls
                                // while enumerating it would throw. All keeps calling Remove while
                                // it returns true, which it does for each item that is present.
                                HelpDeskCalls.Where(l => l.IsLoadonDemand).ToList().All(i => HelpDeskCalls.Remove(i));
                                canLoadMore = false;
                            }
                        }
                        // A placeholder is appended only when the count is a multiple of the page
                        // size of 10, since a full last page may have more after it. Example: a
                        // first page of 10 gives 10 calls plus a placeholder; a next page of 7
                        // removes the placeholder and leaves 17, so none is added back. With
                        // exactly 20 calls, the third request returns nothing and the empty-page
                        // branch drops the placeholder.
                        if (HelpDeskCalls.Count % 10 == 0 && canLoadMore)
                        {
                            HelpDeskCalls.Where(l => l.IsLoadonDemand).ToList().All(i => HelpDeskCalls.Remove(i));
                            HelpDeskCalls.Add(new HelpdeskBase { IsLoadonDemand = true });
                        }
                        TotalItems = HelpDeskCalls.Where(c => c.IsLoadonDemand == false).Count().ToString();
                    }
                    else
                    {
                        // When no details come back, the empty state is shown, and an alert
                        // appears only for an "N" flag on the first message.
                        IsCallsVisible = true;
                        if (helpdeskData.Messages.Count > 0 && helpdeskData.Messages[0].Information == "N")
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskData.Messages));
                        }
                    }
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }
            }
            catch (Exception ex)
            {
                // The failure path logs the stored timings and recomputes IsCallsVisible from
                // whatever the list still holds.
                ShowBusyIndicator(false);
                Global.WriteLog($"Lov Details - {lovTime}\nCG Ref Details - {cgRefTime}\nInitial Listing Data's - {initialCallTime}");
                IsCallsVisible = HelpDeskCalls.Count > 0 ? false : true;
                await Global.CommonAlertAsync(ex.Message);
            }
            finally
            {
                ShowBusyIndicator(false);
            }

        }

        /// <summary>
        /// Loads notification preferences for "HELPDESK" and the current user. It keeps only
        /// entries whose Module, compared in lower case, is "executive" in App.UserMode "E" or
        /// "user" otherwise, sorted by NotificationKey and then Application. Any "N" message shows
        /// the errors, and a response without entries also leaves NotificationItems unchanged.
        /// </summary>
        public async Task GetUserNotificationPreferenceDetails()
        {
            try
            {
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    var data = await App.ServiceManager.GetUserNotificationPreferenceDetails("HELPDESK", App.UserMode, Preferences.Get("UserCode", string.Empty));
                    if (data != null && data.Messages != null)
                    {
                        if (data.Messages.Any(c => c.Information == "N"))
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(data.Messages));
                        }
                        else if (data.UserNotificationPreferenceDetails?.Count > 0)
                        {
                            string module = App.UserMode == "E" ? "executive" : "user";
                            List<UserNotificationPreference> notificationsItems = data.UserNotificationPreferenceDetails.Where(c => c.Module.ToLower() == module).OrderBy(c => c.NotificationKey).ThenBy(c => c.Application).ToList();
                            for (int i = 0; i < notificationsItems.Count; i++)
                            {
                                // A PushNotificationMobile value of "E" sets IsNotificationEnabled
                                // true and any other non-empty value sets it false. An empty or
                                // null value leaves IsNotificationEnabled as the service returned
                                // it.
                                if (!string.IsNullOrEmpty(notificationsItems[i].PushNotificationMobile))
                                {
                                    if (notificationsItems[i].PushNotificationMobile == "E")
                                        notificationsItems[i].IsNotificationEnabled = true;
                                    else
                                        notificationsItems[i].IsNotificationEnabled = false;
                                }
                            }
                            NotificationItems = new ObservableCollection<UserNotificationPreference>(notificationsItems);
                            ShowBusyIndicator(false);
                        }
                    }
                    ShowBusyIndicator(false);
                });
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
                ShowBusyIndicator(false);
            }
        }

        private bool _isNotificationVisible;
        public bool IsNotificationVisible
        {
            get => _isNotificationVisible;
            set
            {
                _isNotificationVisible = value;
                OnPropertyChanged("IsNotificationVisible");
            }
        }

        private bool _isNotificationHistoryVisible;
        public bool IsNotificationHistoryVisible
        {
            get => _isNotificationHistoryVisible;
            set
            {
                _isNotificationHistoryVisible = value;
                OnPropertyChanged("IsNotificationHistoryVisible");
            }
        }

        /// <summary>
        /// Each read of this property creates a new Command. It asks the user to confirm and closes
        /// the app through the IUtils dependency service only if they accept.
        /// </summary>
        public Command ExitCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (await Application.Current.MainPage.DisplayAlert(AppResources.HelpDesk, AppResources.CloseApplication, AppResources.Ok, AppResources.Cancel))
                    {
                        DependencyService.Get<IUtils>().CloseApplication();
                    }
                });
            }
        }

        /// <summary>
        /// Inverts IsFilterVisible, the same toggle LoadLovDetails performs once the panel's lists
        /// are loaded.
        /// </summary>
        public Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsFilterVisible = !IsFilterVisible;
                });
            }
        }

        /// <summary>
        /// Both close commands only hide their popup; nothing is sent to the service.
        /// </summary>
        public Command Notification_Close_Command
        {
            get => new Command(() =>
            {
                IsNotificationVisible = false;
            });
        }

        public Command Notification_History_Close_Command
        {
            get => new Command(() =>
            {
                IsNotificationHistoryVisible = false;
            });
        }

        public Command Save_Notification_Command
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveUserNotificationPreferenceDetails();
                });
            }
        }

        /// <summary>
        /// Sends a List copy of NotificationItems to the service. The popup closes when no "N"
        /// message comes back, which includes an empty message list, and also after an exception.
        /// With an "N" message it stays open after the errors are shown. A null response or a null
        /// message list leaves it open with no alert.
        /// </summary>
        private async Task SaveUserNotificationPreferenceDetails()
        {
            try
            {
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    List<UserNotificationPreference> notificationItems = new List<UserNotificationPreference>();
                    notificationItems.AddRange(NotificationItems);
                    var data = await App.ServiceManager.UpdateUserNotificationPreferenceDetails(notificationItems);
                    if (data != null && data.Messages != null)
                    {
                        if (data.Messages.Any(c => c.Information == "N"))
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(data.Messages));
                        }
                        else
                        {
                            IsNotificationVisible = false;
                        }
                        if (data.Messages.Count == 0)
                        {
                            IsNotificationVisible = false;
                        }
                    }
                    ShowBusyIndicator(false);
                });
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
                ShowBusyIndicator(false);
                IsNotificationVisible = false;
            }
        }

        /// <summary>
        /// Runs a search with the filter built by the caller and returns false only when validation
        /// fails or an exception is caught. A network failure or an empty result still returns true
        /// and closes the filter panel. Login types "E" and "B" take the typed Agency, which is
        /// capped at 10 characters and required for "B" in user mode. Every other login type takes
        /// the stored UserAgency. TicketNumber is capped at 25 characters.
        /// </summary>
        public async Task<bool> FilterApply(HelpdeskDomain helpdeskDomain)
        {
            try
            {
                helpdeskDomain.HelpdeskRequestParam.Key = 0;
                helpdeskDomain.HelpdeskRequestParam.ApplicationType = "M";
                helpdeskDomain.HelpdeskRequestParam.Flag = "G";
                helpdeskDomain.HelpdeskRequestParam.UserCode = Preferences.Get("UserCode", string.Empty);
                helpdeskDomain.HelpdeskRequestParam.CurrentUser = Preferences.Get("UserCode", string.Empty);
                if (Preferences.Get("LoginUserType", string.Empty) == "E" || Preferences.Get("LoginUserType", string.Empty) == "B")
                {
                    if (Agency.Length > 10)
                    {
                        // The length message reuses the 240-character resource text with "240"
                        // replaced by "10", so the resource has to contain the literal "240" for
                        // the right limit to appear.
                        await Global.CommonAlertAsync(AppResources.Agency + " - " + AppResources.MaxLength240Character.Replace("240", "10"));
                        return false;
                    }

                    if (Preferences.Get("LoginUserType", string.Empty) == "B" && App.UserMode == "U")
                    {
                        if (!string.IsNullOrEmpty(Agency))
                        {
                            helpdeskDomain.HelpdeskRequestParam.Agency = Agency;
                        }
                        else
                        {
                            await Global.CommonAlertAsync(AppResources.Agency + " - " + AppResources.Required);
                            return false;
                        }
                    }
                    else
                    {
                        helpdeskDomain.HelpdeskRequestParam.Agency = Agency;
                    }
                }
                else
                {
                    helpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get("UserAgency", string.Empty);
                }
                helpdeskDomain.HelpdeskRequestParam.FromDate = FromDate.Date;
                helpdeskDomain.HelpdeskRequestParam.ToDate = ToDate.Date;
                if (!string.IsNullOrEmpty(TicketNumber))
                {
                    if (TicketNumber.Length > 25)
                    {
                        await Global.CommonAlertAsync(AppResources.ticketnumber + " - " + AppResources.MaxLength240Character.Replace("240", "25"));
                        return false;
                    }
                    else
                    {
                        helpdeskDomain.HelpdeskRequestParam.TicketNumber = TicketNumber;
                    }
                }
                // The caller's RequestUser is kept. Only a null or empty one is replaced, with
                // UserTypeItems in user mode or null otherwise.
                if (helpdeskDomain.HelpdeskRequestParam.RequestUser == null || helpdeskDomain.HelpdeskRequestParam.RequestUser?.Count == 0)
                {
                    helpdeskDomain.HelpdeskRequestParam.RequestUser = App.UserMode == "U" ? UserTypeItems : null;
                }

                // PageNo is reset so that a following load-on-demand call requests page 2.
                helpdeskDomain.PageNo = PageNo = 1;
                helpdeskDomain.PageSize = 10;
                helpdeskDomain.ReadFromCache = false;
                helpdeskDomain.CacheKey = Preferences.Get("CacheKey", string.Empty);
                helpdeskDomain.HelpdeskRequestParam.ModuleType = Preferences.Get("LoginUserType", string.Empty);
                if (Global.HasConnectivity)
                {
                    var helpdeskData = await App.ServiceManager.GetHelpdeskCalls(helpdeskDomain, "GetHelpdeskDetails");
                    if (helpdeskData?.MobileHelpdeskDetails != null)
                    {
                        // The placeholder follows only a multiple of 10 results. Example: 10 calls
                        // get one and TotalItems shows "10", while 4 calls get none.
                        HelpDeskCalls = new ObservableCollection<HelpdeskBase>(helpdeskData.MobileHelpdeskDetails);
                        if (HelpDeskCalls.Count <= 0)
                        {
                            IsCallsVisible = true;
                        }
                        else
                        {
                            helpdeskData.MobileHelpdeskDetails.ForEach(c => c.IsLoadonDemand = false);
                            if (HelpDeskCalls.Count % 10 == 0)
                            {
                                HelpDeskCalls.Add(new HelpdeskBase { IsLoadonDemand = true });
                            }
                            IsCallsVisible = false;
                        }
                        TotalItems = HelpDeskCalls.Where(c => c.IsLoadonDemand == false).Count().ToString();
                    }
                    else
                    {
                        IsCallsVisible = true;
                        HelpDeskCalls = new ObservableCollection<HelpdeskBase>();
                        TotalItems = HelpDeskCalls.Where(c => c.IsLoadonDemand == false).Count().ToString();
                        await Global.CommonAlertAsync(AppResources.NoRecordMsg);
                    }
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }
                // These run after both the result branch and the offline branch, so the panel
                // closes and the busy indicator clears either way.
                IsFilterVisible = false;
                PopUpOpacity = 1;
                ShowBusyIndicator(false);
                return true;
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Searches by exactly one of SR id or ticket number. Both empty or both filled shows
        /// ValidSearchMsg, and either value longer than 25 characters is rejected; an empty value
        /// passes those length checks with length 0. The request asks for page 1 of size 10, sends
        /// no date or status filter and never adds a placeholder. Both values are also copied into
        /// helpdeskDomainGlobal so the current filter records what was searched.
        /// </summary>
        public Command Get_Command
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (string.IsNullOrEmpty(SRSearchText) && string.IsNullOrEmpty(TicketSearchText))
                        {
                            await Global.CommonAlertAsync(AppResources.ValidSearchMsg);
                            return;
                        }

                        if (!string.IsNullOrEmpty(SRSearchText) && !string.IsNullOrEmpty(TicketSearchText))
                        {
                            await Global.CommonAlertAsync(AppResources.ValidSearchMsg);
                            return;
                        }

                        if (SRSearchText.Length > 25)
                        {
                            await Global.CommonAlertAsync(AppResources.ServiceRequestID + " - " + AppResources.MaxLength240Character.Replace("240", "25"));
                            return;
                        }

                        if (TicketSearchText.Length > 25)
                        {
                            await Global.CommonAlertAsync(AppResources.ticketnumber + " - " + AppResources.MaxLength240Character.Replace("240", "25"));
                            return;
                        }

                        await Task.Run(async () =>
                        {
                            ShowBusyIndicator(true);
                            // PopUpOpacity is dimmed to 0.1 for the request and set back to 1
                            // afterwards, or in the catch.
                            PopUpOpacity = 0.1;
                            HelpdeskDomain helpdeskDomain = new HelpdeskDomain();
                            helpdeskDomain.HelpdeskRequestParam = new HelpdeskRequestParam();
                            helpdeskDomain.HelpdeskRequestParam.ApplicationType = "M";
                            helpdeskDomain.HelpdeskRequestParam.Flag = "G";
                            helpdeskDomain.HelpdeskRequestParam.UserCode = Preferences.Get("UserCode", string.Empty);
                            helpdeskDomain.HelpdeskRequestParam.CurrentUser = Preferences.Get("UserCode", string.Empty);
                            helpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get("UserAgency", string.Empty);
                            helpdeskDomain.HelpdeskRequestParam.HelpdeskID = SRSearchText;
                            helpdeskDomain.HelpdeskRequestParam.TicketNumber = TicketSearchText;
                            helpdeskDomainGlobal.HelpdeskRequestParam.HelpdeskID = SRSearchText;
                            helpdeskDomainGlobal.HelpdeskRequestParam.TicketNumber = TicketSearchText;
                            helpdeskDomain.PageNo = 1;
                            helpdeskDomain.PageSize = 10;
                            helpdeskDomain.ReadFromCache = false;
                            helpdeskDomain.CacheKey = Preferences.Get("CacheKey", string.Empty);
                            helpdeskDomain.HelpdeskRequestParam.ModuleType = Preferences.Get("LoginUserType", string.Empty);
                            if (Global.HasConnectivity)
                            {
                                var helpdeskData = await App.ServiceManager.GetHelpdeskCalls(helpdeskDomain, "GetHelpdeskDetails");
                                if (helpdeskData?.MobileHelpdeskDetails != null)
                                {
                                    HelpDeskCalls = new ObservableCollection<HelpdeskBase>(helpdeskData.MobileHelpdeskDetails);
                                    IsFilterVisible = false;
                                    TotalItems = HelpDeskCalls.Where(c => c.IsLoadonDemand == false).Count().ToString();
                                }
                                else
                                {
                                    // When nothing comes back, the list is cleared and TotalItems
                                    // becomes "0" before the alert is shown.
                                    HelpDeskCalls = new ObservableCollection<HelpdeskBase>();
                                    TotalItems = HelpDeskCalls.Where(c => c.IsLoadonDemand == false).Count().ToString();
                                    if (helpdeskData.Messages.Count > 0 && helpdeskData.Messages[0].Information == "N")
                                    {
                                        await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskData.Messages));
                                    }
                                    else
                                    {
                                        await Global.CommonAlertAsync(AppResources.NoRecordMsg);
                                    }

                                }
                                IsCallsVisible = HelpDeskCalls.Count <= 0 ? true : false;
                            }
                            else
                            {
                                await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                            }
                        });
                        PopUpOpacity = 1;
                        ShowBusyIndicator(false);
                    }
                    catch (Exception ex)
                    {
                        await Global.CommonAlertAsync(ex.Message);
                        IsFilterVisible = false;
                        PopUpOpacity = 1;
                        ShowBusyIndicator(false);
                    }
                });
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private double _rootLayoutOpacity;
        public double RootLayoutOpacity
        {
            get => _rootLayoutOpacity;
            set
            {
                _rootLayoutOpacity = value;
                OnPropertyChanged("RootLayoutOpacity");
            }
        }

        /// <summary>
        /// Passing true sets IsBusy and dims the root layout to 0.4, and passing false clears
        /// IsBusy and restores full opacity. Several paths call it with false more than once, which
        /// only sets the same values again.
        /// </summary>
        public void ShowBusyIndicator(bool value)
        {
            if (value)
            {
                IsBusy = true;
                RootLayoutOpacity = 0.4;
            }
            else
            {
                IsBusy = false;
                RootLayoutOpacity = 1;
            }
        }

        /// <summary>
        /// Set in the constructor before LoadCommonDetails starts, which reads it to decide on the
        /// token check.
        /// </summary>
        private bool glbAutoLogin;

        /// <summary>
        /// Loads the first page, or with IsLoadOnDemand the next page, using filterHelpdeskDomain,
        /// and creates an empty filter when it is null. With initialCall it builds the default
        /// filter on top of it and stores it in helpdeskDomainGlobal. Otherwise the caller's filter
        /// is kept and only a missing RequestUser is filled in. Unlike LoadHelpdeskCalls, it does
        /// not check connectivity and sends the caller's filter fields again on every page.
        /// </summary>
        public async Task LoadCalls(bool initialCall,HelpdeskDomain filterHelpdeskDomain, bool IsLoadOnDemand = false)
        {
            try
            {
                if (filterHelpdeskDomain == null)
                {
                    filterHelpdeskDomain = new HelpdeskDomain();
                    filterHelpdeskDomain.HelpdeskRequestParam = new HelpdeskRequestParam();
                }

                filterHelpdeskDomain.HelpdeskRequestParam.Key = 0;
                filterHelpdeskDomain.HelpdeskRequestParam.ApplicationType = "M";
                filterHelpdeskDomain.HelpdeskRequestParam.Flag = "G";
                filterHelpdeskDomain.HelpdeskRequestParam.UserCode = Preferences.Get("UserCode", string.Empty);
                filterHelpdeskDomain.HelpdeskRequestParam.CurrentUser = Preferences.Get("UserCode", string.Empty);
                filterHelpdeskDomain.CacheKey = Preferences.Get("CacheKey", string.Empty);

                if (initialCall)
                {
                    // Agency, FromDate and ToDate are assigned again below, so those later values
                    // are the ones sent. The agency is empty for login types e, b and r (compared
                    // in lower case) and the stored UserAgency otherwise, and the dates come from
                    // the FromDate and ToDate properties.
                    filterHelpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get("UserAgency", string.Empty) == string.Empty ? null : Preferences.Get("UserAgency", string.Empty);
                    filterHelpdeskDomain.HelpdeskRequestParam.RequestUser = App.UserMode == "U" ? UserTypeItems : null;
                    filterHelpdeskDomain.HelpdeskRequestParam.FromDate = FromDate.Date;
                    filterHelpdeskDomain.HelpdeskRequestParam.ToDate = DateTime.Now.Date;
                    // SearchBasedOn defaults to the Last Activity option, found by code "l" in
                    // lower case. It is null when SelectDateRangeItems has no such code.
                    filterHelpdeskDomain.HelpdeskRequestParam.SearchBasedOn = SelectDateRangeItems?.FirstOrDefault(c => c.Code.ToLower() == "l");
                    // This default drops four statuses by display name (Closed, Cancelled,
                    // Converted As Response and Delete Marking), two more than LoadHelpdeskCalls.
                    // Names that aren't present are skipped, because Remove(null) returns false.
                    var statuselist = new List<ReferenceCodes>(Status);
                    statuselist.Remove(statuselist.FirstOrDefault(c => c.DisplayName == "Closed"));
                    statuselist.Remove(statuselist.FirstOrDefault(c => c.DisplayName == "Cancelled"));
                    statuselist.Remove(statuselist.FirstOrDefault(c => c.DisplayName == "Converted As Response"));
                    statuselist.Remove(statuselist.FirstOrDefault(c => c.DisplayName == "Delete Marking"));
                    StatusTokenItems = filterHelpdeskDomain.HelpdeskRequestParam.Status = statuselist;
                    if (Preferences.Get("LoginUserType", string.Empty) == "E" && App.UserMode == "E" && Categorized.Count > 0)
                    {
                        filterHelpdeskDomain.HelpdeskRequestParam.Categorized = Categorized[Categorized.Count - 1];
                    }
                    if (Preferences.Get("LoginUserType", string.Empty).ToLower() == "e" || Preferences.Get("LoginUserType", string.Empty).ToLower() == "b" || Preferences.Get("LoginUserType", string.Empty).ToLower() == "r")
                    {
                        filterHelpdeskDomain.HelpdeskRequestParam.Agency = string.Empty;
                    }
                    else
                    {
                        filterHelpdeskDomain.HelpdeskRequestParam.Agency = Preferences.Get("UserAgency", string.Empty);
                    }
                    filterHelpdeskDomain.HelpdeskRequestParam.FromDate = FromDate.Date;
                    filterHelpdeskDomain.HelpdeskRequestParam.ToDate = ToDate.Date;
                    helpdeskDomainGlobal = filterHelpdeskDomain;
                }
                else if (!initialCall)
                {
                    if (filterHelpdeskDomain.HelpdeskRequestParam.RequestUser == null || filterHelpdeskDomain.HelpdeskRequestParam.RequestUser?.Count == 0)
                    {
                        filterHelpdeskDomain.HelpdeskRequestParam.RequestUser = App.UserMode == "U" ? UserTypeItems : null;
                    }
                }
                if (IsLoadOnDemand)
                {
                    PageNo = PageNo + 1;
                    filterHelpdeskDomain.PageNo = PageNo;
                    filterHelpdeskDomain.PageSize = 10;
                    filterHelpdeskDomain.ReadFromCache = true;
                }
                else
                {
                    filterHelpdeskDomain.PageNo = PageNo = 1;
                    filterHelpdeskDomain.PageSize = 10;
                    filterHelpdeskDomain.ReadFromCache = false;
                }

                var helpdeskData = await App.ServiceManager.GetHelpdeskCalls(filterHelpdeskDomain, "GetHelpdeskDetails");
                if (helpdeskData != null && helpdeskData.MobileHelpdeskDetails?.Count >= 0)
                {
                    bool canLoadMore = true;
                    if (!IsLoadOnDemand)
                    {
                        helpdeskData.MobileHelpdeskDetails.ForEach(c => c.IsLoadonDemand = false);
                        HelpDeskCalls = new ObservableCollection<HelpdeskBase>(helpdeskData.MobileHelpdeskDetails);
                        IsCallsVisible = HelpDeskCalls.Count > 0 ? false : true;
                    }
                    else
                    {
                        if (helpdeskData.MobileHelpdeskDetails.Count > 0)
                        {
                            HelpDeskCalls.Remove(HelpDeskCalls.FirstOrDefault(c => c.IsLoadonDemand));
                            for (int i = 0; i < helpdeskData.MobileHelpdeskDetails.Count; i++)
                            {
                                HelpDeskCalls.Add(helpdeskData.MobileHelpdeskDetails[i]);
                            }
                        }
                        else
                        {
                            HelpDeskCalls.Where(l => l.IsLoadonDemand).ToList().All(i => HelpDeskCalls.Remove(i));
                            canLoadMore = false;
                        }
                    }
                    // Same placeholder rule as LoadHelpdeskCalls. Example: 10 results add a
                    // placeholder, and TotalItems below reads "10".
                    if (HelpDeskCalls.Count % 10 == 0 && canLoadMore)
                    {
                        HelpDeskCalls.Where(l => l.IsLoadonDemand).ToList().All(i => HelpDeskCalls.Remove(i));
                        HelpDeskCalls.Add(new HelpdeskBase { IsLoadonDemand = true });
                    }
                }
                else
                {
                    // When no details come back, the list is emptied, so TotalItems becomes "0",
                    // and only an "N" flag on the first message raises an alert.
                    HelpDeskCalls = new ObservableCollection<HelpdeskBase>();
                    IsCallsVisible = true;
                    if (helpdeskData.Messages.Count > 0 && helpdeskData.Messages[0].Information == "N")
                    {
                        await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskData.Messages));
                    }
                }
                TotalItems = HelpDeskCalls.Where(c => c.IsLoadonDemand == false).Count().ToString();
                ShowBusyIndicator(false);
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
                ShowBusyIndicator(false);
            }
        }
    }
}
