/*
 * Holds one selection per classification level as a single BaseMaster or ReferenceCodes, not a
 * list. The levels are support type, category, subcategory, support nature, application, module,
 * program, severity, occurrence, agency, request user, support group and support executive. Two
 * boolean flags sit alongside them. Agency and RequestUser are objects here, whereas
 * HelpdeskRequestParam uses a string and a list for them. Every member is a plain get/set with no
 * checks, and no relationship between levels is enforced, so a category need not match its
 * subcategory.
 */
namespace MelteNo.HelpDesk
{
	public class MenuCategoryInfo : BaseCompositePoco
	{
		BaseMaster supportType;
		BaseMaster category;
		BaseMaster subCategory;
		BaseMaster supportNature;
		BaseMaster application;
		BaseMaster module;
		BaseMaster program;
		ReferenceCodes severity;
		ReferenceCodes occurrence;
		BaseMaster agency;
		BaseMaster requestUser;
		/// <summary>
		/// Both flags default to false until set.
		/// </summary>
		bool isConvertToSRMChecked;
		bool isAutoResponse;
		BaseMaster supportGroup;
		BaseMaster supportExecutive;

		public BaseMaster SupportGroup {
			get {
				return supportGroup;
			}

			set {
				supportGroup = value;
			}
		}

		public BaseMaster SupportExecutive {
			get {
				return supportExecutive;
			}

			set {
				supportExecutive = value;
			}
		}

		public bool IsAutoResponse {
			get {
				return isAutoResponse;
			}

			set {
				isAutoResponse = value;
			}
		}

		public bool IsConvertToSRMChecked {
			get {
				return isConvertToSRMChecked;
			}

			set {
				isConvertToSRMChecked = value;
			}
		}

		public BaseMaster RequestUser {
			get {
				return requestUser;
			}

			set {
				requestUser = value;
			}
		}

		public BaseMaster Agency {
			get {
				return agency;
			}

			set {
				agency = value;
			}
		}

		public ReferenceCodes Occurrence {
			get {
				return occurrence;
			}

			set {
				occurrence = value;
			}
		}

		public ReferenceCodes Severity {
			get {
				return severity;
			}

			set {
				severity = value;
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

		public BaseMaster SupportNature {
			get {
				return supportNature;
			}

			set {
				supportNature = value;
			}
		}

		public BaseMaster SubCategory {
			get {
				return subCategory;
			}

			set {
				subCategory = value;
			}
		}

		public BaseMaster Category {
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
	}
}
