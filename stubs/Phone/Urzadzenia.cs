// Stand-in for the phone's devices and platform services, registered in DependencyService by
// Telefon: notifications, calls, the gallery, the location, the app's property store and the
// system resources that a new Application asks for.
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XLabs.Platform.Services.Media;

namespace CyreTo.MobileApp.mEBOK.Stubs.Phone
{
    class Urzadzenia : INotifier, IPhoneCall, IMediaPicker, IGetGeoLocation, IDeserializer, ISystemResourcesProvider
    {
        readonly Telefon _telefon;
        readonly string _plikWlasciwosci;

        public Urzadzenia(Telefon aTelefon, string aPlikWlasciwosci)
        {
            _telefon = aTelefon;
            _plikWlasciwosci = aPlikWlasciwosci;
        }

        public void Notify(int aId, string aTemat, string aTresc)
        {
            _telefon.Wypisz($"[notification] {aId}: {aTemat} - {aTresc}");
        }

        public void MakeQuickCall(string aPhoneNumber)
        {
            _telefon.Wypisz($"[call] {aPhoneNumber}");
        }

        /// <summary>The gallery: the file named by PHONE_PHOTO, or null (a cancelled pick) when that is unset.</summary>
        public Task<MediaFile> SelectPhotoAsync(CameraMediaStorageOptions options)
        {
            var lPlik = Environment.GetEnvironmentVariable("PHONE_PHOTO");
            return Task.FromResult(string.IsNullOrEmpty(lPlik) ? null : new MediaFile(File.OpenRead(lPlik)));
        }

        /// <summary>The last known position, as the GPS (CrossGeolocator) gives it; null without one.</summary>
        public GeoLocation GetGeoLocation()
        {
            var lGps = CrossGeolocator.Current;
            if (!lGps.IsGeolocationAvailable)
                return null;
            var lPozycja = lGps.GetPositionAsync(0).Result;
            return new GeoLocation { Latitude = lPozycja.Latitude, Longitude = lPozycja.Longitude };
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            // Properties come from a JSON file rather than Android's isolated storage. Json.NET
            // gives back whole numbers as long and nested objects as JObject, so a value may not
            // come back with the type it was saved with.
            IDictionary<string, object> lWlasciwosci = File.Exists(_plikWlasciwosci)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_plikWlasciwosci))
                : new Dictionary<string, object>();
            return Task.FromResult(lWlasciwosci);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(_plikWlasciwosci, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }

        public IResourceDictionary GetSystemResources()
        {
            // Gives an empty dictionary, unlike Android, which supplies the Device.Styles entries,
            // so lookups of those keys find nothing here.
            return new ResourceDictionary();
        }
    }

    class Platforma : IPlatformServices
    {
        readonly Telefon _telefon;

        public Platforma(Telefon aTelefon)
        {
            _telefon = aTelefon;
        }

        public bool IsInvokeRequired => !_telefon.NaGlownymWatku;
        /// <summary>
        /// Always Light, whatever the system theme, unlike Android.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _telefon.Wstaw(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => _telefon.UstawTimer(interval, callback);
        public void OpenUriAction(Uri uri) => _telefon.Wypisz($"[open] {uri}");
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every named size is 14 here, while Android gives each NamedSize its own size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        public Ticker CreateTicker() => throw new NotSupportedException("no animations on the phone stand-in");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the phone stand-in");
        public void QuitApplication() { }
    }

    /// <summary>What a platform gives RelativeLayout: the objects that a constraint expression reads.</summary>
    class Wyszukiwanie : ExpressionVisitor, IExpressionSearch
    {
        readonly List<object> _znalezione = new List<object>();

        public List<T> FindObjects<T>(Expression expression) where T : class
        {
            _znalezione.Clear();
            Visit(expression);
            return _znalezione.OfType<T>().ToList();
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression is ConstantExpression lStala)
                _znalezione.Add(node.Member is FieldInfo lPole ? lPole.GetValue(lStala.Value) : ((PropertyInfo)node.Member).GetValue(lStala.Value));
            return base.VisitMember(node);
        }
    }
}
