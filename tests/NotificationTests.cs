/*
 * Checks the notification poll with the phone's manual clock. Each Tyknij fires the pending timer
 * once, and the messages loaded then become notifications: general ones once, and the user's own
 * only after login. The tests also check that notified messages are remembered across a restart
 * and that a failed load stops polling.
 */
using CyreTo.MobileApp.mEBOK.Helpers;
using Xamarin.Forms;
using Xunit;

namespace CyreTo.MobileApp.mEBOK.Tests
{
    public class NotificationTests : TestAplikacji
    {
        public NotificationTests()
        {
            Srodowisko.Uruchom();
            // Removing this stored list lets each test start as if nothing had been notified,
            // whatever earlier tests left behind.
            Na(() => Application.Current.Properties.Remove("ListaWiadomosci"));
            // The test waits for the menu document to finish before the first tick.
            CzekajNa("</html>");
        }

        void Tyknij()
        {
            // The next timer exists only once the previous poll has scheduled it, so the test
            // waits before firing.
            Czekaj(() => Telefon.OczekujaceTimery > 0, "the next poll");
            Telefon.Tyknij();
        }

        [Fact]
        public void EachTick_NotifiesWhatItLoaded_GeneralOnce_OwnWhenLoggedIn()
        {
            Tyknij();
            CzekajNa("[notification] 11: Przegląd gazowy - Przegląd instalacji gazowej odbędzie się 15 grudnia.");
            CzekajNa("[notification] 12: Zebranie mieszkańców");
            // A second tick before login must not repeat messages 11 and 12, which the count check
            // below confirms.
            Tyknij();
            Zaloguj("jan", "Tajne123");
            Tyknij();
            CzekajNa("[notification] 13: Rozliczenie wody");
            Assert.Equal((1, 1), (Ile("[notification] 11:"), Ile("[notification] 12:")));
            // There are three messages in total: two general ones and one for the logged-in user.
            Assert.Equal(3, GlobalExtensions.Instance.NoweWiadomosci.Count);
        }

        [Fact]
        public void GeneralMessage_NotNotifiedAgainAfterRestart()
        {
            Tyknij();
            CzekajNa("[notification] 11:");
            // Uspij and then Uruchom end the app and start it anew, so only what was persisted
            // survives.
            Telefon.Uspij();
            Srodowisko.Uruchom();
            Tyknij();
            // The general messages load again after the restart (count 2), but message 11 is not
            // notified a second time.
            Czekaj(() => GlobalExtensions.Instance.NoweWiadomosci.Count == 2 && Telefon.OczekujaceTimery > 0, "the poll after the restart");
            Assert.Equal(1, Ile("[notification] 11:"));
        }

        [Fact]
        public void FailedLoad_StopsPolling_WithoutEndingTheApp()
        {
            Srodowisko.Serwis.Stop();
            try
            {
                Tyknij();
                // The failed load gets time to finish. Then there must be no crash and no timer,
                // which means polling has stopped.
                Thread.Sleep(1000);
                Assert.DoesNotContain("[crash]", Nowe);
                Assert.Equal(0, Telefon.OczekujaceTimery);
            }
            finally
            {
                // The service restarts on the same port because HttpClient.DefaultProxy still
                // points there.
                Srodowisko.Serwis.Start(Srodowisko.Port);
            }
        }
    }
}
