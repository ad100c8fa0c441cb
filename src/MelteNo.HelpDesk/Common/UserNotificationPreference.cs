/*
 * Holds one notification preference entry: a key, two descriptions, application, module and
 * submodule names, and web, mobile, email and active settings as strings, plus two booleans. The
 * channel settings are strings while IsNotificationEnabled and IsModifyAllowed are bools. Nothing
 * in the class derives one from the other, so whoever fills it must keep them consistent.
 */
namespace MelteNo.HelpDesk
{
	public class UserNotificationPreference : BaseCompositePoco
	{
		/// <summary>
		/// A string key, unlike the decimal keys in HelpdeskRequestParam.
		/// </summary>
		string notificationKey;
		string notificationDescription;
		string pushNotificationWeb;
		string pushNotificationMobile;
		string emailAlertStatus;
		string activeStatus;
		string application;
		string module;
		/// <summary>
		/// Both booleans default to false until set.
		/// </summary>
		bool isModifyAllowed;
		bool isNotificationEnabled;
		string subModule;
		string activityDescription;

		public bool IsModifyAllowed {
			get {
				return isModifyAllowed;
			}

			set {
				isModifyAllowed = value;
			}
		}

		public string Module {
			get {
				return module;
			}

			set {
				module = value;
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

		public string ActiveStatus {
			get {
				return activeStatus;
			}

			set {
				activeStatus = value;
			}
		}

		public string EmailAlertStatus {
			get {
				return emailAlertStatus;
			}

			set {
				emailAlertStatus = value;
			}
		}

		public string PushNotificationMobile {
			get {
				return pushNotificationMobile;
			}

			set {
				pushNotificationMobile = value;
			}
		}

		public string PushNotificationWeb {
			get {
				return pushNotificationWeb;
			}

			set {
				pushNotificationWeb = value;
			}
		}

		public string NotificationDescription {
			get {
				return notificationDescription;
			}

			set {
				notificationDescription = value;
			}
		}

		public string NotificationKey {
			get {
				return notificationKey;
			}

			set {
				notificationKey = value;
			}
		}

		public bool IsNotificationEnabled {
			get {
				return isNotificationEnabled;
			}

			set {
				isNotificationEnabled = value;
			}
		}

		public string SubModule {
			get {
				return subModule;
			}

			set {
				subModule = value;
			}
		}

		public string ActivityDescription {
			get {
				return activityDescription;
			}

			set {
				activityDescription = value;
			}
		}
	}
}
