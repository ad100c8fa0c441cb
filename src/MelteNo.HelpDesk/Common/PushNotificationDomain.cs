/*
 * Wraps a single PushNotification in one property, which stays null until assigned.
 */
using System;

namespace MelteNo.HelpDesk
{
	[Serializable()]
	public class PushNotificationDomain : BaseCompositePoco
	{
		PushNotification pushNotificationDetails;

		public PushNotification PushNotificationDetails {
			get {
				return pushNotificationDetails;
			}

			set {
				pushNotificationDetails = value;
			}
		}
	}
}
