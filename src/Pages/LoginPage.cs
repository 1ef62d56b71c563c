/*
 * Shows a login form and checks the entered credentials through the HtmlHelper against the login
 * URL. Construction builds the form and a hidden centred spinner, and the button click runs
 * Validate. On success the handler stores the credentials in the GlobalExtensions singleton,
 * removes this page from the navigation stack and optionally opens a follow-up page. On failure it
 * clears those stored values. Each time the page appears it refills the user name from the stored
 * value and empties the password.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Services;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class LoginPage : ContentPage
    {
        Entry _username;
        Entry _password;
        string _loginUrl;
        HtmlHelper _htmlHelper;
        /// <summary>
        /// May be null, in which case a successful login only pops this page and opens nothing new.
        /// </summary>
        ContentPage _pageToRedirect;
        ActivityIndicator _activityIndicator;

        public LoginPage(HtmlHelper aHtmlHelper, string aLoginUrl, ContentPage aPageToRedirect)
        {
            _htmlHelper = aHtmlHelper;
            _loginUrl = aLoginUrl;
            Title = "Logowanie";
            _pageToRedirect = aPageToRedirect;

            var stackLayout = new StackLayout
            {
                Padding = 50,
                BackgroundColor = Color.FromHex("#777777")
            };

            stackLayout.Children.Add(_username = new Entry
            {
                Placeholder = "Użytkownik",
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                HeightRequest = 40,
                WidthRequest = 150,
                BackgroundColor = Color.White,
                PlaceholderColor = Color.FromHex("#777777")
            });

            stackLayout.Children.Add(_password = new Entry
            {
                Placeholder = "Hasło",
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                IsPassword = true,
                TextColor = Color.Black,
                HeightRequest = 40,
                WidthRequest = 150,
                BackgroundColor = Color.White,
                PlaceholderColor = Color.FromHex("#777777")
            });

            var btnLogin = new Button
            {
                Text = "Zatwierdź",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.FromHex("#f2cd29"),

            };
            btnLogin.Clicked += OnButtonLoginClicked;
            stackLayout.Children.Add(btnLogin);

            // Positioning
            var relativeLayout = new RelativeLayout();
            // The form fills the whole relative layout, since both size constraints are recomputed
            // from the parent's current width and height.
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

            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // The spinner already has IsRunning set, so only its visibility is toggled to show or
            // hide progress.
            _activityIndicator.IsVisible = false;


            // The bounds place a 32×32 square at the centre. For a 400×800 layout that gives x =
            // 400/2 − 16 = 184 and y = 800/2 − 16 = 384.
            relativeLayout.Children.Add(_activityIndicator,
                                             () => new Rectangle(((relativeLayout.Width / 2) - 16), ((relativeLayout.Height / 2) - 16), 32, 32));

            Content = relativeLayout;
        }

        /// <summary>
        /// Shows the spinner, then rejects an empty user name before an empty password. Only when
        /// both are filled does it ask the helper to log in. Every false path hides the spinner
        /// itself. On true the spinner stays visible for the caller to hide after navigating.
        /// </summary>
        async Task<bool> Validate()
        {
            _activityIndicator.IsVisible = true;
            if (string.IsNullOrEmpty(_username.Text))
            {
                _activityIndicator.IsVisible = false;
                DisplayAlert("Błąd", "Proszę podać nazwę użytkownika", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(_password.Text))
            {
                _activityIndicator.IsVisible = false;
                DisplayAlert("Błąd", "Proszę podać hasło", "OK");
                return false;
            }

            // The helper's boolean answer is the whole login result: true means the credentials
            // were accepted for _loginUrl.
            var result = await _htmlHelper.GetCookieContainerForPage(_username.Text, _password.Text, _loginUrl);
            if (!result)
            {
                _activityIndicator.IsVisible = false;
                // Both fields are cleared after a rejected login, so the user must retype them.
                _username.Text = String.Empty;
                _password.Text = String.Empty;
                DisplayAlert("Błąd", "Podano nieprawidłowe dane", "OK");
                return false;
            }

            return result;
        }

        /// <summary>
        /// Any false result, from an empty field or rejected credentials, falls to the else branch.
        /// That branch wipes previously stored credentials and the login date.
        /// </summary>
        private async void OnButtonLoginClicked(object sender, EventArgs e)
        {
            var result = await Validate();

            if (result)
            {
                // The user name is stored upper-cased. For example, "abc" is saved as "ABC" and
                // shown that way when the page appears again.
                GlobalExtensions.Instance.UserName = _username.Text.ToUpper();
                GlobalExtensions.Instance.Password = _password.Text;
                GlobalExtensions.Instance.LastLoginDate = DateTime.Now;
                // This login page is popped first, then the redirect page is pushed onto the
                // remaining stack.
                Navigation.PopAsync();

                if (_pageToRedirect != null)
                {
                    Navigation.PushAsync(_pageToRedirect);
                }

                // Hiding the spinner here closes the path where Validate left it visible.
                _activityIndicator.IsVisible = false;

            }
            else
            {
                GlobalExtensions.Instance.UserName = String.Empty;
                GlobalExtensions.Instance.Password = String.Empty;
                GlobalExtensions.Instance.LastLoginDate = null;
            }
        }

        protected override void OnAppearing()
        {
            // A null or empty stored name becomes an empty string, and the password is always
            // cleared before the page is shown.
            _username.Text = string.IsNullOrEmpty(GlobalExtensions.Instance.UserName) ? string.Empty : GlobalExtensions.Instance.UserName;
            _password.Text = string.Empty;
            base.OnAppearing();
        }


    }
}
