/*
 * Extends HelpdeskResponseBase with three more plain get/set values: a ReferenceCodes source, a
 * description text and an older response key, none of which calls OnPropertyChanged.
 */
using System;

namespace MelteNo.HelpDesk
{
	[Serializable()]
	public class HelpdeskResponse : HelpdeskResponseBase
	{
		ReferenceCodes responseSource;
		string descriptionText;
		decimal oldResponseKey;

		public decimal OldResponseKey {
			get {
				return oldResponseKey;
			}

			set {
				oldResponseKey = value;
			}
		}

		public ReferenceCodes ResponseSource {
			get {
				return responseSource;
			}

			set {
				responseSource = value;
			}
		}

		public string DescriptionText {
			get {
				return descriptionText;
			}

			set {
				descriptionText = value;
			}
		}
	}
}
