// Stand-in for the housing cooperative's REST service and web portal: the shape of its database,
// loaded from data.json beside it. Changes are kept in memory while the stand-in runs.
using CyreTo.MobileApp.mEBOK.Models;

namespace CyreTo.MobileApp.mEBOK.Stubs.Service
{
    public class Baza
    {
        public string NazwaSpoldzielni { get; set; }
        public List<Konto> Konta { get; set; }
        public List<Wiadomosc> Wiadomosci { get; set; }
        public List<Zgloszenie> Zgloszenia { get; set; }
        public List<TypZgloszenia> TypyZgloszen { get; set; }
        public List<Strona> Strony { get; set; }
        public Dictionary<int, string> Dokumenty { get; set; }
        public Dictionary<string, string> Pliki { get; set; }
    }

    public class Konto
    {
        public string Haslo { get; set; }
        public Uzytkownik Dane { get; set; }
        public List<Lokal> Lokale { get; set; }
    }

    public class Lokal
    {
        public KartaLokalu Karta { get; set; }
        public decimal Saldo { get; set; }
    }
}
