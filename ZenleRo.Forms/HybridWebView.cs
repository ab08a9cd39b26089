using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	/// <summary>
	/// A web view whose page can call back into the app by name: Native(name, data) reaches a
	/// registered callback, or a native function whose result goes back to the page.
	/// </summary>
	public class HybridWebView : WebView
	{
		readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();
		readonly Dictionary<string, Func<string, object[]>> nativeFunctions = new Dictionary<string, Func<string, object[]>>();

		public event EventHandler LoadFinished;
		/// <summary>Raised for each script to run in the page; the renderer evaluates it.</summary>
		public event EventHandler<string> JavaScriptInjected;

		public void RegisterCallback(string name, Action<string> callback)
		{
			callbacks[name] = callback;
		}

		public void RegisterNativeFunction(string name, Func<string, object[]> function)
		{
			nativeFunctions[name] = function;
		}

		public void InjectJavaScript(string script)
		{
			JavaScriptInjected?.Invoke(this, script);
		}

		/// <summary>
		/// The page called Native(name, data): a callback gets the data, a native function's
		/// result is returned for the page; an unknown name gives null.
		/// </summary>
		public object[] Native(string name, string data)
		{
			if (callbacks.ContainsKey(name))
				callbacks[name](data);
			else if (nativeFunctions.ContainsKey(name))
				return nativeFunctions[name](data);
			return null;
		}

		public void OnLoadFinished()
		{
			LoadFinished?.Invoke(this, EventArgs.Empty);
		}
	}
}
