/*
 * Builds each endpoint address by appending a relative path to a fixed service base address, often
 * with an upper-cased user name inserted, and fetches the result through one shared
 * CustomHttpClient. Typed objects and lists come from GetAsync and GetListAsync. The two text
 * endpoints instead fetch raw bytes and decode them as ISO-8859-2. Message lists get
 * RCZYDLANIEZALOG set according to which endpoint returned them. Only the page fetch catches
 * errors; every other method lets exceptions reach the caller.
 */
using Newtonsoft.Json;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CyreTo.MobileApp.mEBOK.Services
{
    /// <summary>
    /// The client holds no state besides the HTTP client, so its calls are independent and can run
    /// in any order.
    /// </summary>
    public class MobileEBOKServiceClient : IMobileEBOKServiceClient
    {
        /// <summary>
        /// Base address for every call. It ends with a slash, so relative paths are joined by plain
        /// concatenation.
        /// </summary>
        private const string lSHMobileAppServiceURL = "http://service.example/mEBOKService/MobileEBOKService.svc/";

        /// <summary>
        /// Set once by a constructor and reused by every request.
        /// </summary>
        private CustomHttpClient _HttpClient { get; set; }

        public MobileEBOKServiceClient(CustomHttpClient aHttpClient)
        {
            this._HttpClient = aHttpClient;
        }
        public MobileEBOKServiceClient()
        {
            this._HttpClient = new CustomHttpClient();
        }
        
        public async Task<string> PobierzMenuAsync()
        {
            var lURI = "Menu";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI);

            var lDane = await this._HttpClient.GetAsync<byte[]>(lEndPoint);

            // The body is decoded with ISO-8859-2 rather than deserialized, so the caller gets the
            // whole text.
            return Portable.Text.Encoding.GetEncoding("iso-8859-2").GetString(lDane, 0, lDane.Count());
        }

        public async Task<List<KartaLokalu>> ListaKartLokaliAsync(string aUzytkownik)
        {
            var lURI = "{0}/KartyLokali";
            // The user name is upper-cased before insertion, so "abc" gives "ABC/KartyLokali"
            // after the base address. A null name throws here, as in every per-user call except
            // CzyNoweZgloszeniaAsync.
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, aUzytkownik.ToUpper());

            return await this._HttpClient.GetListAsync<KartaLokalu>(lEndPoint);
        }

        public async Task<Strona> PobierzLogowanieAsync()
        {
            var lURI = "Logowanie";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI);

            return await this._HttpClient.GetAsync<Strona>(lEndPoint);
        }

        public async Task<Strona> PobierzStroneAsync(string actionName)
        {
            var lURI = "Strona/{0}";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, actionName);

            // Any failure, whether in the request or in deserialization, is discarded, and null is
            // returned. Callers must check for null and cannot tell which error occurred.
            try
            {
                return await this._HttpClient.GetAsync<Strona>(lEndPoint);
            }
            catch (Exception)
            {
            }

            return null;
        }

        public async Task<string> PobierzTrescAsync(string aKodDokumentu)
        {
            var lURI = "Tresc/{0}";
            // The document code is inserted as given and is not upper-cased like the user names.
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, aKodDokumentu);

            var lDane = await this._HttpClient.GetAsync<byte[]>(lEndPoint);

            return Portable.Text.Encoding.GetEncoding("iso-8859-2").GetString(lDane, 0, lDane.Count());
        }

        public async Task<List<TypZgloszenia>> ListaTypowZgloszeAsync()
        {
            var lURI = "TypyZgloszen";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI);

            return await this._HttpClient.GetListAsync<TypZgloszenia>(lEndPoint);
        }

        public async Task<bool> CzyNoweZgloszeniaAsync(string aUzytkownik)
        {
            // A null or empty user falls back to "DEMO", so this call never throws on a missing
            // name.
            if (string.IsNullOrEmpty(aUzytkownik)) aUzytkownik = "DEMO";
            var lURI = "{0}/CzyNoweZgloszenia";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, aUzytkownik.ToUpper());

            return await this._HttpClient.GetAsync<bool>(lEndPoint);
        }

        public async Task<List<Zgloszenie>> NoweZgloszeniaAsync(string aUzytkownik)
        {
            var lURI = "{0}/NoweZgloszenia";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, aUzytkownik.ToUpper());

            return await this._HttpClient.GetListAsync<Zgloszenie>(lEndPoint);
        }

        public async Task<Uzytkownik> DaneUzytkownikaAsync(string aUzytkownik)
        {
            var lURI = "{0}/DaneUzytkownika";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, aUzytkownik.ToUpper());

            return await this._HttpClient.GetAsync<Uzytkownik>(lEndPoint);
        }

        public async Task<List<Wiadomosc>> NoweWiadomosciAsync(string aUzytkownik)
        {
            var lURI = "{0}/NoweWiadomosci";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI, aUzytkownik.ToUpper());

            var lList = await this._HttpClient.GetListAsync<Wiadomosc>(lEndPoint);

            // Messages from the per-user endpoint are flagged false, so they stay distinguishable
            // from the list returned by NoweWiadomosciNiezalogAsync.
            foreach (var wiadomosc in lList)
            {
                wiadomosc.RCZYDLANIEZALOG = false;
            }

            return lList;
        }

        public async Task<List<Wiadomosc>> NoweWiadomosciNiezalogAsync()
        {
            var lURI = "NoweWiadomosciNiezalog";
            var lEndPoint = string.Format(lSHMobileAppServiceURL + lURI);

            var lList = await this._HttpClient.GetListAsync<Wiadomosc>(lEndPoint);

            // Messages from this endpoint, which takes no user, are flagged true, the opposite of
            // NoweWiadomosciAsync.
            foreach (var wiadomosc in lList)
            {
                wiadomosc.RCZYDLANIEZALOG = true;
            }

            return lList;
        }
    }
}
