/*
 * Holds one static CookieContainer, shared through the type rather than per instance.
 */
using System.Net;
namespace CyreTo.MobileApp.mEBOK.Helpers
{
    public class UserInfo
    {
        public static CookieContainer CookieContainer;
    }
}
