using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;

namespace CyreTo.MobileApp.mEBOK.ViewModels
{
	/// <summary>
	/// Screen model of the report form: the report types from the service and the fields the page
	/// binds two-way.
	/// </summary>
	public class ZgloszenieViewModel : INotifyPropertyChanged
	{
		private readonly IMobileEBOKServiceClient _MainService;
		private readonly INavigation _Navigation;

		private string _firstName;
		private string _lastName;
		private string _address;
		private string _phone;
		private string _description;
		private string _location;
		private bool _passLocation;

		public ZgloszenieViewModel(INavigation aNavigation)
		{
			_Navigation = aNavigation;
			_MainService = new MobileEBOKServiceClient(new CustomHttpClient() { Timeout = TimeSpan.FromSeconds(30) });
			// The page fills its picker from this list in its own constructor, so the list is
			// loaded here; the call runs on the thread pool, so waiting on a UI thread cannot deadlock.
			ZgloszeniaTypes = Task.Run(() => _MainService.ListaTypowZgloszeAsync()).Result
				.Select(p => p.RNazwaRodzaju).ToList();
		}

		public List<string> ZgloszeniaTypes { get; private set; }

		public string FirstName
		{
			get { return _firstName; }
			set { UstawWartosc(ref _firstName, value, "FirstName"); }
		}

		public string LastName
		{
			get { return _lastName; }
			set { UstawWartosc(ref _lastName, value, "LastName"); }
		}

		public string Address
		{
			get { return _address; }
			set { UstawWartosc(ref _address, value, "Address"); }
		}

		public string Phone
		{
			get { return _phone; }
			set { UstawWartosc(ref _phone, value, "Phone"); }
		}

		public string Description
		{
			get { return _description; }
			set { UstawWartosc(ref _description, value, "Description"); }
		}

		public string Location
		{
			get { return _location; }
			set { UstawWartosc(ref _location, value, "Location"); }
		}

		public bool PassLocation
		{
			get { return _passLocation; }
			set { UstawWartosc(ref _passLocation, value, "PassLocation"); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void RefreshLocation()
		{
			Location = DependencyService.Get<IGetGeoLocation>().GetGeoLocation().Coordinates;
		}

		private void UstawWartosc<T>(ref T aPole, T aWartosc, string aNazwa)
		{
			if (!EqualityComparer<T>.Default.Equals(aPole, aWartosc))
			{
				aPole = aWartosc;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aNazwa));
			}
		}
	}
}
