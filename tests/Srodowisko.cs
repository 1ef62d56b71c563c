using System.Net;
using CyreTo.MobileApp.mEBOK;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Pages;
using CyreTo.MobileApp.mEBOK.Stubs.Phone;
using CyreTo.MobileApp.mEBOK.Stubs.Service;
using Xamarin.Forms;
using Xunit;

// The phone, App and GlobalExtensions are process-wide: the tests share them and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreTo.MobileApp.mEBOK.Tests
{
    /// <summary>
    /// One service stand-in, reached through HttpClient.DefaultProxy, and one phone that starts App
    /// as the example does.
    /// </summary>
    public static class Srodowisko
    {
        public const string Numer = "500100200";
        public static readonly Telefon Telefon;
        public static readonly ServiceStandIn Serwis = new ServiceStandIn();
        public static readonly int Port;
        static readonly HtmlHelper HtmlHelper = new HtmlHelper();

        static Srodowisko()
        {
            Port = Serwis.Start(0);
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{Port}");
            Telefon = new Telefon(Path.Combine(Path.GetTempPath(), $"mebok-{Guid.NewGuid():N}.json"), TextWriter.Null, aRecznyZegar: true);
            HtmlHelper.OnUpdateCookieContainer += (s, e) => UserInfo.CookieContainer = HtmlHelper.CookieContainer;
            Uruchom();
        }

        /// <summary>Starts App as a new process of the app would.</summary>
        public static void Uruchom()
        {
            GlobalExtensions.Instance.Initialized = false;
            // A local, since the main thread can't read this class's fields while its static constructor runs.
            var lHtmlHelper = HtmlHelper;
            Telefon.Uruchom(() => new App(lHtmlHelper, Numer));
        }
    }

    /// <summary>Each test starts on the menu, logged off, with fresh service data.</summary>
    public abstract class TestAplikacji
    {
        readonly int _poczatek;

        protected TestAplikacji()
        {
            Srodowisko.Serwis.Wczytaj();
            for (var lGlebokosc = Na(() => Nawigacja.Navigation.NavigationStack.Count); lGlebokosc > 1; lGlebokosc--)
            {
                Wykonaj("back");
                Czekaj(() => Nawigacja.Navigation.NavigationStack.Count < lGlebokosc && Nawigacja.CurrentPage.IsPlatformEnabled);
            }
            Na(() => GlobalExtensions.Instance.UserName = GlobalExtensions.Instance.Password = string.Empty);
            Na(() => GlobalExtensions.Instance.LastLoginDate = null);
            _poczatek = Telefon.Zapis.Length;
        }

        protected static Telefon Telefon => Srodowisko.Telefon;
        protected static NavigationPage Nawigacja => (NavigationPage)Telefon.Aplikacja.MainPage;
        protected static Page Gora => Na(() => Nawigacja.CurrentPage);

        /// <summary>What the phone has shown since the test began.</summary>
        protected string Nowe => Telefon.Zapis.Substring(_poczatek);

        protected static T Na<T>(Func<T> aFunkcja) => Telefon.NaGlownym(aFunkcja);

        protected static void Wykonaj(params string[] aLinie)
        {
            foreach (var lLinia in aLinie)
                Telefon.Wykonaj(lLinia);
        }

        protected static void Czekaj(Func<bool> aWarunek, string aCo = "the condition")
        {
            var lKoniec = DateTime.Now.AddSeconds(15);
            while (!Na(aWarunek))
            {
                Assert.True(DateTime.Now < lKoniec, $"waited in vain for {aCo}");
                Thread.Sleep(20);
            }
        }

        protected void CzekajNa(string aTekst) => Czekaj(() => Nowe.Contains(aTekst), aTekst);

        protected int Ile(string aTekst) => Nowe.Split(aTekst).Length - 1;

        /// <summary>
        /// aStrona appears again, as after the app resumes, while the service is down; aOdpowiedzi
        /// answer its dialogs. The load fails without ending the app.
        /// </summary>
        protected void PojawBezSerwisu(Page aStrona, params string[] aOdpowiedzi)
        {
            Srodowisko.Serwis.Stop();
            try
            {
                Na(() => { aStrona.SendDisappearing(); aStrona.SendAppearing(); return 0; });
                Wykonaj(aOdpowiedzi);
                Thread.Sleep(1000);
                Assert.DoesNotContain("[crash]", Nowe);
            }
            finally
            {
                Srodowisko.Serwis.Start(Srodowisko.Port);
            }
        }

        protected void Zaloguj(string aUzytkownik, string aHaslo)
        {
            Wykonaj("open ?ActionName=Logowanie");
            Czekaj(() => Gora is LoginPage && Gora.IsPlatformEnabled, "the login page");
            Wykonaj($"enter 1 {aUzytkownik}", $"enter 2 {aHaslo}", "tap Zatwierdź");
            Czekaj(() => GlobalExtensions.Instance.IsLogged && Gora is WebViewMenuPage, "the login");
        }
    }
}
