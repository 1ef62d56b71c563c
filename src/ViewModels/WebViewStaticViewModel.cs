/*
 * Shows a static content page in a web view. WczytajZrodloAsync looks up page data by ActionName,
 * sets Title from it, then fetches the HTML by the page's document code and wraps it in a new
 * HtmlWebViewSource. The Title and Source setters raise PropertyChanged only when the value
 * changes. WczytajZrodlo is the bindable entry point to the load, and since ActionName is a plain
 * property it must be set before the command runs.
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
    [SuppressMessage("ReSharper", "InconsistentNaming"),
     SuppressMessage("ReSharper", "UnusedParameter.Local"),
     SuppressMessage("ReSharper", "ArrangeAccessorOwnerBody")]
    public class WebViewStaticViewModel : NavigationViewModel, System.ComponentModel.INotifyPropertyChanged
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

        string title;
        Xamarin.Forms.HtmlWebViewSource source;
        #endregion

        #region bindable properties
        public string ActionName { get; set;}
        #endregion

        #endregion

        #region CTor

        public WebViewStaticViewModel(
            Xamarin.Forms.INavigation aNavigation,
            HtmlHelper aHtmlHelper
            ) :
            base (aNavigation, aHtmlHelper)
        {
            _Navigation = aNavigation;
            _htmlHelper = aHtmlHelper;
            // Same client setup as the other web view models: one client per instance, with a
            // 30-second Timeout.
            _MainService = new MobileEBOKServiceClient(new CustomHttpClient()
                {
                    Timeout = System.TimeSpan.FromSeconds(30)
                });
        }

        #endregion

        #region Public Methods/Properties
        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Title"));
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

        #region commands
        Xamarin.Forms.Command _wczytajZrodlo;
        public Xamarin.Forms.Command WczytajZrodlo
        {
            get
            {
                // Built on first read and cached, so the view binds to one Command instance.
                return _wczytajZrodlo ??
                    (_wczytajZrodlo = new Xamarin.Forms.Command(async () =>
                        {
                            await WczytajZrodloAsync();
                        }));
            }
        }

        public async Task WczytajZrodloAsync()
        {
            // The two calls run in sequence because the content request needs RKodDokumentuHtml
            // from this first reply.
            var p = await _MainService.PobierzStroneAsync(ActionName);
            Title = p.RWebPageName;
            // The document code is turned into text with ToString() because the content call takes
            // a string key. If this call throws, Title has already changed while Source keeps the
            // old page.
            var s = await _MainService.PobierzTrescAsync(p.RKodDokumentuHtml.ToString());

            Source = new Xamarin.Forms.HtmlWebViewSource() { Html = s };
        }
        #endregion

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
