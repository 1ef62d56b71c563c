/*
 * Loads a server-supplied web page into a web view, posting a form with optional location and
 * photo along with it. The WczytajZrodlo command runs WczytajZrodloAsync, which fetches login and
 * page data from the service, gathers GPS position and a picked photo when AddLocation or AddPhoto
 * are set, and builds multipart fields from these plus the phone number and user name. The HTML
 * helper turns that form into the HtmlWebViewSource published through Source, while IsAIVisible is
 * raised for the duration of the load. Url must be set before loading, since ActionName and the
 * helper call both read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Geolocator;
using XLabs.Platform.Services.Media;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.Helpers;
using System.Net.Http;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;


namespace CyreTo.MobileApp.mEBOK.ViewModels
{
	public class WebViewZgloszeniaViewModel : INotifyPropertyChanged
	{
		private readonly IMobileEBOKServiceClient _MainService;
		private readonly INavigation _Navigation;
		private HtmlHelper _htmlHelper;
		private BytesExtensions _bytesExtensions;
		
		private byte[] _photoBitmap;

		public bool AddLocation { get; set; }

		public bool AddPhoto { get; set; }	

		public string Url { get; set; }

		/// <summary>
		/// Recomputed from Url on every read, so it follows later changes to Url; no change
		/// notification is raised for it.
		/// </summary>
		public string ActionName
		{
			get
			{
				UrlHelper lHelper = new UrlHelper();
				return lHelper.GetActionNameFromUrl(Url);
			}
		}

		public byte[] PhotoBitmap
		{
			get
			{
				return _photoBitmap;
			}
			set
			{
				_photoBitmap = value;
			}
		}

		/// <summary>
		/// Null and zero-length photos both give an empty string, so the photo form field is always
		/// sent, possibly empty.
		/// </summary>
		public string PhotoBitmapString
		{
			get
			{
				if (_photoBitmap != null && _photoBitmap.Length > 0)
				{
					return _bytesExtensions.ByteArrayToString(_photoBitmap);
				}

				return String.Empty;
			}
		}

		private string _location;

		public string Location
		{
			get
			{
				return _location;
			}
			set
			{
				if (_location != value)
				{
					_location = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
				}
			}
		}


		public WebViewZgloszeniaViewModel(
				INavigation aNavigation,
				HtmlHelper aHtmlHelper
			)
		{
			AddLocation = false;
			AddPhoto = false;
			Location = String.Empty;
			IsAIVisible = false;
			_Navigation = aNavigation;
			_htmlHelper = aHtmlHelper;
			_bytesExtensions = new BytesExtensions();
			// Each view model builds its own service client with a 30-second HTTP timeout.
			_MainService = new MobileEBOKServiceClient(new CustomHttpClient() { Timeout = TimeSpan.FromSeconds(30) });
		}

		private bool isAIVisible;
		public bool IsAIVisible
		{
			get { return isAIVisible; }
			set
			{
				if (isAIVisible != value)
				{
					isAIVisible = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAIVisible"));
				}
			}
		}

		private HtmlWebViewSource source;

		public HtmlWebViewSource Source
		{
			get { return source; }
			set
			{
				if (source != value)
				{
					source = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Source"));
				}
			}
		}

		private string title;

		public string Title
		{
			get { return title; }
			set
			{
				if (title != value)
				{
					title = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private Command _wczytajZrodlo;

		public Command WczytajZrodlo
		{
			get
			{
				// Created on first read and cached, so every binding gets the same command
				// instance.
				return _wczytajZrodlo
					?? (_wczytajZrodlo = new Command(async () =>
					{
						try
						{
							await WczytajZrodloAsync();
						}
						catch (Exception)
						{
							// Nothing awaits the command, so a failed load ends here and hides the
							// indicator.
							IsAIVisible = false;
						}
					}));
			}
		}

		public async Task WczytajZrodloAsync()
		{
			IsAIVisible = true;

			// If either call throws, the exception leaves this method with the indicator still
			// shown; only the command's catch hides it.
			var lLogowanie = await _MainService.PobierzLogowanieAsync();
			var lStrona = await _MainService.PobierzStroneAsync(ActionName);

			string lURI = lLogowanie.RUrl;
			Title = lStrona.RWebPageName;
			

			// Location and photo must be gathered before the form is built, because the form reads
			// Location and PhotoBitmapString. What an earlier load gathered is dropped when it is
			// not wanted this time.
			if (AddLocation)
			{
				await RefreshLocation();
			}
			else
			{
				Location = String.Empty;
			}

			if (AddPhoto)
			{
				await SelectPicture();
			}
			else
			{
				PhotoBitmap = null;
			}

			var lUser = await _MainService.DaneUzytkownikaAsync(GlobalExtensions.Instance.UserName);
			var lUserFullName = string.Empty;
			// The name is sent only when both first and last name are non-empty; otherwise the
			// field goes out as an empty string.
			if (lUser != null && !string.IsNullOrEmpty(lUser.RFIRSTNAME) && !string.IsNullOrEmpty(lUser.RLASTNAME))
			{
				lUserFullName = $"{lUser.RFIRSTNAME} {lUser.RLASTNAME}";
			}

			using (MultipartFormDataContent formData = new MultipartFormDataContent())
			{
				var lPola = new[] {
										new KeyValuePair<string, string>("photo", PhotoBitmapString),
										new KeyValuePair<string, string>("location", Location),
										new KeyValuePair<string, string>("phoneNumber", GlobalExtensions.Instance.PhoneNumber),
										new KeyValuePair<string, string>("fullUserName", lUserFullName)
									  };

				foreach (KeyValuePair<string, string> lPole in lPola)
				{
					// The quoted key makes the part's Content-Disposition carry name="photo" and
					// so on; the string parts are disposed together with formData when the using
					// block ends.
					formData.Add(new StringContent(lPole.Value), $"\"{lPole.Key}\"");
				}
				
				// Global credentials go with the login URL from the service and the page Url, so
				// the helper can build the source for a signed-in user.
				HtmlWebViewSource lSource = await _htmlHelper.GetViewSource(GlobalExtensions.Instance.UserName, GlobalExtensions.Instance.Password, lURI, Url, formData);
				Source = lSource;
			}

			IsAIVisible = false;
		}

		public async Task RefreshLocation()
		{
			var locator = CrossGeolocator.Current;

			locator.DesiredAccuracy = 10000;
			// Position is requested only when geolocation is both enabled and available; a
			// failure, including the 30000 ms timeout, leaves Location empty.
			if (locator.IsGeolocationEnabled && locator.IsGeolocationAvailable)
			{
				try
				{
					var lPosition = await locator.GetPositionAsync(30000);
					// Latitude 52.229676 and longitude 21.012229 give "52.22968N, 21.01223E"; the
					// suffixes are fixed, so a negative value keeps its minus sign under N or E.
					Location = $"{Math.Round(lPosition.Latitude, 5)}N, {Math.Round(lPosition.Longitude, 5)}E";
				}
				catch(Exception)
				{
					Location = string.Empty;
				}
			}
			else
			{
				Location = string.Empty;
			}
		}

		/// <summary>
		/// A cancelled or failed pick is swallowed and leaves PhotoBitmap unchanged, so a photo
		/// from an earlier load can still be sent.
		/// </summary>
		private async Task SelectPicture()
		{
			var lPhotoPicker = Xamarin.Forms.DependencyService.Get<IMediaPicker>();
			try
			{
				var mediaFile = await lPhotoPicker.SelectPhotoAsync(
					new CameraMediaStorageOptions
					{
						DefaultCamera = CameraDevice.Rear
					});

				if (mediaFile != null && mediaFile.Source != null)
				{
					// The picked stream is read fully into bytes, then disposed.
					using (var lSource = mediaFile.Source)
					{
						PhotoBitmap = _bytesExtensions.ReadToEnd(lSource);
					}
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
