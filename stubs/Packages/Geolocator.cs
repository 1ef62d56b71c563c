// Stand-in for the Xam.Plugin.Geolocator package, which is not served here. CrossGeolocator.Current
// is the phone's GPS: it reports the position in the environment variable PHONE_POSITION
// ("lat,lon", invariant format) and is unavailable while that is unset.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationEnabled { get; }
        bool IsGeolocationAvailable { get; }
        Task<Position> GetPositionAsync(int timeout);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new PhoneGeolocator();

        class PhoneGeolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; }

            public bool IsGeolocationEnabled => true;

            public bool IsGeolocationAvailable => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PHONE_POSITION"));

            public Task<Position> GetPositionAsync(int timeout)
            {
                var parts = Environment.GetEnvironmentVariable("PHONE_POSITION").Split(',');
                return Task.FromResult(new Position
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
                });
            }
        }
    }
}
