/*
 * Adds a high and a low contrast color to Style.
 */
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public partial class Style
    {
        public Color ColorContrastHigh;
        public Color ColorContrastLow;
    }
}
