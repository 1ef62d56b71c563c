/*
 * Shows one web page whose Source, Title and busy indicator are all bound to a
 * WebViewProxyViewModel. The constructor lays out the controls and seeds the view model's Url from
 * the given Strona. OnAppearing then either loads that address directly or first loads the user's
 * premises cards. It asks for one, appends its code as an Id parameter and loads that; if no card
 * is chosen, the page pops. While the page is open, watching navigation clears the stored password
 * and last login date once a ChangePasswordSuccess address is reached.
 */
using Newtonsoft.Json;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class WebViewProxyPage : ContentPage
    {
        private WebViewProxyViewModel _viewModel;
        private WebView _webView;
        private ActivityIndicator _activityIndicator;
        private bool _wybierzLokal;
        private Strona _strona;

        public WebViewProxyPage(Strona aStrona, HtmlHelper aHtmlHelper, bool aWybierzLokal)
        {
            _webView = new WebView();
            _activityIndicator = new ActivityIndicator();
            _wybierzLokal = aWybierzLokal;

            _viewModel = new WebViewProxyViewModel(Navigation, aHtmlHelper);
            // The string bindings below ("Source", "Title", "IsAIVisible") resolve against this
            // view model.
            this.BindingContext = _viewModel;
            // The address must be set before OnAppearing, which may build "&Id=..." onto it; this
            // assumes RUrl already has a query string.
            _strona = aStrona;
            _viewModel.Url = aStrona.RUrl;

            StackLayout sl = new StackLayout();
            RelativeLayout relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(
                sl,
                   Constraint.Constant(0),
                   Constraint.Constant(0),
                   Constraint.RelativeToParent((parent) => { return parent.Width; }),
                   Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
            _webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Subscribed before the view is shown, so the first navigation is also observed.
            _webView.Navigating += WebBrowserNavigating;
            _webView.SetBinding(WebView.SourceProperty, new Binding("Source"));
            this.SetBinding(ContentPage.TitleProperty, new Binding("Title"));

            relativeLayout.Children.Add(
                _webView,
                   Constraint.Constant(0),
                   Constraint.Constant(0),
                   Constraint.RelativeToParent((parent) => { return parent.Width; }),
                   Constraint.RelativeToParent((parent) => { return parent.Height; })
);


            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            _activityIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, new Binding("IsAIVisible"));

            // The indicator is 32×32 and shifted by half its size from the web view's centre. For
            // a 400×800 web view it sits at x=184, y=384, exactly centred.
            relativeLayout.Children.Add(
                _activityIndicator,
                   Constraint.RelativeToView(_webView, (parent, sibling) => { return sibling.Width / 2 - 16; }),
                   Constraint.RelativeToView(_webView, (parent, sibling) => { return sibling.Height / 2 - 16; }),
                   Constraint.Constant(32),
                   Constraint.Constant(32)
    );
            

            Content = relativeLayout;
        }

        /// <summary>
        /// Runs on every appearance, so returning to this page repeats the card load and the
        /// choice. Being async void, exceptions from the awaited calls cannot be caught by the
        /// caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_wybierzLokal)
            {
                await _viewModel.WczytajKartyLokaliAsync(GlobalExtensions.Instance.UserName);
                int? lIdKartyLokalu = await PobierzIdKartyLokalu();
                if (lIdKartyLokalu.HasValue)
                {
                    // Starts from RUrl again instead of the current Url, so the Id is not stacked
                    // on repeat visits. A card code of 57 gives RUrl + "&Id=57".
                    _viewModel.Url = _strona.RUrl + String.Format("&Id={0}", lIdKartyLokalu);
                    // The source load is triggered only after Url holds its final value.
                    _viewModel.WczytajZrodlo.Execute(null);
                }
                else
                    this.Navigation.PopAsync();
            }
            else
                _viewModel.WczytajZrodlo.Execute(null);
        }

        /// <summary>
        /// Returns the chosen card's RKodLokalu, or null when there are no cards or no card matches
        /// the chosen text.
        /// </summary>
        private async Task<int?> PobierzIdKartyLokalu()
        {
            string lLokal = string.Empty;
            // The user is asked only when there are two or more cards, and one card is taken
            // without asking. With zero cards, lLokal stays empty and the result is null.
            if (_viewModel.KartyLokali.Length > 1)
                lLokal = await this.DisplayActionSheet("Wybierz lokal", null, null, _viewModel.KartyLokali);
            else if (_viewModel.KartyLokali.Length == 1)
                lLokal = _viewModel.KartyLokali[0];

            // Matches on the address text, so KartyLokali is expected to hold the RAdresLok
            // values. With duplicate addresses, the first card wins.
            KartaLokalu lLokalizacja = _viewModel.ListaKartLokali.Where(p => p.RAdresLok == lLokal).FirstOrDefault();
            if (!String.IsNullOrEmpty(lLokal) && lLokalizacja != null)
                return lLokalizacja.RKodLokalu;
            else
                return null;
        }

        /// <summary>
        /// Only inspects the address and never cancels the navigation, so the page still loads.
        /// </summary>
        private async void WebBrowserNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.Contains("ChangePasswordSuccess"))
            {
                GlobalExtensions.Instance.Password = String.Empty;
                GlobalExtensions.Instance.LastLoginDate = null;
            }
        }
    }
}
