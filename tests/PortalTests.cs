/*
 * Checks pages served from the portal after login: proxy pages that keep the session, a fresh
 * HtmlHelper logging in again, choosing a flat, changing the password, the file page, and posting
 * a report with location and photo. Tests that end with PojawBezSerwisu reload a page while the
 * service is down and check that the app survives and that IsAIVisible ends false. Expected
 * addresses are built from Portal, against which relative links resolve.
 */
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Pages;
using CyreTo.MobileApp.mEBOK.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace CyreTo.MobileApp.mEBOK.Tests
{
    public class PortalTests : TestAplikacji
    {
        const string Portal = "http://service.example/Portal/";

        [Fact]
        public void PortalPage_TitleFromRecord_ContentWithSession_LinksKeepTheSession()
        {
            Zaloguj("jan", "Tajne123");
            Wykonaj("open ?ActionName=WiadomosciPartial");
            CzekajNa("<li>Rozliczenie wody: Rozliczenie za drugie półrocze czeka w portalu.</li>");
            // The title comes from the page record ("Wiadomości"), not from the action name.
            var lStrona = Assert.IsType<WebViewProxyPage>(Gora);
            Assert.Equal("Wiadomości", lStrona.Title);
            Assert.False(((WebViewProxyViewModel)lStrona.BindingContext).IsAIVisible);
            // This page never asks for a flat.
            Assert.DoesNotContain("[choose]", Nowe);
            // A relative link resolves against the portal, and its account data only shows if the
            // session cookie went with the request.
            Wykonaj("open Mobile?ActionName=PoprawDaneKonta");
            CzekajNa("E-mail: jan.kowalski@example.org");

            // The page reappears while the service is down, and IsAIVisible must end false.
            PojawBezSerwisu(lStrona);
            Assert.False(Na(() => ((WebViewProxyViewModel)lStrona.BindingContext).IsAIVisible));
        }

        [Fact]
        public async Task PortalPage_SessionGone_HtmlHelperLogsInAgain()
        {
            Zaloguj("jan", "Tajne123");
            // This reloads the service data, as each test's setup does. Per the test name, the
            // earlier portal session no longer holds afterwards.
            Srodowisko.Serwis.Wczytaj();
            Wykonaj("open ?ActionName=ListaZgloszenPartial");
            CzekajNa("Z/2026/1 Awaria: Cieknie kran w łazience (W realizacji)");
            // A helper that has not logged in yet, as a new App in the same process has.
            var lWidok = await new HtmlHelper().GetViewSource("jan", "Tajne123", Portal + "Account/LogOn", Portal + "Mobile?ActionName=ListaZgloszenPartial");
            // The new helper logs in with the given credentials before fetching the page, so the
            // list still comes back.
            Assert.Contains("Z/2026/1 Awaria", lWidok.Html);
        }

        [Fact]
        public void FlatChoice_TwoFlats_AsksAndPutsChosenIdOnAddress()
        {
            Zaloguj("jan", "Tajne123");
            Wykonaj("open ?ActionName=Oplaty");
            // With two flats, the app asks and lists both.
            CzekajNa("[choose] Wybierz lokal: ul. Lipowa 1 m. 12 / ul. Lipowa 3 garaż 4");
            Wykonaj("ul. Lipowa 3 garaż 4");
            CzekajNa("<li>Lokal: ul. Lipowa 3 garaż 4</li>");
            // The chosen flat's Id is appended to the page address, giving Id=102.
            Assert.Equal(Portal + "Mobile?ActionName=Oplaty&Id=102", Na(() => ((WebViewProxyViewModel)Gora.BindingContext).Url));
        }

        [Fact]
        public void FlatChoice_OneFlat_TakenWithoutAsking_IdOnceOnEachAppearance()
        {
            Zaloguj("anna", "Haslo456");
            Wykonaj("open ?ActionName=Oplaty");
            CzekajNa("<li>Lokal: ul. Brzozowa 7 m. 2</li>");
            Assert.DoesNotContain("[choose]", Nowe);
            var lStrona = Gora;
            // Disappearing and appearing again reloads the page, and with one flat there is still
            // no prompt.
            Na(() => { lStrona.SendDisappearing(); lStrona.SendAppearing(); return 0; });
            Czekaj(() => Ile("<li>Lokal: ul. Brzozowa 7 m. 2</li>") == 2);
            // The Id appears once even after two loads, so it is not appended again on each
            // appearance.
            Assert.Equal(Portal + "Mobile?ActionName=Oplaty&Id=201", Na(() => ((WebViewProxyViewModel)lStrona.BindingContext).Url));
        }

        [Fact]
        public void FlatChoice_NoneChosen_GoesBack()
        {
            Zaloguj("jan", "Tajne123");
            Wykonaj("open ?ActionName=Oplaty");
            CzekajNa("[choose] Wybierz lokal");
            // An empty answer means no flat was chosen, so the app returns to the menu without
            // loading the balance.
            Wykonaj("");
            Czekaj(() => Gora is WebViewMenuPage, "the menu");
            Assert.DoesNotContain("Saldo", Nowe);
        }

        [Fact]
        public void PasswordChange_Success_ClearsStoredPasswordAndLoginTime()
        {
            Zaloguj("jan", "Tajne123");
            Wykonaj("open ?ActionName=ChangePassword");
            CzekajNa("name=\"OldPassword\"");
            // The form values travel on the query string of the portal address.
            Wykonaj("open Mobile?ActionName=ChangePassword&OldPassword=Tajne123&NewPassword=Nowe789");
            CzekajNa("Hasło zostało zmienione.");
            // After a successful change, the stored password and login time are cleared, and the
            // service holds the new password.
            Assert.Equal(("", (DateTime?)null), Na(() => (GlobalExtensions.Instance.Password, GlobalExtensions.Instance.LastLoginDate)));
            Assert.Equal("Nowe789", Srodowisko.Serwis.Baza.Konta[0].Haslo);
        }

        [Fact]
        public void FilePage_CustomWebViewWithTheFileAddress()
        {
            Wykonaj("open DajPlik/?nazwaPliku=Regulamin.txt");
            // The log line gives the file address, content type and size before the text.
            CzekajNa("[file] " + Portal + "DajPlik/?nazwaPliku=Regulamin.txt: text/plain; charset=utf-8, 104 bytes\nRegulamin porządku domowego");
            var lWidok = Na(() => Gora.Descendants().OfType<CustomWebView>().Single());
            // The CustomWebView gets the full portal address, not the relative link.
            Assert.Equal(Portal + "DajPlik/?nazwaPliku=Regulamin.txt", lWidok.Uri);
        }

        [Fact]
        public void Report_AttachesLocationAndPhoto_PostsToPortal_NieClearsTheFlags()
        {
            var lZdjecie = Path.GetTempFileName();
            File.WriteAllBytes(lZdjecie, new byte[] { 1, 2, 3, 250, 251 });
            // The phone reads these variables as its position and the photo file.
            Environment.SetEnvironmentVariable("PHONE_POSITION", "52.2296756,21.0122287");
            Environment.SetEnvironmentVariable("PHONE_PHOTO", lZdjecie);
            try
            {
                Zaloguj("jan", "Tajne123");
                Wykonaj("open ?ActionName=DopiszZgloszenie");
                CzekajNa("[alert] Czy dołączyć dane lokalizacyjne do zgłoszenia? (Tak / Nie)");
                Wykonaj("Tak");
                CzekajNa("[alert] Czy dołączyć zdjęcie do zgłoszenia? (Tak / Nie)");
                Wykonaj("Tak");
                CzekajNa("<li>Zdjęcie: 5 bajtów</li>");
                var lZgloszenie = Srodowisko.Serwis.Baza.Zgloszenia.Last();
                // The position is written with five decimals and hemisphere letters: 52.2296756
                // becomes "52.22968N" and 21.0122287 becomes "21.01223E". The contact data is the
                // number App was started with.
                Assert.Equal(("jan", "52.22968N, 21.01223E", Srodowisko.Numer, "Jan Kowalski"),
                    (lZgloszenie.RUSERNAME, lZgloszenie.RLOKALIZACJA, lZgloszenie.RDANEKONTAKTOWE, lZgloszenie.RNAZWALOKATORA));
                // The photo bytes reach the service unchanged.
                Assert.Equal(File.ReadAllBytes(lZdjecie), lZgloszenie.RZDJECIE);
                Assert.Equal("Zgłoś usterkę", Gora.Title);

                var lStrona = Gora;
                // Appearing again starts another report, which asks both questions again.
                Na(() => { lStrona.SendDisappearing(); lStrona.SendAppearing(); return 0; });
                Wykonaj("Nie", "Nie");
                // The second report brings the service's list to four.
                Czekaj(() => Srodowisko.Serwis.Baza.Zgloszenia.Count == 4, "the second report");
                var lModel = (WebViewZgloszeniaViewModel)lStrona.BindingContext;
                // Answering "Nie" resets both flags, which were true after the first report.
                Assert.Equal((false, false), Na(() => (lModel.AddLocation, lModel.AddPhoto)));
                lZgloszenie = Srodowisko.Serwis.Baza.Zgloszenia.Last();
                // Without the attachments, the location is empty and the photo has zero bytes.
                Assert.Equal(("", 0), (lZgloszenie.RLOKALIZACJA, lZgloszenie.RZDJECIE.Length));

                // The two "Nie" answers reply to the questions asked when the page reappears.
                PojawBezSerwisu(lStrona, "Nie", "Nie");
                Assert.False(Na(() => lModel.IsAIVisible));
            }
            finally
            {
                // The variables are cleared in finally so that later tests get no position or
                // photo.
                Environment.SetEnvironmentVariable("PHONE_POSITION", null);
                Environment.SetEnvironmentVariable("PHONE_PHOTO", null);
            }
        }
    }
}
