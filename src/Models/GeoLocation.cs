using System;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace CyreTo.MobileApp.mEBOK.Models
{
    public class GeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Six decimals, in the current culture's format, so the decimal separator may be a comma
        /// next to the comma delimiter.
        /// </summary>
        public string Coordinates { get { return String.Format("{0:f6},{1:f6}", Latitude, Longitude); } }
    }
}
