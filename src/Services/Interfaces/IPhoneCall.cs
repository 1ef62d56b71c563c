/*
 * Declares a single call that takes a phone number as a string.
 */
namespace CyreTo.MobileApp.mEBOK.Services.Interfaces
{
    public interface IPhoneCall
    {
        void MakeQuickCall(string aPhoneNumber);
    }
}
