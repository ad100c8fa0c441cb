/*
 * Carries the criteria for one helpdesk lookup as a mutable set of values. It holds identity
 * values such as HelpdeskID, HelpdeskKey and TicketNumber, single choices held as one BaseMaster
 * or ReferenceCodes, and multi-valued choices held as lists of them. It also holds an optional
 * FromDate to ToDate range and keys for attachments and responses. Every property is a plain
 * get/set over its own field, with no validation and no link between properties. A caller fills in
 * only what it needs and the rest keep their defaults: null for references and nullable dates, 0
 * for the decimal keys and false for IsFromAdvancedSearch.
 */
using System;
using System.Collections.Generic;

namespace MelteNo.HelpDesk
{
	/// <summary>
	/// The attribute is not inherited, so it marks only this class for runtime serialization and
	/// any subclass needs its own.
	/// </summary>
	[Serializable()]
	public class HelpdeskRequestParam : BaseCompositePoco
	{
		string helpdeskID;
		string agency;
		/// <summary>
		/// List-valued fields like this one let a single request hold several selected values. The
		/// setter stores the caller's list reference as is, so later changes to that list show
		/// through the property.
		/// </summary>
		List<BaseMaster> requestUser;
		BaseMaster onBehalfUser;
		ReferenceCodes department;
		BaseMaster supportType;
		List<BaseMaster> category;
		List<BaseMaster> subCategory;
		List<BaseMaster> supportNature;
		List<ReferenceCodes> severity;
		List<ReferenceCodes> occurrence;
		BaseMaster application;
		BaseMaster module;
		BaseMaster program;
		List<BaseMaster> supportGroup;
		List<BaseMaster> supportExecutive;
		List<ReferenceCodes> status;
		ReferenceCodes reopenStatus;
		/// <summary>
		/// The decimal keys default to 0 when unset, so an unset key and an explicit 0 read the
		/// same.
		/// </summary>
		decimal helpdeskKey;
		string applicationType;
		/// <summary>
		/// Nullable, so either end of the range can be left null; nothing in this class checks that
		/// FromDate precedes ToDate.
		/// </summary>
		DateTime ? fromDate;
		DateTime ? toDate;
		string flag;
		string responseStatus;
		string shortDescription;
		string ticketNumber;
		/// <summary>
		/// GroupBy, Categorized, SearchBasedOn, ReminderStatus and ReopenStatus are single
		/// ReferenceCodes values, not lists, so each holds at most one selection.
		/// </summary>
		ReferenceCodes groupBy;
		string attachmentType;
		decimal attachmentKey;
		decimal responseKey;
		string currentUser;
		string queryMode;
		ReferenceCodes categorized;
		string moduleType;
		/// <summary>
		/// Defaults to false; no property in this class reads it or sets it from other values.
		/// </summary>
		bool isFromAdvancedSearch;
		ReferenceCodes reminderStatus;
		string followupRequired;
		ReferenceCodes searchBasedOn;

		public ReferenceCodes SearchBasedOn {
			get {
				return searchBasedOn;
			}

			set {
				searchBasedOn = value;
			}
		}

		public string FollowupRequired {
			get {
				return followupRequired;
			}

			set {
				followupRequired = value;
			}
		}

		public ReferenceCodes ReminderStatus {
			get {
				return reminderStatus;
			}

			set {
				reminderStatus = value;
			}
		}

		public bool IsFromAdvancedSearch {
			get {
				return isFromAdvancedSearch;
			}

			set {
				isFromAdvancedSearch = value;
			}
		}

		public string ModuleType {
			get {
				return moduleType;
			}

			set {
				moduleType = value;
			}
		}

		public ReferenceCodes Categorized {
			get {
				return categorized;
			}

			set {
				categorized = value;
			}
		}

		public string QueryMode {
			get {
				return queryMode;
			}

			set {
				queryMode = value;
			}
		}

		public string CurrentUser {
			get {
				return currentUser;
			}

			set {
				currentUser = value;
			}
		}

		public ReferenceCodes GroupBy {
			get {
				return groupBy;
			}

			set {
				groupBy = value;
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

		public string ShortDescription {
			get {
				return shortDescription;
			}

			set {
				shortDescription = value;
			}
		}

		public ReferenceCodes ReopenStatus {
			get {
				return reopenStatus;
			}

			set {
				reopenStatus = value;
			}
		}

		public List<ReferenceCodes> Status {
			get {
				return status;
			}

			set {
				status = value;
			}
		}

		public List<BaseMaster> SupportExecutive {
			get {
				return supportExecutive;
			}

			set {
				supportExecutive = value;
			}
		}

		public List<BaseMaster> SupportGroup {
			get {
				return supportGroup;
			}

			set {
				supportGroup = value;
			}
		}

		public BaseMaster Program {
			get {
				return program;
			}

			set {
				program = value;
			}
		}

		public BaseMaster Module {
			get {
				return module;
			}

			set {
				module = value;
			}
		}

		public BaseMaster Application {
			get {
				return application;
			}

			set {
				application = value;
			}
		}

		public List<ReferenceCodes> Occurrence {
			get {
				return occurrence;
			}

			set {
				occurrence = value;
			}
		}

		public List<ReferenceCodes> Severity {
			get {
				return severity;
			}

			set {
				severity = value;
			}
		}

		public List<BaseMaster> SupportNature {
			get {
				return supportNature;
			}

			set {
				supportNature = value;
			}
		}

		public List<BaseMaster> SubCategory {
			get {
				return subCategory;
			}

			set {
				subCategory = value;
			}
		}

		public List<BaseMaster> Category {
			get {
				return category;
			}

			set {
				category = value;
			}
		}

		public BaseMaster SupportType {
			get {
				return supportType;
			}

			set {
				supportType = value;
			}
		}

		public ReferenceCodes Department {
			get {
				return department;
			}

			set {
				department = value;
			}
		}

		public BaseMaster OnBehalfUser {
			get {
				return onBehalfUser;
			}

			set {
				onBehalfUser = value;
			}
		}

		public List<BaseMaster> RequestUser {
			get {
				return requestUser;
			}

			set {
				requestUser = value;
			}
		}

		public string Agency {
			get {
				return agency;
			}

			set {
				agency = value;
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

		/// <summary>
		/// Held separately from the string HelpdeskID; this class does not keep the two in step.
		/// </summary>
		public decimal HelpdeskKey {
			get {
				return helpdeskKey;
			}

			set {
				helpdeskKey = value;
			}
		}

		public string ApplicationType {
			get {
				return applicationType;
			}

			set {
				applicationType = value;
			}
		}

		/// <summary>
		/// Returned exactly as stored, with no time-of-day adjustment to the end of the range.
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

		public string Flag {
			get {
				return flag;
			}

			set {
				flag = value;
			}
		}

		public string ResponseStatus {
			get {
				return responseStatus;
			}

			set {
				responseStatus = value;
			}
		}

		public string AttachmentType {
			get {
				return attachmentType;
			}

			set {
				attachmentType = value;
			}
		}

		public decimal AttachmentKey {
			get {
				return attachmentKey;
			}

			set {
				attachmentKey = value;
			}
		}

		public decimal ResponseKey {
			get {
				return responseKey;
			}

			set {
				responseKey = value;
			}
		}
	}
}
