/*
 * Holds one compile-time float constant, CURRENT_ANDROID_VERSION, set to 1.5.
 */
namespace com.obmevel.fenvimex.Common
{
    public class InternalConstants
    {
        public const float CURRENT_ANDROID_VERSION = 1.5F;
    }
}
