/*
 * Declares an async photo capture returning a Xamarin.Essentials FileResult.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace com.obmevel.fenvimex.ImageManipulation.Interface
{
    public interface IImageCapture
    {
        Task<FileResult> CapturePhotoAsync();
    }
}
