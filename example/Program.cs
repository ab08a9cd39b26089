// The start on the phone stand-in: starts the main looper, creates MainActivity and runs its
// create step as Android would, pumps until idle and prints what is on screen.
using System;
using System.Linq;
using Android.OS;
using AndroidHost;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenleRo.Droid;

namespace ZenleRo.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // When ZENLERO_FILES is set, it replaces Phone.FilesDir before launch, so each run can
            // pick its stored data.
            if (Environment.GetEnvironmentVariable("ZENLERO_FILES") != null)
                Phone.FilesDir = Environment.GetEnvironmentVariable("ZENLERO_FILES");
            Phone.Launch<MainActivity>();
            // Pumps posted work so that startup callbacks have run before the screen is printed.
            Looper.MainLooper.RunUntilIdle(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(30));
            Console.Write(ScreenText());
        }

        /// <summary>The pages on screen, their tabs, drawer, toolbar items and texts.</summary>
        public static string ScreenText()
        {
            var text = new System.Text.StringBuilder();
            foreach (Page page in Platform.Screen)
                Print(page, 0, text);
            return text.ToString();
        }

        static string Describe(Image image)
        {
            // A file source gives its file name and a URI source gives its URI. Any other source
            // gives empty parentheses.
            return "(" + ((image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri.ToString()) + ")";
        }

        static void Print(Element element, int depth, System.Text.StringBuilder text)
        {
            var visual = element as VisualElement;
            // Hidden elements and everything under them are left out.
            if (visual != null && !visual.IsVisible) return;
            string indent = new string(' ', depth * 2);
            var page = element as Page;
            // A navigation page adds no line and no indent; only its current page is printed.
            if (page is NavigationPage navigation)
            {
                Print(navigation.CurrentPage, depth, text);
                return;
            }
            if (page != null)
            {
                text.AppendLine(indent + "[" + page.GetType().Name + "] " + page.Title);
                if (page.ToolbarItems.Any())
                    text.AppendLine(indent + "  Toolbar: " + string.Join(" | ", page.ToolbarItems.Select(item => item.Text)));
            }
            // The detail is printed first, then a Drawer heading, with the master indented one
            // level deeper than the detail.
            if (page is MasterDetailPage master)
            {
                Print(master.Detail, depth + 1, text);
                text.AppendLine(indent + "  Drawer:");
                Print(master.Master, depth + 2, text);
                return;
            }
            if (page is TabbedPage tabs)
            {
                // The selected tab is wrapped in asterisks, as in "Tabs: Plan | *Chat*". Only the
                // selected tab's page is printed below it.
                text.AppendLine(indent + "  Tabs: " + string.Join(" | ", tabs.Children.Select(tab => tab == tabs.CurrentPage ? "*" + tab.Title + "*" : tab.Title)));
                Print(tabs.CurrentPage, depth + 1, text);
                return;
            }
            var children = ((IElementController)element).LogicalChildren.OfType<VisualElement>().Where(child => child.IsVisible).ToList();
            string line = null;
            // A layout whose visible children are all labels or images collapses to a single line
            // of their texts and image sources, joined by spaces.
            if (element is Layout && children.Any() && children.All(child => child is Label || child is Image))
                line = string.Join(" ", children.Select(child => child is Label word ? word.Text : Describe((Image)child)));
            else if (element is Label label && !string.IsNullOrWhiteSpace(label.Text)) line = label.Text;
            else if (element is Button button) line = "[" + button.Text + "]";
            else if (element is Entry entry) line = "<" + entry.Placeholder + ": " + entry.Text + ">";
            else if (element is Image image) line = Describe(image);
            if (line != null)
            {
                // Later lines of multi-line text get the same indent. Printing a line ends the
                // descent, so that element's children are not printed.
                text.AppendLine(indent + line.Replace("\n", "\n" + indent));
                return;
            }
            foreach (Element child in children)
                Print(child, page != null ? depth + 1 : depth, text);
        }
    }
}
