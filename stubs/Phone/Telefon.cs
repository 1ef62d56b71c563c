// Stand-in for the phone that a Xamarin.Forms platform (Android) runs the app on: one main thread
// with its SynchronizationContext, the platform services, and what the renderers do for the app's
// pages: navigation, dialogs, web views and native forms, all shown as text. Commands, one a line:
// open LINK, enter N TEXT, tap TEXT, back, show, quit; while a dialog is open the next line answers it.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using CyreTo.MobileApp.mEBOK.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyreTo.MobileApp.mEBOK.Stubs.Phone
{
    public class Telefon
    {
        readonly BlockingCollection<Action> _kolejka = new BlockingCollection<Action>();
        readonly Thread _watek;
        readonly TextWriter _wyjscie;
        readonly StringBuilder _zapis = new StringBuilder();
        readonly Queue<Action<string>> _dialogi = new Queue<Action<string>>();
        readonly List<(TimeSpan Interwal, Func<bool> Callback)> _timery = new List<(TimeSpan, Func<bool>)>();
        readonly Dictionary<WebView, (string Adres, string Tresc)> _zaladowane = new Dictionary<WebView, (string, string)>();
        readonly HashSet<Element> _obserwowane = new HashSet<Element>();
        NavigationPage _nawigacja;
        Page _pokazana;
        DateTime _ostatniaAktywnosc = DateTime.Now;

        /// <summary>
        /// aPlikWlasciwosci is the app's property store; aRecznyZegar: timers fire only on Tyknij.
        /// </summary>
        public Telefon(string aPlikWlasciwosci, TextWriter aWyjscie, bool aRecznyZegar = false)
        {
            _wyjscie = aWyjscie;
            RecznyZegar = aRecznyZegar;
            _watek = new Thread(Petla) { IsBackground = true, Name = "main" };
            _watek.Start();
            Device.PlatformServices = new Platforma(this);
            ExpressionSearch.Default = new Wyszukiwanie();
            var lUrzadzenia = new Urzadzenia(this, aPlikWlasciwosci);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(lUrzadzenia);
            DependencyService.RegisterSingleton<IDeserializer>(lUrzadzenia);
            DependencyService.RegisterSingleton<Services.Interfaces.INotifier>(lUrzadzenia);
            DependencyService.RegisterSingleton<Services.Interfaces.IPhoneCall>(lUrzadzenia);
            DependencyService.RegisterSingleton<Services.Interfaces.IGetGeoLocation>(lUrzadzenia);
            DependencyService.RegisterSingleton<XLabs.Platform.Services.Media.IMediaPicker>(lUrzadzenia);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
            {
                Wypisz($"[alert] {(string.IsNullOrEmpty(a.Title) ? "" : a.Title + ": ")}{a.Message} ({string.Join(" / ", new[] { a.Accept, a.Cancel }.Where(b => b != null))})");
                // An answer line accepts the alert only when it equals the Accept text exactly,
                // and any other line cancels it, while on Android only the dialog's buttons can
                // answer it.
                _dialogi.Enqueue(o => a.SetResult(o == a.Accept));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) =>
            {
                Wypisz($"[choose] {a.Title}: {string.Join(" / ", a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(b => b != null))}");
                // Whatever line answers the action sheet becomes its result, even text that names
                // no button, whereas Android returns only the text of a button that was tapped.
                _dialogi.Enqueue(o => a.SetResult(o));
            });
        }

        public bool RecznyZegar { get; }
        public bool NaGlownymWatku => Thread.CurrentThread == _watek;
        public Application Aplikacja { get; private set; }

        /// <summary>What the phone has shown so far.</summary>
        public string Zapis => NaGlownym(() => _zapis.ToString());

        #region Main thread

        class Kontekst : SynchronizationContext
        {
            readonly Telefon _telefon;
            public Kontekst(Telefon aTelefon) { _telefon = aTelefon; }
            public override void Post(SendOrPostCallback d, object state) => _telefon.Wstaw(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _telefon.NaGlownym(() => { d(state); return 0; });
            public override SynchronizationContext CreateCopy() => this;
        }

        void Petla()
        {
            SynchronizationContext.SetSynchronizationContext(new Kontekst(this));
            foreach (var lAkcja in _kolejka.GetConsumingEnumerable())
            {
                _ostatniaAktywnosc = DateTime.Now;
                try
                {
                    lAkcja();
                }
                catch (Exception ex)
                {
                    // A thrown exception is printed and the loop goes on with the next action,
                    // where on Android an unhandled exception on the main thread ends the app.
                    Wypisz($"[crash] {ex}");
                }
            }
        }

        public void Wstaw(Action aAkcja) => _kolejka.Add(aAkcja);

        public T NaGlownym<T>(Func<T> aFunkcja)
        {
            if (NaGlownymWatku)
                return aFunkcja();
            var lWynik = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Wstaw(() =>
            {
                try { lWynik.SetResult(aFunkcja()); }
                catch (Exception ex) { lWynik.SetException(ex); }
            });
            return lWynik.Task.GetAwaiter().GetResult();
        }

        public void Wypisz(string aTekst)
        {
            NaGlownym(() =>
            {
                _zapis.AppendLine(aTekst);
                _wyjscie.WriteLine(aTekst);
                return 0;
            });
        }

        public void UstawTimer(TimeSpan aInterwal, Func<bool> aCallback)
        {
            var lTimer = (aInterwal, aCallback);
            Wstaw(() => _timery.Add(lTimer));
            // When RecznyZegar is set, a timer never fires by itself, unlike Device.StartTimer on
            // Android; it waits in _timery until Tyknij runs it.
            if (!RecznyZegar)
                Task.Delay(aInterwal).ContinueWith(t => Wstaw(() => Odpal(lTimer)));
        }

        void Odpal((TimeSpan Interwal, Func<bool> Callback) aTimer)
        {
            if (_timery.Remove(aTimer) && aTimer.Callback())
                UstawTimer(aTimer.Interwal, aTimer.Callback);
        }

        public int OczekujaceTimery => NaGlownym(() => _timery.Count);

        /// <summary>Fires every timer that is waiting now, as if its interval had passed.</summary>
        public void Tyknij()
        {
            NaGlownym(() =>
            {
                _timery.ToList().ForEach(Odpal);
                return 0;
            });
        }

        #endregion

        #region App

        /// <summary>
        /// Creates the app on the main thread, starts it and shows its MainPage. Timers of an earlier
        /// start end, as with a new process.
        /// </summary>
        public void Uruchom(Func<Application> aAplikacja)
        {
            NaGlownym(() =>
            {
                _timery.Clear();
                Aplikacja = aAplikacja();
                Aplikacja.SendStart();
                // Only a NavigationPage can be MainPage here, since any other page fails this
                // cast, while Android shows a page of any kind.
                _nawigacja = (NavigationPage)Aplikacja.MainPage;
                _nawigacja.IsPlatformEnabled = true;
                var lKontroler = (INavigationPageController)_nawigacja;
                lKontroler.PushRequested += (s, e) => e.Task = Przejdz(_nawigacja.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault());
                lKontroler.PopRequested += (s, e) => e.Task = Przejdz(e.Page);
                _pokazana = null;
                Pojaw(_nawigacja.CurrentPage);
                return 0;
            });
        }

        /// <summary>Sends the app to sleep, which saves its properties.</summary>
        public void Uspij() => NaGlownym(() => Aplikacja.SendSleepAsync()).Wait();

        /// <summary>A renderer's transition: it ends on the next turn of the main loop, and the new top page appears.</summary>
        Task<bool> Przejdz(Page aZnika)
        {
            var lKoniec = new TaskCompletionSource<bool>();
            Wstaw(() =>
            {
                if (aZnika != null)
                    ((IPageController)aZnika).SendDisappearing();
                lKoniec.SetResult(true);
                Wstaw(() => Pojaw(_nawigacja.CurrentPage));
            });
            return lKoniec.Task;
        }

        void Pojaw(Page aStrona)
        {
            if (aStrona == _pokazana)
                return;
            _pokazana = aStrona;
            aStrona.IsPlatformEnabled = true;
            foreach (var lWidok in Elementy(aStrona).OfType<WebView>().Where(_obserwowane.Add))
            {
                if (lWidok is CustomWebView lPlik)
                    ZaladujAsync(lPlik, lPlik.Uri);
                lWidok.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != WebView.SourceProperty.PropertyName)
                        return;
                    _zaladowane.Remove(lWidok);
                    if (_pokazana == aStrona)
                        Pokaz(aStrona);
                };
            }
            ((IPageController)aStrona).SendAppearing();
            Pokaz(aStrona);
        }

        static IEnumerable<Element> Elementy(Element aElement)
        {
            return aElement.LogicalChildren.SelectMany(p => new[] { p }.Concat(Elementy(p)));
        }

        /// <summary>
        /// Draws the page as text. Only the element kinds listed below show, so images, lists and
        /// other views appear nowhere, unlike on a real screen, and a Picker lists all its items
        /// rather than the chosen one.
        /// </summary>
        void Pokaz(Page aStrona)
        {
            var lTekst = new StringBuilder($"== {aStrona.Title} ==\n");
            var lPole = 0;
            foreach (var lElement in Elementy(aStrona))
            {
                switch (lElement)
                {
                    case CustomWebView _:
                        break;
                    case WebView lWidok:
                        var lTresc = _zaladowane.TryGetValue(lWidok, out var lStrona) ? lStrona.Tresc : (lWidok.Source as HtmlWebViewSource)?.Html;
                        if (lTresc != null)
                            lTekst.AppendLine(lTresc);
                        break;
                    case Label lEtykieta:
                        lTekst.AppendLine(lEtykieta.Text);
                        break;
                    case Entry lWpis:
                        lTekst.AppendLine($"[{++lPole}] {lWpis.Placeholder}: {(lWpis.IsPassword ? new string('*', lWpis.Text?.Length ?? 0) : lWpis.Text)}");
                        break;
                    case Editor lEdytor:
                        lTekst.AppendLine($"[{++lPole}] {lEdytor.Placeholder}: {lEdytor.Text}");
                        break;
                    case Picker lLista:
                        lTekst.AppendLine($"Picker: {string.Join(" / ", lLista.Items)}");
                        break;
                    case Switch lPrzelacznik:
                        lTekst.AppendLine($"Switch: {(lPrzelacznik.IsToggled ? "on" : "off")}");
                        break;
                    case Button lPrzycisk:
                        lTekst.AppendLine($"<{lPrzycisk.Text}>");
                        break;
                }
            }
            Wypisz(lTekst.ToString().TrimEnd());
        }

        #endregion

        #region Web view

        /// <summary>
        /// Loads aAdres in the web view with the shared session (UserInfo.CookieContainer), raising
        /// Navigating before it and before each redirect; the app may cancel.
        /// </summary>
        async void ZaladujAsync(WebView aWidok, string aAdres)
        {
            try
            {
                var lObsluga = new HttpClientHandler { CookieContainer = UserInfo.CookieContainer ?? new CookieContainer(), AllowAutoRedirect = false };
                using (var lKlient = new HttpClient(lObsluga))
                {
                    for (var lProba = 0; lProba < 10; lProba++)
                    {
                        var lNawigacja = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = aAdres }, aAdres);
                        ((IWebViewController)aWidok).SendNavigating(lNawigacja);
                        if (lNawigacja.Cancel)
                            return;
                        if (!aAdres.StartsWith("http"))
                        {
                            Wypisz($"[phone] nothing to load at {aAdres}");
                            return;
                        }
                        var lOdpowiedz = await lKlient.GetAsync(aAdres);
                        if (lOdpowiedz.Headers.Location != null)
                        {
                            aAdres = new Uri(new Uri(aAdres), lOdpowiedz.Headers.Location).ToString();
                            continue;
                        }
                        var lTyp = lOdpowiedz.Content.Headers.ContentType?.ToString() ?? "";
                        var lBajty = await lOdpowiedz.Content.ReadAsByteArrayAsync();
                        var lTresc = await lOdpowiedz.Content.ReadAsStringAsync();
                        if (aWidok is CustomWebView)
                        {
                            Wypisz($"[file] {aAdres}: {lTyp}, {lBajty.Length} bytes" + (lTyp.StartsWith("text/") ? "\n" + lTresc : ""));
                            return;
                        }
                        // The raw HTML is kept and later printed as it is, where Android's WebView
                        // renders it and runs its scripts.
                        _zaladowane[aWidok] = (aAdres, lTresc);
                        if (_pokazana != null && Elementy(_pokazana).Contains(aWidok))
                            Pokaz(_pokazana);
                        return;
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                Wypisz($"[phone] cannot load {aAdres}: {ex.Message}");
            }
        }

        #endregion

        #region Commands

        /// <summary>Runs one command line on the main thread; while a dialog is open, the line answers it.</summary>
        public void Wykonaj(string aLinia)
        {
            NaGlownym(() =>
            {
                Komenda(aLinia.Trim());
                return 0;
            });
        }

        void Komenda(string aLinia)
        {
            if (_dialogi.Count > 0)
            {
                _dialogi.Dequeue()(aLinia);
                return;
            }
            var lCzesci = aLinia.Split(' ', 2);
            var lReszta = lCzesci.Length > 1 ? lCzesci[1] : "";
            var lStrona = _nawigacja.CurrentPage;
            switch (lCzesci[0])
            {
                case "open":
                    var lWidok = Elementy(lStrona).OfType<WebView>().FirstOrDefault();
                    if (lWidok == null)
                    {
                        Wypisz("[phone] no web view on this page");
                        return;
                    }
                    var lBaza = _zaladowane.TryGetValue(lWidok, out var lZaladowana) ? lZaladowana.Adres
                        : (lWidok.Source as HtmlWebViewSource)?.BaseUrl ?? "file:///android_asset/";
                    ZaladujAsync(lWidok, new Uri(new Uri(lBaza), lReszta).ToString());
                    break;
                case "enter":
                    var lNumer = lReszta.Split(' ', 2);
                    var lPole = Elementy(lStrona).OfType<InputView>().Where(p => p is Entry || p is Editor).ElementAtOrDefault(int.Parse(lNumer[0]) - 1);
                    if (lPole != null)
                        lPole.Text = lNumer.Length > 1 ? lNumer[1] : "";
                    break;
                case "tap":
                    var lPrzycisk = Elementy(lStrona).OfType<Button>().FirstOrDefault(p => p.Text == lReszta);
                    if (lPrzycisk != null)
                        ((IButtonController)lPrzycisk).SendClicked();
                    break;
                case "back":
                    _nawigacja.PopAsync();
                    break;
                case "show":
                    Pokaz(lStrona);
                    break;
                default:
                    Wypisz("[phone] commands: open LINK, enter N TEXT, tap TEXT, back, show, quit");
                    break;
            }
        }

        /// <summary>
        /// Reads commands until quit or the end of input. Each line waits until the phone has been
        /// quiet for a second, so piped commands act on what the last one showed. Then the app sleeps.
        /// </summary>
        public void Obsluguj(TextReader aWejscie)
        {
            while (true)
            {
                while (DateTime.Now - _ostatniaAktywnosc < TimeSpan.FromSeconds(1) || _kolejka.Count > 0)
                    Thread.Sleep(100);
                var lLinia = aWejscie.ReadLine();
                if (lLinia == null || lLinia.Trim() == "quit")
                    break;
                Wykonaj(lLinia);
            }
            Uspij();
        }

        #endregion
    }
}
