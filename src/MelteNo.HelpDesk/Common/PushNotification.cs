/*
 * Holds a flat record of client, device and application details, a user tag and password, locale
 * settings, counters, timestamps and free-form tags. Every property is a plain get/set over its
 * own field, with no conversion, so values travel exactly as assigned. Most numeric fields are
 * nullable, so a value can stay absent rather than read as zero. CreatedAt and LastActive are
 * ints, while TimeStamp is a nullable DateTime.
 */
using System;

namespace MelteNo.HelpDesk
{
	/// <summary>
	/// Tags is typed object, so whatever runtime type is assigned to it must itself be
	/// serializable, or binary serialization throws.
	/// </summary>
	[Serializable()]
	public class PushNotification : BaseCompositePoco
	{
		string userPassword;
		string userTag;
		string language;
		string timeZone;
		DateTime ? timeStamp;
		string applicationMode;
		string applicationName;
		string applicationModule;
		string clientIp;
		string osVersion;
		string browserVersion;
		string deviceType;
		string activeStatus;
		string deviceVersion;
		string clientId;
		string id;
		string identifier;
		int ? sessionCount;
		string gameVersion;
		string deviceModel;
		string adId;
		/// <summary>
		/// Typed object, so any value fits; readers must cast it back to the type the writer
		/// stored.
		/// </summary>
		object tags;
		/// <summary>
		/// The nullable ints (SessionCount, LastActive, Playtime, CreatedAt, BadgeCount) keep null
		/// distinct from 0.
		/// </summary>
		int ? lastActive;
		int ? playtime;
		decimal ? amountSpent;
		int ? createdAt;
		/// <summary>
		/// A plain bool, so unlike the nullable counters it cannot be absent and reads false until
		/// set.
		/// </summary>
		bool invalidIdentifier;
		int ? badgeCount;
		string sdk;
		string testType;
		string externalUseId;

		public string ClientID {
			get {
				return clientId;
			}

			set {
				clientId = value;
			}
		}

		public string DeviceVersion {
			get {
				return deviceVersion;
			}

			set {
				deviceVersion = value;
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

		public string DeviceType {
			get {
				return deviceType;
			}

			set {
				deviceType = value;
			}
		}

		public string BrowserVersion {
			get {
				return browserVersion;
			}

			set {
				browserVersion = value;
			}
		}

		public string OSVersion {
			get {
				return osVersion;
			}

			set {
				osVersion = value;
			}
		}

		public string ClientIp {
			get {
				return clientIp;
			}

			set {
				clientIp = value;
			}
		}

		public string ApplicationModule {
			get {
				return applicationModule;
			}

			set {
				applicationModule = value;
			}
		}

		public string ApplicationName {
			get {
				return applicationName;
			}

			set {
				applicationName = value;
			}
		}

		public string ApplicationMode {
			get {
				return applicationMode;
			}

			set {
				applicationMode = value;
			}
		}

		public DateTime ? TimeStamp {
			get {
				return timeStamp;
			}

			set {
				timeStamp = value;
			}
		}

		public string TimeZone {
			get {
				return timeZone;
			}

			set {
				timeZone = value;
			}
		}

		public string Language {
			get {
				return language;
			}

			set {
				language = value;
			}
		}

		public string UserTag {
			get {
				return userTag;
			}

			set {
				userTag = value;
			}
		}

		public string UserPassword {
			get {
				return userPassword;
			}

			set {
				userPassword = value;
			}
		}

		public string Id {
			get {
				return id;
			}

			set {
				id = value;
			}
		}

		public string Identifier {
			get {
				return identifier;
			}

			set {
				identifier = value;
			}
		}

		public int ? SessionCount {
			get {
				return sessionCount;
			}

			set {
				sessionCount = value;
			}
		}

		public string GameVersion {
			get {
				return gameVersion;
			}

			set {
				gameVersion = value;
			}
		}

		public string DeviceModel {
			get {
				return deviceModel;
			}

			set {
				deviceModel = value;
			}
		}

		public string AdId {
			get {
				return adId;
			}

			set {
				adId = value;
			}
		}

		public object Tags {
			get {
				return tags;
			}

			set {
				tags = value;
			}
		}

		public int ? LastActive {
			get {
				return lastActive;
			}

			set {
				lastActive = value;
			}
		}

		public int ? Playtime {
			get {
				return playtime;
			}

			set {
				playtime = value;
			}
		}

		/// <summary>
		/// The only non-integer numeric field here; nullable, so an unset amount stays null rather
		/// than 0.
		/// </summary>
		public decimal ? AmountSpent {
			get {
				return amountSpent;
			}

			set {
				amountSpent = value;
			}
		}

		/// <summary>
		/// Stored as a plain nullable int, so any time it holds is a number whose unit this class
		/// does not define.
		/// </summary>
		public int ? CreatedAt {
			get {
				return createdAt;
			}

			set {
				createdAt = value;
			}
		}

		public bool InvalidIdentifier {
			get {
				return invalidIdentifier;
			}

			set {
				invalidIdentifier = value;
			}
		}

		public int ? BadgeCount {
			get {
				return badgeCount;
			}

			set {
				badgeCount = value;
			}
		}

		public string Sdk {
			get {
				return sdk;
			}

			set {
				sdk = value;
			}
		}

		public string TestType {
			get {
				return testType;
			}

			set {
				testType = value;
			}
		}

		public string ExternalUseId {
			get {
				return externalUseId;
			}

			set {
				externalUseId = value;
			}
		}
	}
}
