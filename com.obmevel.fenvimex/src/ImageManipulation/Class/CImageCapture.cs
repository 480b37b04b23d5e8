/*
 * Hands photo capture to the IImageCapture implementation DependencyService resolves per call,
 * returning its FileResult task without awaiting it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using com.obmevel.fenvimex.ImageManipulation.Interface;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace com.obmevel.fenvimex.ImageManipulation.Class
{
    [Preserve(AllMembers = true)]
    public class CImageCapture : IImageCapture
    {
        public Task<FileResult> CapturePhotoAsync()
        {
            return DependencyService.Get<IImageCapture>().CapturePhotoAsync();
        }
    }
}
