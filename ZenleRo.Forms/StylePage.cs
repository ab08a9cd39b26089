/*
 * Defines a fixed set of named colour themes and a page that lists them for the user to pick from.
 * Each theme is a static Style field, and AllStyles gathers those same instances into the array
 * that drives the list and the name lookup. When a row is picked, the page applies that theme and
 * stores its Name in the app's properties. It then saves the properties, returns to the root page
 * and passes the dark colour to a platform colour service. GetStyle turns a name string back into
 * a theme and falls back to Purple when nothing matches.
 */
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class Styles
    {
        /// <summary>
        /// Walks AllStyles in declaration order and returns the first theme whose Name equals the
        /// argument with an ordinal, case-sensitive comparison. For example, "Blau" returns Blue,
        /// while "blau", null or an unknown name falls through to Purple. If two themes shared a
        /// Name, only the earlier one could ever be found.
        /// </summary>
        public static Style GetStyle(string name)
        {
            foreach (Style s in AllStyles)
            {
                if (s.Name == name)
                    return s;
            }

            // The default for any unmatched name, including null and the empty string.
            return Purple;
        }

        /// <summary>
        /// Each theme has four colours and a display Name. The Name is the string the page stores
        /// when the theme is picked, so renaming it means a previously stored name no longer
        /// matches in GetStyle. These are mutable public static fields, and AllStyles holds the
        /// same objects, so a change to a field's properties is seen through both.
        /// </summary>
        public static Style Red = new Style
        {
            ColorBackground = Color.FromHex("FFEBEE"),
            ColorPrimary = Color.FromHex("E53935"),
            ColorPrimaryDark = Color.FromHex("C62828"),
            ColorPrimaryLight = Color.FromHex("FFCDD2"),
            Name = "Rot"
        };
        public static Style Pink = new Style
        {
            ColorBackground = Color.FromHex("FFEBEE"),
            ColorPrimary = Color.FromHex("D81B60"),
            ColorPrimaryDark = Color.FromHex("AD1457"),
            ColorPrimaryLight = Color.FromHex("F8BBD0"),
            Name = "Pink"
        };
        public static Style Purple = new Style
        {
            ColorBackground = Color.FromHex("F3E5F5"),
            ColorPrimary = Color.FromHex("8E24AA"),
            ColorPrimaryDark = Color.FromHex("6A1B9A"),
            ColorPrimaryLight = Color.FromHex("E1BEE7"),
            Name = "Violett"
        };
        public static Style DeepPurple = new Style
        {
            ColorBackground = Color.FromHex("EDE7F6"),
            ColorPrimary = Color.FromHex("5E35B1"),
            ColorPrimaryDark = Color.FromHex("4527A0"),
            ColorPrimaryLight = Color.FromHex("D1C4E9"),
            Name = "Dunkelviolett"
        };
        public static Style Indigo = new Style
        {
            ColorBackground = Color.FromHex("E8EAF6"),
            ColorPrimary = Color.FromHex("3949AB"),
            ColorPrimaryDark = Color.FromHex("283593"),
            ColorPrimaryLight = Color.FromHex("C5CAE9"),
            Name = "Indigo"
        };
        public static Style Blue = new Style
        {
            ColorBackground = Color.FromHex("E3F2FD"),
            ColorPrimary = Color.FromHex("1E88E5"),
            ColorPrimaryDark = Color.FromHex("1565C0"),
            ColorPrimaryLight = Color.FromHex("BBDEFB"),
            Name = "Blau"
        };
        public static Style LightBlue = new Style
        {
            ColorBackground = Color.FromHex("E1F5FE"),
            ColorPrimary = Color.FromHex("039BE5"),
            ColorPrimaryDark = Color.FromHex("0277BD"),
            ColorPrimaryLight = Color.FromHex("B3E5FC"),
            Name = "Hellblau"
        };
        public static Style Cyan = new Style
        {
            ColorBackground = Color.FromHex("E0F7FA"),
            ColorPrimary = Color.FromHex("00ACC1"),
            ColorPrimaryDark = Color.FromHex("00838F"),
            ColorPrimaryLight = Color.FromHex("E0F7FA"),
            Name = "Türkis"
        };
        public static Style Teal = new Style
        {
            ColorBackground = Color.FromHex("E0F2F1"),
            ColorPrimary = Color.FromHex("00897B"),
            ColorPrimaryDark = Color.FromHex("00695C"),
            ColorPrimaryLight = Color.FromHex("B2DFDB"),
            Name = "Blaugrün"
        };
        public static Style Green = new Style
        {
            ColorBackground = Color.FromHex("E8F5E9"),
            ColorPrimary = Color.FromHex("43A047"),
            ColorPrimaryDark = Color.FromHex("2E7D32"),
            ColorPrimaryLight = Color.FromHex("C8E6C9"),
            Name = "Grün"
        };
        public static Style LightGreen = new Style
        {
            ColorBackground = Color.FromHex("F1F8E9"),
            ColorPrimary = Color.FromHex("7CB342"),
            ColorPrimaryDark = Color.FromHex("558B2F"),
            ColorPrimaryLight = Color.FromHex("DCEDC8"),
            Name = "Hellgrün"
        };
        public static Style Lime = new Style
        {
            ColorBackground = Color.FromHex("f9fbe7"),
            ColorPrimary = Color.FromHex("c0ca33"),
            ColorPrimaryDark = Color.FromHex("9e9d24"),
            ColorPrimaryLight = Color.FromHex("f0f4c3"),
            Name = "Lindgrün"
        };
        public static Style Yellow = new Style
        {
            ColorBackground = Color.FromHex("FFFDE7"),
            ColorPrimary = Color.FromHex("FDD835"),
            ColorPrimaryDark = Color.FromHex("F9A825"),
            ColorPrimaryLight = Color.FromHex("FFF9C4"),
            Name = "Gelb"
        };
        public static Style Amber = new Style
        {
            ColorBackground = Color.FromHex("FFF8E1"),
            ColorPrimary = Color.FromHex("FFB300"),
            ColorPrimaryDark = Color.FromHex("FF8F00"),
            ColorPrimaryLight = Color.FromHex("FFECB3"),
            Name = "Bernstein"
        };
        public static Style Orange = new Style
        {
            ColorBackground = Color.FromHex("FFF3E0"),
            ColorPrimary = Color.FromHex("FB8C00"),
            ColorPrimaryDark = Color.FromHex("EF6C00"),
            ColorPrimaryLight = Color.FromHex("FFE0B2"),
            Name = "Orange"
        };
        public static Style DeepOrange = new Style
        {
            ColorBackground = Color.FromHex("FBE9E7"),
            ColorPrimary = Color.FromHex("F4511E"),
            ColorPrimaryDark = Color.FromHex("D84315"),
            ColorPrimaryLight = Color.FromHex("FFCCBC"),
            Name = "Dunkelorange"
        };
        public static Style Brown = new Style
        {
            ColorBackground = Color.FromHex("EFEBE9"),
            ColorPrimary = Color.FromHex("6D4C41"),
            ColorPrimaryDark = Color.FromHex("4E342E"),
            ColorPrimaryLight = Color.FromHex("D7CCC8"),
            Name = "Braun"
        };
        public static Style Grey = new Style
        {
            ColorBackground = Color.FromHex("FAFAFA"),
            ColorPrimary = Color.FromHex("757575"),
            ColorPrimaryDark = Color.FromHex("424242"),
            ColorPrimaryLight = Color.FromHex("F5F5F5"),
            Name = "Grau"
        };
        public static Style BlueGrey = new Style
        {
            ColorBackground = Color.FromHex("ECEFF1"),
            ColorPrimary = Color.FromHex("546E7A"),
            ColorPrimaryDark = Color.FromHex("37474F"),
            ColorPrimaryLight = Color.FromHex("CFD8DC"),
            Name = "Blaugrau"
        };
        public static Style WhatsApp = new Style
        {
            ColorBackground = Color.FromHex("FFFFFF"),
            ColorPrimary = Color.FromHex("075d52"),
            ColorPrimaryDark = Color.FromHex("044d44"),
            ColorPrimaryLight = Color.FromHex("ECE5DD"),
            Name = "WhatsApp"
        };

        /// <summary>
        /// Static field initializers run in textual order. This array must therefore stay below
        /// every theme field it lists, or it would capture nulls for any field declared after it.
        /// Array order is the order of the rows on the page and the search order in GetStyle.
        /// </summary>
        public static Style[] AllStyles = { Red, Pink, Purple, DeepPurple, Indigo, Blue, LightBlue, Cyan, Teal, Green, LightGreen, Lime, Yellow, Amber, Orange, DeepOrange, Brown, Grey, BlueGrey, WhatsApp };
    }

    public class StylePage : ContentPage
    {
        public StylePage()
        {
            Title = "Farbthema";

            // The list shows the shared AllStyles array directly. Each row is built from the
            // selected Style object by data binding, with no separate view model.
            ListView listView = new ListView
            {
                ItemsSource = Styles.AllStyles,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Create views with bindings for displaying each property.
                    Label nameLabel = new Label();
                    nameLabel.SetBinding(Label.TextProperty, "Name");
                    // Binding the text colour to ColorPrimaryLight and the background to
                    // ColorPrimaryDark lets each row preview its own theme's contrast.
                    nameLabel.SetBinding(Label.TextColorProperty, "ColorPrimaryLight");

                    ContentView contentView = new ContentView
                    {
                        Content = nameLabel
                    };
                    // The background is set on the ContentView that wraps the label, so the colour
                    // fills the whole row and not only the label's text area.
                    contentView.SetBinding(VisualElement.BackgroundColorProperty, "ColorPrimaryDark");

                    // Return an assembled ViewCell.
                    return new ViewCell
                    {
                        View = contentView
                    };
                })
            };


            // The handler changes app-wide state and navigates away, so selecting any row takes
            // effect immediately with no confirm step.
            listView.ItemSelected += ListView_ItemSelected;

            Content = listView;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ItemSelected also fires when the selection is cleared, and then there is no theme to
            // apply.
            if (((ListView)sender).SelectedItem == null)
                return;

            // Applies the chosen Style object itself through AppStyle.Set, not a copy of it.
            App.GetCurrent().AppStyle.Set((Style)e.SelectedItem);

            // Only the Name string is stored, so restoring the theme later depends on looking that
            // string up again, for example through GetStyle.
            App.GetCurrent().Properties["style"] = ((Style)e.SelectedItem).Name;
            // Writes the updated Properties dictionary out so the stored name survives an app
            // restart. The returned task is not awaited, so the handler goes on at once.
            App.GetCurrent()?.SavePropertiesAsync();

            // Returns to the first page without animation. The call is not awaited, so the bar
            // colour below is set straight away and not after navigation finishes.
            Navigation.PopToRootAsync(false);

            // DependencyService.Get returns null when no platform implementation of IColorManager
            // is registered, and the null-conditional then skips the bar colour change.
            DependencyService.Get<IColorManager>()?.SetBarColor(((Style)e.SelectedItem).ColorPrimaryDark);
        }
    }
}
