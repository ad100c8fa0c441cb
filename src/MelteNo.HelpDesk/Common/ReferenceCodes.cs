/*
 * Holds six plain strings: domain, low value, high value, abbreviation, meaning and DB usage, with
 * no checks between them. The Code that HelpdeskResponseBase compares against is not declared
 * here, so it comes from the base type.
 */
namespace MelteNo.HelpDesk
{
	public class ReferenceCodes : BaseCompositePoco
	{
		string domain;
		string lowValue;
		string highValue;
		string abbrevation;
		string meaning;
		string dbUsage;

		public string Domain {
			get {
				return domain;
			}

			set {
				domain = value;
			}
		}

		public string LowValue {
			get {
				return lowValue;
			}

			set {
				lowValue = value;
			}
		}

		public string HighValue {
			get {
				return highValue;
			}

			set {
				highValue = value;
			}
		}

		public string Abbrevation {
			get {
				return abbrevation;
			}

			set {
				abbrevation = value;
			}
		}

		public string Meaning {
			get {
				return meaning;
			}

			set {
				meaning = value;
			}
		}

		public string DBUsage {
			get {
				return dbUsage;
			}

			set {
				dbUsage = value;
			}
		}
	}
}
