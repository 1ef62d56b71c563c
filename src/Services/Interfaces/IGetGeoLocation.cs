/*
 * Declares a synchronous call that returns a GeoLocation value.
 */
using CyreTo.MobileApp.mEBOK.Models;

namespace CyreTo.MobileApp.mEBOK.Services.Interfaces
{
    public interface IGetGeoLocation
    {
        GeoLocation GetGeoLocation();
    }
}
