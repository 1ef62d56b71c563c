/*
 * Fetches server-rendered HTML pages that sit behind a form login and wraps them as
 * HtmlWebViewSource for a WebView. Each GetViewSource overload and GetCookieContainerForPage
 * builds a fresh HttpClientHandler and HttpClient over the shared cookie container, with automatic
 * redirects turned off. Because the container is shared, the session cookies set by the logon POST
 * are sent again on later requests. GetCookieContainerForPage starts from an empty container,
 * posts the credentials and raises OnUpdateCookieContainer. GetAsync reuses whichever client was
 * created last, so one of those methods must run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
	public class HtmlHelper
	{
		#region Fields

		/// <summary>
		/// Passed to every handler this class builds, so cookies carry over between requests until
		/// GetCookieContainerForPage replaces it.
		/// </summary>
		private CookieContainer _cookieContainer = new CookieContainer();
		private HttpClient _httpClient;
		private HttpClientHandler _handler;

		#endregion


		#region Events

		public delegate void CookieContainerUpdateHandler(object sender, UpdateCookieContainerEventArgs e);



		public event CookieContainerUpdateHandler OnUpdateCookieContainer;
		#endregion

		#region Properties
		public CookieContainer CookieContainer{ get{return _cookieContainer;}}


		#endregion

		#region Constructors
		public HtmlHelper ()
		{
			
		}
		#endregion


		#region Methods


		public async Task GetAsync(string uri)
		{
			// The response is discarded; the request is made so the handler can store any cookies
			// it returns.
			await _httpClient.GetAsync(uri);
		}

		public async Task<HtmlWebViewSource> GetViewSource(string login, string password, string logonAddress, string viewAddress)
		{
			string htmlResult = string.Empty;	

			var viewSourceUri = new Uri(viewAddress);

			_handler = new HttpClientHandler ()
			{ 
				CookieContainer = _cookieContainer
			};
			// With redirects off, a redirect (for example a 302 to a login page) falls outside
			// 200–299 and is not a success, so it sends control into the login branch.
			_handler.AllowAutoRedirect = false;
			_httpClient = new HttpClient (_handler);
		
			var resultRetrieveView = await _httpClient.GetAsync (viewSourceUri);
			if(!resultRetrieveView.IsSuccessStatusCode)
			{
				var dataToSend =  new FormUrlEncodedContent(new [] 
				{
					new KeyValuePair<string, string>("UserName", login),
					new KeyValuePair<string, string>("Password", password),
					new KeyValuePair<string, string>("RememberMe", "true"),
					new KeyValuePair<string, string>("ReturnUrl", string.Empty),
					new KeyValuePair<string, string>("Description", string.Empty),
					new KeyValuePair<string, string>("SessionId", string.Empty)
				});
				// The login form fields are posted, and the cookies in the response land in the
				// shared container before the page is requested again.
				var loginResult = await _httpClient.PostAsync(logonAddress, dataToSend);

				_cookieContainer = _handler.CookieContainer;
				var resultAfter = await _httpClient.GetAsync (viewSourceUri);
				// The body of the second page request is used as the HTML; .Result blocks until it
				// has been read.
				htmlResult = resultAfter.Content.ReadAsStringAsync () .Result;
			}
			else
			{
				htmlResult = resultRetrieveView.Content.ReadAsStringAsync () .Result;
			}


			var result = new HtmlWebViewSource()
			{
				Html = htmlResult,
				BaseUrl = viewSourceUri.AbsoluteUri
			};

			return result;
		}

		/// <summary>
		/// Posts contentToSend directly to the view address and relies on cookies already in the
		/// container from an earlier login.
		/// </summary>
		public async Task<HtmlWebViewSource> GetViewSource(string login, string password, string logonAddress, string viewAddress, HttpContent contentToSend)
		{
			string htmlResult = string.Empty;	

			var viewSourceUri = new Uri(viewAddress);

			_handler = new HttpClientHandler ()
			{ 
				CookieContainer = _cookieContainer
			};
			_handler.AllowAutoRedirect = false;
			_httpClient = new HttpClient (_handler);

			var resultRetrieveView = await _httpClient.PostAsync (viewSourceUri,contentToSend);
			htmlResult = resultRetrieveView.Content.ReadAsStringAsync () .Result;
			var result = new HtmlWebViewSource()
			{
				Html = htmlResult,
				BaseUrl = viewSourceUri.AbsoluteUri
			};

			return result;
		}


		public async Task<bool> GetCookieContainerForPage(string login, string password, string logonAddress)
		{
			// Starts with a new, empty container, so cookies from any previous session are not
			// sent.
			_cookieContainer = new CookieContainer ();
			_handler = new HttpClientHandler ()
			{ 
				CookieContainer = _cookieContainer
			};
			_httpClient = new HttpClient (_handler);

			string htmlResult = string.Empty;

			var logonUri = new Uri(logonAddress);
			_handler.AllowAutoRedirect = false;
			var dataToSend =  new FormUrlEncodedContent(new [] 
				{
					new KeyValuePair<string, string>("UserName", login),
					new KeyValuePair<string, string>("Password", password),
					new KeyValuePair<string, string>("RememberMe","false" ),
					new KeyValuePair<string, string>("ReturnUrl", string.Empty),
					new KeyValuePair<string, string>("Description", string.Empty)
				});
			var result = await _httpClient.PostAsync (logonAddress, dataToSend);

			_cookieContainer = _handler.CookieContainer;

			var args =  new UpdateCookieContainerEventArgs(login, password, logonAddress);
			// The event is invoked directly, so a handler must be subscribed before this method is
			// called.
			OnUpdateCookieContainer (this, args);

			// Returns true when the logon status is outside 200–299; for example, a 302 redirect
			// gives true and a 200 gives false.
			return !result.IsSuccessStatusCode ;	
		}



		#endregion

		#region Members
		/// <summary>
		/// Carries the login, password and logon address used for the login to
		/// OnUpdateCookieContainer subscribers.
		/// </summary>
		public class UpdateCookieContainerEventArgs : EventArgs
		{
			public string Login {get; private set;}
			public string Password {get; private set;}
			public string LogonAddress{ get; private set;}
			public UpdateCookieContainerEventArgs(string aLogin, string aPassword, string aLogonAddress)
			{
				Login = aLogin;
				Password = aPassword;
				LogonAddress = aLogonAddress;
			}

		}
		#endregion



	}
}
