/*
 * Turns a tapped URL into a page pushed on the Xamarin.Forms navigation stack. Nawiguj pulls an
 * action name from the URL, asks the service client for that page's description, and then either
 * opens LoginPage or passes the page to PokazStroneAsync, which picks a page class by
 * RWebPageType. A page that needs login while GlobalExtensions.Instance reports no session goes
 * through ZalogujAsync. ZalogujAsync first tries the stored credentials, and falls back to
 * LoginPage with the target page to open afterwards. User name, password and login date live in
 * GlobalExtensions.Instance and are shared with the rest of the app.
 */
using System;
using System.Linq;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Pages;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.ViewModels
{
	//uspokojacie dla MVVM
	public class NavigationViewModel : INotifyPropertyChanged
	{
		private readonly INavigation _Navigation;
		private readonly IMobileEBOKServiceClient _MainService;
		private HtmlHelper _htmlHelper;

		public NavigationViewModel(INavigation aNavigation, HtmlHelper aHtmlHelper)
		{
			_Navigation = aNavigation;
			_htmlHelper = aHtmlHelper;
			// The service client is built here with a 30-second timeout instead of being passed
			// in, so each instance of this view model has its own client.
			_MainService = new MobileEBOKServiceClient(new CustomHttpClient { Timeout = TimeSpan.FromSeconds(30) });
		}

		public void Zadzwon(string aUrl)
		{
			try
			{
				var urlhelper = new UrlHelper();
				// UrlHelper pulls the phone number out of the URL; a null or empty result means no
				// call is placed.
				var telNr = urlhelper.GetCallNumberFromUrl(aUrl);
				if (!string.IsNullOrEmpty(telNr))
				{
					DependencyService.Get<IPhoneCall>().MakeQuickCall(telNr);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public Command Nawiguj
		{
			get
			{
				// Each read of this property builds a new Command, whose parameter is the tapped
				// URL.
				return new Command<string>(async p =>
				{
					var urlHelper = new UrlHelper();
					var actionName = urlHelper.GetActionNameFromUrl(p);
					// For the log-off action, the stored credentials are cleared before the page
					// is popped.
					if (actionName == "LogOff")
					{
						Wyloguj();
						var menu = await _MainService.PobierzMenuAsync();
						_Navigation.PopAsync();
						return;
					}
					Strona strona = null;
					// With no action name, strona stays null and nothing is pushed.
					if (!string.IsNullOrEmpty(actionName))
					{
						strona = await _MainService.PobierzStroneAsync(actionName);
					}
					if (strona != null)
					{
						// Page type "L" opens LoginPage with a null redirect page, so nothing
						// follows the login.
						if (strona.RWebPageType == "L")
						{
							var naStronie = await _MainService.PobierzLogowanieAsync();
							if (naStronie != null)
							{
								await _Navigation.PushAsync(new LoginPage(_htmlHelper, naStronie.RUrl, null));
							}
						}
						else
						{
							await PokazStroneAsync(p, actionName, strona);
						}
					}
				});
			}
		}

		public async Task PokazStroneAsync(string url, string actionName, Strona strona)
		{
			// This case must be tested before the plain "P" branch, or DopiszZgloszenie would get
			// a WebViewProxyPage.
			if (strona.RWebPageType == "P" && actionName == "DopiszZgloszenie")
			{
				var fwz = new WebViewZgloszeniaPage(strona, _htmlHelper);
				if (strona.RLoginRequired == "T" && !GlobalExtensions.Instance.IsLogged)
				{
					var naStronie = await _MainService.PobierzLogowanieAsync();
					await ZalogujAsync(naStronie.RUrl, fwz);
				}
				else
				{
					await _Navigation.PushAsync(fwz);
				}
			}
			else if (strona.RWebPageType == "P")
			{
				// For example, "ChangePassword" is in the list, so loginFormRequired is false; any
				// other "P" action gets true.
				bool loginFormRequired = !(new[] { "WiadomosciPartial", "ChangePassword","ListaZgloszenPartial", "PoprawDaneKonta"}.Contains(actionName));
				var fwp = new WebViewProxyPage(strona, _htmlHelper, loginFormRequired);
				if (strona.RLoginRequired == "T" && !GlobalExtensions.Instance.IsLogged)
				{
					var naStronie = await _MainService.PobierzLogowanieAsync();
					await ZalogujAsync(naStronie.RUrl, fwp);
				}
				else
				{
					await _Navigation.PushAsync(fwp);
				}
			}
			else if (strona.RWebPageType == "F")
			{
				// File pages are pushed without any login check.
				var fwp = new WebViewFilePage(strona.RUrl);
				await _Navigation.PushAsync(fwp);
			}
			else
			{
				var fwp = new WebViewStaticPage(actionName, _htmlHelper);
				if (strona.RLoginRequired == "T" && !GlobalExtensions.Instance.IsLogged)
				{
					var naStronie = await _MainService.PobierzLogowanieAsync();
					await ZalogujAsync(naStronie.RUrl, fwp);
				}
				else
				{
					await _Navigation.PushAsync(fwp);
				}
			}
		}

		private void Wyloguj()
		{
			GlobalExtensions.Instance.UserName = string.Empty;
			GlobalExtensions.Instance.Password = string.Empty;
			GlobalExtensions.Instance.LastLoginDate = null;
		}

		private async Task ZalogujAsync(string aLoginUrl, ContentPage aPageToRedirect)
		{
			// If either stored credential is empty, the user is sent straight to LoginPage.
			if (string.IsNullOrEmpty(GlobalExtensions.Instance.UserName) || string.IsNullOrEmpty(GlobalExtensions.Instance.Password))
			{
				await _Navigation.PushAsync(new LoginPage(_htmlHelper, aLoginUrl, aPageToRedirect));
			}
			else
			{
				bool isLogged = await _htmlHelper.GetCookieContainerForPage(GlobalExtensions.Instance.UserName, GlobalExtensions.Instance.Password, aLoginUrl);
				if (!isLogged)
				{
					await _Navigation.PushAsync(new LoginPage(_htmlHelper, aLoginUrl, aPageToRedirect));
				}
				else
				{
					// LastLoginDate is set only when login with the stored credentials succeeds;
					// with a null target page, nothing is pushed.
					GlobalExtensions.Instance.LastLoginDate = DateTime.Now;
					if (aPageToRedirect != null)
					{
						await _Navigation.PushAsync(aPageToRedirect);
					}
				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
