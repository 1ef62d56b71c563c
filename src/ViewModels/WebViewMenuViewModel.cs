/*
 * Fetches a menu page as an HTML string from the mEBOK service client and exposes it as a bindable
 * HtmlWebViewSource for a web view. Running the WczytajMenu command calls WczytajMenuAsync, which
 * awaits the service and replaces Source. The Source setter raises PropertyChanged so the bound
 * view picks up the new page. Each instance builds its own service client in the constructor.
 */
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;

using Xamarin.Forms;
using System.Diagnostics.CodeAnalysis;

namespace CyreTo.MobileApp.mEBOK.ViewModels
{
    [SuppressMessage("ReSharper", "ArrangeAccessorOwnerBody"),
    SuppressMessage("ReSharper", "UnusedParameter.Local")]
    public class WebViewMenuViewModel : NavigationViewModel, System.ComponentModel.INotifyPropertyChanged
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

        Xamarin.Forms.HtmlWebViewSource source;
        #endregion

        #endregion

        #region CTor

        public WebViewMenuViewModel(
            Xamarin.Forms.INavigation aNavigation,
            HtmlHelper aHtmlHelper
            ) :
            base(aNavigation, aHtmlHelper)
        {
            _Navigation = aNavigation;
            _htmlHelper = aHtmlHelper;
            // The client is built here rather than passed in, with a 30-second Timeout set on the
            // CustomHttpClient it wraps, so every view model instance holds its own separate
            // client.
            _MainService = new MobileEBOKServiceClient(new CustomHttpClient()
            {
                Timeout = System.TimeSpan.FromSeconds(30)
            });
        }

        #endregion

        #region Public Methods/Properties

        public Xamarin.Forms.HtmlWebViewSource Source
        {
            get { return source; }
            set
            {
                // A freshly built HtmlWebViewSource is a different object from the previous one,
                // so each completed load passes this check and notifies.
                if (source != value)
                {
                    source = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Source"));
                }
            }
        }
        #region commands
        Xamarin.Forms.Command _wczytajMenu;
        public Xamarin.Forms.Command WczytajMenu
        {
            get
            {
                // Built on first read and cached in the field, so the view always binds to the
                // same Command instance.
                return _wczytajMenu ??
                    (_wczytajMenu = new Xamarin.Forms.Command(async () =>
                        {
                            await WczytajMenuAsync();
                        }));
            }
        }

        public async Task WczytajMenuAsync()
        {
            string s = await _MainService.PobierzMenuAsync();
            Source = new Xamarin.Forms.HtmlWebViewSource() { Html = s };
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

    }
}
