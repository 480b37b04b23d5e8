// Stand-in for Xamarin.Essentials Connectivity: the network state comes from DeviceState.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceState.NetworkAccess;
    }
}
