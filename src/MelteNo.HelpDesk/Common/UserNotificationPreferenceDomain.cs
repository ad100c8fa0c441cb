/*
 * Pairs a list of UserNotificationPreference entries with one separate entry, an application
 * string and a user type string. The list and the single entry are independent fields, so setting
 * one does not add to or change the other.
 */
using System.Collections.Generic;

namespace MelteNo.HelpDesk
{
	public class UserNotificationPreferenceDomain : BaseCompositePoco
	{
		List<UserNotificationPreference> userNotificationPreferenceDetails;

		string application;
		string userType;
		UserNotificationPreference userNotificationPreferenceDetail;

		public UserNotificationPreference UserNotificationPreferenceDetail {
			get {
				return userNotificationPreferenceDetail;
			}

			set {
				userNotificationPreferenceDetail = value;
			}
		}

		public string UserType {
			get {
				return userType;
			}

			set {
				userType = value;
			}
		}

		public string Application {
			get {
				return application;
			}

			set {
				application = value;
			}
		}

		public List<UserNotificationPreference> UserNotificationPreferenceDetails {
			get {
				return userNotificationPreferenceDetails;
			}

			set {
				userNotificationPreferenceDetails = value;
			}
		}
	}
}
