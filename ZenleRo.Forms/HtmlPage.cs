/*
 * Builds the vertical stack for a page from its static Entries and an optional script. When
 * JavaScript is set, a hidden web view with empty HTML runs the script after loading. The script
 * can call "addEntry" with JSON that is deserialized into an HtmlEntry, rendered and appended, or
 * "addContact" to put a JSContactView at the top. Entries must be non-null because they are always
 * enumerated.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class HtmlPage
    {
        public string Title;
        public string JavaScript;
        public List<HtmlEntry> Entries;

        public StackLayout Render()
        {
            var stackLayout = new StackLayout();

            if (JavaScript != null)
            {
                var javaScriptWebView = new HybridWebView { HeightRequest = 0, Source = new HtmlWebViewSource { Html = "" } };

                javaScriptWebView.RegisterCallback("addEntry", (json) => { Device.BeginInvokeOnMainThread(() => { stackLayout.Children.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<HtmlEntry>(json).Render()); }); });
                javaScriptWebView.RegisterCallback("addContact", (arguments) => { Device.BeginInvokeOnMainThread(() => 
                {
                    // Expects "mail;phone", matching the order of the JSContactView constructor
                    // arguments.
                    var args = arguments.Split(';');
                    // Index 0 puts the contact card above the script web view and every entry.
                    stackLayout.Children.Insert(0, new JSContactView(args[0], args[1]));
                }); });

                javaScriptWebView.LoadFinished += (object sender, EventArgs args) => { javaScriptWebView.InjectJavaScript(JavaScript); };

                stackLayout.Children.Add(javaScriptWebView);
            }

            foreach (var e in Entries)
            {
                stackLayout.Children.Add(e.Render());
            }

            return stackLayout;
        }
    }
}
