/*
 * Supplies the Android side of the ILicenses service, registered through the Xamarin.Forms
 * Dependency attribute so shared code can resolve it with DependencyService. A single method
 * returns a fixed HTML fragment listing third-party components and their licences, with no state
 * and no required call order.
 */
using ZenleRo.Forms;
using Xamarin.Forms;

[assembly: Dependency(typeof(ZenleRo.Droid.Licenses))]

namespace ZenleRo.Droid
{
	/// <summary>
	/// Holds no fields, so any number of instances behave the same.
	/// </summary>
	public class Licenses : ILicenses
    {
		/// <summary>
		/// Returns a bare fragment that starts with an h2 heading and has no html or body element,
		/// so the caller must supply any page wrapper or styling it needs.
		/// </summary>
		public string Html()
		{
			// Every call returns the same text. Each component gets an h4 heading, then a
			// paragraph naming the holder and linking the licence. Most paragraphs end with two
			// line breaks for spacing, a few instead end plainly and are followed by a paragraph
			// holding only a non-breaking space, and the last has neither, so a new entry should
			// copy that spacing to match its neighbours.
			return "<h2>Lizenzhinweise</h2>" +
			"<p>"+
			"<br /><br />"+
			" © 2017 Max Mustermann, Erika Beispiel" +
			"<br /><br />" +
			"<br /></p>" +

			"<h4>AndroidSupportComponents</h4>" +

			"<p>Xamarin<br /> Licences under <a href=\"https://github.com/xamarin/AndroidSupportComponents/blob/master/LICENSE.md\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>GoogleApisForiOSComponents</h4>" +

			"<p>Xamarin<br /> Licences under <a href=\"https://github.com/xamarin/GoogleApisForiOSComponents/blob/master/Firebase.Core/License.md/\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>GooglePlayServicesComponents</h4>" +

			"<p>Xamarin<br /> Licences under <a href=\"https://github.com/xamarin/GooglePlayServicesComponents/blob/master/LICENSE.md\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>Material Design Icons</h4>" +

			"<p>Google<br /> Licensed under the <a href=\"https://github.com/google/material-design-icons/blob/master/LICENSE\">Apache License 2.0</a><br /><br /></p>" +

			"<h4>https://materialdesignicons.com/</h4>" +

			"<p>Austin Andrews and contributers<br /> Licensed under the <a href=\"https://github.com/Templarian/MaterialDesign/blob/master/license.txt\">SIL Open Font License 1.1</a><br /><br /></p>" +

			"<h4>Microsoft.Bcl<br /> Microsoft.Bcl.Build<br /> Microsoft.Net.https</h4>" +

			"<p>Microsoft<br /> Licences under the <a href=\"https://www.microsoft.com/net/dotnet_library_license.htm\">MICROSOFT .NET LIBRARY</a><br /><br /></p>" +

			"<h4>Newtonsoft.Json</h4>" +

			"<p>James Newton-King<br /> Licences under <a href=\"https://raw.githubusercontent.com/JamesNK/Newtonsoft.Json/master/LICENSE.md\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>PCLCrypto</h4>" +

			"<p>Andrew Arnott<br /> Licences under the <a href=\"https://raw.githubusercontent.com/AArnott/PCLCrypto/313d8a787a/LICENSE\">Microsoft Public License (Ms-PL)</a></p>" +
			"<p>\u00A0</p>" +

			"<h4>PInvoke</h4>" +

			"<p>Andrew Arnott<br /> Licences under <a href=\"https://raw.githubusercontent.com/AArnott/pinvoke/22a8ca3105/LICENSE.txt\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>proguard</h4>" +

			"<p>Facebook<br /> Licences under the <a href=\"https://github.com/facebook/proguard/blob/master/LICENSE\">GNU General Public License v2.0</a><br /><br /></p>" +

			"<h4>Refractored.XamForms.PullToRefresh</h4>" +

			"<p>James Montemagno<br /> Licences under <a href=\"https://github.com/jamesmontemagno/Xamarin.Forms-Awesome-Controls/blob/master/LICENSE\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>Rg.Plugins.Popup</h4>" +

			"<p>Kirill Lyubimov<br /> Licences under <a href=\"https://github.com/rotorgames/Rg.Plugins.Popup/blob/master/LICENSE.md\">The MIT License (MIT)</a></p>" +
			"<p>\u00A0</p>" +

			"<h4>Validation</h4>" +

			"<p>Andrew Arnott<br /> Licences under the <a href=\"https://raw.githubusercontent.com/AArnott/Validation/8377954d86/LICENSE.txt\">Microsoft Public License (MS-PL)</a><br /><br /></p>" +

			"<h4>Xam.Plugins.Settings</h4>" +

			"<p>James Montemagno<br /> Licences under <a href=\"https://github.com/jamesmontemagno/SettingsPlugin/blob/master/LICENSE\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>Xam.Plugins.Vibrate</h4>" +

			"<p>James Montemagno<br /> Licences under <a href=\"https://github.com/jamesmontemagno/VibratePlugin/blob/master/LICENSE\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>Xamarin.Auth</h4>" +

			"<p>Xamarin<br /> Licences under the <a href=\"https://github.com/xamarin/Xamarin.Auth/blob/master/License.md\">Apache License 2.0</a><br /><br /></p>" +

			"<h4>Xamarin.Build.Download</h4>" +

			"<p>Xamarin<br /> Licences under <a href=\"https://github.com/xamarin/XamarinComponents/blob/master/Util/Xamarin.Build.Download/LICENSE\">The MIT License (MIT)</a><br /><br /></p>" +

			"<h4>Xamarin.Forms</h4>" +

			"<p>Xamarin<br /> Licences under <a href=\"https://raw.githubusercontent.com/xamarin/Xamarin.Forms/master/LICENSE\">The MIT License (MIT)</a></p>";
		}
    }
}
