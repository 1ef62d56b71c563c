/*
 * Declares eleven asynchronous service operations; five take a user string, two take an action
 * name or document code, and four take no arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.Models;

namespace CyreTo.MobileApp.mEBOK.Services.Interfaces
{
    public interface IMobileEBOKServiceClient
    {
        /// <summary>
        /// Returns an unparsed string, unlike the login and page calls, which return Strona
        /// objects.
        /// </summary>
        Task<string> PobierzMenuAsync();

        Task<Strona> PobierzLogowanieAsync();

        Task<Strona> PobierzStroneAsync(string actionName);

        Task<List<KartaLokalu>> ListaKartLokaliAsync(string aUzytkownik);

        Task<List<TypZgloszenia>> ListaTypowZgloszeAsync();

        Task<string> PobierzTrescAsync(string aKodDokumentu);

        /// <summary>
        /// Returns only a bool, whereas NoweZgloszeniaAsync returns the Zgloszenie list itself.
        /// </summary>
        Task<bool> CzyNoweZgloszeniaAsync(string aUzytkownik);

        Task<List<Zgloszenie>> NoweZgloszeniaAsync(string aUzytkownik);

        Task<Uzytkownik> DaneUzytkownikaAsync(string aUzytkownik);

        Task<List<Wiadomosc>> NoweWiadomosciAsync(string aUzytkownik);

        Task<List<Wiadomosc>> NoweWiadomosciNiezalogAsync();
    }
}
