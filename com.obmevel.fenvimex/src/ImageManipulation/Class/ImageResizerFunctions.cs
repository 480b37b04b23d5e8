/*
 * Forwards resizing to the IImageResizerFunctions implementation obtained from DependencyService
 * on each call and returns its bytes as they are. Only ResizeImage takes target dimensions, so the
 * sizes for the upload and profile variants come from platform code.
 */
using com.obmevel.fenvimex.ImageManipulation.Interface;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace com.obmevel.fenvimex.ImageManipulation.Class
{
    [Preserve(AllMembers = true)]
    public class ImageResizerFunctions
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            return DependencyService.Get<IImageResizerFunctions>().ResizeImage(imageData, width, height);
        }

        public byte[] ResizeImageToUpload(byte[] imageData)
        {
            return DependencyService.Get<IImageResizerFunctions>().ResizeImageToUpload(imageData);
        }

        public byte[] ResizeProfileImage(byte[] imageData)
        {
            return DependencyService.Get<IImageResizerFunctions>().ResizeProfileImage(imageData);
        }
    }
}
