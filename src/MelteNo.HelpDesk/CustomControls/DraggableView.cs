// The listing page's floating views (total-count badge, new-call button): a view the user can drag on the phone
// and put back. Dragging is the platform renderer's part, so the view itself never moves, and restoring leaves it
// where the page's own animations put it.
using System.Windows.Input;
using Xamarin.Forms;

namespace MelteNo.HelpDesk.CustomControls
{
    public class DraggableView : ContentView
    {
        /// <summary>
        /// Executing this in shared code does nothing, so no position changes from here.
        /// </summary>
        public ICommand RestorePositionCommand { get; } = new Command(() => { });
    }
}
