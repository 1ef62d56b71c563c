/*
 * Declares one call that takes an integer id and two text fields.
 */
namespace CyreTo.MobileApp.mEBOK.Services.Interfaces
{
    public interface INotifier
    {
        void Notify(int aId, string aTemat, string aTresc);
    }
}
