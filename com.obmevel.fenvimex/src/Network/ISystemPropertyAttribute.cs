/*
 * Internal interface exposing a MobileServiceSystemProperties value, which as a flags enum may
 * combine several.
 */
namespace com.obmevel.fenvimex.Network
{
    internal interface ISystemPropertyAttribute
    {
        MobileServiceSystemProperties SystemProperty { get; }
    }
}
