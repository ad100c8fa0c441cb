/*
 * Groups a helpdesk ID and ticket number, two separate nullable date ranges (FromDate to ToDate
 * and UploadedFrom to UploadedTo), three ReferenceCodes statuses and a requesting user. Each
 * property is a plain get/set where null leaves a value unset. Nothing checks that either range is
 * in order.
 */
using System;

namespace MelteNo.HelpDesk
{
	public class UATQueryParam : BaseCompositePoco
	{
		string helpdeskID;
		DateTime ? fromDate;
		DateTime ? toDate;
		DateTime ? uploadedTo;
		string ticketNumber;
		ReferenceCodes testAppliedStatus;
		ReferenceCodes liveAppliedStatus;
		ReferenceCodes _UATConfirmationStatus;
		BaseMaster requestedBy;
		/// <summary>
		/// Declared last, but it is the lower end of the upload range whose upper end is
		/// uploadedTo.
		/// </summary>
		DateTime ? uploadedFrom;

		public DateTime ? UploadedFrom {
			get {
				return uploadedFrom;
			}

			set {
				uploadedFrom = value;
			}
		}

		public BaseMaster RequestedBy {
			get {
				return requestedBy;
			}

			set {
				requestedBy = value;
			}
		}

		public ReferenceCodes UATConfirmationStatus {
			get {
				return _UATConfirmationStatus;
			}

			set {
				_UATConfirmationStatus = value;
			}
		}

		public ReferenceCodes LiveAppliedStatus {
			get {
				return liveAppliedStatus;
			}

			set {
				liveAppliedStatus = value;
			}
		}

		public ReferenceCodes TestAppliedStatus {
			get {
				return testAppliedStatus;
			}

			set {
				testAppliedStatus = value;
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

		public DateTime ? UploadedTo {
			get {
				return uploadedTo;
			}

			set {
				uploadedTo = value;
			}
		}

		/// <summary>
		/// ToDate and FromDate are returned exactly as stored, with no time-of-day adjustment.
		/// </summary>
		public DateTime ? ToDate {
			get {
				return toDate;
			}

			set {
				toDate = value;
			}
		}

		public DateTime ? FromDate {
			get {
				return fromDate;
			}

			set {
				fromDate = value;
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
	}
}
