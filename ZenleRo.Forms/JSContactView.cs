/*
 * Builds a card for writing a message to a contact, with a subject field, two send buttons and a
 * chevron that shows or hides a text editor. The phone and mail buttons are visible only when
 * their address is non-empty. When tapped, each opens a URI built from the current subject and
 * body text. On its first size change the editor's scroll view is given three times its measured
 * height and then hidden, so it starts collapsed and opens larger.
 */
using System;
using System.Net;

using Xamarin;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class JSContactView : CardView
    {
        public JSContactView(string mail, string phone) : base(true)
        {
            BackgroundColor = Color.White;

            var title = new Entry { Placeholder = "Betreff", TextColor = Color.Black, BindingContext = App.GetCurrent().AppStyle };
            // The placeholder colour is bound to ColorPrimaryLight on the app style set as
            // BindingContext.
            title.SetBinding(Entry.PlaceholderColorProperty, "ColorPrimaryLight");

            var text = new Editor { TextColor = Color.Black };

            var scrollView = new ScrollView { Content = text };

            // A rotation of -180 marks the collapsed state, and 0 marks the expanded state.
            var switchImage = new Image { Source = "ic_chevron_down", Rotation = -180 };

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition());
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            titleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            titleGrid.BackgroundColor = Color.White;

            titleGrid.Children.Add(title, 0, 0);

            // The phone link URL-encodes the subject and body joined by a blank line and trimmed.
            // A null subject or body becomes empty when concatenated.
            titleGrid.Children.Add(new CardView(true)
            {
                Content = new Image { Source = "ic_whatsapp", Margin = 2 },
                Padding = 2,
                Margin = 2,
                BackgroundColor = Color.White,
                IsVisible = phone.Length > 0,
                GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => { Device.OpenUri(new Uri("https://api.whatsapp.com/send?phone=" + phone + "&text=" + WebUtility.UrlEncode((title.Text + "\n\n" + text.Text).Trim()))); }) } }
            }, 1, 0);

            // The mailto link escapes the subject and body separately and treats null text as
            // empty.
            titleGrid.Children.Add(new CardView(true)
            {
                Content = new Image { Source = "ic_gmail", Margin = 2 },
                Padding = 2,
                Margin = 2,
                BackgroundColor = Color.White,
                IsVisible = mail.Length > 0,
                GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => { Device.OpenUri(new Uri("mailto:" + mail + "?subject=" + Uri.EscapeDataString(title.Text ?? "") + "&body=" + Uri.EscapeDataString(text.Text ?? ""))); }) } }
            }, 2, 0);

            titleGrid.Children.Add(switchImage, 3, 0);

            titleGrid.Children.Add(scrollView, 0, 1);

            titleGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            titleGrid.VerticalOptions = LayoutOptions.FillAndExpand;

            // Spanning all 4 columns makes the editor fill the full width under the header row.
            Grid.SetColumnSpan(scrollView, 4);

            // This flag limits the resize to the first SizeChanged event. Later events, including
            // the one caused by setting HeightRequest, leave the height alone.
            var boundsNull = true;

            scrollView.SizeChanged += (sender, args) => {
                if(boundsNull)
                {
                    scrollView.HeightRequest = 3 * scrollView.Height;
                    scrollView.IsVisible = false;
                    boundsNull = false;
                }
            };

            switchImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    // The chevron turns to -90 halfway through, the visibility flips, then it
                    // finishes at 0 when shown or -180 when hidden.
                    await switchImage.RotateTo(-90, 125, Easing.SinInOut);
                    scrollView.IsVisible = !scrollView.IsVisible;
                    await switchImage.RotateTo(scrollView.IsVisible ? 0 : -180, 125, Easing.SinInOut);
                })
            });
                

            Content = titleGrid;
        }
    }
}
