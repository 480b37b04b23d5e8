/*
 * Holds the name prefix for resources embedded in the assembly manifest.
 */
namespace com.obmevel.fenvimex
{
    internal class LocalConstants
    {
        internal const string MANIFEST_RESOURCES_NAMESPACE = "com.obmevel.fenvimex.Resources.";
    }
}
