/*
 * Hosts a full-screen WebView whose address comes from a WebViewMenuViewModel bound as the page's
 * context. Each time the page appears it runs the view model's WczytajMenu command. Every
 * navigation the WebView starts passes through WebBrowserNavigating. That handler opens mail links
 * outside the app, cancels some URLs, and hands URLs to the view model's Nawiguj command.
 */
using System;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.ViewModels;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class WebViewMenuPage : ContentPage
    {
        WebViewMenuViewModel _viewModel;
        WebView _webView;
        ActivityIndicator _activityIndicator;
        public WebViewMenuPage(HtmlHelper aHtmlHelper)
        {

            _webView = new WebView();
            _activityIndicator = new ActivityIndicator();

            Title = " Osiedle Przykładowe";

            // The view model receives this page's Navigation, so its commands can push or pop
            // pages.
            _viewModel = new WebViewMenuViewModel(Navigation, aHtmlHelper);

            BindingContext = _viewModel;

            var stackLayout = new StackLayout();

            //whole webview with the navigation itself
            var relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(
                stackLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                })
            );


            _webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // The displayed page follows the view model's Source property, so setting Source there
            // changes what the WebView loads.
            _webView.SetBinding<WebViewMenuViewModel>(WebView.SourceProperty, vm => vm.Source);
            _webView.Navigating += WebBrowserNavigating;

            // The WebView is added after the stack layout and given the same full-size
            // constraints, so it covers the whole page.
            relativeLayout.Children.Add(_webView,
                           Constraint.Constant(0),
                           Constraint.Constant(0),
                           Constraint.RelativeToParent((parent) =>
                           {
                               return parent.Width;
                           }),
                           Constraint.RelativeToParent((parent) =>
                           {
                               return parent.Height;
                           })
                        );

            Content = relativeLayout;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // WczytajMenu runs on every appearance, not only the first, so returning to this page
            // reloads the menu.
            _viewModel.WczytajMenu.Execute(null);
        }

        /// <summary>
        /// The three checks are independent: a URL cancelled by an earlier check still reaches the
        /// Nawiguj call.
        /// </summary>
        void WebBrowserNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("mailto"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }

            // Blocks file URLs, and plain-HTTP URLs that carry a ReturnUrl parameter, from loading
            // in the WebView.
            if (e.Url.StartsWith("file:") || (e.Url.StartsWith("http://") && e.Url.Contains("ReturnUrl")))
            {

                e.Cancel = true;
            }

            // CanExecute receives the whole event args, while Execute receives only the URL
            // string.
            if (!string.IsNullOrEmpty(e.Url) && _viewModel.Nawiguj.CanExecute(e))
            {
                _viewModel.Nawiguj.Execute(e.Url);
            }
        }




    }
}
