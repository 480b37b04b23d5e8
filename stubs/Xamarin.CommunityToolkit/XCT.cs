// Stand-in for Xamarin.CommunityToolkit's XCT.Init: the toolkit needs no set-up off the phone.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>
        /// The real call only makes sure the toolkit assembly is loaded; calling it does that here too.
        /// </summary>
        public static void Init()
        {
        }
    }
}
