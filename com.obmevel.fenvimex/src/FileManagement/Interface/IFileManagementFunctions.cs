/*
 * Declares int-returning reads and one write of temporary PNG files, by local path or as bytes.
 */
namespace com.obmevel.fenvimex.FileManagement.Interface
{
    public interface IFileManagementFunctions
    {
        int ReadTempPngFile(string filename, out string fullLocalName);
        int ReadTempPngFile(string filename, out byte[] data);
        int WriteTempPngFile(string filename, byte[] data, bool rewrite);
    }
}
