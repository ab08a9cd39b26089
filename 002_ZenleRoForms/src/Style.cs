using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class Style
    {
        public Color ColorBackground = Color.White;
        public Color ColorPrimary;
        public Color ColorPrimaryDark;
        public Color ColorContrastHigh;
        public Color ColorContrastLow;

        /// <summary>
        /// Copies the values rather than replacing the object, so bindings whose source is this
        /// instance see the new colours.
        /// </summary>
        public void Set(Style style)
        {
            ColorBackground = style.ColorBackground;
            ColorPrimary = style.ColorPrimary;
            ColorPrimaryDark = style.ColorPrimaryDark;
            ColorContrastHigh = style.ColorContrastHigh;
            ColorContrastLow = style.ColorContrastLow;
        }
    }

    public static class Styles
    {
        /// <summary>
        /// Returns a new instance on every read; ColorBackground keeps its default of white.
        /// </summary>
        public static Style Purple
        {
            get { return new Style
                {
                    ColorPrimary = Color.FromHex("#7132f0"),
                    ColorPrimaryDark = Color.FromHex("#5016be"),
                    ColorContrastHigh = Color.FromHex("#FFFFFF"),
                    ColorContrastLow = Color.FromHex("#b796ff")
                };
            }
        }

        /// <summary>
        /// The name is ignored; every style resolves to Purple.
        /// </summary>
        public static Style GetStyle(string name)
        {
            return Purple;
        }
    }
}
