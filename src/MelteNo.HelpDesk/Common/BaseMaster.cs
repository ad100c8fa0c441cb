using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Class represents the BaseMaster entity 
    /// </summary>
    public class BaseMaster : INotifyPropertyChanged
    {
        /// <summary>
        /// Key is non-nullable and defaults to 0. KeyString is a separate store and is not kept in
        /// step with Key.
        /// </summary>
        private decimal key;
        /// <summary>
        /// This property represents Key
        /// </summary>
        public decimal Key
        {
            get { return key; }
            set
            {
                key = value;
            }
        }

        private string keyString;
        /// <summary>
        /// This property represents KeyString
        /// </summary>
        public string KeyString
        {
            get { return keyString; }
            set
            {
                keyString = value;
            }
        }

        private string code;
        /// <summary>
        /// This property represents Code
        /// </summary>
        public string Code
        {
            get { return code; }
            set
            {
                code = value;
            }
        }

        private string description;
        /// <summary>
        /// This property represents Description
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
            }
        }

        private string image;
        /// <summary>
        /// This property represents Image
        /// </summary>
        public string Image
        {
            get { return image; }
            set
            {
                image = value;
            }
        }

        /// <summary>
        /// Opacity is the only property in this class that raises PropertyChanged. Bindings to any
        /// other property here do not refresh when it changes. The default is 0.0 until set.
        /// </summary>
        private double opacity;
        /// <summary>
        /// This property represents Opacity
        /// </summary>
        public double Opacity
        {
            get { return opacity; }
            set
            {
                opacity = value;
                // This literal must match the property name. A rename that misses it leaves
                // listeners waiting for a name that is never raised.
                OnPropertyChanged("Opacity");
            }
        }

        private string displayName;
        /// <summary>
        /// This property represents DisplayName
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
            }
        }

        /// <summary>
        /// The CharValue and NumberValue slots are generic holders that this class gives no
        /// meaning. Declaring them in the order 1, 3, 2 has no effect on name-based binding.
        /// </summary>
        private string charValue1;
        /// <summary>
        /// This property represents CharValue1
        /// </summary>
        public string CharValue1
        {
            get { return charValue1; }
            set
            {
                charValue1 = value;
            }
        }

        private string charValue3;
        /// <summary>
        /// This property represents CharValue3
        /// </summary>
        public string CharValue3
        {
            get { return charValue3; }
            set
            {
                charValue3 = value;
            }
        }

        private string charValue2;
        /// <summary>
        /// This property represents CharValue2
        /// </summary>
        public string CharValue2
        {
            get { return charValue2; }
            set
            {
                charValue2 = value;
            }
        }

        /// <summary>
        /// Unlike Key, the NumberValue slots are nullable, so null can mark an unset value.
        /// </summary>
        private decimal? numberValue1;
        /// <summary>
        /// This property represents NumberValue1
        /// </summary>
        public decimal? NumberValue1
        {
            get { return numberValue1; }
            set
            {
                numberValue1 = value;
            }
        }

        private decimal? numberValue3;
        /// <summary>
        /// This property represents NumberValue3
        /// </summary>
        public decimal? NumberValue3
        {
            get { return numberValue3; }
            set
            {
                numberValue3 = value;
            }
        }

        private decimal? numberValue2;
        /// <summary>
        /// This property represents NumberValue2
        /// </summary>
        public decimal? NumberValue2
        {
            get { return numberValue2; }
            set
            {
                numberValue2 = value;
            }
        }

        /// <summary>
        /// IsAccessAllowed and IsContentVisible default to false until assigned.
        /// </summary>
        private bool isAccessAllowed;
        /// <summary>
        /// This property represents IsAccessAllowed
        /// </summary>
        public bool IsAccessAllowed
        {
            get { return isAccessAllowed; }
            set
            {
                isAccessAllowed = value;
            }
        }

        private bool isContentVisible;
        /// <summary>
        /// This property represents IsContentVisible
        /// </summary>
        public bool IsContentVisible
        {
            get { return isContentVisible; }
            set
            {
                isContentVisible = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no argument is given, CallerMemberName fills propertyName with the caller's member
        /// name. With no subscribers, nothing is raised.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, eventArgs);
            }
        }
    }
}
