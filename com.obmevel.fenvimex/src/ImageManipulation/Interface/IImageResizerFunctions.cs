/*
 * Declares byte-array image resizing to a given width and height, for upload, or for a profile.
 */
namespace com.obmevel.fenvimex.ImageManipulation.Interface
{
    public interface IImageResizerFunctions
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
        byte[] ResizeImageToUpload(byte[] imageData);
        byte[] ResizeProfileImage(byte[] imageData);
    }
}
