/*
 * Polls the service every 20 seconds for new messages and raises local notifications for them.
 * ZaladujNoweWiadomosci fetches messages, drops those whose RKODPRZESYLKI is already in
 * GlobalExtensions.Instance.NoweWiadomosci and appends the rest there. TimerCallback then notifies
 * from that global list and reschedules itself through Start. Messages flagged RCZYDLANIEZALOG are
 * shown only once; their RKODSERII codes are kept in Application.Current.Properties under
 * "ListaWiadomosci".
 */
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Services;
using CyreTo.MobileApp.mEBOK.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
    public class ZgloszeniaTimer
    {
        private readonly IMobileEBOKServiceClient _MainService;

        private bool _czyIstniejaNoweZgloszenia;

        private bool _czyIstniejaNoweWiadomosci;

        private int _iloscNowychZgloszen;

        private int _iloscNowychWiadomosci;

        public ZgloszeniaTimer()
        {
            _czyIstniejaNoweZgloszenia = false;
            _czyIstniejaNoweWiadomosci = false;
            // Every tick reuses this one client, and its 30-second timeout bounds each request.
            _MainService = new MobileEBOKServiceClient(new CustomHttpClient() { Timeout = TimeSpan.FromSeconds(30) });
        }

        public void Start()
        {
            // Each tick sets up the next one 20 seconds later once it has succeeded; any exception
            // stops polling for good.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(20), () => { TimerCallback(); return false; });
        }
        private async void TimerCallback()
        {
            try
            {
                await ZaladujNoweWiadomosci();
                // Nothing is notified unless this tick appended at least one message. When it did,
                // every message in the global list is walked, not only the new ones.
                if (_czyIstniejaNoweWiadomosci)
                {
                    List<string> pokazaneWiadomosci = new List<string>();
                    if (Application.Current.Properties.ContainsKey("ListaWiadomosci"))
                    {
                        string items = (string)Application.Current.Properties["ListaWiadomosci"];
                        if (!String.IsNullOrEmpty(items))
                        {
                            // The stored value is a semicolon-joined list of RKODSERII codes, such
                            // as "12;57".
                            pokazaneWiadomosci = items.Split(';').ToList();
                        }
                    }
                    foreach (var wiadomosc in GlobalExtensions.Instance.NoweWiadomosci)
                    {
                        if (wiadomosc.RKODSERII.HasValue)
                        {
                            // Messages without this flag are notified on every tick that added
                            // something. Flagged ones are notified only while their code is not
                            // yet recorded.
                            if (!wiadomosc.RCZYDLANIEZALOG)
                            {
                                DependencyService.Get<INotifier>().Notify(wiadomosc.RKODSERII.Value, wiadomosc.RZAWARTOSC_TEMAT, wiadomosc.RZAWARTOSC_TRESC);
                            }
                            else
                                if (!pokazaneWiadomosci.Contains(wiadomosc.RKODSERII.Value.ToString()))
                            {

                                DependencyService.Get<INotifier>().Notify(wiadomosc.RKODSERII.Value, wiadomosc.RZAWARTOSC_TEMAT, wiadomosc.RZAWARTOSC_TRESC);
                                pokazaneWiadomosci.Add(wiadomosc.RKODSERII.Value.ToString());
                            }
                        }
                    }
                    if (pokazaneWiadomosci.Count > 0)
                    {
                        // The list is written back only when it is non-empty, so an empty list
                        // leaves the stored value as it was.
                        Application.Current.Properties["ListaWiadomosci"] = String.Join(";", pokazaneWiadomosci.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            Start();
        }
        private async Task ZaladujNoweWiadomosci()
        {
            var lista = new List<Wiadomosc>();
            // Logged-in users get their own messages followed by those for everyone; otherwise
            // only the latter are fetched.
            if (GlobalExtensions.Instance.IsLogged)
            {
                lista = await _MainService.NoweWiadomosciAsync(GlobalExtensions.Instance.UserName);
                lista.AddRange(await _MainService.NoweWiadomosciNiezalogAsync());
            }
            else
            {
                lista = await _MainService.NoweWiadomosciNiezalogAsync();
            }
            _czyIstniejaNoweWiadomosci = lista.Count > 0;
            if (_czyIstniejaNoweWiadomosci)
            {
                foreach (var wiadomosc in GlobalExtensions.Instance.NoweWiadomosci)
                {
                    // Matching on RKODPRZESYLKI against everything already collected means a
                    // message returned on every poll is appended once. For example, fetched codes
                    // 1, 2 and 3 with 2 already held leave 1 and 3 to append.
                    lista.RemoveAll(p => p.RKODPRZESYLKI == wiadomosc.RKODPRZESYLKI);
                }
                _iloscNowychWiadomosci = lista.Count;
                if (_iloscNowychWiadomosci > 0)
                {
                    foreach (var item in lista)
                    {
                        GlobalExtensions.Instance.NoweWiadomosci.Add(item);
                    }
                    // The flag ends true only if something was actually appended, which is the
                    // condition TimerCallback checks.
                    _czyIstniejaNoweWiadomosci = true;
                }
                else
                {
                    _czyIstniejaNoweWiadomosci = false;
                }
            }
        }
    }
}
