// Does the platform project's part (an Android MainActivity) in starting App, on the phone stand-in.
using CyreTo.MobileApp.mEBOK;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Stubs.Phone;

var lTelefon = new Telefon(Path.Combine(AppContext.BaseDirectory, "properties.json"), Console.Out);

var lHtmlHelper = new HtmlHelper();
// The phone's web views load with the session of the last login.
lHtmlHelper.OnUpdateCookieContainer += (s, e) => UserInfo.CookieContainer = lHtmlHelper.CookieContainer;

var lNumerTelefonu = Environment.GetEnvironmentVariable("PHONE_NUMBER");
lTelefon.Uruchom(() => new App(lHtmlHelper, lNumerTelefonu));
lTelefon.Obsluguj(Console.In);
