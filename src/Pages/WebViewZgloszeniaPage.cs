/*
 * Shows a web page for a report, driven by a view model that holds the address, title, web source
 * and spinner visibility. The constructor builds that view model from the page's Navigation and
 * the given HtmlHelper, sets its Url from the Strona and binds the web view's Source, the page
 * Title and the spinner's visibility to it. When the page appears, it asks two yes/no questions in
 * turn and stores the answers on the view model. Only then does it execute the view model's
 * WczytajZrodlo command.
 */
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.ViewModels;
using System;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class WebViewZgloszeniaPage : ContentPage
    {
        private WebViewZgloszeniaViewModel _viewModel;
        private WebView _webView=new WebView();
        private ActivityIndicator _activityIndicator =new ActivityIndicator();
        public WebViewZgloszeniaPage(Strona aStrona,HtmlHelper aHtmlHelper)
        {
           

            _viewModel = new WebViewZgloszeniaViewModel(Navigation,aHtmlHelper);

            // Bind our Page to our ViewModel.
            BindingContext = _viewModel;

            // The address comes from the Strona's RUrl. WczytajZrodlo is executed only later, in
            // OnAppearing.
            _viewModel.Url = aStrona.RUrl;

            var stackLayout = new StackLayout()
            {
            };

            var relativeLayout = new RelativeLayout();

            relativeLayout.Children.Add(stackLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );


            _webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Source and Title are bound by expression to the view model set as BindingContext
            // above, so they follow its values rather than being set here.
            _webView.SetBinding(WebView.SourceProperty, (WebViewZgloszeniaViewModel vm) => vm.Source);
            this.SetBinding(Page.TitleProperty, (WebViewZgloszeniaViewModel vm) => vm.Title);

         
            relativeLayout.Children.Add(_webView,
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

            _activityIndicator.SetBinding(IsVisibleProperty, (WebViewZgloszeniaViewModel vm) => vm.IsAIVisible);

            // The bounds expression is re-evaluated on layout to keep a 32x32 spinner centred;
            // e.g. in a 400x800 layout its corner lands at (184, 384).
            relativeLayout.Children.Add(_activityIndicator,
                 () => new Rectangle(((relativeLayout.Width / 2) - 16), ((relativeLayout.Height / 2) - 16), 32, 32));




            Content = relativeLayout;
        }

        /// <summary>
        /// OnAppearing runs each time the page becomes visible, so both questions and the command
        /// run again on every return here; being async void, nothing waits for it.
        /// </summary>
        protected async override void OnAppearing()
        {

            base.OnAppearing();

            // Each question is awaited before the next one is shown.
            bool result = await DisplayAlert("", "Czy dołączyć dane lokalizacyjne do zgłoszenia?", "Tak", "Nie");

            // DisplayAlert yields true for "Tak" and false for "Nie".
            _viewModel.AddLocation = result;

            result = await DisplayAlert("", "Czy dołączyć zdjęcie do zgłoszenia?", "Tak", "Nie");

            _viewModel.AddPhoto = result;

            // Runs only after both answers are stored, so the command sees the current AddLocation
            // and AddPhoto; it takes a null parameter.
            _viewModel.WczytajZrodlo.Execute(null);
        }



    }
}
