/*
 * Pairs a settable Photo byte array with a parameterless SetPhoto operation.
 */
namespace CyreTo.MobileApp.mEBOK.Services.Interfaces
{
    public interface IGetPhoto
    {
        byte[] Photo { get; set; }
        void SetPhoto();
    }
}
