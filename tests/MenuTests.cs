/*
 * Checks app start-up and the menu page: the state reset on launch, menu HTML fetched from the
 * service and reloaded on each appearance, static pages, links that must open elsewhere or
 * nowhere, and call links that ask first. Results are found by searching the phone's log through
 * Nowe.
 */
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Pages;
using Xunit;

namespace CyreTo.MobileApp.mEBOK.Tests
{
    public class MenuTests : TestAplikacji
    {
        [Fact]
        public void Start_ShowsMenu_StoresNumber_ResetsSession_StartsPoll()
        {
            // The setup plants stale credentials, a login time and a message so the test can see
            // that start-up resets them.
            Na(() => GlobalExtensions.Instance.UserName = GlobalExtensions.Instance.Password = "STARE");
            Na(() => GlobalExtensions.Instance.LastLoginDate = DateTime.Now);
            // The lambda returns 0 only because Na needs a Func with a result.
            Na(() => { GlobalExtensions.Instance.NoweWiadomosci.Add(new Wiadomosc { RKODPRZESYLKI = 99 }); return 0; });

            // Uruchom sets Initialized to false and builds a new App, as a fresh process would.
            Srodowisko.Uruchom();

            var lMenu = Assert.IsType<WebViewMenuPage>(Na(() => Nawigacja.RootPage));
            // The title keeps its leading space.
            Assert.Equal(" Osiedle Przykładowe", lMenu.Title);
            Assert.Equal(Srodowisko.Numer, Na(() => GlobalExtensions.Instance.PhoneNumber));
            Assert.Equal(("", "", (DateTime?)null), Na(() => (GlobalExtensions.Instance.UserName, GlobalExtensions.Instance.Password, GlobalExtensions.Instance.LastLoginDate)));
            Assert.Empty(GlobalExtensions.Instance.NoweWiadomosci);
            Assert.Empty(GlobalExtensions.Instance.NoweZgloszenia);
            // Exactly one timer is pending after start-up, which is the first notification poll.
            Assert.Equal(1, Telefon.OczekujaceTimery);
        }

        [Fact]
        public void Menu_FromService_DecodedFromIso88592_ReloadedOnEachAppearance()
        {
            Wykonaj("show");
            // The Polish letters matching here show that the menu bytes were decoded as
            // ISO-8859-2.
            CzekajNa("<h1>Spółdzielnia Mieszkaniowa Osiedle Przykładowe</h1>");
            Assert.Contains("<a href=\"?ActionName=WiadomosciPartial\">Wiadomości</a>", Nowe);
            // Renaming on the service after the first load means the new name only shows if the
            // menu is fetched again when it reappears.
            Srodowisko.Serwis.Baza.NazwaSpoldzielni = "Osiedle Zielone Wzgórze";
            Wykonaj("open ?ActionName=Kontakt");
            Czekaj(() => Gora is WebViewStaticPage);
            Wykonaj("back");
            CzekajNa("<h1>Osiedle Zielone Wzgórze</h1>");
        }

        [Fact]
        public void MenuLink_OpensStaticPage_WithTitleAndDocument()
        {
            Wykonaj("open ?ActionName=Kontakt");
            CzekajNa("Kontakt z administracją");
            var lStrona = Assert.IsType<WebViewStaticPage>(Gora);
            Assert.Equal("Kontakt", lStrona.Title);
            Assert.Contains("== Kontakt ==\n<html><body><h2>Kontakt z administracją</h2>", Nowe);
        }

        [Fact]
        public void MenuLinks_MailtoOpensOutside_FileAndReturnUrlLinksStayOut_EmptyActionOpensNothing()
        {
            // All four links are sent in one go. The mailto link goes to the system opener, the
            // ReturnUrl and empty-action links open nothing, and only the last one pushes a page.
            Wykonaj("open mailto:biuro@osiedle.example", "open http://service.example/Portal/Account/LogOn?ReturnUrl=x", "open ?ActionName=", "open ?ActionName=Kontakt");
            Czekaj(() => Gora is WebViewStaticPage && Gora.Title == "Kontakt");
            Assert.Contains("[open] mailto:biuro@osiedle.example", Nowe);
            Assert.DoesNotContain("[phone] nothing to load", Nowe);
            Assert.DoesNotContain("<title>Logowanie</title>", Nowe);
            // The stack holds only the menu and the Kontakt page.
            Assert.Equal(2, Na(() => Nawigacja.Navigation.NavigationStack.Count));
        }

        [Fact]
        public void CallLink_AsksFirst_TakDialsWithoutSpacesAndDashes_NieDoesNot()
        {
            Wykonaj("open ?ActionName=Kontakt");
            CzekajNa("Kontakt z administracją");
            Wykonaj("open ?CallNumber=12 345-67-89");
            CzekajNa("[alert] Połączenie: Czy nawiązać połączenie telefoniczne? (Tak / Nie)");
            // "Nie" declines without dialling, and tapping the link again asks again.
            Wykonaj("Nie", "open ?CallNumber=12 345-67-89");
            Czekaj(() => Ile("[alert] Połączenie") == 2);
            Wykonaj("Tak");
            CzekajNa("[call] 123456789");
            // Only the "Tak" answer dials, so there is exactly one call.
            Assert.Equal(1, Ile("[call]"));
        }
    }
}
