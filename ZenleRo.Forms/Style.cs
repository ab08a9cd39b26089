/*
 * A colour theme that raises PropertyChanged from each setter, so that views bound to it, such as
 * the navigation bar and favorites tabs, repaint when a value changes. Set copies another style
 * field by field through these setters, which is how the shared App.AppStyle instance switches
 * themes without rebinding.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public partial class Style : INotifyPropertyChanged
    {
        private Color colorBackground;

        private Color colorPrimary;

        private Color colorPrimaryDark;

        private Color colorPrimaryLight;

        private string name;
        public Color ColorBackground
        {
            get
            {
                return colorBackground;
            }

            set
            {
                colorBackground = value;
                OnPropertyChanged(nameof(ColorBackground));
            }
        }

        public Color ColorPrimary
        {
            get
            {
                return colorPrimary;
            }

            set
            {
                colorPrimary = value;
                OnPropertyChanged(nameof(ColorPrimary));
            }
        }

        public Color ColorPrimaryDark
        {
            get
            {
                return colorPrimaryDark;
            }

            set
            {
                colorPrimaryDark = value;
                OnPropertyChanged(nameof(ColorPrimaryDark));
            }
        }

        public Color ColorPrimaryLight
        {
            get
            {
                return colorPrimaryLight;
            }

            set
            {
                colorPrimaryLight = value;
                OnPropertyChanged(nameof(ColorPrimaryLight));
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips notification when no view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each assignment goes through a setter and raises its own PropertyChanged, so bound views
        /// update for every copied value.
        /// </summary>
        public void Set(Style style)
        {
            Name = style.Name;
            ColorBackground = style.ColorBackground;
            ColorPrimary = style.ColorPrimary;
            ColorPrimaryDark = style.ColorPrimaryDark;
            ColorPrimaryLight = style.ColorPrimaryLight;
            ColorContrastHigh = style.ColorContrastHigh;
            ColorContrastLow = style.ColorContrastLow;
        }
    }
}
