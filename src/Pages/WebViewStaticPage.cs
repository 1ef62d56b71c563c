/*
 * Shows a full-screen web view whose address and title are bound to a WebViewStaticViewModel,
 * which receives the action name and an HtmlHelper. The constructor builds the layout and
 * bindings, and each time the page appears it asks the view model to load its source. Every
 * navigation the web view starts is intercepted first: mail links go to the system, some addresses
 * are blocked, phone links ask before calling, and anything else is handed to the view model's
 * navigation command.
 */
using System;

using System.Runtime.CompilerServices;

using Xamarin.Forms;

using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.ViewModels;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class WebViewStaticPage : ContentPage
    {
        /// <summary>
        /// Widok modelu.
        /// </summary>
        WebViewStaticViewModel _viewModel;

        /// <summary>
        /// Strona z przeglądarką.
        /// </summary>
        WebView _webView;

        /// <summary>
        /// Ikona aktywności.
        /// </summary>
        ActivityIndicator _activityIndicator;

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="actionName">Akcja uruchamiana w przeglądarce.</param>
        /// <param name="aHtmlHelper">Pomocnik do <see cref="HtmlHelper"/></param>
        public WebViewStaticPage(string actionName, HtmlHelper aHtmlHelper)
        {
            _webView = new WebView();

            _activityIndicator = new ActivityIndicator();

            _viewModel = new WebViewStaticViewModel(this.Navigation, aHtmlHelper);
            // The binding context is set before the bindings below are created, so they resolve
            // against this view model.
            this.BindingContext = _viewModel;
            _viewModel.ActionName = actionName;

            var layout = new StackLayout()
            {
                Children =
                {
                    (_webView = new WebView()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        }
                    )
                }
            };

            // This binds the WebView created inside the layout, since _webView was reassigned
            // there.
            _webView.SetBinding<WebViewStaticViewModel>(WebView.SourceProperty, vm => vm.Source);

            this.SetBinding<WebViewStaticViewModel>(Page.TitleProperty, vm => vm.Title);

            _webView.Navigating += WebBrowserNavigating;

            var relativeLayout = new RelativeLayout();
            // Pins the stack to the origin and sizes it to the parent's full width and height.
            relativeLayout.Children.Add(layout,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) => { return parent.Width; }),
                        Constraint.RelativeToParent((parent) => { return parent.Height; }));

            this.Content = relativeLayout;
        }
        #endregion

        #region Metody przesłonięte

        /// <summary>
        /// Metoda uruchamiana kiedy strona ustawia się na wierzchu.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page reloads the source.
            _viewModel.WczytajZrodlo.Execute(null);
        }
        #endregion

        #region Metody

        /// <summary>
        /// Metoda uruchamiana podczas zmiany lokalizacji.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void WebBrowserNavigating(object sender, WebNavigatingEventArgs e)
        {
            // None of these checks returns early, so a mailto URL without CallNumber= also reaches
            // the final else branch.
            if (e.Url.StartsWith("mailto"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }

            if (e.Url.StartsWith("file:") ||
                e.Url.StartsWith("http://") && e.Url.Contains("ReturnUrl"))
            {
                e.Cancel = true;
            }

            // The navigation is always cancelled, and Zadzwon gets the whole URL only after the
            // user picks Tak.
            if (e.Url.Contains("CallNumber="))
            {
                e.Cancel = true;
                if (await DisplayAlert("Połączenie", "Czy nawiązać połączenie telefoniczne?", "Tak", "Nie"))
                {
                    _viewModel.Zadzwon(e.Url);
                }
            }
            else
            {
                // CanExecute receives the event arguments, while Execute receives only the URL
                // string.
                if (!string.IsNullOrEmpty(e.Url) && _viewModel.Nawiguj.CanExecute(e))
                {
                    _viewModel.Nawiguj.Execute(e.Url);
                }
            }
        }
        #endregion
    }
}
