/*
 * Displays the page at a given address in a CustomWebView under a fixed title. The page's content
 * is a RelativeLayout holding an empty StackLayout and then the web view. Both children are pinned
 * at the origin and sized to the layout's full width and height, so they fill the same area.
 */
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.ViewModels;
using System;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class WebViewFilePage : ContentPage
    {
        private WebViewMenuViewModel _viewModel;

        public WebViewFilePage(string aUrl)
        {

            Title = " Przykładowa Spółdzielnia";

            // Bind our Page to our ViewModel.
            BindingContext = _viewModel;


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


            // The address goes straight into the CustomWebView's Uri property; this page does no
            // loading or checking of it.
            var webView = new CustomWebView
            {
                Uri = aUrl,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };


            // Added after the StackLayout, so the web view is drawn on top of it in the same
            // full-size area.
            relativeLayout.Children.Add(webView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            Content = relativeLayout;
        }

    }
}
