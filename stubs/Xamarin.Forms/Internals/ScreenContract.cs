// Stand-in for the phone's renderer and touch screen: the contract between the console screen (Xamarin.Forms
// stand-in) and the other stand-ins (Telerik controls, Android, Essentials, plugins, OneSignal).
// The Xamarin.Forms stand-in owns the implementation in Screen.cs (partial class).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// A control that the console screen cannot read or touch from the common Forms elements alone
    /// (Telerik list views, autocompletes, drawers, popups ...). Every member has a default: implement what applies.
    /// </summary>
    public interface IScreenView
    {
        /// <summary>Its text or value for `show`; null: the screen's own default for the type.</summary>
        string ScreenText => null;
        /// <summary>The visible elements under it for `show` and for finding REFs; null: its logical children.</summary>
        IEnumerable<Element> ScreenChildren => null;
        /// <summary>List views: one view per item, realised from the item template with the item as BindingContext, numbered from 1 by `show`.</summary>
        IList<View> ScreenItems => null;
        /// <summary>`tap REF`: true when handled.</summary>
        bool ScreenTap() => false;
        /// <summary>`tap LIST N` (N from 1).</summary>
        bool ScreenTapItem(int n) => false;
        /// <summary>`type REF TEXT`: focus, set the text, unfocus.</summary>
        bool ScreenType(string text) => false;
        /// <summary>`pick REF TEXT`: a suggestion, picker item or date (yyyy-MM-dd).</summary>
        bool ScreenPick(string text) => false;
        /// <summary>`toggle REF`.</summary>
        bool ScreenToggle() => false;
        /// <summary>`refresh LIST`: pull to refresh.</summary>
        bool ScreenRefresh() => false;
        /// <summary>`more LIST`: load on demand.</summary>
        bool ScreenMore() => false;
    }

    public static partial class Screen
    {
        // Implemented in Screen.cs by the Xamarin.Forms stand-in:
        //   public static string DeviceFolder { get; }                    HELPDESK_DEVICE, default ~/.helpdesk-device (created)
        //   public static void Print(string line);                         one line on the screen (also kept for tests)
        //   public static Task<string> AlertAsync(string title, string message, params string[] buttons);
        //                                                                  a dialog; completes with the button that `answer TEXT` pressed
        //   public static Task<string> PromptAsync(string question);       prints the question; the next input line answers (empty: null)
        //   public static void Post(Action action);                        runs on the screen's main loop (Device.BeginInvokeOnMainThread)
        //   public static event Action<IDictionary<string, object>> Push;  `push KEY=VALUE ...` (values as strings)
        //   public static void Close();                                    the app closed: the run ends
    }
}
