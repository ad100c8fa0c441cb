/*
 * Models one help-desk ticket in two layers. HelpdeskBase holds the core fields, plus read-only
 * properties that turn those fields into strings, image file names, colours and grid sizes for a
 * Xamarin.Forms list. Helpdesk adds department, reopen, internal-status, response and on-behalf
 * details. The computed properties read only the stored fields, CreatedDate from BaseCompositePoco
 * and the static App.UserMode, and they recompute on every get, so changing Status, Severity or
 * Occurrence changes their output at once but raises no change notification. Code comparisons are
 * exact and case-sensitive, and a null object and an unknown code often fall back to different
 * results.
 */
using System;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class Helpdesk : HelpdeskBase
    {
        private BaseMaster onBehalfUser;
        /// <summary>
        /// The constructor adds nothing beyond the base call, so every field starts at its default:
        /// null for the references and for the nullable ResponseOrder.
        /// </summary>
        public Helpdesk() : base()
        {
        }
        private ReferenceCodes department;
        private ReferenceCodes reopenStatus;
        private string responseStatus;
        private decimal? responseOrder;
        private ReferenceCodes internalStatus;

        public ReferenceCodes InternalStatus { get => internalStatus; set => internalStatus = value; }
        /// <summary>
        /// ResponseOrder is decimal?, so an unset order (null) stays distinct from an order of
        /// zero.
        /// </summary>
        public decimal? ResponseOrder { get => responseOrder; set => responseOrder = value; }
        public string ResponseStatus { get => responseStatus; set => responseStatus = value; }
        public ReferenceCodes ReopenStatus { get => reopenStatus; set => reopenStatus = value; }
        public ReferenceCodes Department { get => department; set => department = value; }
        public BaseMaster OnBehalfUser { get => onBehalfUser; set => onBehalfUser = value; }
    }

    [Serializable()]
    public class HelpdeskBase : BaseCompositePoco
    {



        /// <summary>
        /// TicketNumber and HelpdeskID are separate fields, and nothing here keeps them in step.
        /// </summary>
        public string TicketNumber { get => ticketNumber; set => ticketNumber = value; }

        private string helpdeskID;
        private BaseMaster supportType;
        private BaseMaster category;
        private BaseMaster subCategory;
        private ReferenceCodes status;
        private ReferenceCodes severity;
        private BaseMaster supportNature;
        private BaseMaster module;
        private BaseMaster program;
        private string shortDescription;
        private string mobileDescription;
        private BaseMaster supportExecutive;
        private BaseMaster supportGroup;
        private ReferenceCodes occurrence;
        private BaseMaster application;
        private ReferenceCodes attachmentExist;
        private DateTime? lastActivityOn;
        private ReferenceCodes categorized;
        private DateTime? lastResponseOn;
        private BaseMaster lastResponseBy;
        private ReferenceCodes lastResponseUserType;
        private string agency;
        private BaseMaster requestUser;
        private string ticketNumber;

        public BaseMaster RequestUser { get => requestUser; set => requestUser = value; }
        public string Agency { get => agency; set => agency = value; }
        public ReferenceCodes LastResponseUserType { get => lastResponseUserType; set => lastResponseUserType = value; }
        public BaseMaster LastResponseBy { get => lastResponseBy; set => lastResponseBy = value; }
        public DateTime? LastResponseOn { get => lastResponseOn; set => lastResponseOn = value; }
        public ReferenceCodes Categorized { get => categorized; set => categorized = value; }
        public DateTime? LastActivityOn { get => lastActivityOn; set => lastActivityOn = value; }
        public ReferenceCodes AttachmentExist { get => attachmentExist; set => attachmentExist = value; }
        public string HelpdeskID { get => helpdeskID; set => helpdeskID = value; }
        public BaseMaster SupportType { get => supportType; set => supportType = value; }
        public BaseMaster Category { get => category; set => category = value; }
        public BaseMaster SubCategory { get => subCategory; set => subCategory = value; }
        public ReferenceCodes Status { get => status; set => status = value; }
        public ReferenceCodes Severity { get => severity; set => severity = value; }
        public BaseMaster SupportNature { get => supportNature; set => supportNature = value; }
        public BaseMaster Module { get => module; set => module = value; }
        public BaseMaster Program { get => program; set => program = value; }
        public string ShortDescription { get => shortDescription; set => shortDescription = value; }
        public BaseMaster SupportExecutive { get => supportExecutive; set => supportExecutive = value; }
        public BaseMaster SupportGroup { get => supportGroup; set => supportGroup = value; }

        #region Mobile UI Attributes

        /// <summary>
        /// Combines the created and last-response times. For example, created on 3 March at 09:05
        /// and answered on 4 March at 14:30 gives "03/03 09:05 - 04/03 14:30". With no response
        /// only the first part is returned, and with no CreatedDate the result is "-" even if a
        /// response time exists.
        /// </summary>
        public string HelpdeskDateTime
        {
            get
            {
                if (this.CreatedDate.HasValue)
                {
                    // In a .NET custom format string, "/" stands for the current culture's date
                    // separator, so a culture that uses "-" would print "03-03". The Replace turns
                    // that back into "03/03". The ":" likewise follows the culture's time
                    // separator.
                    if (this.LastResponseOn.HasValue)
                        return this.CreatedDate.Value.ToString("dd/MM HH:mm").Replace("-", "/") + " - " + this.LastResponseOn.Value.ToString("dd/MM HH:mm").Replace("-", "/");
                    else
                        return this.CreatedDate.Value.ToString("dd/MM HH:mm").Replace("-", "/");
                    
                }
                else
                {
                    return "-";
                }
            }
        }

        /// <summary>
        /// Formats CreatedDate alone and applies no Replace, so its date separator follows the
        /// current culture. Returns "-" when CreatedDate is null.
        /// </summary>
        public string SRCreatedDate
        {
            get
            {
                if (this.CreatedDate != null)
                {
                    return this.CreatedDate.Value.ToString("dd/MM HH:mm");
                }
                else
                {
                    return "-";
                }
            }
        }


        /// <summary>
        /// Reads the backing field directly, using the same format and the same "-" fallback as
        /// SRCreatedDate.
        /// </summary>
        public string SRResponseDate
        {
            get
            {
                if (this.lastResponseOn != null)
                {
                    return this.lastResponseOn.Value.ToString("dd/MM HH:mm");
                }
                else
                {
                    return "-";
                }
            }
        }
       
        /// <summary>
        /// The getter reshapes the stored text. CR and LF are removed without inserting spaces, so
        /// "Line one\r\nLine two" becomes "Line oneLine two ...", and " ..." is appended whatever
        /// the length. Null or empty text gives "-". The setter stores the raw value, so reading it
        /// back never returns exactly what was set.
        /// </summary>
        public string MobileDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(mobileDescription))
                {
                    return this.mobileDescription.Replace("\r", string.Empty).Replace("\n", string.Empty)+ " ...";
                }
                else
                {
                    return "-";
                }
            }
            set
            {
                mobileDescription = value;
            }
        }
        /// <summary>
        /// Maps Severity.Code to an image file name: H, L, V and M each have their own image. A
        /// null Severity or any other code gives an empty string.
        /// </summary>
        public string SeverityImage
        {
            get
            {
                if (this.Severity != null)
                {
                    if(this.Severity.Code=="H")
                    {
                        return "ic_severity_high.png";
                    }
                    else if(this.Severity.Code=="L")
                    {
                        return "ic_severity_low.png";
                    }
                    else if(this.Severity.Code=="V")
                    {
                        return "ic_severity_veryhigh.png";
                    }
                    else if(this.Severity.Code=="M")
                    {
                        return "ic_severity_normal.png";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Maps Occurrence.Code F, R and S to images, and any other code falls back to the
        /// first-occurrence image. Only a null Occurrence gives an empty string, so a missing
        /// object is the one case that shows no image.
        /// </summary>
        public string OccuranceImage
        {
            get
            {
                if (this.Occurrence != null)
                {
                    if (this.Occurrence.Code == "F")
                    {
                        return "ic_occurance_first.png";
                    }
                    else if (this.Occurrence.Code == "R")
                    {
                        return "ic_occurance_repeat.png";
                    }
                    else if(this.Occurrence.Code=="S")
                    {
                        return "ic_occurance_similar.png";
                    }
                    // Reached for every code other than F, R and S.
                    return "ic_occurance_first.png";
                }
                else
                {
                    return "";
                }
            }
        }


        
        /// <summary>
        /// Returns a hex colour string for the status, and several codes share a value: O, A, P and
        /// R give one, C and X another, N a third and H its own. A null Status and any unlisted
        /// code, including E, V and D, which StatusImage does handle, fall back to the same value
        /// as N.
        /// </summary>
        public string StatusColor
        {
            get
            {
                if(this.Status!= null)
                {
                    if(this.Status.Code=="O")
                    {
                        return "#38a00d";
                    }
                    else if(this.Status.Code=="N")
                    {
                        return "#ffc605";
                    }
                    else if(this.Status.Code=="C")
                    {
                        return "#fe0002";
                    }
                    else if(this.Status.Code=="X")
                    {
                        return "#fe0002";
                    }
                    else if(this.Status.Code=="A")
                    {
                        return "#38a00d";
                    }
                    else if(this.Status.Code=="P")
                    {
                        return "#38a00d";
                    }
                    else if(this.Status.Code=="H")
                    {
                        return "#0061c2";
                    }
                    else if (this.Status.Code == "R")
                    {
                        return "#38a00d";
                    }

                    else
                    {
                        return "#ffc605";
                    }

                }
                else
                {
                    return "#ffc605";
                }
            }
        }

        /// <summary>
        /// Maps each status code to an image file name. Unlisted codes give the open image, whereas
        /// a null Status gives the new image, so the two fallbacks differ.
        /// </summary>
        public string StatusImage
        {
            get
            {
                if (this.Status != null)
                {
                    if (this.Status.Code == "O")
                    {
                        return "ic_status_open.png";
                    }
                    else if (this.Status.Code == "N")
                    {
                        return "ic_status_new.png";
                    }
                    else if (this.Status.Code == "C")
                    {
                        return "ic_status_closed.png";
                    }
                    else if (this.Status.Code == "X")
                    {
                        return "ic_status_cancel.png";
                    }
                    else if (this.Status.Code == "A")
                    {
                        return "ic_status_userreply.png";
                    }
                    else if (this.Status.Code == "P")
                    {
                        return "ic_status_approval.png";
                    }
                    else if (this.Status.Code == "H")
                    {
                        return "ic_status_hold.png";
                    }
                    else if (this.Status.Code == "R")
                    {
                        return "ic_status_resolved.png";
                    }
                    else if(this.Status.Code=="E")
                    {
                        return "ic_status_reopen.png";
                    }
                    else if(this.Status.Code=="V")
                    {
                        return "ic_status_convertresponse.png";
                    }
                    else if (this.Status.Code == "D")
                    {
                        return "ic_status_deletemarking.png";
                    }
                    else
                    {
                        return "ic_status_open.png";
                    }
                }
                else
                {
                    return "ic_status_new.png";
                }
            }

        }

        /// <summary>
        /// Returns the status's DisplayName, or null rather than "-" when Status is null, so
        /// bindings to it must tolerate null.
        /// </summary>
        public string DisplayStatus
        {
            get
            {
                if(this.Status != null)
                {
                    return this.Status.DisplayName;
                }

                return null;
            }

        }

        /// <summary>
        /// When AttachmentExist is null, the null-conditional yields null, which never equals "Y",
        /// so the result is false. Only the exact code "Y" gives true; "y" does not.
        /// </summary>
        public bool IsAttachmentAvailable {
            get {
                if(AttachmentExist?.Code == "Y")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public BaseMaster Application { get => application; set => application = value; }
        public ReferenceCodes Occurrence { get => occurrence; set => occurrence = value; }

        /// <summary>
        /// IsLoadonDemand is a plain flag with no logic here.
        /// </summary>
        public bool IsLoadonDemand { get; set; }

        /// <summary>
        /// Shows LastResponseBy.Code, not a display name. Returns "-" when the user object is null
        /// or its code is null or empty.
        /// </summary>
        public string LastResponseByString
        {
            get
            {
                if(LastResponseBy != null)
                {
                    if(!string.IsNullOrEmpty(LastResponseBy.Code))
                    {
                        return LastResponseBy.Code;
                    }
                    else
                    {
                        return "-";
                    }
                }
                else
                {
                    return "-";
                }
            }
        }

        /// <summary>
        /// Applies the same rule as LastResponseByString to RequestUser.
        /// </summary>
        public string RequestUserString
        {
            get
            {
                if (RequestUser != null)
                {
                    if (!string.IsNullOrEmpty(RequestUser.Code))
                    {
                        return RequestUser.Code;
                    }
                    else
                    {
                        return "-";
                    }
                }
                else
                {
                    return "-";
                }
            }
        }

        /// <summary>
        /// Reads the static App.UserMode on every get, so every ticket gives the same answer and
        /// follows any later change to that value. Only "E" gives true.
        /// </summary>
        public bool IsAdminApp {
            get {
                if (App.UserMode == "E")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            } 
        }

        /// <summary>
        /// Star sizing shares space in proportion to each weight. A weight of 0 leaves the column
        /// no share, hiding it outside "E" mode, while 2 gives it twice the share of a 1* column.
        /// </summary>
        public Xamarin.Forms.GridLength AdminAppGidLength {
            get
            {
                if (IsAdminApp)
                {
                    return new Xamarin.Forms.GridLength(2, Xamarin.Forms.GridUnitType.Star);
                }
                else
                {
                    return new Xamarin.Forms.GridLength(0, Xamarin.Forms.GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Returns absolute row heights in device-independent units. Phones get 150 in "E" mode and
        /// 140 otherwise; every other idiom, tablet or desktop alike, gets 170 or 160.
        /// </summary>
        public Xamarin.Forms.GridLength CallsRowHeight
        {
            get
            {
                if(IsAdminApp)
                {
                    if(Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone)
                    {
                        return new Xamarin.Forms.GridLength(150);
                    }
                    else
                    {
                        return new Xamarin.Forms.GridLength(170);
                    }
                    
                }
                else
                {
                    if(Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone)
                    {
                        return new Xamarin.Forms.GridLength(140);
                    }
                    else
                    {
                        return new Xamarin.Forms.GridLength(160);
                    }
                }
            }
        }


        #endregion
    }
}
