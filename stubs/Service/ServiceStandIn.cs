// Stand-in for the housing cooperative's REST service (mEBOKService/MobileEBOKService.svc) and its
// web portal (/Portal/), which can't be had here. It listens on 127.0.0.1 and is used as the app's
// HTTP proxy, so requests arrive with the addresses the app names; every answer is computed from
// the request and the data in data.json.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using CyreTo.MobileApp.mEBOK.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace CyreTo.MobileApp.mEBOK.Stubs.Service
{
    public class ServiceStandIn
    {
        const string SciezkaSerwisu = "/mEBOKService/MobileEBOKService.svc/";
        const string Ciasteczko = "PortalSesja";
        static readonly HtmlEncoder Kod = HtmlEncoder.Create(UnicodeRanges.All);

        static ServiceStandIn()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        readonly Dictionary<string, Konto> _sesje = new Dictionary<string, Konto>();
        WebApplication _app;

        public ServiceStandIn()
        {
            Wczytaj();
        }

        public Baza Baza { get; private set; }

        /// <summary>Loads data.json afresh and ends every portal session.</summary>
        public void Wczytaj()
        {
            lock (_sesje)
            {
                Baza = JsonConvert.DeserializeObject<Baza>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
                _sesje.Clear();
            }
        }

        /// <summary>Starts listening on 127.0.0.1 at aPort (0: any free port) and gives the port.</summary>
        public int Start(int aPort)
        {
            var lBuilder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            lBuilder.WebHost.UseKestrelCore().UseUrls($"http://127.0.0.1:{aPort}");
            _app = lBuilder.Build();
            _app.Run(ObsluzAsync);
            _app.StartAsync().Wait();
            var lAdres = _app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
                .Features.Get<IServerAddressesFeature>().Addresses.First();
            return new Uri(lAdres).Port;
        }

        /// <summary>Ends when the stand-in stops, or its process is asked to end (Ctrl+C, SIGTERM).</summary>
        public Task CzekajNaKoniecAsync() => _app.WaitForShutdownAsync();

        public void Stop()
        {
            _app.StopAsync().Wait();
            _app.DisposeAsync().AsTask().Wait();
        }

        class Odpowiedz
        {
            public int Status = 200;
            public string Typ = "text/html; charset=utf-8";
            public byte[] Tresc = new byte[0];
            public string Przekierowanie;
            public string Sesja;
        }

        async Task ObsluzAsync(HttpContext aContext)
        {
            var lZadanie = aContext.Request;
            var lFormularz = lZadanie.HasFormContentType ? await lZadanie.ReadFormAsync() : null;
            Odpowiedz lOdpowiedz;
            lock (_sesje)
            {
                var lSciezka = lZadanie.Path.Value;
                if (lSciezka.StartsWith(SciezkaSerwisu) && lZadanie.Method == "GET")
                    lOdpowiedz = Serwis(lSciezka.Substring(SciezkaSerwisu.Length).Split('/'));
                else if (lSciezka.StartsWith("/Portal/"))
                    lOdpowiedz = Portal(lSciezka.Substring("/Portal/".Length), lZadanie, lFormularz);
                else
                    lOdpowiedz = null;
            }
            if (lOdpowiedz == null)
                lOdpowiedz = new Odpowiedz { Status = 404, Tresc = Encoding.UTF8.GetBytes("Nie znaleziono") };
            var lWynik = aContext.Response;
            lWynik.StatusCode = lOdpowiedz.Status;
            lWynik.ContentType = lOdpowiedz.Typ;
            if (lOdpowiedz.Przekierowanie != null)
                lWynik.Headers.Location = lOdpowiedz.Przekierowanie;
            if (lOdpowiedz.Sesja != null)
                lWynik.Headers.SetCookie = $"{Ciasteczko}={lOdpowiedz.Sesja}; path=/";
            await lWynik.Body.WriteAsync(lOdpowiedz.Tresc);
        }

        #region Service

        static readonly object NieZnaleziono = new object();

        Odpowiedz Serwis(string[] aCzesci)
        {
            object lWynik;
            switch (aCzesci[0])
            {
                case "Menu": lWynik = Iso(Menu()); break;
                case "Logowanie": lWynik = Baza.Strony.First(p => p.RWebPageType == "L"); break;
                case "Strona": lWynik = Baza.Strony.FirstOrDefault(p => p.RActionName == aCzesci[1]); break;
                case "Tresc": lWynik = Baza.Dokumenty.TryGetValue(int.Parse(aCzesci[1]), out var lDokument) ? Iso(lDokument) : NieZnaleziono; break;
                case "TypyZgloszen": lWynik = Baza.TypyZgloszen; break;
                case "NoweWiadomosciNiezalog": lWynik = Baza.Wiadomosci.Where(p => string.IsNullOrEmpty(p.RUSERNAME)).ToList(); break;
                default: lWynik = aCzesci.Length == 2 ? Uzytkownika(aCzesci[0], aCzesci[1]) : NieZnaleziono; break;
            }
            if (lWynik == NieZnaleziono)
                return null;
            return new Odpowiedz { Typ = "application/json; charset=utf-8", Tresc = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(lWynik)) };
        }

        object Uzytkownika(string aLogin, string aZapytanie)
        {
            var lKonto = Znajdz(aLogin);
            var lZgloszenia = Baza.Zgloszenia.Where(p => Ten(p.RUSERNAME, aLogin) && p.RWSKWYKONANIA != "T").ToList();
            switch (aZapytanie)
            {
                case "KartyLokali": return lKonto?.Lokale.Select(p => p.Karta).ToList() ?? new List<KartaLokalu>();
                case "DaneUzytkownika": return lKonto?.Dane;
                case "NoweWiadomosci": return Baza.Wiadomosci.Where(p => Ten(p.RUSERNAME, aLogin) && p.RDATAPOTWODBIORU == null).ToList();
                case "NoweZgloszenia": return lZgloszenia;
                case "CzyNoweZgloszenia": return lZgloszenia.Count > 0;
                default: return NieZnaleziono;
            }
        }

        string Menu()
        {
            var lMenu = new StringBuilder($"<html><body><h1>{Kod.Encode(Baza.NazwaSpoldzielni)}</h1><ul>");
            foreach (var lStrona in Baza.Strony.Where(p => p.RIsActive == "T"))
            {
                var lLink = lStrona.RWebPageType == "F" ? "DajPlik/?nazwaPliku=" : "?ActionName=";
                lMenu.Append($"<li><a href=\"{lLink}{lStrona.RActionName}\">{Kod.Encode(lStrona.RWebPageName)}</a></li>");
            }
            return lMenu.Append("<li><a href=\"?ActionName=LogOff\">Wyloguj</a></li></ul></body></html>").ToString();
        }

        static byte[] Iso(string aTekst)
        {
            return Encoding.GetEncoding("iso-8859-2").GetBytes(aTekst);
        }

        #endregion

        #region Portal

        Odpowiedz Portal(string aSciezka, HttpRequest aZadanie, IFormCollection aFormularz)
        {
            if (aSciezka == "Account/LogOn")
                return Logowanie(aZadanie, aFormularz);
            if (aSciezka == "DajPlik/" && Baza.Pliki.TryGetValue(aZadanie.Query["nazwaPliku"], out var lPlik))
                return new Odpowiedz { Typ = "text/plain; charset=utf-8", Tresc = Encoding.UTF8.GetBytes(lPlik) };
            if (aSciezka != "Mobile")
                return null;

            aZadanie.Cookies.TryGetValue(Ciasteczko, out var lSesja);
            if (lSesja == null || !_sesje.TryGetValue(lSesja, out var lKonto))
                return new Odpowiedz { Status = 302, Przekierowanie = "/Portal/Account/LogOn?ReturnUrl=" + Uri.EscapeDataString(aZadanie.Path + aZadanie.QueryString) };
            var lLogin = lKonto.Dane.RUSERNAME;
            var lAkcja = aZadanie.Query["ActionName"].ToString();

            if (aZadanie.Method == "POST")
                return lAkcja == "DopiszZgloszenie" && aFormularz != null ? DopiszZgloszenie(lKonto, aFormularz) : null;
            switch (lAkcja)
            {
                case "":
                    return Html("Portal", $"Zalogowano: {lKonto.Dane.RFIRSTNAME} {lKonto.Dane.RLASTNAME}");
                case "WiadomosciPartial":
                    var lWiadomosci = Baza.Wiadomosci.Where(p => Ten(p.RUSERNAME, lLogin)).ToList();
                    var lLista = Lista(lWiadomosci.Select(p => $"{p.RZAWARTOSC_TEMAT}: {p.RZAWARTOSC_TRESC}"));
                    lWiadomosci.ForEach(p => p.RDATAPOTWODBIORU = p.RDATAPOTWODBIORU ?? DateTime.Now);
                    return Html("Wiadomości", lLista);
                case "ListaZgloszenPartial":
                    return Html("Zgłoszenia", Lista(Baza.Zgloszenia.Where(p => Ten(p.RUSERNAME, lLogin))
                        .Select(p => $"{p.RNUMERZDARZENIA} {p.RNAZWATYPUZDARZENIA}: {p.RUWAGI} ({p.RSTATUSZDARZENIA})")));
                case "PoprawDaneKonta":
                    return Html("Dane konta", Lista(new[] { $"Użytkownik: {lKonto.Dane.RUSERNAME}", $"Imię: {lKonto.Dane.RFIRSTNAME}", $"Nazwisko: {lKonto.Dane.RLASTNAME}", $"E-mail: {lKonto.Dane.REMAIL}" }));
                case "Oplaty":
                    var lLokal = lKonto.Lokale.FirstOrDefault(p => p.Karta.RKodLokalu.ToString() == aZadanie.Query["Id"]);
                    if (lLokal == null)
                        return Html("Opłaty", "Brak dostępu do tego lokalu.", 403);
                    return Html("Opłaty", Lista(new[] { $"Lokal: {lLokal.Karta.RAdresLok}", $"Saldo: {lLokal.Saldo:0.00} zł" }));
                case "ChangePassword":
                    var lStare = aZadanie.Query["OldPassword"].ToString();
                    if (lStare == lKonto.Haslo)
                    {
                        lKonto.Haslo = aZadanie.Query["NewPassword"];
                        return new Odpowiedz { Status = 302, Przekierowanie = "/Portal/Mobile?ActionName=ChangePasswordSuccess" };
                    }
                    var lBlad = aZadanie.Query.ContainsKey("OldPassword") ? "<p>Nieprawidłowe stare hasło.</p>" : "";
                    return Html("Zmiana hasła", lBlad + "<form method=\"get\" action=\"Mobile\"><input type=\"hidden\" name=\"ActionName\" value=\"ChangePassword\"/>"
                        + "<input type=\"password\" name=\"OldPassword\"/><input type=\"password\" name=\"NewPassword\"/><input type=\"submit\" value=\"Zmień\"/></form>");
                case "ChangePasswordSuccess":
                    return Html("Zmiana hasła", "Hasło zostało zmienione.");
                default:
                    return null;
            }
        }

        Odpowiedz Logowanie(HttpRequest aZadanie, IFormCollection aFormularz)
        {
            var lKonto = aFormularz == null ? null : Znajdz(aFormularz["UserName"]);
            if (lKonto != null && lKonto.Haslo == aFormularz["Password"])
            {
                var lSesja = Guid.NewGuid().ToString("N");
                _sesje[lSesja] = lKonto;
                var lPowrot = aFormularz["ReturnUrl"].ToString();
                return new Odpowiedz { Status = 302, Sesja = lSesja, Przekierowanie = lPowrot == "" ? "/Portal/Mobile" : lPowrot };
            }
            var lBlad = aFormularz == null ? "" : "<p>Nieprawidłowa nazwa użytkownika lub hasło.</p>";
            return Html("Logowanie", lBlad + "<form method=\"post\"><input name=\"UserName\"/><input type=\"password\" name=\"Password\"/>"
                + $"<input type=\"hidden\" name=\"ReturnUrl\" value=\"{Kod.Encode(aZadanie.Query["ReturnUrl"].ToString())}\"/><input type=\"submit\" value=\"Zaloguj\"/></form>");
        }

        Odpowiedz DopiszZgloszenie(Konto aKonto, IFormCollection aFormularz)
        {
            var lZdjecie = Convert.FromBase64String(aFormularz["photo"]);
            var lZgloszenie = new Zgloszenie
            {
                RKODZDARZENIA = Baza.Zgloszenia.Select(p => p.RKODZDARZENIA).DefaultIfEmpty().Max() + 1,
                RUSERNAME = aKonto.Dane.RUSERNAME,
                RDATAZDARZENIA = DateTime.Now,
                RLOKALIZACJA = aFormularz["location"],
                RDANEKONTAKTOWE = aFormularz["phoneNumber"],
                RNAZWALOKATORA = aFormularz["fullUserName"],
                RZDJECIE = lZdjecie,
                RWSKWYKONANIA = "N",
                RSTATUSZDARZENIA = "Nowe"
            };
            lZgloszenie.RNUMERZDARZENIA = $"Z/{DateTime.Now.Year}/{lZgloszenie.RKODZDARZENIA}";
            Baza.Zgloszenia.Add(lZgloszenie);
            return Html("Nowe zgłoszenie", Lista(new[] { $"Przyjęto zgłoszenie {lZgloszenie.RNUMERZDARZENIA}", $"Lokalizacja: {lZgloszenie.RLOKALIZACJA}",
                $"Telefon: {lZgloszenie.RDANEKONTAKTOWE}", $"Zgłaszający: {lZgloszenie.RNAZWALOKATORA}", $"Zdjęcie: {lZdjecie.Length} bajtów" }));
        }

        static Odpowiedz Html(string aTytul, string aTresc, int aStatus = 200)
        {
            var lHtml = $"<html><head><meta charset=\"utf-8\"><title>{aTytul}</title></head><body><h1>{aTytul}</h1>{aTresc}</body></html>";
            return new Odpowiedz { Status = aStatus, Tresc = Encoding.UTF8.GetBytes(lHtml) };
        }

        static string Lista(IEnumerable<string> aPozycje)
        {
            return "<ul>" + string.Concat(aPozycje.Select(p => $"<li>{Kod.Encode(p)}</li>")) + "</ul>";
        }

        #endregion

        Konto Znajdz(string aLogin)
        {
            return Baza.Konta.FirstOrDefault(p => Ten(p.Dane.RUSERNAME, aLogin));
        }

        static bool Ten(string aLogin, string aInny)
        {
            return !string.IsNullOrEmpty(aLogin) && string.Equals(aLogin, aInny, StringComparison.OrdinalIgnoreCase);
        }
    }
}
