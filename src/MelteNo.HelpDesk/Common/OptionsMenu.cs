/*
 * Represents one options-menu entry with an image name, a label and an opacity that notifies
 * bindings when it changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelteNo.HelpDesk
{
    public class OptionsMenu : INotifyPropertyChanged
    {
        /// <summary>
        /// Writing this public field directly skips the property setter, so no notification is
        /// raised.
        /// </summary>
        public double _opacity;
        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                // CallerMemberName fills in "Opacity". The event fires on every set, even when the
                // value is unchanged.
                OnPropertyChanged();
            }
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                var eventArgs = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Image and Name raise no PropertyChanged, so bound views do not refresh if they change
        /// after binding.
        /// </summary>
        public string Image { get; set; }
        public string Name { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
