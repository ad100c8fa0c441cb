/*
 * Holds one helpdesk response along with display values derived from it on every read. Stored
 * values go through plain properties. UserTypeName, UserTypeImage, ResponseDateTimeString,
 * DetailDescription, IsAttachmentAvailable, ResponseReadReplyImage and the two colour properties
 * turn codes and flags into text, image names and colour strings. Code checks use ?. and then
 * compare with a string, so a null ReferenceCodes never throws. Only the ReadStatus and
 * ResponseReadReplyImage setters call OnPropertyChanged.
 */
using System;
using MelteNo.HelpDesk.Resx;

namespace MelteNo.HelpDesk
{
	[Serializable]
	public class HelpdeskResponseBase : BaseCompositePoco
	{
		ReferenceCodes responseType;
		decimal helpdeskKey;
		string shortDescription;
		DateTime responseDate;
		DateTime responseEndDate;
		DateTime responseStartDate;
		ReferenceCodes responseMode;
		string mobileShortDescription;
		decimal? responseDuration;
		string helpdeskID;
		string responseTo;
		string userExecutive;
		bool isResponseChecked;
		ReferenceCodes attachmentExist;
		ReferenceCodes userType;
		ReferenceCodes requestType;
		ReferenceCodes priorityStatus;
		ReferenceCodes readStatus;
		ReferenceCodes responseUser;
		string ticketNumber;

		/// <summary>
		/// Defaults to false, so both colour properties return their first value until
		/// ISNewResponse is set.
		/// </summary>
		bool iSNewResponse;

		string responseReadReplyImage;

		public ReferenceCodes ResponseUser {
			get {
				return responseUser;
			}

			set {
				responseUser = value;
			}
		}

		public ReferenceCodes ReadStatus {
			get {
				return readStatus;
			}

			set {
				readStatus = value;
				OnPropertyChanged("ReadStatus");
			}
		}

		public ReferenceCodes PriorityStatus {
			get {
				return priorityStatus;
			}

			set {
				priorityStatus = value;
			}
		}

		public ReferenceCodes RequestType {
			get {
				return requestType;
			}

			set {
				requestType = value;
			}
		}


		public ReferenceCodes UserType {
			get {
				return userType;
			}

			set {
				userType = value;
			}
		}

		public ReferenceCodes AttachmentExist {
			get {
				return attachmentExist;
			}

			set {
				attachmentExist = value;
			}
		}

		public bool IsResponseChecked {
			get {
				return isResponseChecked;
			}

			set {
				isResponseChecked = value;
			}
		}

		public string UserExecutive {
			get {
				return userExecutive;
			}

			set {
				userExecutive = value;
			}
		}

		public string ResponseTo {
			get {
				return responseTo;
			}

			set {
				responseTo = value;
			}
		}

		public string HelpdeskID {
			get {
				return helpdeskID;
			}

			set {
				helpdeskID = value;
			}
		}

		public ReferenceCodes ResponseType {
			get {
				return responseType;
			}

			set {
				responseType = value;
			}
		}

		public decimal HelpdeskKey {
			get {
				return helpdeskKey;
			}

			set {
				helpdeskKey = value;
			}
		}

		public string ShortDescription {
			get {
				return shortDescription;
			}

			set {
				shortDescription = value;
			}
		}

		public DateTime ResponseDate {
			get {
				return responseDate;
			}

			set {
				responseDate = value;
			}
		}

		public DateTime ResponseEndDate {
			get {
				return responseEndDate;
			}

			set {
				responseEndDate = value;
			}
		}

		public DateTime ResponseStartDate {
			get {
				return responseStartDate;
			}

			set {
				responseStartDate = value;
			}
		}

		public ReferenceCodes ResponseMode {
			get {
				return responseMode;
			}

			set {
				responseMode = value;
			}
		}

		public string MobileShortDescription {
			get {
				return mobileShortDescription;
			}

			set {
				mobileShortDescription = value;
			}
		}

		public decimal? ResponseDuration {
			get {
				return responseDuration;
			}

			set {
				responseDuration = value;
			}
		}

		public string TicketNumber {
			get {
				return ticketNumber;
			}

			set {
				ticketNumber = value;
			}
		}

		public string UserTypeName {
			get {
				var userTypeName = string.Empty;

				// Code comes from ReferenceCodes' base type. A null UserType, or any code other
				// than U or E, leaves the empty string; Code "E" gives the AppResources.Executive
				// text.
				if (UserType?.Code == "U")
					userTypeName = AppResources.User;
				if (UserType?.Code == "E")
					userTypeName = AppResources.Executive;

				return userTypeName;
			}
		}

		public string UserTypeImage {
			get {
				// Starts from the user image, so only code E changes the result; the U branch
				// yields the same name as the default.
				var userTypeImage = "ic_user.png";

				if (UserType?.Code == "U")
					userTypeImage = "ic_user.png";
				if (UserType?.Code == "E")
					userTypeImage = "ic_executive.png";

				return userTypeImage;
			}
		}

		public string ResponseDateTimeString {
			get {
				// Custom format giving two-digit day and month, then 24-hour hours and minutes,
				// with no year; the / is replaced by the current culture's date separator.
				return ResponseDate.ToString("dd/MM HH:mm");
			}
		}

		public string DetailDescription {
			get {
				var detailDescription = string.Empty;

				// Description is inherited. Null or empty gives the empty string, and text of up
				// to 20 characters is returned whole. A 25-character text is cut to its first 20,
				// with no ellipsis added.
				if (!string.IsNullOrEmpty(Description)) {
					if (Description.Length > 20)
						detailDescription = Description.Substring(0, 20);
					else
						detailDescription = Description;
				}

				return detailDescription;
			}
		}

		public bool IsAttachmentAvailable {
			get {
				var isAttachmentAvailable = false;

				// A null AttachmentExist makes the left side null, which is not equal to "Y", so
				// the result stays false.
				if (AttachmentExist?.Code == "Y") 
					isAttachmentAvailable = true;

				return isAttachmentAvailable;
			}
		}

		public string ResponseReadReplyImage {
			get {
				// Mode M or A combined with read status U or R selects one of four image names.
				// Any other pair, including a null code object, yields the empty string. The
				// result is written to the backing field on every read, so a value assigned
				// through the setter is replaced at the next read.
				if (ResponseMode?.Code == "M" && ReadStatus?.Code == "U")
					responseReadReplyImage = "ic_manualmail_unread.png";
				else if (ResponseMode?.Code == "M" && ReadStatus?.Code == "R")
					responseReadReplyImage = "ic_manualmail_read.png";
				else if (ResponseMode?.Code == "A" && ReadStatus?.Code == "U")
					responseReadReplyImage = "ic_automail_unread.png";
				else if (ResponseMode?.Code == "A" && ReadStatus?.Code == "R")
					responseReadReplyImage = "ic_automail_read.png";
				else
					responseReadReplyImage = string.Empty;
				return responseReadReplyImage;
			}
			set {
				responseReadReplyImage = value;
				OnPropertyChanged("ResponseReadReplyImage");
			}
		}

		public bool ISNewResponse {
			get {
				return iSNewResponse;
			}

			set {
				iSNewResponse = value;
			}
		}

		public string ResponseSubAreaColor {
			get {
				var responseSubAreaColor = "#E4F2FF";

				// New responses get the second colour string and all others keep the first;
				// ResponseMainAreaColor below follows the same rule.
				if (ISNewResponse)
					responseSubAreaColor = "#F1F6F0";

				return responseSubAreaColor;
			}
		}

		public string ResponseMainAreaColor {
			get {
				var responseMainAreaColor = "#FFFFFF";

				if (ISNewResponse)
					responseMainAreaColor = "#FFFDF0";

				return responseMainAreaColor;
			}
		}
	}
}
