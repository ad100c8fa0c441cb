// Stand-in for Com.OneSignal (push notifications): this device's player id is made once and kept in the device
// folder, as is an unsubscription (SetSubscription(false): no more notifications); a notification is the screen's
// `push KEY=VALUE ...`, or the "onesignalData" extra (a JSON object) of the intent that launched the app, handed to
// the opened handler when EndInit runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Com.OneSignal.Abstractions;
using Xamarin.Forms.Internals;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { Notification = 2 }

    public class OSNotificationPayload
    {
        public Dictionary<string, object> additionalData;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification;
    }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public interface IOneSignal
    {
        OneSignal.Builder StartInit(string appID);
        void IdsAvailable(IdsAvailableCallback idsAvailable);
        void SetSubscription(bool enable);
    }
}

namespace Com.OneSignal
{
    public class OneSignal : IOneSignal
    {
        public static IOneSignal Current { get; } = new OneSignal();

        Builder builder;
        static string Unsubscribed => Path.Combine(Screen.DeviceFolder, "onesignal-unsubscribed");

        OneSignal() { }

        public Builder StartInit(string appID) => builder = new Builder(this, appID);

        public void IdsAvailable(IdsAvailableCallback idsAvailable)
        {
            var file = Path.Combine(Screen.DeviceFolder, "onesignal-player-id");
            if (!File.Exists(file))
                File.WriteAllText(file, Guid.NewGuid().ToString());
            // The push token is always null in this stub; OneSignal passes the device's token once
            // it has one.
            idsAvailable(File.ReadAllText(file).Trim(), null);
        }

        public void SetSubscription(bool enable)
        {
            if (enable) File.Delete(Unsubscribed); else File.WriteAllText(Unsubscribed, "");
        }

        void OnPush(IDictionary<string, object> data)
        {
            if (!File.Exists(Unsubscribed)) Deliver(data, true);
        }

        void Deliver(IDictionary<string, object> data, bool received)
        {
            var notification = new OSNotification { payload = new OSNotificationPayload { additionalData = new Dictionary<string, object>(data) } };
            if (received) builder.received?.Invoke(notification);
            // Every delivered notification also counts as opened here; OneSignal calls the opened
            // handler only when the user taps the notification.
            builder.opened?.Invoke(new OSNotificationOpenedResult { notification = notification });
        }

        public class Builder
        {
            readonly OneSignal owner;
            internal NotificationOpened opened;
            internal NotificationReceived received;

            internal Builder(OneSignal owner, string appID) { this.owner = owner; }

            /// <summary>
            /// The display option is ignored in this stub; OneSignal uses it to choose how a
            /// notification shows while the app is open.
            /// </summary>
            public Builder InFocusDisplaying(OSInFocusDisplayOption display) => this;
            public Builder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }
            public Builder HandleNotificationReceived(NotificationReceived handler) { received = handler; return this; }

            public void EndInit()
            {
                Screen.Push -= owner.OnPush;
                Screen.Push += owner.OnPush;
                var launch = Android.App.ActivityThread.CurrentActivity?.Intent?.GetStringExtra("onesignalData");
                if (launch != null)
                    owner.Deliver(JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(launch).ToDictionary(p => p.Key, p => (object)p.Value.ToString()), false);
            }
        }
    }
}
