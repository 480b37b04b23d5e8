// Stand-in for Xamarin.Essentials Launcher: the phone would open the address in another app; here it
// is recorded in DeviceState for the host to show.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            DeviceState.OpenLink(uri);
            return Task.CompletedTask;
        }
    }
}
