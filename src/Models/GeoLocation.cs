using System;
using System.Globalization;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace CyreTo.MobileApp.mEBOK.Models
{
    public class GeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Six decimals, in the invariant culture's format, so the decimal separator is a point.
        /// </summary>
        public string Coordinates { get { return String.Format(CultureInfo.InvariantCulture, "{0:f6},{1:f6}", Latitude, Longitude); } }
    }
}
