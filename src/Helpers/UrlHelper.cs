/*
 * Pulls single query values out of URL strings by finding a fixed marker and taking the text up to
 * the next '&'. Null or empty input, or a missing marker, yields an empty string.
 */
using System;
using System.Collections.Generic;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
    public class UrlHelper
    {
        public string GetActionNameFromUrl(string aUrl)
        {
            if (string.IsNullOrEmpty(aUrl))
            {
                return string.Empty;
            }
            string ActionNameStr = "ActionName";
            string DajPlikActionNameStr = "DajPlik/?nazwaPliku";
            // The file-download marker is checked before ActionName. The +1 skips the one
            // character after the marker, so ".../DajPlik/?nazwaPliku=a.pdf&x=1" returns "a.pdf".
            if (aUrl.Contains(DajPlikActionNameStr))
            {
                var len = aUrl.IndexOf(DajPlikActionNameStr) + DajPlikActionNameStr.Length + 1;
                var paramUrl = aUrl.Substring(len);
                if (paramUrl.Contains("&"))
                {
                    // The search for '&' starts at len, so any '&' earlier in the URL is ignored.
                    // Cutting the string there lets Substring(len) return only the value.
                    aUrl = aUrl.Remove(aUrl.IndexOf("&", len));
                }
                return aUrl.Substring(len);
            }
            else
            if (aUrl.Contains(ActionNameStr))
            {
                var len = aUrl.IndexOf(ActionNameStr) + ActionNameStr.Length + 1;
                var paramUrl = aUrl.Substring(len);
                if (paramUrl.Contains("&"))
                {
                    aUrl = aUrl.Remove(aUrl.IndexOf("&", len));
                }
                return aUrl.Substring(len);
            }
            else return string.Empty;
        }
        public string GetCallNumberFromUrl(string aUrl)
        {
            if (string.IsNullOrEmpty(aUrl))
            {
                return string.Empty;
            }
            string CallNumberStr = "CallNumber=";
            if (aUrl.Contains(CallNumberStr))
            {
                // This marker already ends in '=', so no extra character is skipped.
                // "CallNumber=12 3-4&a=b" yields "1234" once spaces and dashes are stripped.
                var len = aUrl.IndexOf(CallNumberStr) + CallNumberStr.Length;
                var paramUrl = aUrl.Substring(len);
                if (paramUrl.Contains("&"))
                {
                    aUrl = aUrl.Remove(aUrl.IndexOf("&", len));
                }
                return aUrl.Substring(len).Replace(" ", "").Replace("-", "");
            }
            else return string.Empty;
        }
    }
}
