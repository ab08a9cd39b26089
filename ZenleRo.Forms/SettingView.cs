/*
 * Builds a white card holding one row of two auto-width columns: the title in the given color on
 * the left and the subtitle in body style on the right, with taps handled by the recognizer the
 * caller passes in.
 */
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class SettingView : CardView
    {
        public SettingView(string title, string subtitle, Color titleColor, GestureRecognizer gestureRecognizer) :base(true)
        {
            BackgroundColor = Color.White;

            var grid = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = GridLength.Auto}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto}
                }
            };

            grid.Children.Add(HelpMethods.Create(new Label() {TextColor = titleColor, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center}, title, Device.Styles.SubtitleStyle), 0, 0);
            grid.Children.Add(HelpMethods.Create(new Label() { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, subtitle, Device.Styles.BodyStyle), 1, 0);

            Content = grid;

            // The caller's recognizer is attached to the whole card, so a tap anywhere on the card
            // triggers it.
            GestureRecognizers.Add(gestureRecognizer);
            Margin = 5;
        }
    }
}
