/*
 * Forwards each temporary PNG read and write to the IFileManagementFunctions implementation that
 * DependencyService resolves on every call. Its int results and out values are returned unchanged.
 * The two reads differ only in giving back a local path name or the file's bytes.
 */
using com.obmevel.fenvimex.FileManagement.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace com.obmevel.fenvimex.FileManagement.Class
{
    [Preserve(AllMembers = true)]
    public class FileManagementFunctions : IFileManagementFunctions
    {
        public int ReadTempPngFile(string filename, out string fullLocalName)
        {
            return DependencyService.Get<IFileManagementFunctions>().ReadTempPngFile(filename, out fullLocalName);
        }

        public int ReadTempPngFile(string filename, out byte[] data)
        {
            return DependencyService.Get<IFileManagementFunctions>().ReadTempPngFile(filename, out data);
        }

        public int WriteTempPngFile(string filename, byte[] data, bool rewrite)
        {
            return DependencyService.Get<IFileManagementFunctions>().WriteTempPngFile(filename, data, rewrite);
        }
    }
}
