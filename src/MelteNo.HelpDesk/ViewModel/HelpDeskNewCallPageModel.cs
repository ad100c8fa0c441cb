/*
 * Backs the form for raising a new helpdesk call. The constructor defaults status and severity,
 * then fills lookup lists from app-wide cached domains on a background task. MediaFileCommand
 * captures or picks a photo, video, document or audio file and wraps it with AttachmentHeader. It
 * then checks the file type and the total size and uploads the file at once, swapping the local
 * entry for the server's copy. SaveCommand matches each selected display string against its lookup
 * list, gathers every missing or invalid field into one message and refuses to save while an
 * attachment is still uploading. Otherwise it sends the request and leaves the page on success.
 * ShowBusyIndicator keeps IsBusy and RootLayoutOpacity in step during each long operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Exposes bindable state through properties that raise OnPropertyChanged, plus commands that
    /// each build a new Command on every read.
    /// </summary>
    public class HelpDeskNewCallPageModel : BindableObject
    {

        #region Private Variables

        /// <summary>
        /// Backing fields for the bindable flags; _isBusy is always changed together with
        /// _rootLayoutOpacity through ShowBusyIndicator.
        /// </summary>
        private bool _isAttachments,_isMediaVisible,_isApplicationMandatory, _isModuleMandatory, _isProgramMandatory, _isBusy;
        /// <summary>
        /// Holds the attachments of the call being written; entries are added as local files and
        /// later replaced in place by the server's saved copy.
        /// </summary>
        private ObservableCollection<FileAttachment> _attachments = new ObservableCollection<FileAttachment>();
        private ObservableCollection<HelpdeskBase> _helpDeskCalls = new ObservableCollection<HelpdeskBase>();
        /// <summary>
        /// Every lookup list starts empty rather than null, so the FindIndex calls in SaveCommand
        /// return -1 and report the field as required instead of throwing before the lists are
        /// filled.
        /// </summary>
        private List<BaseMaster> _applicationSupport = new List<BaseMaster>(), _category = new List<BaseMaster>(), _subCategory = new List<BaseMaster>(),
            _nature = new List<BaseMaster>(), _application = new List<BaseMaster>(), _module = new List<BaseMaster>(), _program = new List<BaseMaster>();
        /// <summary>
        /// Status and Severity are both filled from the same reference-code list and told apart by
        /// their Description value.
        /// </summary>
        private List<ReferenceCodes> _status = new List<ReferenceCodes>(), _severity = new List<ReferenceCodes>();
        /// <summary>
        /// Selected display texts start empty, so string.IsNullOrEmpty in SaveCommand treats an
        /// untouched picker as missing.
        /// </summary>
        private string _supportTypeText = string.Empty, _categoryString = string.Empty, _subCategoryString = string.Empty, _statusString = string.Empty,_severityString = string.Empty,
            _natureString = string.Empty, _applicationString = string.Empty, _moduleString = string.Empty, _programString = string.Empty,
            _shortDescription = string.Empty, _detailDescription = string.Empty;
        /// <summary>
        /// 1 is fully opaque; ShowBusyIndicator drops it to 0.4 while work runs and restores it to
        /// 1 afterwards.
        /// </summary>
        private double _rootLayoutOpacity = 1;

        #endregion

        #region Constructor

        /// <summary>
        /// Sets the default selections before the lists load; the defaults only pass validation
        /// once the loaded Status and Severity lists contain entries with exactly those display
        /// names.
        /// </summary>
        public HelpDeskNewCallPageModel()
        {
            // Must equal the DisplayName of an item in Status, otherwise SaveCommand adds "Status
            // - Required" even though the picker shows a value.
            StatusString = "New";
            SeverityString = "Normal";
            // LoadLookupLists is async void, so the constructor returns before the lists are
            // filled and any failure is reported by the method's own catch.
            LoadLookupLists();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the support type, status and severity lists
        /// </summary>
        private async void LoadLookupLists()
        {
            // Any exception inside the Task.Run body is rethrown by the await and handled below,
            // which also clears the busy state left on by the failure.
            try
            {
                // The whole load runs on a background task, so the busy flags and the list setters
                // raise their change notifications from that task.
                await Task.Run(async () =>
                {
                    ShowBusyIndicator(true);
                    
                    // The LOV data is fetched only when the cache is empty; later instances of
                    // this page reuse App.LovCommonDomain without another call.
                    if(App.LovCommonDomain == null)
                    {
                        await Global.LoadLovDetails();
                    }
                   
                    // Both domains must exist; if either is still null after loading, the lists
                    // stay empty and every lookup field will fail validation on save.
                    if (App.LovCommonDomain != null && App.CGRefCommonDomain != null)
                    {
                        // The support-type choices come straight from the cached master data, so
                        // SupportTypeText must match one of their DisplayName values.
                        ApplicationSupport = App.LovCommonDomain.SupportTypeMasterLovDetails;

                        if (App.CGRefCommonDomain.ReferenceCodeDetails != null)
                        {
                            // Splits the shared reference-code list by its Description tag; a code
                            // whose tag matches neither string lands in neither list.
                            Status = App.CGRefCommonDomain.ReferenceCodeDetails.Where(c => c.Description == "T_LT_HD_HEADER.HDH_STATUS").ToList();
                            Severity = App.CGRefCommonDomain.ReferenceCodeDetails.Where(c => c.Description == "T_LT_HD_HEADER.HDH_SEVERITY").ToList();
                        }
                    }
                 
                    // Reached only when nothing above threw; the failure path clears the indicator
                    // in the catch instead.
                    ShowBusyIndicator(false);
                });
            }
            catch (Exception ex)
            {
                // Turns the indicator off first so the alert is not shown over a dimmed, busy
                // page.
                ShowBusyIndicator(false);
                await Global.CommonAlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// AttachmentHeader
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public FileAttachment AttachmentHeader(string path)
        {
            // Joins the device id with the current tick count, for example "ABC" and
            // 638000000000000000 give "ABC638000000000000000". MediaFileCommand later uses this id
            // to find which local entry the server's reply belongs to.
            string fileUniqueId = DependencyService.Get<IUtils>().GetDeviceId() + DateTime.Now.Ticks.ToString();
            // Builds a local, not-yet-uploaded attachment: Key 0 and RecordStatus.Added mark it
            // new, and Isuploading true blocks saving until the upload finishes. Both the Base64
            // text and the length come from reading the whole file into memory, so a
            // 3,000,000-byte file yields 4,000,000 Base64 characters.
            return new FileAttachment
            {
                FileName = System.IO.Path.GetFileName(path),
                FileUniqueID = fileUniqueId,
                UserCode = Preferences.Get("UserCode",string.Empty),
                Agency = Preferences.Get("UserAgency", string.Empty),
                Path = path,
                Key = 0,
                IsLocalAttachment = true,
                FileBase64String = Convert.ToBase64String(File.ReadAllBytes(path)),
                ContentLength = File.ReadAllBytes(path).Length,
                ContentType = MimeTypes.GetMimeType(path),
                RecordStatus = RecordStatus.Added,
                FileType = System.IO.Path.GetExtension(path),
                AttachmentType = "A",
                FileImage = Global.ExtensionImage(path,true),
                Isuploading=true
            };
        }

        #endregion

        #region Commands

        /// <summary>
        /// MediaFileCommand
        /// </summary>
        public Command MediaFileCommand
        {
            // Each read of this property returns a new Command wrapping the same handler.
            get
            {
                // data is the command parameter and is compared with the fixed menu labels below;
                // an unmatched label adds nothing.
                return new Command(async (data) =>
                {
                    try
                    {
                        // Camera and storage are checked together because the same handler serves
                        // every option, including document and audio picking.
                        PermissionStatus cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                        PermissionStatus storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                        // A request is made only when at least one permission is missing; when
                        // both are already granted the dialogs are skipped.
                        if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                        {
                            // On iOS a camera permission already marked Denied sends the user to
                            // the app settings page; the request below still runs afterwards.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                if (cameraStatus == PermissionStatus.Denied)
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                            }

                            // The returned dictionary holds the new status of each permission and
                            // overwrites both local values.
                            var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                            
                            cameraStatus = results[Permission.Camera];
                            storageStatus = results[Permission.Storage];
                        }

                        // Unless both permissions end up granted, nothing is added and only the
                        // finally block runs, hiding the media panel.
                        if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                        {

                                // Hides the picker panel before the camera or file picker opens.
                                IsMediaVisible = false;
                            
                                // A null parameter becomes an empty string, which matches no case
                                // and falls to default.
                                string dataselected = data?.ToString() ?? "";
                                switch (dataselected)
                                {
                                    // Needs both a camera and photo support; otherwise an alert is
                                    // shown and the handler returns before any attachment is made.
                                    case "Take a Photo":
                                        {
                                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                                            {
                                                await Application.Current.MainPage.DisplayAlert(Resx.AppResources.HelpDesk, Resx.AppResources.CameraNotAvailable, Resx.AppResources.Ok);
                                                return;
                                            }
                                            // The returned directory is where the captured photo
                                            // is moved, so the attachment points at that folder
                                            // rather than the capture's own location.
                                            string path = DependencyService.Get<IUtils>().CreateDirectoryForPictures();
                                            var file = await CrossMedia.Current.TakePhotoAsync(Global.CameraMediaOption());
                                            // A cancelled capture returns null; returning here
                                            // skips validation and upload, while finally still
                                            // hides the panel and clears the busy state.
                                            if (file == null)
                                                return;
                                            // The attachment records the path after the move,
                                            // which is also the path later deleted if the size
                                            // check fails.
                                            string _getpath = await DependencyService.Get<IUtils>().MovePictures(file.Path, path);
                                            Attachments.Add(AttachmentHeader(_getpath));
                                            // Disposed only after AttachmentHeader has read the
                                            // file's bytes through the moved path.
                                            file.Dispose();
                                            break;
                                        }
                                    case "Take a Video":
                                        {
                                            // Same checks as for photos, but using video support
                                            // instead of photo support.
                                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                                            {
                                                await Application.Current.MainPage.DisplayAlert(Resx.AppResources.HelpDesk, Resx.AppResources.CameraNotAvailable, Resx.AppResources.Ok);
                                                return;
                                            }

                                            // Videos get their own directory but go through the
                                            // same MovePictures call as photos.
                                            string path = DependencyService.Get<IUtils>().CreateDirectoryForVideos();
                                            var file = await CrossMedia.Current.TakeVideoAsync(Global.VideoOptions());
                                            if (file == null)
                                                return;
                                            string _getpath = await DependencyService.Get<IUtils>().MovePictures(file.Path, path);
                                            Attachments.Add(AttachmentHeader(_getpath));
                                            file.Dispose();
                                            break;
                                        }
                                    case "Document":
                                        {
                                            // The picker is filtered by the MIME types IUtils
                                            // returns for "Document"; a cancelled pick returns
                                            // null and exits.
                                            var filedata = await CrossFilePicker.Current.PickFile(DependencyService.Get<IUtils>().MimeTypes("Document"));
                                            if (filedata == null)
                                                return;

                                            Attachments.Add(AttachmentHeader(filedata.FilePath));
                                            break;
                                        }
                                    case "Pick a Photo":
                                        {
                                            // Without photo-picking support the user sees an alert
                                            // about missing default apps and nothing is added.
                                            if (!CrossMedia.Current.IsPickPhotoSupported)
                                            {
                                                await Application.Current.MainPage.DisplayAlert(Resx.AppResources.HelpDesk, Resx.AppResources.DefaultAppsNotAvailable, Resx.AppResources.Ok);
                                                return;
                                            }
                                            // The directory path returned here is not used; the
                                            // picked photo keeps its own path in the attachment.
                                            DependencyService.Get<IUtils>().CreateDirectoryForPictures();
                                            var file = await CrossMedia.Current.PickPhotoAsync(Global.PickMediaOptions());
                                            if (file == null)
                                                return;

                                            Attachments.Add(AttachmentHeader(file.Path));
                                            file.Dispose();
                                            break;
                                        }
                                    case "Pick a Video":
                                        {
                                            if (!CrossMedia.Current.IsPickVideoSupported)
                                            {
                                                await Application.Current.MainPage.DisplayAlert(Resx.AppResources.HelpDesk, Resx.AppResources.DefaultAppsNotAvailable, Resx.AppResources.Ok);
                                                return;
                                            }
                                            DependencyService.Get<IUtils>().CreateDirectoryForVideos();
                                            // Unlike photo picking, no options are passed to the
                                            // video picker.
                                            var file = await CrossMedia.Current.PickVideoAsync();
                                            if (file == null)
                                                return;
                                            Attachments.Add(AttachmentHeader(file.Path));
                                            file.Dispose();
                                            break;
                                        }
                                    case "Audio":
                                        {
                                            // Audio uses the file picker with the MIME types
                                            // IUtils returns for "Audio".
                                            var filedata = await CrossFilePicker.Current.PickFile(DependencyService.Get<IUtils>().MimeTypes("Audio"));
                                            if (filedata == null)
                                                return;
                                            Attachments.Add(AttachmentHeader(filedata.FilePath));
                                            break;
                                        }
                                      
                                    // An unknown label adds nothing, but the checks below still
                                    // run on whatever attachment is last in the list.
                                    default:
                                        break;
                                }
                            

                            // The checks apply to the last entry, which is the one just added by
                            // the switch above.
                            if (Attachments.Count > 0)
                            {
                                // Checks the new file's type; a rejected file is removed and the
                                // allowed types are listed, with semicolons turned into commas,
                                // for example "pdf;jpg" becomes "pdf,jpg".
                                if (Global.ValidateAttachment(Attachments[Attachments.Count - 1]))
                                {
                                    // The size sum covers every attachment, not just the new one.
                                    // With a limit of 10 and earlier files totalling 6, a new file
                                    // of 5 brings the sum to 11 and is rejected.
                                    if (Global.FileSize(Attachments.ToList()) < App.Configuration.AttachmentUploadSize)
                                    {
                                        // When offline, the entry stays in the list with
                                        // Isuploading true, so SaveCommand refuses to save until
                                        // it is removed.
                                        if (Global.HasConnectivity)
                                        {
                                            //It will upload and retrive the attachement from service and bind to Attachment object
                                            var uploadRequest =  new FileAttachmentDomain
                                            {
                                                FileAttachmentDetails = new List<FileAttachment> { Attachments[Attachments.Count - 1] },
                                                IsFromMobile = true
                                            };

                                            List<FileAttachment> savedAttachments = null;
                                            // Always true here, because the list is known to be
                                            // non-empty.
                                            IsAttachments = Attachments.Count > 0 ? true : false;

                                            // The upload sends only the newest attachment and runs
                                            // on a background task; its result is captured through
                                            // the closure.
                                            await Task.Run(async () =>
                                            {
                                                savedAttachments = await App.ServiceManager.SaveLocalAttachment(uploadRequest);
                                            });
                                           
                                            // An empty or null reply leaves the entry marked as
                                            // uploading, which keeps saving blocked.
                                            if (savedAttachments?.Count > 0)
                                            {
                                                // For Finding the index of the attachments collection
                                                var _Attachmentindex = Attachments.IndexOf(Attachments.FirstOrDefault(c => c.FileUniqueID ==
                                                      savedAttachments[0].FileUniqueID));
                                                // The entry is found by the FileUniqueID made in
                                                // AttachmentHeader, so the right item is replaced
                                                // wherever it now sits in the list.
                                                if (_Attachmentindex != -1)
                                                {
                                                    // The path is kept before the swap, because the
                                                    // server copy replaces the whole object and its own
                                                    // path and icon are overwritten.
                                                    var _path = Attachments[_Attachmentindex].Path;
                                                    // Assigning by index raises a replace notification
                                                    // on the ObservableCollection, so the bound list
                                                    // redraws that row.
                                                    Attachments[_Attachmentindex] = savedAttachments[0];
                                                    Attachments[_Attachmentindex].FileImage = Global.ExtensionImage(_path,true);
                                                    Attachments[_Attachmentindex].Path = _path;
                                                    Attachments[_Attachmentindex].IsLocalAttachment = true;
                                                    // Clearing this flag is what lets SaveCommand
                                                    // include the attachment instead of reporting an
                                                    // upload still in progress.
                                                    Attachments[_Attachmentindex].Isuploading = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            await Global.CommonAlertAsync(Resx.AppResources.Networkfailedmsg);
                                        }
                                    }
                                    else
                                    {
                                        // A file over the size limit is deleted from its path on
                                        // disk, then removed from the list; the message shows the
                                        // configured limit followed by "Mb".
                                        DependencyService.Get<IUtils>().DeleteFile(Attachments[Attachments.Count - 1].Path);
                                        Attachments.Remove(Attachments[Attachments.Count - 1]);
                                        await Global.CommonAlertAsync(Resx.AppResources.MaxAllowedFiles + " " + App.Configuration.AttachmentUploadSize.ToString() + "Mb");
                                    }
                                }
                                else
                                {
                                    // A file with an unsupported type is only removed from the
                                    // list; the file on disk is left in place.
                                    Attachments.Remove(Attachments[Attachments.Count - 1]);
                                    await Global.CommonAlertAsync(Resx.AppResources.FileNotSupportedMessage.Replace("{0}", App.Configuration.AllowedFileTypes.Replace(';',',')));
                                } 
                            }

                        }
                    }
                    catch(Exception ex)
                    {
                        // Clears the busy state and hides the panel before alerting the user to
                        // the failure.
                        ShowBusyIndicator(false);
                        IsMediaVisible = false;
                        // Iterates over a copy, so removing items does not break the loop. It
                        // drops every entry still marked as uploading, including ones left from
                        // earlier offline or failed uploads. All stops early if a Remove returns
                        // false.
                        Attachments.ToList().Where(l => l.Isuploading == true).ToList().All(i => Attachments.Remove(i));
                        await Global.CommonAlertAsync(ex.Message);
                    }
                    finally
                    {
                        // Runs after every path, including the early returns for cancelled or
                        // unavailable media, so the panel and the busy state are always reset.
                        ShowBusyIndicator(false);
                        IsMediaVisible = false;
                    }
                });
            }
        }

        /// <summary>
        /// Attachment_Show_Command
        /// </summary>
        public Command Attachment_Show_Command
        {
            get
            {
                return new Command(() =>
                {
                    // Only opens the media panel; MediaFileCommand closes it again when any option
                    // runs.
                    IsMediaVisible = true;
                });
            }
        }

        /// <summary>
        /// BackCommand
        /// </summary>
        public Command BackCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Leaves the page only when the user confirms with Ok; Cancel keeps the
                    // unsaved form open.
                    if (await App.Current.MainPage.DisplayAlert(Resx.AppResources.HelpDesk, Resx.AppResources.UnsaveDataAlert, Resx.AppResources.Ok, Resx.AppResources.Cancel))
                    {
                        await App.Current.MainPage.Navigation.PopAsync();
                    }
                });
            }
        }

        /// <summary>
        /// SaveCommand
        /// </summary>
        public Command SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // result first gathers validation messages and later holds the outcome text.
                    // Success is set only on success, so the comparison after the task tells a
                    // success apart from an error.
                    string result = string.Empty;
                    string Success = string.Empty;

                    try
                    {

                        // The build, validation and network call all run on a background task, and
                        // result and Success are filled through the closure.
                        await Task.Run(async () =>
                        {
                            ShowBusyIndicator(true);

                            Helpdesk _request = new Helpdesk();
                            HelpdeskDomain domain = new HelpdeskDomain();
                            domain.HelpdeskRequestParam = new HelpdeskRequestParam();
                            // Fixed request parameters sent with every create call from this page.
                            domain.HelpdeskRequestParam.ApplicationType = "M";
                            domain.HelpdeskRequestParam.Flag = "G";
                           
                            // An empty stored agency is sent as null rather than as an empty
                            // string.
                            _request.Agency = Preferences.Get("UserAgency", string.Empty) == string.Empty ? null : Preferences.Get("UserAgency", string.Empty);
                            _request.UserCode = Preferences.Get("UserCode", string.Empty);

                            #region Support Type

                            // Each lookup field follows the same rule: empty text, or text that
                            // matches no DisplayName in its list, adds one "<field> - <required>"
                            // line. For example, a blank support type and a blank category give
                            // two lines separated by "\n".
                            if (!string.IsNullOrEmpty(SupportTypeText))
                            {
                                int supportTypeIndex = ApplicationSupport.FindIndex(c => c.DisplayName == SupportTypeText);
                                if (supportTypeIndex != -1)
                                {
                                    _request.SupportType = ApplicationSupport[supportTypeIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.SupportType + " - " + Resx.AppResources.Required + "\n";
                                }

                            }
                            else
                            {
                                result += Resx.AppResources.SupportType + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Category

                            // Category text is matched against the Category list by display name.
                            if (!string.IsNullOrEmpty(CategoryString))
                            {
                                int categoryIndex = Category.FindIndex(c => c.DisplayName == CategoryString);
                                if (categoryIndex != -1)
                                {
                                    _request.Category = Category[categoryIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Category + " - " + Resx.AppResources.Required + "\n";
                                }

                            }

                            else
                            {
                                result += Resx.AppResources.Category + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region SubCategory

                            // Sub-category text is matched against the SubCategory list by display
                            // name.
                            if (!string.IsNullOrEmpty(SubCategoryString))
                            {
                                int subCategoryIndex = SubCategory.FindIndex(c => c.DisplayName == SubCategoryString);
                                if (subCategoryIndex != -1)
                                {
                                    _request.SubCategory = SubCategory[subCategoryIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.SubCategory + " - " + Resx.AppResources.Required + "\n";
                                }

                            }
                            else
                            {
                                result += Resx.AppResources.SubCategory + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Status

                            // Starts as "New" from the constructor, so it passes only when the
                            // loaded Status list has an entry shown as "New".
                            if (!string.IsNullOrEmpty(StatusString))
                            {

                                int statusIndex = Status.FindIndex(c => c.DisplayName == StatusString);
                                if (statusIndex != -1)
                                {
                                    _request.Status = Status[statusIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Status + " - " + Resx.AppResources.Required + "\n";
                                }
                            }
                            else
                            {
                                result += Resx.AppResources.Status + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Severity

                            // Starts as "Normal" from the constructor and is checked against the
                            // loaded Severity list the same way.
                            if (!string.IsNullOrEmpty(SeverityString))
                            {

                                int severityIndex = Severity.FindIndex(c => c.DisplayName == SeverityString);
                                if (severityIndex != -1)
                                {
                                    _request.Severity = Severity[severityIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Severity + " - " + Resx.AppResources.Required + "\n";
                                }
                            }
                            else
                            {
                                result += Resx.AppResources.Severity + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Nature

                            // A matched entry is stored as SupportNature on the request.
                            if (!string.IsNullOrEmpty(NatureString))
                            {
                                int natureIndex = Nature.FindIndex(c => c.DisplayName == NatureString);
                                if (natureIndex != -1)
                                {
                                    _request.SupportNature = Nature[natureIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Nature + " - " + Resx.AppResources.Required + "\n";
                                }
                            }
                            else
                            {
                                result += Resx.AppResources.Nature + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Application

                            // Application text is matched against the ApplicationType list, which
                            // is backed by _application.
                            if (!string.IsNullOrEmpty(ApplicationString))
                            {
                                int applicationIndex = ApplicationType.FindIndex(c => c.DisplayName == ApplicationString);
                                if (applicationIndex != -1)
                                {
                                    _request.Application = ApplicationType[applicationIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Application + " - " + Resx.AppResources.Required + "\n";
                                }
                            }
                            else
                            {
                                result += Resx.AppResources.Application + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Module

                            // Module text is matched against the Module list and is required in
                            // the same way as the fields above.
                            if (!string.IsNullOrEmpty(ModuleString))
                            {
                                int moduleIndex = Module.FindIndex(c => c.DisplayName == ModuleString);
                                if (moduleIndex != -1)
                                {
                                    _request.Module = Module[moduleIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Module + " - " + Resx.AppResources.Required + "\n";
                                }
                            }
                            else
                            {
                                result += Resx.AppResources.Module + " - " + Resx.AppResources.Required + "\n";
                            }

                            #endregion

                            #region Program

                            // Program is optional: empty text adds no message, but non-empty text
                            // that matches nothing still reports it as required.
                            if (!string.IsNullOrEmpty(ProgramString))
                            {
                                int programIndex = Program.FindIndex(c => c.DisplayName == ProgramString);
                                if (programIndex != -1)
                                {
                                    _request.Program = Program[programIndex];
                                }
                                else
                                {
                                    result += Resx.AppResources.Program + " - " + Resx.AppResources.Required + "\n";
                                }
                            }

                            #endregion

                            #region ShortDescription

                            // Up to 240 characters are accepted; 241 or more add the max-length
                            // message instead of the required one.
                            if (!string.IsNullOrEmpty(ShortDescription))
                            {
                                if (ShortDescription.Length > 240)
                                {
                                    result += Resx.AppResources.ShortDescription + " - " + Resx.AppResources.MaxLength240Character + "\n";
                                }
                                else
                                {
                                    _request.ShortDescription = ShortDescription;
                                }
                                    
                            }
                            else
                            {
                                result += Resx.AppResources.ShortDescription + " - " + Resx.AppResources.Required + "\n";
                            }
                            #endregion

                            // Fixed reference codes set on every new call from this page; the
                            // detail description is copied without any check and may be empty.
                            _request.Categorized = new ReferenceCodes() { Code = "N" };
                            _request.Description = DetailDescription;
                            _request.Occurrence = new ReferenceCodes() { Code = "F" };
                            _request.ReopenStatus = new ReferenceCodes() { Code = "N" };
                            _request.InternalStatus = new ReferenceCodes() { Code = "W" };

                            // The request travels as the single item of HelpdeskDetails with page
                            // number 0 and page size 1; HelpdeskDetail and the menu parameter are
                            // sent empty.
                            domain.HelpdeskDetail = new Helpdesk();
                            domain.HelpdeskDetails = new List<Helpdesk>();
                            domain.HelpdeskMenuParam = new HelpdeskMenuParam();
                            domain.PageNo = 0;
                            domain.PageSize = 1;

                            domain.HelpdeskDetails.Add(_request);

                            // Attachments are checked again at save time: the total must still be
                            // under the limit and none may still be uploading, otherwise a message
                            // is added and nothing is sent.
                            if (Attachments.Count > 0)
                            {
                                if (Global.FileSize(Attachments.ToList()) < App.Configuration.AttachmentUploadSize)
                                {
                                    if (!Attachments.Any(c => c.Isuploading == true))
                                    {
                                        // Sends a copy of the list, so changes to Attachments
                                        // after this point do not affect the request.
                                        domain.FileAttachmentDetails = new List<FileAttachment>(Attachments);
                                    }
                                    else
                                        result += Resx.AppResources.FileUploadMessage;

                                }
                                else
                                {
                                    result += Resx.AppResources.MaxAllowedFiles + " " + App.Configuration.AttachmentUploadSize.ToString() + "Mb";
                                }

                            }

                            //Opening up the Network Call
                            if (string.IsNullOrEmpty(result))
                            {
                                // When offline, the alert is shown here and result stays empty, so
                                // no second alert follows and the page stays open.
                                if (Global.HasConnectivity)
                                {

                                    var createResult = await App.ServiceManager.CreateHelpdeskDetails(domain);

                                    // A null response or one with no messages falls to the generic
                                    // failure text below.
                                    if (createResult != null && createResult.Messages.Count > 0)
                                    {
                                        // Information "Y" on the first message counts as success.
                                        // The first returned call's HelpdeskID is appended, for
                                        // example the success text followed by " 1234".
                                        if (createResult.Messages[0].Information == "Y")
                                        {
                                            if (createResult.MobileHelpdeskDetails.Count > 0)
                                            {
                                                var _caseID = createResult.MobileHelpdeskDetails[0].HelpdeskID;
                                                result = Success = Resx.AppResources.ServiceRequestcreatedsuccess + " " + _caseID;
                                            }
                                            else
                                            {
                                                result = Success = Resx.AppResources.ServiceRequestcreatedsuccess;
                                            }
                                        }
                                        else
                                        {
                                            // Any other first message turns the whole message list
                                            // into the error text shown to the user.
                                            result = Global.ValidateErrorString(createResult.Messages);
                                        }
                                    }
                                    else
                                    {
                                        result = Resx.AppResources.ServiceRequestcreatedunsuccess;
                                    }

                                }
                                else
                                {
                                    await Global.CommonAlertAsync(Resx.AppResources.Networkfailedmsg);
                                }
                            }

                        });

                        // Shows either the gathered validation messages, the error text or the
                        // success text, once the background task has finished.
                        if (!string.IsNullOrEmpty(result))
                        {
                            await Global.CommonAlertAsync(result);
                            // Only the exact success text leads here: the "RefreshContent"
                            // preference is set to "Y" before the page is popped.
                            if (result.Equals(Success))
                            {
                                Preferences.Set("RefreshContent", "Y");
                                await App.Current.MainPage.Navigation.PopAsync();
                            }
                        }

                        // Clears the busy state on the normal path; the catch and finally clear it
                        // again after failures.
                        ShowBusyIndicator(false);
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
                });
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set to true once an upload starts in MediaFileCommand.
        /// </summary>
        public bool IsAttachments
        {
            get { return _isAttachments; }
            set { _isAttachments = value; OnPropertyChanged("IsAttachments"); }
        }

        /// <summary>
        /// Both commands read attachments through this property, so replacing the collection
        /// changes what they check and send.
        /// </summary>
        public ObservableCollection<FileAttachment> Attachments
        {
            get { return _attachments; }
            set { _attachments = value; OnPropertyChanged("Attachments"); }
        }

        /// <summary>
        /// Controls the media picker panel: Attachment_Show_Command opens it and MediaFileCommand
        /// always closes it.
        /// </summary>
        public bool IsMediaVisible
        {
            get { return _isMediaVisible; }
            set { _isMediaVisible = value; OnPropertyChanged("IsMediaVisible"); }
        }
        public ObservableCollection<HelpdeskBase> HelpDeskCalls
        {
            get { return _helpDeskCalls; }
            set { _helpDeskCalls = value; OnPropertyChanged("HelpDeskCalls"); }
        }
        /// <summary>
        /// Support-type choices; SaveCommand matches SupportTypeText against their DisplayName
        /// values.
        /// </summary>
        public List<BaseMaster> ApplicationSupport
        {
            get { return _applicationSupport; }
            set { _applicationSupport = value; OnPropertyChanged("ApplicationSupport"); }
        }
        public List<BaseMaster> Category
        {
            get { return _category; }
            set { _category = value; OnPropertyChanged("Category"); }
        }
        public List<BaseMaster> SubCategory
        {
            get { return _subCategory; }
            set { _subCategory = value; OnPropertyChanged("SubCategory"); }
        }
        public List<BaseMaster> Nature
        {
            get { return _nature; }
            set { _nature = value; OnPropertyChanged("Nature"); }
        }
        /// <summary>
        /// Filled in LoadLookupLists; SaveCommand matches StatusString against these entries.
        /// </summary>
        public List<ReferenceCodes> Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
        /// <summary>
        /// Filled in LoadLookupLists; SaveCommand matches SeverityString against these entries.
        /// </summary>
        public List<ReferenceCodes> Severity
        {
            get { return _severity; }
            set { _severity = value; OnPropertyChanged("Severity"); }
        }
        /// <summary>
        /// The property name differs from its field _application; ApplicationString is matched
        /// against this list.
        /// </summary>
        public List<BaseMaster> ApplicationType
        {
            get { return _application; }
            set { _application = value; OnPropertyChanged("ApplicationType"); }
        }
        public List<BaseMaster> Module
        {
            get { return _module; }
            set { _module = value; OnPropertyChanged("Module"); }
        }
        public List<BaseMaster> Program
        {
            get { return _program; }
            set { _program = value; OnPropertyChanged("Program"); }
        }
        public string SupportTypeText
        {
            get { return _supportTypeText; }
            set { _supportTypeText = value; OnPropertyChanged("SupportTypeText"); }
        }
        public string CategoryString
        {
            get { return _categoryString; }
            set { _categoryString = value; OnPropertyChanged("CategoryString"); }
        }
        public string SubCategoryString
        {
            get { return _subCategoryString; }
            set { _subCategoryString = value; OnPropertyChanged("SubCategoryString"); }
        }

        /// <summary>
        /// Starts as "New" in the constructor.
        /// </summary>
        public string StatusString
        {
            get { return _statusString; }
            set { _statusString = value; OnPropertyChanged("StatusString"); }
        }

        /// <summary>
        /// Starts as "Normal" in the constructor.
        /// </summary>
        public string SeverityString
        {
            get { return _severityString; }
            set { _severityString = value; OnPropertyChanged("SeverityString"); }
        }

        public string NatureString
        {
            get { return _natureString; }
            set { _natureString = value; OnPropertyChanged("NatureString"); }
        }
        public string ApplicationString
        {
            get { return _applicationString; }
            set { _applicationString = value; OnPropertyChanged("ApplicationString"); }
        }
        public string ModuleString
        {
            get { return _moduleString; }
            set { _moduleString = value; OnPropertyChanged("ModuleString"); }
        }
        /// <summary>
        /// Optional at save time, unlike the other lookup texts.
        /// </summary>
        public string ProgramString
        {
            get { return _programString; }
            set { _programString = value; OnPropertyChanged("ProgramString"); }
        }
        /// <summary>
        /// Required at save time and limited to 240 characters.
        /// </summary>
        public string ShortDescription
        {
            get { return _shortDescription; }
            set { _shortDescription = value; OnPropertyChanged("ShortDescription"); }
        }

        /// <summary>
        /// Sent as the request's Description without any check.
        /// </summary>
        public string DetailDescription
        {
            get { return _detailDescription; }
            set { _detailDescription = value; OnPropertyChanged("DetailDescription"); }
        }

        public bool IsApplicationMandatory
        {
            get { return _isApplicationMandatory; }
            set { _isApplicationMandatory = value; OnPropertyChanged("IsApplicationMandatory"); }
        }
        public bool IsModuleMandatory
        {
            get { return _isModuleMandatory; }
            set { _isModuleMandatory = value; OnPropertyChanged("IsModuleMandatory"); }
        }
        public bool IsProgramMandatory
        {
            get { return _isProgramMandatory; }
            set { _isProgramMandatory = value; OnPropertyChanged("IsProgramMandatory"); }
        }
        /// <summary>
        /// Always set together with RootLayoutOpacity through ShowBusyIndicator.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }
        /// <summary>
        /// 0.4 while busy and 1 otherwise.
        /// </summary>
        public double RootLayoutOpacity
        {
            get { return _rootLayoutOpacity; }
            set { _rootLayoutOpacity = value; OnPropertyChanged("RootLayoutOpacity"); }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// ShowBusyIndicator
        /// </summary>
        /// <param name="value"></param>
        public void ShowBusyIndicator(bool value)
        {
            // true dims the page to 0.4 and sets IsBusy; false restores full opacity. Calling it
            // twice with the same value leaves the same state.
            if(value)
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
