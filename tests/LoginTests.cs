/*
 * Drives the login page through the phone's text commands to check its validation alerts,
 * wrong-password handling, the redirect through login, silent re-login after a lapsed session, and
 * log off. TestAplikacji's constructor starts each test on the menu, logged off, and Na runs reads
 * and writes of app state on the main thread.
 */
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Pages;
using Xamarin.Forms;
using Xunit;

namespace CyreTo.MobileApp.mEBOK.Tests
{
    public class LoginTests : TestAplikacji
    {
        /// <summary>
        /// The test waits until the page is rendered so that the enter and tap commands that follow
        /// act on it.
        /// </summary>
        void OtworzLogowanie()
        {
            Wykonaj("open ?ActionName=Logowanie");
            Czekaj(() => Gora is LoginPage && Gora.IsPlatformEnabled, "the login page");
        }

        [Fact]
        public void EmptyUserOrPassword_Alerts()
        {
            OtworzLogowanie();
            Wykonaj("tap Zatwierdź");
            // The user name is checked first. The password alert only appears once a name has been
            // entered.
            Assert.Contains("[alert] Błąd: Proszę podać nazwę użytkownika (OK)", Nowe);
            // "OK" closes the open alert before the next field is filled.
            Wykonaj("OK", "enter 1 jan", "tap Zatwierdź");
            Assert.Contains("[alert] Błąd: Proszę podać hasło (OK)", Nowe);
            Wykonaj("OK");
        }

        [Fact]
        public void WrongPassword_Alerts_ClearsFieldsAndStoredCredentials()
        {
            OtworzLogowanie();
            // Marker values in the stored credentials let the test see that a failed login clears
            // them.
            Na(() => GlobalExtensions.Instance.UserName = GlobalExtensions.Instance.Password = "STARE");
            Wykonaj("enter 1 jan", "enter 2 zle", "tap Zatwierdź");
            // The rejection arrives after a round trip to the service, so the test waits for the
            // alert instead of asserting at once.
            CzekajNa("[alert] Błąd: Podano nieprawidłowe dane (OK)");
            Wykonaj("OK");
            Czekaj(() => GlobalExtensions.Instance.Password == "");
            Assert.Equal("", Na(() => GlobalExtensions.Instance.UserName));
            // Every Entry on the page must be emptied, not only the stored values.
            Assert.All(Na(() => Gora.Descendants().OfType<Entry>().Select(p => p.Text).ToList()), Assert.Empty);
            Assert.IsType<LoginPage>(Gora);
        }

        [Fact]
        public void PageNeedingLogin_GoesThroughLogin_ThenShowsInPlaceOfLoginPage()
        {
            // This page needs a login, so the app shows the login page before it.
            Wykonaj("open ?ActionName=Ogloszenia");
            Czekaj(() => Gora is LoginPage && Gora.IsPlatformEnabled, "the login page");
            Wykonaj("enter 1 jan", "enter 2 Tajne123", "tap Zatwierdź");
            CzekajNa("Wymiana wodomierzy");
            // The user name is stored upper-cased ("jan" becomes "JAN"), and the password is kept
            // in GlobalExtensions.
            Assert.Equal(("JAN", "Tajne123", true), Na(() => (GlobalExtensions.Instance.UserName, GlobalExtensions.Instance.Password, GlobalExtensions.Instance.IsLogged)));
            // The password must not appear among the values in Application.Current.Properties.
            Assert.DoesNotContain("Tajne123", Na(() => Application.Current.Properties.Values.Select(p => p?.ToString()).ToList()));
            // After the login, the requested page takes the login page's place, and no LoginPage
            // stays between it and the menu.
            Assert.Equal(new[] { typeof(WebViewMenuPage), typeof(WebViewStaticPage) }, Na(() => Nawigacja.Navigation.NavigationStack.Select(p => p.GetType()).ToArray()));
            Assert.Equal("Ogłoszenia zarządu", Gora.Title);
        }

        [Fact]
        public void LapsedSession_LogsInSilently_OrShowsLoginPageWhenThatFails()
        {
            Zaloguj("jan", "Tajne123");
            // Moving the last login two minutes back makes the session count as lapsed, so the
            // next protected page triggers a login with the stored credentials.
            Na(() => GlobalExtensions.Instance.LastLoginDate = DateTime.Now.AddMinutes(-2));
            // Only output after this point is searched, so the login page shown earlier by Zaloguj
            // does not count.
            var lPoLogowaniu = Nowe.Length;
            Wykonaj("open ?ActionName=WiadomosciPartial");
            CzekajNa("Rozliczenie wody");
            Assert.DoesNotContain("== Logowanie ==", Nowe.Substring(lPoLogowaniu));
            Assert.True(Na(() => GlobalExtensions.Instance.IsLogged));

            Wykonaj("back");
            Czekaj(() => Gora is WebViewMenuPage);
            // A wrong stored password makes the silent login fail, so the login page must appear
            // instead.
            Na(() => GlobalExtensions.Instance.Password = "zle");
            Na(() => GlobalExtensions.Instance.LastLoginDate = DateTime.Now.AddMinutes(-2));
            Wykonaj("open ?ActionName=WiadomosciPartial");
            Czekaj(() => Gora is LoginPage, "the login page");
        }

        [Fact]
        public void LogOff_ClearsSavedCredentials()
        {
            Zaloguj("jan", "Tajne123");
            Wykonaj("open ?ActionName=LogOff");
            Czekaj(() => GlobalExtensions.Instance.UserName == "");
            // Log off clears LastLoginDate to null, not only the name and password.
            Assert.Equal(("", (DateTime?)null), Na(() => (GlobalExtensions.Instance.Password, GlobalExtensions.Instance.LastLoginDate)));
        }
    }
}
