// Stand-in for the media picker types of the XLabs.Platform package, which is not served here.
// The picker itself is the phone's gallery; the phone stand-in implements IMediaPicker.
using System.IO;
using System.Threading.Tasks;

namespace XLabs.Platform.Services.Media
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class CameraMediaStorageOptions
    {
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(Stream aSource)
        {
            Source = aSource;
        }

        public Stream Source { get; }
    }

    public interface IMediaPicker
    {
        Task<MediaFile> SelectPhotoAsync(CameraMediaStorageOptions options);
    }
}
