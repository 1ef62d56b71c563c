/*
 * WebView subclass that adds a bindable string Uri property, which is stored through UriProperty
 * and is null by default.
 */
using System;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
	public  class CustomWebView : WebView
    {
		/// <summary>
		/// Registered under the name "Uri", so bindings on that name reach the Uri wrapper below.
		/// </summary>
		public static readonly BindableProperty UriProperty = BindableProperty.Create(
			propertyName: "Uri",
			returnType: typeof(string),
			declaringType: typeof(CustomWebView),
			defaultValue: default(string));

		public string Uri
		{
			get { return (string)GetValue(UriProperty); }
			set { SetValue(UriProperty, value); }
		}
    }
}
