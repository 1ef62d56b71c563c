/*
 * Sets up the application by keeping the HTML helper and phone number, showing the menu page
 * inside a grey navigation bar, and, on the first start only, clearing the login and list state in
 * the GlobalExtensions singleton and starting the ZgloszeniaTimer.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using CyreTo.MobileApp.mEBOK.Pages;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Helpers;

namespace CyreTo.MobileApp.mEBOK
{
    public class App : Application
    {
        private HtmlHelper _htmlHelper;
        private ZgloszeniaTimer _zgloszeniaTimer;

        public App(HtmlHelper aHtmlHelper, String aPhoneNumber)
        {
            _htmlHelper = aHtmlHelper;
            // The timer is only created here; OnStart starts it once the Initialized flag is
            // checked.
            _zgloszeniaTimer = new ZgloszeniaTimer();
            MainPage = new NavigationPage(new WebViewMenuPage(_htmlHelper))
            {
                BarBackgroundColor = Color.FromHex("#777777")
            };
            GlobalExtensions.Instance.PhoneNumber = aPhoneNumber;
        }

        protected override async void OnStart()
        {
            // The flag stops a later OnStart call from wiping the login data and lists again or
            // starting the timer a second time.
            if (!GlobalExtensions.Instance.Initialized)
            {
                GlobalExtensions.Instance.Initialized = true;
                GlobalExtensions.Instance.LastLoginDate = null;
                GlobalExtensions.Instance.UserName = String.Empty;
                GlobalExtensions.Instance.Password = String.Empty;
                GlobalExtensions.Instance.NoweZgloszenia = new List<Zgloszenie>();
                GlobalExtensions.Instance.NoweWiadomosci = new List<Wiadomosc>();
                _zgloszeniaTimer.Start();
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
