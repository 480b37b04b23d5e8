/*
 * Internal static class holding two string constants named ky and iv.
 */
namespace com.obmevel.fenvimex
{
    static class SpConstants
    {
        public const string ky = "<ENCRYPTION_KEY_PLACEHOLDER>";
        public const string iv = "<ENCRYPTION_IV_PLACEHOLDER>";
    }
}
