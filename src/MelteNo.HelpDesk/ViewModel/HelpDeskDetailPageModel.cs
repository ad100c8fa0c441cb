using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using MelteNo.HelpDesk.Resx;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Derives from BindableObject so each setter below can call OnPropertyChanged with its own
    /// property name and the bound page controls refresh; one instance serves the one request
    /// record passed to the constructor.
    /// </summary>
    public class HelpDeskDetailPageModel : BindableObject
    {
        #region Declaration
        /// <summary>
        /// Current request record. It is public, and GetHelpdeskDetail replaces it with the server
        /// copy after each successful load, so keys, IDs and category values sent by later calls
        /// come from the latest server data rather than from the object passed to the constructor.
        /// </summary>
        public HelpdeskBase glbHelpdeskBase;
        /// <summary>
        /// Set when the response form is opened and sent as ResponseStartDate by Submit_Command; if
        /// Submit_Command runs before any form was opened it still holds DateTime's default value.
        /// </summary>
        private DateTime ResponseStartDateTime;
        private bool _isMediaVisible;
        private bool _isProgramVisible;
        private bool _isApplicationVisible;
        private bool _isModuleVisible;
        private bool _isResponseTypeEnabled;
        private bool _isInitialAttachmentVisible;
        private bool _isResponseAttachmentVisible;
        private bool _isHeaderAttachmentVisible;
        private bool _isSRMTicketToggled;
        private bool _isAutoResponseToggled;
        private bool _isOptionVisible;
        private bool _isDetailIconVisible;
        private String _lastResponseUserType;
        /// <summary>
        /// Backing field for ViewResponseTab; OpenResponseForm and BackCommand clear it before the
        /// add-response panel is shown or when the user backs out of a viewed response.
        /// </summary>
        private bool viewresponseTab;
        public bool addresponseTab;
        public bool _isPulltoRefreshBusy;
        public bool _isSupportVisible;
        private bool _isConvertToResponse;
        private bool _isUpdateEsstimateCompletionDate;
        private bool _isConvertToSRMTicket;
        private bool _isMarkRemainder;
        public bool _isNoResponseVisible;
        public bool _isResponseListVisible;
        public bool _isDetailVisible;
        public bool _isNoAttachmentVisible;
        public bool _isAttachmentListVisible;       
        private bool _isBusy;
        /// <summary>
        /// Response thread shown in the Responses tab. GetResponse replaces the whole collection
        /// rather than editing it, so bindings rely on the HelpdeskResponses setter raising its
        /// change notification.
        /// </summary>
        ObservableCollection<HelpdeskResponseBase> helpdeskResponses = new ObservableCollection<HelpdeskResponseBase>();
        /// <summary>
        /// Files added to the response being drafted, in upload form. MediaFileCommand appends to
        /// it and swaps in the server copy after upload, and Submit_Command sends this list as
        /// FileAttachmentDetails.
        /// </summary>
        ObservableCollection<FileAttachment> _attachments = new ObservableCollection<FileAttachment>();
        /// <summary>
        /// Attachments of the request itself, filled by GetInitialAttachment when the Attachments
        /// tab is opened.
        /// </summary>
        ObservableCollection<HelpdeskAttachment> _initialAttachments = new ObservableCollection<HelpdeskAttachment>();
        /// <summary>
        /// Attachment rows shown on the response panel: both the server attachments of a chosen
        /// response and the placeholder rows MediaFileCommand inserts while a local file uploads.
        /// </summary>
        ObservableCollection<HelpdeskAttachment> _responseAttachments = new ObservableCollection<HelpdeskAttachment>();
        private string _HelpdeskID = string.Empty;
        private string _supportType = string.Empty;
        private string _category = string.Empty;
        private string _subCategory = string.Empty;
        private string _nature = string.Empty;
        private string _severity = string.Empty;
        private string _status = string.Empty;
        private string _occurance = string.Empty;
        private string _programName = string.Empty;
        private string _shortDescription = string.Empty;
        private string _detailDescription = string.Empty;
        /// <summary>
        /// Response type choices taken from the CGRef reference codes; Submit_Command looks up
        /// ResponseTypeString in this list by DisplayName.
        /// </summary>
        private List<ReferenceCodes> _response = new List<ReferenceCodes>();
        private string _responseDetail = string.Empty;
        private string _responseTypeString = string.Empty;
        private string _helpdeskDateTime = string.Empty;
        private string _application = string.Empty;
        private string _module = string.Empty;
        private string _occuranceImage = string.Empty;
        private string _severityImage = string.Empty;
        /// <summary>
        /// Starts true, so the categorize panel counts as open until something clears it;
        /// BackCommand checks it before any other layer, and OptionsCommand only toggles the menu
        /// while it is false.
        /// </summary>
        bool isCategorizedVisible = true;
        private List<BaseMaster> _applicationSupportItems = new List<BaseMaster>();
        private List<BaseMaster> _categoryItems = new List<BaseMaster>();
        private List<BaseMaster> _subCategoryItems = new List<BaseMaster>();
        private List<BaseMaster> _natureItems = new List<BaseMaster>();
        private ObservableCollection<ReferenceCodes> _occuranceItems = new ObservableCollection<ReferenceCodes>();
        private ObservableCollection<ReferenceCodes> _severityItems = new ObservableCollection<ReferenceCodes>();
        private List<BaseMaster> _applicationItems = new List<BaseMaster>();
        private List<BaseMaster> _moduleItems = new List<BaseMaster>();
        private List<BaseMaster> _programItems = new List<BaseMaster>();
        private List<BaseMaster> _requestByItems = new List<BaseMaster>();
        private List<BaseMaster> _supportGroupItems = new List<BaseMaster>();
        private List<BaseMaster> _supportExecutiveItems = new List<BaseMaster>();
        private List<BaseMaster> _agencyItems = new List<BaseMaster>();
        /// <summary>
        /// The AC* fields hold the text of the categorize pickers. Categorized_SubmitCommand and
        /// GetSupportExecutiveCommand resolve each one to a LOV item by DisplayName, so the text
        /// must match a display name exactly.
        /// </summary>
        private string _acSearchSupportType = string.Empty;
        private string _acSearchCategory = string.Empty;
        private string _acSearchSubCategory = string.Empty;
        private string _acSearchNature = string.Empty;
        private string _acSearchSeverity = string.Empty;
        private string _acApplicationSearchText = string.Empty;
        private string _acModuleSearchText = string.Empty;
        private string _acProgramSearchText = string.Empty;
        private string _acOccurrenceSearchText = string.Empty;
        private string _acRequestBySearchText = string.Empty;
        /// <summary>
        /// The Old* fields keep the values last loaded from the server, so the categorize logic can
        /// accept an unchanged agency or requester that is missing from the pick list, and
        /// CategoryDetailsValue can highlight the current severity and occurrence.
        /// </summary>
        private string _oldSupportType = string.Empty;
        private string _oldCategory = string.Empty;
        private string _oldSubCategory = string.Empty;
        private string _oldNature = string.Empty;
        private string _oldSeverity = string.Empty;
        private string _oldApplication = string.Empty;
        private string _oldModule = string.Empty;
        private string _oldProgram = string.Empty;
        private string _oldAgency = string.Empty;
        private string _oldOccurrence = string.Empty;
        private string _oldRequestBy = string.Empty;
        private string _remarks = string.Empty;
        private string _categorizedHeader = string.Empty;
        private string _agency = string.Empty;
        private string _modifiedDateTime = string.Empty;
        private string _createdDateTime = string.Empty;
        private string _statusImage = string.Empty;
        /// <summary>
        /// Starts true; the reply icon is hidden while the add-response panel is open and shown
        /// again when it closes after submit or back.
        /// </summary>
        public bool _isReplyImageVisible = true;
        private string _acsupportExecSearchText = string.Empty;
        private string _acsupportGroupSearchText = string.Empty;
        private string _requestedBy = string.Empty;
        private string _supportExecutive = string.Empty;
        /// <summary>
        /// The tab colour fields double as the active-tab marker: GetResponse compares
        /// ResponseTabColor with AppConstants.EditTabColor to decide whether the response list or
        /// its empty message may be shown.
        /// </summary>
        public string _responseTabColor = string.Empty;
        public string _detailTabColor = string.Empty;
        public string _attachmentTabColor = string.Empty;
        /// <summary>
        /// Starts fully opaque; ShowBusyIndicator dims it to 0.4 while work is running and restores
        /// 1 afterwards.
        /// </summary>
        private double _rootLayoutOpacity = 1;
        #endregion
        #region Constructor
        /// <summary>
        /// Stores the record and starts loading without waiting, because LoadHelpdeskbyID is async
        /// void and returns at its first await. With mode "Add" the response form is opened at
        /// once, so the form opening and the header load run side by side and can finish in either
        /// order.
        /// </summary>
        public HelpDeskDetailPageModel(HelpdeskBase helpdeskBase, string mode)
        {
            glbHelpdeskBase = helpdeskBase;
            LoadHelpdeskbyID();
            // The detail icon is hidden only for the user mode AppConstants.UUserMode and shown
            // for any other mode.
            IsDetailIconVisible = (App.UserMode == AppConstants.UUserMode ? false : true);      
            if (mode == "Add")
            {
                // No response is passed because a new response is not a reply to an earlier one,
                // so nothing is selected in the thread.
                OpenResponseForm(null,"Response");
            }
        }
        #endregion
        #region GetHelpdeskDetailandResponse
        /// <summary>
        /// LoadHelpdeskbyID
        /// </summary>    
   
        async void LoadHelpdeskbyID()
        {
            // The whole load runs inside Task.Run, so the busy indicator and all property updates
            // happen on a worker thread; an exception from any step is caught below, clears the
            // busy state and is shown as an alert.
            try
            {
                if (Global.HasConnectivity)
                {  
                    await Task.Run(async () =>
                    {
                        ShowBusyIndicator(true);
                        // Reference lists are fetched only when App.LovCommonDomain is still null;
                        // otherwise the lists already held are reused.
                        if (App.LovCommonDomain == null)
                        {
                            await Global.LoadLovDetails();
                        }
                        // The header must load first: it replaces glbHelpdeskBase, whose
                        // LastResponseOn and AttachmentExist are read a few steps below.
                        await GetHelpdeskDetail();
                        // User mode fixes the response type to "User Response" and disables the
                        // picker; other modes start with a blank type and may choose one.
                        ResponseTypeString = App.UserMode == AppConstants.UUserMode ? "User Response" : string.Empty;
                        IsResponseTypeEnabled = App.UserMode == AppConstants.UUserMode ? false : true;
                        // Only reference codes whose Description names the response-type column
                        // are kept. Without CGRef data the list is empty, and Submit_Command will
                        // then reject any response type as missing.
                        Response = App.CGRefCommonDomain != null ? App.CGRefCommonDomain.ReferenceCodeDetails.Where(c => c.Description == "T_LT_HD_RESPONSE_TEMPLATE.HRT_RESPONSE_TYPE").ToList() : new List<ReferenceCodes>();
                        // Opens on Responses when the record has a last-response time, otherwise
                        // on Details. This runs before GetResponse because GetResponse reads
                        // ResponseTabColor to set the list flags; the response list is still empty
                        // here, so the no-response message shows until GetResponse corrects it.
                        if (glbHelpdeskBase.LastResponseOn.HasValue)
                        TabChanged_Command.Execute(AppConstants.SRResponses);
                        else
                        TabChanged_Command.Execute(AppConstants.SRDetails);
                        // GetResponse turns the busy indicator off in its finally block, which
                        // ends the busy period started at the top of this task.
                        await GetResponse();
                        // The header attachment icon shows only when the refreshed record's
                        // AttachmentExist code is "Y".
                        IsHeaderAttachmentVisible = glbHelpdeskBase.AttachmentExist.Code == "Y" ? true : false;
                    });
                
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }
            }
            catch (Exception ex)
            {
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
        }
              
        /// <summary>
        /// GetHelpdeskDetail
        /// </summary>
        public async Task GetHelpdeskDetail()
        {

            // Requests a single record by key (page 1, page size 1, cache read off), fills every
            // header property from it and replaces glbHelpdeskBase. On a rejected answer it alerts
            // with the server messages; a reply without any messages ends silently.
            try
            {                
                HelpdeskDomain helpdeskdomainRequest = new HelpdeskDomain();
                helpdeskdomainRequest.HelpdeskRequestParam = new HelpdeskRequestParam();
                helpdeskdomainRequest.HelpdeskRequestParam.Key = glbHelpdeskBase.Key;
                helpdeskdomainRequest.HelpdeskRequestParam.ApplicationType = AppConstants.MobileApplicationType;
                helpdeskdomainRequest.HelpdeskRequestParam.Flag = AppConstants.GetFlag;
                // An empty stored agency is sent as null rather than as an empty string.
                helpdeskdomainRequest.HelpdeskRequestParam.Agency = Preferences.Get(AppConstants.UserAgency, string.Empty) == string.Empty ? null : Preferences.Get(AppConstants.UserAgency, string.Empty);
                // For a login type of UUserMode the request is limited to the signed-in user by a
                // one-item RequestUser list built from the stored user code and name; any other
                // login type sends null.
                List<BaseMaster> requestUser = Preferences.Get(AppConstants.LoginUserType, string.Empty) == AppConstants.UUserMode ? new List<BaseMaster>() { new BaseMaster() { Code = Preferences.Get(AppConstants.UserCode, string.Empty),   DisplayName= Preferences.Get(AppConstants.AuxilaryUsername,string.Empty) } } : null;
                helpdeskdomainRequest.HelpdeskRequestParam.RequestUser = requestUser;
                helpdeskdomainRequest.HelpdeskRequestParam.UserCode = Preferences.Get(AppConstants.UserCode, string.Empty);
                helpdeskdomainRequest.HelpdeskRequestParam.CurrentUser = Preferences.Get(AppConstants.UserCode, string.Empty);
                helpdeskdomainRequest.PageNo = 1;
                helpdeskdomainRequest.PageSize = 1;
                helpdeskdomainRequest.ReadFromCache = false;
                helpdeskdomainRequest.CacheKey = Preferences.Get(AppConstants.CacheKey, string.Empty);
                helpdeskdomainRequest.HelpdeskRequestParam.ModuleType = Preferences.Get(AppConstants.LoginUserType, string.Empty);
                if (Global.HasConnectivity)
                {
                    HelpdeskDomain helpdeskDomainresult = await App.ServiceManager.GetHelpdeskCalls(helpdeskdomainRequest, "GetHelpdeskDetailsFromDB");
                    // Success needs a non-empty message list whose first entry is not
                    // AppConstants.N and a non-null details list; any other combination with
                    // messages falls through to the error alert at the end.
                    if (helpdeskDomainresult?.Messages != null && helpdeskDomainresult?.Messages.Count > 0)
                    {
                        if (helpdeskDomainresult?.Messages[0].Information != AppConstants.N)
                        {
                            if (helpdeskDomainresult?.MobileHelpdeskDetails != null)
                            {
                                // Only the first detail row is read, matching the page size of one
                                // in the request.
                                this.HelpdeskDateTime = helpdeskDomainresult.MobileHelpdeskDetails[0].HelpdeskDateTime;
                                // The last-responder icon is set only when the code is present and
                                // not N: "U" picks the user image and any other code the executive
                                // image; otherwise the value from an earlier load stays.
                                if (!string.IsNullOrEmpty(helpdeskDomainresult.MobileHelpdeskDetails[0].LastResponseUserType?.Code))
                                {
                                    if (helpdeskDomainresult.MobileHelpdeskDetails[0].LastResponseUserType?.Code != AppConstants.N)
                                    {
                                        this.LastResponseUserType = helpdeskDomainresult.MobileHelpdeskDetails[0].LastResponseUserType.Code == "U" ? AppConstants.UserImage : AppConstants.ExecutiveImage;
                                    }                                   
                                }
                                HelpdeskID = helpdeskDomainresult.MobileHelpdeskDetails[0].HelpdeskID;
                                ModifiedDateTime = helpdeskDomainresult.MobileHelpdeskDetails[0].SRResponseDate;
                                CreatedDateTime = helpdeskDomainresult.MobileHelpdeskDetails[0].SRCreatedDate;
                                StatusImage = helpdeskDomainresult.MobileHelpdeskDetails[0].StatusImage;
                                // The categorize header shows the request ID only in
                                // AppConstants.EUserMode. The HelpdeskID getter returns "-" for an
                                // empty ID, so an empty ID appears there as "-".
                                if (App.UserMode == AppConstants.EUserMode)
                                {
                                    CategorizedHeader = HelpdeskID;
                                }

                                // Each chained assignment puts the same DisplayName into the Old*
                                // copy, the editable search text and the display property, so the
                                // categorize panel starts on the current values and later edits
                                // can be compared with the originals.
                                OldSupportType = ACSearchSupportType = SupportType = helpdeskDomainresult.MobileHelpdeskDetails[0].SupportType.DisplayName;
                                OldCategory = ACSearchCategory = Category = helpdeskDomainresult.MobileHelpdeskDetails[0].Category.DisplayName;
                                OldSubCategory = ACSearchSubCategory = SubCategory = helpdeskDomainresult.MobileHelpdeskDetails[0].SubCategory.DisplayName;
                                OldNature = ACSearchNature = Nature = helpdeskDomainresult.MobileHelpdeskDetails[0].SupportNature.DisplayName;
                                OldSeverity = ACSearchSeverity = Severity = helpdeskDomainresult.MobileHelpdeskDetails[0].Severity.DisplayName;
                                // Maps the severity code to its icon across four known keys; a
                                // code matching none of them leaves SeverityImage as it was after
                                // any earlier load.
                                if (helpdeskDomainresult.MobileHelpdeskDetails[0].Severity?.Code == AppConstants.SeverityHighKey)
                                {
                                    SeverityImage = AppConstants.SeverityHigh;
                                }
                                else if (helpdeskDomainresult.MobileHelpdeskDetails[0].Severity?.Code == AppConstants.SeverityLowKey)
                                {
                                    SeverityImage = AppConstants.SeverityLow;
                                }
                                else if (helpdeskDomainresult.MobileHelpdeskDetails[0].Severity?.Code == AppConstants.SeverityMediumKey)
                                {
                                    SeverityImage = AppConstants.SeverityNormal;
                                }
                                else if (helpdeskDomainresult.MobileHelpdeskDetails[0].Severity?.Code == AppConstants.SeverityVeryHighKey)
                                {
                                    SeverityImage = AppConstants.SeverityVeryHigh;
                                }
                                Status = helpdeskDomainresult.MobileHelpdeskDetails[0].Status.DisplayName;
                                // Program, application and module may be absent, so they are read
                                // with ?. and their visibility flags are true only for a non-empty
                                // name.
                                OldProgram = ACProgramSearchText = ProgramName = helpdeskDomainresult.MobileHelpdeskDetails[0].Program?.DisplayName;
                                IsProgramVisible = !string.IsNullOrEmpty(helpdeskDomainresult.MobileHelpdeskDetails[0].Program?.DisplayName);
                                ShortDescription = helpdeskDomainresult.MobileHelpdeskDetails[0].ShortDescription;
                                DetailDescription = helpdeskDomainresult.MobileHelpdeskDetails[0].Description;
                                OldOccurrence = ACOccurrenceSearchText = Occurance = helpdeskDomainresult.MobileHelpdeskDetails[0].Occurrence?.DisplayName;
                                // Occurrence follows the same mapping with three known codes; any
                                // other code keeps the earlier image.
                                if (helpdeskDomainresult.MobileHelpdeskDetails[0].Occurrence?.Code == AppConstants.OccuranceFirstKey)
                                {
                                    OccuranceImage = AppConstants.OccuranceFirst;
                                }
                                else if (helpdeskDomainresult.MobileHelpdeskDetails[0].Occurrence?.Code == AppConstants.OccuranceRepeatKey)
                                {
                                    OccuranceImage = AppConstants.OccuranceRepeat;
                                }
                                else if (helpdeskDomainresult.MobileHelpdeskDetails[0].Occurrence?.Code == AppConstants.OccuranceSimilarKey)
                                {
                                    OccuranceImage = AppConstants.OccuranceSimilar;
                                }
                                OldApplication = ACApplicationSearchText = ApplicationText = helpdeskDomainresult.MobileHelpdeskDetails[0].Application?.DisplayName;
                                IsApplicationVisible = !string.IsNullOrEmpty(helpdeskDomainresult.MobileHelpdeskDetails[0].Application?.DisplayName);
                                OldModule = ACModuleSearchText = Module = helpdeskDomainresult.MobileHelpdeskDetails[0].Module?.DisplayName;
                                IsModuleVisible = !string.IsNullOrEmpty(helpdeskDomainresult.MobileHelpdeskDetails[0].Module?.DisplayName);
                                // Agency is held as a plain string, kept both for display and as
                                // OldAgency for the categorize fallback.
                                OldAgency = Agency = helpdeskDomainresult.MobileHelpdeskDetails[0].Agency;
                                // The request-by search text is seeded with the user code, not a
                                // display name. Categorized_SubmitCommand looks users up by
                                // DisplayName, so an unchanged value falls back to OldRequestBy
                                // there.
                                OldRequestBy = ACRequestBySearchText = helpdeskDomainresult.MobileHelpdeskDetails[0].RequestUser.Code;                   
                                RequestedBy = helpdeskDomainresult.MobileHelpdeskDetails[0].CreatedBy;
                                SupportExecutive = helpdeskDomainresult.MobileHelpdeskDetails[0].SupportExecutive.Code;
                                // Swapping in the server copy keeps later requests on current keys
                                // and category values; the return that follows means the error
                                // alert below runs only on failure.
                                glbHelpdeskBase = helpdeskDomainresult?.MobileHelpdeskDetails[0];
                                return;
                            }
                        }
                       // Reached when the first message is N or the details list is null; the
                       // messages are joined for display by Global.ValidateErrorString.
                       await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainresult.Messages));
                    }
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                }

            
            }
            catch (Exception ex)
            {
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
        }
        /// <summary>
        /// GetResponse
        /// </summary>
        public async Task GetResponse()
        {
            // Loads the response thread for glbHelpdeskBase by ID and key. The finally block
            // always clears the busy indicator, which ends the busy period of whichever caller
            // started it, including LoadHelpdeskbyID and Submit_Command.
            try
            {
                HelpdeskDomain helpdeskdomainRequest = new HelpdeskDomain();
                helpdeskdomainRequest.HelpdeskRequestParam = new HelpdeskRequestParam();
                helpdeskdomainRequest.HelpdeskRequestParam.ApplicationType = AppConstants.MobileApplicationType;
                helpdeskdomainRequest.HelpdeskRequestParam.Flag = AppConstants.GetFlag;
                helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskID = glbHelpdeskBase.HelpdeskID;
                helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskKey = glbHelpdeskBase.Key;
                helpdeskdomainRequest.HelpdeskRequestParam.Key = glbHelpdeskBase.Key;
                if (Global.HasConnectivity)
                {
                    HelpdeskDomain helpdeskDomainResponse = await App.ServiceManager.GetHelpdeskResponse(helpdeskdomainRequest);
                    if (helpdeskDomainResponse?.MobileHelpdeskResponseDetails != null)
                    {                     
                        // A new collection is built from the server list; the setter raises the
                        // change so the list binding switches to it.
                        HelpdeskResponses = new ObservableCollection<HelpdeskResponseBase>(helpdeskDomainResponse.MobileHelpdeskResponseDetails);
                        // Drops every response whose type code equals
                        // AppConstants.XResponseTypeCode. The query runs over a ToList copy, so
                        // removing from the live collection does not disturb the enumeration, and
                        // All keeps going because Remove returns true for items taken from that
                        // collection.
                        HelpdeskResponses.ToList().Where(l => l.ResponseType.Code == AppConstants.XResponseTypeCode).All(i => HelpdeskResponses.Remove(i));
                        // List and empty message show only while the Responses tab is active.
                        // Example: two kept responses with the Details tab active give both flags
                        // false; zero responses with the Responses tab active give
                        // IsNoResponseVisible true and IsResponseListVisible false.
                        IsNoResponseVisible = HelpdeskResponses.Count == 0 && ResponseTabColor == AppConstants.EditTabColor;
                        IsResponseListVisible = HelpdeskResponses.Count > 0 && ResponseTabColor == AppConstants.EditTabColor;
                    }
                    else
                    {
                        // With no details list the empty message shows only on the Responses tab,
                        // and an alert is raised only when the first message is N.
                        IsNoResponseVisible = ResponseTabColor == AppConstants.EditTabColor;
                        IsResponseListVisible = false;
                        if (helpdeskDomainResponse.Messages.Count > 0 && helpdeskDomainResponse.Messages[0].Information == AppConstants.N)
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainResponse.Messages));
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
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
            finally
            {               
                ShowBusyIndicator(false);
            }
        }
        /// <summary>
        /// GetInitialAttachment
        /// </summary>
        public async Task GetInitialAttachment()
        {
            // Fetches the request's own attachment list: AttachmentKey and ResponseKey are both 0,
            // so no single file or response is chosen. Each item gets an icon from its file name
            // before the collection is published.
            try
            {              
                HelpdeskDomain helpdeskdomainRequest = new HelpdeskDomain();
                helpdeskdomainRequest.HelpdeskRequestParam = new HelpdeskRequestParam();
                helpdeskdomainRequest.HelpdeskRequestParam.ApplicationType = AppConstants.MobileApplicationType;
                helpdeskdomainRequest.HelpdeskRequestParam.Flag = AppConstants.GetFlag;
                helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskID = glbHelpdeskBase.HelpdeskID;
                helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskKey = glbHelpdeskBase.Key;
                helpdeskdomainRequest.HelpdeskRequestParam.AttachmentKey = 0;
                helpdeskdomainRequest.HelpdeskRequestParam.ResponseKey = 0;
                helpdeskdomainRequest.HelpdeskRequestParam.AttachmentType = AppConstants.A;
                helpdeskdomainRequest.HelpdeskRequestParam.Key = glbHelpdeskBase.Key;
                if (Global.HasConnectivity)
                {
                    HelpdeskDomain helpdeskDomainResponse = await App.ServiceManager.GetHelpdeskAttachmentDetails(helpdeskdomainRequest);
                    if (helpdeskDomainResponse?.HelpdeskAttachmentDetails != null)
                    {
                        foreach(HelpdeskAttachment attachment in helpdeskDomainResponse?.HelpdeskAttachmentDetails)
                        {
                            // False is passed for server files here, while MediaFileCommand passes
                            // true for files on the device.
                            attachment.FileImage = Global.ExtensionImage(attachment.FileName, false);
                        }                      
                        InitialAttachments = new ObservableCollection<HelpdeskAttachment>(helpdeskDomainResponse.HelpdeskAttachmentDetails);
                        IsInitialAttachmentVisible = InitialAttachments.Count < 0 ? true : false;
                    }
                    else
                    {
                        // With no list returned the initial-attachment flag is set true, and an
                        // alert follows only when the first message is N.
                        IsInitialAttachmentVisible = true;
                        if (helpdeskDomainResponse.Messages.Count > 0 && helpdeskDomainResponse.Messages[0].Information == AppConstants.N)
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainResponse.Messages));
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
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
        }
        /// <summary>
        /// GetResponseAttachment
        /// </summary>
        public async void GetResponseAttachment(HelpdeskResponseBase helpdeskResponseBase)
        {
            // Loads the attachments of one response, chosen by its Key in ResponseKey. It is async
            // void, so OpenResponseForm starts it and carries on at once, and ResponseAttachments
            // is replaced whenever the call completes.
            try
            {
                HelpdeskDomain helpdeskdomainRequest = new HelpdeskDomain();
                helpdeskdomainRequest.HelpdeskRequestParam = new HelpdeskRequestParam();
                helpdeskdomainRequest.HelpdeskRequestParam.ApplicationType = AppConstants.MobileApplicationType;
                helpdeskdomainRequest.HelpdeskRequestParam.Flag = AppConstants.GetFlag;
                helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskID = glbHelpdeskBase.HelpdeskID;
                helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskKey = glbHelpdeskBase.Key;
                helpdeskdomainRequest.HelpdeskRequestParam.AttachmentKey = 0;
                helpdeskdomainRequest.HelpdeskRequestParam.ResponseKey = helpdeskResponseBase.Key;
                helpdeskdomainRequest.HelpdeskRequestParam.AttachmentType = AppConstants.A;
                helpdeskdomainRequest.HelpdeskRequestParam.Key = glbHelpdeskBase.Key;
                if (Global.HasConnectivity)
                {
                    HelpdeskDomain helpdeskDomainResponse = await App.ServiceManager.GetHelpdeskAttachmentDetails(helpdeskdomainRequest);
                    if (helpdeskDomainResponse?.HelpdeskAttachmentDetails != null)
                    {
                        // Every item is marked as a server file, which separates it from the local
                        // upload placeholders MediaFileCommand inserts into the same collection.
                        helpdeskDomainResponse?.HelpdeskAttachmentDetails.ForEach(c => c.IsLocalAttachment = false);
                        foreach (HelpdeskAttachment attachment in helpdeskDomainResponse?.HelpdeskAttachmentDetails)
                        {                          
                            attachment.FileImage = Global.ExtensionImage(attachment.FileName, false);
                        }
                        ResponseAttachments = new ObservableCollection<HelpdeskAttachment>(helpdeskDomainResponse.HelpdeskAttachmentDetails);
                        // The attachment area shows only when at least one attachment came back.
                        IsResponseAttachmentVisible = ResponseAttachments.Count > 0 ? true : false;
                    }
                    else
                    {
                        IsResponseAttachmentVisible = false;
                        if (helpdeskDomainResponse.Messages.Count > 0 && helpdeskDomainResponse.Messages[0].Information == AppConstants.N)
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainResponse.Messages));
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
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
        }
        /// <summary>
        /// DownloadAttachment
        /// </summary>
        public async void DownloadAttachment(decimal attachmentKey = 0, decimal responseKey = 0)
        {
            // Asks the service for one attachment by key, saves its content through the platform
            // IUtils SaveFileAsync and shows the returned file path as an alert. Both keys default
            // to 0.
            try
            {
                if (Global.HasConnectivity)
                {
                    HelpdeskDomain helpdeskdomainRequest = new HelpdeskDomain();
                    helpdeskdomainRequest.HelpdeskRequestParam = new HelpdeskRequestParam();
                    helpdeskdomainRequest.HelpdeskRequestParam.ApplicationType = AppConstants.MobileApplicationType;
                    helpdeskdomainRequest.HelpdeskRequestParam.Flag = AppConstants.GetFlag;
                    helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskID = glbHelpdeskBase.HelpdeskID;
                    helpdeskdomainRequest.HelpdeskRequestParam.HelpdeskKey = glbHelpdeskBase.Key;
                    helpdeskdomainRequest.HelpdeskRequestParam.AttachmentKey = attachmentKey;
                    helpdeskdomainRequest.HelpdeskRequestParam.ResponseKey = responseKey;
                    helpdeskdomainRequest.HelpdeskRequestParam.AttachmentType = AppConstants.A;
                    helpdeskdomainRequest.HelpdeskRequestParam.Key = glbHelpdeskBase.Key;

                    HelpdeskDomain helpdeskDomainResponse = await App.ServiceManager.GetHelpdeskAttachmentDetails(helpdeskdomainRequest);
                    if (helpdeskDomainResponse?.HelpdeskAttachmentDetails != null)
                    {
                        string filePath = string.Empty;
                        // Only the first returned item is used; a null content shows the generic
                        // error text with its " No message to display." suffix removed.
                        if (helpdeskDomainResponse?.HelpdeskAttachmentDetails[0].AttachmentContent != null)
                        {
                            filePath = await Xamarin.Forms.DependencyService.Get<IUtils>().SaveFileAsync(helpdeskDomainResponse?.HelpdeskAttachmentDetails[0].AttachmentContent, "", helpdeskDomainResponse?.HelpdeskAttachmentDetails[0].FileName, true);
                        }
                        else
                        {
                            await Global.CommonAlertAsync(AppResources.SomethingWentWrongMsg.Replace(" No message to display.",string.Empty));
                        }
                        // An empty path from the save call produces no message at all.
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await Global.CommonAlertAsync(filePath);
                        }                       
                    }
                    else
                    {
                        // This branch checks the reply and its messages for null before comparing
                        // the first message with "N".
                        if (helpdeskDomainResponse != null && helpdeskDomainResponse.Messages?.Count > 0 && helpdeskDomainResponse?.Messages[0]?.Information == "N")
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainResponse.Messages));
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
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
        }
        
        /// <summary>
        /// AttachmentHeader
        /// </summary>
        public FileAttachment AttachmentHeader(string path)
        {
            // The unique ID is the device ID followed by the current tick count; MediaFileCommand
            // uses it to match the server answer back to this entry and to its placeholder row.
            string fileUniqueId = DependencyService.Get<IUtils>().GetDeviceId() + DateTime.Now.Ticks.ToString();
            // The file is read twice, once for the Base64 text and once for the byte count: a
            // 3-byte file gives ContentLength 3 and a 4-character FileBase64String. Key 0 and
            // RecordStatus.Added mark the record as new, and Isuploading starts true until the
            // upload handler clears it.
            return new FileAttachment()
            {
                FileName = System.IO.Path.GetFileName(path),
                FileUniqueID = fileUniqueId,
                UserCode = Preferences.Get(AppConstants.UserCode, string.Empty),
                Agency = Preferences.Get(AppConstants.UserAgency, string.Empty),
                Path = path,
                Key = 0,
                HelpdeskKey = glbHelpdeskBase.Key,
                IsLocalAttachment = true,
                
                FileBase64String = Convert.ToBase64String(System.IO.File.ReadAllBytes(path)),                
                ContentLength = System.IO.File.ReadAllBytes(path).Length,
                ContentType = MimeTypes.GetMimeType(path),
                RecordStatus = RecordStatus.Added,
                FileType = System.IO.Path.GetExtension(path),
                AttachmentType = AppConstants.A,
                Isuploading = true
            };
        }
        /// <summary>
        /// CategoryDetailsValue
        /// </summary>
        public void CategoryDetailsValue()
        {
            // Prepares the categorize panel: fills each pick list from App.LovCommonDomain
            // filtered by the current record's keys, rebuilds severity and occurrence options with
            // icons and highlight, and resets the editable fields to the record's values. It reads
            // glbHelpdeskBase and the Old* values, so its lists reflect the record only after
            // GetHelpdeskDetail has run.
            try
            {                
                ApplicationSupportItems = App.LovCommonDomain?.SupportTypeMasterLovDetails;
                // Dependent lists are filtered on CharValue columns: applications and categories
                // by the support type key, modules by the application key, sub-categories by
                // application, module and category together, and programs by the module key.
                ApplicationTypeItems = App.LovCommonDomain?.ApplicationMasterLovDetails?.Where(c => c.CharValue1 == glbHelpdeskBase.SupportType.KeyString).ToList();
                ModuleItems = App.LovCommonDomain?.ModuleMasterLovDetails?.Where(c => c.CharValue1 == glbHelpdeskBase.Application.KeyString).ToList();               
                CategoryItems = App.LovCommonDomain?.CategoryMasterLovDetails?.Where(c => c.CharValue1 == glbHelpdeskBase.SupportType.KeyString).ToList();
                SubCategoryItems = App.LovCommonDomain?.SubCategoryMasterLovDetails?.Where(c => c.CharValue1 == glbHelpdeskBase.Application.KeyString && c.CharValue2== glbHelpdeskBase.Module.KeyString&& c.CharValue3== glbHelpdeskBase.Category.KeyString).ToList();
                NatureItems = App.LovCommonDomain?.SupportNatureMasterLovDetails;
                ProgramItems = App.LovCommonDomain?.ProgramMasterLovDetails?.Where(c => c.CharValue1 == glbHelpdeskBase.Module.KeyString).ToList();
                // A missing program LOV becomes an empty list so the picker always has a list; the
                // other lists may stay null when App.LovCommonDomain is null.
                if (ProgramItems == null)
                {
                    ProgramItems = new List<BaseMaster>();
                }
                // Severity options are the reference codes whose Description names the severity
                // column of the header table.
                List<ReferenceCodes> severities = App.CGRefCommonDomain.ReferenceCodeDetails?.Where(c => c.Description == "T_LT_HD_HEADER.HDH_SEVERITY").ToList();
                for (int i = 0; i < severities.Count; i++)
                {
                    // The current severity, matched by display name against OldSeverity, gets
                    // opacity 1 and every other option 0.4, so the record's value stands out.
                    severities[i].Opacity = severities[i].DisplayName == OldSeverity ? 1 : 0.4;
                    if (severities[i].Code == AppConstants.SeverityHighKey)
                    {
                        severities[i].Image = AppConstants.SeverityHigh;
                    }
                    else if (severities[i].Code == AppConstants.SeverityLowKey)
                    {
                        severities[i].Image = AppConstants.SeverityLow;
                    }
                    else if (severities[i].Code == AppConstants.SeverityVeryHighKey)
                    {
                        severities[i].Image = AppConstants.SeverityVeryHigh;
                    }
                    else if (severities[i].Code == AppConstants.SeverityMediumKey)
                    {
                        severities[i].Image = AppConstants.SeverityNormal;
                    }
                }
                // Options are published in reverse of their reference-code order.
                SeverityItems = new ObservableCollection<ReferenceCodes>(severities.Reverse<ReferenceCodes>());

                // Occurrence options follow the same pattern: highlight matched on OldOccurrence,
                // an icon for each of three known codes, and reversed order.
                List<ReferenceCodes> occurrences = App.CGRefCommonDomain?.ReferenceCodeDetails?.Where(c => c.Description == "T_LT_HD_HEADER.HDH_OCCURRENCE").ToList();
                for (int i = 0; i < occurrences.Count; i++)
                {
                    occurrences[i].Opacity = occurrences[i].DisplayName == OldOccurrence ? 1 : 0.4;
                    if (occurrences[i].Code == AppConstants.OccuranceFirstKey)
                    {
                        occurrences[i].Image = AppConstants.OccuranceFirst;
                    }
                    else if (occurrences[i].Code == AppConstants.OccuranceRepeatKey)
                    {
                        occurrences[i].Image = AppConstants.OccuranceRepeat;
                    }
                    else if (occurrences[i].Code == AppConstants.OccuranceSimilarKey)
                    {
                        occurrences[i].Image = AppConstants.OccuranceSimilar;
                    }
                }
                OccuranceItems = new ObservableCollection<ReferenceCodes>(occurrences.Reverse<ReferenceCodes>());
                AgencyItems = App.LovCommonDomain?.LocationAgentLovDetails;
                
                // Search texts are reset from glbHelpdeskBase each time the panel is prepared,
                // which discards earlier unsent edits; ACRequestBySearchText is not reset here and
                // keeps its value.
                ACSearchSupportType = glbHelpdeskBase.SupportType.DisplayName;
                ACSearchCategory = glbHelpdeskBase.Category.DisplayName;
                ACSearchSubCategory = glbHelpdeskBase.SubCategory.DisplayName;
                ACSearchNature = glbHelpdeskBase.SupportNature.DisplayName;
                ACApplicationSearchText = glbHelpdeskBase.Application.DisplayName;
                ACModuleSearchText = glbHelpdeskBase.Module.DisplayName;
                ACProgramSearchText = glbHelpdeskBase.Program.DisplayName;
                ACSearchSeverity = glbHelpdeskBase.Severity.DisplayName;
                ACOccurrenceSearchText = glbHelpdeskBase.Occurrence.DisplayName;
                Agency = glbHelpdeskBase.Agency;
                Remarks = string.Empty;
                IsSRMTicketToggled = false;
                IsAutoResponseToggled = false;
                // Support group and executive are editable only when the record has no support
                // executive code; in that case their search texts are cleared so the user starts
                // with blank fields.
                IsSupportVisible = string.IsNullOrEmpty(glbHelpdeskBase.SupportExecutive?.Code);
                SupportGroupItems = App.LovCommonDomain?.SupportGroupMasterLovDetails;
                if (IsSupportVisible)
                {
                    ACSupportGroupSearchText = string.Empty;
                    ACSupportExecSearchText = string.Empty;
                }                               
            }
            catch(Exception ex)
            {
                // This method is synchronous, so the alert is started without being awaited.
                Global.CommonAlertAsync(ex.Message);
            }
        }
        /// <summary>
        /// Pre Validation -CreateOrReply Response
        /// </summary>
        public async Task<bool> PreValidationCreateOrReplyResponse()
        {
            // Asks the service whether a response may be created or replied to for this request
            // ID. It returns true only when the reply has messages and the first is not
            // AppConstants.N; N shows the messages and returns false, no messages returns false
            // without an alert, and offline or an exception alerts and returns false.
            try
            {
                HelpdeskDomain helpdeskdomain = new HelpdeskDomain();
                helpdeskdomain.HelpdeskMenuParam = new HelpdeskMenuParam();
                helpdeskdomain.HelpdeskMenuParam.HelpdeskID = glbHelpdeskBase.HelpdeskID;
                if (Global.HasConnectivity)
                {
                    HelpdeskDomain helpdeskDomainresult = await App.ServiceManager.PreValidationCreateOrReplyResponse(helpdeskdomain);
                    if (helpdeskDomainresult?.Messages != null && helpdeskDomainresult?.Messages.Count > 0)
                    {
                        if (helpdeskDomainresult.Messages[0].Information != AppConstants.N)
                        {
                            return true;
                        }
                        else
                        {
                            await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainresult.Messages));
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }                   
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                    return false;
                }
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Opens the add-response panel. Response mode starts a fresh draft after pre-validation;
        /// Reply and ViewAttachment modes first load and select the chosen response, then
        /// pre-validate. Any other mode only clears the busy indicator. The body runs in Task.Run
        /// and the method is async void, so callers never wait for it.
        /// </summary>
        public async void OpenResponseForm(HelpdeskResponseBase helpdeskResponseBase, string responseMode)
        {
            try
            {
                   await Task.Run(async () =>
                   {
                       if (responseMode == AppConstants.Response)
                       {
                           if (await PreValidationCreateOrReplyResponse())
                           {
                               if (ViewResponseTab)
                               {
                                   ViewResponseTab = false;
                               }
                               // All responses are unchecked because Submit_Command sends the
                               // checked one as OldResponseKey, and a new response must not be
                               // linked to an earlier one.
                               HelpdeskResponses.ForEach(c => c.IsResponseChecked = false);
                               // Only the executive mode clears the response type; user mode keeps
                               // the fixed "User Response" value set during loading.
                               if (App.UserMode == AppConstants.EUserMode)
                               {
                                   ResponseTypeString = string.Empty;
                               }
                               ResponseDetail = string.Empty;
                               // Both attachment collections are replaced with empty ones,
                               // dropping any files from an earlier draft.
                               ResponseAttachments = new ObservableCollection<HelpdeskAttachment>();
                               Attachments = new ObservableCollection<FileAttachment>();
                               AddResponseTab = true;
                               IsReplyImageVisible = false;
                               IsResponseAttachmentVisible = false;
                               // Start time of this draft, sent as ResponseStartDate on submit.
                               ResponseStartDateTime = DateTime.Now;
                           }
                       }
                       else if (responseMode == AppConstants.Reply || responseMode == AppConstants.ViewAttachment)
                       {
                           if (helpdeskResponseBase != null)
                           {
                               // Attachments are requested only when the response's
                               // AttachmentExist code is "Y", and the call is not awaited.
                               if (helpdeskResponseBase.AttachmentExist?.Code == "Y")
                               {
                                   GetResponseAttachment(helpdeskResponseBase);
                               }
                            }
                           if (helpdeskResponseBase != null)
                           {
                               // Exactly one response stays checked: the selected one, found by
                               // reference in the current collection. A response not in the
                               // collection leaves every check as it was.
                               int index = HelpdeskResponses.IndexOf(helpdeskResponseBase);
                               if (index != -1)
                               {
                                   HelpdeskResponses.ForEach(c => c.IsResponseChecked = false);
                                   HelpdeskResponses[index].IsResponseChecked = true;
                               }
                           }
                           if (await PreValidationCreateOrReplyResponse())
                           {
                                if (ViewResponseTab)
                                {
                                    ViewResponseTab = false;
                                }
                                AddResponseTab = true;
                                IsReplyImageVisible = false;
                                ShowBusyIndicator(false);
                           }
                           // The start time is reset even when pre-validation fails and the panel
                           // stays closed.
                           ResponseStartDateTime = DateTime.Now;
                        }

                       ShowBusyIndicator(false);

                   });
            }
            catch (Exception ex)
            {
                    await Global.CommonAlertAsync(ex.Message);
                    ShowBusyIndicator(false);
            }
            finally
            {
                ShowBusyIndicator(false);
            }
        }
        /// <summary>
        /// HelpdeskCategoryUpdate
        /// </summary>
        public async void HelpdeskCategoryUpdate(HelpdeskResponseBase helpdeskResponseBase)
        {
            // Marks one response as read on the server, sending its helpdesk key, key, user type
            // and the read-status validation code. On success the same item in HelpdeskResponses
            // gets the Read status and loses its read/reply icon, so the list updates without
            // reloading.
            try
            {
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    HelpdeskDomain helpdeskDomainRequest = new HelpdeskDomain();                 
                    helpdeskDomainRequest.HelpdeskResponseDetail = new HelpdeskResponse();                    
                    helpdeskDomainRequest.HelpdeskResponseDetail.HelpdeskKey = helpdeskResponseBase.HelpdeskKey;
                    helpdeskDomainRequest.HelpdeskResponseDetail.Key = helpdeskResponseBase.Key;
                    helpdeskDomainRequest.HelpdeskResponseDetail.ReadStatus = new ReferenceCodes() { Code = AppConstants.ReadCode, DisplayName = AppConstants.Read };
                    helpdeskDomainRequest.HelpdeskResponseDetail.UserType = new ReferenceCodes() { Code = helpdeskResponseBase.UserType.Code };
                    helpdeskDomainRequest.HelpdeskResponseDetail.ReferenceCode = AppConstants.ResponseReadStatusUpdValidation;
                     if (Global.HasConnectivity)
                    {
                        HelpdeskDomain helpdeskDomainresult = await App.ServiceManager.HelpdeskCategoryUpdate(helpdeskDomainRequest);
                        if (helpdeskDomainresult?.Messages != null && helpdeskDomainresult?.Messages.Count > 0)
                        {
                            if (helpdeskDomainresult.Messages[0].Information != AppConstants.N)
                            {
                                // The item is found by reference, so the argument must be an
                                // element of the current HelpdeskResponses collection.
                                var responseIndex = HelpdeskResponses.IndexOf(helpdeskResponseBase);
                                HelpdeskResponses[responseIndex].ReadStatus = new ReferenceCodes() { Code = AppConstants.ReadCode, DisplayName = AppConstants.Read };
                                HelpdeskResponses[responseIndex].ResponseReadReplyImage = string.Empty;
                            }
                            else
                            {
                                await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainresult.Messages));
                            }
                        }
                    }
                    else
                    {
                        await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                    }
                    // Busy is cleared inside the task on each path that completes; the catch
                    // clears it when an exception escapes.
                    ShowBusyIndicator(false);
                });
            }
            catch (Exception ex)
            {
                await Global.CommonAlertAsync(ex.Message);
                ShowBusyIndicator(false);
            }
        }
        #endregion
        #region Command
        /// <summary>
        /// Adds one file to the response draft and uploads it at once. The command parameter picks
        /// the source: camera, video, document, gallery photo, gallery video or audio. Once camera
        /// and storage permissions are granted, the file is added to Attachments, checked, shown as
        /// an uploading placeholder and sent through SaveLocalAttachment. Being expression-bodied,
        /// this property builds a new Command on each access.
        /// </summary>
        public Command MediaFileCommand => new Command(async data =>
        {
            try
            {
                string dataselected = data?.ToString() ?? "";
                // Both permissions are checked first and requested together only if either is
                // missing; nothing further happens unless both end up Granted.
                var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                var storageStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // On iOS a camera permission already denied sends the user to the app settings
                    // page before the permission request is repeated.
                    if (Device.RuntimePlatform == Device.iOS && Plugin.Permissions.Abstractions.PermissionStatus.Denied == cameraStatus)
                    {
                        Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
                    }

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);
                    cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                    storageStatus = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }

                if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storageStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // Attachment visibility is refreshed and the source picker hidden before any
                    // camera or picker screen opens.
                    IsResponseAttachmentVisible = ResponseAttachments.Count > 0 ? true : false;
                    IsMediaVisible = false;
                    if (dataselected != null)
                    {
                        switch (dataselected)
                        {
                            // The photo is moved from the plugin's location into the app picture
                            // directory before the upload record is built. Cancelling returns
                            // without adding anything, and the finally block still resets the
                            // panel flags.
                            case AppConstants.MediaCamera:
                                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                                {
                                    await Global.CommonAlertAsync(AppResources.CameraNotAvailable);
                                    return;
                                }
                                string imagePath = Xamarin.Forms.DependencyService.Get<IUtils>().CreateDirectoryForPictures();
                                var img = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(Global.CameraMediaOption());
                                if (img != null)
                                {
                                    string imageNewPath = await Xamarin.Forms.DependencyService.Get<IUtils>().MovePictures(img.Path, imagePath);
                                    Attachments.Add(AttachmentHeader(imageNewPath));
                                    img.Dispose();
                                }
                                else
                                    return;
                                break;
                            // Video capture follows the camera steps, moving the recording into
                            // the app video directory.
                            case AppConstants.MediaVideo:
                                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakeVideoSupported)
                                {
                                    await Global.CommonAlertAsync(AppResources.CameraNotAvailable);
                                    return;
                                }
                                string VideoPath = Xamarin.Forms.DependencyService.Get<IUtils>().CreateDirectoryForVideos();
                                var mediaVideo = await Plugin.Media.CrossMedia.Current.TakeVideoAsync(Global.VideoOptions());
                                if (mediaVideo != null)
                                {
                                    string videoNewPath = await Xamarin.Forms.DependencyService.Get<IUtils>().MovePictures(mediaVideo.Path, VideoPath);
                                    Attachments.Add(AttachmentHeader(videoNewPath));
                                    mediaVideo.Dispose();
                                }
                                else
                                    return;
                                break;
                            // Document and audio use the file picker with MIME types that IUtils
                            // supplies for that media kind, and the picked path is used directly.
                            case AppConstants.MediaDocument:
                                var document = await Plugin.FilePicker.CrossFilePicker.Current.PickFile(Xamarin.Forms.DependencyService.Get<IUtils>().MimeTypes(AppConstants.MediaDocument));
                                if (document != null)
                                {
                                    Attachments.Add(AttachmentHeader(document.FilePath));
                                }
                                else
                                    return;
                                break;
                            // Gallery sources first check that the platform can pick, make sure
                            // the directory exists, and add the picked file from its own path
                            // without moving it.
                            case AppConstants.MediaPickPhoto:
                                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                                {
                                    await Global.CommonAlertAsync(AppResources.DefaultAppsNotAvailable);
                                    return;
                                }
                                Xamarin.Forms.DependencyService.Get<IUtils>().CreateDirectoryForPictures();
                                var mediaPickPhoto = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(Global.PickMediaOptions());
                                if (mediaPickPhoto != null)
                                {
                                    Attachments.Add(AttachmentHeader(mediaPickPhoto.Path));
                                    mediaPickPhoto.Dispose();
                                }
                                else
                                    return;
                                break;
                            case AppConstants.MediaPickVideo:
                                if (!Plugin.Media.CrossMedia.Current.IsPickVideoSupported)
                                {
                                    await Global.CommonAlertAsync(AppResources.DefaultAppsNotAvailable);
                                    return;
                                }
                                Xamarin.Forms.DependencyService.Get<IUtils>().CreateDirectoryForVideos();
                                var mediaPickVideo = await Plugin.Media.CrossMedia.Current.PickVideoAsync();
                                if (mediaPickVideo != null)
                                {
                                    Attachments.Add(AttachmentHeader(mediaPickVideo.Path));
                                    mediaPickVideo.Dispose();
                                }
                                else
                                    return;
                                break;
                            case AppConstants.MediaAudio:
                                var audioFile = await Plugin.FilePicker.CrossFilePicker.Current.PickFile(Xamarin.Forms.DependencyService.Get<IUtils>().MimeTypes(AppConstants.MediaAudio));
                                if (audioFile != null)
                                {
                                    Attachments.Add(AttachmentHeader(audioFile.FilePath));
                                }
                                else
                                    return;
                                break;
                            default:
                                break;
                        }
                    }
                    // The last entry in Attachments is treated as the new file. It must pass
                    // Global.ValidateAttachment, and the total size of all draft attachments must
                    // stay below App.Configuration.AttachmentUploadSize.
                    if (Attachments.Count > 0)
                    {
                        if (Global.ValidateAttachment(Attachments[Attachments.Count - 1]))
                        {
                            if (Global.FileSize(Attachments.ToList()) < App.Configuration.AttachmentUploadSize)
                            {
                                 if (Global.HasConnectivity)
                                {
                                    List<FileAttachment> savedAttachments = null;
                                    // A placeholder row goes to the top of ResponseAttachments
                                    // with Isuploading true and the same FileUniqueID, so it can
                                    // be found again when the upload finishes.
                                    ResponseAttachments.Insert(0, new HelpdeskAttachment() { FileImage = Global.ExtensionImage(Attachments[Attachments.Count - 1].Path, true), FileName = Attachments[Attachments.Count - 1].FileName, FilePath = Attachments[Attachments.Count - 1].Path, IsLocalAttachment = Attachments[Attachments.Count - 1].IsLocalAttachment, Isuploading = true, FileUniqueID = Attachments[Attachments.Count - 1].FileUniqueID });
                                    IsResponseAttachmentVisible = ResponseAttachments.Count > 0 ? true : false;
                                    // The upload runs on a worker thread and sends only the newest
                                    // attachment, flagged as coming from mobile.
                                    await Task.Run(async () =>
                                    {
                                        FileAttachmentDomain filedomain = new FileAttachmentDomain();
                                        filedomain.FileAttachmentDetails = new List<FileAttachment>() { Attachments[Attachments.Count - 1] };
                                        filedomain.IsFromMobile = true;
                                        savedAttachments = await App.ServiceManager.SaveLocalAttachment(filedomain);
                                    });                                    
                                    if (savedAttachments?.Count > 0)
                                    {
                                        // The server copy replaces the local entry with the same
                                        // FileUniqueID, but the local path, its icon and the local
                                        // flag are put back and Isuploading is cleared, so the
                                        // draft keeps pointing at the file on the device.
                                        int index = Attachments.IndexOf(Attachments.FirstOrDefault(c => c.FileUniqueID == savedAttachments[0].FileUniqueID));
                                        if (index != -1)
                                        {
                                            string attachmentPath = Attachments[index].Path;
                                            Attachments[index] = savedAttachments[0];
                                            Attachments[index].FileImage = Global.ExtensionImage(attachmentPath, true);
                                            Attachments[index].Path = attachmentPath;
                                            Attachments[index].IsLocalAttachment = true;
                                            Attachments[index].Isuploading = false;
                                        }
                                        // The placeholder with the same ID stops showing as
                                        // uploading.
                                        int responseAttachmentIndex = ResponseAttachments.IndexOf(ResponseAttachments.FirstOrDefault(c => c.FileUniqueID == savedAttachments[0].FileUniqueID));
                                        if (responseAttachmentIndex != -1)
                                        {
                                            ResponseAttachments[responseAttachmentIndex].Isuploading = false;
                                        }
                                    }
                                }
                                else
                                {
                                    await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                                }
                            }
                            else
                            {
                                // Over the size limit the file is deleted from its path and
                                // removed from the draft; the message appends the configured limit
                                // followed by "Mb".
                                Xamarin.Forms.DependencyService.Get<IUtils>().DeleteFile(Attachments[Attachments.Count - 1].Path);
                                Attachments.Remove(Attachments[Attachments.Count - 1]);
                                await Global.CommonAlertAsync(AppResources.MaxAllowedFiles + " " + App.Configuration.AttachmentUploadSize.ToString() + "Mb");
                            }
                        }
                        else
                        {
                            // An unsupported type is removed from the draft; the message lists
                            // App.Configuration.AllowedFileTypes with semicolons turned into
                            // commas, so "pdf;jpg" reads "pdf,jpg".
                            Attachments.Remove(Attachments[Attachments.Count - 1]);
                            await Global.CommonAlertAsync(AppResources.FileNotSupportedMessage.Replace("{0}", App.Configuration.AllowedFileTypes.Replace(';', ',')));
                        }
                    }
                }
                IsMediaVisible = false;
            }
            catch (Exception ex)
            {
                ShowBusyIndicator(false);
                IsMediaVisible = false;
                // On any error every entry still flagged as uploading is removed from both
                // collections, so no half-added file stays in the draft.
                Attachments.ToList().Where(l => l.Isuploading).All(i => Attachments.Remove(i));
                ResponseAttachments.ToList().Where(l => l.Isuploading).All(i => ResponseAttachments.Remove(i));
                await Global.CommonAlertAsync(ex.Message);
            }
            finally
            {
                // On every path attachment visibility is recomputed from the final count and the
                // media panel is hidden.
                IsResponseAttachmentVisible = ResponseAttachments.Count > 0 ? true : false;
                ShowBusyIndicator(false);
                IsMediaVisible = false;
            }
        });
        /// <summary>
        /// Handles back by closing the innermost open layer first: categorize panel, then media
        /// picker, then the viewed response, then the add-response panel after the user confirms
        /// losing unsaved work. Only when none of these is open is the page popped.
        /// </summary>
        public Command BackCommand => new Command(async () =>
        {
            if (IsCategorizedVisible)
            {
                IsCategorizedVisible = false;
            }
            else if (IsMediaVisible)
            {
                IsMediaVisible = false;
            }
            else if (ViewResponseTab)
            {
                // Leaving a viewed response shows the response list again.
                ViewResponseTab = false;
                IsResponseListVisible = true;
            }
            else if (AddResponseTab)
            {               
                if (await Application.Current.MainPage.DisplayAlert(AppResources.HelpDesk, AppResources.UnsaveDataAlert,AppResources.Ok,AppResources.Cancel))
                {
                    AddResponseTab = false;
                    IsReplyImageVisible = true;
                    // Draft files flagged as local are removed; MediaFileCommand sets that flag on
                    // every entry it adds, including after the upload finishes.
                    Attachments.ToList().Where(l=>l.IsLocalAttachment).All(i=>Attachments.Remove(i));
                    // Returns to the Responses tab so its colours and list flags are set again.
                    TabChanged_Command.Execute(AppConstants.SRResponses);
                }
            }
	        else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        });
        public Command Submit_Command =>
       new Command(async () =>
       {
               // Sends the drafted response. It resolves the response type, may ask on a resolved
               // request whether to reopen or close it, then in Task.Run pre-validates, builds the
               // response and its attachments, posts them and on success reloads the thread and
               // header and closes the panel.
               try
               {
                ShowBusyIndicator(true);
                HelpdeskDomain helpdeskDomainResponse = new HelpdeskDomain();
                HelpdeskResponse helpdeskResponse = new HelpdeskResponse();
                var index = 0;
                // The type text must match a DisplayName in Response; an empty or unknown text
                // stops with a required-field alert before anything is sent.
                if (!string.IsNullOrEmpty(ResponseTypeString))
                {
                    index = Response.FindIndex(c => c.DisplayName == ResponseTypeString);
                    if (index != -1)
                    {
                        helpdeskResponse.ResponseType = Response[index];
                    }
                    else
                    {
                        await Global.CommonAlertAsync(AppResources.ResponseType+" - "+ AppResources.Required);
                        return;
                    }
                }
                else
                {
                    await Global.CommonAlertAsync(AppResources.ResponseType + " - " + AppResources.Required);
                    return;
                }
                // Login types UUserMode and "B" on a resolved request get a two-choice prompt:
                // Reopen sets the status target to AppConstants.OpenKey and Close to
                // AppConstants.CloseKey; both go with the resolved-close reference code and
                // permission to update the status.
                if (Preferences.Get(AppConstants.LoginUserType, string.Empty) == AppConstants.UUserMode || Preferences.Get(AppConstants.LoginUserType, string.Empty) == "B")
                {
                    if (glbHelpdeskBase?.Status?.Code == AppConstants.ResolvedKey)
                    {
                        helpdeskDomainResponse.HelpdeskMenuParam = new HelpdeskMenuParam();
                        helpdeskDomainResponse.HelpdeskMenuParam.StatusInfo = new MenuStatusInfo();
                        helpdeskDomainResponse.HelpdeskMenuParam.ParentHelpdeskKey = glbHelpdeskBase.Key;
                        helpdeskDomainResponse.HelpdeskMenuParam.UserCode = Preferences.Get(AppConstants.UserCode, string.Empty);
                        helpdeskDomainResponse.HelpdeskMenuParam.ReferenceCode = AppConstants.ResponseResolvedCloseCode;
                        helpdeskDomainResponse.HelpdeskMenuParam.CanUpdateHelpdeskStatus = true;
                        if (await DependencyService.Get<IUtils>().CustomDisplayAlert(AppResources.HelpDesk, AppResources.ResolvedAlertMsg.Replace("{0}", glbHelpdeskBase.HelpdeskID), AppResources.Reopen, AppResources.Close))
                        {
                            helpdeskDomainResponse.HelpdeskMenuParam.StatusInfo.StatusTo = new ReferenceCodes() { Code = AppConstants.OpenKey };
                        }
                        else
                        {
                            helpdeskDomainResponse.HelpdeskMenuParam.StatusInfo.StatusTo = new ReferenceCodes() { Code = AppConstants.CloseKey };
                        }
                    }
                }

                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    // From here the work runs in the worker task; its return statements end only
                    // that task, and the outer finally still clears the busy indicator.
                    if (await PreValidationCreateOrReplyResponse())
                    {
                        helpdeskResponse.Description = ResponseDetail;
                        helpdeskResponse.ShortDescription = glbHelpdeskBase.ShortDescription;
                        helpdeskResponse.HelpdeskKey = Convert.ToInt32(glbHelpdeskBase.Key);
                        helpdeskResponse.HelpdeskID = glbHelpdeskBase.HelpdeskID;
                        helpdeskResponse.RecordKey = glbHelpdeskBase.RecordKey;
                        helpdeskResponse.UserCode = Preferences.Get(AppConstants.UserCode, string.Empty);
                        // New responses are sent as unread, typed by the current App.UserMode,
                        // marked with the mobile application type and source "H", and timed from
                        // ResponseStartDateTime to now.
                        helpdeskResponse.ReadStatus = new ReferenceCodes() { Code = AppConstants.UnReadCode };
                        helpdeskResponse.UserType = new ReferenceCodes() { Code = App.UserMode };
                        helpdeskResponse.ResponseMode = new ReferenceCodes() { Code = AppConstants.MobileApplicationType };
                        helpdeskResponse.ResponseUser = new ReferenceCodes() { Code = Preferences.Get(AppConstants.UserCode, string.Empty), Description = Preferences.Get(AppConstants.Username, string.Empty) };
                        helpdeskResponse.ResponseSource = new ReferenceCodes() { Code = "H" };
                        helpdeskResponse.ResponseDate = DateTime.Now;
                        helpdeskResponse.ResponseStartDate = ResponseStartDateTime;
                        helpdeskResponse.ResponseEndDate = DateTime.Now;
                        // Duration is whole minutes since the record's last response, rounded by
                        // Convert.ToInt32: 90.4 minutes gives 90 and 90.6 gives 91. With no
                        // earlier response it is left unset.
                        if (glbHelpdeskBase.LastResponseOn.HasValue)
                        {
                            helpdeskResponse.ResponseDuration = Convert.ToInt32((DateTime.Now - glbHelpdeskBase.LastResponseOn.Value).TotalMinutes);
                        }
                        helpdeskResponse.UserExecutive = glbHelpdeskBase.SupportExecutive.Code;
                        // User mode addresses the response to the executive and any other mode to
                        // the user.
                        helpdeskResponse.ResponseTo = App.UserMode == AppConstants.UUserMode ? AppConstants.ResponseToExecutive : AppConstants.ResponseToUser;
                        // A response checked through Reply is sent as OldResponseKey so the new
                        // one is linked to it.
                        HelpdeskResponseBase checkedResponse = HelpdeskResponses.FirstOrDefault(c => c.IsResponseChecked == true);
                        if (checkedResponse != null)
                        {
                            helpdeskResponse.OldResponseKey = checkedResponse.Key;
                        }
                        // The single response goes in a list; HelpdeskMenuParam is created empty
                        // unless the resolved-status prompt already filled it.
                        List<HelpdeskResponse> helpdeskResponses = new List<HelpdeskResponse>();
                        helpdeskDomainResponse.HelpdeskResponseDetails = helpdeskResponses;
                        helpdeskDomainResponse.HelpdeskResponseDetail = new HelpdeskResponse();                         
                        helpdeskDomainResponse.HelpdeskResponseDetail.TicketNumber = glbHelpdeskBase.TicketNumber;
                        helpdeskDomainResponse.HelpdeskRequestParam = new HelpdeskRequestParam();
                        helpdeskDomainResponse.HelpdeskRequestParam.ApplicationType = AppConstants.MobileApplicationType;
                        if (helpdeskDomainResponse.HelpdeskMenuParam == null)
                        {
                            helpdeskDomainResponse.HelpdeskMenuParam = new HelpdeskMenuParam();
                        }
                        helpdeskDomainResponse.UATQueryParam = new UATQueryParam();
                        helpdeskResponses.Add(helpdeskResponse);
                        // Draft files are sent only when their total is under the configured limit
                        // and none is still uploading; either failure alerts and stops without
                        // posting.
                        if (Attachments.Count > 0)
                        {
                            if (Global.FileSize(Attachments.ToList()) < App.Configuration.AttachmentUploadSize)
                            {
                                if (Attachments.Any(c => c.Isuploading == true))
                                {
                                    await Global.CommonAlertAsync(AppResources.FileUploadMessage);
                                    return;
                                }
                                else
                                {
                                    helpdeskDomainResponse.FileAttachmentDetails = new List<FileAttachment>(Attachments);
                                }
                            }
                            else
                            {
                                await Global.CommonAlertAsync(AppResources.MaxAllowedFiles + " " + App.Configuration.AttachmentUploadSize.ToString() + "Mb");
                                return;
                            }
                        }
                        if (Global.HasConnectivity)
                        {
                            HelpdeskDomain helpdeskDomainresult = await App.ServiceManager.CreateHelpdeskResponseDetails(helpdeskDomainResponse);
                            if (helpdeskDomainresult?.Messages != null && helpdeskDomainresult?.Messages.Count > 0)
                            {
                                // Any message with Information N counts as failure here, not just
                                // the first one.
                                if (helpdeskDomainresult?.Messages.Any(c => c.Information == AppConstants.N) == true)
                                {
                                    await Global.CommonAlertAsync(Global.ValidateErrorString(helpdeskDomainresult.Messages));
                                    return;
                                }
                                else
                                {
                                    await Global.CommonAlertAsync(AppResources.Responsesubmittedsuccessfully);
                                    // After success the thread is reloaded and each response whose
                                    // ResponseDate text equals the submitted DateTime.Now text is
                                    // flagged as new. Matching by ToString compares formatted
                                    // text, so precision finer than the format shows is ignored.
                                    var responseTime = helpdeskResponse.ResponseDate;
                                    await GetResponse();
                                    for (int i = 0; i < HelpdeskResponses.Count; i++)
                                    {
                                        if (HelpdeskResponses[i].ResponseDate.ToString() == responseTime.ToString())
                                        {
                                            HelpdeskResponses[i].ISNewResponse = true;
                                        }
                                        else
                                        {
                                            HelpdeskResponses[i].ISNewResponse = false;
                                        }                                        
                                    }
                                    // The header reload runs under the pull-to-refresh flag, then
                                    // the RefreshContent preference is set to YMessage before the
                                    // draft text is cleared, the panel closes and the reply icon
                                    // returns.
                                    IsPulltoRefreshBusy = true;
                                    await GetHelpdeskDetail();
                                    Preferences.Set(AppConstants.RefreshContent, AppConstants.YMessage);                                   
                                    IsPulltoRefreshBusy = false;
                                    ResponseDetail = string.Empty;
                                    AddResponseTab = false;
                                    IsReplyImageVisible = true;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                        }
                    }
                    return;
                });                
               }
               catch (Exception ex)
               {
                    await Global.CommonAlertAsync(ex.Message);
                    ShowBusyIndicator(false);
               }
               finally
                {
                    ShowBusyIndicator(false);
                }
       });
        /// <summary>
        /// Toggles the options menu, but only while the categorize panel is hidden.
        /// </summary>
        public Command OptionsCommand => new Command
                               (() =>
                               {
                                   if (!IsCategorizedVisible)
                                   {
                                       IsOptionVisible = !IsOptionVisible;
                                   }
                               });
        /// <summary>
        /// Closes the categorize panel without sending anything.
        /// </summary>
        public Command CancelCommand => new Command
                               (() =>
                               {
                                   IsCategorizedVisible = false;
                               });
        public Command Categorized_SubmitCommand => new Command
                              (async () =>
                              {
                                  // Sends a recategorisation. CategorizeFrom carries the record's
                                  // current values from glbHelpdeskBase; CategorizeTo is built by
                                  // matching each search text to its LOV item by DisplayName. Each
                                  // missing or unmatched required field adds a line to result, the
                                  // request is sent only when result stays empty, and result is
                                  // shown after the task ends.
                                  try
                                  {
                                      string result = string.Empty;
                                      await Task.Run(async () =>
                                      {                                
                                          ShowBusyIndicator(true);
                                          HelpdeskDomain helpdeskDomainRequest = new HelpdeskDomain();
                                           helpdeskDomainRequest.HelpdeskMenuParam = new HelpdeskMenuParam();
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom = new MenuCategoryInfo();
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo = new MenuCategoryInfo();
                                           helpdeskDomainRequest.HelpdeskMenuParam.ParentHelpdeskID = glbHelpdeskBase.HelpdeskID;
                                           helpdeskDomainRequest.HelpdeskMenuParam.ParentHelpdeskKey = glbHelpdeskBase.Key;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportType = glbHelpdeskBase.SupportType;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Category = glbHelpdeskBase.Category;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SubCategory = glbHelpdeskBase.SubCategory;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportNature = glbHelpdeskBase.SupportNature;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Application = glbHelpdeskBase.Application;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Module = glbHelpdeskBase.Module;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Program = glbHelpdeskBase.Program;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Severity = glbHelpdeskBase.Severity;
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Occurrence = glbHelpdeskBase.Occurrence;
                                           // The old agency is sent only as a code built from
                                           // OldAgency, since the record holds its agency as a
                                           // plain string.
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Agency = new BaseMaster() { Code = OldAgency };
                                           helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.RequestUser = glbHelpdeskBase.RequestUser;
                                                                                   
                                          // Required fields share one pattern: blank text, or text
                                          // matching no LOV item, appends the field name, " - ",
                                          // the required text and a newline. Blank category and
                                          // blank remarks therefore give two such lines in one
                                          // alert.
                                          if (!string.IsNullOrEmpty(ACSearchSupportType))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportType = App.LovCommonDomain?.SupportTypeMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchSupportType);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportType == null)
                                              {
                                                  result += AppResources.SupportType + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.SupportType + " - " + AppResources.Required + "\n";
                                          }
                                          if (!string.IsNullOrEmpty(ACSearchCategory))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Category = App.LovCommonDomain?.CategoryMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchCategory);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Category == null)
                                              {
                                                  result += AppResources.Category + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Category + " - " + AppResources.Required + "\n";
                                          }
                                          if (!string.IsNullOrEmpty(ACSearchSubCategory))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SubCategory = App.LovCommonDomain?.SubCategoryMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchSubCategory);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SubCategory == null)
                                              {
                                                  result += AppResources.SubCategory + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.SubCategory + " - " + AppResources.Required + "\n";
                                          }
                                          if (!string.IsNullOrEmpty(ACSearchNature))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportNature = App.LovCommonDomain?.SupportNatureMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchNature);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportNature == null)
                                              {
                                                  result += AppResources.Nature + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Nature + " - " + AppResources.Required + "\n";
                                          }
                                          if (!string.IsNullOrEmpty(ACApplicationSearchText))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Application = App.LovCommonDomain?.ApplicationMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACApplicationSearchText);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Application == null)
                                              {
                                                  result += AppResources.Application + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Application + " - " + AppResources.Required + "\n";
                                          }
                                          if (!string.IsNullOrEmpty(ACModuleSearchText))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Module = App.LovCommonDomain?.ModuleMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACModuleSearchText);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Module == null)
                                              {
                                                  result += AppResources.Module + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Module + " - " + AppResources.Required + "\n";
                                          }
                                          // Program is optional: blank sends an empty BaseMaster,
                                          // but typed text that matches nothing is an error.
                                          if (!string.IsNullOrEmpty(ACProgramSearchText))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Program = App.LovCommonDomain?.ProgramMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACProgramSearchText);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Program == null)
                                              {
                                                  result += AppResources.Program + " - " + AppResources.Required + "\n";
                                              }                                            
                                          }
                                          else
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Program = new BaseMaster();
                                          }
                                          if (!string.IsNullOrEmpty(ACSearchSeverity))
                                          {                                            
                                              // Severity and occurrence are matched in the lists
                                              // built by CategoryDetailsValue, so that method must
                                              // have run before this command.
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Severity = SeverityItems.FirstOrDefault(c => c.DisplayName == ACSearchSeverity);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Severity == null)
                                              {
                                                  result += AppResources.Severity + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Severity + " - " + AppResources.Required + "\n";
                                          }
                                          if (!string.IsNullOrEmpty(ACOccurrenceSearchText))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Occurrence = OccuranceItems.FirstOrDefault(c => c.DisplayName == ACOccurrenceSearchText);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Occurrence == null)
                                              {
                                                  result += AppResources.Occurrence + " - " + AppResources.Required + "\n";
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Occurrence + " - " + AppResources.Required + "\n";
                                          }
                                          // An agency text not found in AgencyItems is still
                                          // accepted when it equals OldAgency, by sending the old
                                          // code.
                                          if (!string.IsNullOrEmpty(Agency))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency = AgencyItems.FirstOrDefault(c => c.DisplayName == Agency);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency == null)
                                              {
                                                if (OldAgency == Agency)
                                                {
                                                    helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency = new BaseMaster() { Code = OldAgency };
                                                }
                                                else
                                                {
                                                    result += AppResources.Agency + " - " + AppResources.Required + "\n";
                                                }
                                              }
                                          }
                                          else
                                          {
                                              result += AppResources.Agency + " - " + AppResources.Required + "\n";
                                          }
                                          // Request-by uses the same fallback to the old value; a
                                          // blank value is optional and sends an empty BaseMaster.
                                          if (!string.IsNullOrEmpty(ACRequestBySearchText))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.RequestUser = RequestByItems.FirstOrDefault(c => c.DisplayName == ACRequestBySearchText);
                                              if (helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.RequestUser == null)
                                              {
                                                if (ACRequestBySearchText == OldRequestBy)
                                                {
                                                    helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.RequestUser = new BaseMaster() { Code = OldRequestBy };
                                                }
                                                else
                                                {
                                                    result += AppResources.RequestedBy + " - " + AppResources.Required + "\n";
                                                }
                                              }
                                          }
                                          else
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.RequestUser = new BaseMaster();
                                          }
                                          // Remarks are required and travel on CategorizeFrom, not
                                          // CategorizeTo.
                                          if (!string.IsNullOrEmpty(Remarks))
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.Remarks = Remarks;
                                          }
                                          else
                                          {
                                              result += AppResources.Remarks + " - " + AppResources.Required + "\n";
                                          } 
                                          // When the record had no executive, the chosen group and
                                          // executive are sent with empty From values, and blank
                                          // choices send empty objects. Otherwise both sides keep
                                          // the current group and executive, so they cannot change
                                          // here.
                                          if (IsSupportVisible)
                                          {
                                              if (!string.IsNullOrEmpty(ACSupportGroupSearchText))                                                                                    
                                              {
                                                  helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportGroup = new BaseMaster();
                                                  helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportGroup = SupportGroupItems.FirstOrDefault(c => c.DisplayName == ACSupportGroupSearchText);
                                                  if (!string.IsNullOrEmpty(ACSupportExecSearchText))
                                                  {
                                                      helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportExecutive = new BaseMaster();
                                                      // The executive is looked up in the full
                                                      // group-executive LOV by display name only.
                                                      helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportExecutive = App.LovCommonDomain?.SupportGroupExecutiveLovDetails?.FirstOrDefault(c => c.DisplayName == ACSupportExecSearchText);
                                                  }
                                                  else
                                                  {
                                                      helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportExecutive = new BaseMaster();
                                                      helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportExecutive = new BaseMaster();
                                                  }
                                              }
                                              else
                                              {
                                                  helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportGroup = new BaseMaster();
                                                  helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportGroup = new BaseMaster();
                                                  helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportExecutive = new BaseMaster();
                                                  helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportExecutive = new BaseMaster();
                                              }                                             
                                          }
                                          else
                                          {
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportGroup = glbHelpdeskBase.SupportGroup;
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportGroup = glbHelpdeskBase.SupportGroup;
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeFrom.SupportExecutive = glbHelpdeskBase.SupportExecutive;
                                              helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportExecutive = glbHelpdeskBase.SupportExecutive;
                                          }                                        
                                          helpdeskDomainRequest.HelpdeskMenuParam.ResponseUser = Preferences.Get(AppConstants.UserCode, string.Empty); //User Code - who is responding
                                          // SRM conversion and auto-response are sent as currently
                                          // toggled; CategoryDetailsValue resets both to false.
                                          helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.IsConvertToSRMChecked = IsSRMTicketToggled;
                                          helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.IsAutoResponse = IsAutoResponseToggled;
                                          if (string.IsNullOrEmpty(result))
                                          {
                                              if (Global.HasConnectivity)
                                              {
                                                  HelpdeskDomain helpdeskDomainresult = await App.ServiceManager.SupportCategoryUpdate(helpdeskDomainRequest);
                                                  if (helpdeskDomainresult?.Messages != null && helpdeskDomainresult?.Messages.Count > 0)
                                                  {
                                                      // Success shows the server message text if any,
                                                      // otherwise the default changed-successfully text,
                                                      // hides the panel and reloads the whole page through
                                                      // LoadHelpdeskbyID without waiting for it.
                                                      if (helpdeskDomainresult.Messages[0].Information != AppConstants.N)
                                                      {
                                                          var errorval = Global.ValidateErrorString(helpdeskDomainresult.Messages);
                                                          await Global.CommonAlertAsync(string.IsNullOrEmpty(errorval) ? AppResources.CategoryDetailChangedText + " " + AppResources.successfully : errorval);
                                                          IsCategorizedVisible = false;
                                                           LoadHelpdeskbyID();
                                                      }
                                                      else
                                                      {
                                                          // An N answer becomes result and is shown after the
                                                          // task finishes.
                                                          result = Global.ValidateErrorString(helpdeskDomainresult.Messages);
                                                      }
                                                  }
                                              }
                                              else
                                              {
                                                  result = AppResources.Networkfailedmsg;
                                              }
                                              ShowBusyIndicator(false);       
                                          }
                                      });
                                      if (!string.IsNullOrEmpty(result))
                                      {
                                          await Global.CommonAlertAsync(result);
                                      }
                                      ShowBusyIndicator(false);
                                  }
                                  catch (Exception ex)
                                  {
                                      ShowBusyIndicator(false);
                                      await Global.CommonAlertAsync(ex.Message);
                                  }
                              });
        /// <summary>
        /// Opens a blank response form, the same path the constructor takes for mode "Add".
        /// </summary>
        public Command AddReply_Command => new Command
                               (() =>
                               {
                                   OpenResponseForm(null,AppConstants.Response);
                               });        
        /// <summary>
        /// Pull-to-refresh reloads header then thread on a worker thread; any exception is
        /// swallowed and only resets the refresh flag.
        /// </summary>
        public Command RefreshCommand => new Command(async () =>
        {
            try
            {
                await Task.Run(async () =>
                {
                    IsPulltoRefreshBusy = true;                 
                    await GetHelpdeskDetail();
                    await GetResponse();
                });
                IsPulltoRefreshBusy = false;
            }
            catch (Exception) { IsPulltoRefreshBusy = false; }
        });
        public Command GetSupportExecutiveCommand => new Command(async () =>
        {
            // Asks the service which support group and executive suit the categorisation being
            // edited, and fills the two search texts with the answer. Each field is sent as a
            // BaseMaster holding only the KeyString of the matched LOV item, which stays null when
            // nothing matches; blank fields send empty objects.
            try
            {
                string result = string.Empty;                
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    HelpdeskDomain helpdeskDomainRequest = new HelpdeskDomain();
                    helpdeskDomainRequest.HelpdeskMenuParam = new HelpdeskMenuParam();
                    helpdeskDomainRequest.HelpdeskMenuParam.ParentHelpdeskKey = glbHelpdeskBase.Key;
                    helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo = new MenuCategoryInfo();
                    if (!string.IsNullOrEmpty(ACSearchSupportType))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportType = new BaseMaster() { KeyString = App.LovCommonDomain?.SupportTypeMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchSupportType)?.KeyString};                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportType = new BaseMaster();
                    }                    
                    if (!string.IsNullOrEmpty(ACSearchCategory))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Category = new BaseMaster() { KeyString = App.LovCommonDomain?.CategoryMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchCategory)?.KeyString };                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Category = new BaseMaster();
                    }
                    if (!string.IsNullOrEmpty(ACSearchSubCategory))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SubCategory = new BaseMaster() { KeyString = App.LovCommonDomain?.SubCategoryMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchSubCategory)?.KeyString };                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SubCategory = new BaseMaster();
                    }
                    if (!string.IsNullOrEmpty(ACSearchNature))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportNature = new BaseMaster() { KeyString = App.LovCommonDomain?.SupportNatureMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACSearchNature)?.KeyString };                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.SupportNature = new BaseMaster();
                    }
                    if (!string.IsNullOrEmpty(ACApplicationSearchText))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Application = new BaseMaster() { KeyString = App.LovCommonDomain?.ApplicationMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACApplicationSearchText)?.KeyString };                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Application = new BaseMaster();
                    }
                    if (!string.IsNullOrEmpty(ACModuleSearchText))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Module = new BaseMaster() { KeyString = App.LovCommonDomain?.ModuleMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACModuleSearchText)?.KeyString };                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Module = new BaseMaster();
                    }
                    if (!string.IsNullOrEmpty(ACProgramSearchText))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Program = new BaseMaster() { KeyString = App.LovCommonDomain?.ProgramMasterLovDetails?.FirstOrDefault(c => c.DisplayName == ACProgramSearchText)?.KeyString };                        
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Program = new BaseMaster();
                    }
                    if (!string.IsNullOrEmpty(ACSearchSeverity))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Severity = SeverityItems.FirstOrDefault(c => c.DisplayName == ACSearchSeverity);
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Severity = new ReferenceCodes();
                    }
                    if (!string.IsNullOrEmpty(ACOccurrenceSearchText))
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Occurrence = OccuranceItems.FirstOrDefault(c => c.DisplayName == ACOccurrenceSearchText);
                    }
                    else
                    {
                        helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Occurrence = new ReferenceCodes();
                    }
                    // Agency text "UNKNOWN" in any letter case sends an empty agency; blank text
                    // falls back to OldAgency's code unless that is "UNKNOWN".
                    if (!string.IsNullOrEmpty(Agency))
                    {
                        if (Agency.ToUpper() != "UNKNOWN")
                        {
                            helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency = AgencyItems.FirstOrDefault(c => c.DisplayName == Agency);
                        }
                        else
                        {
                            helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency = new BaseMaster();
                        }
                    }
                    else
                    {
                        if (OldAgency.ToUpper() != "UNKNOWN")
                        {
                            helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency = new BaseMaster() { Code = OldAgency };
                        }
                        else
                        {
                            helpdeskDomainRequest.HelpdeskMenuParam.CategorizeTo.Agency = new BaseMaster();
                        }
                    }
                    if (Global.HasConnectivity)
                    {
                        HelpdeskDomain helpdeskDomainresult = await App.ServiceManager.GetHelpdeskSupportExecutiveDetails(helpdeskDomainRequest);
                        if (helpdeskDomainresult?.Messages != null)
                        {
                            if (helpdeskDomainresult?.Messages.Count > 0)
                            {
                                // Success here requires the first message to equal
                                // AppConstants.YMessage, a stricter test than the not-N checks
                                // used elsewhere.
                                if (helpdeskDomainresult.Messages[0].Information != AppConstants.YMessage)
                                {
                                    result = Global.ValidateErrorString(helpdeskDomainresult.Messages);
                                }
                                else
                                {
                                    if (helpdeskDomainresult?.MenuCategoryInfo != null)
                                    {
                                        // The first suggestion is turned back into display names
                                        // by code: group names come from SupportGroupItems and
                                        // executive names from the full executive LOV.
                                        ACSupportGroupSearchText = SupportGroupItems.FirstOrDefault(c => c.Code == helpdeskDomainresult?.MenuCategoryInfo?[0].SupportGroup.Code).DisplayName;
                                        ACSupportExecSearchText = App.LovCommonDomain?.SupportGroupExecutiveLovDetails.FirstOrDefault(c => c.Code == helpdeskDomainresult?.MenuCategoryInfo?[0].SupportExecutive.Code).DisplayName;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        await Global.CommonAlertAsync(AppResources.Networkfailedmsg);
                    }
                    
                    ShowBusyIndicator(false);
                });
                if (!string.IsNullOrEmpty(result))
                {
                    await Global.CommonAlertAsync(result);
                }
                ShowBusyIndicator(false);
            }
            catch (Exception) {ShowBusyIndicator(false); }
        });
        /// <summary>
        /// Switches the visible tab by the command parameter: sets the three tab colours, with
        /// EditTabColor marking the active one, and the visibility flags of each tab's content. A
        /// value matching no case changes nothing.
        /// </summary>
        public Command TabChanged_Command => new Command(async (object data) =>
        {
            switch (data.ToString())
            {
                case AppConstants.SRResponses:
                    ResponseTabColor = AppConstants.EditTabColor;
                    DetailTabColor = AppConstants.TabColor;
                    AttachmentTabColor = AppConstants.TabColor;
                    // A null collection counts as having responses and shows the list.
                    if (HelpdeskResponses == null || HelpdeskResponses.Count > 0)
                    {
                        IsNoResponseVisible = false;
                        IsResponseListVisible = true;                        
                    }
                    else
                    {
                        IsNoResponseVisible = true;
                        IsResponseListVisible = false;
                    }
                    IsDetailVisible = false;
                    IsNoAttachmentVisible = false;
                    IsAttachmentListVisible = false;
                    break;
                case AppConstants.SRDetails:
                    ResponseTabColor = AppConstants.TabColor;
                    DetailTabColor = AppConstants.EditTabColor;
                    AttachmentTabColor = AppConstants.TabColor;
                    IsNoResponseVisible = false;
                    IsResponseListVisible = false;
                    IsDetailVisible = true;
                    IsNoAttachmentVisible = false;
                    IsAttachmentListVisible = false;
                    break;
                case AppConstants.SRAttachments:
                    ResponseTabColor = AppConstants.TabColor;
                    DetailTabColor = AppConstants.TabColor;
                    AttachmentTabColor = AppConstants.EditTabColor;
                    IsNoResponseVisible = false;
                    IsResponseListVisible = false;
                    IsDetailVisible = false;
                    // Attachments are fetched each time this tab opens, but only when the record's
                    // AttachmentExist code is "Y"; otherwise the empty message shows without a
                    // call.
                    if (glbHelpdeskBase.AttachmentExist?.Code == "Y")
                    {
                        await Task.Run(async () =>
                        {
                            ShowBusyIndicator(true);                           
                            await GetInitialAttachment();
                            ShowBusyIndicator(false);
                        });
                        // As with responses, a null collection shows the list.
                        if (InitialAttachments == null || InitialAttachments.Count > 0)
                        {
                            IsNoAttachmentVisible = false;
                            IsAttachmentListVisible = true;
                        }
                        else
                        {
                            IsNoAttachmentVisible = true;
                            IsAttachmentListVisible = false;
                        }
                    }
                    else
                    {
                        IsNoAttachmentVisible = true;
                        IsAttachmentListVisible = false;
                    }
                    break;
            }
        });
        #endregion
        #region Properties
        /// <summary>
        /// Collection properties notify only when the whole collection is replaced; changes inside
        /// it are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<HelpdeskResponseBase> HelpdeskResponses
        {
            get { return helpdeskResponses; }
            set { helpdeskResponses = value; OnPropertyChanged("HelpdeskResponses"); }
        }
        public ObservableCollection<FileAttachment> Attachments
        {
            get { return _attachments; }
            set { _attachments = value; OnPropertyChanged("Attachments"); }
        }
        public ObservableCollection<HelpdeskAttachment> InitialAttachments
        {
            get { return _initialAttachments; }
            set { _initialAttachments = value; OnPropertyChanged("InitialAttachments"); }
        }
        public ObservableCollection<HelpdeskAttachment> ResponseAttachments
        {
            get { return _responseAttachments; }
            set { _responseAttachments = value; OnPropertyChanged("ResponseAttachments"); }
        }
        public bool IsMediaVisible
        {
            get { return _isMediaVisible; }
            set { _isMediaVisible = value; OnPropertyChanged("IsMediaVisible"); }
        }
        /// <summary>
        /// The display getters here and for support type, category, sub-category, nature, severity,
        /// status, occurrence and detail description return "-" when the value is null or empty, so
        /// the page never shows a blank field.
        /// </summary>
        public string HelpdeskID
         {
            get {
                if (!string.IsNullOrEmpty(_HelpdeskID)) {
                    return _HelpdeskID;
                }
                return "-"; 
            }
            set { _HelpdeskID = value; OnPropertyChanged("HelpdeskID"); }
        }
        public string SupportType
        {
            get { if(!string.IsNullOrEmpty(_supportType)) { return _supportType; } return "-"; }
            set { _supportType = value; OnPropertyChanged("SupportType"); }
        }
        public string Category
        {
            get { if (!string.IsNullOrEmpty(_category)) { return _category; } return "-"; }
            set { _category = value; OnPropertyChanged("Category"); }
        }
        public string SubCategory
        {
            get { if (!string.IsNullOrEmpty(_subCategory)) { return _subCategory; } return "-"; }
            set { _subCategory = value; OnPropertyChanged("SubCategory"); }
        }
        public string Nature
        {
            get { if (!string.IsNullOrEmpty(_nature)) { return _nature; } return "-"; }
            set { _nature = value; OnPropertyChanged("Nature"); }
        }
        public string Severity
        {
            get { if (!string.IsNullOrEmpty(_severity)) { return _severity; } return "-"; }
            set { _severity = value; OnPropertyChanged("Severity"); }
        }
        public string Status
        {
            get { if (!string.IsNullOrEmpty(_status)) { return _status; } return "-"; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
        public string Occurance
        {
            get { if (!string.IsNullOrEmpty(_occurance)) { return _occurance; } return "-"; }
            set { _occurance = value; OnPropertyChanged("Occurance"); }
        }
        public string ProgramName
        {
            get { return _programName; }
            set { _programName = value; OnPropertyChanged("ProgramName"); }
        }
        public bool IsProgramVisible
        {
            get { return _isProgramVisible; }
            set { _isProgramVisible = value; OnPropertyChanged("IsProgramVisible"); }
        }
        public string ShortDescription
        {
            get { return _shortDescription; }
            set { _shortDescription = value; OnPropertyChanged("ShortDescription"); }
        }
        public string DetailDescription
        {
            get { if (!string.IsNullOrEmpty(_detailDescription)) { return _detailDescription; } return "-"; }
            set { _detailDescription = value; OnPropertyChanged("DetailDescription"); }
        }
        /// <summary>
        /// Holds response-type reference codes, not responses; the thread itself is
        /// HelpdeskResponses.
        /// </summary>
        public List<ReferenceCodes> Response
         {
            get
            {
                return _response;
            }
            set { _response = value; OnPropertyChanged("Response"); }
        }
        public string ResponseDetail
        {
            get { return _responseDetail; }
            set { _responseDetail = value; OnPropertyChanged("ResponseDetail"); }
        }
        public string ResponseTypeString
        {
            get { return _responseTypeString; }
            set { _responseTypeString = value; OnPropertyChanged("ResponseTypeString"); }
        }
        public string HelpdeskDateTime
        {
            get { return _helpdeskDateTime; }
            set { _helpdeskDateTime = value; OnPropertyChanged("HelpdeskDateTime"); }
        }       
        /// <summary>
        /// Named ApplicationText but backed by _application; the application pick list is
        /// ApplicationTypeItems, backed by _applicationItems.
        /// </summary>
        public string ApplicationText
        {
            get { return _application; }
            set { _application = value; OnPropertyChanged("ApplicationText"); }
        }
        public string Module
        {
            get { return _module; }
            set { _module = value; OnPropertyChanged("Module"); }
        }
        public bool IsApplicationVisible
        {
            get { return _isApplicationVisible; }
            set { _isApplicationVisible = value; OnPropertyChanged("IsApplicationVisible"); }
        }
        public bool IsModuleVisible
        {
            get { return _isModuleVisible; }
            set { _isModuleVisible = value; OnPropertyChanged("IsModuleVisible"); }
        }
        public bool IsResponseTypeEnabled
        {
            get { return _isResponseTypeEnabled; }
            set { _isResponseTypeEnabled = value; OnPropertyChanged("IsResponseTypeEnabled"); }
        }
        public bool IsInitialAttachmentVisible
        {
            get { return _isInitialAttachmentVisible; }
            set { _isInitialAttachmentVisible = value; OnPropertyChanged("IsInitialAttachmentVisible"); }
        }        
        public string OccuranceImage
        {
            get { return _occuranceImage; }
            set { _occuranceImage = value; OnPropertyChanged("OccuranceImage"); }
        }
        public string SeverityImage
        {
            get { return _severityImage; }
            set { _severityImage = value; OnPropertyChanged("SeverityImage"); }
        }
        public bool IsResponseAttachmentVisible
        {
            get { return _isResponseAttachmentVisible; }
            set { _isResponseAttachmentVisible = value; OnPropertyChanged("IsResponseAttachmentVisible"); }
        }
        public bool IsHeaderAttachmentVisible
        {
            get { return _isHeaderAttachmentVisible; }
            set { _isHeaderAttachmentVisible = value; OnPropertyChanged("IsHeaderAttachmentVisible"); }
        }
        public bool IsCategorizedVisible
        {
            get { return isCategorizedVisible; }
            set { isCategorizedVisible = value; OnPropertyChanged("IsCategorizedVisible"); }
        }
        public List<BaseMaster> ApplicationSupportItems
        {
            get { return _applicationSupportItems; }
            set { _applicationSupportItems = value; OnPropertyChanged("ApplicationSupportItems"); }
        }
        public List<BaseMaster> CategoryItems
        {
            get { return _categoryItems; }
            set { _categoryItems = value; OnPropertyChanged("CategoryItems"); }
        }
        public List<BaseMaster> SubCategoryItems
        {
            get { return _subCategoryItems; }
            set { _subCategoryItems = value; OnPropertyChanged("SubCategoryItems"); }
        }
        public List<BaseMaster> NatureItems
        {
            get { return _natureItems; }
            set { _natureItems = value; OnPropertyChanged("NatureItems"); }
        }
        public ObservableCollection<ReferenceCodes> OccuranceItems
        {
            get { return _occuranceItems; }
            set { _occuranceItems = value; OnPropertyChanged("OccuranceItems"); }
        }
        public ObservableCollection<ReferenceCodes> SeverityItems
        {
            get { return _severityItems; }
            set { _severityItems = value; OnPropertyChanged("SeverityItems"); }
        }
        public List<BaseMaster> ApplicationTypeItems
        {
            get { return _applicationItems; }
            set { _applicationItems = value; OnPropertyChanged("ApplicationTypeItems"); }
        }
        public List<BaseMaster> ModuleItems
        {
            get { return _moduleItems; }
            set { _moduleItems = value; OnPropertyChanged("ModuleItems"); }
        }
        public List<BaseMaster> ProgramItems
        {
            get { return _programItems; }
            set { _programItems = value; OnPropertyChanged("ProgramItems"); }
        }
        public List<BaseMaster> RequestByItems
        {
            get { return _requestByItems; }
            set { _requestByItems = value; OnPropertyChanged("RequestByItems"); }
        }
        public List<BaseMaster> SupportGroupItems
        {
            get { return _supportGroupItems; }
            set { _supportGroupItems = value; OnPropertyChanged("SupportGroupItems"); }
        }
        public List<BaseMaster> SupportExecutiveItems
        {
            get { return _supportExecutiveItems; }
            set { _supportExecutiveItems = value; OnPropertyChanged("SupportExecutiveItems"); }
        }
        public List<BaseMaster> AgencyItems
        {
            get { return _agencyItems; }
            set { _agencyItems = value; OnPropertyChanged("AgencyItems"); }
        }
        public string ACSearchSupportType
        {
            get { return _acSearchSupportType; }
            set { _acSearchSupportType = value; OnPropertyChanged("ACSearchSupportType"); }
        }
        public string ACSearchCategory
        {
            get { return _acSearchCategory; }
            set { _acSearchCategory = value; OnPropertyChanged("ACSearchCategory"); }
        }
        public string ACSearchSubCategory
        {
            get { return _acSearchSubCategory; }
            set { _acSearchSubCategory = value; OnPropertyChanged("ACSearchSubCategory"); }
        }
        public string ACSearchNature
        {
            get { return _acSearchNature; }
            set { _acSearchNature = value; OnPropertyChanged("ACSearchNature"); }
        }
        public string ACSearchSeverity
        {
            get { return _acSearchSeverity; }
            set { _acSearchSeverity = value; OnPropertyChanged("ACSearchSeverity"); }
        }
        public string ACApplicationSearchText
        {
            get { return _acApplicationSearchText; }
            set { _acApplicationSearchText = value; OnPropertyChanged("ACApplicationSearchText"); }
        }
        public string ACModuleSearchText
        {
            get { return _acModuleSearchText; }
            set { _acModuleSearchText = value; OnPropertyChanged("ACModuleSearchText"); }
        }
        public string ACProgramSearchText
        {
            get { return _acProgramSearchText; }
            set { _acProgramSearchText = value; OnPropertyChanged("ACProgramSearchText"); }
        }
        public string ACOccurrenceSearchText
        {
            get { return _acOccurrenceSearchText; }
            set { _acOccurrenceSearchText = value; OnPropertyChanged("ACOccurrenceSearchText"); }
        }
        public string ACRequestBySearchText
        {
            get { return _acRequestBySearchText; }
            set { _acRequestBySearchText = value; OnPropertyChanged("ACRequestBySearchText"); }
        }
        /// <summary>
        /// GetHelpdeskDetail sets the Old* properties to the values last loaded from the server,
        /// and the categorize code compares against them.
        /// </summary>
        public string OldSupportType
        {
            get { return _oldSupportType; }
            set { _oldSupportType = value; OnPropertyChanged("OldSupportType"); }
        }
        public string OldCategory
        {
            get { return _oldCategory; }
            set { _oldCategory = value; OnPropertyChanged("OldCategory"); }
        }
        public string OldSubCategory
        {
            get { return _oldSubCategory; }
            set { _oldSubCategory = value; OnPropertyChanged("OldSubCategory"); }
        }
        public string OldNature
        {
            get { return _oldNature; }
            set { _oldNature = value; OnPropertyChanged("OldNature"); }
        }
        public string OldSeverity
        {
            get { return _oldSeverity; }
            set { _oldSeverity = value; OnPropertyChanged("OldSeverity"); }
        }
        public string OldApplication
        {
            get { return _oldApplication; }
            set { _oldApplication = value; OnPropertyChanged("OldApplication"); }
        }
        public string OldModule
        {
            get { return _oldModule; }
            set { _oldModule = value; OnPropertyChanged("OldModule"); }
        }
        public string OldProgram
        {
            get { return _oldProgram; }
            set { _oldProgram = value; OnPropertyChanged("OldProgram"); }
        }
        public string OldAgency
        {
            get { return _oldAgency; }
            set { _oldAgency = value; OnPropertyChanged("OldAgency"); }
        }
        public string OldOccurrence
        {
            get { return _oldOccurrence; }
            set { _oldOccurrence = value; OnPropertyChanged("OldOccurrence"); }
        }
        public string OldRequestBy
        {
            get { return _oldRequestBy; }
            set { _oldRequestBy = value; OnPropertyChanged("OldRequestBy"); }
        }
        public string Remarks
        {
            get { return _remarks; }
            set { _remarks = value; OnPropertyChanged("Remarks"); }
        }
        public string CategorizedHeader
        {
            get { return _categorizedHeader; }
            set { _categorizedHeader = value; OnPropertyChanged("CategorizedHeader"); }
        }
        public bool IsSRMTicketToggled
        {
            get { return _isSRMTicketToggled; }
            set { _isSRMTicketToggled = value; OnPropertyChanged("IsSRMTicketToggled"); }
        }
        public bool IsAutoResponseToggled
        {
            get { return _isAutoResponseToggled; }
            set { _isAutoResponseToggled = value; OnPropertyChanged("IsAutoResponseToggled"); }
        }
        public string Agency
        {
            get { return _agency; }
            set { _agency = value; OnPropertyChanged("Agency"); }
        }       
        public bool IsOptionVisible
        {
            get { return _isOptionVisible; }
            set { _isOptionVisible = value; OnPropertyChanged("IsOptionVisible"); }
        }
        public bool IsDetailIconVisible
        {
            get { return _isDetailIconVisible; }
            set { _isDetailIconVisible = value; OnPropertyChanged("IsDetailIconVisible"); }
        }
        public String LastResponseUserType
        {
            get { return _lastResponseUserType; }
            set { _lastResponseUserType = value; OnPropertyChanged("LastResponseUserType"); }
        }
        public string ModifiedDateTime
        {
            get { return _modifiedDateTime; }
            set { _modifiedDateTime = value; OnPropertyChanged("ModifiedDateTime"); }
        }
        public string CreatedDateTime
        {
            get { return _createdDateTime; }
            set { _createdDateTime = value; OnPropertyChanged("CreatedDateTime"); }
        }

        public string StatusImage
        {
            get { return _statusImage; }
            set { _statusImage = value; OnPropertyChanged("StatusImage"); }
        }


        /// <summary>
        /// True while a single response is being viewed; opening the add panel or pressing back
        /// clears it.
        /// </summary>
        public bool ViewResponseTab
        {
            get { return viewresponseTab; }
            set { viewresponseTab = value; OnPropertyChanged("ViewResponseTab"); }
        }
        /// <summary>
        /// True while the add-response panel is open; BackCommand asks for confirmation before
        /// closing it.
        /// </summary>
        public bool AddResponseTab
        {
            get { return addresponseTab; }
            set { addresponseTab = value; OnPropertyChanged("AddResponseTab"); }
        }
        public bool IsReplyImageVisible
        {
            get { return _isReplyImageVisible; }
            set { _isReplyImageVisible = value; OnPropertyChanged("IsReplyImageVisible"); }
        }
        public bool IsPulltoRefreshBusy
        {
            get { return _isPulltoRefreshBusy; }
            set { _isPulltoRefreshBusy = value; OnPropertyChanged("IsPulltoRefreshBusy"); }
        }
        public bool IsSupportVisible
        {
            get { return _isSupportVisible; }
            set { _isSupportVisible = value; OnPropertyChanged("IsSupportVisible"); }
        }
        public string ACSupportExecSearchText
        {
            get { return _acsupportExecSearchText;}
            set { _acsupportExecSearchText = value; OnPropertyChanged(nameof(ACSupportExecSearchText)); }
        }
        public string ACSupportGroupSearchText
        {
            get { return _acsupportGroupSearchText; }
            set { _acsupportGroupSearchText = value; OnPropertyChanged(nameof(ACSupportGroupSearchText)); }
        }
        /// <summary>
        /// Like the header fields, requested-by and support executive show "-" when empty.
        /// </summary>
        public string RequestedBy
        {
            get { if (string.IsNullOrEmpty(_requestedBy)) { return "-"; } return _requestedBy; }
            set { _requestedBy = value; OnPropertyChanged(nameof(RequestedBy)); }
        }
        public string SupportExecutive
        {
            get { if (string.IsNullOrEmpty(_supportExecutive)) { return "-"; } return _supportExecutive; }
            set { _supportExecutive = value; OnPropertyChanged(nameof(SupportExecutive)); }
        }

        public bool IsConvertToResponse
        {
            get { return _isConvertToResponse; }
            set { _isConvertToResponse = value; OnPropertyChanged(nameof(IsConvertToResponse)); }
        }

        public bool IsUpdateEsstimateCompletionDate
        {
            get { return _isUpdateEsstimateCompletionDate; }
            set { _isUpdateEsstimateCompletionDate = value; OnPropertyChanged(nameof(IsUpdateEsstimateCompletionDate)); }
        }
        public bool IsConvertToSRMTicket
        {
            get { return _isConvertToSRMTicket; }
            set { _isConvertToSRMTicket = value; OnPropertyChanged(nameof(IsConvertToSRMTicket)); }
        }

        public bool IsMarkRemainder
        {
            get { return _isMarkRemainder; }
            set { _isMarkRemainder = value; OnPropertyChanged(nameof(IsMarkRemainder)); }
        }
        public bool IsNoResponseVisible
        {
            get { return _isNoResponseVisible; }
            set { _isNoResponseVisible = value; OnPropertyChanged(nameof(IsNoResponseVisible)); }
        }
        public bool IsResponseListVisible
        {
            get { return _isResponseListVisible; }
            set { _isResponseListVisible = value; OnPropertyChanged(nameof(IsResponseListVisible)); }
        }

        /// <summary>
        /// Besides setting the colour, this value tells GetResponse whether the Responses tab is
        /// the active one.
        /// </summary>
        public string ResponseTabColor
        {
            get { return _responseTabColor; }
            set { _responseTabColor = value; OnPropertyChanged(nameof(ResponseTabColor)); }
        }

        public string DetailTabColor
        {
            get { return _detailTabColor; }
            set { _detailTabColor = value; OnPropertyChanged(nameof(DetailTabColor)); }
        }
        public bool IsDetailVisible
        {
            get { return _isDetailVisible; }
            set { _isDetailVisible = value; OnPropertyChanged(nameof(IsDetailVisible)); }
        }
        public bool IsNoAttachmentVisible
        {
            get { return _isNoAttachmentVisible; }
            set { _isNoAttachmentVisible = value; OnPropertyChanged(nameof(IsNoAttachmentVisible)); }
        }
        public bool IsAttachmentListVisible
        {
            get { return _isAttachmentListVisible; }
            set { _isAttachmentListVisible = value; OnPropertyChanged(nameof(IsAttachmentListVisible)); }
        }       
        public string AttachmentTabColor
        {
            get { return _attachmentTabColor; }
            set { _attachmentTabColor = value; OnPropertyChanged(nameof(AttachmentTabColor)); }
        }
        /// <summary>
        /// Flag for the page busy overlay; ShowBusyIndicator sets it together with
        /// RootLayoutOpacity.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value; OnPropertyChanged(nameof(IsBusy));
            }
        }
        public double RootLayoutOpacity
        {
            get => _rootLayoutOpacity;
            set
            {
                _rootLayoutOpacity = value; OnPropertyChanged(nameof(RootLayoutOpacity));
            }
        }
        /// <summary>
        /// Single switch for the busy state: true shows the indicator and dims the layout to 0.4
        /// opacity, false hides it and restores 1. Several paths call it with false more than once,
        /// which only sets the same values again.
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
        #endregion
    }
}
