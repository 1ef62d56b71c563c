/*
 * Loads a page that needs the user's login into a web view, shows a busy indicator while it loads,
 * and also holds the list of premises cards for a user. WczytajZrodlo runs WczytajZrodloAsync,
 * which asks the service for login data and for page data keyed by ActionName, then sets Title.
 * HtmlHelper then builds the source from the stored user name, password, the login URL and Url.
 * ActionName is derived from Url on every read, so Url must be set before loading. Nawiguj
 * forwards its string parameter to HtmlHelper.GetAsync.
 */
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;

using Xamarin.Forms;

using CyreTo.MobileApp.mEBOK.Models;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CyreTo.MobileApp.mEBOK.ViewModels
{
    [SuppressMessage("ReSharper", "UnusedParameter.Local"),
    SuppressMessage("ReSharper", "ArrangeAccessorOwnerBody"),
    SuppressMessage("ReSharper", "InconsistentNaming")]
    public class WebViewProxyViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties

        #region services

        readonly IMobileEBOKServiceClient _MainService;
        readonly Xamarin.Forms.INavigation _Navigation;

        #endregion

        #region helpers

        HtmlHelper _htmlHelper;
        #endregion

        #region fields
        bool isAIVisible;
        Xamarin.Forms.HtmlWebViewSource source;
        string title;

        #endregion

        #region bindable properties

        public string Url { get; set;}

        /// <summary>
        /// Computed on each read with a new UrlHelper and never cached, so changing Url changes the
        /// action name used by the next load.
        /// </summary>
        public string ActionName
        {
            get
            {
                UrlHelper uH = new UrlHelper();
                return uH.GetActionNameFromUrl(Url);
            }
        }

        public System.Collections.Generic.List<KartaLokalu> ListaKartLokali { get; set; }
        /// <summary>
        /// Rebuilt on each read, one string per card in list order; a null list gives null and an
        /// empty list gives an empty array. string.Format with a null RAdresLok yields "" rather
        /// than null, so a card without an address still takes a slot as an empty string.
        /// </summary>
        public string[] KartyLokali {
            get
            {
                if (ListaKartLokali != null)
                {
                    var kartyLokali = new System.Collections.Generic.List<string>();
                    foreach (var kartaLokalu in ListaKartLokali)
                    {
                        string s = string.Format("{0}" , kartaLokalu.RAdresLok);
                        kartyLokali.Add(s);
                    }
                    return kartyLokali.ToArray();
                }
                else return null;
            }
        }
        #endregion

        #endregion

        #region CTor

        public WebViewProxyViewModel(
            Xamarin.Forms.INavigation aNavigation,
            HtmlHelper aHtmlHelper
            )
        {
            // isAIVisible already defaults to false, so this assigns no new value and raises no
            // event; it only makes the starting state explicit.
            IsAIVisible = false;
            _Navigation = aNavigation;
            _htmlHelper = aHtmlHelper;
            _MainService = new MobileEBOKServiceClient(new CustomHttpClient()
            {
                Timeout = System.TimeSpan.FromSeconds(30)
            });
        }

        #endregion

        #region Public Methods/Properties

        public bool IsAIVisible
        {
            get { return isAIVisible; }
            set
            {
                if (isAIVisible != value)
                {
                    isAIVisible = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsAIVisible"));
                }
            }
        }

        public Xamarin.Forms.HtmlWebViewSource Source
        {
            get { return source; }
            set
            {
                if (source != value)
                {
                    source = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Source"));
                }
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Title"));
                }
            }
        }

        #region commands

        Xamarin.Forms.Command _wczytajZrodlo;
        public Xamarin.Forms.Command WczytajZrodlo
        {
            get
            {
                return _wczytajZrodlo ??
                    (_wczytajZrodlo = new Xamarin.Forms.Command(async () => 
                        {
                            try
                            {
                                await WczytajZrodloAsync();
                            }
                            catch (System.Exception)
                            {
                                // Nothing awaits the command, so a failed load ends here and hides
                                // the indicator.
                                IsAIVisible = false;
                            }
                        }));
            }
        }

        public async Task WczytajZrodloAsync()
        {
            // The indicator stays on for the whole load and is hidden only after Source is set (or
            // by the command when the load fails). That way the spinner covers the gap until the
            // new page is in place.
            IsAIVisible = true;
            // Login data is fetched first, and its RUrl is passed to GetViewSource below together
            // with Url; both service calls must finish before anything is shown.
            var p = await _MainService.PobierzLogowanieAsync();
            var s = await _MainService.PobierzStroneAsync(ActionName);
            var u = p.RUrl;
            // Title is set before the HTML source is built, so if GetViewSource throws, the new
            // title stays while Source still holds the previous page.
            Title = s.RWebPageName;
            // The credentials come from the shared GlobalExtensions.Instance, not from this view
            // model, so they must be stored there before the load runs.
            var src = await _htmlHelper.GetViewSource(GlobalExtensions.Instance.UserName, GlobalExtensions.Instance.Password, u, Url);
            
            Source = src;
            IsAIVisible = false;
        }

        public async System.Threading.Tasks.Task WczytajKartyLokaliAsync(string aUzytkownik)
        {
            // Replaces the whole list but raises no PropertyChanged, so a binding to KartyLokali
            // sees the new cards only when it next reads that property.
            ListaKartLokali = await _MainService.ListaKartLokaliAsync(aUzytkownik);
        }

        Xamarin.Forms.Command _Nawiguj;
        public Xamarin.Forms.Command Nawiguj
        {
            get
            {
                // Cached like the other commands; the string command parameter goes straight to
                // HtmlHelper.GetAsync.
                return _Nawiguj
                    ?? (_Nawiguj = new Xamarin.Forms.Command<string>(
                        async (p) =>
                        {
                            await _htmlHelper.GetAsync(p);
                        }));
            }
        }
        #endregion

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
