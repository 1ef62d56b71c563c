/*
 * Exercises the URL parsing in UrlHelper, the HTTP clients and the menu repository directly,
 * without driving pages through the phone. The HTTP tests reach the service run by Srodowisko, so
 * the constructor touches Srodowisko before any request is sent.
 */
using CyreTo.MobileApp.mEBOK.Data;
using CyreTo.MobileApp.mEBOK.Helpers;
using CyreTo.MobileApp.mEBOK.Models;
using CyreTo.MobileApp.mEBOK.Services;
using Xunit;

namespace CyreTo.MobileApp.mEBOK.Tests
{
    public class HelpersTests
    {
        const string Serwis = "http://service.example/mEBOKService/MobileEBOKService.svc/";

        public HelpersTests()
        {
            // Reading this field runs Srodowisko's static constructor, which starts the service
            // and sets HttpClient.DefaultProxy before the first request below.
            Assert.NotNull(Srodowisko.Serwis);
        }

        [Fact]
        public void ActionName_FileMarkerWins_CutAtFirstAmpersandAfterIt_EmptyForNothing()
        {
            var lHelper = new UrlHelper();
            // The nazwaPliku value wins over a later ActionName, and it ends at the first & after
            // the marker, which gives "Regulamin.txt".
            Assert.Equal("Regulamin.txt", lHelper.GetActionNameFromUrl("file:///android_asset/DajPlik/?nazwaPliku=Regulamin.txt&ActionName=Kontakt"));
            Assert.Equal("Oplaty", lHelper.GetActionNameFromUrl("http://service.example/Portal/Mobile?a=1&ActionName=Oplaty&Id=101"));
            // Null, empty and a link with neither marker all give an empty string, never null.
            Assert.Equal("", lHelper.GetActionNameFromUrl(null));
            Assert.Equal("", lHelper.GetActionNameFromUrl(""));
            Assert.Equal("", lHelper.GetActionNameFromUrl("mailto:biuro@osiedle.example"));
        }

        [Fact]
        public void CallNumber_WithoutSpacesAndDashes()
        {
            // Spaces and dashes are removed, so "12 345-67-89" becomes "123456789", and the value
            // stops at the next &.
            Assert.Equal("123456789", new UrlHelper().GetCallNumberFromUrl("file:///android_asset/?CallNumber=12 345-67-89&x=1"));
            Assert.Equal("", new UrlHelper().GetCallNumberFromUrl("file:///android_asset/?ActionName=Kontakt"));
        }

        [Fact]
        public async Task GetAsync_TwiceOnOneClient_BothAnswer()
        {
            // The test reuses one client so that the second request shows the client still answers
            // after its first call.
            var lKlient = new CustomHttpClient { Timeout = TimeSpan.FromSeconds(30) };
            Assert.Equal("Kontakt", (await lKlient.GetAsync<Strona>(Serwis + "Strona/Kontakt")).RWebPageName);
            Assert.Equal("L", (await lKlient.GetAsync<Strona>(Serwis + "Logowanie")).RWebPageType);
        }

        [Fact]
        public async Task ServiceClient_NewReports_FromTheService()
        {
            var lKlient = new MobileEBOKServiceClient(new CustomHttpClient { Timeout = TimeSpan.FromSeconds(30) });
            // Only the first account has new reports. An empty user name answers false rather than
            // failing.
            Assert.True(await lKlient.CzyNoweZgloszeniaAsync("jan"));
            Assert.Equal(new[] { "Z/2026/1" }, (await lKlient.NoweZgloszeniaAsync("jan")).Select(p => p.RNUMERZDARZENIA));
            Assert.False(await lKlient.CzyNoweZgloszeniaAsync("anna"));
            Assert.False(await lKlient.CzyNoweZgloszeniaAsync(""));
        }

        [Fact]
        public async Task MenuModel_TwoEntries()
        {
            var lMenu = await new MockMenuRepository().GetMenuElementsAsync();
            // The second entry has a null icon, not an empty string.
            Assert.Equal(new[] { ("Moje konto", "import"), ("Test", (string)null) }, lMenu.Select(p => (p.Title, p.Icon)));
        }
    }
}
