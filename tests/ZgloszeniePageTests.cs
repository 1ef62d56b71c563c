/*
 * Drives the report page: fakes a device position through an environment variable, forces Polish
 * culture, checks the type picker and position field, then submits an incomplete form and a
 * complete one.
 */
using System.Globalization;
using CyreTo.MobileApp.mEBOK.Pages;
using Xunit;

namespace CyreTo.MobileApp.mEBOK.Tests
{
    public class ZgloszeniePageTests : TestAplikacji
    {
        [Fact]
        public void Form_ReportTypesFromService_LocationFromDevice_AllFiveFieldsChecked()
        {
            // Set before the page is created, so field 6 can show this position.
            Environment.SetEnvironmentVariable("PHONE_POSITION", "52.229676,21.012229");
            var lKultura = Na(() => CultureInfo.CurrentCulture);
            try
            {
                Na(() => CultureInfo.CurrentCulture = new CultureInfo("pl-PL"));
                Na(() => Nawigacja.PushAsync(new ZgloszeniePage()));
                CzekajNa("== Dodaj zgłoszenie ==");
                Assert.Contains("Picker: Awaria / Usterka / Porządek", Nowe);
                Assert.Contains("[6] : 52.229676,21.012229", Nowe);
                Wykonaj("enter 1 Jan", "enter 2 Kowalski", "enter 3 ul. Lipowa 1", "enter 4 500100200", "tap Zatwierdź");
                // Field 5 is still empty, so submission is refused.
                Assert.Contains("[alert] Błąd: Nie uzupełniono wszystkich pól (OK)", Nowe);
                Wykonaj("OK", "enter 5 Cieknie kran", "tap Zatwierdź");
                // The earlier alert should stay the only one, so the complete form raises none.
                Assert.Equal(1, Ile("[alert]"));
            }
            finally
            {
                // Restored in finally so later tests keep their culture and get no position.
                Na(() => CultureInfo.CurrentCulture = lKultura);
                Environment.SetEnvironmentVariable("PHONE_POSITION", null);
            }
        }
    }
}
