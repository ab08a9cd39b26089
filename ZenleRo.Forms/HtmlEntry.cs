/*
 * Renders a card with an optional bold title and subtitle header above an HTML body shown in web
 * views. Render builds a two-row grid, adds the header only when Title or Subtitle is non-empty,
 * and stops there when Content is empty. Otherwise the first web view starts at zero height, and
 * once it finishes loading it reports the page's scroll height through the "setHeight" callback.
 * That callback caps the first view at the shorter screen side and adds more web views below it,
 * each loading the same HTML scrolled further down. Set the properties before calling Render,
 * which returns the same instance so calls can be chained.
 */
using System;
using System.Linq;

using Xamarin;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class HtmlEntry : CardView
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Content { get; set; }

        public HtmlEntry(string title = "", string subtitle = "", string content = "") : base(true)
        {
            Title = title;
            Subtitle = subtitle;
            Content = content;

            BackgroundColor = Color.White;
        }

        public HtmlEntry Render()
        {
            Padding = 0;
            // The grey grid background shows through the 1-unit row spacing, which draws a thin
            // divider line between the header and the body.
            var grid = new Grid { RowSpacing = 1, ColumnSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.BackgroundColor = Color.FromHex("E3E3E3");

            // Concatenating null gives an empty string, so the header is skipped only when both
            // Title and Subtitle are null or empty.
            if(!string.IsNullOrEmpty(Title + Subtitle)) 
            {
                var titleGrid = new Grid { RowSpacing = 1, ColumnSpacing = 0 };
                titleGrid.Padding = new Thickness(0,0,0,1);
                titleGrid.RowDefinitions.Add(new RowDefinition());
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition());
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                titleGrid.BackgroundColor = Color.White;

                titleGrid.Children.Add(new Label
                {
                    Text = Title,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.White
                }
                , 0, 0);

                titleGrid.Children.Add(new Label
                {
                    Text = Subtitle,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.White
                }
                , 1, 0);

                grid.Children.Add(new ContentView {Content = titleGrid, BackgroundColor = Color.White, Padding=20}, 0, 0);
            }

            // With no content, the card shows only the header, or an empty grid if there is no
            // header.
            if (string.IsNullOrEmpty(Content))
            {
                base.Content = grid;
                return this;
            }


            // The height starts at 0 and is set later by the "setHeight" callback, after the page
            // has measured itself.
            var webView = new HybridWebView
            {
                BackgroundColor = Color.White,
                HeightRequest = 0,
                Margin = 0,
                Source = new HtmlWebViewSource { Html = "<meta charset='UTF-8'><style>img{max-width:100%;}table{width:100%;}body{overflow:hidden;}</style>" + Content }
            };

            // Each web view slice is at most the shorter screen side tall, whatever the
            // orientation.
            var maxHeight = Math.Min(App.ScreenHeight, App.ScreenWidth);

            // Register callback for precalculation
            webView.RegisterCallback("setHeight", (h) => 
            {
                // The callback can arrive off the UI thread, so layout changes are moved onto the
                // main thread.
                Device.BeginInvokeOnMainThread(() => 
                {
                    var height = double.Parse(h);
                    webView.HeightRequest = height <= maxHeight ? height : maxHeight;

                    // For example, with maxHeight 600 and height 1500, the first view gets 600. At
                    // i=600 a view of min(900,600)=600 goes in row 2, and at i=1200 a view of 300
                    // goes in row 3. The loop stops at i=1800.
                    for (var i = maxHeight; i <= height; i += maxHeight)
                    {
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        // The -1 top margin pulls each slice over the 1-unit row spacing so the
                        // slices join without a grey line. The script scrolls each slice to offset
                        // i, so it shows the next part of the page.
                        grid.Children.Add(new HybridWebView { BackgroundColor = Color.White, HeightRequest = Math.Min(height - i, maxHeight), Margin = new Thickness(0, -1, 0, 0), Source = new HtmlWebViewSource { Html = "<meta charset='UTF-8'><style>img{max-width:100%;}table{width:100%;}body{overflow:hidden;}</style>" + Content + "<script>window.scrollTo(0," + i + ");</script><" } }, 0, 1 + i / maxHeight);
                    }
                });
            });

            // Register callback for permission checks
            webView.RegisterNativeFunction("isOwnCourse", (param) => { return new string[] { (App.GetCurrent().GeneralInformation.Grade == param.Split(';')[0] && App.GetCurrent().Courses.Values.Any(course => course.Name == param.Split(';')[1]) ? "true" : "false") }; });

            // Sends the body's scroll height back through Native, which runs the "setHeight"
            // callback registered above.
            webView.LoadFinished += (object sender, EventArgs args) => { webView.InjectJavaScript("Native('setHeight',document.body.scrollHeight);"); };

            grid.Children.Add(webView, 0, 1);

            base.Content = grid;

            return this;
        }
    }
}
